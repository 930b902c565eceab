/*
 * Reads a learner's transcript and event registrations for display, and tells whether one user
 * sits above another in the management chain. GetCourses and GetEvents follow one pattern. Each
 * resolves the user (id 0 means the signed-in user), builds a query over that user's rows and
 * narrows it by status or period, type and search text. It then sorts and pages in the database,
 * and projects the fetched page into CourseInfo-based objects whose dates are formatted in the
 * user's own time zone. IsManagerForUser follows DirectManagerID links upward, one query per step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class User
    {
        /// <summary>
        /// AnyTime adds no time filter in GetEvents. From keeps events not yet ended or already
        /// attended. Future keeps events not yet started.
        /// </summary>
        public enum EventPeriodFilter
        {
            AnyTime = 0,
            From = 1,
            Future = 2
        }

        /// <summary>
        /// Shared by UserCourse and UserEvent, filled from the course row's id, prefix, number and
        /// title.
        /// </summary>
        public class CourseInfo
        {
            public int Id;
            public string Prefix;
            public int Number;
            public string Title;
        }

        /// <summary>A course in a learner's transcript: its last completion status.</summary>
        public class UserCourse
        {
            public CourseInfo Course;
            public int StatusId;
            public string Status;
            public DateTime? DateCompleted;
            public string DateCompletedLocalized;
            public decimal? Score;
            /// <summary>
            /// Set in GetCourses from the course flags. Assessment wins as "a"; otherwise a course
            /// that is both instructor-led and e-learning is "b", e-learning only is "v", and
            /// anything else is "i".
            /// </summary>
            public string TypeId;
        }

        /// <summary>An event a learner is registered for.</summary>
        public class UserEvent
        {
            public int Id;
            public CourseInfo Course;
            public DateTime StartTime;
            public DateTime EndTime;
            public string TimeStringLocalized;
            public string Location;
            public bool Attended;
            public bool OnStandBy;
            public bool OnVirtualRoster;
        }

        /// <summary>
        /// The courses the user started or completed (status 2: completed, 1: in progress, 0: all), searched by title,
        /// sorted by completion date ("c") or title ("t"), 20 to a page. Types: 1 instructor-led, 2 e-learning, 4 assessment.
        /// </summary>
        public static List<UserCourse> GetCourses(int id, string searchText = "", string sort = "c", string order = "desc", int page = 1, List<int> types = null, int status = 2)
        {
            // Get returns a User object even when no row matches, so an unknown id gives an object
            // to read rather than a null.
            User user = id == 0 ? GetCurrentUser(true) : Get(id, true);
            int userId = user.ID;
            using (DataContext dc = Database.DataContext())
            {
                var completions = from c in dc.TrainingCourseCompletions
                                  join tc in dc.TrainingCourses on c.TrainingCourseID equals tc.ID
                                  join s in dc.TrainingCourseCompletionStatuses on c.TrainingCourseCompletionStatusID equals s.ID
                                  where c.UserID == userId
                                  select new { c, tc, s };
                // Any status other than 1 or 2, such as 0, applies no status filter. Status 2
                // keeps only the Complete and Passed statuses, and status 1 keeps every other
                // status.
                if (status == 2)
                {
                    completions = completions.Where(x => x.c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || x.c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed);
                }
                else if (status == 1)
                {
                    completions = completions.Where(x => x.c.TrainingCourseCompletionStatusID != (int)TrainingCourseCompletion.CompletionStatus.Complete && x.c.TrainingCourseCompletionStatusID != (int)TrainingCourseCompletion.CompletionStatus.Passed);
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    // Matches the title or the prefix, ignoring case because both sides are
                    // lowercased.
                    completions = completions.Where(x => x.tc.Title.ToLower().Contains(text) || x.tc.Prefix.ToLower().Contains(text));
                }
                // The requested types are OR-ed, so a course is kept if it matches any of them:
                // [1, 4] keeps instructor-led courses and assessments. A list holding none of the
                // three type values leaves all flags false and returns no courses. A null or empty
                // list applies no type filter.
                if (types != null && types.Count > 0)
                {
                    bool instructorLed = types.Contains((int)TrainingCourse.TrainingCourseType.InstructorLed);
                    bool eLearning = types.Contains((int)TrainingCourse.TrainingCourseType.ELearning);
                    bool assessment = types.Contains((int)TrainingCourse.TrainingCourseType.Assessment);
                    completions = completions.Where(x => (instructorLed && x.tc.InstructorLed == true) || (eLearning && x.tc.ELearningContent) || (assessment && x.tc.IsAssessment));
                }
                // Any order other than "desc" sorts ascending, and any sort other than "t" sorts
                // by completion date.
                bool descending = order == "desc";
                completions = sort == "t"
                    ? (descending ? completions.OrderByDescending(x => x.tc.Title) : completions.OrderBy(x => x.tc.Title))
                    : (descending ? completions.OrderByDescending(x => x.c.DateCompleted) : completions.OrderBy(x => x.c.DateCompleted));
                SSTimeZone timeZone = user.ssTimeZone;
                // Pages are 20 rows, so page 3 skips 40, and page 0 or below is read as 1. ToList
                // fetches the page before the projection, so the time-zone conversion and date
                // formatting run in memory on at most 20 rows. A course with no completion date
                // gets an empty localized string.
                return completions.Skip((Math.Max(page, 1) - 1) * 20).Take(20).ToList().Select(x => new UserCourse
                {
                    Course = new CourseInfo { Id = x.tc.ID, Prefix = x.tc.Prefix, Number = x.tc.Number, Title = x.tc.Title },
                    StatusId = x.s.ID,
                    Status = x.s.Name,
                    DateCompleted = x.c.DateCompleted,
                    DateCompletedLocalized = x.c.DateCompleted.HasValue ? DataUtils.GetShortMonthDateString(TimeZoneUtils.ToLocalTime(timeZone, x.c.DateCompleted.Value)) : "",
                    Score = x.c.Score,
                    TypeId = x.tc.IsAssessment ? "a" : (x.tc.InstructorLed == true && x.tc.ELearningContent ? "b" : (x.tc.ELearningContent ? "v" : "i"))
                }).ToList();
            }
        }

        /// <summary>The events the user is registered for (all, from now on, or still to start), searched by title, soonest first.</summary>
        public static List<UserEvent> GetEvents(int id, string search, EventPeriodFilter period, int page, int pageSize)
        {
            User user = id == 0 ? GetCurrentUser(true) : Get(id, true);
            int userId = user.ID;
            // Captured once, so every time comparison in the query uses the same instant.
            DateTime now = DateTime.UtcNow;
            using (DataContext dc = Database.DataContext())
            {
                // The cast lets the nullable TrainingCourseID join to the course id; an event with
                // no course never matches and is left out. Cancelled events and registrations
                // marked as event contact are excluded. A registration counts when its completion
                // status id is 2 or it is on standby.
                var events = from r in dc.TrainingCourseScheduleRegistrants
                             join e in dc.CalendarEvents on r.CalendarEventID equals e.ID
                             join tc in dc.TrainingCourses on e.TrainingCourseID equals (int?)tc.ID
                             where r.UserID == userId && !e.Cancelled && !r.IsEventContact && (r.CourseCompletionStatusID == 2 || r.OnStandBy)
                             select new { r, e, tc };
                if (period == EventPeriodFilter.Future)
                {
                    events = events.Where(x => x.e.StartTimeUTC > now);
                }
                else if (period == EventPeriodFilter.From)
                {
                    // Keeps events still running or ahead, plus past ones the user attended.
                    events = events.Where(x => x.e.EndTimeUTC > now || x.r.Attended);
                }
                if (!string.IsNullOrWhiteSpace(search))
                {
                    string text = search.ToLower();
                    // Matches the course title or the event's own title, ignoring case.
                    events = events.Where(x => x.tc.Title.ToLower().Contains(text) || x.e.Title.ToLower().Contains(text));
                }
                // A page size below 1 becomes 1, and the page number is clamped to at least 1 on
                // the next line.
                int size = Math.Max(pageSize, 1);
                // The skip is computed in long and capped at int.MaxValue, so a large page number
                // cannot overflow. Page 3 of size 10 skips 20, while page 1,000,000 of size 10,000
                // would skip 9,999,990,000 and is capped. Events come in order of start time.
                var rows = events.OrderBy(x => x.e.StartTimeUTC).Skip((int)Math.Min((long)(Math.Max(page, 1) - 1) * size, int.MaxValue)).Take(size).ToList();
                // Rooms for the whole page are fetched in one query from the distinct room ids
                // present, rather than one lookup per event.
                var roomIds = rows.Where(x => x.e.TrainingRoomID.HasValue).Select(x => x.e.TrainingRoomID.Value).Distinct().ToList();
                var rooms = dc.TrainingRooms.Where(r => roomIds.Contains(r.ID)).ToList();
                SSTimeZone timeZone = user.ssTimeZone;
                // Location is "Online" when only the virtual meeting is enabled. Otherwise it is
                // the name of the fetched training room, falling back to the event's RoomNumber
                // when the event has no room id or the room was not found. StartTime and EndTime
                // stay in UTC; only TimeStringLocalized is converted to the user's zone.
                return rows.Select(x => new UserEvent
                {
                    Id = x.e.ID,
                    Course = new CourseInfo { Id = x.tc.ID, Prefix = x.tc.Prefix, Number = x.tc.Number, Title = x.tc.Title },
                    StartTime = x.e.StartTimeUTC,
                    EndTime = x.e.EndTimeUTC,
                    TimeStringLocalized = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(timeZone, x.e.StartTimeUTC)),
                    Location = x.e.VirtualMeetingEnabled && !x.e.PhysicalMeetingEnabled ? "Online" : (rooms.Where(r => r.ID == x.e.TrainingRoomID).Select(r => r.Name).FirstOrDefault() ?? x.e.RoomNumber),
                    Attended = x.r.Attended,
                    OnVirtualRoster = x.r.OnVirtualRoster,
                    OnStandBy = x.r.OnStandBy
                }).ToList();
            }
        }
    }

    public partial class UserManagers
    {
        /// <summary>True when the manager is the user's direct manager or above it in the management chain.</summary>
        public bool IsManagerForUser(int managerId, int userId)
        {
            // Each step reads one DirectManagerID. The walk stops at a null or non-positive id, at
            // an id with no user row, or when an id repeats, so a cycle in the data ends with
            // false instead of looping.
            using (DataContext dc = Database.DataContext())
            {
                var seen = new HashSet<int>();
                int? current = dc.DataImportUsers.Where(u => u.ID == userId).Select(u => u.DirectManagerID).FirstOrDefault();
                // Example: user 10 reports to 3, who reports to 7. For manager 7 the loop checks
                // 3, reads 3's manager 7 and returns true. If 3 and 4 manage each other, the
                // second visit to 3 fails seen.Add and the loop exits.
                while (current.HasValue && current.Value > 0 && seen.Add(current.Value))
                {
                    if (current.Value == managerId)
                    {
                        return true;
                    }
                    int next = current.Value;
                    current = dc.DataImportUsers.Where(u => u.ID == next).Select(u => u.DirectManagerID).FirstOrDefault();
                }
                return false;
            }
        }
    }
}
