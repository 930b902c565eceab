namespace BrasaRa
{
    public partial class DeepLink
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
