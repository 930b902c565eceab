/*
 * Fetches activity XML filtered by the selected tags, activity types and checkbox options, then
 * renders it through the base page's transform and More-button paging.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.VelnoLia.custom
{
    public class RecentActivity : CustomBasePage
    {
        protected HtmlForm form1;
        protected CheckBox chkIncludePictures;
        protected CheckBox IncludeActivitiesForEveryone;
        protected DropDownList TagOperator;
        protected CheckBoxList cblTags;
        protected CheckBoxList cblActivityTypes;
        protected Button btnSubmit;
        protected Literal litTransformedXml;
        protected Button lnkMoreButton;
        protected HiddenField HdnNumItemsDesired;

        /// <summary>
        /// All activity types are listed and pre-selected, so by default no type is filtered out.
        /// </summary>
        protected void cblActivityTypes_DataBinding(object sender, EventArgs e)
        {
            DataBindActivityTypesIntoCheckBoxList(cblActivityTypes, true);
        }

        /// <summary>
        /// Tags start unselected; an empty selection reaches the service as an empty string.
        /// </summary>
        protected void cblTags_DataBinding(object sender, EventArgs e)
        {
            DataBindAllTagsIntoCheckBoxList(cblTags, false);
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

        protected override string GetXml(VelreVioWS.SharePointV2 velreVioWs)
        {
            // The tag operator is true only when the selected value is exactly "AND"; any other
            // value, such as "OR", is passed as false.
            string xmlData = velreVioWs.GetLearningActivity(NumItemsDesired,
                                         GetSelectedIDsFromCheckBoxList(cblTags),
                                         "AND".Equals(TagOperator.SelectedValue),
                                         IncludeActivitiesForEveryone.Checked,
                                         GetSelectedIDsFromCheckBoxList(cblActivityTypes),
                                         chkIncludePictures.Checked.ToString(),
                                         CurrentUserEncryptedNetworkAlias());

            // A missing or non-numeric numActivities value leaves the total at int.MaxValue, which
            // keeps the More button visible.
            UpdateLnkMoreState(xmlData, "numActivities");
            return xmlData;
        }

        protected override string GetXsltUrl()
        {
            return Paths.VelreVioUrl() + "/Anonymous/RecentActivity.xslt";
        }

        #endregion
    }
}
