/*
 * Reads and changes a learner's e-learning state. It returns a course's attachment files together
 * with the signed-in learner's package attempts as a two-table DataSet, the player address for an
 * attempt, and single attempts (read or dropped). It also covers the attempts still open,
 * completion e-mails, a user's office location name and pending evaluations. Each method opens its
 * own DataContext. Where the current learner is used, it comes from User.CurrentUserID before the
 * context opens. Attempts live in Scorm_SS_Completions, and their Dropped flag hides an attempt
 * from the attempt table when asked and from the open-attempts list always.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A course's files and the signed-in learner's attempts of its SCORM packages.</summary>
    public partial class TrainingCourseFileAttachments
    {
        /// <summary>
        /// Set once by the constructor, and every query of Retrieve filters on it.
        /// </summary>
        private readonly int _trainingCourseId;

        public TrainingCourseFileAttachments(int trainingCourseId)
        {
            _trainingCourseId = trainingCourseId;
        }

        /// <summary>
        /// Table 0: the files (ID, FileName, IsScormPackage, PackageNumber, VersionNumber, IsPublic); table 1: the signed-in
        /// learner's attempts (id, training_course_package_number, attempt_id, CompletionStatusID, Status, Completion_Date,
        /// avg_score, TrackScores); dropped attempts are left out when asked.
        /// </summary>
        public DataSet Retrieve(bool skipDropped)
        {
            int userId = User.CurrentUserID;
            using (DataContext dc = Database.DataContext())
            {
                // Files come in PackageNumber order. The attempts below come in no set order.
                var files = dc.TrainingCourseFileAttachments.Where(f => f.TrainingCourseID == _trainingCourseId).OrderBy(f => f.PackageNumber).ToList();
                // The into/DefaultIfEmpty join is a left join: an attempt whose CompletionStatusID
                // has no status row is still listed, with Status "". When skipDropped is false,
                // the Dropped test is short-circuited and every attempt of the learner comes back.
                var attempts = (from a in dc.Scorm_SS_Completions
                                join s in dc.TrainingCourseCompletionStatuses on a.CompletionStatusID equals s.ID into named
                                from s in named.DefaultIfEmpty()
                                where a.training_course_id == _trainingCourseId && a.user_id == userId && (!skipDropped || !a.Dropped)
                                select new { a, Status = s == null ? "" : s.Name }).ToList();
                var ds = new DataSet();
                // Each Col pairs a column name with the getter that fills it, in the order listed.
                ds.Tables.Add(DataTables.Make("Files", files, DataTables.Col<TrainingCourseFileAttachment>("ID", f => f.ID), DataTables.Col<TrainingCourseFileAttachment>("FileName", f => f.FileName),
                    DataTables.Col<TrainingCourseFileAttachment>("IsScormPackage", f => f.IsScormPackage), DataTables.Col<TrainingCourseFileAttachment>("PackageNumber", f => f.PackageNumber),
                    DataTables.Col<TrainingCourseFileAttachment>("VersionNumber", f => f.VersionNumber), DataTables.Col<TrainingCourseFileAttachment>("IsPublic", f => f.IsPublic)));
                var table = new DataTable("Attempts");
                // Every column is typed object so that missing values can be stored as DBNull.
                foreach (string column in new[] { "id", "training_course_package_number", "attempt_id", "CompletionStatusID", "Status", "Completion_Date", "avg_score", "TrackScores" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (var x in attempts)
                {
                    // Null dates and scores become DBNull. TrackScores is true exactly when a
                    // score exists: Score 85.5 gives avg_score 85.5 and TrackScores true, while no
                    // score gives DBNull and false.
                    table.Rows.Add(x.a.ID, x.a.training_course_package_number, x.a.attempt_id, x.a.CompletionStatusID, x.Status,
                        (object)x.a.Completion_date ?? DBNull.Value, (object)x.a.Score ?? DBNull.Value, x.a.Score.HasValue);
                }
                ds.Tables.Add(table);
                return ds;
            }
        }
    }

    public class ScormUtils
    {
        /// <summary>
        /// The address that launches an attempt of a course's SCORM package in the content player (Learner/Player.aspx on
        /// this site), for the learner, at the SCO asked for, in review mode when allowed.
        /// </summary>
        public string GetScormPackageUrLs(int trainingCourseId, int packageNumber, int attemptNumber, string packageFolder, int userId, bool newWindow, string desiredSco,
            bool debug = false, bool preview = false, bool review = false)
        {
            // The folder and package number are joined with '/' and URL-encoded together. For
            // example, course 12, package 3, attempt 1 and folder "pkgs" give the root followed by
            // Learner/Player.aspx?cid=12&pkg=3&attempt=1&folder=pkgs%2f3.
            string url = Paths.ApplicationRootUrl(true) + "Learner/Player.aspx?cid=" + trainingCourseId + "&pkg=" + packageNumber + "&attempt=" + attemptNumber
                + "&folder=" + HttpUtility.UrlEncode(packageFolder + "/" + packageNumber);
            // The sco parameter is added only when a SCO is named. A null or empty one leaves it
            // out.
            if (!string.IsNullOrEmpty(desiredSco))
            {
                url += "&sco=" + HttpUtility.UrlEncode(desiredSco);
            }
            if (review)
            {
                url += "&mode=review";
            }
            return url;
        }
    }

    /// <summary>One attempt of a SCORM package.</summary>
    public class TrainingCourseScormCompletion
    {
        public int ID { get; private set; }
        public int user_id { get; private set; }
        public int training_course_id { get; private set; }

        /// <summary>
        /// Fills the three properties from the attempt row. When no row has the ID, it returns
        /// false and leaves them unchanged.
        /// </summary>
        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                Scorm_SS_Completion row = dc.Scorm_SS_Completions.FirstOrDefault(a => a.ID == id);
                if (row == null)
                {
                    return false;
                }
                ID = row.ID;
                user_id = row.user_id;
                training_course_id = row.training_course_id;
                return true;
            }
        }

        /// <summary>Drops the attempt: it no longer counts, and the learner may start again.</summary>
        public void Drop(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Looks up the row by the id argument, not by this object's ID. An unknown id
                // changes nothing.
                Scorm_SS_Completion row = dc.Scorm_SS_Completions.FirstOrDefault(a => a.ID == id);
                if (row != null)
                {
                    row.Dropped = true;
                    dc.SubmitChanges();
                }
            }
        }

        public class IncompleteElearning
        {
            public int TrainingCourseID;
            public int SSID;
            public int TCCOID;
            public string CourseName;
        }

        /// <summary>The signed-in learner's e-learning attempts started or suspended and not dropped (SSID; TCCOID -1).</summary>
        public static List<IncompleteElearning> GetIncompleteElearningForCurrentUser()
        {
            int userId = User.CurrentUserID;
            using (DataContext dc = Database.DataContext())
            {
                // The inner join to TrainingCourses leaves out an attempt whose course row is
                // missing. Only Started or Suspended attempts that are not dropped qualify.
                return (from a in dc.Scorm_SS_Completions
                        join tc in dc.TrainingCourses on a.training_course_id equals tc.ID
                        where a.user_id == userId && !a.Dropped && (a.CompletionStatusID == (int)TrainingCourseCompletionStatuses.Started || a.CompletionStatusID == (int)TrainingCourseCompletionStatuses.Suspended)
                        select new IncompleteElearning { TrainingCourseID = tc.ID, SSID = a.ID, TCCOID = -1, CourseName = tc.Title }).ToList();
            }
        }
    }

    public partial class TrainingCourses
    {
        /// <summary>Tells the people who asked to be told (the course's completion notifications) that the learner completed it.</summary>
        public static Task SendCompletionNotifications(int trainingCourseId, int userId, DateTime completionDateUtc, string comment)
        {
            // The work runs on a thread-pool task, and the caller receives that Task to await if
            // it needs to.
            return Task.Run(() =>
            {
                User learner;
                string title;
                List<int> recipients;
                using (DataContext dc = Database.DataContext())
                {
                    // A missing course gives an empty title rather than null, so the subject and
                    // body still format.
                    title = dc.TrainingCourses.Where(c => c.ID == trainingCourseId).Select(c => c.Title).FirstOrDefault() ?? "";
                    // The learner is left out of the recipients even when listed for the course.
                    recipients = dc.TrainingCourseCompletionNotifications.Where(n => n.TrainingCourseID == trainingCourseId && n.UserID != userId).Select(n => n.UserID).ToList();
                }
                learner = User.Get(userId, true);
                // Recipients without an e-mail address are skipped and the rest are joined with
                // ';', so with no recipients the list is empty.
                string to = string.Join(";", recipients.Select(id => User.Get(id, true).eMail).Where(e => !string.IsNullOrEmpty(e)));
                // The subject fills the CourseCompletedSubject resource with the learner's name as
                // {0} and the title as {1}. In the body the names are HTML-encoded, and the UTC
                // date is formatted as yyyy-MM-dd with no time-zone conversion.
                SendQuietly(to, string.Format(DataUtils.GetGlobalResource("CourseCompletedSubject"), learner.FullName, title),
                    "<p>" + HttpUtility.HtmlEncode(learner.FullName) + " completed " + HttpUtility.HtmlEncode(title) + " on " + completionDateUtc.ToString("yyyy-MM-dd") + ".</p>");
            });
        }
    }

    public partial class User
    {
        /// <summary>The name of the user's office location (the one the user chose, else the user's own).</summary>
        public static string PreferredOfficeLocation(int userId)
        {
            User user = Get(userId, true);
            // A PreferredOfficeLocationID of 0 or below counts as not chosen. For example,
            // preferred 0 and LocationID 5 looks up location 5.
            int locationId = user.PreferredOfficeLocationID > 0 ? user.PreferredOfficeLocationID : user.LocationID;
            using (DataContext dc = Database.DataContext())
            {
                // When no location row has that ID, the user's Location text is used, and "" if
                // that is null.
                return dc.CompanyLocations.Where(l => l.ID == locationId).Select(l => l.Name).FirstOrDefault() ?? (user.Location ?? "");
            }
        }

        /// <summary>The evaluations the user still has to fill in.</summary>
        public static List<EvaluationSubmission> EvaluationsToDo(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                var list = dc.EvaluationSubmissions.Where(e => e.UserID == userId && e.IsTodo && !e.IsDeleted).ToList();
                foreach (var e in list)
                {
                    // read the titles while the context is open
                    var title = e.CalendarEvent == null ? e.TrainingCourse.Title : e.CalendarEvent.Title;
                }
                return list;
            }
        }
    }
}
