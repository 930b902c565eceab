/*
 * Fills the location dropdown from either distinct training-room office locations or combined
 * training and user locations. It localizes the online and All entries and preselects the current
 * user's saved preferred location. A saved value missing from the list is inserted at the top if
 * it is a valid company location; otherwise the user's own location is tried. Changing the
 * selection writes it back to the instructor-site preference unless saving is off or SSCMode is
 * set.
 */
#region Using Directives

using BrasaRa.DataObjects;
using BrasaRa.WebComponents;
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using static BrasaRa.UserControls.LocationDropDownListBaseClass;
using DataUtils = BrasaRa.DataObjects.DataUtils;
using User = BrasaRa.DataObjects.User;

#endregion

namespace BrasaRa.UserControls
{
    public class OfficeLocationDropDownList : LocationDropDownListBaseClass
    {
        /// <summary>
        /// Flags are set before DataBind; HideOnline, HideAllLocations and IncludeUserLocations are
        /// read there.
        /// </summary>
        public bool HideOnline;
        public bool HideAllLocations;
        public bool IncludeUserLocations;
        public bool IsInstructorSite;

        public override void DataBind()
        {
            base.DataBind();

            if (Utils.is_iOS())
            {
                ddlLocation.CssClass = "iOS";
            }

            ddlLocation.DataSource = !IncludeUserLocations
                            ? ss.training.rooms.RetrieveDistinctOfficeLocations().Tables[0].DefaultView
                            : new CompanyLocations().RetrieveTrainingAndUserLocations().Tables[0].DefaultView;
            ddlLocation.DataValueField = "OfficeLocation";
            ddlLocation.DataTextField = "OfficeLocation";
            ddlLocation.DataBind();

            // Requires the bound data to contain an item with value 'online'; FindByValue returns
            // null otherwise.
            ddlLocation.Items.FindByValue(OnlineValue).Text = DataUtils.GetGlobalResource(OnlineValue);

            // Inserted after binding so 'All' sits at index 0, ahead of the bound locations.
            if (!HideAllLocations)
                ddlLocation.Items.Insert(0, new ListItem(DataUtils.GetGlobalResource("All"), AllLocationsValue));

            if (HideOnline)
                ddlLocation.Items.Remove(ddlLocation.Items.FindByValue(OnlineValue));

            else
                ddlLocation.Items.FindByValue(OnlineValue).Text = DataUtils.GetGlobalResource(OnlineValue);

            // SSCMode selects which stored preference supplies the location to preselect.
            String selLocation = SSCMode
                                    ? (String)ss.session.currentUser.preferences.PreferredOfficeLocation
                                    : (String)ss.session.currentUser.preferences.InstructorSitePreferredOfficeLocation;

            if (ddlLocation.Items.FindByValue(selLocation) == null)
            {
                // A missing saved location is added only when IsValidLocationToAdd accepts it.
                if (IsValidLocationToAdd(selLocation))
                {
                    ddlLocation.Items.Insert(0, new ListItem(selLocation, selLocation));
                }
                else
                {
                    // Falls back to the user's own location; 'Unknown' is not added as an item,
                    // and an existing entry is not duplicated.
                    selLocation = User.Get(ss.session.currentUser.Id, true).Location;
                    if (selLocation != "Unknown" && ddlLocation.Items.FindByValue(selLocation) == null)
                    {
                        ddlLocation.Items.Insert(0, new ListItem(selLocation, selLocation));
                    }
                }
            }

            // SelectItemByValue returns false and selects index 0 if the selection throws.
            this.SelectItemByValue(selLocation);
        }

        /// <summary>
        /// A location qualifies only if RetrieveByName returns rows and it is not one of the
        /// reserved values 'All Locations', 'Unknown' or 'online'. A name with no matching rows
        /// returns false.
        /// </summary>
        protected Boolean IsValidLocationToAdd(String location)
        {
            Boolean result = true;

            CompanyLocations location_list = new CompanyLocations();
            DataSet dsLocation = location_list.RetrieveByName(location);

            if (dsLocation.Tables[0].Rows.Count > 0)
            {
                if (location == AllLocationsValue
                    || location == "Unknown"
                    || location == OnlineValue)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The preference is stored before the base raises SelectedIndexChanged, so subscribers
        /// already see the saved value.
        /// </summary>
        protected override void ddlLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SaveSelectedItem && !SSCMode)
            {
                ss.session.currentUser.preferences.InstructorSitePreferredOfficeLocation = this.ddlLocation.SelectedValue;
            }
            
            base.ddlLocation_SelectedIndexChanged(sender, e);
        }
    }
}
