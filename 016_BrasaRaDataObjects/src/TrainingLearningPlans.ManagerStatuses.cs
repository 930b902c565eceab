/*
 * Builds the manager-side plan reports from one shared loader. ManagerEnrolments gathers the
 * manager's learners, their enrolments in plans that are not deleted, and each enrolment's latest
 * period, then filters and sorts them. GetFilteredStatusesForManager turns that list into one
 * status row per enrolment whose start has passed. GetLearningPlansManagerDetailForExport writes a
 * plan row per enrolment, followed by its course rows. It takes course statuses from
 * LatestCompletion and builds its table with ExportTable in the main partial class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class TrainingLearningPlans
    {
        /// <summary>
        /// Bundles one enrolment with its plan, its latest period (null when it has none) and its
        /// learner, so both reports share one join.
        /// </summary>
        private class ManagerEnrolment
        {
            public LearningPlanEnrolledUser Enrolment;
            public LearningPlanRow Plan;
            public LearningPlanEnrolledUserPeriod Period;
            public UserManagers.Learner Learner;
        }

        /// <summary>
        /// The enrolments (latest period) of the manager's people in plans that are not deleted, filtered by a sponsor's name
        /// of the plan's courses, by plan tags (comma-separated IDs) and by plan or learner name.
        /// </summary>
        private static List<ManagerEnrolment> ManagerEnrolments(DataContext dc, int managerId, bool directReportsOnly, int locationId, int audienceId, string department, List<int> tagIds, string searchText)
        {
            // Page 1 with a page size of int.MaxValue loads every learner in one call.
            var learners = UserManagers.RetrieveLearners(managerId, directReportsOnly, null, locationId, audienceId, 1, int.MaxValue);
            var userIds = learners.Select(l => l.UserID).ToList();
            var rows = (from e in dc.LearningPlanEnrolledUsers
                        join p in dc.LearningPlans on e.LearningPlanID equals p.ID
                        where userIds.Contains(e.UserID) && !p.Deleted
                        select new { e, p }).ToList();
            var enrolmentIds = rows.Select(r => r.e.ID).ToList();
            // Periods for all enrolments are fetched in one query and matched to their enrolments
            // in memory.
            var periods = dc.LearningPlanEnrolledUserPeriods.Where(x => enrolmentIds.Contains(x.LearningPlanEnrolledUserID)).ToList();
            // The result is lazy until the final ToList. First cannot miss, because each
            // enrolment's user ID came from the learners list.
            IEnumerable<ManagerEnrolment> result = rows.Select(r => new ManagerEnrolment
            {
                Enrolment = r.e,
                Plan = r.p,
                Period = periods.Where(x => x.LearningPlanEnrolledUserID == r.e.ID).OrderByDescending(x => x.StartDate).FirstOrDefault(),
                Learner = learners.First(l => l.UserID == r.e.UserID)
            });
            // The department is matched by name against the departments of the plan's courses, not
            // against the plan's own sponsor rows.
            if (!string.IsNullOrEmpty(department))
            {
                var sponsored = (from c in dc.LearningPlanCourses
                                 join tcd in dc.TrainingCourseDepartments on c.TrainingCourseID equals tcd.TrainingCourseID
                                 join d in dc.Departments on tcd.DepartmentID equals d.ID
                                 where d.Name == department
                                 select c.LearningPlanID).Distinct().ToList();
                result = result.Where(r => sponsored.Contains(r.Plan.ID));
            }
            // tagIds must not be null; both callers pass a list, empty when there is no tag
            // filter.
            if (tagIds.Count > 0)
            {
                var tagged = dc.LearningPlanTags.Where(t => tagIds.Contains(t.TagID)).Select(t => t.LearningPlanID).Distinct().ToList();
                result = result.Where(r => tagged.Contains(r.Plan.ID));
            }
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                string text = searchText.ToLower();
                // The text is matched without regard to case against either the plan name or the
                // learner's full name.
                result = result.Where(r => (r.Plan.Name ?? "").ToLower().Contains(text) || r.Learner.FullName.ToLower().Contains(text));
            }
            // Rows sort by learner, then by newest start first; an enrolment without a period
            // sorts by its creation date.
            return result.OrderBy(r => r.Learner.FullName).ThenByDescending(r => r.Period == null ? r.Enrolment.DateCreated : r.Period.StartDate).ToList();
        }

        /// <summary>
        /// The plan statuses of the manager's people, one row per enrolment (its latest period), by learner: the plans started by
        /// now, as the manager's plans page groups them by the year they started in.
        /// </summary>
        public DataView GetFilteredStatusesForManager(int managerId, bool directReportsOnly, int locationId, int audienceId, string learnerDepartment, string tags, string searchText)
        {
            // Example: "3,,5, 0" splits to "3", "5" and " 0", which trim and convert to 3, 5 and
            // 0; 0 is then dropped, leaving [3, 5].
            var tagIds = (tags ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Trim().ToInt(-1)).Where(t => t > 0).ToList();
            var table = new DataTable("Statuses");
            foreach (string column in new[] { "LearnerName", "LearnerID", "LearningPlanID", "LearningPlanName", "DateCompleted", "DateEnrolled", "DeadlineDate", "StartDate",
                "isPersonal", "IsPublic", "PercentComplete", "UserIDCreatedBy", "UserIDEnrolledBy", "CreatedByManager", "EnrolledByManager", "ManagerUserID", "TimeZoneID" })
            {
                table.Columns.Add(column, typeof(object));
            }
            using (DataContext dc = Database.DataContext())
            {
                // Enrolments whose start (period start, or creation date when there is no period)
                // is later than now are left out.
                foreach (ManagerEnrolment r in ManagerEnrolments(dc, managerId, directReportsOnly, locationId, audienceId, learnerDepartment, tagIds, searchText)
                    .Where(r => (r.Period == null ? r.Enrolment.DateCreated : r.Period.StartDate) <= DateTime.UtcNow))
                {
                    // Each row builds its own enrolled-user object to compute the percent as of
                    // now.
                    int percent = new TrainingLearningPlanEnrolledUser(r.Plan.ID, r.Learner.UserID).PercentComplete(DateTime.UtcNow);
                    // This is one query per row; a learner without a direct manager gets -1.
                    var managerOfLearner = dc.Users.Where(u => u.ID == r.Learner.UserID).Select(u => u.DirectManagerID).FirstOrDefault();
                    // Null creator and enroller IDs become -1, so those columns never hold DBNull.
                    table.Rows.Add(r.Learner.FullName, r.Learner.UserID, r.Plan.ID, r.Plan.Name,
                        (object)r.Period?.DateCompleted ?? DBNull.Value, r.Enrolment.DateCreated, (object)r.Period?.DeadlineDate ?? DBNull.Value,
                        r.Period == null ? r.Enrolment.DateCreated : r.Period.StartDate, r.Plan.IsPersonal, r.Plan.Public, percent,
                        r.Plan.UserIDCreatedBy ?? -1, r.Enrolment.UserIDCreatedBy ?? -1, r.Plan.CreatedByManager, r.Enrolment.CreatedByManager,
                        managerOfLearner ?? -1, r.Plan.TimeZoneID);
                }
            }
            return table.DefaultView;
        }

        /// <summary>
        /// The plan export of the manager's people: a "Plan" row per enrolment, then a "Course" row per course of the plan
        /// with the learner's status of it.
        /// </summary>
        public DataSet GetLearningPlansManagerDetailForExport(int managerId, bool directReportsOnly, int locationId, int audienceId, string learnerDepartment, int tagId, string searchText)
        {
            // The two period date columns become DateTime columns without a kind, as ExportTable
            // sets them up.
            DataTable table = ExportTable("Plans", new[] { "Record Type", "Learner Name", "LP Name", "LP Status", "LP % Complete", "Period Start Date", "Period Deadline", "LP Date Enrolled",
                "LP Completion Date", "Course Title", "Course Completion Status", "Course Score", "Course Prefix", "Course Number", "Course Completion Date",
                "LearningPlanID", "TrainingCourseID", "LearnerID", "TimeZoneID" }, "Period Start Date", "Period Deadline");
            using (DataContext dc = Database.DataContext())
            {
                // The status names are loaded once and reused for every course lookup below.
                var statuses = dc.TrainingCourseCompletionStatuses.ToList();
                // A tagId of zero or less means no tag filter.
                var tagIds = tagId > 0 ? new List<int> { tagId } : new List<int>();
                // This export has no start-date cut, so enrolments whose period starts later are
                // included too.
                foreach (ManagerEnrolment r in ManagerEnrolments(dc, managerId, directReportsOnly, locationId, audienceId, learnerDepartment, tagIds, searchText))
                {
                    int percent = new TrainingLearningPlanEnrolledUser(r.Plan.ID, r.Learner.UserID).PercentComplete(DateTime.UtcNow);
                    // A plan counts as completed only when its latest period has a completion
                    // date. No period means "In Progress".
                    bool done = r.Period != null && r.Period.DateCompleted != null;
                    table.Rows.Add("Plan", r.Learner.FullName, r.Plan.Name, done ? "Completed" : "In Progress", percent,
                        (object)r.Period?.StartDate ?? DBNull.Value, (object)r.Period?.DeadlineDate ?? DBNull.Value, r.Enrolment.DateCreated,
                        (object)r.Period?.DateCompleted ?? DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                        r.Plan.ID, DBNull.Value, r.Learner.UserID, r.Plan.TimeZoneID);
                    int planId = r.Plan.ID;
                    int userId = r.Learner.UserID;
                    // No ordering is applied, unlike the learner export, which sorts courses by
                    // SortOrder.
                    var courses = (from c in dc.LearningPlanCourses
                                   join tc in dc.TrainingCourses on c.TrainingCourseID equals tc.ID
                                   where c.LearningPlanID == planId
                                   select tc).ToList();
                    foreach (var course in courses)
                    {
                        // The latest completion gives both the status text and the completion
                        // date.
                        var completion = LatestCompletion(dc, course.ID, userId, statuses, out string courseStatus);
                        // Course Score is always empty in these rows.
                        table.Rows.Add("Course", r.Learner.FullName, r.Plan.Name, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                            course.Title, courseStatus,
                            DBNull.Value, course.Prefix, course.Number, (object)completion?.DateCompleted ?? DBNull.Value,
                            r.Plan.ID, course.ID, userId, r.Plan.TimeZoneID);
                    }
                }
            }
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }
    }
}
