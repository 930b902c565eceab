/*
 * Runs the person-choosing page: the user either picks a saved search or builds a new one from up
 * to ten criteria rows, a new-hire filter, and lists of added and excluded people. DoSearch reads
 * the on-screen rows, while ExecuteSavedSearch reads stored terms. Both build an eleven-slot
 * filter array, hand it to ss.users.PeopleSearch and bind the result to the repeater.
 * btnOK_OnClick can then save the search as new or update it in place, and it copies the trimmed
 * hdnIDList into returnValue. The four panel divs are switched with display styles, and the
 * visibility of each filter row survives postbacks through the hdnFilterDisplay hidden fields,
 * which Page_Load restores. In hdnSelectedSearchID, "-1" means no saved search is selected.
 */
namespace BrasaRa
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Web;
    using System.Web.UI.HtmlControls;

    using DataObjects;
    using DataObjects.Entities;
    using Telerik.Web.UI;
    using UserControls;

    public class PeopleChooser : WebComponents.SS_BasePage
    {
        protected WebComponents.Framework ss = new WebComponents.Framework(); 
        /// <summary>
        /// Written only by btnOK_OnClick, with the hdnIDList value after its trailing separators
        /// are trimmed.
        /// </summary>
        protected string returnValue = "";
        /// <summary>
        /// Recomputed on every postback in Page_Load from the three include radio buttons and
        /// passed to both PeopleSearch calls; on the first request it stays false.
        /// </summary>
        protected bool includeDisabledUsers;
        protected bool includeEnabledUsers;
        /// <summary>
        /// Set to true only at the end of btnOK_OnClick.
        /// </summary>
        protected bool returnNow;
        /// <summary>
        /// Supplies the delete-button image URL in RadGrid1_ItemDataBound.
        /// </summary>
        protected BaseClasses.Telerik.TelerikUtils TelerikUtils = new BaseClasses.Telerik.TelerikUtils();

        protected System.Web.UI.WebControls.Literal litImageDefinitions;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected Telerik.Web.UI.RadScriptManager RadScriptManager1;
        protected Telerik.Web.UI.RadStyleSheetManager RadStyleSheetManager1;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divChooseSearchType;
        /// <summary>
        /// Shown on first load only when the Mode query value is absent or equals AUDIENCE,
        /// ignoring case.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTableRow QuickFind;
        protected System.Web.UI.WebControls.Localize locNumber;
        protected PersonComboBoxUC PersonComboBox;
        protected System.Web.UI.WebControls.Literal Literal4;
        protected System.Web.UI.WebControls.LinkButton btnSavedSearch;
        protected System.Web.UI.WebControls.LinkButton btnNewSearch;
        protected System.Web.UI.WebControls.Button Button4;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divSavedSearches;
        protected Telerik.Web.UI.RadAjaxPanel rap1;
        protected System.Web.UI.WebControls.RadioButton rbMySearches;
        protected System.Web.UI.WebControls.RadioButton rbAllSearches;
        protected Telerik.Web.UI.RadGrid RadGrid1;
        protected System.Web.UI.WebControls.Button btnExecuteSearch;
        protected System.Web.UI.WebControls.Button btnViewCriteria;
        protected System.Web.UI.WebControls.Button btnBackToSearchOptions1;
        protected System.Web.UI.WebControls.Button Button2;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divSearch;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divIncludeDisabled;
        protected System.Web.UI.WebControls.Literal Literal13;
        protected System.Web.UI.WebControls.RadioButton rbIncludeEnabled;
        protected System.Web.UI.WebControls.RadioButton rbIncludeDisabled;
        protected System.Web.UI.WebControls.RadioButton rbIncludeBoth;
        protected System.Web.UI.HtmlControls.HtmlTableRow trNewHire;
        protected System.Web.UI.WebControls.RadioButton rbAllEmployees;
        protected System.Web.UI.WebControls.RadioButton rbNewHires;
        /// <summary>
        /// Holds a positive day count; AddSearchTerms stores it negated and LoadSavedSearch negates
        /// it back.
        /// </summary>
        protected Telerik.Web.UI.RadNumericTextBox numDaysSinceHired;
        /// <summary>
        /// Its rows are addressed by position: Rows[i] must be filter row i, with SearchCriteria i
        /// reachable from cell 0 and an add link from cell 2, for DoSearch, AddSearchTerms and
        /// LoadSavedSearch to find them.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTable tblFilters;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter0;
        protected SearchCriteriaUC SearchCriteria0;
        protected System.Web.UI.WebControls.Image Image1;
        /// <summary>
        /// Each lnkAddN is displayed exactly when filter row N is hidden, so it offers to reveal
        /// that row; row 0 has no add link.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd1;
        protected System.Web.UI.WebControls.Image imgAdd1;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter1;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected SearchCriteriaUC SearchCriteria1;
        protected System.Web.UI.WebControls.Image Image2;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd2;
        protected System.Web.UI.WebControls.Image imgAdd2;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter2;
        protected System.Web.UI.WebControls.Literal Literal2;
        protected SearchCriteriaUC SearchCriteria2;
        protected System.Web.UI.WebControls.Image Image3;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd3;
        protected System.Web.UI.WebControls.Image imgAdd3;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter3;
        protected System.Web.UI.WebControls.Literal Literal11;
        protected SearchCriteriaUC SearchCriteria3;
        protected System.Web.UI.WebControls.Image Image4;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd4;
        protected System.Web.UI.WebControls.Image imgAdd4;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter4;
        protected System.Web.UI.WebControls.Literal Literal5;
        protected SearchCriteriaUC SearchCriteria4;
        protected System.Web.UI.WebControls.Image Image5;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd5;
        protected System.Web.UI.WebControls.Image imgAdd5;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter5;
        protected System.Web.UI.WebControls.Literal Literal6;
        protected SearchCriteriaUC SearchCriteria5;
        protected System.Web.UI.WebControls.Image Image6;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd6;
        protected System.Web.UI.WebControls.Image imgAdd6;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter6;
        protected System.Web.UI.WebControls.Literal Literal7;
        protected SearchCriteriaUC SearchCriteria6;
        protected System.Web.UI.WebControls.Image Image7;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd7;
        protected System.Web.UI.WebControls.Image imgAdd7;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter7;
        protected System.Web.UI.WebControls.Literal Literal8;
        protected SearchCriteriaUC SearchCriteria7;
        protected System.Web.UI.WebControls.Image Image8;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd8;
        protected System.Web.UI.WebControls.Image imgAdd8;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter8;
        protected System.Web.UI.WebControls.Literal Literal9;
        protected SearchCriteriaUC SearchCriteria8;
        protected System.Web.UI.WebControls.Image Image9;
        protected System.Web.UI.HtmlControls.HtmlAnchor lnkAdd9;
        protected System.Web.UI.WebControls.Image imgAdd9;
        protected System.Web.UI.HtmlControls.HtmlTableRow trFilter9;
        protected System.Web.UI.WebControls.Literal Literal10;
        protected SearchCriteriaUC SearchCriteria9;
        protected MultiPersonComboBoxUC ExclusionsComboBox;
        protected MultiPersonComboBoxUC AdditionsComboBox;
        protected System.Web.UI.WebControls.Button btnSearch;
        protected System.Web.UI.WebControls.Button btnBackToSavedSearches;
        protected System.Web.UI.WebControls.Button btnBackToSearchOptions2;
        protected System.Web.UI.WebControls.Button Button1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divSearchResults;
        protected System.Web.UI.WebControls.Literal Literal12;
        protected System.Web.UI.WebControls.Literal litSearchResults;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnSelectAll;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnClearAll;
        protected System.Web.UI.WebControls.Repeater rptSearchResults;
        protected System.Web.UI.WebControls.RadioButton rbDoNotSaveSearch;
        protected System.Web.UI.WebControls.RadioButton rbSaveSearch;
        protected System.Web.UI.WebControls.TextBox txtSavedSearchName;
        protected System.Web.UI.WebControls.Button btnOK;
        protected System.Web.UI.WebControls.Button btnBackToSearch;
        protected System.Web.UI.WebControls.Button btnBackToSavedSearches1;
        /// <summary>
        /// Each hdnFilterDisplayN carries the CSS display value of trFilterN ("none" hides it,
        /// empty shows it) across postbacks, because server-set row styles are otherwise not posted
        /// back.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay0;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay1;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay2;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay3;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay4;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay5;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay6;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay7;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay8;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnFilterDisplay9;
        /// <summary>
        /// "-1" means no saved search is selected; any other value must parse as an integer, since
        /// Convert.ToInt32 throws FormatException on other text.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnSelectedSearchID;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnMode;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnExclusionIDs;
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnAdditionIDs;
        /// <summary>
        /// Holds the text "True" or "False" as written by the SearchIsLoaded setter.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnSearchIsLoaded;
        /// <summary>
        /// Read by btnOK_OnClick, which strips trailing ',' and '|' characters, the same separators
        /// that GetReturnValue places after each entry.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputHidden hdnIDList;
        protected GridLoadingPanelUC loadingPanel;

        /// <summary>
        /// Gets or sets the exclusion ids.
        /// </summary>
        /// <value>The exclusion ids.</value>
        public string ExclusionIDs
        {
            // Kept in a hidden field so the ID list survives postbacks between searching and
            // saving; Page_Load empties it on the first request, and both DoSearch and
            // LoadSavedSearch overwrite it.
            get
            {
                return this.hdnExclusionIDs.Value;
            }

            set
            {
                this.hdnExclusionIDs.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the addition ids.
        /// </summary>
        /// <value>The addition ids.</value>
        public string AdditionIDs
        {
            // Kept in a hidden field like ExclusionIDs; DoSearch replaces it only when the
            // additions combo box has text, so otherwise a list loaded from a saved search stays
            // in effect.
            get
            {
                return this.hdnAdditionIDs.Value;
            }

            set
            {
                this.hdnAdditionIDs.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [search is loaded].
        /// </summary>
        /// <value><c>true</c> if [search is loaded]; otherwise, <c>false</c>.</value>
        public bool SearchIsLoaded
        {
            get
            {
                // Convert.ToBoolean accepts "True" or "False" in any case, so the field must hold
                // one of those; empty or other text throws FormatException.
                return System.Convert.ToBoolean(this.hdnSearchIsLoaded.Value);
            }

            set
            {
                // bool.ToString writes "True" or "False", which the getter parses back.
                this.hdnSearchIsLoaded.Value = value.ToString();
            }
        }

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "Page_Load");

            // The first request only initialises the ID lists, the combo labels and QuickFind, and
            // then returns, skipping the postback restoration below.
            if (!this.IsPostBack)
            {
                this.ExclusionIDs = string.Empty;
                this.AdditionIDs = string.Empty;
                this.ExclusionsComboBox.Label = DataUtils.GetGlobalResource("Exclusions");
                this.AdditionsComboBox.Label = DataUtils.GetGlobalResource("Additions");
                
                // For example, Mode=audience shows QuickFind, while Mode=Roster hides it.
                this.QuickFind.Visible = Request.QueryString["Mode"] == null || Request.QueryString["Mode"].ToUpper() == "AUDIENCE";
                // Returning here means the END trace entry is written only on postbacks.
                return;
            }
            else
            {
                // Re-applies each row's display from its hidden field, so any client-side showing
                // or hiding is kept; DoSearch and AddSearchTerms later decide which rows count by
                // reading exactly these styles.
                this.trFilter0.Style["display"] = this.hdnFilterDisplay0.Value;
                this.trFilter1.Style["display"] = this.hdnFilterDisplay1.Value;
                this.trFilter2.Style["display"] = this.hdnFilterDisplay2.Value;
                this.trFilter3.Style["display"] = this.hdnFilterDisplay3.Value;
                this.trFilter4.Style["display"] = this.hdnFilterDisplay4.Value;
                this.trFilter5.Style["display"] = this.hdnFilterDisplay5.Value;
                this.trFilter6.Style["display"] = this.hdnFilterDisplay6.Value;
                this.trFilter7.Style["display"] = this.hdnFilterDisplay7.Value;
                this.trFilter8.Style["display"] = this.hdnFilterDisplay8.Value;
                this.trFilter9.Style["display"] = this.hdnFilterDisplay9.Value;

                // An add link is shown only while its row is hidden: for example,
                // hdnFilterDisplay3 = "none" gives lnkAdd3 display "", and hdnFilterDisplay3 = ""
                // gives lnkAdd3 display "none".
                this.lnkAdd1.Style["display"] = this.hdnFilterDisplay1.Value == "none" ? "" : "none";
                this.lnkAdd2.Style["display"] = this.hdnFilterDisplay2.Value == "none" ? "" : "none";
                this.lnkAdd3.Style["display"] = this.hdnFilterDisplay3.Value == "none" ? "" : "none";
                this.lnkAdd4.Style["display"] = this.hdnFilterDisplay4.Value == "none" ? "" : "none";
                this.lnkAdd5.Style["display"] = this.hdnFilterDisplay5.Value == "none" ? "" : "none";
                this.lnkAdd6.Style["display"] = this.hdnFilterDisplay6.Value == "none" ? "" : "none";
                this.lnkAdd7.Style["display"] = this.hdnFilterDisplay7.Value == "none" ? "" : "none";
                this.lnkAdd8.Style["display"] = this.hdnFilterDisplay8.Value == "none" ? "" : "none";
                this.lnkAdd9.Style["display"] = this.hdnFilterDisplay9.Value == "none" ? "" : "none";
                // rbIncludeBoth sets both flags; if no include radio button is checked, both flags
                // stay false.
                this.includeDisabledUsers = this.rbIncludeDisabled.Checked || this.rbIncludeBoth.Checked;
                this.includeEnabledUsers = this.rbIncludeEnabled.Checked || this.rbIncludeBoth.Checked;
            
                // Any selected saved search enables the view and execute buttons; this method only
                // enables them and never disables them.
                if (this.hdnSelectedSearchID.Value != "-1")
                {
                    this.btnViewCriteria.Enabled = true;
                    this.btnExecuteSearch.Enabled = true;
                }
            }

            this.Trace.Write("END", "Page_Load");
}

        /// <summary>
        /// Shows/Hides unecessary controls if the person chooser is on the audience page
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreInit(EventArgs e)
        {
            this.Trace.Write("BEGIN", "OnPreInit");

            // In AUDIENCE mode (case-insensitive), the enabled/disabled choice is hidden and only
            // enabled users are selected; this is done before base.OnPreInit runs.
            if (Request.QueryString["Mode"] != null && Request.QueryString["Mode"].ToUpper() == "AUDIENCE")
            {
                this.divIncludeDisabled.Style["display"] = "none";
                this.rbIncludeEnabled.Checked = true;
                this.rbIncludeDisabled.Checked = false;
                this.rbIncludeBoth.Checked = false;
            }

            base.OnPreInit(e);

            this.Trace.Write("END", "OnPreInit");
        }

        /// <summary>
        /// Loads the saved search.
        /// </summary>
        protected void LoadSavedSearch()
        {
            this.Trace.Write("BEGIN", "LoadSavedSearch");

            // Requires hdnSelectedSearchID to hold an integer search ID. The method puts a stored
            // search's criteria back into the on-screen controls, so that editing, saving or
            // rerunning through DoSearch works on them.
            SavedSearch search = new SavedSearch();
            search.Retrieve(Convert.ToInt32(this.hdnSelectedSearchID.Value));

            // The hidden fields take the stored ID strings as they are, and the two combo boxes
            // get display text built by looking those IDs up.
            this.AdditionIDs = search.AdditionalIDs;
            this.ExclusionIDs = search.ExcludedIDs;

            StringBuilder userList = new StringBuilder(500);

            // Each user found adds "NameAndEmail; ", so the list ends in "; ", the same form that
            // DoSearch parses back into an ID list.
            foreach (System.Data.DataRow dr in this.ss.users.RetrieveForIDList(this.AdditionIDs).Tables[0].Rows)
            {
                userList.AppendFormat("{0}; ", dr["NameAndEmail"]);
            }

            this.AdditionsComboBox.SelectedUsers = userList.ToString();
            userList = new StringBuilder(500);

            foreach (System.Data.DataRow dr in this.ss.users.RetrieveForIDList(this.ExclusionIDs).Tables[0].Rows)
            {
                userList.AppendFormat("{0}; ", dr["NameAndEmail"]);
            }

            this.ExclusionsComboBox.SelectedUsers = userList.ToString();

            // numRowsDisplayed both counts the rows filled so far and is the index of the next
            // free filter row; terms fill rows 0, 1, 2 and so on in the order they are stored.
            SavedSearchTerms terms = new SavedSearchTerms();
            System.Data.DataSet ds = terms.RetrieveAllForSearch(search.ID);
            int numRowsDisplayed = 0;

            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                // A hire-date term goes to the new-hire controls and uses no row; its stored
                // negative day count is flipped, so "-30" becomes 30, and a value that is not a
                // number becomes 0.
                if (dr["FieldName"].ToString() == "Users.DateHired")
                {
                    this.rbNewHires.Checked = true;
                    this.numDaysSinceHired.Value = ExtensionMethods.ToInt(dr["SearchTerms"], 0) * -1;
                    continue;
                }

                SearchCriteriaUC control = (SearchCriteriaUC)this.tblFilters.Rows[numRowsDisplayed].Cells[0].FindControl("SearchCriteria" + numRowsDisplayed.ToString());
                // The criteria drop-down is loaded before SearchField is assigned.
                control.LoadCriteriaDropDownList();
                control.SearchField = dr["FieldName"].ToString();

                // Manager terms are stored as ';'-separated user IDs. The separators become commas
                // for RetrieveForIDList, and the users are shown as "NameAndEmail; " entries,
                // which DoSearch can parse back.
                if (control.SearchField.Equals("UserManager.ManagerUserID"))
                {
                    userList = new StringBuilder(500);

                    foreach (System.Data.DataRow item in this.ss.users.RetrieveForIDList(dr["SearchTerms"].ToString().Replace(';', ',')).Tables[0].Rows)
                    {
                        userList.AppendFormat("{0}; ", item["NameAndEmail"]);
                    }

                    control.SearchTerms = userList.ToString();
                }
                else if (control.SearchField.Equals("Audiences.ID"))
                {
                    // Audience terms are stored as ';'-separated IDs, and each is turned into its
                    // audience name. IDs that fail to parse become 0, and IDs with no match are
                    // dropped. Names are joined with "; ", so "4;9" becomes "A; B" for audiences
                    // named A and B.
                    string audienceList = string.Empty;
                    using (var dataContext = Database.DataContext())
                    {
                        var searchTerms = dr["SearchTerms"].ToString().Split(';');

                        foreach (string id in searchTerms)
                        {
                            string audience = dataContext.Audiences.Where(a => a.ID == id.ToInt(0)).Select(a => a.Name).SingleOrDefault();

                            if (audience != null)
                            {
                                audienceList = audienceList.Length > 0 ? audienceList + "; " + audience : audience;
                            }
                        }
                    }

                    control.SearchTerms = audienceList;
                }
                else
                {
                    // All other fields show the stored text unchanged.
                    control.SearchTerms = dr["SearchTerms"].ToString();
                }

                // The stored IsNot flag sets the two check states as opposites.
                control.IsNotChecked = Convert.ToBoolean(dr["IsNot"]);
                control.IsChecked = !control.IsNotChecked;

                control.ComboBox.Text = "";
                control.TextBox.Enabled = true;

                // The row is shown through both its style and its hidden field, so Page_Load's
                // restore on the next postback keeps it visible.
                this.tblFilters.Rows[numRowsDisplayed].Style["display"] = "";
                ((HtmlInputHidden)this.Page.FindControl(string.Format("hdnFilterDisplay{0}", numRowsDisplayed))).Value = "";
                // The link that reveals row n+1 is hidden once row n+1 might be filled; row 9 has
                // no following link, hence the guard against going past 9.
                if (numRowsDisplayed < 9)
                {
                    ((HtmlAnchor)this.tblFilters.Rows[numRowsDisplayed].Cells[2].FindControl(string.Format("lnkAdd{0}", numRowsDisplayed + 1))).Style["display"] = "none";
                }

                numRowsDisplayed++;
            }

            // The link for the first unfilled row is shown again. With two terms, rows 0 and 1 are
            // filled, the loop has hidden lnkAdd1 and lnkAdd2, and this step shows lnkAdd2 again.
            // With zero or ten rows filled, nothing changes.
            if (numRowsDisplayed > 0 && numRowsDisplayed < 10)
            {
                ((HtmlAnchor)this.tblFilters.Rows[numRowsDisplayed].Cells[2].FindControl(string.Format("lnkAdd{0}", numRowsDisplayed))).Style["display"] = "";
            }

            this.txtSavedSearchName.Text = search.Name;

            // Tells btnOK_OnClick that the controls already hold this search, so it does not
            // reload them over the user's edits.
            this.SearchIsLoaded = true;
            this.Trace.Write("END", "LoadSavedSearch");
        }

        /// <summary>
        /// Does the search.
        /// </summary>
        protected void DoSearch()
        {
            this.Trace.Write("BEGIN", "DoSearch");

            // Switches to the results panel and hides the other three.
            this.divSearchResults.Style["display"] = "";
            this.divSavedSearches.Style["display"] = "none";
            this.divChooseSearchType.Style["display"] = "none";
            this.divSearch.Style["display"] = "none";

            string searchIDList;

            // Slots 0 to 9 hold one clause per filter row and slot 10 holds the hire-date clause;
            // rows that are skipped leave their slot as string.Empty.
            string[] filters = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            for (int i = 0; i < 10; i++)  // first 10 are filters -> last one is special date filter -> then exclusionsm then additions
            {
                // A row counts only if its restored style is not "none", its drop-down has a
                // choice past index 0, and its terms are not empty.
                if (this.tblFilters.Rows[i].Style["display"] != "none")
                {
                    SearchCriteriaUC control = (SearchCriteriaUC)this.tblFilters.Rows[i].Cells[0].FindControl("SearchCriteria" + i.ToString());
                    if (control.CriteriaDropDown.SelectedIndex > 0 && control.SearchTerms.Length > 0)
                    {
                        string textValue = control.SearchTerms;
                        // Strips trailing spaces and semicolons, so "Sales; Legal; " becomes
                        // "Sales; Legal"; a value made only of these characters becomes empty.
                        while (textValue.EndsWith(" ") || textValue.EndsWith(";"))
                        {
                            textValue = textValue.Remove(textValue.Length - 1, 1);
                        }

                        switch (control.SearchField)
                        {
                            // Audience names are turned into IDs, and the memberships of those
                            // audiences are refreshed before the search runs. When no name
                            // matches, the list becomes "-1", so the clause still reads, for
                            // example, AudienceID IN (-1).
                            case "Audiences.ID":
                                searchIDList = new Audiences().GetIDListFromNameList(textValue, ";");
                                if (searchIDList.Length > 0)
                                {
                                    new Audiences().UpdateMembershipsForAudienceList(searchIDList);
                                }
                                else
                                {
                                    searchIDList = "-1";
                                }

                                filters[i] = control.IsChecked ? string.Format("AudienceID IN ({0})", searchIDList) : string.Format("NOT AudienceID IN ({0})", searchIDList);
                                break;
                            // Both branches look up role IDs the same way; the only difference is
                            // the NOT prefix, and "-1" stands in when no name matches.
                            case "Roles.Name":
                                if (control.IsChecked)
                                {
                                    searchIDList = new Roles().GetIDListFromNameList(textValue, ";");
                                    if (searchIDList.Length == 0)
                                    {
                                        searchIDList = "-1";
                                    }

                                    filters[i] = string.Format("RoleID IN ({0})", searchIDList);
                                }
                                else
                                {
                                    searchIDList = new Roles().GetIDListFromNameList(textValue, ";");
                                    if (searchIDList.Length == 0)
                                    {
                                        searchIDList = "-1";
                                    }

                                    filters[i] = string.Format("NOT RoleID IN ({0})", searchIDList);
                                }

                                break;
                            case "UserManager.ManagerUserID":
                                for (int atIndex = 0, semiColonIndex = 0; (atIndex = textValue.IndexOf('[', semiColonIndex)) > 0;
                                    textValue = textValue.Remove(semiColonIndex, (atIndex - semiColonIndex) + 1), semiColonIndex = textValue.IndexOf(']'),
                                    textValue = textValue.Remove(semiColonIndex, 1), semiColonIndex = semiColonIndex >= textValue.Length ? textValue.Length : semiColonIndex + 1)
                                {
                                }

                                // The e-mail list becomes comma-separated, as expected by
                                // GetIDListFromEmailList; "-1" is used when no address matches.
                                textValue = textValue.Replace(';', ',');
                                if (control.IsChecked)
                                {
                                    searchIDList = this.ss.users.GetIDListFromEmailList(textValue);
                                    if (searchIDList.Length == 0)
                                    {
                                        searchIDList = "-1";
                                    }

                                    filters[i] = string.Format("ManagerUserID IN ({0})", searchIDList);
                                }
                                else
                                {
                                    searchIDList = this.ss.users.GetIDListFromEmailList(textValue);
                                    if (searchIDList.Length == 0)
                                    {
                                        searchIDList = "-1";
                                    }

                                    filters[i] = string.Format("NOT ManagerUserID IN ({0})", searchIDList);
                                }

                                break;
                            // Quotes are doubled and "; " is collapsed to ";", so "NY; CA" splits
                            // into "NY" and "CA". These are matched against Jurisdiction, and the
                            // matching credit IDs are joined with commas for the IN list.
                            case "UserBarAssociations.RegulatoryAgencyID":
                                textValue = textValue.Replace("'", "''").Replace("; ", ";");
                                var dataContext = Database.DataContext();

                                var searchIDs = dataContext.RegulatoryAgencyCredits.Where(c => textValue.Split(';').ToList().Contains(c.Jurisdiction)).Select(c => c.ID.ToString()).ToList();

                                searchIDList = string.Join(",", searchIDs);
                                if (searchIDList.Length == 0)
                                {
                                    searchIDList = "-1";
                                }

                                filters[i] = control.IsChecked ? string.Format("UserBarAssociations.RegulatoryAgencyID IN ({0})", searchIDList) : string.Format("NOT UserBarAssociations.RegulatoryAgencyID IN ({0})", searchIDList);
                                break;
                            // Builds a quoted IN list from the raw field name. For "Smith; O'Neil"
                            // with Users.LastName and the box checked, the result is
                            // "Users.LastName  IN('Smith','O''Neil')"; when unchecked, it reads
                            // "Users.LastName NOT IN(...)".
                            default:
                                textValue = textValue.Replace("'", "''");
                                // Removes the localized "location not specified" text from the
                                // value list.
                                if (control.SearchField == "CompanyLocations.Name")
                                {
                                    textValue = textValue.Replace(DataUtils.GetGlobalResource("LocationNotSpecified"), "");
                                }

                                string[] values = textValue.Split(';');
                                StringBuilder valueList = new StringBuilder(string.Format("'{0}'", values[0]), 500);
                                // Later values are trimmed at the start and skipped when blank,
                                // but the first value is quoted as it is, so an empty first entry
                                // still becomes ''.
                                for (int j = 1; j < values.Length; j++)
                                {
                                    if (values[j].Trim().Length > 0)
                                    {
                                        valueList.AppendFormat(",'{0}'", values[j].TrimStart(new[] { ' ' }));
                                    }
                                }

                                string isNot = control.IsChecked ? string.Empty : "NOT";
                                filters[i] = string.Format("{0} {1} IN({2})", control.SearchField, isNot, valueList);
                                break;
                        }
                    }
                }
            }

            // Slot 10 gets either an empty string or a clause that begins with " AND ", from
            // GetHireDateFilter.
            filters[10] = this.GetHireDateFilter();
            int atIdx = 0;
            string exclusions = string.Empty;

            if (this.ExclusionsComboBox.SelectedUsers.Length > 0)
            {
                exclusions = this.ExclusionsComboBox.SelectedUsers;
                for (int semiColonIndex = 0; (atIdx = exclusions.IndexOf('[', semiColonIndex)) > 0;
                    exclusions = exclusions.Remove(semiColonIndex, (atIdx - semiColonIndex) + 1), semiColonIndex = exclusions.IndexOf(']'),
                    exclusions = exclusions.Remove(semiColonIndex, 1), semiColonIndex = semiColonIndex >= exclusions.Length ? exclusions.Length : semiColonIndex + 1)
                {
                }

                exclusions = exclusions.Replace(';', ',');
                this.ExclusionIDs = this.ss.users.GetIDListFromEmailList(exclusions);
            }

            atIdx = 0;
            string additions = string.Empty;

            // Parsed the same way as exclusions; an empty combo leaves AdditionIDs unchanged.
            if (this.AdditionsComboBox.SelectedUsers.Length > 0)
            {
                additions = this.AdditionsComboBox.SelectedUsers;
                for (int semiColonIndex = 0; (atIdx = additions.IndexOf('[', semiColonIndex)) > 0;
                    additions = additions.Remove(semiColonIndex, (atIdx - semiColonIndex) + 1), semiColonIndex = additions.IndexOf(']'),
                    additions = additions.Remove(semiColonIndex, 1), semiColonIndex = semiColonIndex >= additions.Length ? additions.Length : semiColonIndex + 1)
                {
                }

                additions = additions.Replace(';', ',');
                this.AdditionIDs = this.ss.users.GetIDListFromEmailList(additions);
            }

            // The include flags come from Page_Load's reading of the radio buttons on this
            // postback.
            System.Data.DataSet searchResults = this.ss.users.PeopleSearch(filters, this.ExclusionIDs, this.AdditionIDs, this.includeDisabledUsers, this.includeEnabledUsers, false, false);

            this.rptSearchResults.DataSource = searchResults;
            this.rptSearchResults.DataBind();

            // The SearchResultsUsers resource is a format string that receives the number of
            // result rows as {0}.
            this.litSearchResults.Text = string.Format(DataUtils.GetGlobalResource("SearchResultsUsers"), searchResults.Tables[0].Rows.Count);
            this.Trace.Write("END", "DoSearch");
        }

        /// <summary>
        /// Executes the saved search.
        /// </summary>
        protected void ExecuteSavedSearch()
        {
            this.Trace.Write("BEGIN", "ExecuteSavedSearch");

            SavedSearch search = new SavedSearch();
            // Runs a stored search directly from its saved terms without filling the criteria
            // rows; hdnSelectedSearchID must parse as an integer.
            search.Retrieve(Convert.ToInt32(this.hdnSelectedSearchID.Value));

            // Stored ID lists are used as they are; the addition and exclusion combo boxes are not
            // read here.
            this.AdditionIDs = search.AdditionalIDs;
            this.ExclusionIDs = search.ExcludedIDs;

            SavedSearchTerms terms = new SavedSearchTerms();
            System.Data.DataSet ds = terms.RetrieveAllForSearch(search.ID);

            string[] filters = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };

            // i advances for every stored term, including date terms, so a date term leaves its
            // own slot empty; date terms write to slot 10 instead.
            int i = 0;
            foreach (System.Data.DataRow dr in ds.Tables[0].Rows)
            {
                // IsNot is stored, so the meaning of "include" is its inverse.
                bool isChecked = !Convert.ToBoolean(dr["IsNot"]);
                string fieldName = dr["FieldName"].ToString();
                string fieldValue = dr["SearchTerms"].ToString();

                string textValue = fieldValue;
                // Same trailing trim as DoSearch, applied to the stored text.
                while (textValue.EndsWith(" ") || textValue.EndsWith(";"))
                {
                    textValue = textValue.Remove(textValue.Length - 1, 1);
                }

                string searchIDList;
                switch (fieldName)
                {
                    case "Audiences.ID":
                        // Audience terms are stored as IDs, so they are only cleaned: "4;x;9"
                        // becomes "4,9". Memberships are refreshed as in DoSearch.
                        searchIDList = ToIntegerIDList(textValue);
                        if (searchIDList.Length > 0)
                        {
                            new Audiences().UpdateMembershipsForAudienceList(searchIDList);
                        }
                        else
                        {
                            searchIDList = "-1";
                        }

                        filters[i] = isChecked ? string.Format("AudienceID IN ({0})", searchIDList) : string.Format("NOT AudienceID IN ({0})", searchIDList);
                        break;
                    case "Roles.Name":
                        if (isChecked)
                        {
                            searchIDList = new Roles().GetIDListFromNameList(textValue, ";");
                            if (searchIDList.Length == 0)
                            {
                                searchIDList = "-1";
                            }

                            filters[i] = string.Format("RoleID IN ({0})", searchIDList);
                        }
                        else
                        {
                            searchIDList = new Roles().GetIDListFromNameList(textValue, ";");
                            if (searchIDList.Length == 0)
                            {
                                searchIDList = "-1";
                            }

                            filters[i] = string.Format("NOT RoleID IN ({0})", searchIDList);
                        }

                        break;
                    case "UserManager.ManagerUserID":
                        // Manager terms are also stored as IDs separated by ';', so
                        // ToIntegerIDList gives the comma list directly, with "-1" when it is
                        // empty.
                        searchIDList = ToIntegerIDList(textValue);
                        if (searchIDList.Length == 0)
                        {
                            searchIDList = "-1";
                        }

                        if (isChecked)
                        {
                            filters[i] = string.Format("ManagerUserID IN ({0})", searchIDList);
                        }
                        else
                        {
                            filters[i] = string.Format("NOT ManagerUserID IN ({0})", searchIDList);
                        }

                        break;
                    case "UserBarAssociations.RegulatoryAgencyID":
                        // Same jurisdiction-to-credit lookup as in DoSearch.
                        textValue = textValue.Replace("'", "''").Replace("; ", ";");
                        var dataContext = Database.DataContext();

                        var searchIDs = dataContext.RegulatoryAgencyCredits.Where(c => textValue.Split(';').ToList().Contains(c.Jurisdiction)).Select(c => c.ID.ToString()).ToList();

                        searchIDList = string.Join(",", searchIDs);
                        if (searchIDList.Length == 0)
                        {
                            searchIDList = "-1";
                        }

                        filters[i] = isChecked ? string.Format("UserBarAssociations.RegulatoryAgencyID IN ({0})", searchIDList) : string.Format("NOT UserBarAssociations.RegulatoryAgencyID IN ({0})", searchIDList);
                        break;
                    case "Users.DateHired":
                        // The stored value is already negative: "-30" gives DATEADD(day, -30,
                        // ...), meaning hired on or after 30 days before the current UTC date. A
                        // value that is not a number gives 0, meaning today.
                        filters[10] = string.Format(" AND Users.DateHired >= DATEADD(day, {0}, CAST(GETUTCDATE() AS DATE)) ", textValue.ToInt(0));
                        break;
                    case "DateHiredAfter":
                        // DateHiredAfter and DateHiredBefore share slot 10 with Users.DateHired,
                        // so whichever date term is stored last decides the clause.
                        filters[10] = string.Format(" AND Users.DateHired >= '{0}'", textValue.Replace("'", "''"));
                        break;
                    case "DateHiredBefore":
                        filters[10] = string.Format(" AND Users.DateHired < '{0}'", textValue.Replace("'", "''"));
                        break;
                    default:
                        textValue = textValue.Replace("'", "''");
                        if (fieldName == "CompanyLocations.Name")
                        {
                            textValue = textValue.Replace(DataUtils.GetGlobalResource("LocationNotSpecified"), "");
                        }

                        string[] values = textValue.Split(';');
                        StringBuilder valueList = new StringBuilder(string.Format("'{0}'", values[0]), 500);
                        for (int j = 1; j < values.Length; j++)
                        {
                            if (values[j].Trim().Length > 0)
                            {
                                valueList.AppendFormat(",'{0}'", values[j].TrimStart(new[] { ' ' }));
                            }
                        }

                        string isNot = isChecked ? string.Empty : "NOT";
                        filters[i] = string.Format("{0} {1} IN({2})", fieldName, isNot, valueList);
                        break;
                }

                i++;
            }

            // As in DoSearch, the include flags reflect the radio buttons on this postback, not
            // anything stored with the search.
            System.Data.DataSet searchResults = this.ss.users.PeopleSearch(filters, this.ExclusionIDs, this.AdditionIDs, this.includeDisabledUsers, this.includeEnabledUsers, false, false);

            this.rptSearchResults.DataSource = searchResults;
            this.rptSearchResults.DataBind();

            this.litSearchResults.Text = string.Format(DataUtils.GetGlobalResource("SearchResultsUsers"), searchResults.Tables[0].Rows.Count);

            this.divSearchResults.Style["display"] = "";
            this.divSavedSearches.Style["display"] = "none";
            this.divChooseSearchType.Style["display"] = "none";
            this.divSearch.Style["display"] = "none";

            // Copies the stored name so that btnOK_OnClick can tell a rename apart from an
            // unchanged name.
            this.txtSavedSearchName.Text = search.Name;
            this.Trace.Write("END", "ExecuteSavedSearch");
        }

        /// <summary>
        /// Adds the new search.
        /// </summary>
        /// <returns></returns>
        protected int AddNewSearch()
        {
            this.Trace.Write("BEGIN", "AddNewSearch");

            // Creates a search owned by the current user with the current name and ID lists; Save
            // returns the new ID, which the terms need, so terms are written only after it.
            SavedSearch search = new SavedSearch();
            search.AddNew();

            search.Name = this.txtSavedSearchName.Text;
            search.AdditionalIDs = this.AdditionIDs;
            search.ExcludedIDs = this.ExclusionIDs;
            search.UserID = this.ss.session.currentUser.Id;

            int searchId = search.Save();
            this.AddSearchTerms(searchId);

            this.Trace.Write("END", "AddNewSearch");
            return searchId;
        }

        /// <summary>
        /// Updates the existing search.
        /// </summary>
        /// <returns>Search ID</returns>
        protected int UpdateExistingSearch()
        {
            this.Trace.Write("BEGIN", "UpdateExistingSearch");

            // Overwrites the name and ID lists but leaves the owner as stored.
            SavedSearch search = new SavedSearch();
            search.Retrieve(Convert.ToInt32(this.hdnSelectedSearchID.Value));

            search.Name = this.txtSavedSearchName.Text;
            search.AdditionalIDs = this.AdditionIDs;
            search.ExcludedIDs = this.ExclusionIDs;
            int searchId = search.Save();

            SavedSearchTerms terms = new SavedSearchTerms();
            // Deleting all the old terms before adding the current ones makes the saved terms
            // exactly match the visible rows, with no leftovers from earlier edits.
            terms.DeleteAllForSearch(searchId);
            this.AddSearchTerms(searchId);

            this.Trace.Write("END", "UpdateExistingSearch");
            return searchId;
        }

        /// <summary>
        /// Adds the search terms.
        /// </summary>
        /// <param name="searchID">The search ID.</param>
        protected void AddSearchTerms(int searchID)
        {
            this.Trace.Write("BEGIN", "AddSearchTerms");

            // Uses the same row-selection rule as DoSearch, so the saved terms match what was
            // searched.
            for (int i = 0; i < 10; i++)
            {
                if (this.tblFilters.Rows[i].Style["display"] != "none")
                {
                    SearchCriteriaUC control = (SearchCriteriaUC)this.tblFilters.Rows[i].Cells[0].FindControl("SearchCriteria" + i.ToString());
                    if (control.CriteriaDropDown.SelectedIndex > 0 && control.SearchTerms.Length > 0)
                    {
                        SavedSearchTerm term = new SavedSearchTerm();
                        term.AddNew();
                        term.SavedSearchID = searchID;
                        term.FieldName = control.SearchField;

                        if (control.SearchField.Equals("UserManager.ManagerUserID"))
                        {
                            int atIndex = 0;
                            int semiColonIndex = 0;
                            string textValue = string.Empty;

                            textValue = control.SearchTerms;

                            for (; (semiColonIndex = textValue.IndexOf('[', atIndex)) > 0; textValue = textValue.Remove(atIndex, (semiColonIndex - atIndex) + 1), atIndex = textValue.IndexOf(']'), textValue = textValue.Remove(atIndex, 1), atIndex = atIndex >= textValue.Length ? textValue.Length : atIndex + 1)
                            {
                            }

                            textValue = textValue.Replace(';', ',');
                            // Managers are saved as user IDs separated by ';', which
                            // LoadSavedSearch and ExecuteSavedSearch both expect.
                            term.SearchTerms = this.ss.users.GetIDListFromEmailList(textValue).Replace(',', ';');
                        }
                        else if (control.SearchField.Equals("Audiences.ID"))
                        {
                            // Audiences are saved as IDs separated by ';', converted from the
                            // names on screen.
                            term.SearchTerms = new Audiences().GetIDListFromNameList(control.SearchTerms, ";").Replace(",", ";");
                        }
                        else
                        {
                            // Other fields save the on-screen text unchanged, including any
                            // trailing "; ".
                            term.SearchTerms = control.SearchTerms;
                        }

                        term.IsNot = control.IsNotChecked;
                        term.Save();
                    }
                }
            }

            // Saves the hire-date filter as a negative day count, so 30 days becomes "-30"; an
            // empty box gives a null value, which Convert.ToInt32 turns into "0".
            if (this.trNewHire.Visible && this.rbNewHires.Checked)
            {
                SavedSearchTerm term = new SavedSearchTerm();
                term.AddNew();
                term.SavedSearchID = searchID;
                term.FieldName = "Users.DateHired";
                term.SearchTerms = Convert.ToInt32(this.numDaysSinceHired.Value * -1).ToString();
                term.IsNot = false;
                term.Save();
            }

            this.Trace.Write("END", "AddSearchTerms");
        }

        /// <summary>
        /// Splits on ';' and ',', drops empty entries and those that fail int.TryParse after
        /// trimming, and joins the numbers with commas: "4; x;09" becomes "4,9", and empty input
        /// gives "".
        /// </summary>
        private static string ToIntegerIDList(string value)
        {
            var ids = value.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => { int n; return int.TryParse(s.Trim(), out n) ? n.ToString() : null; })
                .Where(s => s != null);
            return string.Join(",", ids);
        }

        /// <summary>
        /// Returns an empty string unless the new-hire row is visible and chosen. The day count is
        /// placed after a literal minus sign, so 30 gives " AND Users.DateHired &gt;= DATEADD(day,
        /// -30, CAST(GETUTCDATE() AS DATE)) ", the same clause ExecuteSavedSearch builds from a
        /// stored "-30".
        /// </summary>
        protected string GetHireDateFilter()
        {
            string hireDateFilter = string.Empty;
            if (this.trNewHire.Visible && this.rbNewHires.Checked)
            {
                hireDateFilter = string.Format(" AND Users.DateHired >= DATEADD(day, -{0}, CAST(GETUTCDATE() AS DATE)) ", this.numDaysSinceHired.Value);
            }

            return hireDateFilter;
        }

        /// <summary>
        /// Radgrids the1_ on delete.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.GridCommandEventArgs"/> instance containing the event data.</param>
        protected void RadGrid1_OnDelete(object source, GridCommandEventArgs e)
        {
            this.Trace.Write("BEGIN", "RadGrid1_OnDelete");
            // Reads the row's data keys by item index; an ID that is missing or not a number
            // becomes -1, so nothing is deleted.
            int id = ((System.Collections.Hashtable)e.Item.OwnerTableView.DataKeyValues[e.Item.ItemIndex])["ID"].ToInt(-1);

            if (id > 0)
            {
                // Deletes only when CanDelete is "1"; otherwise the command is ignored without any
                // message.
                if (((System.Collections.Hashtable)e.Item.OwnerTableView.DataKeyValues[e.Item.ItemIndex])["CanDelete"].ToString() == "1")
                {
                    SavedSearch search = new SavedSearch();
                    search.Delete(id);
                }
            }

            this.Trace.Write("END", "RadGrid1_OnDelete");
        }

        /// <summary>
        /// Handles the ItemCreated event of the RadGrid1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.GridItemEventArgs"/> instance containing the event data.</param>
        protected void RadGrid1_ItemCreated(object sender, GridItemEventArgs e)
        {
            // Narrows the pager's page-size box to 30 pixels; RadGrid1_ItemDataBound applies the
            // same width.
            if (e.Item is GridPagerItem)
            {
                RadNumericTextBox numTxt = (RadNumericTextBox)e.Item.FindControl("ChangePageSizeTextBox");
                if (numTxt != null)
                {
                    numTxt.Width = System.Web.UI.WebControls.Unit.Pixel(30);
                }
            }
        }

        /// <summary>
        /// Radgrids the1_ item data bound.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.GridItemEventArgs"/> instance containing the event data.</param>
        protected void RadGrid1_ItemDataBound(object sender, GridItemEventArgs e)
        {
            this.Trace.Write("BEGIN", "RadGrid1_ItemDataBound");

            if (e.Item is GridDataItem)
            {
                System.Web.UI.WebControls.ImageButton button;
                GridDataItem item = e.Item as GridDataItem;

                // The delete column's first control is treated as an image button; deletable rows
                // get the delete image and a confirm prompt, and all other rows show a spacer
                // image instead.
                button = item["DeleteColumn"].Controls[0] as System.Web.UI.WebControls.ImageButton;
                if (button != null)
                {
                    if (item.GetDataKeyValue("CanDelete").ToString() == "1")
                    {
                        button.ImageUrl = this.TelerikUtils.GetDeleteButtonImageURL();
                        button.AlternateText = DataUtils.GetGlobalResource("DeleteThisSearch");
                        button.Attributes["onclick"] = string.Format("return confirm('{0}');", DataUtils.GetGlobalResource("AreYouSureYouWantToDeleteThisSearch"));
                    }
                    else
                    {
                        button.ImageUrl = Paths.GetImage("grids/spacer.gif");
                    }
                }
            }

             if (e.Item is GridPagerItem)
            {
                RadNumericTextBox numTxt = (RadNumericTextBox)e.Item.FindControl("ChangePageSizeTextBox");
                if (numTxt != null)
                {
                    numTxt.Width = System.Web.UI.WebControls.Unit.Pixel(30);
                }
            }

            this.Trace.Write("END", "RadGrid1_ItemDataBound");
        }

        /// <summary>
        /// Radgrids the1_ need data source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="e">The <see cref="Telerik.Web.UI.GridNeedDataSourceEventArgs"/> instance containing the event data.</param>
        protected void RadGrid1_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            this.Trace.Write("BEGIN", "RadGrid1_NeedDataSource");

            SavedSearches searches = new SavedSearches();
            // rbMySearches chooses between the current user's own searches and all searches; both
            // calls receive the current user's ID.
            this.RadGrid1.DataSource = this.rbMySearches.Checked ? searches.RetrieveAllForUser(this.ss.session.currentUser.Id) : searches.RetrieveAll(this.ss.session.currentUser.Id);

            this.Trace.Write("END", "RadGrid1_NeedDataSource");
        }

        /// <summary>
        /// Gets the formatted search.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        public string GetFormattedSearch(object name, object userName, object id)
        {
            // The search name and user name are HTML-encoded before they are placed into the
            // SearchCreatedByUser resource format.
            string userLabel = string.Format(DataUtils.GetGlobalResource("SearchCreatedByUser"), HttpUtility.HtmlEncode(Convert.ToString(name)), HttpUtility.HtmlEncode(Convert.ToString(userName)));
            // Marks the radio button as checked when its ID matches the hidden selection, so the
            // choice stays visible after the grid rebinds.
            string search = id.ToString() == this.hdnSelectedSearchID.Value ? "checked" : string.Empty;

            return string.Format("<input type=\"radio\" id=\"rbSearch{0}\" {2} onclick=\"setSelectedSearch({0});\" value=\"{0}\" name=\"rbSearch\" />&nbsp;<label for=\"rbSearch{0}\">{1}</label>", id, userLabel, search);
        }

        /// <summary>
        /// In ROSTER mode (case-insensitive), each entry is "id:label phone|": for example, 12,
        /// "Ann Lee" and "555" give "12:Ann Lee 555|". Otherwise the entry is "12,". btnOK_OnClick
        /// trims the trailing separator from hdnIDList.
        /// </summary>
        public string GetReturnValue(object id, object userLabel, object phone)
        {
            if (Request.QueryString["Mode"] != null && Request.QueryString["Mode"].ToUpper() == "ROSTER")
            {
                return string.Format("{0}:{1} {2}|", id, userLabel, phone);
            }
            else
            {
                return string.Format("{0},", id);
            }
        }

        /// <summary>
        /// Handles the OnCheckedChanged event of the rbSearchType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void rbSearchType_OnCheckedChanged(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "rbSearchType_OnCheckedChanged");

            // Resets to the first page before Rebind, so switching between my searches and all
            // searches starts at page one of the new list; Rebind raises NeedDataSource.
            this.RadGrid1.CurrentPageIndex = 0;
            this.RadGrid1.Rebind();

            this.Trace.Write("END", "rbSearchType_OnCheckedChanged");
        }

        /// <summary>
        /// Handles the OnClick event of the btnSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnSearch_OnClick(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnSearch_OnClick");

            // The results came from the criteria panel, so the back button returns there instead
            // of to the saved list.
            this.btnBackToSavedSearches1.Visible = false;
            this.btnBackToSearch.Visible = true;
            this.DoSearch();

            this.Trace.Write("END", "btnSearch_OnClick");
        }

        /// <summary>
        /// Handles the OnClick event of the btnOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnOK_OnClick(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnOK_OnClick");

            // The typed name is captured first because LoadSavedSearch overwrites
            // txtSavedSearchName with the stored name.
            string name = txtSavedSearchName.Text;
            if (this.rbSaveSearch.Checked)
            {
                if (this.hdnSelectedSearchID.Value != "-1")
                {
                    // After a search is run directly through ExecuteSavedSearch, the rows are
                    // empty, so the stored criteria are loaded into them first; otherwise
                    // AddSearchTerms would save no terms.
                    if (!this.SearchIsLoaded)
                    {
                        this.LoadSavedSearch();
                        this.txtSavedSearchName.Text = name;
                    }

                    SavedSearch originalSearch = new SavedSearch();
                    originalSearch.Retrieve(Convert.ToInt32(this.hdnSelectedSearchID.Value));

                    // A search owned by someone else is copied as a new search unless the current
                    // user is an administrator. A renamed search is also saved as new, and only an
                    // unchanged name updates the search in place.
                    if (ss.session.currentUser.Id != originalSearch.UserID && !UserRole.userIsAdministrator())
                    {
                        this.AddNewSearch();
                    }
                    else if (this.txtSavedSearchName.Text != originalSearch.Name)
                    {
                        this.AddNewSearch();
                    }
                    else
                    {
                        this.UpdateExistingSearch();
                    }
                }
                else
                {
                    // With no saved search selected, saving always creates a new one.
                    this.AddNewSearch();
                }
            }

            //--get rid of trailing characters
            this.hdnIDList.Value = hdnIDList.Value.TrimEnd(new char[] { ',', '|' });
            this.returnValue = hdnIDList.Value;

            // Also reached when saving is not chosen, so closing the page never requires a save.
            this.returnNow = true;
            this.Trace.Write("END", "btnOK_OnClick");
        }

        /// <summary>
        /// Handles the OnClick event of the btnSavedSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnSavedSearch_OnClick(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnSavedSearch_OnClick");

            // Shows only the saved-search list.
            this.divSavedSearches.Style["display"] = "";
            this.divChooseSearchType.Style["display"] = "none";
            this.divSearch.Style["display"] = "none";
            this.divSearchResults.Style["display"] = "none";

            this.Trace.Write("END", "btnSavedSearch_OnClick");
        }

        /// <summary>
        /// Handles the OnClick event of the btnNewSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnNewSearch_OnClick(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnNewSearch_OnClick");

            this.divSavedSearches.Style["display"] = "none";
            this.divChooseSearchType.Style["display"] = "none";
            this.divSearch.Style["display"] = "";
            this.divSearchResults.Style["display"] = "none";
            // Starting a new search makes the criteria panel's back button lead to the search
            // options rather than to the saved list.
            this.btnBackToSavedSearches.Visible = false;
            this.btnBackToSearchOptions2.Visible = true;

            // Each chained assignment sets the hidden field and the row style together, so
            // Page_Load restores the same layout: row 0 is shown and rows 1 to 9 are hidden.
            this.trFilter0.Style["display"] = this.hdnFilterDisplay0.Value = string.Empty;
            this.trFilter1.Style["display"] = this.hdnFilterDisplay1.Value = "none";
            this.trFilter2.Style["display"] = this.hdnFilterDisplay2.Value = "none";
            this.trFilter3.Style["display"] = this.hdnFilterDisplay3.Value = "none";
            this.trFilter4.Style["display"] = this.hdnFilterDisplay4.Value = "none";
            this.trFilter5.Style["display"] = this.hdnFilterDisplay5.Value = "none";
            this.trFilter6.Style["display"] = this.hdnFilterDisplay6.Value = "none";
            this.trFilter7.Style["display"] = this.hdnFilterDisplay7.Value = "none";
            this.trFilter8.Style["display"] = this.hdnFilterDisplay8.Value = "none";
            this.trFilter9.Style["display"] = this.hdnFilterDisplay9.Value = "none";

            // With rows 1 to 9 hidden, the rule that an add link shows while its row is hidden
            // makes all nine add links visible.
            this.lnkAdd1.Style["display"] = this.hdnFilterDisplay1.Value == "none" ? "" : "none";
            this.lnkAdd2.Style["display"] = this.hdnFilterDisplay2.Value == "none" ? "" : "none";
            this.lnkAdd3.Style["display"] = this.hdnFilterDisplay3.Value == "none" ? "" : "none";
            this.lnkAdd4.Style["display"] = this.hdnFilterDisplay4.Value == "none" ? "" : "none";
            this.lnkAdd5.Style["display"] = this.hdnFilterDisplay5.Value == "none" ? "" : "none";
            this.lnkAdd6.Style["display"] = this.hdnFilterDisplay6.Value == "none" ? "" : "none";
            this.lnkAdd7.Style["display"] = this.hdnFilterDisplay7.Value == "none" ? "" : "none";
            this.lnkAdd8.Style["display"] = this.hdnFilterDisplay8.Value == "none" ? "" : "none";
            this.lnkAdd9.Style["display"] = this.hdnFilterDisplay9.Value == "none" ? "" : "none";

            // Clears every row and preselects Users.LastName in row 0, then empties the addition
            // and exclusion combo boxes.
            this.SearchCriteria0.Clear();
            this.SearchCriteria0.CriteriaDropDown_SelectedValue("Users.LastName");
            this.SearchCriteria1.Clear();
            this.SearchCriteria2.Clear();
            this.SearchCriteria3.Clear();
            this.SearchCriteria4.Clear();
            this.SearchCriteria5.Clear();
            this.SearchCriteria6.Clear();
            this.SearchCriteria7.Clear();
            this.SearchCriteria8.Clear();
            this.SearchCriteria9.Clear();
            this.AdditionsComboBox.Clear();
            this.ExclusionsComboBox.Clear();

            this.Trace.Write("END", "btnNewSearch_OnClick");
        }

        /// <summary>
        /// Handles the OnClick event of the btnBackToSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnBackToSearch_OnClick(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnBackToSearch_OnClick");

            // Returns to the criteria panel, with rows as restored from their hidden fields.
            this.divSavedSearches.Style["display"] = "none";
            this.divChooseSearchType.Style["display"] = "none";
            this.divSearch.Style["display"] = "";
            this.divSearchResults.Style["display"] = "none";

            this.Trace.Write("END", "btnBackToSearch_OnClick");
        }

        /// <summary>
        /// Handles the OnClick event of the btnBackToSearchOptions control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnBackToSearchOptions_OnClick(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnBackToSearchOptions_OnClick");

            // Shows only the search-type choice.
            this.divSavedSearches.Style["display"] = "none";
            this.divChooseSearchType.Style["display"] = "";
            this.divSearch.Style["display"] = "none";
            this.divSearchResults.Style["display"] = "none";

            this.Trace.Write("END", "btnBackToSearchOptions_OnClick");
        }

        /// <summary>
        /// Handles the OnClick event of the btnBackToSavedSearches control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnBackToSavedSearches_OnClick(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnBackToSavedSearches_OnClick");

            // Shows only the saved-search list.
            this.divSavedSearches.Style["display"] = "";
            this.divChooseSearchType.Style["display"] = "none";
            this.divSearch.Style["display"] = "none";
            this.divSearchResults.Style["display"] = "none";

            this.Trace.Write("END", "btnBackToSavedSearches_OnClick");
        }

        /// <summary>
        /// Handles the Click event of the btnExecuteSearch control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnExecuteSearch_Click(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnExecuteSearch_Click");

            // The results came from a saved search, so the back button returns to the saved list.
            this.btnBackToSavedSearches1.Visible = true;
            this.btnBackToSearch.Visible = false;
            this.ExecuteSavedSearch();

            this.Trace.Write("END", "btnExecuteSearch_Click");
        }

        /// <summary>
        /// Handles the Click event of the btnViewCriteria control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void btnViewCriteria_Click(object sender, EventArgs e)
        {
            this.Trace.Write("BEGIN", "btnViewCriteria_Click");

            this.divSavedSearches.Style["display"] = "none";
            this.divChooseSearchType.Style["display"] = "none";
            this.divSearch.Style["display"] = "";
            this.divSearchResults.Style["display"] = "none";
            // Viewing a stored search makes the criteria panel's back button lead to the saved
            // list; LoadSavedSearch then fills the rows and sets SearchIsLoaded.
            this.btnBackToSavedSearches.Visible = true;
            this.btnBackToSearchOptions2.Visible = false;

            this.LoadSavedSearch();

            this.Trace.Write("END", "btnViewCriteria_Click");
        }
    }
}
