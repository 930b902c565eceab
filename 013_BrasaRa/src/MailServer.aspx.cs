/*
 * Streams a stored mail file back to the browser as a downloadable message. The query string's
 * Target is checked for a mail extension and for lying inside the Data folder before the file is
 * read as text and written to the response.
 */
using System;
using System.IO;
using BrasaRa.WebComponents;

namespace BrasaRa
{
    public partial class MailServer : SS_BasePage
    {
        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            var target = Request.QueryString["Target"];
            if (target == null)
            {
                Response.Redirect("AccessDenied.aspx", true);
                return;
            }
            // The extension test is case-insensitive, so "Msg.EML" passes as well as "msg.eml".
            if (!target.ToLower().EndsWith(".mail") && !target.ToLower().EndsWith(".eml"))
            {
                Server.Transfer("AccessDenied.aspx");
            }
            // Only stored messages in the site's Data folder are served.
            var dataFolder = Path.GetFullPath(Server.MapPath("~/Data")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(Server.MapPath(target));
            // GetFullPath collapses ".." segments first, so this prefix test compares real
            // locations, and the trailing separator on dataFolder keeps a sibling folder such as
            // "Data2" from matching.
            if (!path.StartsWith(dataFolder, StringComparison.OrdinalIgnoreCase))
            {
                Server.Transfer("AccessDenied.aspx");
            }
            var sr = File.OpenText(path);
            var data = sr.ReadToEnd();
            sr.Close();
            Response.Clear();
            // Every download is named mail.eml, whatever the stored file's own name.
            Response.AppendHeader("content-disposition", "attachment; filename=mail.eml");
            Response.AppendHeader("content-type", "message/rfc822");
            Response.BinaryWrite(Utils.StringToByteArray(data));
            Response.End();
        }
        #endregion
    }
}
