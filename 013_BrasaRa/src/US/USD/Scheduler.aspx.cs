/*
 * Builds a course-forecasting page that shows one of two grids: a scheduling grid of per-course
 * requests merged with per-location counts, or an attendance grid of events from a chosen start
 * date filtered by percent full. Page_Load pre-renders image HTML, and on the first request it
 * sets up the lists and the filter tree and binds the default grid; on postback it reads the
 * chosen filter and saves it to the user's preferences. The sort methods and the list handlers
 * pass the wanted order to the bind methods through currentSortExpression. The bind methods store
 * that order in ViewState as "1" or "0" plus the column name, so later requests can restore it.
 * getTrainingCourseFilters turns the selected tree value into one of four filter IDs that the data
 * retrieval calls take. Page_PreRender binds the visible grid when no handler has done so during
 * the request.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using BrasaRa.DataObjects;
using BrasaRa.UserControls;
using BrasaRa.WebComponents;

namespace BrasaRa.US.USD
{
    public class Scheduler : SS_BasePage         // US840
    {
        /// <summary>
        /// Reset to true in Page_Load and cleared by either bind method; Page_PreRender checks it
        /// so that every request binds a grid exactly once, even when no list or sort event fired.
        /// </summary>
        protected Boolean datagridNotBound = true;

        /// <summary>
        /// The data object used to connect to the data store
        /// </summary>
        protected Framework ss = new Framework();

        /// <summary>
        /// Each of these holds the HTML string of one image control, rendered once per request so
        /// grid headers and item templates can embed it as text.
        /// </summary>
        protected string imgDocumentAplus16RenderedOutput;
        protected string imgMonitor216RenderedOutput;
        protected string imgPresentationChart16RenderedOutput;
        protected string imgBoth16RenderedOutput;
        protected string imgUpArrowRenderedOutput;
        protected string imgDownArrowRenderedOutput;
        /// <summary>
        /// Set to the first five characters of the rendered down-arrow HTML; getColumnHeaderText
        /// cuts header text at this prefix to remove an appended arrow, so both arrow renderings
        /// must start with the same five characters.
        /// </summary>
        protected string imageStartString;
        protected string imgDateTimeAdd16RenderedOutput;

        /// <summary>
        /// These stay -1 unless getTrainingCourseFilters sets one of them; all four are passed to
        /// both data retrieval calls.
        /// </summary>
        protected int filterDepartmentID = -1;
        protected int filterAudienceID = -1;
        protected int filterCreditID = -1;
        protected int filterLearningPlanID = -1;


        /// <summary>
        /// The stored ViewState value is "1" for ascending or "0" for descending, followed by the
        /// column expression; for example "0RequestCount" means RequestCount, descending.
        /// </summary>
        public const string dtgSchedulingDataSortExpressionViewStateName = "dtgSchedulingDataSEVSN";
        public const string dtgSchedulingDataFilterExpressionViewStateName = "dtgSchedulingDataFEVSN";
        public const string dtgAttendanceDataSortExpressionViewStateName = "dtgAttendanceDataSEVSN";
        /// <summary>
        /// Appended to a column name to form a descending DataView sort such as "CourseTitle DESC";
        /// the bind methods strip it again before storing the state.
        /// </summary>
        public const string SortDescending = " DESC";

        /// <summary>
        /// Set by the sort methods or restored from ViewState by
        /// lstWishListCount_SelectedIndexChanged, then read by whichever bind method runs next.
        /// </summary>
        protected string currentSortExpression;
        protected string currentFilterExpression;
        /// <summary>
        /// A filter tree node value: the first letter of the filter type followed by an ID, or "00"
        /// for all courses.
        /// </summary>
        protected string filterSelectedValue;

        protected HtmlForm form1;
        protected RadCodeBlock RadCodeBlock1;
        protected RadScriptManager RadScriptManager1;
        protected RadStyleSheetManager RadStyleSheetManager1;
        protected RadAjaxPanel RadAjaxPanel1;
        protected Literal Literal1;
        protected Literal locationDisplay;
        protected OptionsPanelHeadingUC options1;
        protected Localize locMsg;
        protected RadComboBox cbTrainingCourseFilters;
        /// <summary>
        /// Mirrors the value of the selected filter tree node, which the combo box alone does not
        /// carry.
        /// </summary>
        protected TextBox cbTrainingCourseFilters_value;
        protected Label Label2;
        protected RadioButton rbWishList;
        protected DropDownList lstWishListCount;
        protected Label Label1;
        protected OfficeLocationDropDownList officeLocationDropDownListWishList;
        protected RadioButton rbAttendance;
        protected DropDownList lstScheduledDays;
        protected Label lblPercent;
        protected DropDownList lstScheduledPercent;
        protected Label lblIn;
        protected OfficeLocationDropDownList officeLocationDropDownListAttendance;
        protected CheckBox chkHideScheduled;
        protected GridView dtgSchedulingData;
        protected GridView dtgAttendanceData;
        protected HtmlTable tblNone;
        protected Localize locNone;
        protected HtmlInputHidden txtWindowDescription;
        protected System.Web.UI.WebControls.Image imgDockIcon;
        protected System.Web.UI.WebControls.Image imgDocumentAplus16;
        protected System.Web.UI.WebControls.Image imgMonitor216;
        protected System.Web.UI.WebControls.Image imgPresentationChart16;
        protected System.Web.UI.WebControls.Image imgBoth16;
        protected System.Web.UI.WebControls.Image imgUpArrow;
        protected System.Web.UI.WebControls.Image imgDownArrow;
        protected System.Web.UI.WebControls.Image imgDateTimeAdd16;
        protected GridLoadingPanelUC loadingPanel;

        /// <summary>
        /// Performs page load actions.  Called when the page is loaded.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Every image is rendered to a string here, before any binding, because the bind and
            // sort code concatenates these strings into header text.
            Utils utils = new Utils();
            imgUpArrowRenderedOutput = utils.RenderImageOutputAndSetVisible(imgUpArrow, "", false);
            imgDownArrowRenderedOutput = utils.RenderImageOutputAndSetVisible(imgDownArrow, "", false);
            // Needs the rendered down-arrow HTML to be at least five characters long, or Substring
            // throws.
            imageStartString = imgDownArrowRenderedOutput.Substring(0, 5);
            imgDateTimeAdd16RenderedOutput = utils.RenderImageOutputAndSetVisible(imgDateTimeAdd16, "", false);
            // The alternate text is set before rendering so that the rendered string includes it.
            imgDocumentAplus16.AlternateText = DataUtils.GetGlobalResource("Assessment");
            imgDocumentAplus16RenderedOutput = utils.RenderImageOutputAndSetVisible(imgDocumentAplus16, "", false);
            imgMonitor216RenderedOutput = utils.RenderImageOutputAndSetVisible(imgMonitor216, "", false);
            imgPresentationChart16RenderedOutput = utils.RenderImageOutputAndSetVisible(imgPresentationChart16, "", false);
            imgBoth16RenderedOutput = utils.RenderImageOutputAndSetVisible(imgBoth16, "", false);
            // Hidden by default; a bind method shows it only when its filtered view has no rows.
            tblNone.Visible = false;
            datagridNotBound = true;


            filterSelectedValue = ss.session.currentUser.preferences.TrainingCourseFiltersMRU.ToString();

            if (!IsPostBack)
            {
                // All three dropdowns get the same CSS class on iOS.
                if (Utils.is_iOS())
                    lstScheduledDays.CssClass = lstScheduledPercent.CssClass = lstWishListCount.CssClass = "iOS";

                // The attendance list includes online locations; the wish-list list below hides
                // them but adds the user's own locations.
                officeLocationDropDownListAttendance.HideAllLocations = false;
                officeLocationDropDownListAttendance.HideOnline = false;
                officeLocationDropDownListAttendance.DataBind();
                // Expects an item with the value "All Locations" after binding and only changes
                // its display text, so the value comparisons in the bind methods still match.
                officeLocationDropDownListAttendance.Items.FindByValue("All Locations").Text = DataUtils.GetGlobalResource("AnyLocation"); // US872.02.04+

                officeLocationDropDownListWishList.HideAllLocations = false;
                officeLocationDropDownListWishList.HideOnline = true;
                officeLocationDropDownListWishList.IncludeUserLocations = true;
                officeLocationDropDownListWishList.DataBind();
                officeLocationDropDownListWishList.Items.FindByValue("All Locations").Text = DataUtils.GetGlobalResource("AnyLocation"); // US872.02.04+

                // Default to wish list/scheduling view
                rbgForecastType_SelectedIndexChanged(null, null);

                foreach (ListItem li in lstWishListCount.Items)                       // US872.02.04 resources
                    li.Text = li.Value == "1" ? DataUtils.GetGlobalResource("OneUser") : string.Format(DataUtils.GetGlobalResource("XUsers"), li.Value);
                // Values here are negative day counts. "-1" shows as one day; otherwise the value
                // is negated, so "-7" displays as 7 days, while dtgAttendanceData_BindGrid adds
                // the raw -7 to today's date.
                foreach (ListItem li in lstScheduledDays.Items)                       // US872.02.04 resources
                    li.Text = li.Value == "-1" ? DataUtils.GetGlobalResource("OneDay") : string.Format(DataUtils.GetGlobalResource("XDays"), (li.Value.ToInt(0) * -1));
                foreach (ListItem li in lstScheduledPercent.Items)                    // US872.02.04 resources
                    li.Text = string.Format(DataUtils.GetGlobalResource("XFull"), li.Value);

                // The tree must exist before the MRU value can be matched against its nodes.
                cbTrainingCourseFilters_DataBind();
                cbTrainingCourseFilters_SetSelectedItem(ss.session.currentUser.preferences.TrainingCourseFiltersMRU.ToString());
            }
            else
            {
                // The combo selection is saved to the preferences on every postback, so the next
                // first-time load restores it.
                filterSelectedValue = cbTrainingCourseFilters.SelectedValue;
                ss.session.currentUser.preferences.TrainingCourseFiltersMRU = filterSelectedValue;

                // Type header nodes carry the value of their letter followed by "0" and are built
                // disabled, so if one arrives as the selection, the combo box is cleared.
                if (cbTrainingCourseFilters_value.Text == "A0" || cbTrainingCourseFilters_value.Text == "C0" ||
                    cbTrainingCourseFilters_value.Text == "D0" || cbTrainingCourseFilters_value.Text == "L0")
                {
                    cbTrainingCourseFilters.SelectedIndex = -1;
                    cbTrainingCourseFilters_value.Text = "";
                    cbTrainingCourseFilters.Text = "";
                }           
            }
        }

        /// <summary>
        /// Binds the training course wish list table
        /// </summary>
        protected void dtgSchedulingData_BindGrid()
        {
            // Must run before the retrieval call so that the filter ID fields reflect
            // filterSelectedValue.
            getTrainingCourseFilters();
            Boolean Ascending = true;

            string sLocationRequest = "";
            // An empty location string means all locations, and it also decides which branch the
            // merge loop below takes.
            if (!officeLocationDropDownListWishList.SelectedItemIsAllLocations)
            {
                sLocationRequest = officeLocationDropDownListWishList.SelectedValue;
            }
            locationDisplay.Text = officeLocationDropDownListWishList.SelectedText;

            Boolean bFirstCourse = true;
            string sHTMLCodeForSession = "";
            // Table 0 holds one row per course, with the online counts and the Details,
            // LocationRequests and RequestCount columns that the filter uses. Table 1 holds
            // per-location rows. The merge index into table 0 only moves forward, so both tables
            // must list courses in the same order.
            DataSet dsRequestData = ss.training.courses.RetrieveSchedulingData(sLocationRequest, this.filterDepartmentID, this.filterAudienceID, this.filterCreditID, this.filterLearningPlanID);
            DataTable dtMainTable = dsRequestData.Tables[0];
            DataTable dtScheduled = dsRequestData.Tables[1];
            string iTrainingCourseID = "0";
            int iCurrentRow = 0;
            int iCreateDetailsField = 0;
            // Each table 1 row is merged into the matching table 0 row by writing HTML into its
            // Details column and adding to its EventCount.
            foreach (DataRow r in dtScheduled.Rows)
            {
                // With one location selected, each table 1 row produces its own Details block,
                // made of the course link, the location counts and then the online counts.
                if (sLocationRequest.Length > 0)
                {
                    // Bind Location & Request Data to Details Field for profiles
                    iTrainingCourseID = r["TrainingCourseID"].ToString();
                    var sTrainingCourseProfileURL = getTrainingCourseProfileURL(iTrainingCourseID);
                    var sCourseToolTip = string.Format(DataUtils.GetGlobalResource("ViewCourseProfileFor"), Server.HtmlEncode(r["CourseTitle"].ToString()));
                    var sCourseTitle = Server.HtmlEncode(r["CourseTitle"].ToString());
                    sHTMLCodeForSession += string.Format ("<a target='_blank' href='{0}' title='{1}'>{2}</a><br/>" +
                                                          "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;{3}",
                                                          sTrainingCourseProfileURL, sCourseToolTip, sCourseTitle, 
                                                          getLocationEventCountString(r["RequestLocation"].ToString(), r["EventCount"].ToString(), 
                                                          r["WishListCount"].ToString(), r["LPSubscriptionCount"].ToString()));

                    // Skips forward to the table 0 row for this course; every course in table 1
                    // must appear in table 0 at or after the current index.
                    while (dtMainTable.Rows[iCreateDetailsField]["TrainingCourseID"].ToString() != r["TrainingCourseID"].ToString())
                    {
                        iCreateDetailsField++;
                    }
                    // The online line comes from the table 0 row, so location counts and online
                    // counts appear side by side.
                    sHTMLCodeForSession += string.Format("<br/>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;- {0}", 
                                  getOnlineEventCountString(dtMainTable.Rows[iCreateDetailsField]["EventCount"].ToString(), 
                                  dtMainTable.Rows[iCreateDetailsField]["WishListCount"].ToString(), 
                                  dtMainTable.Rows[iCreateDetailsField]["LPSubscriptionCount"].ToString()));
                    // Tally up location and online requests for CourseTitle.
                    // If no location is chosen we dont want to bind data because it will be equal to half of what it should be.
                    // In order to check for zero rows we added the Details field b/c it is now no longer possible to filter for
                    // categories when the job is done from the original dataset.  This method here is the only way to do it after BindToStoredProc
                    dtMainTable.Rows[iCreateDetailsField]["LocationRequests"] = r["EventCount"].ToInt(0) + r["WishListCount"].ToInt(0) + r["LPSubscriptionCount"].ToInt(0);
                    dtMainTable.Rows[iCreateDetailsField]["Details"] = sHTMLCodeForSession;  // US1035.02.01
                    // The total adds the location's events to the online count in table 0; for
                    // example 2 online plus 3 at the location gives 5, which the hide-scheduled
                    // filter then tests.
                    dtMainTable.Rows[iCreateDetailsField]["EventCount"] = (dtMainTable.Rows[iCreateDetailsField]["EventCount"].ToInt(0)) + (r["EventCount"].ToInt(0));
                    // Moves past the row just filled so the next search starts after it; in this
                    // branch each table 0 row takes at most one location row.
                    iCreateDetailsField++;
                    sHTMLCodeForSession = "";
                }

                else
                {
                    // For all locations, consecutive table 1 rows with the same course ID form a
                    // group; a change of ID closes the previous group.
                    if (r["TrainingCourseID"].ToString() != iTrainingCourseID)
                    {
                        // Writes the finished group into the current table 0 row. The next course
                        // is then assumed to be the next table 0 row, with no search.
                        if (!bFirstCourse)  // on first course no more details need to be filled
                        {
                            dtMainTable.Rows[iCreateDetailsField]["Details"] = sHTMLCodeForSession; // Bind details field for previous row
                            // iCurrentRow is the group's sum of location events, not a row count.
                            // For example, online 1 plus locations with 2 and 3 gives 6.
                            dtMainTable.Rows[iCreateDetailsField]["EventCount"] = (dtMainTable.Rows[iCreateDetailsField]["EventCount"].ToInt(0)) + iCurrentRow;
                            iCreateDetailsField++;
                            sHTMLCodeForSession = "";
                            iCurrentRow = 0;
                        }

                        bFirstCourse = false;
                        iTrainingCourseID = r["TrainingCourseID"].ToString();
                        var sTrainingCourseProfileURL = getTrainingCourseProfileURL(iTrainingCourseID);
                        var sCourseToolTip = string.Format(DataUtils.GetGlobalResource("ViewCourseProfileFor"), Server.HtmlEncode(r["CourseTitle"].ToString()));
                        var sCourseTitle = Server.HtmlEncode(r["CourseTitle"].ToString());
                        // The group header shows the online counts from the table 0 row that this
                        // group will be written into.
                        sHTMLCodeForSession += string.Format ("<a target='_blank' href='{0}' title='{1}'>{2}</a><br/>" +
                                                              "&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;{3}",
                                                              sTrainingCourseProfileURL, sCourseToolTip, sCourseTitle, 
                                                              getOnlineEventCountString(dtMainTable.Rows[iCreateDetailsField]["EventCount"].ToString(), 
                                                              dtMainTable.Rows[iCreateDetailsField]["WishListCount"].ToString(), 
                                                              dtMainTable.Rows[iCreateDetailsField]["LPSubscriptionCount"].ToString()));
                    } 
                    // Adds one indented line per location row in the group.
                    sHTMLCodeForSession += string.Format ("<br/>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;- {0}",
                                                           getLocationEventCountString(r["RequestLocation"].ToString(), r["EventCount"].ToString(), 
                                                           r["WishListCount"].ToString(), r["LPSubscriptionCount"].ToString()));
                    // The running event total is flushed into EventCount when the group closes or
                    // after the loop.
                    iCurrentRow += r["EventCount"].ToInt(0); // Prepare to set Event Count
                }
            }

            // Bind Details Field for last row
            if (sHTMLCodeForSession.Length > 0)
            {
                // Only the all-locations branch leaves text here, because the location branch
                // clears it after each row; if table 1 is empty, nothing is written.
                dtMainTable.Rows[iCreateDetailsField]["Details"] = sHTMLCodeForSession;
                dtMainTable.Rows[iCreateDetailsField]["EventCount"] = (dtMainTable.Rows[iCreateDetailsField]["EventCount"].ToInt(0)) + iCurrentRow;
            }

            // Commits the edited Details and EventCount values as the rows' current state before
            // the view is built.
            dsRequestData.AcceptChanges();

            var dvRequests = new DataView(dsRequestData.Tables[0]);

            // A null expression clears the stored order. An empty string is stored as "1" and
            // leaves the view unsorted.
            if (currentSortExpression != null)
            {
                dvRequests.Sort = currentSortExpression;
                if (currentSortExpression.EndsWith(SortDescending))
                {
                    Ascending = false;
                    // For example, "RequestCount DESC" is stored as "0RequestCount".
                    currentSortExpression = currentSortExpression.Substring(0, currentSortExpression.Length - SortDescending.Length).Trim();
                }
                ViewState.Add(dtgSchedulingDataSortExpressionViewStateName, (Ascending ? "1" : "0") + currentSortExpression);
            }
            else
            {
                ViewState.Remove(dtgSchedulingDataSortExpressionViewStateName);
            }

            // The minimum request count comes from lstWishListCount. With a location it compares
            // LocationRequests, the sum of events, wish-list requests and plan subscriptions
            // there; otherwise it compares RequestCount. For example, a value of 5 gives
            // "[RequestCount] >= 5 AND [Details] <> ''".
            dvRequests.RowFilter = sLocationRequest.Length > 0
                                    ? string.Format("[LocationRequests] >= {0} AND [Details] <> '' ", lstWishListCount.SelectedValue)  // US1035.02.01  dont show rows w/o details US1035.02.01
                                    : string.Format("[RequestCount] >= {0} AND [Details] <> '' ", lstWishListCount.SelectedValue);    // US1035.02.01 dont show rows w/o details US1035.02.01
            // EventCount here is the merged total, so only courses with no events online or at any
            // counted location remain.
            if (chkHideScheduled.Checked)
                dvRequests.RowFilter += " AND [EventCount] = 0";

            dtgSchedulingData.DataSource = dvRequests;
            dtgSchedulingData.DataBind();

            // US1041.02.01+
            if (cbTrainingCourseFilters.SelectedValue != "" || chkHideScheduled.Checked || officeLocationDropDownListWishList.SelectedValue != "All Locations")
                options1.isFiltered = true;
            // Cleared before the empty check so Page_PreRender does not bind again even when no
            // rows remain.
            datagridNotBound = false;

            // Returns before the tooltip loop, which reads HeaderRow.
            if (dvRequests.Count == 0)
            {
                tblNone.Visible = true;
                return;
            }

            // Header cell index c is used as the column index in getColumnHeaderText, so header
            // cells must line up one-to-one with grid columns.
            for (int c = 0; c < dtgSchedulingData.HeaderRow.Cells.Count; c++)
            {
                foreach (Control ctrl in dtgSchedulingData.HeaderRow.Cells[c].Controls)
                {
                    // Only sort links get a tooltip; they are matched by type name, and the
                    // tooltip shows the header text without any arrow HTML.
                    if (ctrl.GetType ().ToString ().Contains("LinkButton") )
                    {
                        ((LinkButton) ctrl).ToolTip = string.Format (DataUtils.GetGlobalResource("SortBy"), getColumnHeaderText (dtgSchedulingData, c));
                    }
                }
            }

        }

        /// <summary>
        /// Sort sum request table by sortColumnName.
        /// </summary>
        /// <param name="sortColumnName">column header text to use in sorting on</param>
        protected void sort_dtgSchedulingData(string sortColumnName)
        {
            // The column name also serves as the DataView sort expression.
            currentSortExpression = sortColumnName;                                                                      // US843     - Item 61                 

            object sortViewState = ViewState[dtgSchedulingDataSortExpressionViewStateName];                              // US843
            // With no stored state the default "1" gives an empty column name, so no column counts
            // as the current one.
            string sortValue = sortViewState == null ? "1" : (string)sortViewState;
            bool ascending = sortValue[0] == '1';                                                                        // US843

            // Clicking the sorted column again toggles the order. From ascending it appends "
            // DESC"; from descending the plain name sorts ascending. For example, stored
            // "1CourseTitle" plus a click on CourseTitle gives "CourseTitle DESC".
            if (currentSortExpression.Equals(sortValue.Substring(1)))
            {
                if (ascending)
                {
                    currentSortExpression += SortDescending;
                }
                ascending = !ascending;
            }
            else if (currentSortExpression.StartsWith("RequestCount"))                                                    // US843                 
            {
                ascending = false;
                currentSortExpression += SortDescending;
            }
            else                                                                                                         // US843
            {
                ascending = true;
            }

            // set sort direction
            setColumnSortIcon(dtgSchedulingData, sortColumnName, ascending);
            dtgSchedulingData_BindGrid();
        }

        /// <summary>
        /// Called when [sort].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewSortEventArgs" /> instance containing the event data.</param>
        protected void dtgSchedulingData_Sort (Object sender, GridViewSortEventArgs e)
        {
            sort_dtgSchedulingData(e.SortExpression);
        }

        /// <summary>
        /// Binds the webinar/on-demand requests table
        /// </summary>
        protected void dtgAttendanceData_BindGrid()
        {
            Boolean Ascending = true;

            // The start date is today in UTC plus the list value, which is negative; for example,
            // "-7" gives the date seven days earlier.
            DateTime dClassDate = DateTime.UtcNow.Date;
            dClassDate = dClassDate.AddDays(Convert.ToDouble(lstScheduledDays.SelectedValue));
            string sLocationRequest = "";
            if (!officeLocationDropDownListAttendance.SelectedItemIsAllLocations)
            {
                sLocationRequest = officeLocationDropDownListAttendance.SelectedValue;
            }
            locationDisplay.Text = officeLocationDropDownListAttendance.SelectedText;

            // Uses the first table only. The filter ID fields are set only if
            // getTrainingCourseFilters ran earlier in this request, for example from the filter
            // combo's change handler; this method does not call it.
            var dvAttendanceData = new DataView (ss.training.courses.RetrieveAttendanceData (dClassDate,
                                                                 Convert.ToInt32(lstScheduledPercent.SelectedValue), 
                                                                 sLocationRequest, 
                                                                 this.filterDepartmentID, this.filterAudienceID, this.filterCreditID, this.filterLearningPlanID).Tables[0]);
            // A course is kept only when it has no events; the sort below applies on top of this
            // filter.
            if (chkHideScheduled.Checked)
                dvAttendanceData.RowFilter = "[NumEvents] = 0";

            if (currentSortExpression != null)
            {
                dvAttendanceData.Sort = currentSortExpression;
                if (currentSortExpression.EndsWith(SortDescending))
                {
                    Ascending = false;
                    currentSortExpression = currentSortExpression.Substring(0, currentSortExpression.Length - SortDescending.Length).Trim();
                }
                // Stored with the same "1" or "0" prefix encoding as the scheduling grid, under
                // its own key.
                ViewState.Add(dtgAttendanceDataSortExpressionViewStateName, (Ascending ? "1" : "0") + currentSortExpression);
            }
            else
            {
                ViewState.Remove(dtgAttendanceDataSortExpressionViewStateName);
            }

            dtgAttendanceData.DataSource = dvAttendanceData;
            dtgAttendanceData.DataBind();

            // US1041.02.01+
            if (cbTrainingCourseFilters.SelectedValue != "" || chkHideScheduled.Checked || officeLocationDropDownListAttendance.SelectedValue != "All Locations")
                options1.isFiltered = true;
            // Cleared before the empty check so Page_PreRender does not bind again.
            datagridNotBound = false;

            // Returns before the tooltip loop, which reads HeaderRow.
            if (dvAttendanceData.Count == 0)
            {
                tblNone.Visible = true;
                return;
            }

            // Header cell index c must match grid column index c for the tooltip text to be right.
            for (int c = 0; c < dtgAttendanceData.HeaderRow.Cells.Count; c++)
            {
                foreach (Control ctrl in dtgAttendanceData.HeaderRow.Cells[c].Controls)
                {
                    if (ctrl.GetType().ToString().Contains("LinkButton"))
                    {
                        ((LinkButton)ctrl).ToolTip = string.Format(DataUtils.GetGlobalResource("SortBy"), getColumnHeaderText(dtgAttendanceData, c));
                    }
                }
            }

        }

        /// <summary>
        /// Sort dtg Attendance Data by sortColumnName.
        /// </summary>
        /// <param name="sortColumnName">column header text to use in sorting on</param>
        protected void sort_dtgAttendanceData(string sortColumnName)
        {
            currentSortExpression = sortColumnName;                                                                     // US843 - Item 62                       

            object sortViewState = ViewState[dtgAttendanceDataSortExpressionViewStateName];                             // US843
            string sortValue = sortViewState == null ? "1" : (string)sortViewState;
            bool ascending = sortValue[0] == '1';                                                                       // US843

            // Same toggle rule as the scheduling grid: a second click on the sorted column
            // reverses its order.
            if (currentSortExpression.Equals(sortValue.Substring(1)))
            {
                if (ascending)
                {
                    currentSortExpression += SortDescending;
                }
                ascending = !ascending;
            }
            else if (currentSortExpression.StartsWith("PercentFull") || 
                     currentSortExpression.StartsWith("NumEvents") || 
                     currentSortExpression.StartsWith("StartTime")    )                                              // US843
            {
                ascending = false;
                currentSortExpression += SortDescending;
            }
            else                                                                                                        // US843
            {
                ascending = true;
            }

            // set sort direction
            setColumnSortIcon(dtgAttendanceData, sortColumnName, ascending);
            dtgAttendanceData_BindGrid();
        }

        /// <summary>
        /// Called when [sort].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.GridViewSortEventArgs" /> instance containing the event data.</param>
        protected void dtgAttendanceData_Sort (Object sender, GridViewSortEventArgs e)
        {
            sort_dtgAttendanceData(e.SortExpression);
        }

        /// <summary>
        /// Gets the column header text stripping off the sort direction icon
        /// </summary>
        /// <param name="grid">The data grid</param>
        /// <param name="columnIndex">The column</param>
        /// <returns>Column's header text.</returns>
        protected string getColumnHeaderText(GridView grid, int columnIndex)
        {
            string headerText = grid.Columns[columnIndex].HeaderText;
            // Finds the rendered-arrow prefix and keeps the text before it; for example, "Course
            // Title" followed by arrow HTML becomes "Course Title".
            int startOfArrow = headerText.IndexOf(imageStartString);
            if (startOfArrow > -1)
            {
                headerText = headerText.Substring(0, startOfArrow).Trim();
            }
            return headerText;
        }

        /// <summary>
        /// Sets the column header text with sort icon next to the sorted column
        /// </summary>
        /// <param name="grid">The data grid</param>
        /// <param name="sortColumnName">The sortColumnName</param>
        /// <param name="ascending">Whether or not to show ascending or descending icon</param>
        protected void setColumnSortIcon(GridView grid, string sortColumnName, Boolean ascending)
        {
            DataControlField column;

            // make sure column sort indicator is continued even on pagination
            for (int i = 0; i < grid.Columns.Count; i++)
            {
                column = grid.Columns[i];
                // Every header is stripped first, so at most one column shows an arrow after the
                // loop.
                column.HeaderText = getColumnHeaderText(grid, i);
                // Matches on the column's SortExpression, not its header text, and appends the up
                // arrow for ascending or the down arrow for descending.
                if (column.SortExpression.Equals(sortColumnName))
                {
                    column.HeaderText = ascending ? column.HeaderText + imgUpArrowRenderedOutput : column.HeaderText + imgDownArrowRenderedOutput;
                }
            }
        }

        /// <summary>
        /// returns a url string to load a course profile page for the given course
        /// for consumption via client side link OnClick code
        /// </summary>
        protected static string getTrainingCourseProfileURL (string trainingCourseID)
        {
            // A relative path two levels above this page, with the course ID as the last segment.
            return string.Format ("../../instructor/Courses/{0}", trainingCourseID);
        }

        /// <summary>
        /// returns a url string to load a calendar event for the given course
        /// for consumption via client side link OnClick code
        /// </summary>
        protected string getCalendarEventEditorURL (string trainingCourseID, string trainingCourseName)
        {
            var sURL         = "";
            var sTitleAndAlt = "";

            // US965.02.01.01 - START
            Boolean bAccess = new Departments().CheckUserAccessForTrainingCourse (trainingCourseID.ToInt (-1));
            // Returns attribute text rather than a bare URL: with access it gives target, href and
            // title; without access it gives only a disabled attribute and an explanatory title,
            // so no link target is produced.
            if (bAccess)
            {
                // The course name is HTML-encoded because it is placed inside a quoted title
                // attribute.
                sTitleAndAlt = string.Format(DataUtils.GetGlobalResource("ScheduleANewTrainingEventFor"), Server.HtmlEncode(trainingCourseName));
                sURL = string.Format("target='_blank' href='../../instructor/courses/{0}/new' title='{1}'", trainingCourseID, sTitleAndAlt);
            }
            else
            {
                sTitleAndAlt = string.Format(DataUtils.GetGlobalResource("YouCannotScheduleANewTrainingEventForDueToDepartme"), Server.HtmlEncode(trainingCourseName));
                sURL = string.Format("disabled=\"disabled\" title='{0}'", sTitleAndAlt);
            }
            // US965.02.01.01 - END

            return sURL;
        }

        /// <summary>
        /// returns a url string to load a calendar event details page for the given event
        /// for consumption via client side link OnClick code
        /// </summary>
        protected static string getCalendarEventURL (string calendarEventID)
        {
            // Relative path to the event page, with the event ID as the last segment.
            return string.Format ("../../instructor/events/{0}", calendarEventID);
        }

        /// <summary>
        /// Add events to events bin as needed prior to render
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            // True when no sort or list handler bound a grid during this request; the list handler
            // is reused because it restores the stored sort.
            if (datagridNotBound)
            {
                lstWishListCount_SelectedIndexChanged(null, null);
            }
        }

        /// <summary>
        /// Called when [selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void lstWishListCount_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The checked radio button decides which grid is rebound, using that grid's own stored
            // sort state.
            if (rbWishList.Checked)
            {
                object sortViewState = ViewState[dtgSchedulingDataSortExpressionViewStateName];                          // US843.02
                string sortValue = sortViewState == null ? "1" : (string)sortViewState;
                // Rebuilds the sort expression from ViewState. For example, "0RequestCount" gives
                // "RequestCount DESC" and "1CourseTitle" gives "CourseTitle"; with nothing stored
                // the expression is empty.
                currentSortExpression = sortValue.Substring(1) + (sortValue[0] == '1' ? "" : SortDescending);            // US843.02

                dtgSchedulingData_BindGrid();
            }
            else
            {
                object sortViewState = ViewState[dtgAttendanceDataSortExpressionViewStateName];                         // US843.02
                string sortValue = sortViewState == null ? "1" : (string)sortViewState;
                currentSortExpression = sortValue.Substring(1) + (sortValue[0] == '1' ? "" : SortDescending);          // US843.02

                dtgAttendanceData_BindGrid();
            }
        }

        /// <summary>
        /// Called when [lst scheduled days_ selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void lstScheduledDays_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both the days and percent lists simply rebind whichever grid is visible.
            lstWishListCount_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Called when [lst scheduled percent_ selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void lstScheduledPercent_SelectedIndexChanged(object sender, EventArgs e)
        {
            lstWishListCount_SelectedIndexChanged(sender, e);
        }

        /// <summary>
        /// Called when [selected index changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected void rbgForecastType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Shows only one grid and binds it with its default column.
            if (rbAttendance.Checked)
            {
                dtgSchedulingData.Visible = false;
                dtgAttendanceData.Visible = true;
                sort_dtgAttendanceData("StartTime");
            }
            else
            {
                dtgSchedulingData.Visible = true;
                dtgAttendanceData.Visible = false;
                // Clearing the stored order makes CourseTitle start ascending every time the
                // scheduling view is chosen.
                ViewState.Remove(dtgSchedulingDataSortExpressionViewStateName);
                sort_dtgSchedulingData("CourseTitle");
            }
        }

        /// <summary>
        /// Shows the add event button.
        /// </summary>
        /// <returns>String.</returns>
        protected string ShowAddEventButton()
        {
            // Returns the image HTML rendered in Page_Load; every row gets the same markup.
            return imgDateTimeAdd16RenderedOutput;
        }

        protected string GetLocalTime(object oTime)
        {
            // Converts the stored time into the user's preferred time zone before formatting it
            // with zero-filled fields.
            DateTime smDate = Convert.ToDateTime(oTime);
            DateTime lclDate = TimeZoneUtils.ToLocalTime(ss.session.currentUser.preferences.ssTimeZone, smDate);
            return DataUtils.getZeroFilledDateTimeString(lclDate);
        }

        /// <summary>
        /// Shows the type of the course.
        /// </summary>
        /// <param name="IsAssessment">if set to <c>true</c> [is assessment].</param>
        /// <param name="ElearningCourse">if set to <c>true</c> [elearning course].</param>
        /// <param name="InstructorLed">if set to <c>true</c> [instructor led].</param>
        /// <returns>String.</returns>
        protected string ShowCourseTypeIcon(Boolean IsAssessment, Boolean ElearningCourse, Boolean InstructorLed)
        {
            // Assessment wins first; a course that is both e-learning and instructor-led gets the
            // combined icon, then e-learning alone gets the monitor icon, and any other case,
            // including all flags false, gets the presentation icon.
            return IsAssessment ? imgDocumentAplus16RenderedOutput : (ElearningCourse & InstructorLed) ? imgBoth16RenderedOutput : ElearningCourse ? imgMonitor216RenderedOutput : imgPresentationChart16RenderedOutput;
        }

        //--------------------------------NEW FILTERS------------------------------------------

        /// <summary>
        /// Retrieves the training course filters.
        /// </summary>
        protected void cbTrainingCourseFilters_DataBind()
        {
            // Each table in the result holds the rows of one filter type and becomes one branch of
            // the tree.
            var dsFilters = new TrainingCourses().RetrieveTrainingCourseFilters(SqlBoolean.Null, SqlBoolean.True);
            // The tree sits inside the template of the combo's first item, so that item must exist
            // and contain "RadTreeView1".
            RadTreeView tvTrainingFilters = (RadTreeView)cbTrainingCourseFilters.Items[0].FindControl("RadTreeView1");
            // The root value "00" parses to ID 0, which getTrainingCourseFilters treats as no
            // filter.
            var oDataNode = new RadTreeNode(DataUtils.GetGlobalResource("AllTrainingCourses"), "00"){Expanded = true, CssClass = "highlighted-option"};
            tvTrainingFilters.Nodes.Add (oDataNode);
            string nodeValue;

            for (int a = 0; a < dsFilters.Tables.Count; a++)
            {
                // The first row of each table creates a disabled type header whose value is the
                // first letter of the type plus "0", so it cannot be chosen as a filter.
                Boolean bFirstFilterType = true;
                RadTreeNode FilterNode = oDataNode;
                
                foreach (DataRow r in dsFilters.Tables[a].Rows)
                {
                    if (bFirstFilterType)
                    {
                        bFirstFilterType = false;
                        var sFilterType = string.Format(DataUtils.GetGlobalResource("TrainingCoursesBy"), r["FilterType"]);
                        nodeValue = string.Format("{0}0", r["FilterType"].ToString().Substring(0, 1));
                        FilterNode = new RadTreeNode(sFilterType, nodeValue){Expanded = true, CssClass = "highlighted-option", Enabled = false};
                        oDataNode.Nodes.Add(FilterNode);
                    }
                    // Departments use a different resource text; both texts receive the name, type
                    // and course count.
                    var sFilterDetails =  r["FilterType"].Equals("Department") 
                                        ? string.Format(DataUtils.GetGlobalResource("TrainingCoursesOfferedByThe"), r["Name"], r["FilterType"], r["Count"])
                                        : string.Format(DataUtils.GetGlobalResource("TrainingCoursesForThe"), r["Name"], r["FilterType"], r["Count"]);
                    // The child value is the type's first letter plus the row ID; for example,
                    // Department ID 12 gives "D12", which getTrainingCourseFilters splits back
                    // apart.
                    nodeValue = r["FilterType"].ToString().Substring(0, 1) + r["ID"];
                    var FilterNodeChild = new RadTreeNode(sFilterDetails, nodeValue);
                    FilterNode.Nodes.Add(FilterNodeChild);
                }
            }

            // Set Default for first page load
            if (cbTrainingCourseFilters != null)
            {
                // If assigning the saved value throws, the first item is selected instead.
                try//Select Previous Value
                {
                    cbTrainingCourseFilters.SelectedValue = filterSelectedValue;
                }
                catch//Select First Value if Session is Empty
                {
                    cbTrainingCourseFilters.SelectedIndex = 0;
                }
            }
            else if (cbTrainingCourseFilters != null)//Select First Value
            {
                cbTrainingCourseFilters.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Select Top Item if Null or not Found - BrasaRa.US.USD
        /// </summary>
        /// <param name="value">OfficeID of User or Course</param>
        protected void cbTrainingCourseFilters_SetSelectedItem(string value)
        {
            RadTreeView tvTrainingFilters = (RadTreeView)cbTrainingCourseFilters.Items[0].FindControl("RadTreeView1");

            // Searches only the second level, the items under each type header, and compares
            // values case-insensitively.
            foreach (RadTreeNode tnRoot in tvTrainingFilters.Nodes[0].Nodes)//Root Nodes
            {
                foreach (RadTreeNode tn in tnRoot.Nodes)//Item Nodes
                {
                    if (tn.Value.ToLower() == value.ToLower())
                    {
                        tn.Selected = true;
                        // The combo text is shown decoded, and the hidden text box keeps the
                        // value.
                        cbTrainingCourseFilters.Text = Server.HtmlDecode(tn.Text);
                        cbTrainingCourseFilters_value.Text = tn.Value;
                        return;
                    }
                }
            }
            // When no item matches, the root "All" node is selected and its value is stored, with
            // no combo index.
            tvTrainingFilters.Nodes[0].Selected = true;
            cbTrainingCourseFilters.SelectedIndex = -1;
            cbTrainingCourseFilters_value.Text = tvTrainingFilters.Nodes[0].Value;
        }

        protected void cbTrainingCourseFilters_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // An empty selection falls through SetSelectedItem to the root node and is then saved
            // as "00".
            filterSelectedValue = cbTrainingCourseFilters.SelectedValue;
            cbTrainingCourseFilters_SetSelectedItem(filterSelectedValue);

            if (filterSelectedValue == "")
            {
                filterSelectedValue = "00";
            }

            ss.session.currentUser.preferences.TrainingCourseFiltersMRU = filterSelectedValue;
            // Sets the filter ID fields now so that a bind later in this request uses the new
            // filter.
            getTrainingCourseFilters();
        }

        /// <summary>
        /// Load Filter Values
        /// </summary>
        protected void getTrainingCourseFilters()
        {
            if (!string.IsNullOrEmpty(filterSelectedValue))
            {
                // The first character picks the filter type and the rest is parsed as the ID, with
                // -1 when it is not a number.
                var FilterType = filterSelectedValue.Substring(0, 1);
                var FilterValue = filterSelectedValue.Substring(1).ToInt(-1);

                //Get All Training Courses - Remove Filtering
                if (FilterValue == 0)
                {
                    filterSelectedValue = null;
                }
                //Audiences
                else if (FilterType == "A")
                {
                    this.filterAudienceID = FilterValue;
                }
                //Credits
                else if (FilterType == "C")
                {
                    this.filterCreditID = FilterValue;
                }
                //Departments
                else if (FilterType == "D")
                {
                    this.filterDepartmentID = FilterValue;
                }
                //Learning Plans
                else if (FilterType == "L")
                {
                    this.filterLearningPlanID = FilterValue;
                }
            }
        }

        private static string getOnlineEventCountString (string eventCount, string wishListCount, string learningPlanCount)
        {
            // English text built without resources. For example, ("1","3","0") gives "There is
            // currently 1 online event for 3 requests and 0 learning plan subscriptions for all
            // locations".
            var eventsCount = eventCount == "1" ? string.Format ("There is currently 1 {0} event", "online") : string.Format ("There are currently {0} {1} events", eventCount, "online");
            var requestsCount = wishListCount == "1" ? "for 1 request " : string.Format ("for {0} requests", wishListCount);
            var lpCount = learningPlanCount == "1" ? "and 1 learning plan subscription for all locations" : string.Format ("and {0} learning plan subscriptions for all locations", learningPlanCount);

            return string.Format("{0} {1} {2}", eventsCount, requestsCount, lpCount);
        }

        private static string getLocationEventCountString (string location, string eventCount, string wishListCount, string learningPlanCount)
        {
            // Same sentence as the online version, with the location name in place of "online" and
            // no "for all locations" ending.
            var eventsCount = eventCount == "1" ? string.Format ("There is currently 1 {0} event", location) : string.Format ("There are currently {0} {1} events", eventCount, location);
            var requestsCount = wishListCount == "1" ? "for 1 request " : string.Format ("for {0} requests", wishListCount);
            var lpCount = learningPlanCount == "1" ? "and 1 learning plan subscription" : string.Format ("and {0} learning plan subscriptions ", learningPlanCount);

            return string.Format("{0} {1} {2}", eventsCount, requestsCount, lpCount);
        }

        protected string getEventText(string eventCount)
        {
            // Chooses the singular resource only for the exact string "1" and lowercases the
            // result.
            return eventCount == "1" ? DataUtils.GetGlobalResource("OneEvent").ToLower() : string.Format(DataUtils.GetGlobalResource("XEvents"), eventCount).ToLower();
        }        

    }
}
