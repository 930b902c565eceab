/*
 * Supplies the featured events block: its XSLT file name, and XML whose NumEvents total decides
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
    /// Code Behind for SpocFeaturedEvents.
    /// </summary>
    public class FeaturedEvents : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/FeaturedEvents.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetFeaturedEvents(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // Only the text between the first <NumEvents> and the first </NumEvents> is parsed; a
            // total of 12 with NumItemsDesired 10 keeps LnkMore visible.
            UpdateLnkMoreState(xmlData, "NumEvents");
            return xmlData;
        }
        #endregion
    }
}
