/*
 * Supplies the important deadlines block: its XSLT file name, and XML whose NumPlans total decides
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
    /// Code Behind for SpocImportantDeadlines.
    /// </summary>
    public class ImportantDeadlines : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/ImportantDeadlines.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetImportantDeadlines(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // The tag name must match the element in the service XML; if NumPlans is absent the
            // total stays int.MaxValue and LnkMore shows.
            UpdateLnkMoreState(xmlData, "NumPlans");
            return xmlData;
        }
        #endregion
    }
}
