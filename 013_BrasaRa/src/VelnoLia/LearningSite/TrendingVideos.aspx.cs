/*
 * Same pattern as the trending-resources page: CustomBasePage gets this page's controls,
 * trending-videos XML from the web service and a matching XSLT location.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.VelnoLia.custom;

namespace BrasaRa.VelnoLia.LearningSite
{
    public partial class TrendingVideos : CustomBasePage
    {
        #region Public Methods and Operators

        protected override HiddenField HiddenNumItemsDesired()
        {
            return HdnNumItemsDesired;
        }

        protected override Literal LitTransformedXml()
        {
            return litTransformedXml;
        }

        protected override Button LinkButtonMore()
        {
            return lnkMoreButton;
        }

        #endregion

        #region Methods

        protected override string GetXml(VelreVioWS.SharePointV2 velreVioWs)
        {
            // The request asks for NumItemsDesired items for the current user, who is identified
            // by an encrypted network alias.
            var xml = velreVioWs.GetTrendingVideos(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            // The NumCourses key is passed here as well, so the more button's state comes from
            // this same response.
            UpdateLnkMoreState(xml, @"NumCourses");
            return xml;
        }

        protected override string GetXsltUrl()
        {
            // The stylesheet sits under the Anonymous folder of Paths.VelreVioUrl().
            return Paths.VelreVioUrl() + @"/Anonymous/TrendingVideos.xslt";
        }

        #endregion
    }
}
