/*
 * Shows the configured terms of service and records that the current user accepted them. Page_Load
 * reads from the query string whether acceptance is required and where to return. On submit the
 * user is marked as having accepted, then redirected to the posted URL, or to the default app URL
 * if that URL is not on this host.
 */
using System;
using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using System.Web;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Login
{
    public partial class TOS : SS_BasePage
    {
        protected string TermsOfService;
        protected bool RequireAcceptance;
        protected string ReturnUrl;
        protected System.Web.UI.HtmlControls.HtmlInputHidden urlIncludingHash;
        protected System.Web.UI.WebControls.Button btnAccept;

        protected void Page_Load(object sender, EventArgs e)
        {   
            var systemConfig = new SystemConfiguration();


            RequireAcceptance = Request.QueryString["requireAcceptance"].ToBool(false);

            ReturnUrl = HttpUtility.UrlDecode(Request.QueryString["returnUrl"]);

            TermsOfService = systemConfig.TermsOfService;

        }

        protected void formTOS_Submit(object sender, EventArgs e)
        {
            var user = BrasaRa.DataObjects.User.GetCurrentUser(true);

            user.TermsOfServiceAccepted = true;
            user.Save();

            var target = urlIncludingHash.Value;
            if (!IsSameSiteUrl(target, Request.Url))
            {
                target = Paths.VelreVioUrl();
            }

            Response.Redirect(target);
        }

        private static bool IsSameSiteUrl(string url, Uri requestUrl)
        {
            if (url == null)
            {
                return false;
            }

            Uri target;
            // A relative URL resolves against the request URL, so "/x#y" lands on this host; an
            // absolute URL keeps its own host.
            if (!Uri.TryCreate(requestUrl, url.Trim(), out target))
            {
                return false;
            }

            // Only http or https on the request's own host passes; other schemes, such as
            // javascript:, are rejected.
            return (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && string.Equals(target.Host, requestUrl.Host, StringComparison.OrdinalIgnoreCase);
        }
    }
}
