namespace BrasaRa.Utilities
{
    public partial class ReloadStartPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
