/*
 * Supplies the featured courses block: its XSLT file name, and XML whose NumCourses total decides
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
    /// Code Behind for SpocFeaturedCourses.
    /// </summary>
    public class FeaturedCourses : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/FeaturedCourses.xslt";
        }

        protected override string GetXml()
        {
            // NumItemsDesired grows by PageSize on each LnkMore click, so a later postback
            // requests that larger count.
            string xmlData = SharePointV2.GetFeaturedCourses(NumItemsDesired, CurrentEncryptedNetworkAlias);
            UpdateLnkMoreState(xmlData, "NumCourses");
            return xmlData;
        }
        #endregion
    }
}
