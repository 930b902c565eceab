/*
 * Applies one set of account, privacy, teaching-feed, approval-policy and role choices to many
 * users at once, and can preview those changes before saving them. Page_Load fills the pick lists
 * on the first load only, but calls LoadUsers on every request to merge the IDs in the hidden
 * field txtAddUserID into the sorted checkbox list cblUsers. btnPreview_Click and SaveChanges walk
 * the same checked users and read the same radio pairs. The preview compares each choice with the
 * stored value and writes an HTML summary into a Literal in the preview window, while SaveChanges
 * assigns the values, calls Save, and then grants or revokes roles. Both reuse the shared
 * ss.users.user slot for the user they are on, and leave any field whose radio pair is unset as it
 * was.
 */
using System;
using System.Data;
using System.Collections;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using global::BrasaRa.WebComponents;
using global::BrasaRa.DataObjects;
using Telerik.Web.UI;

namespace BrasaRa
{
    /// <summary>Administrators add/edit users on this page</summary>
    public partial class AdminUserManager : SS_BasePage
    {
        /// <summary>
        /// Framework instance created with the page. Its users.user property is the single working
        /// slot that LoadUsers, SaveChanges and btnPreview_Click each overwrite with the user they
        /// are processing. Each loop pass reloads the user before reading it, so nothing carried in
        /// the slot from a previous pass or method affects the next one.
        /// </summary>
        protected Framework ss = new Framework();
        /// <summary>
        /// Name stems for the role radio buttons, 18 entries. The position of each stem is also
        /// used as the role ID: both role loops build "rb" + stem + "Granted" and "rb" + stem +
        /// "Denied", and construct UserRole(index). For example, index 7, "USScheduler", pairs
        /// rbUSSchedulerGranted and rbUSSchedulerDenied with role ID 7. Inserting, removing or
        /// reordering entries therefore changes which role each pair controls. The markup must also
        /// contain controls whose IDs match the built names.
        /// </summary>
        private readonly string[] rbPrefixes = {"SSAdministrator", "USAdministrator", "USAudienceMgr", "USDepartmentMgr", "USCreditMgr", "USCatalogMgr", "USLearningPlanMgr", "USScheduler", "USInstructor", "USReporter", "SSOperator", "SSReporter", "SSCourtesyCaller", "SSAlertMgr", "SSServerMgr", "SSNoteMgr", "User", "USThirdPartyCreditEditor"};

        /// <summary>Initialize the page when it is loaded.</summary>
        protected void Page_Load(object sender, EventArgs e)
            {
            // Runs on every request, on the first load and on each postback, before any click
            // handler. As a result, the checkbox list already holds the newly added users when
            // Preview, Apply or OK reads it. The Select-all checkbox is enabled only after this
            // merge, so its state reflects the updated count.
            LoadUsers();

            //enable 'select all users' checkbox only if there is at least one user in the list
            cbSelectAllUsers.Enabled = (cblUsers.Items.Count > 0);

            // List contents, button bindings and panel visibility are set only on the first load.
            // On postbacks the controls keep their items and selections from the previous round
            // trip, so the handlers read the administrator's choices rather than freshly bound
            // defaults.
            if (!Page.IsPostBack)
                {
                //populate the comboboxes

                btnUsers.DataBind();
                // DataBind on these two buttons evaluates any data-binding expressions declared on
                // them in the markup. No other control is bound here except the five pick lists
                // below.
                btnCreateUser.DataBind();

                // Shown on the first load. Nothing in this code hides it again.
                USRolePanel.Visible = true;

                //get all companies
                DataSet dsCompanies = ss.users.RetrieveAllCompanies();
                // Each list takes the first table of the returned DataSet and uses the same column
                // for both text and value. As a result, SaveChanges stores exactly the displayed
                // text. For example, a company shown as "Sales" is saved as "Sales".
                lstCompanies.DataSource = dsCompanies.Tables[0].DefaultView;
                lstCompanies.DataTextField = "Company";
                lstCompanies.DataValueField = "Company";
                lstCompanies.DataBind();
                
                //get all locations
                DataSet dsLocations = ss.users.RetrieveAllLocations();
                // Location follows the same binding pattern. Unlike company, section, department
                // and job title, it has no free-text alternative, so SaveChanges and the preview
                // only ever take it from this list.
                lstLocations.DataSource = dsLocations.Tables[0].DefaultView;
                lstLocations.DataTextField = "Location";
                lstLocations.DataValueField = "Location";
                lstLocations.DataBind();

                //get all sections
                DataSet dsSections = ss.users.RetrieveAllSections();
                // A section can be picked here or typed into txtSection. The radio pair
                // rbSectionChanged and rbSectionSelected decides which of the two SaveChanges
                // uses.
                lstSections.DataSource = dsSections.Tables[0].DefaultView;
                lstSections.DataTextField = "Section";
                lstSections.DataValueField = "Section";
                lstSections.DataBind();

                //get all departments
                DataSet dsDepartments = ss.users.RetrieveAllDepartments();
                // Departments work the same way: either this list or txtDepartment, chosen by
                // rbDepartmentChanged and rbDepartmentSelected.
                lstDepartments.DataSource = dsDepartments.Tables[0].DefaultView;
                lstDepartments.DataTextField = "Department";
                lstDepartments.DataValueField = "Department";
                lstDepartments.DataBind();

                //get all job titles
                DataSet dsJobTitles = ss.users.RetrieveAllJobTitles();
                // Job titles are bound from the JobTitle column. The preview reports job-title
                // changes with the WillBeChangedFromTo resource, not the NameWillBeChangedFromTo
                // resource it uses for company, location, section and department.
                lstJobTitles.DataSource = dsJobTitles.Tables[0].DefaultView;
                lstJobTitles.DataTextField = "JobTitle";
                lstJobTitles.DataValueField = "JobTitle";
                lstJobTitles.DataBind();

                }
            }

