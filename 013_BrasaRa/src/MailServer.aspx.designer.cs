namespace BrasaRa
{
    public partial class MailServer
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
