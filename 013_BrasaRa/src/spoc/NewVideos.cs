/*
 * Supplies the new videos block: its XSLT file name, and XML whose NumCourses total decides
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
    /// Code Behind for SpocNewVideos.
    /// </summary>
    public class NewVideos : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/NewVideos.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetNewVideos(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // The total is NumCourses here; with NumItemsDesired 15 and a total of 40, LnkMore
            // shows, as 40 > 15.
            UpdateLnkMoreState(xmlData, "NumCourses");
            return xmlData;
        }
        #endregion
    }
}
