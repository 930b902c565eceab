/*
 * Supplies CustomBasePage with this page's hidden item-count field, output literal and "more"
 * button, along with trending-resources XML from the web service and the XSLT used to render it.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.VelnoLia.custom;

namespace BrasaRa.VelnoLia.LearningSite
{
    public partial class TrendingResources : CustomBasePage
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
            // The item count comes from NumItemsDesired, and the request carries the current
            // user's encrypted network alias.
            var xml = velreVioWs.GetTrendingResources(NumItemsDesired, CurrentUserEncryptedNetworkAlias());
            // UpdateLnkMoreState reads the same XML, keyed by NumCourses, before it is returned,
            // so the more button is set from the response being rendered.
            UpdateLnkMoreState(xml, @"NumCourses");
            return xml;
        }

        protected override string GetXsltUrl()
        {
            return Paths.VelreVioUrl() + @"/Anonymous/TrendingResources.xslt";
        }

        #endregion
    }
}
