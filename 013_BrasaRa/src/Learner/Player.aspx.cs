using System;
using System.Web;
using System.Web.UI;

namespace BrasaRa.Learner
{
    /// <summary>
    /// The LMS's launch of a course's SCORM package (BrasaRa.DataObjects.ScormUtils links here): the signed-in learner's attempt goes
    /// to the engine's launch page as the integration's registration (VelreVioRegistrationId) and configuration.
    /// </summary>
    public partial class Player : Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string folder = Request.QueryString["folder"] ?? string.Empty;
            var registration = new BrasaRa.ScormEngineIntegration.VelreVioRegistrationId
            {
                TrainingCourseId = BrasaRa.DataObjects.ExtensionMethods.ToInt(Request.QueryString["cid"], 0),
                TrainingCoursePackageNumber = BrasaRa.DataObjects.ExtensionMethods.ToInt(Request.QueryString["pkg"], 0),
                UserId = BrasaRa.DataObjects.User.CurrentUser.ID,
                AttemptId = BrasaRa.DataObjects.ExtensionMethods.ToInt(Request.QueryString["attempt"], 1)
            };
            var configuration = new BrasaRa.ScormEngineIntegration.VelreVioConfiguration
            {
                // the folder is the course's attachments folder (relative to the site) and the package number; the integration adds
                // the number itself to this virtual path, which the player's pages resolve from their own folder
                VirtualPathToTrainingCourseFileAttachments = VirtualPathUtility.ToAbsolute("~/" + (folder.Contains("/") ? folder.Substring(0, folder.LastIndexOf('/')) : folder)),
                StartSco = Request.QueryString["sco"] ?? string.Empty
            };
            string engineUrl = TorsaNor.ScormContentPlayer.Logic.Integration.Implementation.GetConfigurationSetting("CyririoEngineUrl");
            Response.Redirect(engineUrl + "defaultui/launch.aspx?registration=" + HttpUtility.UrlEncode(registration.PersistToString())
                + "&configuration=" + HttpUtility.UrlEncode(configuration.PersistToString())
                + (Request.QueryString["mode"] == "review" ? "&forceReview=true" : string.Empty), false);
            Context.ApplicationInstance.CompleteRequest();
        }

        protected override void Render(HtmlTextWriter writer) { }
    }
}
