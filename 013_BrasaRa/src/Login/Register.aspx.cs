/*
 * Completes a registration from an encrypted query-string payload. It checks the registration
 * token and refuses an e-mail that already has an account. Otherwise it creates the user, signs
 * them in with a cookie and redirects them. Any refusal is written to the reason element instead.
 */
using System;
using System.Linq;
using System.Web;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Login
{
    public partial class Register : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlGenericControl reason;

        protected void Page_Load(object sender, EventArgs e)
        {
            var context = Database.DataContext();
            // The data parameter decrypts to a query-string-style list of registration fields,
            // which are read by name below.
            var registrationData = HttpUtility.ParseQueryString(Encryption.Decrypt(Request.QueryString["data"]));

            var tokenValue = registrationData["token"];
            var email = registrationData["email"];
            var firstName = registrationData["firstName"];
            var lastName = registrationData["lastName"];
            var companyName = registrationData["companyName"];
            var timeZoneID = registrationData["timeZoneID"].ToInt(-1);
            var passwordHash = registrationData["passwordHash"];
            var returnUrl = HttpUtility.UrlDecode(registrationData["returnUrl"]);

            RegistrationToken token;
            try
            {
                token = RegistrationToken.FindByTokenValue(tokenValue);
                RegistrationToken.Validate(token);
            }

            catch (Exception err)
            {
                reason.InnerText = err.Message;
                return;
            }

            // E-mail addresses are compared in lower case, so addresses that differ only in letter
            // case still count as a duplicate.
            if (context.Users.FirstOrDefault(u => u.EMail.ToLower() == email.ToLower()) != null)
            {
                reason.InnerText = "An account for " + Server.UrlEncode(email) + " already exists";
                return;
            }

            var user = new BrasaRa.DataObjects.User().Register(token, email, firstName, lastName, companyName, timeZoneID, passwordHash);

            Authentication.SignIn(user, createCookie: true);

            // When the payload has no return URL, the user lands on the default app URL.
            if (String.IsNullOrEmpty(returnUrl))
            {
                returnUrl = Paths.VelreVioUrl();
            }
            Response.Redirect(returnUrl);
        }
    }
}
