/*
 * Lists training resources filtered by tags, search text and resource-kind checkboxes, then
 * renders the XML through the base page's transform and More-button paging. Training-course tags
 * fill the tag list, unselected, when it data-binds.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.VelnoLia.custom
{
    public class TrainingResources : CustomBasePage
    {
        protected HtmlForm form1;
        protected CheckBox IncludeELearningResources;
        protected CheckBox IncludeFileResources;
        protected CheckBox IncludeLinkResources;
        protected CheckBox IncludeCourseTitles;
        protected CheckBox IncludeCoursesWithoutResources;
        protected DropDownList TagOperator;
        protected CheckBoxList cblTags;
        protected TextBox TxtSearch;
        protected Button btnSubmit;
        protected Literal litTransformedXml;
        protected Button lnkMoreButton;
        protected HiddenField HdnNumItemsDesired;

        /// <summary>
        /// Uses the same course tag set as the training courses page, so tag IDs selected here
        /// refer to course tags.
        /// </summary>
        protected void cblTags_DataBinding(object sender, EventArgs e)
        {
            DataBindTrainingCourseTagsIntoCheckBoxList(cblTags, false);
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
        /// All five include checkboxes are sent as separate flags, in the order the service call
        /// lists them.
        /// </summary>
        protected override string GetXml(VelreVioWS.SharePointV2 velreVioWs)
        {
            //Create empty variable and populate only if the text box has search text in it otherwise keep it empty
            string txtSearch = TxtSearch.Text;
            // Whitespace-only input such as three spaces is sent as an empty string; any other
            // text is sent untrimmed, spaces included.
            if (string.IsNullOrWhiteSpace(txtSearch))
            {
                txtSearch = string.Empty;
            }

            // Get the XML data from the remote web service
            string xmlData = velreVioWs.GetMyTrainingResourcesV2(NumItemsDesired,
                                            GetSelectedIDsFromCheckBoxList(cblTags),
                                            "AND".Equals(TagOperator.SelectedValue),
                                            txtSearch,
                                            IncludeCourseTitles.Checked,
                                            IncludeCoursesWithoutResources.Checked,
                                            IncludeELearningResources.Checked,
                                            IncludeFileResources.Checked,
                                            IncludeLinkResources.Checked,
                                            CurrentUserEncryptedNetworkAlias());

            // NumTrainingResources is looked up case-sensitively; if it is missing, More stays
            // visible, because the total defaults to int.MaxValue.
            UpdateLnkMoreState(xmlData, "NumTrainingResources");

            return xmlData;
        }

        protected override string GetXsltUrl()
        {
            return Paths.VelreVioUrl() + "/Anonymous/TrainingResources.xslt";
        }

        #endregion
    }
}
