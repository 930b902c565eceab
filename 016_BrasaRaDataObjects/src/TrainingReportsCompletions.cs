/*
 * Builds a one-table DataSet of course completions for export. Each completion is joined to its
 * course, status and user, optionally narrowed to one learner, one course and a title search, and
 * ordered newest completion first. The rows are then copied into a DataTable named "Courses" whose
 * nine columns are all typed object, so a missing date or score goes in as DBNull.
 */
using System;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public class TrainingReportsCompletions
    {
        public enum CourseActivityAchievementTypes
        {
            All = 0,
            Completions = 1,
            Credits = 2
        }

        /// <summary>
        /// The course activity (completions and their status) for the export, of one learner when lSpecificLearnerID is
        /// given (else of everyone), searched by course title; the other filters of the report narrow by company and
        /// location, which this installation does not keep, and are not applied.
        /// </summary>
        public DataSet GetCourseActivityForExport(int? pgCompanyID, bool pbIsApproved, int? pgCompanyLocationID, int? lToCompanyLocationID, int? lFromCompanyLocationID,
            int? lSpecificLearnerID, int? lToManagerID, CourseActivityAchievementTypes AchievementTypeId, int? pTrainingCourseID, DateTime? pgExpirationFromDate,
            DateTime? pgExpirationToDate, string searchText, SSTimeZone timeZoneID, bool ParticipantsCanAccessCourse, int? adminID, bool userCanAdministerLearningPlans, string location)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Inner joins, so a completion whose course, status or user row is missing is left
                // out. A null learner id or null course id switches that filter off.
                var rows = from c in dc.TrainingCourseCompletions
                           join tc in dc.TrainingCourses on c.TrainingCourseID equals tc.ID
                           join s in dc.TrainingCourseCompletionStatuses on c.TrainingCourseCompletionStatusID equals s.ID
                           join u in dc.DataImportUsers on c.UserID equals u.ID
                           where (lSpecificLearnerID == null || c.UserID == lSpecificLearnerID) && (pTrainingCourseID == null || c.TrainingCourseID == pTrainingCourseID)
                           select new { c, tc, s, u };
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Both sides are lowercased, so the search ignores case; it looks only at the
                    // course title.
                    string text = searchText.ToLower();
                    rows = rows.Where(r => r.tc.Title.ToLower().Contains(text));
                }
                // The query runs here, and everything below works on the materialised list.
                var list = rows.OrderByDescending(r => r.c.DateCompleted).ToList();
                var table = new DataTable("Courses");
                foreach (string column in new[] { "Date", "Status", "LearnerName", "Title", "AchievementType", "Score", "CourseID", "LearnerUserID", "CompletionStatusID" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (var r in list)
                {
                    // Values follow the column order above. Title reads Prefix-Number: Title, so
                    // prefix "ABC", number 101 and title "Safety" give "ABC-101: Safety".
                    // LearnerName is trimmed, so a missing first name leaves just the last name.
                    // AchievementType is the literal "Completion" on every row.
                    table.Rows.Add(r.c.DateCompleted.HasValue ? (object)r.c.DateCompleted.Value : DBNull.Value, r.s.Name, ((r.u.FirstName ?? "") + " " + (r.u.LastName ?? "")).Trim(),
                        r.tc.Prefix + "-" + r.tc.Number + ": " + r.tc.Title, "Completion", r.c.Score.HasValue ? (object)r.c.Score.Value : DBNull.Value, r.tc.ID, r.u.ID, r.s.ID);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }
    }
}
