/*
 * Serves a saved report named by a GUID in the "id" query string. It loads the SavedReport and, if
 * the report has a schedule, records the access time on it. Administrators and US reporters are
 * then redirected to the instructor saved-report page; all other users get an Excel workbook built
 * from the saved query. Page_Load handles the request and the error messages, while
 * GetSpreadsheetStreamForReport picks the report model by name, rebuilds its filters from the
 * stored JSON and returns the workbook as a MemoryStream.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SqlServer.Server;
using BrasaRa.DataObjects;
using BrasaRa.Instructor.Models;
using BrasaRa.WebComponents;
using System.IO;

namespace BrasaRa.Learner
{
    public partial class ReportViewer : SS_KoBasePage
    {
        /// <summary>
        /// Runs its steps in a fixed order: check that an id is present, find the report, update
        /// the schedule, branch on role, then download. Each failure path sets text on
        /// lblAccessError and returns without sending a file.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Only a missing or empty id reaches this message. Text that is present but is not a
            // GUID goes on to Guid.Parse, which throws FormatException.
            if (String.IsNullOrEmpty(Request.QueryString["id"]))
            {
                lblAccessError.Text = "No report ID was provided.";
                return;
            }

            var reportGuid = Guid.Parse(Request.QueryString["id"]);

            // RetrieveByGuid fills this instance and returns false when nothing matches. The Id,
            // Report and Query values used below all come from it.
            var savedReport = new SavedReport();
            if (!savedReport.RetrieveByGuid(reportGuid))
            {
                lblAccessError.Text = "Report does not exist.";
                return;
            }

            // A report need not have a schedule. When one is found, its DateLastAccessed is set in
            // UTC and saved before the role check, so both the redirect and the download count as
            // an access.
            var schedule = new SavedReportSchedule();
            if (schedule.RetrieveBySavedReportId(savedReport.Id))
            {
                schedule.DateLastAccessed = DateTime.UtcNow;
                schedule.Save();
            }

            // Users in either role are sent to the instructor view instead of getting a file;
            // every other user who reaches this line falls through to the download.
            if (UserRole.userIsAdministrator() || UserRole.userIsUSReporter())
            {
                // Example: for saved report Id 42 the target is the application root URL followed
                // directly by "instructor/reports/saved/42?data". No slash is inserted between the
                // root and "instructor".
                var redirectTo = $"{Paths.ApplicationRootUrl(true)}instructor/reports/saved/{savedReport.Id}?data";
                Response.Clear();
                // Passing true for endResponse makes ASP.NET stop the request after issuing the
                // redirect, so the return below only marks the end of this branch.
                Response.Redirect(redirectTo, true);
                return;
            }

            // The whole workbook is built in memory before any header is sent. An unknown report
            // name yields an empty stream and therefore an empty Report.xlsx.
            var resultStream = GetSpreadsheetStreamForReport(savedReport);

            // A generic binary type plus an attachment disposition makes browsers save the bytes
            // as a file named Report.xlsx, whatever the report type.
            Response.ContentType = "application/octet-stream";
            Response.AppendHeader("Content-Disposition", "attachment; filename=Report.xlsx");

            // Copies the stream in 10000-byte chunks. Example: a 25000-byte workbook is read as
            // 10000, 10000 and 5000 bytes; a fourth Read returns 0, which writes nothing and ends
            // the loop. Reading starts at the stream's current Position, wherever DownloadAsExcel
            // left it.
            var buffer = new byte[10000];
            int length;
            do
            {
                // If the client has disconnected, length is set to -1 so the loop stops without
                // reading further.
                if (Response.IsClientConnected)
                {
                    // Read can return fewer than 10000 bytes on the last chunk, and Write uses
                    // that length, so only the bytes actually read are sent.
                    length = resultStream.Read(buffer, 0, 10000);
                    Response.OutputStream.Write(buffer, 0, length);
                    buffer = new byte[10000];
                }
                else
                {
                    length = -1;
                }
            } while (length > 0);

            // Flush sends any buffered output, and End then stops page processing so that no page
            // markup is appended after the file bytes.
            Response.Flush();
            Response.End();
        }

        /// <summary>
        /// Maps savedReport.Report to an instructor report model by exact, case-sensitive string
        /// match and lets that model build the Excel file. Every case takes the same steps:
        /// deserialize savedReport.Query with Json.NET into that model's FilterParams, force Page
        /// to 1 and PageSize to Int32.MaxValue, then call DownloadAsExcel, whose stream replaces
        /// the empty default.
        /// </summary>
        private static MemoryStream GetSpreadsheetStreamForReport(SavedReport savedReport)
        {
            // This default stays empty (length 0) when the name matches no case or when the stored
            // query deserializes to null.
            var resultStream = new MemoryStream();
            switch (savedReport.Report)
            {
                case "AssessmentAverages":
                    // A Query holding the JSON literal null produces a null filter, so this case
                    // skips the export and the empty stream is returned. Malformed JSON makes
                    // DeserializeObject throw instead.
                    var assessmentAveragesFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsAssessmentAveragesModel.FilterParams>(savedReport.Query);
                    if (assessmentAveragesFilters != null)
                    {
                        // Page 1 with the largest int as page size overrides any paging saved with
                        // the query, so the export asks for a single page that can hold every row.
                        assessmentAveragesFilters.Page = 1;
                        assessmentAveragesFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsAssessmentAveragesModel().DownloadAsExcel(assessmentAveragesFilters);
                    }
                    break;
                case "AttendanceTotals":
                    var attendanceTotalsFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsAttendanceTotalsModel.FilterParams>(savedReport.Query);
                    if (attendanceTotalsFilters != null)
                    {
                        attendanceTotalsFilters.Page = 1;
                        attendanceTotalsFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsAttendanceTotalsModel().DownloadAsExcel(attendanceTotalsFilters);
                    }
                    break;
                case "BadgesAwarded":
                    var badgesAwardedFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsBadgesAwardedModel.FilterParams>(savedReport.Query);
                    if (badgesAwardedFilters != null)
                    {
                        badgesAwardedFilters.Page = 1;
                        badgesAwardedFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsBadgesAwardedModel().DownloadAsExcel(badgesAwardedFilters);
                    }
                    break;
                case "CompletionStatus":
                    var completionStatusFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsCompletionStatusModel.FilterParams>(savedReport.Query);
                    if (completionStatusFilters != null)
                    {
                        completionStatusFilters.Page = 1;
                        completionStatusFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsCompletionStatusModel().DownloadAsExcel(completionStatusFilters);
                    }
                    break;
                // CourseHistory and CourseHistoryOnDemand are separate exact matches, each bound
                // to its own model and FilterParams type, so the stored name must match one
                // spelling exactly.
                case "CourseHistory":
                    var courseHistoryFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsCourseHistoryModel.FilterParams>(savedReport.Query);
                    if (courseHistoryFilters != null)
                    {
                        courseHistoryFilters.Page = 1;
                        courseHistoryFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsCourseHistoryModel().DownloadAsExcel(courseHistoryFilters);
                    }
                    break;
                case "CourseHistoryOnDemand":
                    var courseHistoryOnDemandFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsCourseHistoryOnDemandModel.FilterParams>(savedReport.Query);
                    if (courseHistoryOnDemandFilters != null)
                    {
                        courseHistoryOnDemandFilters.Page = 1;
                        courseHistoryOnDemandFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsCourseHistoryOnDemandModel().DownloadAsExcel(courseHistoryOnDemandFilters);
                    }
                    break;
                case "CoursesNotAttempted":
                    var coursesNotAttemptedFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsCoursesNotAttemptedModel.FilterParams>(savedReport.Query);
                    if (coursesNotAttemptedFilters != null)
                    {
                        coursesNotAttemptedFilters.Page = 1;
                        coursesNotAttemptedFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsCoursesNotAttemptedModel().DownloadAsExcel(coursesNotAttemptedFilters);
                    }
                    break;
                case "CoursesNotCompleted":
                    var coursesNotCompletedFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsCoursesNotCompletedModel.FilterParams>(savedReport.Query);
                    if (coursesNotCompletedFilters != null)
                    {
                        coursesNotCompletedFilters.Page = 1;
                        coursesNotCompletedFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsCoursesNotCompletedModel().DownloadAsExcel(coursesNotCompletedFilters);
                    }
                    break;
                case "CourseTotals":
                    var courseTotalsFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsCourseTotalsModel.FilterParams>(savedReport.Query);
                    if (courseTotalsFilters != null)
                    {
                        courseTotalsFilters.Page = 1;
                        courseTotalsFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsCourseTotalsModel().DownloadAsExcel(courseTotalsFilters);
                    }
                    break;
                case "CreditTotals":
                    var creditTotalsFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsCreditTotalsModel.FilterParams>(savedReport.Query);
                    if (creditTotalsFilters != null)
                    {
                        creditTotalsFilters.Page = 1;
                        creditTotalsFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsCreditTotalsModel().DownloadAsExcel(creditTotalsFilters);
                    }
                    break;
                case "EventsRequested":
                    var eventsRequestedFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsEventsRequestedModel.FilterParams>(savedReport.Query);
                    if (eventsRequestedFilters != null)
                    {
                        eventsRequestedFilters.Page = 1;
                        eventsRequestedFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsEventsRequestedModel().DownloadAsExcel(eventsRequestedFilters);
                    }
                    break;
                case "EventTotalsCourse":
                    var eventTotalsCourseFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsEventTotalsCourseModel.FilterParams>(savedReport.Query);
                    if (eventTotalsCourseFilters != null)
                    {
                        eventTotalsCourseFilters.Page = 1;
                        eventTotalsCourseFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsEventTotalsCourseModel().DownloadAsExcel(eventTotalsCourseFilters);
                    }
                    break;
                case "EventTotalsInstructor":
                    var eventTotalsInstructorFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsEventTotalsInstructorModel.FilterParams>(savedReport.Query);
                    if (eventTotalsInstructorFilters != null)
                    {
                        eventTotalsInstructorFilters.Page = 1;
                        eventTotalsInstructorFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsEventTotalsInstructorModel().DownloadAsExcel(eventTotalsInstructorFilters);
                    }
                    break;
                // The Georgia and North Carolina attendance exports have their own model types.
                // Adding a similar report means adding a new case with the same four steps.
                case "GeorgiaCleAttendance":
                    var georgiaCleAttendanceFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsGeorgiaCleAttendanceModel.FilterParams>(savedReport.Query);
                    if (georgiaCleAttendanceFilters != null)
                    {
                        georgiaCleAttendanceFilters.Page = 1;
                        georgiaCleAttendanceFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsGeorgiaCleAttendanceModel().DownloadAsExcel(georgiaCleAttendanceFilters);
                    }
                    break;
                case "LearnerFeedback":
                    var learnerFeedbackFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsLearnerFeedbackModel.FilterParams>(savedReport.Query);
                    if (learnerFeedbackFilters != null)
                    {
                        learnerFeedbackFilters.Page = 1;
                        learnerFeedbackFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsLearnerFeedbackModel().DownloadAsExcel(learnerFeedbackFilters);
                    }
                    break;
                case "LearnerHistory":
                    var learnerHistoryFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsLearnerHistoryModel.FilterParams>(savedReport.Query);
                    if (learnerHistoryFilters != null)
                    {
                        learnerHistoryFilters.Page = 1;
                        learnerHistoryFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsLearnerHistoryModel().DownloadAsExcel(learnerHistoryFilters);
                    }
                    break;
                case "LearnerRequests":
                    var learnerRequestsFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsLearnerRequestsModel.FilterParams>(savedReport.Query);
                    if (learnerRequestsFilters != null)
                    {
                        learnerRequestsFilters.Page = 1;
                        learnerRequestsFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsLearnerRequestsModel().DownloadAsExcel(learnerRequestsFilters);
                    }
                    break;
                case "LikelyCandidates":
                    var likelyCandidatesFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsLikelyCandidatesModel.FilterParams>(savedReport.Query);
                    if (likelyCandidatesFilters != null)
                    {
                        likelyCandidatesFilters.Page = 1;
                        likelyCandidatesFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsLikelyCandidatesModel().DownloadAsExcel(likelyCandidatesFilters);
                    }
                    break;
                case "NorthCarolinaCleAttendance":
                    var northCarolinaCleAttendanceFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsNorthCarolinaCleAttendanceModel.FilterParams>(savedReport.Query);
                    if (northCarolinaCleAttendanceFilters != null)
                    {
                        northCarolinaCleAttendanceFilters.Page = 1;
                        northCarolinaCleAttendanceFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsNorthCarolinaCleAttendanceModel().DownloadAsExcel(northCarolinaCleAttendanceFilters);
                    }
                    break;
                case "PlanProgress":
                    var planProgressFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsPlanProgressModel.FilterParams>(savedReport.Query);
                    if (planProgressFilters != null)
                    {
                        planProgressFilters.Page = 1;
                        planProgressFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsPlanProgressModel().DownloadAsExcel(planProgressFilters);
                    }
                    break;
                case "Registrations":
                    var registrationsFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsRegistrationsModel.FilterParams>(savedReport.Query);
                    if (registrationsFilters != null)
                    {
                        registrationsFilters.Page = 1;
                        registrationsFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsRegistrationsModel().DownloadAsExcel(registrationsFilters);
                    }
                    break;
                case "ResourceViews":
                    var resourceViewsFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsResourceViewsModel.FilterParams>(savedReport.Query);
                    if (resourceViewsFilters != null)
                    {
                        resourceViewsFilters.Page = 1;
                        resourceViewsFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsResourceViewsModel().DownloadAsExcel(resourceViewsFilters);
                    }
                    break;
                case "ResourceViewsSummary":
                    var resourceViewsSummaryFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsResourceViewsSummaryModel.FilterParams>(savedReport.Query);
                    if (resourceViewsSummaryFilters != null)
                    {
                        resourceViewsSummaryFilters.Page = 1;
                        resourceViewsSummaryFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsResourceViewsSummaryModel().DownloadAsExcel(resourceViewsSummaryFilters);
                    }
                    break;
                // ScormInteractionsGrouped and ScormInteractions are distinct labels. Because
                // switch cases compare whole strings, their order here does not matter.
                case "ScormInteractionsGrouped":
                    var scormInteractionsGroupedFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsScormInteractionsGroupedModel.FilterParams>(savedReport.Query);
                    if (scormInteractionsGroupedFilters != null)
                    {
                        scormInteractionsGroupedFilters.Page = 1;
                        scormInteractionsGroupedFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsScormInteractionsGroupedModel().DownloadAsExcel(scormInteractionsGroupedFilters);
                    }
                    break;
                case "ScormInteractions":
                    var scormInteractionsFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsScormInteractionsModel.FilterParams>(savedReport.Query);
                    if (scormInteractionsFilters != null)
                    {
                        scormInteractionsFilters.Page = 1;
                        scormInteractionsFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsScormInteractionsModel().DownloadAsExcel(scormInteractionsFilters);
                    }
                    break;
                case "SelfAttestCompletion":
                    var selfAttestCompletionFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsSelfAttestCompletionModel.FilterParams>(savedReport.Query);
                    if (selfAttestCompletionFilters != null)
                    {
                        selfAttestCompletionFilters.Page = 1;
                        selfAttestCompletionFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsSelfAttestCompletionModel().DownloadAsExcel(selfAttestCompletionFilters);
                    }
                    break;
                case "TimeSpentLearning":
                    var timeSpentLearningFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsTimeSpentLearningModel.FilterParams>(savedReport.Query);
                    if (timeSpentLearningFilters != null)
                    {
                        timeSpentLearningFilters.Page = 1;
                        timeSpentLearningFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsTimeSpentLearningModel().DownloadAsExcel(timeSpentLearningFilters);
                    }
                    break;
                // This is the last case. A name outside the listed cases skips the switch, and the
                // empty default stream reaches the caller.
                case "TimeSpentTeaching":
                    var timeSpentTeachingFilters = Newtonsoft.Json.JsonConvert.DeserializeObject<InstructorReportsTimeSpentTeachingModel.FilterParams>(savedReport.Query);
                    if (timeSpentTeachingFilters != null)
                    {
                        timeSpentTeachingFilters.Page = 1;
                        timeSpentTeachingFilters.PageSize = Int32.MaxValue;
                        resultStream = new InstructorReportsTimeSpentTeachingModel().DownloadAsExcel(timeSpentTeachingFilters);
                    }
                    break;
            }

            // Returns either the model's stream or the empty stream created at the start.
            return resultStream;
        }
    }
}