        /// <summary>Add the users given in the hidden field to the user list in alphabetical order.</summary>
        protected void LoadUsers()
        {
            // Declared outside the scan loop because its value after the scan decides whether the
            // user still has to be appended at the end.
            int iUser;
            ListItem li;

            // The hidden field holds a comma-separated list of user IDs, such as "12,7". An empty
            // value means nothing to add. Without this check, Split would return one empty entry
            // that Convert.ToInt32 cannot parse.
            if (txtAddUserID.Value != "")
            {
                // Every entry must be a decimal integer. An empty entry, such as the one a
                // trailing comma in "12," produces, makes Convert.ToInt32 throw a FormatException,
                // and nothing in this method catches it.
                Array arrUsers = txtAddUserID.Value.Split(',');
                for (int i = 0; i < arrUsers.Length; i++)
                {
                    // Each ID is loaded into the shared ss.users.user slot, replacing whatever
                    // user was there before.
                    ss.users.user = BrasaRa.DataObjects.User.Get(Convert.ToInt32(arrUsers.GetValue(i)), true);
                    // IDs that do not produce a retrieved user are skipped without any message,
                    // and the loop moves on to the next entry.
                    if (ss.users.user.Retrieved)
                    {
                        // The label is HTML-encoded once here and stored in encoded form as the
                        // item text. The alphabetical comparison below therefore works on the
                        // encoded form, in which characters such as & become entities.
                        string sLabel = HttpUtility.HtmlEncode(ss.users.user.Label);
                        // The first user added to an empty list goes straight in, since there is
                        // nothing to sort against and no duplicate to check for.
                        if (cblUsers.Items.Count == 0)
                        {
                            li = new ListItem();
                            li.Value = ss.users.user.UserID.ToString();
                            li.Text = sLabel;
                            // New items are added checked, so a freshly added user is included in
                            // the next preview or save unless the administrator unchecks them.
                            li.Selected = true;
                            cblUsers.Items.Add(li);
                        }
                        else
                        {
                            //insert new item in alphabetical order
                            for (iUser = 0; iUser < cblUsers.Items.Count; iUser++)
                            {
                                // One scan both checks for a duplicate and finds the insert
                                // position. When the same ID is found, iUser is set to Count + 1
                                // as an exit flag. The loop increment then makes it Count + 2, so
                                // the end-of-list test below fails and nothing is added.
                                if (cblUsers.Items[iUser].Value == ss.users.user.UserID.ToString())
                                {
                                    //item already exists
                                    iUser = cblUsers.Items.Count + 1;
                                }
                                else
                                {
                                    // string.Compare uses the current culture. The user is
                                    // inserted before the first item whose text sorts after the
                                    // label. An item with an equal label does not stop the scan,
                                    // so the new user lands after it. Example: with items "Adams"
                                    // and "Cole" and the label "Baker", Compare("Adams","Baker") <
                                    // 0 and then Compare("Cole","Baker") > 0, so Baker is inserted
                                    // at index 1.
                                    if (string.Compare(cblUsers.Items[iUser].Text, sLabel) > 0)
                                    {
                                        li = new ListItem();
                                        li.Value = ss.users.user.UserID.ToString();
                                        li.Text = sLabel;
                                        li.Selected = true;
                                        cblUsers.Items.Insert(iUser, li);
                                        // After the insert, Count has grown by one, so iUser
                                        // becomes the new Count + 1 and the increment pushes it
                                        // further past the end. This ends the loop and keeps the
                                        // append below from running.
                                        iUser = cblUsers.Items.Count + 1;
                                    }
                                }
                            }
                            // iUser equals Count only when the scan ran off the end without
                            // finding a duplicate or a later-sorting item. For example, the label
                            // "Young" checked against "Adams" and "Cole" leaves the loop with
                            // iUser == 2 == Count, so the user is appended.
                            if (iUser == cblUsers.Items.Count)
                            {
                                //need to add at end of the list
                                li = new ListItem();
                                li.Value = ss.users.user.UserID.ToString();
                                li.Text = sLabel;
                                li.Selected = true;
                                cblUsers.Items.Add(li);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>Save the changes clicked.</summary>
        protected void btnOK_Click(object sender, System.EventArgs e)
        {
            // Saves first. The script below is written only if SaveChanges returns without
            // throwing.
            SaveChanges();

            // Response.Write adds the script tags to the output ahead of the page markup. This tag
            // loads showStartPage.js from a path resolved for the client, because the next tag
            // calls refreshStartPage and needs that script to be loaded first.
            Response.Write("<script type=\"text/javascript\" language=\"javascript\" src="+ResolveClientUrl("~/ClientScripts/showStartPage.js")+"></script>");
            // Calls refreshStartPage and then closes the browser window that holds this page.
            Response.Write("<script language=\"javascript\" type=\"text/javascript\">refreshStartPage();window.close();</script>");
            // Response.End stops the request here, so the page never renders its controls. The
            // response consists only of the two script tags.
            Response.End();
            }

        /// <summary>Save the changes clicked.</summary>
        protected void btnApply_Click(object sender, System.EventArgs e)
        {
            // Apply saves and lets the postback finish normally. The page re-renders with the same
            // users and radio selections, so further changes can follow.
            SaveChanges();
        }

        /// <summary>Save the changes to the selected users.</summary>
        protected void SaveChanges()
            {
            // i walks the checkbox list. iUserRoleID walks rbPrefixes and also serves as the role
            // ID.
            int i, iUserRoleID;
            // Nullable to match DirectManagerID. A value of -1 from the combo box is treated below
            // as no person chosen.
            int? iManagerID;
            ArrayList arrUserRoles;
            UserRole ur;
            // Records whether the current user already holds the role being considered, so only
            // real transitions are written.
            bool bValue;
            RadioButton rbGranted, rbDenied;

            // Trace entries bracket the whole save, so its timing appears in ASP.NET tracing when
            // tracing is enabled.
            Trace.Write("AdminUserManager.SaveChanges()", "Begin");

            //loop through selected users and make requested changes to each
            for (i = 0; i < cblUsers.Items.Count; i++)
                {
                //get user
                if (cblUsers.Items[i].Selected == true)
                    {
                    // Each checked user is reloaded from storage, so the chosen changes are
                    // applied on top of that user's current values. Values are never copied from
                    // another user. Unchecked items are ignored entirely.
                    ss.users.user = BrasaRa.DataObjects.User.Get(Convert.ToInt32(cblUsers.Items[i].Value), true);

                    //update account profile

                    if (rbCompanyChanged.Checked == true)
                        {
                        // Company has three options: typed text, a list pick, or neither, in which
                        // case the existing company is kept. An empty txtCompany with
                        // rbCompanyChanged checked stores an empty company.
                        ss.users.user.Company = txtCompany.Text;
                        }
                    else if (rbCompanySelected.Checked == true)
                        {
                        // If the list has no selection, SelectedValue is an empty string, and that
                        // empty value is stored as it is.
                        ss.users.user.Company = lstCompanies.SelectedValue;
                        }

                    // Location has only the list option. If rbLocationSelected is not checked, the
                    // user's location is left untouched.
                    if (rbLocationSelected.Checked == true)
                        {
                        ss.users.user.Location = lstLocations.SelectedValue;
                        }

                    // Section, department and job title below follow the same rule as company:
                    // typed text versus list pick, with neither meaning no change.
                    if (rbSectionChanged.Checked == true)
                        {
                        ss.users.user.Section = txtSection.Text;
                        }
                    else if (rbSectionSelected.Checked == true)
                        {
                        ss.users.user.Section = lstSections.SelectedValue;
                        }

                    if (rbDepartmentChanged.Checked == true)
                        {
                        ss.users.user.Department = txtDepartment.Text;
                        }
                    else if (rbDepartmentSelected.Checked == true)
                        {
                        ss.users.user.Department = lstDepartments.SelectedValue;
                        }

                    if (rbJobTitleChanged.Checked == true)
                        {
                        ss.users.user.JobTitle = txtJobTitle.Text;
                        }
                    else if (rbJobTitleSelected.Checked == true)
                        {
                        ss.users.user.JobTitle = lstJobTitles.SelectedValue;
                        }

                    if (rbManagerSelected.Checked == true)
                        {
                        // The chosen ID is stored only when it is not -1. Choosing the manager
                        // option without picking a person therefore leaves the current manager as
                        // it was; this path never clears a manager.
                        iManagerID = managerComboBox.SelectedPersonID;
                        if (iManagerID != -1)
                            ss.users.user.DirectManagerID = iManagerID;
                        }
                    if (rbDateHiredSelected.Checked == true)
                        {
                        // The picker's value is assigned without any check, unlike the manager ID
                        // above.
                        ss.users.user.DateHired = dateHiredPicker.SelectedDate;
                        }

                    // The enabled and disabled radios form one pair, stored as the inverse flag
                    // Disabled. If neither is checked, the account state stays as it was.
                    if (rbAccountEnabled.Checked == true)
                        {
                        ss.users.user.Disabled = false;
                        }
                    else if (rbAccountDisabled.Checked == true)
                        {
                        ss.users.user.Disabled = true;
                        }

                    if (rbTimeZoneSelected.Checked == true)
                    {
                        // The time-zone ID is copied as it is. The preview treats an ID of 0 as no
                        // time zone when it builds its message.
                        ss.users.user.TimeZoneID = TimeZoneComboBox.SelectedTimeZoneID;
                    }

                    //update user preferences

                    if (rbHideMyNameAndPictureNo.Checked == true)
                        {
                        // Every preference below is a Yes/No radio pair mapped onto one boolean.
                        // No writes false, Yes writes true, and neither leaves the stored value
                        // alone. One run can therefore change just the preferences the
                        // administrator touched across all selected users. This first pair sets
                        // Social_IsAnonymous.
                        ss.users.user.Social_IsAnonymous = false;
                        }
                    else if (rbHideMyNameAndPictureYes.Checked == true)
                        {
                        ss.users.user.Social_IsAnonymous = true;
                        }

                    if (rbHideMyWishListsNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyWishLists = false;
                        }
                    else if (rbHideMyWishListsYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyWishLists = true;
                        }

                    if (rbHideMyEventRegistrationsNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyEventRegistrations = false;
                        }
                    else if (rbHideMyEventRegistrationsYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyEventRegistrations = true;
                        }

                    if (rbHideMyEventAttendanceNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyEventAttendance = false;
                        }
                    else if (rbHideMyEventAttendanceYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyEventAttendance = true;
                        }

                    if (rbHideMyELearningViewsNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyELearningViews = false;
                        }
                    else if (rbHideMyELearningViewsYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyELearningViews = true;
                        }

                    if (rbHideMyELearningCompletionsNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyELearningCompletions = false;
                        }
                    else if (rbHideMyELearningCompletionsYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyELearningCompletions = true;
                        }

                    if (rbHideMyTrainingCourseFeedbackNo.Checked == true)
                        {
                        // Each Social_HideMy property is separate from its Social_HideNetwork
                        // counterpart further down and has its own radio pair. Setting one here
                        // never changes the other.
                        ss.users.user.Social_HideMyTrainingCourseFeedback = false;
                        }
                    else if (rbHideMyTrainingCourseFeedbackYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyTrainingCourseFeedback = true;
                        }

                    if (rbHideMyAttachmentViewsNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyAttachmentViews = false;
                        }
                    else if (rbHideMyAttachmentViewsYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyAttachmentViews = true;
                        }

                    if (rbHideMyLearningPlanEnrollmentsNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyLearningPlanEnrollments = false;
                        }
                    else if (rbHideMyLearningPlanEnrollmentsYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyLearningPlanEnrollments = true;
                        }

                    if (rbHideMyLearningPlanCompletionsNo.Checked == true)
                        {
                        ss.users.user.Social_HideMyLearningPlanCompletions = false;
                        }
                    else if (rbHideMyLearningPlanCompletionsYes.Checked == true)
                        {
                        ss.users.user.Social_HideMyLearningPlanCompletions = true;
                        }

                    if (rbHideNetworkWishListsNo.Checked == true)
                        {
                        // The network group starts here and uses the same No-false, Yes-true,
                        // neither-unchanged rule.
                        ss.users.user.Social_HideNetworkWishLists = false;
                        }
                    else if (rbHideNetworkWishListsYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkWishLists = true;
                        }

                    if (rbHideNetworkEventRegistrationsNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkEventRegistrations = false;
                        }
                    else if (rbHideNetworkEventRegistrationsYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkEventRegistrations = true;
                        }

                    if (rbHideNetworkEventAttendanceNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkEventAttendance = false;
                        }
                    else if (rbHideNetworkEventAttendanceYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkEventAttendance = true;
                        }

                    if (rbHideNetworkELearningViewsNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkELearningViews = false;
                        }
                    else if (rbHideNetworkELearningViewsYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkELearningViews = true;
                        }

                    if (rbHideNetworkELearningCompletionsNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkELearningCompletions = false;
                        }
                    else if (rbHideNetworkELearningCompletionsYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkELearningCompletions = true;
                        }

                    if (rbHideNetworkTrainingCourseFeedbackNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkTrainingCourseFeedback = false;
                        }
                    else if (rbHideNetworkTrainingCourseFeedbackYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkTrainingCourseFeedback = true;
                        }

                    if (rbHideNetworkAttachmentViewsNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkAttachmentViews = false;
                        }
                    else if (rbHideNetworkAttachmentViewsYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkAttachmentViews = true;
                        }

                    if (rbHideNetworkLearningPlanEnrollmentsNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkLearningPlanEnrollments = false;
                        }
                    else if (rbHideNetworkLearningPlanEnrollmentsYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkLearningPlanEnrollments = true;
                        }

                    if (rbHideNetworkLearningPlanCompletionsNo.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkLearningPlanCompletions = false;
                        }
                    else if (rbHideNetworkLearningPlanCompletionsYes.Checked == true)
                        {
                        ss.users.user.Social_HideNetworkLearningPlanCompletions = true;
                        }
                        
                    if (rbHideMyInstructorFeedbackNo.Checked == true)
                    {
                        // The instructor-feedback pairs come after the network group but follow
                        // the same rule for both the HideMy and HideNetwork properties.
                        ss.users.user.Social_HideMyInstructorFeedback = false;
                    }
                    else if (rbHideMyInstructorFeedbackYes.Checked == true)
                    {
                        ss.users.user.Social_HideMyInstructorFeedback = true;
                    }

                    if (rbHideNetworkInstructorFeedbackNo.Checked == true)
                    {
                        ss.users.user.Social_HideNetworkInstructorFeedback = false;
                    }
                    else if (rbHideNetworkInstructorFeedbackYes.Checked == true)
                    {
                        ss.users.user.Social_HideNetworkInstructorFeedback = true;
                    }

                    if (rbIncludeEveryonesActivitiesNo.Checked == true)
                        {
                        // Social_IncludeEveryone is phrased positively: Yes stores true, so Yes
                        // here turns the option on rather than hiding anything.
                        ss.users.user.Social_IncludeEveryone = false;
                        }
                    else if (rbIncludeEveryonesActivitiesYes.Checked == true)
                        {
                        ss.users.user.Social_IncludeEveryone = true;
                        }

                    //update teaching hide feed preferences

                    if (rbHideAudienceCreationsNo.Checked == true)
                        {
                        // The Teaching_ properties form a separate group with the same rule: No
                        // stores false, Yes stores true, and neither leaves the value unchanged.
                        ss.users.user.Teaching_HideAudienceCreations = false;
                        }
                    else if (rbHideAudienceCreationsYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideAudienceCreations = true;
                        }

                    if (rbHideAudienceUpdatesNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideAudienceUpdates = false;
                        }
                    else if (rbHideAudienceUpdatesYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideAudienceUpdates = true;
                        }

                    if (rbHideCourseCreationsNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideCourseCreations = false;
                        }
                    else if (rbHideCourseCreationsYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideCourseCreations = true;
                        }

                    if (rbHideCourseUpdatesNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideCourseUpdates = false;
                        }
                    else if (rbHideCourseUpdatesYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideCourseUpdates = true;
                        }

                    if (rbHideEventCreationsNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideEventCreations = false;
                        }
                    else if (rbHideEventCreationsYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideEventCreations = true;
                        }

                    if (rbHideEventUpdatesNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideEventUpdates = false;
                        }
                    else if (rbHideEventUpdatesYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideEventUpdates = true;
                        }

                    if (rbHideLearningPlanCreationsNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideLearningPlanCreations = false;
                        }
                    else if (rbHideLearningPlanCreationsYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideLearningPlanCreations = true;
                        }

                    if (rbHideLearningPlanUpdatesNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideLearningPlanUpdates = false;
                        }
                    else if (rbHideLearningPlanUpdatesYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideLearningPlanUpdates = true;
                        }

                    if (rbHideResourceUploadsNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideResourceUploads = false;
                        }
                    else if (rbHideResourceUploadsYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideResourceUploads = true;
                        }

                    if (rbHideTagCreationsNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideTagCreations = false;
                        }
                    else if (rbHideTagCreationsYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideTagCreations = true;
                        }

                    if (rbHideTagUpdatesNo.Checked == true)
                        {
                        ss.users.user.Teaching_HideTagUpdates = false;
                        }
                    else if (rbHideTagUpdatesYes.Checked == true)
                        {
                        ss.users.user.Teaching_HideTagUpdates = true;
                        }

                    // An approval policy changes only when its Changed radio is checked and the
                    // drop-down has a non-empty value, so an empty item acts as no choice. The
                    // value must be a name or number that Enum.Parse accepts for
                    // ManagerApprovalPolicyValue, otherwise it throws. Nothing here catches that,
                    // so users earlier in the list stay saved and the remaining users are not
                    // processed.
                    if (rbEventApprovalChanged.Checked == true && ddlEventApproval.SelectedValue.Length > 0)
                        {
                        ss.users.user.CalendarEventApprovalPolicy = ((SystemConfiguration.ManagerApprovalPolicyValue)Enum.Parse(typeof(SystemConfiguration.ManagerApprovalPolicyValue), ddlEventApproval.SelectedValue));
                        }

                    if (rbElearningApprovalChanged.Checked == true && ddlElearningApproval.SelectedValue.Length > 0)
                        {
                        // The training-course policy follows the same rule, using the e-learning
                        // drop-down and its own Changed radio.
                        ss.users.user.TrainingCourseApprovalPolicy = ((SystemConfiguration.ManagerApprovalPolicyValue)Enum.Parse(typeof(SystemConfiguration.ManagerApprovalPolicyValue), ddlElearningApproval.SelectedValue));
                        }

                    //save user
                    ss.users.user.Save();

                    //get the user's current roles
                    arrUserRoles = new BrasaRa.DataObjects.UserRole().getRolesForUser(ss.users.user.UserID);

                    //update user roles
                    for (iUserRoleID = 0; iUserRoleID < rbPrefixes.Length; iUserRoleID++)
                        {
                        // Control IDs are built from the prefix. For example, index 8 gives
                        // "rbUSInstructorGranted" and "rbUSInstructorDenied".
                        string strGrantedName = "rb" + rbPrefixes[iUserRoleID] + "Granted";
                        string strDeniedName = "rb" + rbPrefixes[iUserRoleID] + "Denied";

                        // FindControl looks the ID up in the page's naming container and returns
                        // null if no control there has that ID. The null only fails when Checked
                        // is read inside the try below, where the exception is caught and that
                        // role is skipped.
                        rbGranted = (RadioButton)FindControl(strGrantedName);
                        rbDenied = (RadioButton)FindControl(strDeniedName);

                        try
                            {
                            // The loop index is passed as the role ID. If loading the role throws,
                            // the catch skips this role and continues with the next prefix.
                            ur = new BrasaRa.DataObjects.UserRole(iUserRoleID);

                            // The roles were read once per user, after Save. This scan compares
                            // role IDs to decide whether the user already holds this role.
                            bValue = false;
                            foreach (UserRole urs in arrUserRoles)
                                {
                                if (urs.ID == ur.ID)
                                    {
                                    bValue = true;
                                    }
                                }

                            // Only real transitions are written. Granted with the role not yet
                            // held assigns it, and Denied with the role held removes it. Every
                            // other combination, including neither radio checked, does nothing.
                            // Example: if role 4 is already held and rbUSCreditMgrGranted is
                            // checked, bValue is true and no call is made.
                            if (rbGranted.Checked == true && bValue == false)
                                {
                                // Role changes go directly through UserRole calls and do not
                                // depend on the earlier Save. A failure is caught per role, so the
                                // profile stays saved and later roles are still attempted.
                                ur.assignRoleToUser(ss.users.user.UserID);
                                }
                            else if (rbDenied.Checked == true && bValue == true)
                                {
                                ur.removeUserFromRole(ss.users.user.UserID);
                                }
                            }
                        catch
                            {
                            //skip roles that can't be loaded or updated
                            }
                        }
                    }
                }
            // Closes the trace bracket opened at the start. It is reached only if no exception
            // escaped the loop.
            Trace.Write("AdminUserManager.SaveChanges()", "End");
        }

        /// <summary>Preview the changes clicked.</summary>
        protected void btnPreview_Click(object sender, System.EventArgs e)
            {
            // Builds the preview by running the same checks as SaveChanges against freshly loaded
            // users, but only comparing. No user property is assigned and nothing is saved. A line
            // is listed only where a choice differs from the stored value, so a choice that
            // matches the current value produces no output.
            int i,      //user index
                iUserRoleID;
            string sDisplay, sDisplayCaption, sChoice, sPreview,
                    sNoneSelected;
            ArrayList arrUserRoles;
            UserRole ur;
            bool bValue;
            RadioButton rbGranted, rbDenied;
            Literal prevCtl;

            Trace.Write("AdminUserManager.btnPreview_Click()", "Begin");

            // Fetched once and reused for either side of a time-zone change whenever that side's
            // ID is 0.
            sNoneSelected = DataUtils.GetGlobalResource("NoneSelected");

            // Opens a padded wrapper, which is closed when the text is placed into the Literal at
            // the end.
            sPreview = "<div style='padding:10px;'>";

            // Sets this hidden field to "yes" on every preview, whether or not any change is
            // found.
            txtPreviewResults.Value = "yes";

            //loop through selected users, display and make any changes requested to user
            for (i = 0; i < cblUsers.Items.Count; i++)
                {
                //get user
                if (cblUsers.Items[i].Selected == true)
                    {
                    // Reset for each user. Users with nothing to change contribute no section to
                    // the preview.
                    sDisplay = "";

                    // Uses the same fresh load as SaveChanges, so the "from" values shown are the
                    // stored values at the time of the preview.
                    ss.users.user = BrasaRa.DataObjects.User.Get(Convert.ToInt32(cblUsers.Items[i].Value), true);

                    //display new Company Name
                    if (rbCompanyChanged.Checked == true)
                        {
                        // Uses ordinary string equality, so a difference in letter case alone
                        // counts as a change. The resource is formatted with three arguments: the
                        // field caption, the old value and the new value. Both values are
                        // HTML-encoded because the result is emitted as raw markup.
                        if (ss.users.user.Company != txtCompany.Text)
                            {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("NameWillBeChangedFromTo"), locCompany.Text, HttpUtility.HtmlEncode(ss.users.user.Company), HttpUtility.HtmlEncode(txtCompany.Text));
                            }
                        }
                    else if (rbCompanySelected.Checked == true)
                        {
                        if (ss.users.user.Company != lstCompanies.SelectedValue)
                            {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("NameWillBeChangedFromTo"), locCompany.Text, HttpUtility.HtmlEncode(ss.users.user.Company), HttpUtility.HtmlEncode(lstCompanies.SelectedValue));
                            }
                        }

                    // Location appears only when its list pick differs from the stored value,
                    // matching its list-only save path.
                    if (rbLocationSelected.Checked == true)
                        {
                        if (ss.users.user.Location != lstLocations.SelectedValue)
                            {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("NameWillBeChangedFromTo"), locLocation.Text, HttpUtility.HtmlEncode(ss.users.user.Location), HttpUtility.HtmlEncode(lstLocations.SelectedValue));
                            }
                        }

                    if (rbSectionChanged.Checked == true)
                        {
                        if (ss.users.user.Section != txtSection.Text)
                            {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("NameWillBeChangedFromTo"), locSection.Text, HttpUtility.HtmlEncode(ss.users.user.Section), HttpUtility.HtmlEncode(txtSection.Text));
                            }
                        }
                    else if (rbSectionSelected.Checked == true)
                        {
                        if (ss.users.user.Section != lstSections.SelectedValue)
                            {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("NameWillBeChangedFromTo"), locSection.Text, HttpUtility.HtmlEncode(ss.users.user.Section), HttpUtility.HtmlEncode(lstSections.SelectedValue));
                            }
                        }

                    if (rbDepartmentChanged.Checked == true)
                        {
                        if (ss.users.user.Department != txtDepartment.Text)
                        {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("NameWillBeChangedFromTo"), locDepartment.Text, HttpUtility.HtmlEncode(ss.users.user.Department), HttpUtility.HtmlEncode(txtDepartment.Text));
                        }
                        }
                    else if (rbDepartmentSelected.Checked == true)
                        {
                        if (ss.users.user.Department != lstDepartments.SelectedValue)
                        {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("NameWillBeChangedFromTo"), locDepartment.Text, HttpUtility.HtmlEncode(ss.users.user.Department), HttpUtility.HtmlEncode(lstDepartments.SelectedValue));                          }
                        }

                    if (rbJobTitleChanged.Checked == true)
                        {
                        if (ss.users.user.JobTitle != txtJobTitle.Text)
                        {
                            // Job title uses the WillBeChangedFromTo resource rather than
                            // NameWillBeChangedFromTo, with the same three arguments.
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("WillBeChangedFromTo"), locJobTitle.Text, HttpUtility.HtmlEncode(ss.users.user.JobTitle), HttpUtility.HtmlEncode(txtJobTitle.Text));
                        }
                    }
                    else if (rbJobTitleSelected.Checked == true)
                    {
                        if (ss.users.user.JobTitle != lstJobTitles.SelectedValue)
                        {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("WillBeChangedFromTo"), locJobTitle.Text, HttpUtility.HtmlEncode(ss.users.user.JobTitle), HttpUtility.HtmlEncode(lstJobTitles.SelectedValue));
                        }
                        }

