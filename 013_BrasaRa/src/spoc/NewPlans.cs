/*
 * Supplies the new plans block: its XSLT file name, and XML whose NumPlans total decides whether
 * the LnkMore button shows.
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
    /// Code Behind for SpocNewPlans.
    /// </summary>
    public class NewPlans : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/NewPlans.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetNewPlans(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // With NumItemsDesired 10 and NumPlans 11, LnkMore shows; one click raises the request
            // to 10 plus PageSize.
            UpdateLnkMoreState(xmlData, "NumPlans");
            return xmlData;
        }
        #endregion
    }
}
