/*
 * Builds the instructor site's reports and serves them either as one page of rows or as an Excel
 * workbook. Each report subclass supplies a Name and a Rows query; the generic base opens a data
 * context with tracking off, runs Rows, cuts out the requested page and either returns it or turns
 * it into a DataTable by reflection and hands it to Excel.Download. Most Rows methods pull tables
 * into memory with ToList, apply date filters there through InRange, and join through dictionaries
 * from UserNames, CourseNames and ReportData. Lookup turns missing ids into empty strings, so rows
 * are kept even when a name cannot be found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Instructor.Models
{
    /// <summary>The filters every instructor report takes: a page, a date range, a course and a learner (null: all).</summary>
    public class InstructorReportFilterParams
    {
        /// <summary>
        /// Pages are 1-based; GetPage and DownloadAsExcel clamp anything below 1 to the first page
        /// through Math.Max, so Page 0 and Page 1 both skip nothing.
        /// </summary>
        public int Page { get; set; } = 1;
        /// <summary>
        /// Rows per page; with the default 100, Page 3 skips 200 rows and returns rows 201 to 300.
        /// A PageSize of 0 gives an empty page.
        /// </summary>
        public int PageSize { get; set; } = 100;
        /// <summary>
        /// Inclusive bounds, tested in memory by InRange or by ReportData.Completions; a null bound
        /// leaves that side of the range open.
        /// </summary>
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// Null means no filter. Each report decides which of these it applies: Badges awarded, for
        /// one, reads UserID but never CourseID.
        /// </summary>
        public int? CourseID { get; set; }
        public int? UserID { get; set; }
    }

    /// <summary>An instructor report: its rows for the filters, one page of them, or all of them as an Excel workbook.</summary>
    public abstract class InstructorReportModel<TFilter> where TFilter : InstructorReportFilterParams
    {
        /// <summary>
        /// Used both as the worksheet name and as the file name, which becomes Name + ".xlsx".
        /// </summary>
        protected abstract string Name { get; }

        /// <summary>The report's rows (objects whose public properties are the columns), in report order.</summary>
        protected abstract IEnumerable<object> Rows(DataContext dc, TFilter filters);

        /// <summary>
        /// Runs the report's query inside a fresh context and returns only the rows of the
        /// requested page, as a list that no longer needs the context.
        /// </summary>
        public List<object> GetPage(TFilter filters)
        {
            // Rows returns deferred LINQ sequences, so the ToList below must run inside this using
            // block, before the context is disposed.
            using (DataContext dc = Database.DataContext())
            {
                // Tracking is switched off before Rows issues any query; the reports only read.
                dc.ObjectTrackingEnabled = false;
                // Skip (Page - 1) * PageSize, then Take PageSize: Page 2 with PageSize 50 yields
                // rows 51 to 100 of the report order.
                return Rows(dc, filters).Skip(Math.Max(filters.Page - 1, 0) * filters.PageSize).Take(filters.PageSize).ToList();
            }
        }

        /// <summary>
        /// Produces the workbook for the same page of rows that GetPage returns for these filters,
        /// as one sheet named after the report.
        /// </summary>
        public MemoryStream DownloadAsExcel(TFilter filters)
        {
            // Declared outside the using so the rows are copied into the table while the context
            // is open, and the workbook is built after it is closed.
            DataTable table;
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                // Same paging arithmetic as GetPage, so the exported sheet matches the page shown
                // for the same filters.
                table = ToTable(Rows(dc, filters).Skip(Math.Max(filters.Page - 1, 0) * filters.PageSize).Take(filters.PageSize).ToList());
            }
            // A new response object is passed in, and its Content is read back once Download
            // returns; the sheet list has exactly one entry.
            HttpResponseMessage response = Excel.Download(new HttpResponseMessage(), new[] { new Excel.SheetData { Name = Name, Table = table } }, Name + ".xlsx");
            // .Result blocks until the content bytes are read; the MemoryStream wraps that byte
            // array and starts at position 0.
            return new MemoryStream(response.Content.ReadAsByteArrayAsync().Result);
        }

        /// <summary>
        /// True when the date lies within both bounds; an open bound always passes, but a null date
        /// fails any bound that is set. Because the comparison includes time of day, an EndDate at
        /// midnight excludes an event at 14:00 on that same day.
        /// </summary>
        protected static bool InRange(DateTime? date, TFilter filters)
        {
            return (filters.StartDate == null || (date != null && date >= filters.StartDate))
                && (filters.EndDate == null || (date != null && date <= filters.EndDate));
        }

        /// <summary>
        /// Maps every user id to "Last, First". The Trim drops stray commas and spaces, so a
        /// missing first name gives "Smith" rather than "Smith, ", a missing last name gives "Ann",
        /// and both missing give "".
        /// </summary>
        protected static Dictionary<int, string> UserNames(DataContext dc)
        {
            return dc.Users.Select(u => new { u.ID, u.FirstName, u.LastName }).ToList().ToDictionary(u => u.ID, u => (u.LastName + ", " + u.FirstName).Trim(' ', ','));
        }

        /// <summary>
        /// Maps every course id to "Prefix-Number: Title", for example "ABC", "101" and "Intro"
        /// give "ABC-101: Intro"; unlike UserNames, the parts are not trimmed.
        /// </summary>
        protected static Dictionary<int, string> CourseNames(DataContext dc)
        {
            return dc.TrainingCourses.Select(c => new { c.ID, c.Prefix, c.Number, c.Title }).ToList().ToDictionary(c => c.ID, c => c.Prefix + "-" + c.Number + ": " + c.Title);
        }

        /// <summary>
        /// Returns "" for a null id or an id with no entry, so a row whose user or course is gone
        /// keeps an empty name and sorts ahead of named rows.
        /// </summary>
        protected static string Lookup(Dictionary<int, string> names, int? id)
        {
            string name;
            return id != null && names.TryGetValue(id.Value, out name) ? name : "";
        }

        /// <summary>
        /// Turns the page of anonymous objects into a DataTable whose columns are the public
        /// properties of the first row; all rows of one Rows call share that type, so the same
        /// properties fit every row. An empty page gives a table with no columns at all.
        /// </summary>
        private static DataTable ToTable(List<object> rows)
        {
            var table = new DataTable();
            if (rows.Count == 0)
            {
                return table;
            }
            var properties = rows[0].GetType().GetProperties();
            foreach (var property in properties)
            {
                // DataTable columns cannot be declared with a Nullable<T> type, so int? becomes
                // int and so on; the null values themselves are stored as DBNull below.
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                table.Columns.Add(property.Name, type);
            }
            foreach (object row in rows)
            {
                // The values are taken from the same properties array that made the columns, so
                // each value lands in its own column.
                table.Rows.Add(properties.Select(p => p.GetValue(row) ?? DBNull.Value).ToArray());
            }
            return table;
        }
    }

    /// <summary>Completions (Completed 101, Passed 102, or any) with their learner and course, for the completion reports.</summary>
    internal static class ReportData
    {
        /// <summary>
        /// Used by Courses not completed, Course totals, Credit totals and Time spent learning;
        /// Likely candidates tests the CompletionStatus enum values instead.
        /// </summary>
        public static readonly int[] CompletedStatuses = { 101, 102 };

        /// <summary>
        /// Completion records of any status. The course and learner filters run in the database
        /// query; the inclusive date range on DateCompleted is applied after the first ToList, in
        /// memory.
        /// </summary>
        public static List<TrainingCourseCompletion> Completions<TFilter>(DataContext dc, TFilter f) where TFilter : InstructorReportFilterParams
        {
            return dc.TrainingCourseCompletions
                .Where(c => (f.CourseID == null || c.TrainingCourseID == f.CourseID) && (f.UserID == null || c.UserID == f.UserID))
                .ToList()
                .Where(c => (f.StartDate == null || c.DateCompleted >= f.StartDate) && (f.EndDate == null || c.DateCompleted <= f.EndDate))
                .ToList();
        }

        /// <summary>
        /// Every completion status id mapped to its name, for Lookup in the history reports.
        /// </summary>
        public static Dictionary<int, string> StatusNames(DataContext dc)
        {
            return dc.TrainingCourseCompletionStatuses.ToList().ToDictionary(s => s.ID, s => s.Name);
        }
    }

    /// <summary>
    /// For each assessment course, counts distinct learners and averages every scored record. With
    /// scores 80 and 90 from one learner and 70 from another, Learners is 2 and AverageScore is 80,
    /// since each record counts rather than each learner.
    /// </summary>
    public class InstructorReportsAssessmentAveragesModel : InstructorReportModel<InstructorReportsAssessmentAveragesModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Assessment averages"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            // Ids of courses flagged IsAssessment; records for other courses and records with a
            // null Score are dropped before grouping.
            var assessments = dc.TrainingCourses.Where(c => c.IsAssessment).Select(c => c.ID).ToList();
            var courses = CourseNames(dc);
            return ReportData.Completions(dc, f).Where(c => assessments.Contains(c.TrainingCourseID) && c.Score != null)
                .GroupBy(c => c.TrainingCourseID)
                .Select(g => new { Course = Lookup(courses, g.Key), Learners = g.Select(c => c.UserID).Distinct().Count(), AverageScore = g.Average(c => c.Score.Value) })
                .OrderBy(r => r.Course);
        }
    }

    /// <summary>
    /// One row per top-level event (ParentID null) in the course and date filters, ordered by start
    /// time. Registered leaves out standby registrants and event contacts, whereas Attended counts
    /// every registrant marked attended, standby or contact included. UserID is not applied.
    /// </summary>
    public class InstructorReportsAttendanceTotalsModel : InstructorReportModel<InstructorReportsAttendanceTotalsModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Attendance totals"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            // All registrants are loaded once and counted per event in memory, so the cost grows
            // with events times registrants.
            var registrants = dc.TrainingCourseScheduleRegistrants.ToList();
            return dc.CalendarEvents.Where(e => e.ParentID == null && (f.CourseID == null || e.TrainingCourseID == f.CourseID)).ToList()
                .Where(e => InRange(e.StartTime, f)).OrderBy(e => e.StartTime)
                .Select(e => new
                {
                    Event = e.Title,
                    e.StartTime,
                    Registered = registrants.Count(r => r.CalendarEventID == e.ID && !r.OnStandBy && !r.IsEventContact),
                    Standby = registrants.Count(r => r.CalendarEventID == e.ID && r.OnStandBy),
                    Attended = registrants.Count(r => r.CalendarEventID == e.ID && r.Attended)
                });
        }
    }

    /// <summary>
    /// Each badge award within the learner and date filters, newest first; CourseID is not applied.
    /// </summary>
    public class InstructorReportsBadgesAwardedModel : InstructorReportModel<InstructorReportsBadgesAwardedModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Badges awarded"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var badges = dc.OnboardingGameBadges.ToList().ToDictionary(b => b.ID, b => b.Name);
            var users = UserNames(dc);
            return dc.OnboardingGameUserBadges.Where(b => f.UserID == null || b.UserID == f.UserID).ToList()
                .Where(b => InRange(b.DateAwarded, f)).OrderByDescending(b => b.DateAwarded)
                .Select(b => new { Learner = Lookup(users, b.UserID), Badge = Lookup(badges, b.BadgeID), b.DateAwarded });
        }
    }

    /// <summary>
    /// One row per completion record, ordered by learner name and then course name, so a learner
    /// with several records for one course gets several rows.
    /// </summary>
    public class InstructorReportsCompletionStatusModel : InstructorReportModel<InstructorReportsCompletionStatusModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Completion status"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            var statuses = ReportData.StatusNames(dc);
            return ReportData.Completions(dc, f).OrderBy(c => Lookup(users, c.UserID)).ThenBy(c => Lookup(courses, c.TrainingCourseID))
                .Select(c => new { Learner = Lookup(users, c.UserID), Course = Lookup(courses, c.TrainingCourseID), Status = Lookup(statuses, c.TrainingCourseCompletionStatusID), c.DateCompleted, c.Score });
        }
    }

    /// <summary>
    /// The same records as Completion status, ordered by course name and then newest completion
    /// first.
    /// </summary>
    public class InstructorReportsCourseHistoryModel : InstructorReportModel<InstructorReportsCourseHistoryModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Course history"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            var statuses = ReportData.StatusNames(dc);
            return ReportData.Completions(dc, f).OrderBy(c => Lookup(courses, c.TrainingCourseID)).ThenByDescending(c => c.DateCompleted)
                .Select(c => new { Course = Lookup(courses, c.TrainingCourseID), Learner = Lookup(users, c.UserID), Status = Lookup(statuses, c.TrainingCourseCompletionStatusID), c.DateCompleted, c.Score });
        }
    }

    /// <summary>
    /// SCORM attempts that are not marked Dropped, filtered by course and learner in the query and
    /// by Completion_date in memory. MinutesTracked divides by 60; when total_seconds_tracked is an
    /// integer this truncates, so 150 seconds show as 2.
    /// </summary>
    public class InstructorReportsCourseHistoryOnDemandModel : InstructorReportModel<InstructorReportsCourseHistoryOnDemandModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "On-demand course history"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            var statuses = ReportData.StatusNames(dc);
            return dc.Scorm_SS_Completions.Where(s => !s.Dropped && (f.CourseID == null || s.training_course_id == f.CourseID) && (f.UserID == null || s.user_id == f.UserID)).ToList()
                .Where(s => InRange(s.Completion_date, f)).OrderBy(s => Lookup(courses, s.training_course_id)).ThenBy(s => s.attempt_id)
                .Select(s => new { Course = Lookup(courses, s.training_course_id), Learner = Lookup(users, s.user_id), Attempt = s.attempt_id, Status = Lookup(statuses, s.CompletionStatusID), CompletionDate = s.Completion_date, s.Score, MinutesTracked = s.total_seconds_tracked / 60 });
        }
    }

    /// <summary>
    /// Every pair of an active user and a course for which no completion record of any status
    /// exists. Users with ID 1 or below and disabled users are left out, and the date filters are
    /// not applied. With 3 users, 4 courses and one attempted pair, the report has 11 rows.
    /// </summary>
    public class InstructorReportsCoursesNotAttemptedModel : InstructorReportModel<InstructorReportsCoursesNotAttemptedModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Courses not attempted"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            // A set of (user, course) tuples from all completion records, any date, so each
            // membership test in the cross join below is a hash lookup.
            var attempted = new HashSet<Tuple<int, int>>(dc.TrainingCourseCompletions.Select(c => new { c.UserID, c.TrainingCourseID }).ToList().Select(c => Tuple.Create(c.UserID, c.TrainingCourseID)));
            var courses = CourseNames(dc).Where(c => f.CourseID == null || c.Key == f.CourseID).ToList();
            return dc.Users.Where(u => u.ID > 1 && !u.Disabled && (f.UserID == null || u.ID == f.UserID)).Select(u => new { u.ID, u.FirstName, u.LastName, u.EMail }).ToList()
                .SelectMany(u => courses.Where(c => !attempted.Contains(Tuple.Create(u.ID, c.Key))).Select(c => new { Learner = (u.LastName + ", " + u.FirstName).Trim(' ', ','), u.EMail, Course = c.Value }))
                .OrderBy(r => r.Course).ThenBy(r => r.Learner);
        }
    }

    /// <summary>
    /// Records whose status is neither Completed nor Passed, for learners who have no Completed or
    /// Passed record for the same course among the filtered completions. A pass dated outside the
    /// date range therefore does not hide an earlier failure, and two failed records for one pair
    /// give two rows.
    /// </summary>
    public class InstructorReportsCoursesNotCompletedModel : InstructorReportModel<InstructorReportsCoursesNotCompletedModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Courses not completed"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            var statuses = ReportData.StatusNames(dc);
            var completions = ReportData.Completions(dc, f);
            return completions.Where(c => !ReportData.CompletedStatuses.Contains(c.TrainingCourseCompletionStatusID)
                    && !completions.Any(o => o.UserID == c.UserID && o.TrainingCourseID == c.TrainingCourseID && ReportData.CompletedStatuses.Contains(o.TrainingCourseCompletionStatusID)))
                .OrderBy(c => Lookup(courses, c.TrainingCourseID)).ThenBy(c => Lookup(users, c.UserID))
                .Select(c => new { Course = Lookup(courses, c.TrainingCourseID), Learner = Lookup(users, c.UserID), Status = Lookup(statuses, c.TrainingCourseCompletionStatusID) });
        }
    }

    /// <summary>
    /// For each course in the filtered completions: distinct learners with any record, and distinct
    /// learners with a Completed or Passed record. A learner who failed and later passed counts
    /// once in each column.
    /// </summary>
    public class InstructorReportsCourseTotalsModel : InstructorReportModel<InstructorReportsCourseTotalsModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Course totals"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var courses = CourseNames(dc);
            return ReportData.Completions(dc, f).GroupBy(c => c.TrainingCourseID).OrderBy(g => Lookup(courses, g.Key))
                .Select(g => new
                {
                    Course = Lookup(courses, g.Key),
                    Learners = g.Select(c => c.UserID).Distinct().Count(),
                    Completed = g.Where(c => ReportData.CompletedStatuses.Contains(c.TrainingCourseCompletionStatusID)).Select(c => c.UserID).Distinct().Count()
                });
        }
    }

    /// <summary>
    /// Expands each Completed or Passed record into the credits its course awards, then sums per
    /// learner and credit. Every record counts, so a course awarding 2 credits and completed twice
    /// by one learner totals 4.
    /// </summary>
    public class InstructorReportsCreditTotalsModel : InstructorReportModel<InstructorReportsCreditTotalsModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Credit totals"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var credits = dc.RegulatoryAgencyCredits.ToList().ToDictionary(c => c.ID, c => c.Name);
            var courseCredits = dc.TrainingCourseCredits.ToList();
            return ReportData.Completions(dc, f).Where(c => ReportData.CompletedStatuses.Contains(c.TrainingCourseCompletionStatusID))
                .SelectMany(c => courseCredits.Where(k => k.TrainingCourseID == c.TrainingCourseID).Select(k => new { c.UserID, k.CreditID, k.CreditsAwarded }))
                .GroupBy(k => new { k.UserID, k.CreditID }).OrderBy(g => Lookup(users, g.Key.UserID)).ThenBy(g => Lookup(credits, g.Key.CreditID))
                .Select(g => new { Learner = Lookup(users, g.Key.UserID), Credit = Lookup(credits, g.Key.CreditID), Credits = g.Sum(k => k.CreditsAwarded) });
        }
    }

    /// <summary>
    /// Approval requests tied to an event, within the learner filter and the range on
    /// LastRequestDate, newest first; CourseID is not applied.
    /// </summary>
    public class InstructorReportsEventsRequestedModel : InstructorReportModel<InstructorReportsEventsRequestedModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Events requested"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            // Labels every event as "Title (start)", with the start formatted yyyy-MM-dd HH:mm, so
            // events with the same title stay distinguishable.
            var events = dc.CalendarEvents.Select(e => new { e.ID, e.Title, e.StartTime }).ToList().ToDictionary(e => e.ID, e => e.Title + " (" + e.StartTime.ToString("yyyy-MM-dd HH:mm") + ")");
            return dc.TrainingApprovals.Where(a => a.CalendarEventID != null && (f.UserID == null || a.RegistrantUserID == f.UserID)).ToList()
                .Where(a => InRange(a.LastRequestDate, f)).OrderByDescending(a => a.LastRequestDate)
                .Select(a => new { Learner = Lookup(users, a.RegistrantUserID), Event = Lookup(events, a.CalendarEventID), RequestDate = a.LastRequestDate, Approver = Lookup(users, a.ApproverUserID), a.ApprovalCode, Reason = a.EmployeeReason });
        }
    }

    /// <summary>
    /// Top-level events that have a course, grouped by course: the event count, then registrants
    /// across the group's events. Registered leaves out standby registrants and event contacts,
    /// whereas Attended counts every registrant marked attended.
    /// </summary>
    public class InstructorReportsEventTotalsCourseModel : InstructorReportModel<InstructorReportsEventTotalsCourseModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Event totals by course"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var courses = CourseNames(dc);
            var registrants = dc.TrainingCourseScheduleRegistrants.ToList();
            return dc.CalendarEvents.Where(e => e.ParentID == null && e.TrainingCourseID != null && (f.CourseID == null || e.TrainingCourseID == f.CourseID)).ToList()
                .Where(e => InRange(e.StartTime, f)).GroupBy(e => e.TrainingCourseID).OrderBy(g => Lookup(courses, g.Key))
                .Select(g => new
                {
                    Course = Lookup(courses, g.Key),
                    Events = g.Count(),
                    Registered = registrants.Count(r => g.Any(e => e.ID == r.CalendarEventID) && !r.OnStandBy && !r.IsEventContact),
                    Attended = registrants.Count(r => g.Any(e => e.ID == r.CalendarEventID) && r.Attended)
                });
        }
    }

    /// <summary>
    /// Credits each top-level event in the filters to its contacts and its coordinator. Distinct
    /// makes a coordinator who is also a contact count once for that event. Hours sums the UTC
    /// durations, whose difference a daylight-saving change does not skew, rounded to 2 places:
    /// events of 1.5 and 2 hours give 3.5.
    /// </summary>
    public class InstructorReportsEventTotalsInstructorModel : InstructorReportModel<InstructorReportsEventTotalsInstructorModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Event totals by instructor"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var events = dc.CalendarEvents.Where(e => e.ParentID == null && (f.CourseID == null || e.TrainingCourseID == f.CourseID)).ToList().Where(e => InRange(e.StartTime, f)).ToList();
            var contacts = dc.CalendarEventContacts.ToList();
            return events.SelectMany(e => contacts.Where(c => c.CalendarEventID == e.ID).Select(c => c.UserID).Concat(e.CoordinatorUserID != null ? new[] { e.CoordinatorUserID.Value } : new int[0]).Distinct().Select(u => new { UserID = u, Event = e }))
                .Where(x => f.UserID == null || x.UserID == f.UserID)
                .GroupBy(x => x.UserID).OrderBy(g => Lookup(users, g.Key))
                .Select(g => new { Instructor = Lookup(users, g.Key), Events = g.Count(), Hours = Math.Round(g.Sum(x => (x.Event.EndTimeUTC - x.Event.StartTimeUTC).TotalHours), 2) });
        }
    }

    /// <summary>Attendance at events whose course awards credits of a regulatory agency of the state.</summary>
    public abstract class InstructorReportsStateCleAttendanceModel<TFilter> : InstructorReportModel<TFilter> where TFilter : InstructorReportFilterParams
    {
        /// <summary>
        /// Matched as a substring of agency names, ignoring case, so "Georgia" picks every agency
        /// whose name contains that word.
        /// </summary>
        protected abstract string State { get; }

        /// <summary>
        /// Narrows step by step: matching agencies, their credits, the course credits that award
        /// them, then events in the filters whose course awards one of those credits. Event rows
        /// are not limited to top-level events. Each attended registration of a known user then
        /// yields one row for each such credit of the event's course.
        /// </summary>
        protected override IEnumerable<object> Rows(DataContext dc, TFilter f)
        {
            var users = dc.Users.Select(u => new { u.ID, u.FirstName, u.LastName, u.EMail }).ToList().ToDictionary(u => u.ID);
            var agencies = dc.RegulatoryAgencies.ToList().Where(a => a.Name != null && a.Name.IndexOf(State, StringComparison.OrdinalIgnoreCase) >= 0).Select(a => a.ID).ToList();
            var credits = dc.RegulatoryAgencyCredits.ToList().Where(c => agencies.Contains(c.AgencyID)).ToDictionary(c => c.ID, c => c.Name);
            var courseCredits = dc.TrainingCourseCredits.ToList().Where(k => credits.ContainsKey(k.CreditID)).ToList();
            // Keyed by event id so each registrant finds its event with one dictionary lookup.
            var events = dc.CalendarEvents.Where(e => e.TrainingCourseID != null && (f.CourseID == null || e.TrainingCourseID == f.CourseID)).ToList()
                .Where(e => InRange(e.StartTime, f) && courseCredits.Any(k => k.TrainingCourseID == e.TrainingCourseID)).ToDictionary(e => e.ID);
            // Registrations whose event is outside the set, or whose user is missing from users,
            // are dropped here rather than shown with blank names.
            return dc.TrainingCourseScheduleRegistrants.Where(r => r.Attended && (f.UserID == null || r.UserID == f.UserID)).ToList()
                .Where(r => events.ContainsKey(r.CalendarEventID) && users.ContainsKey(r.UserID))
                .SelectMany(r => courseCredits.Where(k => k.TrainingCourseID == events[r.CalendarEventID].TrainingCourseID).Select(k => new
                {
                    LastName = users[r.UserID].LastName,
                    FirstName = users[r.UserID].FirstName,
                    users[r.UserID].EMail,
                    Event = events[r.CalendarEventID].Title,
                    Date = events[r.CalendarEventID].StartTime,
                    Credit = credits[k.CreditID],
                    Credits = k.CreditsAwarded
                }))
                .OrderBy(r => r.Date).ThenBy(r => r.LastName);
        }
    }

    /// <summary>
    /// Attendance for agencies whose names contain "Georgia"; Name also names the exported file.
    /// </summary>
    public class InstructorReportsGeorgiaCleAttendanceModel : InstructorReportsStateCleAttendanceModel<InstructorReportsGeorgiaCleAttendanceModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Georgia CLE attendance"; } }
        protected override string State { get { return "Georgia"; } }
    }

    /// <summary>
    /// Attendance for agencies whose names contain "North Carolina"; Name also names the exported
    /// file.
    /// </summary>
    public class InstructorReportsNorthCarolinaCleAttendanceModel : InstructorReportsStateCleAttendanceModel<InstructorReportsNorthCarolinaCleAttendanceModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "North Carolina CLE attendance"; } }
        protected override string State { get { return "North Carolina"; } }
    }

    /// <summary>
    /// Evaluation submissions that are neither deleted nor to-do, within the course, learner and
    /// date filters, newest first; event and form appear as raw ids.
    /// </summary>
    public class InstructorReportsLearnerFeedbackModel : InstructorReportModel<InstructorReportsLearnerFeedbackModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Learner feedback"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            return dc.EvaluationSubmissions.Where(s => !s.IsDeleted && !s.IsTodo && (f.CourseID == null || s.CourseID == f.CourseID) && (f.UserID == null || s.UserID == f.UserID)).ToList()
                .Where(s => InRange(s.Date, f)).OrderByDescending(s => s.Date)
                .Select(s => new { Course = Lookup(courses, s.CourseID), Learner = Lookup(users, s.UserID), EventID = s.CalendarEventID, s.EvaluationFormID, s.Date });
        }
    }

    /// <summary>
    /// The same completion records as Course history, ordered by learner name and then newest
    /// completion first.
    /// </summary>
    public class InstructorReportsLearnerHistoryModel : InstructorReportModel<InstructorReportsLearnerHistoryModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Learner history"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            var statuses = ReportData.StatusNames(dc);
            return ReportData.Completions(dc, f).OrderBy(c => Lookup(users, c.UserID)).ThenByDescending(c => c.DateCompleted)
                .Select(c => new { Learner = Lookup(users, c.UserID), Course = Lookup(courses, c.TrainingCourseID), Status = Lookup(statuses, c.TrainingCourseCompletionStatusID), c.DateCompleted, c.Score });
        }
    }

    /// <summary>
    /// Approval requests tied to a course, within the course and learner filters and the range on
    /// LastRequestDate, newest first.
    /// </summary>
    public class InstructorReportsLearnerRequestsModel : InstructorReportModel<InstructorReportsLearnerRequestsModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Learner requests"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            return dc.TrainingApprovals.Where(a => a.TrainingCourseID != null && (f.CourseID == null || a.TrainingCourseID == f.CourseID) && (f.UserID == null || a.RegistrantUserID == f.UserID)).ToList()
                .Where(a => InRange(a.LastRequestDate, f)).OrderByDescending(a => a.LastRequestDate)
                .Select(a => new { Learner = Lookup(users, a.RegistrantUserID), Course = Lookup(courses, a.TrainingCourseID), RequestDate = a.LastRequestDate, Approver = Lookup(users, a.ApproverUserID), a.ApprovalCode, Reason = a.EmployeeReason });
        }
    }

    /// <summary>Learners of a course's audiences who have not completed it.</summary>
    public class InstructorReportsLikelyCandidatesModel : InstructorReportModel<InstructorReportsLikelyCandidatesModel.FilterParams>
    {
        /// <summary>
        /// Pairs each course's audiences with their member users. Distinct compares the anonymous
        /// pairs by value, so a user in two audiences of one course appears once. Completed pairs
        /// and users missing from UserNames are dropped; UserID and the dates are not applied.
        /// </summary>
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Likely candidates"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            // Completed or Passed records of any date, as (user, course) tuples for hash lookups.
            var completed = new HashSet<Tuple<int, int>>(dc.TrainingCourseCompletions.Where(c => c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed)
                .Select(c => new { c.UserID, c.TrainingCourseID }).ToList().Select(c => Tuple.Create(c.UserID, c.TrainingCourseID)));
            var userAudiences = dc.UserAudiences.ToList();
            return dc.TrainingCourseAudiences.Where(a => f.CourseID == null || a.TrainingCourseID == f.CourseID).ToList()
                .SelectMany(a => userAudiences.Where(u => u.AudienceID == a.AudienceID).Select(u => new { u.UserID, a.TrainingCourseID }))
                .Distinct().Where(x => !completed.Contains(Tuple.Create(x.UserID, x.TrainingCourseID)) && users.ContainsKey(x.UserID))
                .OrderBy(x => Lookup(courses, x.TrainingCourseID)).ThenBy(x => Lookup(users, x.UserID))
                .Select(x => new { Course = Lookup(courses, x.TrainingCourseID), Learner = Lookup(users, x.UserID) });
        }
    }

    /// <summary>
    /// Rows of the plan progress view filtered by plan and learner; CourseID and the dates are not
    /// applied, and IsComplete equal to 1 becomes the boolean Complete column.
    /// </summary>
    public class InstructorReportsPlanProgressModel : InstructorReportModel<InstructorReportsPlanProgressModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams
        {
            /// <summary>
            /// Null means every plan.
            /// </summary>
            public int? PlanID { get; set; }
        }
        protected override string Name { get { return "Plan progress"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            return dc.__ReportView_PlanProgress_s.Where(p => (f.PlanID == null || p.PlanID == f.PlanID) && (f.UserID == null || p.UserID == f.UserID)).ToList()
                .OrderBy(p => p.Plan).ThenBy(p => Lookup(users, p.UserID))
                .Select(p => new { p.Plan, Learner = Lookup(users, p.UserID), p.EMail, p.StartDate, p.DeadlineDate, Complete = p.IsComplete == 1, p.DateCompleted });
        }
    }

    /// <summary>
    /// Registrations other than event contacts, for events in the course filter, child events
    /// included. The date range tests DateRegistered, not the event's start, while rows are ordered
    /// by event start and then learner.
    /// </summary>
    public class InstructorReportsRegistrationsModel : InstructorReportModel<InstructorReportsRegistrationsModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Registrations"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var events = dc.CalendarEvents.Where(e => f.CourseID == null || e.TrainingCourseID == f.CourseID).ToList().ToDictionary(e => e.ID);
            return dc.TrainingCourseScheduleRegistrants.Where(r => !r.IsEventContact && (f.UserID == null || r.UserID == f.UserID)).ToList()
                .Where(r => events.ContainsKey(r.CalendarEventID) && InRange(r.DateRegistered, f)).OrderBy(r => events[r.CalendarEventID].StartTime).ThenBy(r => Lookup(users, r.UserID))
                .Select(r => new { Event = events[r.CalendarEventID].Title, events[r.CalendarEventID].StartTime, Learner = Lookup(users, r.UserID), r.DateRegistered, Standby = r.OnStandBy, Online = r.OnVirtualRoster, r.Attended });
        }
    }

    /// <summary>
    /// Individual views of resources listed in Resources, newest first. Views whose ParentID
    /// matches no resource GUID are dropped, since the name is indexed directly rather than through
    /// Lookup.
    /// </summary>
    public class InstructorReportsResourceViewsModel : InstructorReportModel<InstructorReportsResourceViewsModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Resource views"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var resources = dc.Resources.Select(r => new { r.GUID, r.DisplayName }).ToList().ToDictionary(r => r.GUID, r => r.DisplayName);
            return dc.ResourceViews.Where(v => f.UserID == null || v.UserID == f.UserID).ToList()
                .Where(v => resources.ContainsKey(v.ParentID) && InRange(v.Date, f)).OrderByDescending(v => v.Date)
                .Select(v => new { Resource = resources[v.ParentID], Learner = Lookup(users, v.UserID), v.Date });
        }
    }

    /// <summary>
    /// Views grouped by resource, most viewed first, with view count, distinct viewers and latest
    /// view. Three views by two users give Views 3 and Viewers 2.
    /// </summary>
    public class InstructorReportsResourceViewsSummaryModel : InstructorReportModel<InstructorReportsResourceViewsSummaryModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Resource views summary"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var resources = dc.Resources.Select(r => new { r.GUID, r.DisplayName }).ToList().ToDictionary(r => r.GUID, r => r.DisplayName);
            return dc.ResourceViews.Where(v => f.UserID == null || v.UserID == f.UserID).ToList()
                .Where(v => resources.ContainsKey(v.ParentID) && InRange(v.Date, f)).GroupBy(v => v.ParentID).OrderByDescending(g => g.Count())
                .Select(g => new { Resource = resources[g.Key], Views = g.Count(), Viewers = g.Select(v => v.UserID).Distinct().Count(), LastViewed = g.Max(v => v.Date) });
        }
    }

    /// <summary>The learners' answers to the questions of SCORM courses, as the content engine recorded them for the LMS's registrations.</summary>
    public class InstructorReportsScormInteractionsModel : InstructorReportModel<InstructorReportsScormInteractionsModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "SCORM interactions"; } }
        /// <summary>
        /// ScormInteractions.Read applies the course and learner filters itself; only the range on
        /// Timestamp is applied here.
        /// </summary>
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            return ScormInteractions.Read(f.CourseID, f.UserID).Where(i => InRange(i.Timestamp, f))
                .Select(i => new { i.Course, i.Learner, i.Interaction, i.Type, i.Response, i.Result, i.Timestamp });
        }
    }

    /// <summary>
    /// Groups identical answers per course and interaction and counts distinct learners who gave
    /// them. Two learners giving the same response with the same result make one row with Learners
    /// 2.
    /// </summary>
    public class InstructorReportsScormInteractionsGroupedModel : InstructorReportModel<InstructorReportsScormInteractionsGroupedModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "SCORM interactions grouped"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            return ScormInteractions.Read(f.CourseID, f.UserID).Where(i => InRange(i.Timestamp, f))
                .GroupBy(i => new { i.Course, i.Interaction, i.Response, i.Result }).OrderBy(g => g.Key.Course).ThenBy(g => g.Key.Interaction)
                .Select(g => new { g.Key.Course, g.Key.Interaction, g.Key.Response, g.Key.Result, Learners = g.Select(i => i.Learner).Distinct().Count() });
        }
    }

    /// <summary>
    /// Self-attested completion overrides within the course, learner and date filters, newest
    /// first.
    /// </summary>
    public class InstructorReportsSelfAttestCompletionModel : InstructorReportModel<InstructorReportsSelfAttestCompletionModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Self-attested completions"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var courses = CourseNames(dc);
            return dc.TrainingCourseCompletionOverrides.Where(o => o.IsSelfAttested && (f.CourseID == null || o.TrainingCourseID == f.CourseID) && (f.UserID == null || o.UserID == f.UserID)).ToList()
                .Where(o => InRange(o.Date, f)).OrderByDescending(o => o.Date)
                .Select(o => new { Learner = Lookup(users, o.UserID), Course = Lookup(courses, o.TrainingCourseID), o.Date });
        }
    }

    /// <summary>
    /// Per learner, the number of distinct completed courses and the hours spent on them. For
    /// example, 5400 tracked seconds on one course plus an untracked course with a duration of 1800
    /// seconds give Courses 2 and Hours 2. A course with neither tracking nor a known duration adds
    /// 0.
    /// </summary>
    public class InstructorReportsTimeSpentLearningModel : InstructorReportModel<InstructorReportsTimeSpentLearningModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Time spent learning"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            var durations = dc.TrainingCourses.Select(c => new { c.ID, c.DurationInSeconds }).ToList().ToDictionary(c => c.ID, c => c.DurationInSeconds);
            // Sums tracked seconds over all non-dropped attempts of each (user, course) pair
            // completed within the date range; the course and learner filters reach this report
            // only through ReportData.Completions.
            var tracked = dc.Scorm_SS_Completions.Where(s => !s.Dropped).ToList().Where(s => InRange(s.Completion_date, f))
                .GroupBy(s => new { s.user_id, s.training_course_id }).ToDictionary(g => Tuple.Create(g.Key.user_id, g.Key.training_course_id), g => g.Sum(s => s.total_seconds_tracked));
            // A course's tracked time where the engine tracked it, else the course's duration.
            return ReportData.Completions(dc, f).Where(c => ReportData.CompletedStatuses.Contains(c.TrainingCourseCompletionStatusID))
                .Select(c => new { c.UserID, c.TrainingCourseID }).Distinct()
                .Select(c => new { c.UserID, Seconds = tracked.ContainsKey(Tuple.Create(c.UserID, c.TrainingCourseID)) ? tracked[Tuple.Create(c.UserID, c.TrainingCourseID)] : (durations.ContainsKey(c.TrainingCourseID) ? durations[c.TrainingCourseID] : 0) })
                .GroupBy(c => c.UserID).OrderBy(g => Lookup(users, g.Key))
                .Select(g => new { Learner = Lookup(users, g.Key), Courses = g.Count(), Hours = Math.Round(g.Sum(c => c.Seconds) / 3600.0, 2) });
        }
    }

    /// <summary>
    /// Per instructor, the event-contact entries on non-cancelled events within the course and date
    /// filters. Child events are included and coordinators are not counted. Each contact row adds a
    /// session and its event's UTC duration, rounded to 2 places.
    /// </summary>
    public class InstructorReportsTimeSpentTeachingModel : InstructorReportModel<InstructorReportsTimeSpentTeachingModel.FilterParams>
    {
        public class FilterParams : InstructorReportFilterParams { }
        protected override string Name { get { return "Time spent teaching"; } }
        protected override IEnumerable<object> Rows(DataContext dc, FilterParams f)
        {
            var users = UserNames(dc);
            // Keyed by id so each contact row reaches its event's times directly; contacts of
            // events outside the filters are dropped.
            var events = dc.CalendarEvents.Where(e => !e.Cancelled && (f.CourseID == null || e.TrainingCourseID == f.CourseID)).ToList().Where(e => InRange(e.StartTime, f)).ToDictionary(e => e.ID);
            return dc.CalendarEventContacts.Where(c => f.UserID == null || c.UserID == f.UserID).ToList()
                .Where(c => events.ContainsKey(c.CalendarEventID)).GroupBy(c => c.UserID).OrderBy(g => Lookup(users, g.Key))
                .Select(g => new { Instructor = Lookup(users, g.Key), Sessions = g.Count(), Hours = Math.Round(g.Sum(c => (events[c.CalendarEventID].EndTimeUTC - events[c.CalendarEventID].StartTimeUTC).TotalHours), 2) });
        }
    }
}
