/*
 * Serves a learner's view of one course: wish-list rows, requests for a completion notification,
 * the learner's status on each prerequisite, the coming schedule, and the lists of rated
 * evaluations. Each method opens its own DataContext. Reads materialise their rows with ToList
 * before the context is disposed, then turn them into a DataSet through DataTables.Make or a
 * hand-built DataTable. RetrievePreReqStatusForUser and RetrieveFutureCourseSchedule read the
 * instance's ID, so it must be set before they are called. The prerequisite status strings follow
 * the code that LearningPlanUtils.GetTrainingCourseStatus reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class TrainingCourse
    {
        /// <summary>The learner's wish-list entry for the course (one row when the course is on the list).</summary>
        public DataSet RetrieveSubscription(int trainingCourseId, int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // ToList runs the query while the context is still open; the table is empty when
                // the course is not on the learner's list.
                var rows = dc.TrainingCourseSubscriptions.Where(s => s.TrainingCourseID == trainingCourseId && s.UserID == userId).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Subscriptions", rows, DataTables.Col<TrainingCourseSubscription>("ID", s => s.ID),
                    DataTables.Col<TrainingCourseSubscription>("TrainingCourseID", s => s.TrainingCourseID), DataTables.Col<TrainingCourseSubscription>("UserID", s => s.UserID),
                    DataTables.Col<TrainingCourseSubscription>("DateCreated", s => s.DateCreated)));
                return ds;
            }
        }

        public void AddSubscription(int trainingCourseId, int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The existence check makes the call idempotent: calling it twice for the same
                // course and user leaves one row, and the second call submits nothing.
                if (!dc.TrainingCourseSubscriptions.Any(s => s.TrainingCourseID == trainingCourseId && s.UserID == userId))
                {
                    dc.TrainingCourseSubscriptions.InsertOnSubmit(new TrainingCourseSubscription { TrainingCourseID = trainingCourseId, UserID = userId, DateCreated = DateTime.UtcNow });
                    dc.SubmitChanges();
                }
            }
        }

        /// <summary>Records that the learner asks to hear when the course is scheduled or completed (its completion notification).</summary>
        public void TrackSubscription(int trainingCourseId, int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Same check-then-insert as AddSubscription, but on the completion notification
                // table; a repeated request adds nothing.
                if (!dc.TrainingCourseCompletionNotifications.Any(n => n.TrainingCourseID == trainingCourseId && n.UserID == userId))
                {
                    dc.TrainingCourseCompletionNotifications.InsertOnSubmit(new TrainingCourseCompletionNotification { TrainingCourseID = trainingCourseId, UserID = userId });
                    dc.SubmitChanges();
                }
            }
        }

        public void DeleteSubscription(int trainingCourseId, int userId)
        {
            // DeleteSubscriptions takes the user first, so the arguments are passed in that order.
            DeleteSubscriptions(userId, trainingCourseId);
        }

        public void DeleteSubscriptions(int userId, int trainingCourseId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Removes every matching wish-list row; when none matches, SubmitChanges has
                // nothing to send.
                dc.TrainingCourseSubscriptions.DeleteAllOnSubmit(dc.TrainingCourseSubscriptions.Where(s => s.TrainingCourseID == trainingCourseId && s.UserID == userId));
                dc.SubmitChanges();
            }
        }

        /// <summary>The signed-in learner's status of each prerequisite of the course (ID, Title, Status: "1..." when completed).</summary>
        public DataSet RetrievePreReqStatusForUser()
        {
            int userId = CurrentUserID;
            int courseId = ID;
            using (DataContext dc = Database.DataContext())
            {
                // Joins the prerequisite links to their courses so each row carries the
                // prerequisite's ID and Title; a course without prerequisites gives an empty
                // table.
                var prereqs = (from p in dc.TrainingCoursePrerequisites
                               join tc in dc.TrainingCourses on p.PrerequisiteTrainingCourseID equals tc.ID
                               where p.TrainingCourseID == courseId
                               select tc).ToList();
                var ids = prereqs.Select(p => p.ID).ToList();
                // Loads the learner's completions for all prerequisites in one query; the Status
                // column then picks per course in memory.
                var statuses = dc.TrainingCourseCompletions.Where(c => c.UserID == userId && ids.Contains(c.TrainingCourseID)).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("PreReqs", prereqs, DataTables.Col<Entities.TrainingCourse>("ID", p => p.ID), DataTables.Col<Entities.TrainingCourse>("Title", p => p.Title),
                    DataTables.Col<Entities.TrainingCourse>("Status", p =>
                    {
                        // Only the completion with the latest DateCompleted counts, so an older
                        // pass is hidden by a later record with another status.
                        var latest = statuses.Where(s => s.TrainingCourseID == p.ID).OrderByDescending(s => s.DateCompleted).FirstOrDefault();
                        if (latest == null)
                        {
                            return "0";
                        }
                        // The code is a done flag followed by the status id: a latest record with
                        // status id N gives "1N" when N is the Complete or Passed value and "0N"
                        // otherwise, while no record gives a bare "0".
                        bool done = latest.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || latest.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed;
                        return (done ? "1" : "0") + latest.TrainingCourseCompletionStatusID;
                    })));
                return ds;
            }
        }

        /// <summary>The course's coming events (CalendarEventID, StartTime, HideFromSelfServiceCenter), soonest first, at most maxRows.</summary>
        public DataSet RetrieveFutureCourseSchedule(int userId, int maxRows)
        {
            int courseId = ID;
            DateTime now = DateTime.UtcNow;
            using (DataContext dc = Database.DataContext())
            {
                // Keeps this course's events that are not cancelled, have no parent event and
                // start after the current UTC time, soonest first; maxRows caps the count, so 0
                // yields an empty table.
                var events = dc.CalendarEvents.Where(e => e.TrainingCourseID == courseId && !e.Cancelled && e.ParentID == null && e.StartTimeUTC > now)
                    .OrderBy(e => e.StartTimeUTC).Take(maxRows).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Schedule", events, DataTables.Col<CalendarEvent>("CalendarEventID", e => e.ID),
                    DataTables.Col<CalendarEvent>("StartTime", e => e.StartTimeUTC), DataTables.Col<CalendarEvent>("HideFromSelfServiceCenter", e => false)));
                return ds;
            }
        }

        /// <summary>
        /// The course's latest submitted ratings with comments: table 0 (ActivityType 4, UserID, Social_IsAnonymous, ActivityTime,
        /// FormatValues: name, course, prefix, number, rating, comment, publish date, separated by char 3), table 1 their count.
        /// </summary>
        public DataSet RetrieveFeedback(int userId, int trainingCourseId, int numDesiredItems)
        {
            return Feedback(trainingCourseId, numDesiredItems, false);
        }

        /// <summary>Like RetrieveFeedback, for the instructors' ratings (FormatValues: name, course, prefix, number, rating, comment, instructor).</summary>
        public DataSet RetrieveInstructorFeedback(int userId, int trainingCourseId, int numDesiredItems)
        {
            return Feedback(trainingCourseId, numDesiredItems, true);
        }

        private static DataSet Feedback(int trainingCourseId, int numDesiredItems, bool instructor)
        {
            char separator = Convert.ToChar(3);
            using (DataContext dc = Database.DataContext())
            {
                // First throws when no course has the id, before any feedback is read.
                var course = dc.TrainingCourses.First(c => c.ID == trainingCourseId);
                var query = from e in dc.EvaluationSubmissions
                            join u in dc.DataImportUsers on e.UserID equals u.ID
                            where e.CourseID == trainingCourseId && !e.IsTodo && !e.IsDeleted && (instructor ? e.InstructorRating != null : e.Rating != null)
                            select new { e, u };
                // The count is taken before Take, so table 1 holds every match: with 12 matching
                // submissions and numDesiredItems 5, table 0 has the 5 newest rows and Count is
                // 12.
                int count = query.Count();
                var rows = query.OrderByDescending(x => x.e.Date).Take(numDesiredItems).ToList();
                var table = new DataTable("Feedback");
                foreach (string column in new[] { "ActivityType", "UserID", "Social_IsAnonymous", "ActivityTime", "FormatValues" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (var x in rows)
                {
                    var user = new User();
                    // The anonymity flag comes from one User lookup per listed submission.
                    bool anonymous = User.Get(x.u.ID, true).Social_IsAnonymous;
                    // Missing name parts become empty and Trim drops the stray space, so a user
                    // with neither part gives an empty name.
                    string name = ((x.u.FirstName ?? "") + " " + (x.u.LastName ?? "")).Trim();
                    // Seven values in both cases; the learner list ends with the submission date
                    // as yyyy-MM-ddTHH:mm:ss, the instructor list with an empty value.
                    string[] values = instructor
                        ? new[] { name, course.Title, course.Prefix, course.Number.ToString(), x.e.InstructorRating.ToString(), x.e.Comments ?? "", "" }
                        : new[] { name, course.Title, course.Prefix, course.Number.ToString(), x.e.Rating.ToString(), x.e.Comments ?? "", x.e.Date.ToString("yyyy-MM-ddTHH:mm:ss") };
                    table.Rows.Add(4, x.u.ID, anonymous, x.e.Date, string.Join(separator.ToString(), values));
                }
                var countTable = new DataTable("Count");
                countTable.Columns.Add("Count", typeof(int));
                countTable.Rows.Add(count);
                var ds = new DataSet();
                ds.Tables.Add(table);
                ds.Tables.Add(countTable);
                return ds;
            }
        }
    }

    /// <summary>
    /// Its values 100 to 104 are the codes that LearningPlanUtils.GetTrainingCourseStatus maps to
    /// the Started, Completed, Passed, Incomplete and Suspended labels.
    /// </summary>
    public enum TrainingCourseCompletionStatuses
    {
        Started = 100,
        Completed = 101,
        Passed = 102,
        Incomplete = 103,
        Suspended = 104
    }
}
