namespace BrasaRa.Utilities
{
    public partial class ShowStartPage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
