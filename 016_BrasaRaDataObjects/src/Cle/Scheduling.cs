/*
 * Builds the reports behind course scheduling and attendance, the lists for narrowing courses, and
 * the checks on who may work on a course's events. Both CourseQueries reports narrow the courses
 * through FilteredCourses. They load the matching events, wish-list entries, plan subscriptions or
 * registrations in a few queries, then count per course, location or event in memory and copy the
 * counts into DataTables. RetrieveTrainingCourseFilters collects the matching course IDs once and
 * hands each joined list to FilterTable, which groups it into choices with course counts.
 * CheckUserAccessForCalendarEvent resolves the event's course and defers to
 * CheckUserAccessForTrainingCourse.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class DataFrameworkTraining
    {
        public partial class CourseQueries
        {
            /// <summary>
            /// One learner's interest in a course, with that learner's office location, so that
            /// wish-list entries and plan subscriptions share one shape and are counted the same
            /// way.
            /// </summary>
            private class Demand
            {
                public int TrainingCourseID;
                public int UserID;
                /// <summary>
                /// Taken from the learner's imported user row; null or blank values are dropped
                /// from the per-location rows but still count in the per-course totals.
                /// </summary>
                public string Location;
            }

            /// <summary>
            /// The instructor-led courses (of the sponsor, audience, credit or plan when one is chosen, i.e. above 0) with their
            /// demand, both tables ordered by course. Table 0, one row per course: TrainingCourseID, CourseTitle, IsAssessment,
            /// ElearningCourse, InstructorLed, EventCount (upcoming online events), WishListCount (wish-list entries),
            /// LPSubscriptionCount (learners subscribed to a plan holding the course), RequestCount (the two together),
            /// LocationRequests and Details (left for the page to fill). Table 1, one row per course and office location
            /// (only the location asked for, when one is): RequestLocation, EventCount (upcoming classroom events there),
            /// and the wish-list entries and plan subscriptions of the learners who work there.
            /// </summary>
            public DataSet RetrieveSchedulingData(string location, int departmentID, int audienceID, int creditID, int learningPlanID)
            {
                using (DataContext dc = Database.DataContext())
                {
                    // The rows are only read, never changed and submitted, so the context keeps no
                    // tracking state for them.
                    dc.ObjectTrackingEnabled = false;
                    // InstructorLed is compared with true, so a course whose flag is null counts
                    // as not instructor-led; ToList runs the query once, so the ids and the row
                    // loop share one snapshot.
                    var courses = FilteredCourses(dc, departmentID, audienceID, creditID, learningPlanID).Where(c => c.InstructorLed == true).OrderBy(c => c.ID).ToList();
                    List<int> ids = courses.Select(c => c.ID).ToList();
                    // Taken once so that every event is compared against the same instant, in UTC
                    // like StartTimeUTC.
                    DateTime now = DateTime.UtcNow;

                    // Only first sessions (ParentID null) that are not cancelled, belong to a
                    // listed course and start now or later; later sessions of a multi-session
                    // event are not counted separately.
                    var events = (from e in dc.CalendarEvents
                                  where e.TrainingCourseID != null && ids.Contains(e.TrainingCourseID.Value) && !e.Cancelled && e.ParentID == null && e.StartTimeUTC >= now
                                  select new { TrainingCourseID = e.TrainingCourseID.Value, e.VirtualMeetingEnabled, e.PhysicalMeetingEnabled, Location = e.TrainingRoom.CompanyLocation.Name }).ToList();
                    // An inner join, so an entry whose user has no imported row is dropped;
                    // entries are not deduplicated, unlike plan subscriptions.
                    var wishes = (from s in dc.TrainingCourseSubscriptions
                                  join u in dc.DataImportUsers on s.UserID equals u.ID
                                  where ids.Contains(s.TrainingCourseID)
                                  select new Demand { TrainingCourseID = s.TrainingCourseID, UserID = s.UserID, Location = u.Location }).ToList();
                    // A learner subscribed to several plans that hold the same course gets one row
                    // per plan; the in-memory GroupBy keeps the first, so each learner counts once
                    // per course. Example: user 7 subscribed to plans 3 and 5, both holding course
                    // 12, gives two rows, which become one.
                    var planSubscriptions = (from lc in dc.LearningPlanCourses
                                             join eu in dc.LearningPlanEnrolledUsers on lc.LearningPlanID equals eu.LearningPlanID
                                             join u in dc.DataImportUsers on eu.UserID equals u.ID
                                             where ids.Contains(lc.TrainingCourseID) && eu.Subscribed
                                             select new Demand { TrainingCourseID = lc.TrainingCourseID, UserID = eu.UserID, Location = u.Location }).ToList()
                                             .GroupBy(d => new { d.TrainingCourseID, d.UserID }).Select(g => g.First()).ToList();

                    // Column order must match the argument order of the Rows.Add call in the loop.
                    var main = new DataTable("SchedulingData");
                    main.Columns.Add("TrainingCourseID", typeof(int));
                    main.Columns.Add("CourseTitle", typeof(string));
                    main.Columns.Add("IsAssessment", typeof(bool));
                    main.Columns.Add("ElearningCourse", typeof(bool));
                    main.Columns.Add("InstructorLed", typeof(bool));
                    main.Columns.Add("EventCount", typeof(int));
                    main.Columns.Add("WishListCount", typeof(int));
                    main.Columns.Add("LPSubscriptionCount", typeof(int));
                    main.Columns.Add("RequestCount", typeof(int));
                    main.Columns.Add("LocationRequests", typeof(int));
                    main.Columns.Add("Details", typeof(string));

                    var byLocation = new DataTable("SchedulingDataByLocation");
                    byLocation.Columns.Add("TrainingCourseID", typeof(int));
                    byLocation.Columns.Add("CourseTitle", typeof(string));
                    byLocation.Columns.Add("RequestLocation", typeof(string));
                    byLocation.Columns.Add("EventCount", typeof(int));
                    byLocation.Columns.Add("WishListCount", typeof(int));
                    byLocation.Columns.Add("LPSubscriptionCount", typeof(int));

                    foreach (var course in courses)
                    {
                        // Each count scans the whole in-memory list, so the work grows with
                        // courses times entries.
                        int wishCount = wishes.Count(w => w.TrainingCourseID == course.ID);
                        int planCount = planSubscriptions.Count(p => p.TrainingCourseID == course.ID);
                        // EventCount here counts only events with virtual meetings enabled, so a
                        // hybrid event also shows up in the per-location counts. RequestCount adds
                        // the two counts, so a learner who is on the wish list and in a plan
                        // counts twice: 4 wishes and 3 plan subscriptions give 7.
                        main.Rows.Add(course.ID, course.Title, course.IsAssessment, course.ELearningContent, course.InstructorLed == true,
                            events.Count(e => e.TrainingCourseID == course.ID && e.VirtualMeetingEnabled), wishCount, planCount, wishCount + planCount, 0, "");

                        // The location names are the physical events' locations plus the learners'
                        // locations. Blanks are dropped, and when a location is given only that
                        // one is kept, ignoring case. Duplicates are removed ignoring case,
                        // keeping the first spelling seen, and the list is sorted. Example:
                        // "Boston", "boston" and "Denver" give "Boston" and "Denver".
                        var locations = events.Where(e => e.TrainingCourseID == course.ID && e.PhysicalMeetingEnabled).Select(e => e.Location)
                            .Concat(wishes.Where(w => w.TrainingCourseID == course.ID).Select(w => w.Location))
                            .Concat(planSubscriptions.Where(p => p.TrainingCourseID == course.ID).Select(p => p.Location))
                            .Where(l => !string.IsNullOrWhiteSpace(l) && (string.IsNullOrEmpty(location) || l.Equals(location, StringComparison.OrdinalIgnoreCase)))
                            .Distinct(StringComparer.OrdinalIgnoreCase).OrderBy(l => l).ToList();
                        // Counts compare ignoring case, so entries spelled "boston" fall under the
                        // "Boston" row; a null location never matches.
                        foreach (string place in locations)
                        {
                            byLocation.Rows.Add(course.ID, course.Title, place,
                                events.Count(e => e.TrainingCourseID == course.ID && e.PhysicalMeetingEnabled && place.Equals(e.Location, StringComparison.OrdinalIgnoreCase)),
                                wishes.Count(w => w.TrainingCourseID == course.ID && place.Equals(w.Location, StringComparison.OrdinalIgnoreCase)),
                                planSubscriptions.Count(p => p.TrainingCourseID == course.ID && place.Equals(p.Location, StringComparison.OrdinalIgnoreCase)));
                        }
                    }

                    var ds = new DataSet();
                    ds.Tables.Add(main);
                    ds.Tables.Add(byLocation);
                    return ds;
                }
            }

            /// <summary>
            /// The events (first sessions, not cancelled) starting on or after the date whose registrations fill at most the
            /// percentage of their seats, at the location when one is given ("online" for online events), of the chosen
            /// courses: CalendarEventID, TrainingCourseID, CourseTitle, IsAssessment, ElearningCourse, InstructorLed,
            /// StartTime (UTC), Location, Registered, Capacity, PercentFull and NumEvents (the course's events still to come).
            /// </summary>
            public DataSet RetrieveAttendanceData(DateTime fromDateUtc, int maximumPercentFull, string location, int departmentID, int audienceID, int creditID, int learningPlanID)
            {
                using (DataContext dc = Database.DataContext())
                {
                    dc.ObjectTrackingEnabled = false;
                    // Unlike the scheduling report, courses are not limited to instructor-led
                    // ones.
                    var courses = FilteredCourses(dc, departmentID, audienceID, creditID, learningPlanID).ToList();
                    List<int> ids = courses.Select(c => c.ID).ToList();
                    // Used only for NumEvents; the events themselves are bounded by fromDateUtc.
                    DateTime now = DateTime.UtcNow;
                    // When fromDateUtc lies in the past, events that have already started are
                    // listed too.
                    var events = (from e in dc.CalendarEvents
                                  where e.TrainingCourseID != null && ids.Contains(e.TrainingCourseID.Value) && !e.Cancelled && e.ParentID == null && e.StartTimeUTC >= fromDateUtc
                                  select new
                                  {
                                      e.ID, TrainingCourseID = e.TrainingCourseID.Value, e.StartTimeUTC, e.PhysicalMeetingEnabled, e.VirtualMeetingEnabled,
                                      e.SeatingCapacity, e.VirtualMeetingCapacity, Location = e.TrainingRoom.CompanyLocation.Name
                                  }).ToList();
                    List<int> eventIds = events.Select(e => e.ID).ToList();
                    // Counts registrants with completion status 2 who are not on standby, grouped
                    // per event in the database; an event with no such registrant has no group and
                    // reads as 0 below through FirstOrDefault.
                    var registered = dc.TrainingCourseScheduleRegistrants.Where(r => eventIds.Contains(r.CalendarEventID) && r.CourseCompletionStatusID == 2 && !r.OnStandBy)
                        .GroupBy(r => r.CalendarEventID).Select(g => new { CalendarEventID = g.Key, Count = g.Count() }).ToList();

                    var table = new DataTable("AttendanceData");
                    table.Columns.Add("CalendarEventID", typeof(int));
                    table.Columns.Add("TrainingCourseID", typeof(int));
                    table.Columns.Add("CourseTitle", typeof(string));
                    table.Columns.Add("IsAssessment", typeof(bool));
                    table.Columns.Add("ElearningCourse", typeof(bool));
                    table.Columns.Add("InstructorLed", typeof(bool));
                    table.Columns.Add("StartTime", typeof(DateTime));
                    table.Columns.Add("Location", typeof(string));
                    table.Columns.Add("Registered", typeof(int));
                    table.Columns.Add("Capacity", typeof(int));
                    table.Columns.Add("PercentFull", typeof(int));
                    table.Columns.Add("NumEvents", typeof(int));

                    // Rows come out in start-time order.
                    foreach (var e in events.OrderBy(e => e.StartTimeUTC))
                    {
                        // A physical or hybrid event shows its room's location name, or "" when
                        // that is null; a purely virtual event shows TrainingRooms.Online.
                        string place = e.PhysicalMeetingEnabled ? e.Location ?? "" : TrainingRooms.Online;
                        // With a location given, an event is kept when its shown place matches, or
                        // when it is virtual and the location asked for is online. So a hybrid
                        // event in Denver matches both "Denver" and online, and still shows
                        // "Denver".
                        if (!string.IsNullOrEmpty(location) && !(place.Equals(location, StringComparison.OrdinalIgnoreCase)
                            || (e.VirtualMeetingEnabled && location.Equals(TrainingRooms.Online, StringComparison.OrdinalIgnoreCase))))
                        {
                            continue;
                        }
                        // Adds the capacity of each enabled mode: 20 seats plus 30 virtual places
                        // give 50.
                        int capacity = (e.PhysicalMeetingEnabled ? e.SeatingCapacity : 0) + (e.VirtualMeetingEnabled ? e.VirtualMeetingCapacity : 0);
                        int count = registered.Where(r => r.CalendarEventID == e.ID).Select(r => r.Count).FirstOrDefault();
                        // Integer division rounds down: 7 registered of 50 gives 14. Zero capacity
                        // gives 0 instead of dividing by zero, so such events pass any threshold
                        // of 0 or more.
                        int percent = capacity > 0 ? count * 100 / capacity : 0;
                        // Events exactly at the threshold are kept: with a maximum of 50, 25 of 50
                        // stays.
                        if (percent > maximumPercentFull)
                        {
                            continue;
                        }
                        // The event was loaded only for ids taken from courses, so a match exists.
                        var course = courses.First(c => c.ID == e.TrainingCourseID);
                        // NumEvents counts the loaded events of the same course starting at or
                        // after now. They are still bounded below by fromDateUtc and limited to
                        // first sessions, but the location and percentage filters do not apply.
                        table.Rows.Add(e.ID, course.ID, course.Title, course.IsAssessment, course.ELearningContent, course.InstructorLed == true, e.StartTimeUTC, place, count, capacity, percent,
                            events.Count(o => o.TrainingCourseID == e.TrainingCourseID && o.StartTimeUTC >= now));
                    }
                    var ds = new DataSet();
                    ds.Tables.Add(table);
                    return ds;
                }
            }

            /// <summary>The active courses, narrowed to a sponsor, audience, credit or learning plan when its id is above 0.</summary>
            private static IQueryable<Entities.TrainingCourse> FilteredCourses(DataContext dc, int departmentID, int audienceID, int creditID, int learningPlanID)
            {
                IQueryable<Entities.TrainingCourse> courses = dc.TrainingCourses.Where(c => c.IsActive && !c.Deleted);
                // The filters combine with AND; an id of 0 or below leaves that filter off. Each
                // one adds an existence test against its link table.
                if (departmentID > 0)
                {
                    courses = courses.Where(c => dc.TrainingCourseDepartments.Any(d => d.TrainingCourseID == c.ID && d.DepartmentID == departmentID));
                }
                if (audienceID > 0)
                {
                    courses = courses.Where(c => dc.TrainingCourseAudiences.Any(a => a.TrainingCourseID == c.ID && a.AudienceID == audienceID));
                }
                if (creditID > 0)
                {
                    courses = courses.Where(c => dc.TrainingCourseCredits.Any(cr => cr.TrainingCourseID == c.ID && cr.CreditID == creditID));
                }
                if (learningPlanID > 0)
                {
                    courses = courses.Where(c => dc.LearningPlanCourses.Any(p => p.TrainingCourseID == c.ID && p.LearningPlanID == learningPlanID));
                }
                return courses;
            }
        }
    }

    public partial class TrainingCourses
    {
        /// <summary>
        /// The ways to narrow the course list, one table each (Audience, Credit, Department, Learning Plan), each row a choice
        /// with FilterType, ID, Name and Count (its courses). eLearning: only e-learning courses when true, none of them when
        /// false, any when null; activeOnly: only active courses when true. Choices with no course are left out.
        /// </summary>
        public DataSet RetrieveTrainingCourseFilters(SqlBoolean eLearning, SqlBoolean activeOnly)
        {
            using (DataContext dc = Database.DataContext())
            {
                dc.ObjectTrackingEnabled = false;
                IQueryable<Entities.TrainingCourse> query = dc.TrainingCourses.Where(c => !c.Deleted);
                // A null or false activeOnly keeps both active and inactive courses, since IsTrue
                // is false for Null.
                if (activeOnly.IsTrue)
                {
                    query = query.Where(c => c.IsActive);
                }
                // A null eLearning leaves the filter off; the value is copied into a plain bool
                // for the query to capture.
                if (!eLearning.IsNull)
                {
                    bool value = eLearning.Value;
                    query = query.Where(c => c.ELearningContent == value);
                }
                // Fetched once and reused by all four lists below.
                List<int> ids = query.Select(c => c.ID).ToList();

                var ds = new DataSet();
                // Each list joins the choice table to its course link table, limited to the
                // matching courses, then is reshaped in memory into (ID, Name, course ID) tuples;
                // a choice with no matching course yields no rows and so no entry.
                ds.Tables.Add(FilterTable("Audience", (from a in dc.Audiences
                                                       join tca in dc.TrainingCourseAudiences on a.ID equals tca.AudienceID
                                                       where ids.Contains(tca.TrainingCourseID)
                                                       select new { a.ID, a.Name, tca.TrainingCourseID }).ToList().Select(r => Tuple.Create(r.ID, r.Name, r.TrainingCourseID))));
                ds.Tables.Add(FilterTable("Credit", (from cr in dc.RegulatoryAgencyCredits
                                                     join tcc in dc.TrainingCourseCredits on cr.ID equals tcc.CreditID
                                                     where ids.Contains(tcc.TrainingCourseID)
                                                     select new { cr.ID, cr.Name, tcc.TrainingCourseID }).ToList().Select(r => Tuple.Create(r.ID, r.Name, r.TrainingCourseID))));
                ds.Tables.Add(FilterTable("Department", (from d in dc.Departments
                                                         join tcd in dc.TrainingCourseDepartments on d.ID equals tcd.DepartmentID
                                                         where ids.Contains(tcd.TrainingCourseID)
                                                         select new { d.ID, d.Name, tcd.TrainingCourseID }).ToList().Select(r => Tuple.Create(r.ID, r.Name, r.TrainingCourseID))));
                // Personal learning plans are left out.
                ds.Tables.Add(FilterTable("Learning Plan", (from lp in dc.LearningPlans
                                                            join lpc in dc.LearningPlanCourses on lp.ID equals lpc.LearningPlanID
                                                            where ids.Contains(lpc.TrainingCourseID) && !lp.IsPersonal
                                                            select new { lp.ID, lp.Name, lpc.TrainingCourseID }).ToList().Select(r => Tuple.Create(r.ID, r.Name, r.TrainingCourseID))));
                return ds;
            }
        }

        /// <summary>
        /// Groups the tuples by ID and name, orders them by name, and counts distinct courses so
        /// that repeated link rows do not inflate Count. Example: audience 4 "Nurses" linked to
        /// courses 10, 10 and 11 gives Count 2.
        /// </summary>
        private static DataTable FilterTable(string filterType, IEnumerable<Tuple<int, string, int>> rows)
        {
            var table = new DataTable(filterType);
            table.Columns.Add("FilterType", typeof(string));
            table.Columns.Add("ID", typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(int));
            foreach (var group in rows.GroupBy(r => new { r.Item1, r.Item2 }).OrderBy(g => g.Key.Item2))
            {
                table.Rows.Add(filterType, group.Key.Item1, group.Key.Item2, group.Select(r => r.Item3).Distinct().Count());
            }
            return table;
        }
    }

    public partial class Departments
    {
        /// <summary>Whether the signed-in user may work on the course's events: administrators and training staff may, for a course that exists.</summary>
        public bool CheckUserAccessForTrainingCourse(int trainingCourseId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // && stops early, so the role checks run only for an existing course; the roles
                // checked are not tied to the course, so an administrator or training user passes
                // for every existing course.
                return dc.TrainingCourses.Any(c => c.ID == trainingCourseId) && (UserRole.userIsAdministrator() || UserRole.userIsTraining());
            }
        }

        /// <summary>Whether the signed-in user may work on the event (see CheckUserAccessForTrainingCourse).</summary>
        public bool CheckUserAccessForCalendarEvent(int calendarEventId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // A missing event and an event without a course both give null, and so false.
                int? courseId = dc.CalendarEvents.Where(e => e.ID == calendarEventId).Select(e => e.TrainingCourseID).FirstOrDefault();
                // The course check opens a second context while this one is still open.
                return courseId.HasValue && CheckUserAccessForTrainingCourse(courseId.Value);
            }
        }
    }
}
