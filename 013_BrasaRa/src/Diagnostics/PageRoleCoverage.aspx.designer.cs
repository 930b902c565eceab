namespace BrasaRa.Diagnostics
{
    public partial class PageRoleCoverage
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox startDirTB;

        protected global::System.Web.UI.WebControls.Button launchB;

        protected global::System.Web.UI.WebControls.Label outputL;

        protected global::System.Web.UI.WebControls.Label lblPagesWithNoRoles;
    }
}
