namespace BrasaRa
{
    public partial class Logout
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Localize locLogoutComplete;
        protected global::System.Web.UI.WebControls.Panel pnlIntegratedLoginOptions;
        protected global::System.Web.UI.WebControls.HyperLink lnkIntegratedLogin;
        protected global::System.Web.UI.WebControls.HyperLink lnkAnonLogin;
    }
}
