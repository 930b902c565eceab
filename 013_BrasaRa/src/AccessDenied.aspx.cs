/*
 * Shows an error or access-denied message taken from the query string; a non-empty Error wins over
 * Reason, and NoBack hides the back link.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa {
    public class AccessDenied : System.Web.UI.Page {
        protected HtmlGenericControl h1;
        protected HtmlGenericControl reason;
        protected HyperLink lnkBack;

        protected void Page_Load(object sender, EventArgs e) {
            if (!string.IsNullOrEmpty(Request.QueryString["Error"])) {
                h1.InnerText = "Error";
                // Error is HTML-encoded before CreateLinksFromText runs, and the result is
                // inserted as HTML.
                reason.InnerHtml = DataUtils.CreateLinksFromText(Server.HtmlEncode(Request.QueryString["Error"]));
            } else if (!string.IsNullOrEmpty(Request.QueryString["Reason"])) {
                // Reason is used only when Error is empty, and the heading stays unchanged.
                reason.InnerHtml = "You do not have access to the requested page.<br><br>Access Denied due to \"" + Server.HtmlEncode(Request.QueryString["Reason"]) + "\".";
            }

            // Any non-empty NoBack value hides the link, whatever Error or Reason hold.
            if (!string.IsNullOrEmpty(Request.QueryString["NoBack"])) {
                lnkBack.Visible = false;
            }
        }
    }
}
