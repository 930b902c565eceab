namespace BrasaRa.Diagnostics
{
    public partial class PageRoleDisplay
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.HtmlControls.HtmlTable prtable;
    }
}
