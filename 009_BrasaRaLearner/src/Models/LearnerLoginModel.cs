/*
 * Builds the state for the login view in one constructor pass. It first calls the
 * connection-string test. It then gathers the UseSSL setting, the email stored in the
 * authentication cookie, whether the current request's user is authenticated, the proxy and
 * Windows sign-in switches and proxy URL, and the login image and public-registration flag from
 * system configuration.
 */
using BrasaRa.WebComponents;
using System.Configuration;
using System.Web;
using BrasaRa.DataObjects;

namespace BrasaRa.Learner.Models
{

    public class LearnerLoginModel
    {
        public string Email;
        public bool IsAuthenticated;
        public bool IsAuthenticationViaProxyEnabled;
        public bool IsAuthenticationViaWindowsEnabled;
        public string UseSSL;
        public string PapUrl;
        public string LoginImage;
        public bool PublicRegistrationEnabled;


        public LearnerLoginModel()
        {
            Authentication.TestConnectionString();
            SystemConfiguration system = new SystemConfiguration();

            // A missing UseSSL app setting falls back to the string "false". The value is kept as
            // a string, not parsed to a bool.
            UseSSL = ConfigurationManager.AppSettings["UseSSL"] ?? "false";
            Email = Authentication.Cookie.Email;
            IsAuthenticated = HttpContext.Current.User.Identity.IsAuthenticated;
            IsAuthenticationViaProxyEnabled = AuthenticationViaProxy.Enabled;
            IsAuthenticationViaWindowsEnabled = AuthenticationViaWindows.Enabled;
            PapUrl = AuthenticationViaProxy.PapUrl;
            LoginImage = system.loginImage;
            PublicRegistrationEnabled = system.PublicRegistrationEnabled;
               
        }
    }
}
