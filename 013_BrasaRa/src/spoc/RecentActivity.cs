/*
 * Supplies the tagged learning activity block: its XSLT file name, and XML whose numActivities
 * total decides whether the LnkMore button shows.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.WebServices;

namespace BrasaRa.spoc
{
    /// <summary>
    /// Code Behind for SpocRecentActivity.
    /// </summary>
    public class RecentActivity : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/RecentActivity.xslt";
        }

        protected override string GetXml()
        {
            // "AND".Equals(TagOperator) is true only for exactly AND; lower-case and, any other
            // text, or a null TagOperator gives false without throwing.
            string xmlData = SharePointV2.GetLearningActivity(NumItemsDesired, TagIDs, "AND".Equals(TagOperator),
                                                              IncludeEveryone, LearningActivityTypeIDs,
                                                              IncludePictures.ToString(), CurrentEncryptedNetworkAlias);
            // The search is ordinal, so the element must be named exactly numActivities.
            UpdateLnkMoreState(xmlData, "numActivities");
            return xmlData;
        }
        #endregion
    }
}
