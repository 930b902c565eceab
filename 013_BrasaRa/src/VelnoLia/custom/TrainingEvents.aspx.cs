/*
 * Lists the user's upcoming training events filtered by tags, office locations, search text, a day
 * range and several checkboxes, then renders the XML through the base page's transform and
 * More-button paging. Tag and office location lists are filled unselected when they data-bind.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;

namespace BrasaRa.VelnoLia.custom
{
    public class TrainingEvents : CustomBasePage
    {
        protected HtmlForm form1;
        protected CheckBox IncludeEventDescriptions;
        protected CheckBox IncludeOnlineClasses;
        protected CheckBox IncludeFullClasses;
        protected DropDownList TagOperator;
        protected CheckBoxList cblTags;
        protected CheckBoxList cblOfficeLocations;
        protected TextBox TxtSearch;
        protected TextBox TxtNumFutureDays;
        protected Button btnSubmit;
        protected Literal litTransformedXml;
        protected Button lnkMoreButton;
        protected HiddenField HdnNumItemsDesired;

        protected void cblTags_DataBinding(object sender, EventArgs e)
        {
            DataBindTrainingEventTagsIntoCheckBoxList(cblTags, false);
        }

        /// <summary>
        /// Office locations reuse the tag parser with location elements, so each entry is split at
        /// its first comma into ID and title; for example, 12,North Office becomes value 12 and
        /// text North Office.
        /// </summary>
        protected void cblOfficeLocations_DataBinding(object sender, EventArgs e)
        {
            DataBindOfficeLocationsIntoCheckBoxList(cblOfficeLocations, false);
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
            // When the day box is blank or not a whole number, TryParse leaves numFutureDays at 0
            // and 0 is sent; "90" is sent as 90.
            int numFutureDays;
            int.TryParse(TxtNumFutureDays.Text, out numFutureDays);
            string xmlData = velreVioWs.GetMyFutureTrainingEvents(NumItemsDesired,
                                            GetSelectedIDsFromCheckBoxList(cblTags),
                                            "AND".Equals(TagOperator.SelectedValue),
                                            TxtSearch.Text,
                                            numFutureDays,
                                            IncludeEventDescriptions.Checked,
                                            IncludeOnlineClasses.Checked,
                                            GetSelectedIDsFromCheckBoxList(cblOfficeLocations),
                                            IncludeFullClasses.Checked,
                                            CurrentUserEncryptedNetworkAlias());
            // The count comes from NumTrainingEvents; more events than NumItemsDesired keeps the
            // More button visible.
            UpdateLnkMoreState(xmlData, "NumTrainingEvents");

            return xmlData;
        }

        protected override string GetXsltUrl()
        {
            return Paths.VelreVioUrl() + "/Anonymous/TrainingEvents.xslt";
        }

        #endregion
    }
}
