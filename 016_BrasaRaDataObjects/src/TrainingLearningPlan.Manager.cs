/*
 * Reads a plan's prerequisites, required credits and learner progress, and exports that progress.
 * The private Statuses method builds the progress rows from a learner list, their subscribed
 * enrolments and each enrolment's latest period. The personal and manager views differ only in
 * which learners they pass to it. The export reruns one of those views and adds per-course rows
 * for each enrolled learner. A table extension recomputes the completion date of each enrollee's
 * current period after the plan's courses change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class TrainingLearningPlan
    {
        public void AddTrainingCourse(int trainingCourseId, int creditId, double sortOrder)
        {
            AddTrainingCourse(trainingCourseId);
        }

        public void RemoveTrainingCourse(int trainingCourseId, int creditId)
        {
            RemoveTrainingCourse(trainingCourseId);
        }

        /// <summary>The plans to complete before this one (PreRequisiteID, Name).</summary>
        public DataSet RetrievePrerequisites()
        {
            int planId = ID;
            using (DataContext dc = Database.DataContext())
            {
                // Joined on the prerequisite plan id, so the names listed are the plans required
                // first, sorted by name.
                var rows = (from p in dc.LearningPlanPrerequisites
                            join lp in dc.LearningPlans on p.PrerequisiteLearningPlanID equals lp.ID
                            where p.LearningPlanID == planId
                            orderby lp.Name
                            select lp).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Prerequisites", rows, DataTables.Col<LearningPlanRow>("PreRequisiteID", p => p.ID), DataTables.Col<LearningPlanRow>("Name", p => p.Name)));
                return ds;
            }
        }

        /// <summary>
        /// Carries one required credit from the query to DataTables.Make, whose column selectors
        /// read its fields.
        /// </summary>
        private class RequiredCredit
        {
            public int CreditID;
            public string CreditName;
            public string AgencyName;
            public decimal CreditsRequired;
            public decimal CreditsMaxSelfStudy;
        }

        /// <summary>The credits the plan requires (CreditID, CreditName, AgencyName, CreditsRequired, CreditsMaxSelfStudy).</summary>
        public DataSet RetrieveRequiredCredits()
        {
            int planId = ID;
            using (DataContext dc = Database.DataContext())
            {
                // Each required credit must join to its agency. Rows are sorted by agency name,
                // then credit name.
                var rows = (from r in dc.LearningPlanRequiredCredits
                            join c in dc.RegulatoryAgencyCredits on r.CreditID equals c.ID
                            join a in dc.RegulatoryAgencies on c.AgencyID equals a.ID
                            where r.LearningPlanID == planId
                            orderby a.Name, c.Name
                            select new RequiredCredit { CreditID = c.ID, CreditName = c.Name, AgencyName = a.Name, CreditsRequired = r.CreditsRequired, CreditsMaxSelfStudy = r.CreditsMaxSelfStudy }).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Credits", rows, DataTables.Col<RequiredCredit>("CreditID", r => r.CreditID), DataTables.Col<RequiredCredit>("CreditName", r => r.CreditName),
                    DataTables.Col<RequiredCredit>("AgencyName", r => r.AgencyName), DataTables.Col<RequiredCredit>("CreditsRequired", r => r.CreditsRequired),
                    DataTables.Col<RequiredCredit>("CreditsMaxSelfStudy", r => r.CreditsMaxSelfStudy)));
                return ds;
            }
        }

        private DataSet Statuses(IEnumerable<UserManagers.Learner> learners, int statusId, string searchText)
        {
            int planId = ID;
            var table = new DataTable("Statuses");
            foreach (string column in new[] { "LearningPlanProgressID", "LearnerID", "LearnerName", "StartDate", "DeadlineDate", "DateCompleted", "PercentComplete", "IsEnrolled", "UserIDEnrolledBy", "EnrolledByManager" })
            {
                table.Columns.Add(column, typeof(object));
            }
            using (DataContext dc = Database.DataContext())
            {
                // Only subscribed enrolments count, so a learner with none is listed as not
                // enrolled.
                var enrolments = dc.LearningPlanEnrolledUsers.Where(e => e.LearningPlanID == planId && e.Subscribed).ToList();
                var enrolmentIds = enrolments.Select(e => e.ID).ToList();
                // All periods of these enrolments are loaded once, then matched to each learner
                // below.
                var periods = dc.LearningPlanEnrolledUserPeriods.Where(p => enrolmentIds.Contains(p.LearningPlanEnrolledUserID)).ToList();
                IEnumerable<UserManagers.Learner> list = learners;
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    // The learner search is a case-insensitive substring match on the full name; a
                    // null name counts as empty.
                    list = list.Where(l => (l.FullName ?? "").ToLower().Contains(text));
                }
                foreach (var learner in list.OrderBy(l => l.FullName))
                {
                    var enrolment = enrolments.FirstOrDefault(e => e.UserID == learner.UserID);
                    // The current period is the one with the latest StartDate.
                    var period = enrolment == null ? null : periods.Where(p => p.LearningPlanEnrolledUserID == enrolment.ID).OrderByDescending(p => p.StartDate).FirstOrDefault();
                    // Percent is computed for each enrolled learner at the current UTC time; a
                    // learner with no enrolment shows 0.
                    int percent = enrolment == null ? 0 : new TrainingLearningPlanEnrolledUser(this, learner.UserID).PercentComplete(DateTime.UtcNow);
                    // status: 1 not started, 2 under way, 3 completed (other: all)
                    int status = enrolment == null ? 0 : (percent == 100 ? 3 : (percent > 0 ? 2 : 1));
                    // Only 1, 2 and 3 filter; any other statusId, such as 0, keeps every row,
                    // not-enrolled ones included. For example, 40 percent gives status 2, so
                    // statusId 3 drops that learner.
                    if ((statusId == 1 || statusId == 2 || statusId == 3) && status != statusId)
                    {
                        continue;
                    }
                    // -1 is used when there is no period or no recorded creator, and DBNull is
                    // used for missing dates.
                    table.Rows.Add(period == null ? -1 : period.ID, learner.UserID, learner.FullName,
                        period == null ? (object)DBNull.Value : period.StartDate, period == null || period.DeadlineDate == null ? (object)DBNull.Value : period.DeadlineDate.Value,
                        period == null || period.DateCompleted == null ? (object)DBNull.Value : period.DateCompleted.Value, percent, enrolment != null,
                        enrolment == null ? -1 : (enrolment.UserIDCreatedBy ?? -1), enrolment != null && enrolment.CreatedByManager);
                }
            }
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }

        /// <summary>The progress of the personal plan's learner (its enrollee).</summary>
        public DataSet RetrievePersonalPlanEmployeeStatuses()
        {
            int planId = ID;
            using (DataContext dc = Database.DataContext())
            {
                // Every enrollee of the plan is passed in, subscribed or not; Statuses still marks
                // one with no subscribed enrolment as not enrolled. Status 0 and a null search
                // keep every row.
                var learners = (from e in dc.LearningPlanEnrolledUsers
                                join u in dc.DataImportUsers on e.UserID equals u.ID
                                where e.LearningPlanID == planId
                                select u).ToList()
                    .Select(u => new UserManagers.Learner { UserID = u.ID, FullName = ((u.FirstName ?? "") + " " + (u.LastName ?? "")).Trim(), LocationID = u.LocationID }).ToList();
                return Statuses(learners, 0, null);
            }
        }

        /// <summary>The progress in the plan of each of the manager's people (enrolled or not).</summary>
        public DataSet RetrieveManagerEmployeesStatuses(int managerId, bool directReportsOnly, int locationId, int audienceId, int statusId, string searchText)
        {
            // Page 1 with size int.MaxValue asks RetrieveLearners for all of the manager's
            // learners at once. The search is applied in Statuses rather than passed to
            // RetrieveLearners.
            return Statuses(UserManagers.RetrieveLearners(managerId, directReportsOnly, null, locationId, audienceId, 1, int.MaxValue), statusId, searchText);
        }
    }

    /// <summary>The enrolments of plans.</summary>
    public class TrainingLearningPlanEnrolledUsers
    {
        /// <summary>The plan's enrollees (UserID, LearnerName, SelfEnrolled, CreatedByManager, InitialStartDate, InitialDeadlineDate).</summary>
        public DataSet RetrieveAll(int learningPlanId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Rows come in enrolment order. Enrolments whose user row is missing are dropped
                // by the join.
                var rows = (from e in dc.LearningPlanEnrolledUsers
                            join u in dc.DataImportUsers on e.UserID equals u.ID
                            where e.LearningPlanID == learningPlanId
                            orderby e.ID
                            select new { e, u }).ToList();
                var table = new DataTable("Enrollees");
                foreach (string column in new[] { "UserID", "LearnerName", "SelfEnrolled", "CreatedByManager", "InitialStartDate", "InitialDeadlineDate" })
                {
                    table.Columns.Add(column, typeof(object));
                }
                foreach (var x in rows)
                {
                    table.Rows.Add(x.u.ID, ((x.u.FirstName ?? "") + " " + (x.u.LastName ?? "")).Trim(), x.e.SelfEnrolled, x.e.CreatedByManager,
                        (object)x.e.InitialStartDate ?? DBNull.Value, (object)x.e.InitialDeadlineDate ?? DBNull.Value);
                }
                var ds = new DataSet();
                ds.Tables.Add(table);
                return ds;
            }
        }
    }

    public partial class TrainingLearningPlans
    {
        /// <summary>
        /// The plan's export of the manager's people as the plan page lists them: a "Plan" row per learner with the progress, then,
        /// for an enrolled learner, a "Course" row per course of the plan with the learner's status of it.
        /// </summary>
        public DataSet GetLearningPlanManagerDetailForExport(int planId, int managerId, bool directReportsOnly, int locationId, int audienceId, int statusId, string searchText)
        {
            var plan = new TrainingLearningPlan();
            plan.Retrieve(planId);
            // A personal plan's rows come from RetrievePersonalPlanEmployeeStatuses, which takes
            // none of the filter arguments.
            DataSet statuses = plan.IsPersonal ? plan.RetrievePersonalPlanEmployeeStatuses() : plan.RetrieveManagerEmployeesStatuses(managerId, directReportsOnly, locationId, audienceId, statusId, searchText);
            DataTable table = ExportTable("Plan Users", new[] { "Record Type", "Plan Name", "Learner Name", "Learner Email", "Learner Job Title", "Learner Office", "Status", "Date Enrolled",
                "Plan % Complete", "Deadline", "Start Date", "Plan Completion Date", "Course Title", "Course Completion Status", "Course Completion Date", "Course Score" }, "Start Date", "Deadline");
            using (DataContext dc = Database.DataContext())
            {
                // Completion statuses are loaded once and passed to LatestCompletion for every
                // course row.
                var completionStatuses = dc.TrainingCourseCompletionStatuses.ToList();
                // Courses are listed in the plan's SortOrder.
                var courses = (from c in dc.LearningPlanCourses
                               join tc in dc.TrainingCourses on c.TrainingCourseID equals tc.ID
                               where c.LearningPlanID == planId
                               orderby c.SortOrder
                               select tc).ToList();
                foreach (DataRow status in statuses.Tables[0].Rows)
                {
                    int userId = status["LearnerID"].ToInt();
                    // Single throws unless exactly one user row has the id.
                    var learner = dc.DataImportUsers.Single(u => u.ID == userId);
                    var enrolment = dc.LearningPlanEnrolledUsers.FirstOrDefault(e => e.LearningPlanID == planId && e.UserID == userId && e.Subscribed);
                    int percent = status["PercentComplete"].ToInt();
                    // Office is the company location's name, or the learner's Location text when
                    // no location row matches. The status text uses the same thresholds as
                    // Statuses: 100 is Completed, and above 0 but not 100 is In Progress. Plan
                    // rows leave the four course columns empty.
                    table.Rows.Add("Plan", plan.Name, status["LearnerName"], learner.EMail, learner.JobTitle,
                        dc.CompanyLocations.Where(l => l.ID == learner.LocationID).Select(l => l.Name).FirstOrDefault() ?? learner.Location,
                        enrolment == null ? "Not Enrolled" : (percent == 100 ? "Completed" : (percent > 0 ? "In Progress" : "Not Started")),
                        (object)enrolment?.DateCreated ?? DBNull.Value, percent, status["DeadlineDate"], status["StartDate"], status["DateCompleted"],
                        DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
                    // A learner who is not enrolled gets only the plan row.
                    if (enrolment == null)
                    {
                        continue;
                    }
                    foreach (var course in courses)
                    {
                        // Each course row takes its status text, completion date and score from
                        // the learner's latest completion, with DBNull when there is none.
                        var completion = LatestCompletion(dc, course.ID, userId, completionStatuses, out string courseStatus);
                        table.Rows.Add("Course", plan.Name, status["LearnerName"], DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value,
                            DBNull.Value, DBNull.Value, DBNull.Value, course.Title, courseStatus, (object)completion?.DateCompleted ?? DBNull.Value, (object)completion?.Score ?? DBNull.Value);
                    }
                }
            }
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }
    }

    public partial class User
    {
        /// <summary>True when the given person is this user's direct manager.</summary>
        public bool ManagerIs(int managerId)
        {
            // False when the user has no direct manager.
            return DirectManagerID.HasValue && DirectManagerID.Value == managerId;
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    public static class LearningPlanTableExtensions
    {
        /// <summary>
        /// After the plan's courses change, sets each enrollee's current period completed (or not) by the courses done now.
        /// </summary>
        public static void EnqueueRefreshForAllUsers(this Table<LearningPlanRow> plans, int learningPlanId, DataContext dc)
        {
            // The course ids are read from the database, so course changes still pending in the
            // context are not seen.
            var courses = dc.LearningPlanCourses.Where(c => c.LearningPlanID == learningPlanId).Select(c => c.TrainingCourseID).ToList();
            // Every enrolment of the plan is refreshed, subscribed or not.
            var enrolments = dc.LearningPlanEnrolledUsers.Where(e => e.LearningPlanID == learningPlanId).ToList();
            foreach (var enrolment in enrolments)
            {
                int userId = enrolment.UserID;
                int enrolmentId = enrolment.ID;
                // Only completions with status Complete or Passed count.
                var done = dc.TrainingCourseCompletions.Where(c => c.UserID == userId && courses.Contains(c.TrainingCourseID) && (c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed))
                    .Select(c => new { c.TrainingCourseID, c.DateCompleted }).ToList();
                // A plan with no courses is never complete. Otherwise each course needs at least
                // one counted completion.
                bool complete = courses.Count > 0 && courses.All(c => done.Any(d => d.TrainingCourseID == c));
                var period = dc.LearningPlanEnrolledUserPeriods.Where(p => p.LearningPlanEnrolledUserID == enrolmentId).OrderByDescending(p => p.StartDate).FirstOrDefault();
                if (period != null)
                {
                    // The date set is the latest among all counted completions. If courses 4 and 6
                    // were done on two dates, it takes the later one; if 6 is missing, the date is
                    // cleared to null. Only the latest period by StartDate changes, and enrolments
                    // with no period are skipped.
                    period.DateCompleted = complete ? done.Max(d => d.DateCompleted) : null;
                }
            }
            // All changed periods are written in one SubmitChanges at the end.
            dc.SubmitChanges();
        }
    }
}
