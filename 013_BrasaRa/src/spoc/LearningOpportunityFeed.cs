/*
 * Supplies the learning opportunity feed block: its XSLT file name, and XML whose numActivities
 * total decides whether the LnkMore button shows.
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
    /// Code Behind for SpocLearningOpportunityFeed.
    /// </summary>
    public class LearningOpportunityFeed : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/LearningOpportunityFeed.xslt";
        }

        protected override string GetXml()
        {
            // Same argument order as the activity feed: item count, IncludePictures as a string,
            // then the encrypted alias.
            string xmlData = SharePointV2.GetLearningOpportunityFeed(NumItemsDesired, IncludePictures.ToString(), CurrentEncryptedNetworkAlias);
            UpdateLnkMoreState(xmlData, "numActivities");
            return xmlData;
        }
        #endregion
    }
}
