using System.Web;

namespace BrasaRa.WebComponents
{
    public class SS_BaseUserControl : System.Web.UI.UserControl
    {
        protected override void OnInit(System.EventArgs e)
        {
            HttpContext.Current.Trace.Write("SS_BaseUserControl.OnInit()", "Begin");

            base.OnInit(e);

            HttpContext.Current.Trace.Write("SS_BaseUserControl.OnInit()", "End");
        }

        /// <summary>
        /// Redirect with endResponse true stops the request, so only a local ReturnURL reaches the
        /// second redirect.
        /// </summary>
        protected static void ReturnToURL()
        {
            string returnUrl = HttpContext.Current.Request.QueryString["ReturnURL"];

            if (returnUrl == null || !IsLocalUrl(returnUrl))
            {
                HttpContext.Current.Response.Redirect(HttpContext.Current.Request.Url.OriginalString, true); //reload the URL, but with URL params
            }

            HttpContext.Current.Response.Redirect(returnUrl, true);
        }

        /// <summary>
        /// Allows only "/x" or "~/x" paths; "//host", "/\host", and whitespace or control
        /// characters after the slash are rejected.
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            if (url.StartsWith("~/"))
            {
                url = url.Substring(1);
            }

            return url[0] == '/' && (url.Length == 1 || (url[1] != '/' && url[1] != '\\' && !char.IsWhiteSpace(url[1]) && !char.IsControl(url[1])));
        }

        /// <summary>
        /// Returns the page's URL with the URL parameters as query string parameters.  Use this method to capture the STOM parameters for use with a ReturnURL parameter.
        /// </summary>
        /// <returns>The page's URL with the URL parameters as query string parameters</returns>
        protected static string ReturnURL()
        {
            return ReturnURL("");
        }

        /// <summary>
        /// The anchor is encoded along with the path: "/p.aspx" with anchor "x" gives
        /// "ReturnURL=%2fp.aspx%23x".
        /// </summary>
        protected static string ReturnURL(string AnchorName)
        {
            string ReturnURL = HttpContext.Current.Request.Url.PathAndQuery;


            if (AnchorName != "")
                ReturnURL = string.Format(ReturnURL + "#{0}", AnchorName);

            string ID = HttpContext.Current.Server.UrlEncode(ReturnURL);

            return string.Format("ReturnURL={0}", ID);
        }
    }
}
