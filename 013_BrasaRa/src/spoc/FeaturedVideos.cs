/*
 * Supplies the featured videos block: its XSLT file name, and XML whose NumCourses total decides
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
    /// Code Behind for SpocFeaturedVideos.
    /// </summary>
    public class FeaturedVideos : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/FeaturedVideos.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetFeaturedVideos(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // The total is read from NumCourses here; a value of 30 against NumItemsDesired 10
            // shows LnkMore.
            UpdateLnkMoreState(xmlData, "NumCourses");
            return xmlData;
        }
        #endregion
    }
}
