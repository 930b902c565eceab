namespace BrasaRa.VelnoLia.LearningSite
{
    public partial class FeaturedCourses
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Literal litTransformedXml;

        protected global::System.Web.UI.WebControls.Button lnkMoreButton;

        protected global::System.Web.UI.WebControls.HiddenField HdnNumItemsDesired;
    }
}
