/*
 * Supplies the learning activity feed block: its XSLT file name, and XML whose numActivities total
 * decides whether the LnkMore button shows.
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
    /// Code Behind for SpocLearningActivityFeed.
    /// </summary>
    public class LearningActivityFeed : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/LearningActivityFeed.xslt";
        }

        protected override string GetXml()
        {
            // IncludePictures is passed as its string form, between the item count and the
            // encrypted alias.
            string xmlData = SharePointV2.GetLearningActivityFeed(NumItemsDesired, IncludePictures.ToString(), CurrentEncryptedNetworkAlias);
            // The search is ordinal, so the element must be named exactly numActivities,
            // lower-case first letter included.
            UpdateLnkMoreState(xmlData, "numActivities");
            return xmlData;
        }
        #endregion
    }
}
