/*
 * Lists learners' plan enrolments with each one's progress. Get first loads subscribed enrolments
 * joined to their plan and user. It then fetches the periods, plan courses and qualifying course
 * completions in three bulk queries and builds every PlanUser in memory. Query's view, search
 * text, sort key and paging are applied to that in-memory sequence. Total counts the rows after
 * filtering but before paging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>A learner's enrolment in a learning plan, with its progress.</summary>
    public class PlanUser
    {
        public int PlanId;
        public string PlanName;
        public int UserId;
        public string FullName;
        public DateTime DateEnrolled;
        /// <summary>
        /// Taken from the enrolment's latest period by start date, else from the enrolment's
        /// InitialDeadlineDate, so it can be null.
        /// </summary>
        public DateTime? Deadline;
        /// <summary>
        /// Null unless the enrolment has a period; Get's ActiveOnly and CompleteOnly views test
        /// this field.
        /// </summary>
        public DateTime? DateCompleted;
        public int CourseCount;
        public int CompletedCourseCount;
        /// <summary>
        /// Whole percent, rounded down: 2 of 3 courses gives 66, and a plan with no courses gives
        /// 0.
        /// </summary>
        public int PercentComplete;
    }

    /// <summary>Plan enrolments, filtered, sorted and paged.</summary>
    public class PlanUsers
    {
        public enum OrderBy
        {
            /// <summary>
            /// Also the sort used for any value not handled in Get's switch.
            /// </summary>
            PlanName,
            CompletedDate,
            DateEnrolled,
            Deadline
        }

        public enum View
        {
            ActiveOnly,
            ActiveAndComplete,
            CompleteOnly
        }

        public class Query
        {
            /// <summary>
            /// 0 or less lists every user's enrolments.
            /// </summary>
            public int UserId;
            public string SearchText;
            public View View;
            /// <summary>
            /// Page numbers below 1 are read as 1.
            /// </summary>
            public int Page = 1;
            /// <summary>
            /// Rows per page; Total does not depend on it.
            /// </summary>
            public int PageSize = 20;
            /// <summary>
            /// When true, enrolments in deleted plans are left out.
            /// </summary>
            public bool OnlyShowActivePlans;
            /// <summary>
            /// Chooses what SearchText matches: the plan name when true, the learner's full name
            /// when false.
            /// </summary>
            public bool SearchPlanNamesInsteadOfUserNames;
            public OrderBy OrderBy;
            public bool OrderByDescending;
        }

        public class Result
        {
            /// <summary>
            /// One page of rows, already a list.
            /// </summary>
            public IEnumerable<PlanUser> Users;
            /// <summary>
            /// Count of matching rows before paging.
            /// </summary>
            public int Total;
        }

        /// <summary>
        /// Runs four queries inside one DataContext; everything after them works on in-memory
        /// lists.
        /// </summary>
        public static Result Get(Query query)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Only subscribed enrolments are read. The user filter is skipped when UserId is 0
                // or less, and the plan filter is skipped when OnlyShowActivePlans is false.
                // ToList ends the database part, so no later filter reaches SQL.
                var rows = (from e in dc.LearningPlanEnrolledUsers
                            join p in dc.LearningPlans on e.LearningPlanID equals p.ID
                            join u in dc.DataImportUsers on e.UserID equals u.ID
                            where e.Subscribed && (query.UserId <= 0 || e.UserID == query.UserId) && (!query.OnlyShowActivePlans || !p.Deleted)
                            select new { e, p, u }).ToList();

                // These ID lists become IN lists, so related rows come back in one query per table
                // instead of one per enrolment.
                var enrolmentIds = rows.Select(r => r.e.ID).ToList();
                var periods = dc.LearningPlanEnrolledUserPeriods.Where(pe => enrolmentIds.Contains(pe.LearningPlanEnrolledUserID)).ToList();
                var planIds = rows.Select(r => r.p.ID).Distinct().ToList();
                var planCourses = dc.LearningPlanCourses.Where(c => planIds.Contains(c.LearningPlanID)).ToList();
                var userIds = rows.Select(r => r.u.ID).Distinct().ToList();
                var courseIds = planCourses.Select(c => c.TrainingCourseID).Distinct().ToList();
                // Only Complete or Passed completions count, at any date and whatever the
                // enrolment. Only the user and course pair is kept; repeated completions just
                // duplicate pairs, which the Any test below tolerates.
                var completed = dc.TrainingCourseCompletions.Where(c => userIds.Contains(c.UserID) && courseIds.Contains(c.TrainingCourseID) && (c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || c.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed))
                    .Select(c => new { c.UserID, c.TrainingCourseID }).ToList();

                // This projection is deferred: it runs when the list is built below, while the
                // DataContext is still open, but it reads only the lists above.
                IEnumerable<PlanUser> users = rows.Select(r =>
                {
                    // The latest period by StartDate wins; with no period, DateCompleted stays
                    // null.
                    var period = periods.Where(pe => pe.LearningPlanEnrolledUserID == r.e.ID).OrderByDescending(pe => pe.StartDate).FirstOrDefault();
                    var courses = planCourses.Where(c => c.LearningPlanID == r.p.ID).Select(c => c.TrainingCourseID).ToList();
                    // Counts the plan's courses that this learner has a qualifying completion for;
                    // a course listed twice in the plan counts twice in both totals.
                    int done = courses.Count(c => completed.Any(x => x.UserID == r.u.ID && x.TrainingCourseID == c));
                    // FullName trims the joining space, e.g. "Ann" with no last name gives "Ann",
                    // and both names null give an empty string.
                    return new PlanUser
                    {
                        PlanId = r.p.ID,
                        PlanName = r.p.Name,
                        UserId = r.u.ID,
                        FullName = ((r.u.FirstName ?? "") + " " + (r.u.LastName ?? "")).Trim(),
                        DateEnrolled = r.e.DateCreated,
                        Deadline = period != null ? period.DeadlineDate : r.e.InitialDeadlineDate,
                        DateCompleted = period != null ? period.DateCompleted : null,
                        CourseCount = courses.Count,
                        CompletedCourseCount = done,
                        PercentComplete = courses.Count == 0 ? 0 : done * 100 / courses.Count
                    };
                });

                // ActiveAndComplete applies no filter.
                if (query.View == View.ActiveOnly)
                {
                    users = users.Where(u => u.DateCompleted == null);
                }
                else if (query.View == View.CompleteOnly)
                {
                    users = users.Where(u => u.DateCompleted != null);
                }
                if (!string.IsNullOrWhiteSpace(query.SearchText))
                {
                    // Lower-casing both sides makes this a case-insensitive substring test, so
                    // "an" matches "Joanna".
                    string text = query.SearchText.ToLower();
                    users = users.Where(u => (query.SearchPlanNamesInsteadOfUserNames ? u.PlanName : u.FullName ?? "").ToLower().Contains(text));
                }
                // The key is boxed to object so one variable can hold string and date keys; null
                // keys sort first ascending and last descending.
                Func<PlanUser, object> key;
                switch (query.OrderBy)
                {
                    case OrderBy.CompletedDate: key = u => u.DateCompleted; break;
                    case OrderBy.DateEnrolled: key = u => u.DateEnrolled; break;
                    case OrderBy.Deadline: key = u => u.Deadline; break;
                    default: key = u => u.PlanName; break;
                }
                users = query.OrderByDescending ? users.OrderByDescending(key) : users.OrderBy(key);
                // Materialised once, so Total and the page come from the same sorted list.
                List<PlanUser> all = users.ToList();
                // Example: Page 3 with PageSize 20 skips 40 rows and takes up to 20; Page 0
                // behaves as Page 1.
                return new Result
                {
                    Total = all.Count,
                    Users = all.Skip((Math.Max(query.Page, 1) - 1) * query.PageSize).Take(query.PageSize).ToList()
                };
            }
        }
    }
}
