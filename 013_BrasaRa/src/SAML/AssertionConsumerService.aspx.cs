/*
 * Receives a SAML sign-in response, signs the user in by subject and email address, and redirects
 * to the relay state or back to the login page. forwardToLogin starts true and is cleared only
 * after a non-null user is returned, so an unknown provider, an unmatched user or any exception
 * all end in the failure log and the login redirect. IsLocalUrl screens the relay state so the
 * redirect after a successful sign-in stays on this site.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using ComponentSpace.SAML2;
using Profiscience.DataAccess;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using System.Text.RegularExpressions;

namespace BrasaRa.SAML
{
    public class AssertionConsumerService : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // errorCode stays empty when the provider matched but no user was signed in, so that
            // failure is logged with an empty code.
            bool forwardToLogin = true;
            string errorCode = string.Empty;
            try
            {
                var utils = new Utilities();

                string samlIdProvider;
                string subject;
                string relayState;
                IDictionary<string, string> attributes;
                bool IsPassive;
                string NameIDFormat;

                SAMLServiceProvider.ReceiveSSO(Request, out IsPassive, out samlIdProvider, out NameIDFormat, out subject, out attributes, out relayState);

                if (samlIdProvider == SamlData.SamlIdProvider)
                {
                    string mail = string.Empty;

                    //extract email address from SAML attributes
                    if (attributes != null)
                    {
                        foreach (var kvp in attributes)
                        {
                            // Only the text after the last slash is matched, so a URI-style claim
                            // name ending in /emailaddress is tested as emailaddress.
                            var attributeName = (kvp.Key.IndexOf('/') == -1) ? kvp.Key : kvp.Key.Substring(kvp.Key.LastIndexOf('/') + 1);
                            // Matches names such as email, mail, e-mail, E Mail, emailaddress and
                            // e-mail address, ignoring case; the first match wins, and if none
                            // matches, mail stays empty and sign-in is still tried with the
                            // subject alone.
                            if (Regex.IsMatch(attributeName.Trim(), @"^(?:e|e-|e )?mail[ -]?(?:address)?$", RegexOptions.IgnoreCase))
                            {
                                mail = kvp.Value;
                                break;
                            }
                        }
                    }

                    //attempt authentication
                    var user = Authentication.SignInWithSamlIdentity(subject, mail, false);

                    // The redirect below passes false for endResponse, so the thread is not
                    // aborted and execution carries on to the forwardToLogin check, which by then
                    // is false.
                    if (user != null)
                    {
                        //update this flag so we can use it to skip certain SAML related UI and logic/features
                        var framework = new Framework();
                        framework.session.currentUser.preferences.SamlAuthenticated = true;

                        //save local attribute format
                        utils.SaveAttributes(attributes);

                        //clear this flag so we don't fall through to the re-direct to login below
                        forwardToLogin = false;

                        //success, forward to previous page or deep-link
                        Response.Redirect(IsLocalUrl(relayState) ? relayState : "~/", false);
                    }
                }
                else
                {
                    // This branch throws nothing, so forwardToLogin is still true and the login
                    // redirect below runs.
                    errorCode = "Invalid SAML ID Provider";
                    Logger.Error("AssertionConsumerService: Invalid ID Provider: " + samlIdProvider);

                    //create cookie for logging
                    Response.Cookies
                        .Add(SamlData
                        .CreateSamlExceptionCookie("Invalid SAML ID Provider: " + samlIdProvider));
                }
            }
            catch (Exception ee)
            {
                errorCode = "Invalid SAML Response";
                Logger.Error("AssertionConsumerService: Invalid SAML Response: " + ee.Message);

                //create cookie for logging
                Response.Cookies.Add(SamlData.CreateSamlExceptionCookie("Invalid SAML Response: " + ee.Message));
            }

            if (forwardToLogin)
            {
                //log the failed sign-in
                Authentication.LogSignInSuccessForSEIM(errorCode, false, -666);

                Response.Redirect("../login/?logout");
            }
        }

        /// <summary>
        /// Returns true for app-relative (~/), root-relative (/), same-host http or https absolute
        /// URLs, and plain relative paths; returns false for null or empty input and for
        /// protocol-relative forms.
        /// </summary>
        private bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            if (url.StartsWith("~/", StringComparison.Ordinal))
            {
                // "~/" alone or "~/home" is accepted; "~//host" or "~/\host" is rejected because
                // it would resolve to another host.
                return url.Length == 2 || (url[2] != '/' && url[2] != '\\');
            }

            if (url[0] == '/')
            {
                // "/" or "/home" is accepted; "//host" and "/\host" are rejected as
                // protocol-relative.
                return url.Length == 1 || (url[1] != '/' && url[1] != '\\');
            }

            Uri absolute;
            // Only the scheme and host are compared, so a same-host URL on a different port is
            // still accepted.
            if (Uri.TryCreate(url, UriKind.Absolute, out absolute))
            {
                return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                       && string.Equals(absolute.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
            }

            // A remaining relative path such as page.aspx is accepted; anything that starts with a
            // backslash or contains a colon is rejected.
            return url[0] != '\\' && url.IndexOf(':') == -1;
        }
    }
}
