/*
 * Shows the current user's recent activity by filling in the base page's hooks: the literal the
 * output goes into, the paging controls, the web service call that returns the XML, and the
 * stylesheet that transforms it. The activity-type list is filled with learning activity types,
 * all pre-selected, when it data-binds.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.VelnoLia.custom
{
    public class MyRecentActivity : CustomBasePage
    {
        protected HtmlForm form1;
        protected CheckBox chkIncludePictures;
        protected CheckBoxList cblActivityTypes;
        protected Button btnSubmit;
        protected Literal litTransformedXml;
        protected Button lnkMoreButton;
        protected HiddenField HdnNumItemsDesired;

        /// <summary>
        /// The base binder fills the list only while it is empty, so later DataBind calls on
        /// postbacks add no duplicates.
        /// </summary>
        protected void cblActivityTypes_DataBinding(object sender, EventArgs e)
        {
            DataBindLearningActivityTypesIntoCheckBoxList(cblActivityTypes, true);
        }

        #region custom abstract methods

        protected override HiddenField HiddenNumItemsDesired()
        {
            return HdnNumItemsDesired;
        }

        protected override Literal LitTransformedXml()
        {
            return litTransformedXml;
        }

        protected override Button LinkButtonMore()
        {
            return lnkMoreButton;
        }

        /// <summary>
        /// NumItemsDesired is the default 10 on a normal request and the hidden field value plus 10
        /// after a More click; the selected type IDs go as one comma-separated string and the
        /// picture flag as "True" or "False".
        /// </summary>
        protected override string GetXml(VelreVioWS.SharePointV2 velreVioWs)
        {
            // Get the XML data from the remote web service
            string xmlData = velreVioWs.GetRecentActivityForUser(CurrentUserNetworkAlias(),
                                              NumItemsDesired,
                                              GetSelectedIDsFromCheckBoxList(cblActivityTypes),
                                              chkIncludePictures.Checked.ToString(),
                                              CurrentUserEncryptedNetworkAlias());

            // The total is read from numActivities with an ordinal, case-sensitive search; for
            // example, a total of 25 with 20 desired keeps More visible, and 20 hides it.
            UpdateLnkMoreState(xmlData, "numActivities");
            return xmlData;
        }

        protected override string GetXsltUrl()
        {
            return Paths.VelreVioUrl() + "/Anonymous/MyRecentActivity.xslt";
        }

        #endregion
    }
}
