using ComponentSpace.SAML2;
using Profiscience.DataAccess;
using System;
using System.Web.UI;
using static BrasaRa.DataObjects.SamlData;

namespace BrasaRa.SAML
{
    /// <summary>
    /// SAML 2 initiate login.
    /// </summary>
    public partial class Login : Page
    {
        /// <summary>
        /// Renders the login page.
        /// </summary>
        /// <param name="sender">Login page.</param>
        /// <param name="e">Event arguments.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Get the target URL.
            var target = Request["ReturnUrl"];
            // A return URL pointing at the logout service is dropped, so that signing in never
            // lands the user straight back on logout.
            if (string.IsNullOrWhiteSpace(target) || target.Contains("/SAML/SLOService.aspx"))
            {
                //No usable target URL, so none is passed on.
                target = null;
            }

            //Initiate SP-initiated SSO with the IdP.
            var utilities = new Utilities();
            // A null target lets the identity provider flow fall back to its own default landing
            // page.
            utilities.InitiateLogin(Response, target);
        }
    }
}
