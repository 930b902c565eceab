/*
 * Entry page for SharePoint links. It reads a token from the tk parameter and turns a missing
 * license or an error token into a redirect to PageViewerError with a URL-encoded message.
 * Otherwise it looks the token up to get a user id and target URL, signs that user in and
 * redirects to the URL. Response.Redirect with one argument ends the response, so the first check
 * that redirects stops all later steps.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using Apps = BrasaRa.DataObjects.Apps;
using System.Web.Http;
using System.Web.Http.Routing;

namespace BrasaRa.SharePoint
{
    public class PageViewer : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string Url = string.Empty;
            bool tokenMatchFound = false;

            string token = Request["tk"];
            if (!Apps.Licenses.SharePoint || token == "+NoSharePointLicense")
            {
                var errorMessage = HttpUtility.UrlEncode("ERROR: VelreVio is not licensed for SharePoint. Please contact support@helpdesk.example");
                Response.Redirect("PageViewerError.aspx?msg=" + errorMessage);
            }
            if (!string.IsNullOrEmpty(token) && token.EndsWith("+UserNotFound"))
            {
                // For a token of abc+UserNotFound the name is abc; for +UserNotFound itself the
                // index is 0, so the name is empty.
                String UserName = token.Substring(0, token.IndexOf("+"));
                var errorMessage = HttpUtility.UrlEncode("ERROR: VelreVio could not login. User \"" + UserName + "\" not found.");
                Response.Redirect("PageViewerError.aspx?msg=" + errorMessage);
            }
            // Any other token that starts with a plus is shown as error text with the plus
            // removed, so +Timeout becomes ERROR: Timeout.
            if (!string.IsNullOrEmpty(token) && token.StartsWith("+"))
            {
                String err = token.Substring(1);
                var errorMessage = HttpUtility.UrlEncode("ERROR: " + err);
                Response.Redirect("PageViewerError.aspx?msg=" + errorMessage);
            }

            if (!string.IsNullOrWhiteSpace(token))
            {
                try
                {
                    int userid;
                    // Retrieve reports whether the token matched, and only a match leads to the
                    // sign-in.
                    if (new SLK_PageViewerToken().Retrieve(token, out userid, out Url))
                    {
                        tokenMatchFound = true;
                        //  This will sign the user into VelreVio.
                        WebComponents.Authentication.SignIn(userid, false);
                    }
                }
                catch (Exception ex)
                {
                    // Report error back to SharePoint using error querystring parameter
                    var errorMessage = HttpUtility.UrlEncode("ERROR: general error: " + ex.Message);
                    Response.Redirect("PageViewerError.aspx?msg=" + errorMessage);
                }
            }
            else
            {
                var errorMessage = HttpUtility.UrlEncode("ERROR: Token is blank.");
                Response.Redirect("PageViewerError.aspx?msg=" + errorMessage);
            }

            if (!tokenMatchFound)
            {
                var errorMessage = HttpUtility.UrlEncode("ERROR: token not found: " + token);
                Response.Redirect("PageViewerError.aspx?msg=" + errorMessage);
            }

            // An empty URL after a match leaves the user signed in on this page with no redirect.
            if (!string.IsNullOrWhiteSpace(Url))
            {
                Response.Redirect(Url);
            }
        }
    }
}
