using ComponentSpace.SAML2;
using Profiscience.DataAccess;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace BrasaRa.SAML
{
    /// <summary>
    /// Utility class with methods to initiate login and logout, and save/get attributes.
    /// </summary>
    public class Utilities
    {
        //The end of text character, used for delimiting strings.
        protected const char EndOfText = (char)3;

        //An instance of the site framework.
        protected Framework ss = new Framework();

        /// <summary>
        /// Initiates Service Provider-Initiated Login.
        /// </summary>
        /// <param name="response">The HttpResponse for the current page.</param>
        /// <param name="targetUrl">The return URL to redirect to after successful login (optional).</param>
        public void InitiateLogin(HttpResponse response, string targetUrl = null)
        {
            // A null configuration means none has been loaded yet, so the web.config settings are
            // used; otherwise the settings already loaded are checked before use.
            Configuration config = SAMLController.Configuration;

            if (config == null)
            {
                //Use web.config settings.
                SamlData.ConfigureSamlIntegration(true);
            }
            else
            {
                //Use settings specified in Administration area.
                SamlData.ValidateSamlConfig();
            }

            try
            {
                // If SSO cannot start, the error is stored in a cookie and the user is sent to the
                // login page in logout mode, so the failure can be shown there instead of as an
                // error page.
                SAMLServiceProvider.InitiateSSO(response, targetUrl, SamlData.SamlIdProvider);
            }
            catch (Exception ex)
            {
                Logger.Error("SAMLServiceProvider.InitiateSSO: " + ex.Message);
                HttpContext.Current.Response.Cookies.Add(SamlData.CreateSamlExceptionCookie("SAMLServiceProvider.InitiateSSO: " + ex.Message));
                HttpContext.Current.Response.Redirect("../login/?logout");
            }
        }

        /// <summary>
        /// Initiates logout from the Identity Provider if the user is currently authenticated with SAML. 
        /// If logout is not possible, the user is logged out of VelreVio and redirected to the login page.
        /// </summary>
        /// <param name="response">The HttpResponse for the current request.</param>
        /// <param name="targetUrl">The return URL to redirect to after successful logout (optional).</param>
        public void InitiateLogout(HttpResponse response, string targetUrl = null)
        {
            bool canLogoutSaml = false;

            // SAML logout is only attempted for users who signed in through SAML; everyone else
            // goes straight to the local sign-out below.
            if (new Framework().session.currentUser.preferences.SamlAuthenticated)
            {
                //When the SAML authentication type is AzureAD, the user is also signed out locally, so that the next login goes back through AzureAD.
                try
                {
                    SamlData.ValidateSamlConfig();

                    if (SamlData.SamlAuthenticationType == "saml-azuread")
                    {
                        Authentication.FormsAuthenticationSignOut();
                        Authentication.AbandonSession();
                    }

                    // When single logout is possible, the identity provider takes over the
                    // redirect, and the method returns before the local sign-out and redirect run.
                    canLogoutSaml = SAMLServiceProvider.CanSLO(SamlData.SamlIdProvider);

                    if (canLogoutSaml)
                    {
                        SAMLServiceProvider.InitiateSLO(response, null, targetUrl, SamlData.SamlIdProvider);
                        return;
                    }
                }
                catch (Exception)
                {
                    //Errors here (an inaccurate config for example) should not stop the normal logout process below,
                    // even if that means the SAML logout fails. It's truly just a convenience feature.
                }
            }

            Authentication.SignOut();

            // The target URL is appended as is, without encoding, so any query string it carries
            // joins the login URL's own query string.
            if (!String.IsNullOrWhiteSpace(targetUrl)) targetUrl = "/login/?logout&ReturnUrl=" + targetUrl;
            else targetUrl = "/login/?logout";

            //Outside the dev server, the path is prefixed with a single ~ character.
            if (!IsDevServer())
            {
                targetUrl = "~" + targetUrl;
            }

            HttpContext.Current.Response.Redirect(targetUrl);
        }

        /// <summary>
        /// Save attributes to the database for authenticated users.
        /// </summary>
        /// <param name="attributes">The attributes to save.</param>
        public void SaveAttributes(IDictionary<string, string> attributes)
        {
            ss.session.currentUser.preferences.SamlAttributes = ConvertAttributesToString(attributes);
        }

        /// <summary>
        /// Get attributes from the database for authenticated users.
        /// </summary>
        /// <returns>The attributes.</returns>
        public IDictionary<string, string> GetAttributes()
        {
            // The stored value goes through ToString before parsing, so an empty store gives an
            // empty dictionary, as long as the value is not null.
            return ConvertAttributesStringToDictionary(ss.session.currentUser.preferences.SamlAttributes.ToString());
        }

        /// <summary>
        /// Converts attributes from a dictionary to a delimited string of key->value pairs.
        /// </summary>
        /// <param name="attributes">The attributes to convert.</param>
        /// <returns>A string containing the attributes.</returns>
        protected string ConvertAttributesToString(IDictionary<string, string> attributes)
        {
            var attributesBuilder = new StringBuilder();

            // A null or empty dictionary is saved as an empty string.
            if (attributes != null && attributes.Count > 0)
            {
                foreach (var attribute in attributes)
                {
                    attributesBuilder.Append(attribute.Key);
                    attributesBuilder.Append(EndOfText);
                    attributesBuilder.Append(attribute.Value);
                    attributesBuilder.Append(EndOfText);
                }
            }

            return attributesBuilder.ToString();
        }

        /// <summary>
        /// Converts attributes from a delimited string of key->value pairs to a dictionary.
        /// </summary>
        /// <param name="attributeString">The string to convert.</param>
        /// <returns>The attributes.</returns>
        protected IDictionary<string, string> ConvertAttributesStringToDictionary(string attributeString)
        {
            var attributes = new Dictionary<string, string>();
            // The trailing delimiter leaves an empty last element. The loop reads only whole
            // pairs, so that element and any unpaired key are ignored.
            var attributesArray = attributeString.Split(EndOfText);

            for (var i = 0; i + 1 < attributesArray.Length; i += 2)
            {
                // A repeated key throws here, because Add does not allow duplicates. Keys or
                // values that contain the delimiter character would shift every pair after them.
                attributes.Add(attributesArray[i], attributesArray[i + 1]);
            }

            return attributes;
        }

        private bool IsDevServer()
        {
            // The dev server is recognised only by this request header, which the client sends.
            return HttpContext.Current.Request.Headers["x-dev-server"] == "yes";
        }
    }
}
