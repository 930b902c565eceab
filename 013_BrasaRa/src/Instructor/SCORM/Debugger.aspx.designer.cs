namespace BrasaRa.Instructor.SCORM
{
    public partial class Debugger
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl errorAlert;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl errorFreeContent;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl deletedRecordsWarning;

        protected global::BrasaRa.UserControls.LaunchHistoryControl LaunchHistoryControl1;

        protected global::TorsaNor.ScormContentPlayer.WebControls.ActivityTreeControl ActivityTree1;
    }
}
