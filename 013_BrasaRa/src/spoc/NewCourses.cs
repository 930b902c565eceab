/*
 * Supplies the new courses block: its XSLT file name, and XML whose NumCourses total decides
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
    /// Code Behind for SpocNewCourses.
    /// </summary>
    public class NewCourses : SpocPagedBase
    {
        protected HtmlForm form;

        #region Protected Methods

        protected override string GetFileNameOfVelreVioXslt()
        {
            return "Anonymous/NewCourses.xslt";
        }

        protected override string GetXml()
        {
            string xmlData = SharePointV2.GetNewCourses(NumItemsDesired, CurrentEncryptedNetworkAlias);
            // A NumCourses total of 10 with NumItemsDesired 10 hides LnkMore, since 10 > 10 is
            // false.
            UpdateLnkMoreState(xmlData, "NumCourses");
            return xmlData;
        }
        #endregion
    }
}
