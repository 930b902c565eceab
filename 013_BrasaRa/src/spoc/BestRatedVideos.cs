/*
 * Supplies the best-rated videos block: its XSLT file name, and XML whose NumCourses total decides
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
    /// Code Behind for SpocBestRatedVideos.
    /// </summary>
    public class BestRatedVideos : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/BestRatedVideos.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetBestRatedVideos(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // With NumItemsDesired 10 and <NumCourses>25</NumCourses>, 25 > 10 shows LnkMore; a
            // missing element also leaves it shown.
            UpdateLnkMoreState(xmlData, "NumCourses");
            return xmlData;
        }
        #endregion
    }
}
