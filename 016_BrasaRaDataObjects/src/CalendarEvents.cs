/*
 * Answers manager-side schedule questions and supplies location and audience pick lists.
 * RegistrationsForManager is the one place where registrations are gathered: it loads the
 * manager's learners, joins their registrations to uncancelled course events inside a UTC window,
 * applies the text search and sorts the result. GetEventCountForManager and
 * RetrieveScheduleForManager pass it their own open data context; the schedule calls it three
 * times, for the day, for after the day and for before it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>Queries over scheduled events and their registrations.</summary>
    public partial class CalendarEvents
    {
        /// <summary>
        /// In-memory shape of one registration, also used as the row type of the Registrations
        /// table.
        /// </summary>
        private class Registration
        {
            public int CalendarEventID;
            public string EventTitle;
            public string LearnerName;
            public DateTime StartTime;
            public int Duration;
        }

        /// <summary>The registrations of the manager's learners (all down the chain, or direct reports) for events that start between the times (UTC).</summary>
        private static List<Registration> RegistrationsForManager(DataContext dc, int managerId, bool allReports, DateTime fromUtc, DateTime toUtc, int locationId, int audienceId, string searchText)
        {
            // The flag is passed inverted, so allReports true asks for more than direct reports.
            // searchText is passed as null because the search is applied later to event titles and
            // learner names, and pageSize int.MaxValue fetches every learner in one page.
            var learners = UserManagers.RetrieveLearners(managerId, !allReports, searchText: null, locationID: locationId, audienceID: audienceId, page: 1, pageSize: int.MaxValue);
            var learnerIds = learners.Select(l => l.UserID).ToList();
            // Only registrations with CourseCompletionStatusID 2 that are not on standby count,
            // for events that are not cancelled and that start inside the window, with both ends
            // inclusive. The inner join to TrainingCourses drops events with no course.
            var rows = (from r in dc.TrainingCourseScheduleRegistrants
                        join e in dc.CalendarEvents on r.CalendarEventID equals e.ID
                        join tc in dc.TrainingCourses on e.TrainingCourseID equals (int?)tc.ID
                        where learnerIds.Contains(r.UserID) && !e.Cancelled && r.CourseCompletionStatusID == 2 && !r.OnStandBy && e.StartTimeUTC >= fromUtc && e.StartTimeUTC <= toUtc
                        select new { r.UserID, e.ID, e.Title, CourseTitle = tc.Title, e.StartTimeUTC, e.EndTimeUTC }).ToList();
            // An untitled event takes its course's title. LearnerName always finds a match because
            // every UserID came from learnerIds. Duration is truncated to whole minutes, so an
            // event from 9:00 to 10:30 gives 90.
            IEnumerable<Registration> registrations = rows.Select(x => new Registration
            {
                CalendarEventID = x.ID,
                EventTitle = string.IsNullOrEmpty(x.Title) ? x.CourseTitle : x.Title,
                LearnerName = learners.First(l => l.UserID == x.UserID).FullName,
                StartTime = x.StartTimeUTC,
                Duration = (int)(x.EndTimeUTC - x.StartTimeUTC).TotalMinutes
            });
            // The search runs in memory after titles are resolved, so a course title filled in for
            // an untitled event is searchable too; null names count as empty.
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                string text = searchText.ToLower();
                registrations = registrations.Where(r => (r.EventTitle ?? "").ToLower().Contains(text) || (r.LearnerName ?? "").ToLower().Contains(text));
            }
            // Ordered by start time, with ties broken by learner name.
            return registrations.OrderBy(r => r.StartTime).ThenBy(r => r.LearnerName).ToList();
        }

        public int GetEventCountForManager(int managerId, bool allReports, DateTime fromUtc, DateTime toUtc, int locationId, int audienceId, string searchText)
        {
            using (DataContext dc = Database.DataContext())
            {
                return RegistrationsForManager(dc, managerId, allReports, fromUtc, toUtc, locationId, audienceId, searchText).Count;
            }
        }

        /// <summary>
        /// A day of the manager's learners' event schedule: table 0 has TotalCount, FutureEvents and PastEvents (registrations
        /// after and before the day); table 1 a page of the day's registrations (CalendarEventID, EventTitle, LearnerName,
        /// StartTime, Duration in minutes).
        /// </summary>
        public DataSet RetrieveScheduleForManager(int managerId, bool allReports, DateTime dayMin, DateTime dayMax, int locationId, int audienceId, string searchText, bool showPriorDate, int page, int pageSize)
        {
            using (DataContext dc = Database.DataContext())
            {
                var day = RegistrationsForManager(dc, managerId, allReports, dayMin, dayMax, locationId, audienceId, searchText);
                // Both window ends are inclusive, so the future window starts one second after
                // dayMax and the past window ends one second before dayMin; for a day of 00:00:00
                // to 23:59:59, the future count starts at midnight of the next day. dayMax must be
                // before DateTime.MaxValue and dayMin after DateTime.MinValue, or AddSeconds
                // throws.
                int future = RegistrationsForManager(dc, managerId, allReports, dayMax.AddSeconds(1), DateTime.MaxValue, locationId, audienceId, searchText).Count;
                int past = RegistrationsForManager(dc, managerId, allReports, DateTime.MinValue, dayMin.AddSeconds(-1), locationId, audienceId, searchText).Count;
                var summary = new DataTable("Summary");
                summary.Columns.Add("TotalCount", typeof(int));
                summary.Columns.Add("FutureEvents", typeof(int));
                summary.Columns.Add("PastEvents", typeof(int));
                // TotalCount is the whole day's count, taken before paging.
                summary.Rows.Add(day.Count, future, past);
                var ds = new DataSet();
                ds.Tables.Add(summary);
                // Paging is 1-based, with page clamped to at least 1: page 2 of size 10 gives the
                // day's entries 11 to 20, and a pageSize of 0 gives an empty table.
                ds.Tables.Add(DataTables.Make("Registrations", day.Skip((Math.Max(page, 1) - 1) * pageSize).Take(pageSize),
                    DataTables.Col<Registration>("CalendarEventID", r => r.CalendarEventID), DataTables.Col<Registration>("EventTitle", r => r.EventTitle),
                    DataTables.Col<Registration>("LearnerName", r => r.LearnerName), DataTables.Col<Registration>("StartTime", r => r.StartTime),
                    DataTables.Col<Registration>("Duration", r => r.Duration)));
                return ds;
            }
        }
    }

    public partial class CompanyLocations
    {
        public class Location
        {
            public int? ID;
            public string Name;
        }

        /// <summary>The company's locations by name (with "all locations", -1, first when asked).</summary>
        public static List<Location> RetrieveAll(bool includeAllOption, bool includeUnknown)
        {
            using (DataContext dc = Database.DataContext())
            {
                var list = new List<Location>();
                if (includeAllOption)
                {
                    // The "all" entry leads with ID -1 and the "unknown" entry trails with ID
                    // -9999, around the real locations sorted by name. Both names come from global
                    // resources.
                    list.Add(new Location { ID = -1, Name = DataUtils.GetGlobalResource("AllLocations") });
                }
                // ToList runs the sorted query first, so the projection into Location happens in
                // memory.
                list.AddRange(dc.CompanyLocations.OrderBy(l => l.Name).ToList().Select(l => new Location { ID = l.ID, Name = l.Name }));
                if (includeUnknown)
                {
                    list.Add(new Location { ID = -9999, Name = DataUtils.GetGlobalResource("Unknown") });
                }
                return list;
            }
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    public class Audience_RetrieveAllForManagerResult
    {
        public int? AudienceID;
        public string Name;
    }

    public partial class DataContext
    {
        /// <summary>The audiences that the manager's learners belong to.</summary>
        public List<Audience_RetrieveAllForManagerResult> Audience_RetrieveAllForManager(int managerId)
        {
            // Takes the reports that Reports returns with false, collects their distinct audience
            // ids, then loads those audiences sorted by name. A manager with no reports gets an
            // empty list.
            var learnerIds = UserManagers.Reports(this, managerId, false).Select(u => u.ID).ToList();
            var audienceIds = UserAudiences.Where(ua => learnerIds.Contains(ua.UserID)).Select(ua => ua.AudienceID).Distinct().ToList();
            return Audiences.Where(a => audienceIds.Contains(a.ID)).OrderBy(a => a.Name).ToList()
                .Select(a => new Audience_RetrieveAllForManagerResult { AudienceID = a.ID, Name = a.Name }).ToList();
        }
    }
}
