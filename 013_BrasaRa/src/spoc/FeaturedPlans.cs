/*
 * Supplies the featured plans block: its XSLT file name, and XML whose NumPlans total decides
 * whether the LnkMore button shows.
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
    /// Code Behind for SpocFeaturedPlans.
    /// </summary>
    public class FeaturedPlans : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/FeaturedPlans.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetFeaturedPlans(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // With NumItemsDesired 20 and a NumPlans total of 18, 18 > 20 is false, so LnkMore is
            // hidden.
            UpdateLnkMoreState(xmlData, "NumPlans");
            return xmlData;
        }
        #endregion
    }
}
