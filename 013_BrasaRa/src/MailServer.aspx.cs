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
            // A missing Target redirects to AccessDenied. A Target ending in neither .mail nor
            // .eml is transferred there, which ends the request.
            if (target == null)
            {
                Response.Redirect("AccessDenied.aspx", true);
                return;
            }
            if (!target.ToLower().EndsWith(".mail") && !target.ToLower().EndsWith(".eml"))
            {
                Server.Transfer("AccessDenied.aspx");
            }
            // Target is a virtual path mapped onto disk. The file's text is sent as a download
            // named mail.eml.
            var sr = File.OpenText(Server.MapPath(target));
            var data = sr.ReadToEnd();
            sr.Close();
            Response.Clear();
            Response.AppendHeader("content-disposition", "attachment; filename=mail.eml");
            Response.AppendHeader("content-type", "message/rfc822");
            Response.BinaryWrite(Utils.StringToByteArray(data));
            Response.End();
        }
        #endregion
    }
}
