using System.IO;
using System.Web;
using System.Web.Security;
using BrasaRa.DataObjects;

namespace BrasaRa
{
    /// <summary>
    /// Helper functions are moved here to reduce code in Application_*/Session_* methods.
    /// Makes it easier to read the actual request workflow.
    /// </summary>
    internal static class Helpers
    {
        internal static void RedirectToTermsOfService(string path)
        {
            if (!HttpContext.Current.Request.IsAuthenticated) return;
            if (path.Contains("/instructor/api")
                || path.Contains("/learner/api")
                || path.Contains("/manager/api")
                || path.Contains("/cle/api")
                || path.Contains("/cpd/api")
                || path.Contains("/login/tos")) return;
            if (!path.Contains("/instructor/")
                && !path.Contains("/learner/")
                && !path.Contains("/manager/")
                && !path.Contains("/cle/")
                && !path.Contains("/cpd/")) return;
            var config = new SystemConfiguration();
            if (!config.TermsOfServiceEnabled) return;
            var user = User.GetCurrentUser(true);
            if (user.TermsOfServiceAccepted) return;
            HttpContext.Current.Response.Clear();
            HttpContext.Current.Server.Transfer("~/Login/TOS.aspx?requireAcceptance=true");
            HttpContext.Current.Response.End();
        }

        internal static void TransitionToHttps()
        {
            var response = HttpContext.Current.Response;
            response.Clear();
            response.ClearContent();
            response.ClearHeaders();
            HttpContext.Current.Server.Transfer("~/anonymous/RedirectToHttps.aspx");
            response.End();
        }

        internal static void PreserveHashOnFormsAuthenticationRedirect()
        {
            var request = HttpContext.Current.Request;
            var response = HttpContext.Current.Response;
            if (request.Path.ToLower().Contains(FormsAuthentication.LoginUrl.Replace("?", "").ToLower())) return;
            if (!response.IsRequestBeingRedirected) return;
            if (!response.RedirectLocation.ToLower().Contains(FormsAuthentication.LoginUrl.ToLower())) return;
            response.Clear();
            response.ClearContent();
            response.ClearHeaders();
            HttpContext.Current.Server.Transfer("~/anonymous/RedirectToLoginPage.aspx");
            response.End();
        }
    }
}
