/*
 * Builds an editable and a printable New York CLE activity report for one calendar year. Page_Load
 * fills the year list on the first request. Unless the hidden saving flag is "true", it then looks
 * up the provider name and fetches the year's program entries through a stored query. It binds
 * those entries to the repeater, whose ItemDataBound handler fills check-mark labels, and builds
 * the print HTML as one string split into pages with "Page X of Y" footers. btnSave_Click writes
 * the provider name and each repeater row's fees and aid counts back to the programs, submits once
 * and redirects. Years 2023 and later use a taller block per program, with two cybersecurity rows
 * and fewer programs per page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.WebComponents;

namespace BrasaRa.US.USD.Reports
{
    public class CleActivityTable : SS_BasePage
    {
        /// <summary>
        /// Set from the year list in Page_Load and again in btnSave_Click. A value of 2023 or later
        /// switches both the print layout and which other-fee box is saved.
        /// </summary>
        public int Year;
        /// <summary>
        /// Taken from the certificate setting first, then from the CleNyProviderName configuration
        /// value; it is null when neither exists.
        /// </summary>
        public string ProviderName;
        /// <summary>
        /// UTC bounds of the selected year: midnight on 1 January through 10 ms before the next 1
        /// January, each converted by TimeZoneUtils with the EST zone.
        /// </summary>
        public DateTime YearStart, YearEnd;

        protected HtmlForm form1;
        protected Button btnSave;
        /// <summary>
        /// Posted flag that makes Page_Load skip reloading and rebinding; btnSave_Click sets it
        /// back to "false".
        /// </summary>
        protected HiddenField hdnSaving;
        protected DropDownList ddlYear;
        protected TextBox txtProvider;
        protected Repeater rptProgramRows;
        protected HtmlGenericControl divPrint;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Counts down the program slots left on the current printed page. The first page holds
            // one fewer than later pages, because the countdown starts here but later pages
            // restart at divisionCount.
            var divisions = 4;      // default ie 2022 which means 4 rows of data on each table/page
            var pageCount = 1;      // page incremeter used for the "Page X of Y"
            var divisionCount = 5;  // default ie 2022 which means 5 cols of data on each table/page, this includes the blank _th_ for row titles

            var context = Database.DataContext();
            // First throws if no time zone row has the EST abbreviation.
            var timeZone = SSTimeZone.Get(context.TimeZones.First(z => z.StandardAbbreviation == "EST").ID);
            var currentYear = TimeZoneUtils.ToUniversalTime(timeZone, DateTime.UtcNow).Year;

            // Filled only on the first request, so a postback keeps the chosen year. The list runs
            // from five years back to the current year (six entries), with the current year
            // preselected.
            if (!Page.IsPostBack)
            {
                for (var i = currentYear - 5; i <= currentYear; i++)
                {

                    ddlYear.Items.Add(new ListItem(i.ToString()));
                }
                ddlYear.SelectedValue = currentYear.ToString();
            }

            // When the hidden field posts back "true", the repeater is not rebound, so its items
            // keep the posted text box values that btnSave_Click reads. Any other value rebuilds
            // both views from the database.
            if (hdnSaving.Value != "true")
            {
                Year = int.Parse(ddlYear.SelectedValue);
                // From 2023 each program block is taller, so the first page fits 3 programs
                // instead of 4 and later pages fit 4 instead of 5.
                if (Year >= 2023)
                {
                    divisions = 3;
                    divisionCount = 4;
                }

                // GUIDs are compared as strings. A missing setting and a null value both become an
                // empty string, so the fallback below runs.
                ProviderName = context.CertificateSettings.FirstOrDefault(c => c.Certificate.GUID.ToString() == AppGuids.NewYork.Certificate && c.Label == "CLE Provider Organization")?.Value
                               ?? "";
                if (string.IsNullOrEmpty(ProviderName))
                {
                    // This is the configuration name btnSave_Click writes, so a saved name only
                    // shows here when the certificate setting is empty.
                    ProviderName = context.SystemConfigurations.FirstOrDefault(c => c.Name == "CleNyProviderName")?.Value;
                }

                YearStart = TimeZoneUtils.ToUniversalTime(timeZone, new DateTime(ddlYear.SelectedValue.ToInt(0), 1, 1));
                YearEnd = TimeZoneUtils.ToUniversalTime(timeZone, new DateTime(ddlYear.SelectedValue.ToInt(0) + 1, 1, 1).AddMilliseconds(-10));

                txtProvider.Text = ProviderName;

                // One result list feeds both the editable repeater and the printable HTML below.
                var rows = context.CLE_NY_RetrieveActivityTableEntries(YearStart, YearEnd).ToList();

                // The page count adds one slot because the first page holds one program fewer.
                // Before 2023 with 9 programs: 10 / 5 = 2 with no remainder, so 2 pages (4 + 5).
                // With 10 programs: 11 / 5 = 2 remainder 1, so 3 pages. With no programs: 1 / 5 =
                // 0 remainder 1, so Page 1 of 1.
                var lastPage = ((rows.Count + 1) / divisionCount) + (((rows.Count + 1) % divisionCount) > 0 ? 1 : 0);

                rptProgramRows.DataSource = rows;
                rptProgramRows.DataBind();

                // The print HTML starts with a header row and gets one block of rows per program.
                // After each full page it gets a footer, a page break and a fresh header.
                var s = "";
                s += @"
                <table>
                   <tr>
                        <td class='td-centered' colspan='7'>
                            PROGRAM/COURSE<br/>
                            (Include only programs for which at least one<br/>
                            New York CLE Certificate of Attendance was issued.)
                        </td>
                        <td class='td-centered' colspan='2'>
                            Average<br/>
                            Fee Per<br/>
                            Participant<br/>
                        </td>
                        <td class='td-centered'>
                            Number<br/>
                            of Credit<br/>
                            Hours
                        </td>
                        <td class='td-centered'>
                            Financial<br/>
                            Aid
                        </td>
                        <td class='td-centered' colspan='4'>
                            Number of New York CLE<br/>
                            Certificates of Attendance<br/>
                            Issued for Each Format
                        </td>
                    </tr>
            ";

                foreach (var row in rows)
                {
                    // Each Y/N pair gets complementary marks, with ⨷ on the side that applies. A
                    // null flag counts as false, so it marks N.
                    var cmcle = row.ForNewlyAdmittedAttorneys.ToBool(false) ? "⨷" : "⭘";
                    var ethics = row.EthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var diversity = row.DiversityCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var cybersEthics = row.CyberSecurityEthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var cybersGeneral = row.CyberSecurityGeneralCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var cmcleNo = !row.ForNewlyAdmittedAttorneys.ToBool(false) ? "⨷" : "⭘";
                    var ethicsNo = !row.EthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var diversityNo = !row.DiversityCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var cyberEthicsNo = !row.CyberSecurityEthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var cyberGeneralNo = !row.CyberSecurityGeneralCreditIssued.ToBool(false) ? "⨷" : "⭘";
                    var dataProtection = "";

                    // Zero or negative fees and request counts print as n/a.
                    var live = row.AverageFeeForLiveParticipants > 0 ? row.AverageFeeForLiveParticipants.ToString() : "n/a";
                    var recorded = row.AverageFeeForRecordedParticipants > 0 ? row.AverageFeeForRecordedParticipants.ToString() : "n/a";
                    var other = row.AverageFeeForOtherParticipants > 0 ? row.AverageFeeForOtherParticipants.ToString() : "n/a";
                    var date = row.DateOfLiveEventOrRecording.HasValue ? row.DateOfLiveEventOrRecording.Value.ToShortDateString() : "";
                    var requests = row.NumberOfFinancialAidRequests > 0 ? row.NumberOfFinancialAidRequests.ToString() : "n/a";
                    // Granted depends on the requests count, so it shows n/a whenever there were
                    // no requests, even if a granted number is stored.
                    var granted = row.NumberOfFinancialAidRequests > 0 ? row.NumberOfFinancialAidGranted.ToString() : "n/a";

                    // Only 2023 onward adds the two cybersecurity rows. In that layout the Other
                    // fee sits in the first of them rather than in the Date/County row.
                    if (Year >= 2023)
                    {
                        dataProtection = @"
                                                <tr>
                                                    <td colspan='3' class='td-pad-left' style='min-width:350px'>Cybersecurity, Privacy and Data Protection - &nbsp Ethics credit issued?</td>
                                                    <td class='td-centered'>Y</td>
                                                    <td class='td-centered'>" + cybersEthics + @"</td>
                                                    <td class='td-centered'>N</td>
                                                    <td class='td-centered'>" + cyberEthicsNo + @"</td>
                                                    <td class='td-centered'>$</td>
                                                    <td class='td-pad-left'>" + other + @"</td>
                                                <tr>
                                                    <td colspan='3' class='td-pad-left' style='min-width:350px'>Cybersecurity, Privacy and Data Protection - General credit issued??</td>
                                                    <td class='td-centered'>Y</td>
                                                    <td class='td-centered'>" + cybersGeneral + @"</td>
                                                    <td class='td-centered'>N</td>
                                                    <td class='td-centered'>" + cyberGeneralNo + @"</td>
                                                    <td colspan='2' class='td-pad-left'></td>
                                                    <td rowspan='2' colspan='4' class='td-pad-left'></td>
                                                </tr>";
                    }

                    // The rowspans of the blank cells under credit hours and aid grow from 4 and 2
                    // to 6 and 4 to cover the two extra rows. Name and County are HTML-encoded;
                    // the other inserted values are numbers, dates or marks.
                    var r = $@"
                <tr style='border-top: 3px solid;'>
                    <td class='td-centered' rowspan='2' style='width: 50px; height:40px'>NAME</td>
                    <td rowspan='2' class='td-pad-left' colspan='6' style='width: 25%' >{HttpUtility.HtmlEncode(row.Name)}</td>
                    <td class='td-centered' colspan='2'>Live(1 - 4)</td>
                    <td class='td-centered'>Total</td>
                    <td class='td-centered'># Requests</td>
                    <td class='td-centered' rowspan='2' >Format 1</td>
                    <td rowspan='2' class='td-pad-left' class='td-pad-left' style='width:50px'>{row.IssuedAsFormat1}</td>
                    <td class='td-centered' rowspan='2'> Format 2 </td>
                    <td rowspan='2' class='td-pad-left' style='width:50px'>{row.IssuedAsFormat2}</td>
                </tr>
                <tr>
                    <td class='td-centered'>$</td>
                    <td class='td-pad-left'>{live}</td>
                    <td class='td-pad-left'>{row.NumberOfCreditHours}</td>
                    <td class='td-pad-left'>{requests}</td>
                </tr>
                <tr>
                    <td colspan='3' class='td-pad-left' style='min-width: 350px;'>Content appropriate for newly admitted attorneys?</td>
                    <td class='td-centered'>Y</td>
                    <td class='td-centered'>{cmcle}</td>
                    <td class='td-centered'>N</td>
                    <td class='td-centered'>{cmcleNo}</td>
                    <td class='td-centered' colspan='2'>Recorded(5)</td>
                    <td rowspan='{(Year >= 2023 ? "6" : "4")}'></td>
                    <td class='td-centered'># Granted</td>
                    <td class='td-centered' rowspan='2'>Format 3</td>
                    <td rowspan='2' class='td-pad-left' style='width:50px'>{row.IssuedAsFormat3}</td>
                    <td class='td-centered' rowspan='2'>Format 4</td>
                    <td rowspan='2' class='td-pad-left' style='width:50px'>{row.IssuedAsFormat4}</td>
                </tr>
                <tr>
                    <td colspan='3' class='td-pad-left' style='min-width:350px'>Ethics and Professionalism credit issued?</td>
                    <td class='td-centered'>Y</td>
                    <td class='td-centered'>{ethics}</td>
                    <td class='td-centered'>N</td>
                    <td class='td-centered'>{ethicsNo}</td>
                    <td class='td-centered'>$</td>
                    <td class='td-pad-left'>{recorded}</td>
                    <td class='td-pad-left'>{granted}</td>
                </tr>
                <tr>
                    <td colspan='3' class='td-pad-left' style='min-width:350px'>Diversity, Inclusion and Elimination of Bias credit issued?</td>
                    <td class='td-centered'>Y</td>
                    <td class='td-centered'>{diversity}</td>
                    <td class='td-centered'>N</td>
                    <td class='td-centered'>{diversityNo}</td>
                    <td class='td-centered' colspan='2'>Other(6)</td>
                    <td rowspan='{(Year >= 2023 ? "4" : "2")}'></td>
                    <td class='td-centered' rowspan='2'>Format 5</td>
                    <td rowspan='2' class='td-pad-left' style='width:50px'>{row.IssuedAsFormat5}</td>
                    <td class='td-centered' rowspan='2'>Format 6</td>
                    <td rowspan='2' class='td-pad-left' style='width:50px'>{row.IssuedAsFormat6}</td>
                </tr>
                {dataProtection}
                <tr>
                    <td class='td-centered' style='width: 40px'>Date</td>
                    <td class='td-pad-left' >{date}</td>
                    <td class='td-centered' style='width: 40px'>County*</td>
                    <td class='td-pad-left' colspan='4' style='width: 150px'>{HttpUtility.HtmlEncode(row.County)}</td>                    
                    {(Year >= 2023 ? "<td colspan='2' class='td-pad-left'></td>" : "<td class='td-centered'>$</td><td class='td-pad-left'>" + other + "</td>")}
                </tr>
                ";


                    s += r;

                    // Each program uses one slot of the current page. At zero the page is closed
                    // with its footer and a new table starts.
                    divisions--;

                    // time to create a new table
                    if (divisions == 0)
                    {
                        // The footer shows the current page against lastPage, and the paragraph
                        // forces a print page break before the next header.
                        s = $@"{s}
                        </table>
                        <div class='container' style='margin-top: 6px; width: 100%'>
                            <table>
                                <tr>
                                    <td class='td-footer' colspan='2' style='height: 24px'>
                                        * Only enter the name of the county for live classroom (Format 1) programs that took place in New York State.
                                    </td>
                                </tr>
                                <tr>
                                <td class='td-footer' style='width: 20%'>
                                    {Year} CLE ACTIVITY TABLE
                                </td>
                                <td class='td-footer' style='width: 80%; text-align: right'>
                                    Page {pageCount} of {lastPage}
                                </td>
                            </table>
                        </div>
                        <p style='page-break-after: always' ></p>
                        <div style='height: 20px'>&nbsp;</div>
                        <table>
                           <tr>
                                <td class='td-centered' colspan='7'>
                                    PROGRAM/COURSE<br/>
                                    (Include only programs for which at least one<br/>
                                    New York CLE Certificate of Attendance was issued.)
                                </td>
                                <td class='td-centered' colspan='2'>
                                    Average<br/>
                                    Fee Per<br/>
                                    Participant<br/>
                                </td>
                                <td class='td-centered'>
                                    Number<br/>
                                    of Credit<br/>
                                    Hours
                                </td>
                                <td class='td-centered'>
                                    Financial<br/>
                                    Aid
                                </td>
                                <td class='td-centered' colspan='4'>
                                    Number of New York CLE<br/>
                                    Certificates of Attendance
                                </td>
                            </tr>
                        ";
                        // Pages after the first get the full divisionCount slots.
                        divisions = divisionCount;
                        pageCount++;
                    }
                }
                // finalize the last used table in the html if necessary
                if (divisions != divisionCount)
                {
                    // Runs whenever the first page is still open, including when there are no
                    // programs at all, or when a later page holds at least one program. It closes
                    // the table and adds the final footer.
                    s = $@"{s}
                        </table>
                        <div class='container' style='margin-top: 6px; width: 100%'>
                            <table>
                                <tr>
                                    <td class='td-footer' colspan='2' style='height: 24px'>
                                        * Only enter the name of the county for live classroom (Format 1) programs that took place in New York State.
                                    </td>
                                </tr>
                                <tr>
                                <td class='td-footer' style='width: 20%'>
                                    {Year} CLE ACTIVITY TABLE
                                </td>
                                <td class='td-footer' style='width: 80%; text-align: right'>
                                    Page {pageCount} of {lastPage}
                                </td>
                            </table>
                        </div>
                    ";
                }

                // The print div gets this string, while the repeater holds the editable copy of
                // the same rows.
                divPrint.InnerHtml = s;
            }
        }


        /// <summary>
        /// Fills each repeater item's labels with the same check marks and date as the printed
        /// view. Every label id must exist in the item template; otherwise FindControl returns null
        /// and setting Text throws.
        /// </summary>
        protected void rptProgramRows_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            var row = (CLE_NY_RetrieveActivityTableEntriesResult)e.Item.DataItem;

            ((Label)e.Item.FindControl("lbNewAttyYes")).Text = row.ForNewlyAdmittedAttorneys.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lbEthicsYes")).Text = row.EthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lbDiversityYes")).Text = row.DiversityCreditIssued.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lblCyberEthicsYes")).Text = row.CyberSecurityEthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lblCyberGeneralYes")).Text = row.CyberSecurityGeneralCreditIssued.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lbNewAttyNo")).Text = !row.ForNewlyAdmittedAttorneys.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lbEthicsNo")).Text = !row.EthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lbDiversityNo")).Text = !row.DiversityCreditIssued.ToBool(false) ? "⨷" : "⭘"; ((Label)e.Item.FindControl("lblCyberEthicsNo")).Text = !row.CyberSecurityEthicsCreditIssued.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lblCyberGeneralNo")).Text = !row.CyberSecurityGeneralCreditIssued.ToBool(false) ? "⨷" : "⭘";
            ((Label)e.Item.FindControl("lbDate")).Text = row.DateOfLiveEventOrRecording.HasValue ? row.DateOfLiveEventOrRecording.Value.ToShortDateString() : "";

        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            var context = Database.DataContext();
            // Stores the edited provider name under the configuration key that Page_Load falls
            // back to.
            context.SystemConfiguration_Update("CleNyProviderName", txtProvider.Text, "");

            // Year picks which other-fee text box is read below.
            Year = int.Parse(ddlYear.SelectedValue);
            foreach (RepeaterItem row in rptProgramRows.Items)
            {
                // A hidden ID that cannot be parsed becomes 0. Single throws unless exactly one
                // program has the ID.
                var id = ((HiddenField)row.FindControl("hdnID")).Value.ToInt(0);
                var program = context.CLE_NY_Programs.Single(p => p.ID == id);

                program.AverageFeeForLiveParticipants = ((TextBox)row.FindControl("txtFeeForLive")).Text.ToDecimal(0M);
                // Counts are parsed as float and then converted to int, so input such as 3.0 is
                // accepted. Unparsable count or fee text becomes 0.
                program.NumberOfFinancialAidRequests = ((TextBox)row.FindControl("txtAidRequests")).Text.ToFloat(0f).ToInt(0);
                program.AverageFeeForRecordedParticipants = ((TextBox)row.FindControl("txtFeeForRec")).Text.ToDecimal(0M);
                program.NumberOfFinancialAidGranted = ((TextBox)row.FindControl("txtAidGranted")).Text.ToFloat(0f).ToInt(0);
                // From 2023 the other fee comes from a different template box, so the matching id
                // is read.
                program.AverageFeeForOtherParticipants = Year >= 2023 ? ((TextBox)row.FindControl("txtFeeForOtherNew")).Text.ToDecimal(0M) : ((TextBox)row.FindControl("txtFeeForOther")).Text.ToDecimal(0M);
            }

            // All rows are written in one submit after the loop.
            context.SubmitChanges();

            // Cleared before the redirect. The redirect ends this response, and the next request
            // loads the page fresh and rebuilds it from the saved data.
            hdnSaving.Value = "false";
            Response.Redirect("CleNyActivityTable.aspx", true);
        }
    }
}
