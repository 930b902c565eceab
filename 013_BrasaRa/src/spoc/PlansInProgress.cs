/*
 * Supplies the plans in progress block: its XSLT file name, and XML whose NumPlans total decides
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
    /// Code Behind for SpocPlansInProgress.
    /// </summary>
    public class PlansInProgress : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/PlansInProgress.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetPlansInProgress(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // A NumPlans total of 3 against NumItemsDesired 10 hides LnkMore, since 3 > 10 is
            // false.
            UpdateLnkMoreState(xmlData, "NumPlans");
            return xmlData;
        }
        #endregion
    }
}
