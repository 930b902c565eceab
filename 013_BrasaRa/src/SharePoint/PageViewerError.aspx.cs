/*
 * Shows an error page built from the msg query parameter that PageViewer sends.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using System.Web.Http;
using System.Web.Http.Routing;

namespace BrasaRa.SharePoint
{
    public class PageViewerError : System.Web.UI.Page
    {
        public string ErrorMessage = string.Empty;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Encoding makes any markup in the message render as text.
            ErrorMessage = HttpUtility.HtmlEncode(Request["msg"]);
        }
    }
}
