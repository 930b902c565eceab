/*
 * Supplies the login app's globals, which carry no custom links, and the model the login page
 * serialises for its script. The model holds whether single sign-on is offered, any SAML error
 * text, and the values the user posted.
 */
using System.Collections.Generic;
using System.Web;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.SharedModels;


namespace BrasaRa.Login
{
    
    public class LoginAppGlobals: AppGlobals
    {
        public LoginAppGlobals() : base()
        {
            
        }

        /// <summary>
        /// Login offers no custom links, so this list is always empty.
        /// </summary>
        protected override List<CustomLink> GetCustomLinks()
        {
            return new List<CustomLink>();
        }


        
    }

    public class LoginModel
    {
        public string Token;
        public string PostedEmail;
        public string PostedPassword;
        public bool PostedRememberMe;

     

        public bool ssoEnabled;
        public string ssoErr;

        public LoginModel(System.Web.HttpRequest Request, System.Web.HttpResponse Response)
        {
            var systemConfig = new SystemConfiguration();

            // IdP-initiated SAML counts only when SAML is enabled and the request URL matches the
            // SAML audience.
            var isSamlIdpInitiatedSingleSignOnEnabled = new SystemConfiguration().IsSamlAuthenticationEnabled
                && SamlData.UrlMatchesSamlAudience();

            ssoEnabled =
                   isSamlIdpInitiatedSingleSignOnEnabled
                || systemConfig.IsWindowsIntegratedAuthenticationEnabled
                || systemConfig.IsProxyAuthenticationEnabled;

            // Encoded so the message can sit inside a JavaScript string literal in the page.
            ssoErr = HttpUtility.JavaScriptStringEncode(SamlData.GetSamlExceptionMessage(Request, Response));
            
            
            Token = Request["Token"];
            PostedEmail = Request["txtEmail"];
            PostedPassword = Request["txtPassword"];
            // A ticked checkbox posts "on" and an unticked one posts nothing, so any other value
            // means false.
            PostedRememberMe = Request["chkAutomaticLogin"] == "on";
        }
    }

}
