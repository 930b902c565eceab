using System;
using System.Linq;
using System.Web.UI.HtmlControls;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Apps;
using BrasaRa.WebComponents;
using Telerik.Web.UI;

/*
 * This page is designed to be called with a querystring in one of two formats
 * 1) ?TrainingCourseID=123&AttachmentID=456
 * 2) ?TrainingCourseID=123&ContentVersionID=789
 * The #1 version is used when the user specifies a file that they would like access to. They might be using the working copy of the content, a previous version, or a future date-dependent version with a specific note for them. In all of these cases, there will only ever be the one version shown to that user. The system knows the version identifier from the version identity (not listed in the URL directly).
 * The #2 version is used when a date-displayed version prompt is called (via the Telerik Dialog window component), and then the visiting user's browser redirects with a specific version identifier. In this version, the version identifier is explicitly added to the URL.
 */

namespace BrasaRa
{
  public class TrainingCourseAttachmentRouter : SS_BasePage
  {
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
      Framework _framework = new Framework();
      // -1 is the fallback. Later checks treat values not above zero as absent.
      int _trainingCourseID = Utils.GetIntFromQueryStringVar(Request.QueryString["TrainingCourseID"], -1);
      int _attachmentID = Utils.GetIntFromQueryStringVar(Request.QueryString["AttachmentID"], -1);
      int _trainingCourseContentVersionID = Utils.GetIntFromQueryStringVar(Request.QueryString["ContentVersionID"], -1);

      int _scorm = Utils.GetIntFromQueryStringVar(Request.QueryString["Scorm"], -1);


      // Response.Redirect ends the response by default, so nothing below runs for Scorm=1.
      if (_scorm == 1) // This is "Play/Preview" SCORM
      {
        Response.Redirect(string.Format("{0}/Learner/courses/{1}&play=1", Paths.VelreVioUrl(), _trainingCourseID));
      }


      // A migrated resource takes precedence. A positive ID redirects to ResourceViewer, and no
      // access is tracked on this page.
      var attachments = new TrainingCourseFileAttachments(_trainingCourseID);
      var nResourceID = attachments.GetMigratedResourceID(_attachmentID, _trainingCourseContentVersionID);

      if (nResourceID > 0)
      {
        var sURL = string.Format("{0}/Learner/ResourceViewer.aspx?rid={1}", Paths.ApplicationUrl(), nResourceID);
        if (!string.IsNullOrEmpty(sURL))
        {
          Response.Clear();
          Response.Redirect(sURL, true);
        }
      }

      var sFilePath = "";
      var sDisplayName = "";
      // Defaults used when nothing matches. An empty path means no tracking and no redirect.
      var nDisplayedVersionNumber = 1;
      var isExternalContent = false;

      if (_trainingCourseContentVersionID > 0) // If we have some specific Version ID, we need to route to it. This version would have been selected by the date-specific prompt
      {   
        var dsContent = attachments.RetrieveContentVersion(_trainingCourseContentVersionID);
        // Only the first row of the version lookup is read.
        sDisplayName = dsContent.Tables[0].Rows[0]["DisplayName"].ToString();
        nDisplayedVersionNumber = Convert.ToInt32(dsContent.Tables[0].Rows[0]["VersionNumber"]);

        if (Convert.ToBoolean(dsContent.Tables[0].Rows[0]["IsExternalContent"]))
        {
          isExternalContent = true;
          sFilePath = dsContent.Tables[0].Rows[0]["ExternalContentURL"].ToString();
        } 
        else
        {
          sFilePath = attachments.GetFileURL(dsContent.Tables[0].Rows[0]["FileName"].ToString(), dsContent.Tables[0].Rows[0]["PackageNumber"].ToString()); 
        }
      }
      else
      {
        // Picks the newest version of the attachment. Filtering on ID and sorting VersionNumber
        // descending puts, say, version 3 ahead of 1 and 2. That row's version ID is what gets
        // tracked.
        var prDataSet = attachments.Retrieve(true, true);
        var dvAttachments = prDataSet.Tables[0].DefaultView;
        dvAttachments.RowFilter = string.Format("ID = {0}", _attachmentID);
        dvAttachments.Sort = "VersionNumber DESC";

        if (dvAttachments.Count >= 1)
        {
          sDisplayName = dvAttachments[0]["DisplayName"].ToString();
          nDisplayedVersionNumber = Convert.ToInt32(dvAttachments[0]["VersionNumber"]);
          _trainingCourseContentVersionID = Convert.ToInt32(dvAttachments[0]["TrainingCourseContentVersionID"]);

          if (Convert.ToBoolean(dvAttachments[0]["IsExternalContent"]))
          {
            isExternalContent = true;
            sFilePath = dvAttachments[0]["ExternalContentURL"].ToString();
          } 
          else 
          {
            sFilePath = attachments.GetFileURL(dvAttachments[0]["FileName"].ToString(), dvAttachments[0]["PackageNumber"].ToString());
          }
        };
      }

      // Access is recorded before the redirect, because Redirect with true ends the response.
      if (!string.IsNullOrEmpty(sFilePath))
      {
        new TrainingCourseFileAttachments().TrackContentAccess(
            _trainingCourseID,
            _framework.session.currentUser.Id,
            _trainingCourseContentVersionID,
            nDisplayedVersionNumber,
            sDisplayName,
            isExternalContent
          );

        Response.Clear();
        Response.Redirect(sFilePath, true);
      };
    }
  }
}
