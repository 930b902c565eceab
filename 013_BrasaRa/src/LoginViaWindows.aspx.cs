/*
 * Windows single sign-on page shown inside a frame. It records the caller's Windows logon identity
 * in Status and signs in through AuthenticationViaWindows. It then leaves in Script a call telling
 * the parent window's scope either to redirect or to report the failure.
 */
using System;
using System.Web;
using System.Web.UI;
using BrasaRa.WebComponents;

namespace BrasaRa
{
    public partial class LoginViaWindows : Page
    {
        /// <summary>
        /// Script used after a successful sign-in; Page_Load replaces it with an ssoFailed call
        /// when anything throws.
        /// </summary>
        protected string Script =
            "<script>window.parent.scope.redirectFromLoginPage();</script>";

        protected string Status;

        protected void Page_Load(object sender, EventArgs args)
        {
            try
            {
                Status = GetStatus();
                AuthenticationViaWindows.SignIn();
            }
            catch (Exception ex)
            {
                // E.g. "Access denied" becomes "Single sign on was not possible. Access denied.";
                // JavaScriptStringEncode keeps quotes in the message from ending the script's
                // string argument.
                var errorText = "Single sign on was not possible. " + ex.Message;
                if (!errorText.EndsWith(".")) errorText += ".";
                Script =
                    "<script>window.parent.scope.ssoFailed('" +
                        HttpUtility.JavaScriptStringEncode(errorText) +
                    "');</script>";
            }
        }

        /// <summary>
        /// Describes the logon identity, or returns the error's message instead of throwing.
        /// </summary>
        private string GetStatus()
        {
            try
            {
                if (Request.LogonUserIdentity == null || !Request.LogonUserIdentity.IsAuthenticated)
                {
                    return "Error: Anonymous Authentication on this file.  Windows Authentication is required.";
                }
                return "Current identity: " + Request.LogonUserIdentity.Name;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
