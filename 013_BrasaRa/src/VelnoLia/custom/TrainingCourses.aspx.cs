/*
 * Lists training courses filtered by tag selection, course type, search text and a description
 * option, then renders the XML through the base page's transform with paging by the More button.
 * Course tags are loaded into the tag list unselected when it data-binds.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.VelnoLia.custom
{
    public class TrainingCourses : CustomBasePage
    {
        protected HtmlForm form1;
        protected CheckBox IncludeCourseDescriptions;
        protected DropDownList CourseTypes;
        protected DropDownList TagOperator;
        protected CheckBoxList cblTags;
        protected TextBox TxtSearch;
        protected Button btnSubmit;
        protected Literal litTransformedXml;
        protected Button lnkMoreButton;
        protected HiddenField HdnNumItemsDesired;

        /// <summary>
        /// Uses the training-course tag set; the base binder adds an item only for an id,title pair
        /// with a non-empty title.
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
        /// Convert.ToInt32 throws on an empty or non-numeric course type value;
        /// RenderTransformedXml catches that and shows its access error instead of a list.
        /// </summary>
        protected override string GetXml(VelreVioWS.SharePointV2 velreVioWs)
        {
            // Convert the selected course type
            int courseTypeID = Convert.ToInt32(CourseTypes.SelectedValue);

            // Get the XML data from the remote web service
            string xmlData = velreVioWs.GetMyTrainingCourses(NumItemsDesired,
                                          GetSelectedIDsFromCheckBoxList(cblTags),
                                          "AND".Equals(TagOperator.SelectedValue),
                                          IncludeCourseDescriptions.Checked,
                                          TxtSearch.Text,
                                          courseTypeID,
                                          CurrentUserEncryptedNetworkAlias());

            // NumTrainingCourses must match the element name's case, because the tag search is
            // ordinal.
            UpdateLnkMoreState(xmlData, "NumTrainingCourses");

            return xmlData;
        }

        protected override string GetXsltUrl()
        {
            return Paths.VelreVioUrl() + "/Anonymous/TrainingCourses.xslt";
        }

        #endregion
    }
}
