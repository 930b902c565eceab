/*
 * Supplies the current events block: its XSLT file name, and XML whose NumEvents total decides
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
    /// Code Behind for SpocCurrentEvents.
    /// </summary>
    public class CurrentEvents : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/CurrentEvents.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetCurrentEvents(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // A NumEvents total of 5 against NumItemsDesired 5 hides LnkMore, since 5 > 5 is
            // false.
            UpdateLnkMoreState(xmlData, "NumEvents");
            return xmlData;
        }
        #endregion
    }
}
