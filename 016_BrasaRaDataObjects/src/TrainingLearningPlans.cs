/*
 * Holds the shared plan-report pieces: the filter enums, ExportTable, LatestCompletion and the
 * learner's plan export. GetLearningPlanDetailForExport gets the user's plan progress rows from
 * PlanUsers and optionally narrows them to one plan. It then writes a "Plan" row per progress row,
 * followed by a "Course" row for each of the plan's courses in sort order. ExportTable and
 * LatestCompletion also serve the manager export in the other partial file.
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
        /// <summary>Which plans a manager's plan lists show: all, group plans or personal plans.</summary>
        public enum LearningPlanTypes
        {
            All = 0,
            Group = 1,
            Personal = 2
        }

        public enum LearningPlanActivityDeadlineTypes
        {
            All = 0,
            Recent = 1,
            Upcoming = 2
        }

        public enum LearningPlanActivityStatusTypes
        {
            All = 0,
            Incomplete = 1,
            Complete = 2
        }

        public enum LearningPlanActivityCreatedByTypes
        {
            All = 0,
            /// <summary>
            /// The values skip 1, so code that casts a number to this enum relies on 2 and 3 as
            /// they stand.
            /// </summary>
            Me = 2,
            SomeoneElse = 3
        }

        /// <summary>
        /// An export's table of the columns; the plan-time columns hold a plan's own (local) times, which the workbook shows as they are.
        /// </summary>
        internal static DataTable ExportTable(string name, string[] columns, params string[] planTimeColumns)
        {
            var table = new DataTable(name);
            foreach (string column in columns)
            {
                // Columns start as object so any value or DBNull fits until a plan-time column is
                // retyped.
                table.Columns.Add(column, typeof(object));
            }
            // Each plan-time name must be one of the columns, since the string indexer returns
            // null for an unknown name.
            foreach (string column in planTimeColumns)
            {
                // DataType can only change while the table has no rows, so this must run before
                // any rows are added.
                table.Columns[column].DataType = typeof(DateTime);
                // Unspecified keeps the stored times from being shifted to local time or UTC when
                // the table is serialized.
                table.Columns[column].DateTimeMode = DataSetDateTime.Unspecified;
            }
            return table;
        }

        /// <summary>The learner's latest completion of the course (null when none) and the name of its status ("Not Started" when none).</summary>
        internal static TrainingCourseCompletion LatestCompletion(DataContext dc, int courseId, int userId, List<TrainingCourseCompletionStatus> statuses, out string statusName)
        {
            // The latest completion is the one with the newest DateCompleted.
            var completion = dc.TrainingCourseCompletions.Where(c => c.TrainingCourseID == courseId && c.UserID == userId).OrderByDescending(c => c.DateCompleted).FirstOrDefault();
            // A completion whose status ID matches no entry in statuses yields a null name.
            statusName = completion == null ? "Not Started" : statuses.Where(s => s.ID == completion.TrainingCourseCompletionStatusID).Select(s => s.Name).FirstOrDefault();
            return completion;
        }

        /// <summary>
        /// The learner's plans for the export: a "Plan" row per enrolment with its progress, then a "Course" row per course of
        /// the plan with the learner's status. Filters the learner's report does not set (company, location, manager) are not applied.
        /// </summary>
        public DataSet GetLearningPlanDetailForExport(string searchText, int? pTrainingLearningPlanID, string pPrefix, int? learnerID, string managerIdsCSV, int? pUserID,
            int? companyID, int? companyLocationID, int? toCompanyLocationID, int? fromCompanyLocationID, int? lToManagerID, string supervisorType,
            bool UserCanAdministerLearningPlans, SSTimeZone TimeZoneID, int LoggedInUserID, LearningPlanActivityDeadlineTypes DeadlineType,
            LearningPlanActivityStatusTypes LearningPlanStatusType, LearningPlanActivityCreatedByTypes CreatedByType, TrainingLearningPlan.VisibilityType Visibility, string location)
        {
            DataTable table = ExportTable("Plans", new[] { "Record Type", "Learner Name", "LP Name", "LP % Complete", "LP Date Enrolled", "LP Deadline", "LP Completion Date",
                "Course Title", "Course Completion Status", "Credit Name", "Credits Awarded", "Credits Remaining", "LearningPlanID", "TrainingCourseID", "LearnerID" }, "LP Deadline");
            // A null learnerID is passed as -1.
            var plans = PlanUsers.Get(new PlanUsers.Query
            {
                UserId = learnerID ?? -1,
                SearchText = searchText,
                View = PlanUsers.View.ActiveAndComplete,
                PageSize = int.MaxValue,
                SearchPlanNamesInsteadOfUserNames = true
            }).Users.Where(p => pTrainingLearningPlanID == null || p.PlanId == pTrainingLearningPlanID).ToList();

            using (DataContext dc = Database.DataContext())
            {
                foreach (PlanUser plan in plans)
                {
                    table.Rows.Add("Plan", plan.FullName, plan.PlanName, plan.PercentComplete, plan.DateEnrolled, (object)plan.Deadline ?? DBNull.Value, (object)plan.DateCompleted ?? DBNull.Value,
                        DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, plan.PlanId, DBNull.Value, plan.UserId);
                    // Courses follow the plan's SortOrder.
                    var courses = (from pc in dc.LearningPlanCourses
                                   join tc in dc.TrainingCourses on pc.TrainingCourseID equals tc.ID
                                   where pc.LearningPlanID == plan.PlanId
                                   orderby pc.SortOrder
                                   select tc).ToList();
                    foreach (var course in courses)
                    {
                        int courseId = course.ID;
                        int userId = plan.UserId;
                        // Because of the inner join, a completion whose status row is missing is
                        // skipped and the next newest one is used. Only when no completion remains
                        // does the text become "Not Started".
                        string status = (from c in dc.TrainingCourseCompletions
                                         join s in dc.TrainingCourseCompletionStatuses on c.TrainingCourseCompletionStatusID equals s.ID
                                         where c.UserID == userId && c.TrainingCourseID == courseId
                                         orderby c.DateCompleted descending
                                         select s.Name).FirstOrDefault() ?? "Not Started";
                        // The three credit columns are always empty in course rows.
                        table.Rows.Add("Course", plan.FullName, plan.PlanName, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                            course.Title, status, DBNull.Value, DBNull.Value, DBNull.Value, plan.PlanId, course.ID, plan.UserId);
                    }
                }
            }
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }
    }
}
