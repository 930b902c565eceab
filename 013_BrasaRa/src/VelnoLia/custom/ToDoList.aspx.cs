/*
 * Renders the current user's to-do list by fetching its XML and naming its stylesheet for the base
 * page's transform, without paging.
 */
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.VelreVioWS;

namespace BrasaRa.VelnoLia.custom
{
    public class ToDoList : CustomBasePage
    {
        protected HtmlForm form1;
        protected Literal litTransformedXml;

        #region custom abstract methods

        /// <summary>
        /// Returning null from both paging hooks makes the base page skip hooking up and updating
        /// the More button; the hidden field is read only in that button's click handler, so it is
        /// never used here.
        /// </summary>
        protected override HiddenField HiddenNumItemsDesired()
        {
            return null;
        }

        protected override Literal LitTransformedXml()
        {
            return litTransformedXml;
        }

        protected override Button LinkButtonMore()
        {
            return null;
        }

        protected override string GetXml(SharePointV2 velreVioWs)
        {
            // Get the XML data from the remote web service
            return velreVioWs.GetMyToDoList(CurrentUserEncryptedNetworkAlias());
        }

        protected override string GetXsltUrl()
        {
            return Paths.VelreVioUrl() + "/Anonymous/ToDoList.xslt";
        }

        #endregion
    }
}