                    if (rbManagerSelected.Checked == true)
                        {
                        // Compares the nullable DirectManagerID with the combo box's ID. The
                        // current manager is converted with ToInt(-1) before lookup. GetUserName
                        // returns an empty string for a negative ID, so -1 on either side is shown
                        // as a blank name.
                        if (ss.users.user.DirectManagerID != managerComboBox.SelectedPersonID)
                            {
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("WillBeChangedFromTo"), locManager.Text, HttpUtility.HtmlEncode(GetUserName(ss.users.user.DirectManagerID.ToInt(-1))), HttpUtility.HtmlEncode(GetUserName(managerComboBox.SelectedPersonID)));
                            }
                        }

                    //display new Date Hired only if changed
                    if (rbDateHiredSelected.Checked == true)
                        {
                        if (ss.users.user.DateHired != dateHiredPicker.SelectedDate)
                            {
                            // Both dates are formatted with the {0:d} short-date pattern of the
                            // current culture.
                            sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("WillBeChangedFromTo"), locDateHired.Text, string.Format("{0:d}", ss.users.user.DateHired), string.Format("{0:d}", dateHiredPicker.SelectedDate));
                            }
                        }

                    //display new enabled property only if changed
                    if (rbAccountEnabled.Checked == true)
                        {
                        // A line appears only when the stored Disabled flag is the opposite of the
                        // chosen radio.
                        if (ss.users.user.Disabled == true)
                            {
                            sDisplay += "<li> " + DataUtils.GetGlobalResource("AccountWillBeEnabled");
                            }
                        }
                    else if (rbAccountDisabled.Checked == true)
                        {
                        if (ss.users.user.Disabled == false)
                            {
                            sDisplay += "<li> " + DataUtils.GetGlobalResource("AccountWillBeDisabled");
                            }
                        }

                    //display new preference values if they changed

                    if (rbHideMyNameAndPictureYes.Checked == true)
                        {
                        // Each preference pair below mirrors SaveChanges. Yes is tested against a
                        // stored false and No against a stored true, so a line is added only when
                        // the flag would flip. These messages are plain resource strings with no
                        // arguments.
                        if (ss.users.user.Social_IsAnonymous == false)
                            {
                            sDisplay += "<li> " + DataUtils.GetGlobalResource("UpdatesWillBeShownAnonymously");
                            }
                        }
                    else if (rbHideMyNameAndPictureNo.Checked == true)
                        {
                        if (ss.users.user.Social_IsAnonymous == true)
                            {
                            sDisplay += "<li> " + DataUtils.GetGlobalResource("UpdatesWillBeShowPublicly");
                            }
                        }

                    if (rbHideMyELearningCompletionsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyELearningCompletions == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("ELearningCompletionsHidden");
                            }
                        }
                    else if (rbHideMyELearningCompletionsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyELearningCompletions == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("ELearningCompletionsShown");
                            }
                        }

                    if (rbHideMyTrainingCourseFeedbackYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyTrainingCourseFeedback == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("TrainingCourseFeedbackHidden");
                            }
                        }
                    else if (rbHideMyTrainingCourseFeedbackNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyTrainingCourseFeedback == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("TrainingCourseFeedbackShown");
                            }
                        }

                    if (rbHideMyELearningViewsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyELearningViews == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("ELearningViewsHidden");
                            }
                        }
                    else if (rbHideMyELearningViewsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyELearningViews == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("ELearningViewsShown");
                            }
                        }

                    if (rbHideMyEventAttendanceYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyEventAttendance == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventAttendanceHidden");
                            }
                        }
                    else if (rbHideMyEventAttendanceNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyEventAttendance == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventAttendanceShown");
                            }
                        }

                    if (rbHideMyEventRegistrationsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyEventRegistrations == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventRegistrationsHidden");
                            }
                        }
                    else if (rbHideMyEventRegistrationsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyEventRegistrations == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventRegistrationsShown");
                            }
                        }

                    if (rbHideMyAttachmentViewsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyAttachmentViews == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("FileAndLinkViewsHidden");
                            }
                        }
                    else if (rbHideMyAttachmentViewsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyAttachmentViews == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("FileAndLinkViewsShown");
                            }
                        }

                    if (rbHideMyInstructorFeedbackYes.Checked == true)
                    {
                        if (ss.users.user.Social_HideMyInstructorFeedback == false)
                        {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("InstructorFeedbackHidden");
                        }
                    }
                    else if (rbHideMyInstructorFeedbackNo.Checked == true)
                    {
                        if (ss.users.user.Social_HideMyInstructorFeedback == true)
                        {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("InstructorFeedbackShown");
                        }
                    }

                    if (rbHideMyLearningPlanCompletionsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyLearningPlanCompletions == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanCompletionsHidden");
                            }
                        }
                    else if (rbHideMyLearningPlanCompletionsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyLearningPlanCompletions == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanCompletionsShown");
                            }
                        }

                    if (rbHideMyLearningPlanEnrollmentsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyLearningPlanEnrollments == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanEnrollmentsHidden");
                            }
                        }
                    else if (rbHideMyLearningPlanEnrollmentsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyLearningPlanEnrollments == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanEnrollmentsShown");
                            }
                        }

                    if (rbHideMyWishListsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyWishLists == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("CourseRequestsHidden");
                            }
                        }
                    else if (rbHideMyWishListsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideMyWishLists == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("CourseRequestsShown");
                            }
                        }

                    if (rbHideNetworkELearningCompletionsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkELearningCompletions == false)
                            {
                            // Network preferences report through their own Network-prefixed
                            // resource keys, separate from the personal ones above.
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkELearningCompletionsHidden");
                            }
                        }
                    else if (rbHideNetworkELearningCompletionsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkELearningCompletions == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkELearningCompletionsShown");
                            }
                        }

                    if (rbHideNetworkTrainingCourseFeedbackYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkTrainingCourseFeedback == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkTrainingCourseFeedbackHidden");
                            }
                        }
                    else if (rbHideNetworkTrainingCourseFeedbackNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkTrainingCourseFeedback == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkTrainingCourseFeedbackShown");
                            }
                        }

                    if (rbHideNetworkELearningViewsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkELearningViews == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkELearningViewsHidden");
                            }
                        }
                    else if (rbHideNetworkELearningViewsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkELearningViews == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkELearningViewsShown");
                            }
                        }

                    if (rbHideNetworkEventAttendanceYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkEventAttendance == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkEventAttendanceHidden");
                            }
                        }
                    else if (rbHideNetworkEventAttendanceNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkEventAttendance == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkEventAttendanceShown");
                            }
                        }

                    if (rbHideNetworkEventRegistrationsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkEventRegistrations == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkEventRegistrationsHidden");
                            }
                        }
                    else if (rbHideNetworkEventRegistrationsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkEventRegistrations == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkEventRegistrationsShown");
                            }
                        }

                    if (rbHideNetworkAttachmentViewsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkAttachmentViews == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkFileAndLinkViewsHidden");
                            }
                        }
                    else if (rbHideNetworkAttachmentViewsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkAttachmentViews == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkFileAndLinkViewsShown");
                            }
                        }

                    if (rbHideNetworkInstructorFeedbackYes.Checked == true)
                    {
                        if (ss.users.user.Social_HideNetworkInstructorFeedback == false)
                        {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkInstructorFeedbackHidden");
                        }
                    }
                    else if (rbHideNetworkInstructorFeedbackNo.Checked == true)
                    {
                        if (ss.users.user.Social_HideNetworkInstructorFeedback == true)
                        {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkInstructorFeedbackShown");
                        }
                    }

                    if (rbHideNetworkLearningPlanCompletionsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkLearningPlanCompletions == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkLearningPlanCompletionsHidden");
                            }
                        }
                    else if (rbHideNetworkLearningPlanCompletionsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkLearningPlanCompletions == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkLearningPlanCompletionsShown");
                            }
                        }

                    if (rbHideNetworkLearningPlanEnrollmentsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkLearningPlanEnrollments == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkLearningPlanEnrollmentsHidden");
                            }
                        }
                    else if (rbHideNetworkLearningPlanEnrollmentsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkLearningPlanEnrollments == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkLearningPlanEnrollmentsShown");
                            }
                        }

                    if (rbHideNetworkWishListsYes.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkWishLists == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkCourseRequestsHidden");
                            }
                        }
                    else if (rbHideNetworkWishListsNo.Checked == true)
                        {
                        if (ss.users.user.Social_HideNetworkWishLists == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("NetworkCourseRequestsShown");
                            }
                        }

                    if (rbIncludeEveryonesActivitiesYes.Checked == true)
                        {
                        if (ss.users.user.Social_IncludeEveryone == false)
                            {
                            // The check is inverted compared with the hide flags: Yes reports
                            // EveryonesActivitiesShown when the flag is currently false.
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EveryonesActivitiesShown");
                            }
                        }
                    else if (rbIncludeEveryonesActivitiesNo.Checked == true)
                        {
                        if (ss.users.user.Social_IncludeEveryone == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EveryonesActivitiesHidden");
                            }
                        }


                    if (rbHideAudienceCreationsYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideAudienceCreations == false)
                            {
                            // The teaching-feed pairs use the same flip-only rule, each with its
                            // own Hidden and Shown resource keys.
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("AudienceCreationsHidden");
                            }
                        }
                    else if (rbHideAudienceCreationsNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideAudienceCreations == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("AudienceCreationsShown");
                             }
                        }

                    if (rbHideAudienceUpdatesYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideAudienceUpdates == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("AudienceUpdatesHidden");
                            }
                        }
                    else if (rbHideAudienceUpdatesNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideAudienceUpdates == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("AudienceUpdatesShown");
                            }
                        }

                    if (rbHideCourseCreationsYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideCourseCreations == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("CourseCreationsHidden");
                            }
                        }
                    else if (rbHideCourseCreationsNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideCourseCreations == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("CourseCreationsShown");
                            }
                        }

                    if (rbHideCourseUpdatesYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideCourseUpdates == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("CourseUpdatesHidden");
                            }
                        }
                    else if (rbHideCourseUpdatesNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideCourseUpdates == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("CourseUpdatesShown");
                            }
                        }

                    if (rbHideEventCreationsYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideEventCreations == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventCreationsHidden");
                            }
                        }
                    else if (rbHideEventCreationsNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideEventCreations == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventCreationsShown");
                            }
                        }

                    if (rbHideEventUpdatesYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideEventUpdates == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventUpdatesHidden");
                            }
                        }
                    else if (rbHideEventUpdatesNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideEventUpdates == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("EventUpdatesShown");
                            }
                        }

                    if (rbHideLearningPlanCreationsYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideLearningPlanCreations == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanCreationsHidden");
                            }
                        }
                    else if (rbHideLearningPlanCreationsNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideLearningPlanCreations == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanCreationsShown");
                            }
                        }

                    if (rbHideLearningPlanUpdatesYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideLearningPlanUpdates == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanUpdatesHidden");
                            }
                        }
                    else if (rbHideLearningPlanUpdatesNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideLearningPlanUpdates == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("LearningPlanUpdatesShown");
                            }
                        }

                    if (rbHideResourceUploadsYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideResourceUploads == false)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("ResourceUploadsHidden");
                            }
                        }
                    else if (rbHideResourceUploadsNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideResourceUploads == true)
                            {
                            sDisplay += "<li>"+DataUtils.GetGlobalResource("ResourceUploadsShown");
                            }
                        }

                    if (rbHideTagCreationsYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideTagCreations == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("TagCreationsHidden");
                            }
                        }
                    else if (rbHideTagCreationsNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideTagCreations == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("TagCreationsShown");
                            }
                        }

                    if (rbHideTagUpdatesYes.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideTagUpdates == false)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("TagUpdatesHidden");
                            }
                        }
                    else if (rbHideTagUpdatesNo.Checked == true)
                        {
                        if (ss.users.user.Teaching_HideTagUpdates == true)
                            {
                            sDisplay += "<li>" + DataUtils.GetGlobalResource("TagUpdatesShown");
                            }
                        }

                    if (rbTimeZoneSelected.Checked == true)
                        {
                        // Read once, so the comparison and the displayed name use the same ID.
                        int iTimeZoneID = TimeZoneComboBox.SelectedTimeZoneID;
                        if (ss.users.user.TimeZoneID != iTimeZoneID)
                            { 
                            string strOriginalTimeZoneName = sNoneSelected;
                            // A stored ID of 0 is shown as NoneSelected instead of a name looked
                            // up through ssTimeZone. The chosen ID is handled the same way below,
                            // so switching from 0 to 5 shows NoneSelected followed by the display
                            // name of time zone 5.
                            if (ss.users.user.TimeZoneID != 0)
                                {
                                strOriginalTimeZoneName = HttpUtility.HtmlEncode(ss.users.user.ssTimeZone.DisplayName);
                                }

                            string strSelectedTimeZoneName = sNoneSelected;
                            if (iTimeZoneID != 0)
                                {
                                // Looks up the chosen zone only to show its display name.
                                strSelectedTimeZoneName = HttpUtility.HtmlEncode(SSTimeZone.Get(iTimeZoneID).DisplayName);
                                }

                            sDisplay += "<li>" + string.Format(DataUtils.GetGlobalResource("WillBeChangedFromTo"), locTimeZone.Text, strOriginalTimeZoneName, strSelectedTimeZoneName);
                            }
                    }

                    if (rbEventApprovalChanged.Checked == true && ddlEventApproval.SelectedValue.Length > 0)
                        {
                        // The stored policy's enum name is compared with the drop-down value as
                        // text. The drop-down values must therefore be the enum member names for
                        // an unchanged policy to be recognised as unchanged.
                        sChoice = ss.users.user.CalendarEventApprovalPolicy.ToString();
                        if (ddlEventApproval.SelectedValue != sChoice)
                            {
                            sDisplayCaption = ddlElearningApproval.Items.FindByValue(sChoice).Text;
                            sDisplay += "<li>" + string.Format(DataUtils.GetGlobalResource("WillBeChangedFromTo"), locEventApproval.Text, HttpUtility.HtmlEncode(sDisplayCaption), HttpUtility.HtmlEncode(ddlEventApproval.SelectedItem.Text));
                            }
                        }

                    if (rbElearningApprovalChanged.Checked == true && ddlElearningApproval.SelectedValue.Length > 0)
                        {
                        // The stored policy's name must match an item value in
                        // ddlElearningApproval. If FindByValue finds no item, it returns null and
                        // reading Text throws.
                        sChoice = ss.users.user.TrainingCourseApprovalPolicy.ToString();
                        if (ddlElearningApproval.SelectedValue != sChoice)
                            {
                            sDisplayCaption = ddlElearningApproval.Items.FindByValue(sChoice).Text;
                            sDisplay += "<li>" + string.Format(DataUtils.GetGlobalResource("WillBeChangedFromTo"), locElearningApproval.Text, HttpUtility.HtmlEncode(sDisplayCaption), HttpUtility.HtmlEncode(ddlElearningApproval.SelectedItem.Text));
                            }
                        }


                    //get the user's current roles
                    arrUserRoles = new BrasaRa.DataObjects.UserRole().getRolesForUser(ss.users.user.UserID);

                    //display new role assignment if changed
                    for (iUserRoleID = 0; iUserRoleID < rbPrefixes.Length; iUserRoleID++)
                        {
                        // Uses the same prefix-to-control mapping and index-as-role-ID rule as
                        // SaveChanges, so the preview and the save consider the same roles.
                        string strGrantedName = "rb" + rbPrefixes[iUserRoleID] + "Granted";
                        string strDeniedName = "rb" + rbPrefixes[iUserRoleID] + "Denied";

                        rbGranted = (RadioButton)FindControl(strGrantedName);
                        rbDenied = (RadioButton)FindControl(strDeniedName);

                        try
                            {
                            // A role that fails to load is skipped here just as in SaveChanges, so
                            // it is neither previewed nor changed.
                            ur = new BrasaRa.DataObjects.UserRole(iUserRoleID);

                            bValue = false;
                            foreach (UserRole urs in arrUserRoles)
                                {
                                if (urs.ID == ur.ID)
                                    {
                                    bValue = true;
                                    }
                                }

                            // Granted lists a grant only if the role is not yet held, and Denied
                            // lists a revocation only if it is held. These match the transitions
                            // SaveChanges performs.
                            if (rbGranted.Checked == true)
                                {
                                if (bValue == false)
                                    {
                                    sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("AssigmentOfRoleWillBeGranted"), HttpUtility.HtmlEncode(ur.Name));
                                    }
                                }
                            else if (rbDenied.Checked == true)
                                {
                                if (bValue == true)
                                    {
                                    sDisplay += "<li> " + string.Format(DataUtils.GetGlobalResource("AssigmentOfRoleWillBeRevoked"), HttpUtility.HtmlEncode(ur.Name));
                                    }
                                }
                            }
                        catch
                            {
                            //skip roles that can't be loaded
                            }
                        }

                    // A user heading is emitted only when at least one line was collected. The
                    // label is encoded here from the user object, separately from the
                    // already-encoded text held in the checkbox list.
                    if (sDisplay != "")
                        {
                        sPreview += HttpUtility.HtmlEncode(ss.users.user.Label) + "<ul>" + sDisplay + "</ul><hr size=1 color=black><br />";
                        }
                    }
                }

            //show changes to be applied for each account selected
            prevCtl = (Literal)(radWindowPreview.ContentContainer).FindControl("litPreview");
            // The markup must contain a Literal with the ID litPreview inside radWindowPreview's
            // content container. The cast above and this assignment depend on it.
            prevCtl.Text = sPreview + "</div>";

            Trace.Write("AdminUserManager.btnPreview_Click()", "End");
            }

        /// <summary>Reset the page to default.</summary>
        protected void btnReset_Click(object sender, System.EventArgs e)
            {
            // Redirecting with endResponse set to true abandons this postback. The page starts
            // over as a first load, with freshly bound lists and, unless the hidden field is
            // filled again, an empty user list.
            Response.Redirect("AdminUserManager.aspx", true);
            }

        //helper function to return full user name for userID
        protected string GetUserName(int userID)
            {
            // Negative IDs, such as the -1 used for no manager, return an empty string without a
            // lookup. Any other ID, including 0, is loaded with User.Get and formatted last name
            // first. The shared ss.users.user slot is not touched.
            if (userID < 0)
                return "";
            else
                return BrasaRa.DataObjects.User.Get(userID, true).FullNameLastFirst;
            }

    }
}
