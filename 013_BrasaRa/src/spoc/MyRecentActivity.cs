/*
 * Supplies the recent activity block for CurrentNetworkAlias: its XSLT file name, and XML whose
 * numActivities total decides whether LnkMore shows.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.WebServices;

namespace BrasaRa.spoc
{
    /// <summary>
    /// Code Behind for SpocMyRecentActivity.
    /// </summary>
    public class MyRecentActivity : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/MyRecentActivity.xslt";
        }

        protected override string GetXml()
        {
            // Both the plain CurrentNetworkAlias and the encrypted alias are sent, along with the
            // item count, ActivityTypeIDs and IncludePictures as a string.
            string xmlData = SharePointV2.GetRecentActivityForUser(CurrentNetworkAlias, NumItemsDesired, ActivityTypeIDs, 
                                                                   IncludePictures.ToString(), CurrentEncryptedNetworkAlias);
            UpdateLnkMoreState(xmlData, "numActivities");
            return xmlData;
        }
        #endregion
    }
}
