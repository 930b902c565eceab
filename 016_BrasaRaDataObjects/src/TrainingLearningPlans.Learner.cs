/*
 * Builds the learner's plan lists and filter choices from the data context. VisibleToLearner picks
 * the plans the user may see, and Filter narrows them by text, tags, audiences and sponsors. Both
 * learner methods call those two in that order on one open context. RetrieveFilteredForUser then
 * joins in the user's progress rows from PlanUsers and their enrolment rows to compute each plan's
 * status. The partial TrainingLearningPlan and TrainingCourses classes add course lists in the
 * same ID/name table shape.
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
        /// The plans a learner sees: those the learner is enrolled in, and the public group plans meant for one of the
        /// learner's audiences (or for everyone, -9999).
        /// </summary>
        internal static List<LearningPlanRow> VisibleToLearner(DataContext dc, int userId)
        {
            // Only subscribed enrolments count, so an unsubscribed learner loses a plan unless its
            // audience rule brings it back.
            var enrolled = dc.LearningPlanEnrolledUsers.Where(e => e.UserID == userId && e.Subscribed).Select(e => e.LearningPlanID).ToList();
            var audienceIds = dc.UserAudiences.Where(ua => ua.UserID == userId).Select(ua => ua.AudienceID).ToList();
            // The value is added in memory after the learner's own audience rows are read, so
            // plans tied to it match for every learner.
            audienceIds.Add(-9999);
            // Distinct only trims the ID list; a plan tied to two of the learner's audiences would
            // otherwise appear twice here.
            var open = dc.LearningPlanAudiences.Where(a => audienceIds.Contains(a.AudienceID)).Select(a => a.LearningPlanID).Distinct().ToList();
            // Enrolled plans show whether public or personal or not; other plans need all three
            // audience conditions. Deleted plans drop out in both cases.
            return dc.LearningPlans.Where(p => !p.Deleted && (enrolled.Contains(p.ID) || (p.Public && !p.IsPersonal && open.Contains(p.ID)))).ToList();
        }

        /// <summary>
        /// Each non-empty filter narrows the result further (AND across kinds), while any matching
        /// ID within one kind keeps a plan (OR). Null or empty lists and blank text leave the plans
        /// untouched.
        /// </summary>
        private static IEnumerable<LearningPlanRow> Filter(DataContext dc, IEnumerable<LearningPlanRow> plans, string searchText, List<int> tags, List<int> audiences, List<int> sponsors)
        {
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Both sides are lowered, so the search ignores case, and a null name or
                // description counts as empty text.
                string text = searchText.ToLower();
                plans = plans.Where(p => (p.Name ?? "").ToLower().Contains(text) || (p.Description ?? "").ToLower().Contains(text));
            }
            if (tags != null && tags.Count > 0)
            {
                // The matching plan IDs are read into a list first, and the plans, already in
                // memory, are then checked against it.
                var ids = dc.LearningPlanTags.Where(t => tags.Contains(t.TagID)).Select(t => t.LearningPlanID).ToList();
                plans = plans.Where(p => ids.Contains(p.ID));
            }
            if (audiences != null && audiences.Count > 0)
            {
                var ids = dc.LearningPlanAudiences.Where(a => audiences.Contains(a.AudienceID)).Select(a => a.LearningPlanID).ToList();
                plans = plans.Where(p => ids.Contains(p.ID));
            }
            if (sponsors != null && sponsors.Count > 0)
            {
                var ids = dc.LearningPlanDepartments.Where(d => sponsors.Contains(d.DepartmentID)).Select(d => d.LearningPlanID).ToList();
                plans = plans.Where(p => ids.Contains(p.ID));
            }
            // ToList runs the deferred Where chain now, while the caller's context is still open.
            return plans.ToList();
        }

        /// <summary>The sponsor, audience and tag choices of the learner's plans (three tables with a FilterType column).</summary>
        public DataSet RetrieveLearningPlanFiltersForLearner(int userId, string searchText, List<int> tags, List<int> audiences, List<int> sponsors)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The same filters the plan list uses are applied here, so the choices offered
                // match the plans the learner would see.
                var planIds = Filter(dc, VisibleToLearner(dc, userId), searchText, tags, audiences, sponsors).Select(p => p.ID).ToList();
                var departments = (from d in dc.LearningPlanDepartments join x in dc.Departments on d.DepartmentID equals x.ID where planIds.Contains(d.LearningPlanID) select x).Distinct().OrderBy(x => x.Name).ToList();
                var audienceRows = (from a in dc.LearningPlanAudiences join x in dc.Audiences on a.AudienceID equals x.ID where planIds.Contains(a.LearningPlanID) select x).Distinct().OrderBy(x => x.Name).ToList();
                // Retired tags are left out even when a visible plan still carries them.
                var tagRows = (from t in dc.LearningPlanTags join x in dc.Tags on t.TagID equals x.ID where planIds.Contains(t.LearningPlanID) && !x.IsRetired select x).Distinct().OrderBy(x => x.Name).ToList();
                var ds = new DataSet();
                // The constant FilterType column lets a consumer that merges the three tables tell
                // the kinds apart.
                ds.Tables.Add(DataTables.Make("Departments", departments, DataTables.Col<DepartmentRow>("FilterType", d => "Department"), DataTables.Col<DepartmentRow>("ID", d => d.ID),
                    DataTables.Col<DepartmentRow>("Name", d => d.Name), DataTables.Col<DepartmentRow>("ColorCode", d => d.ColorCode)));
                ds.Tables.Add(DataTables.Make("Audiences", audienceRows, DataTables.Col<AudienceRow>("FilterType", a => "Audience"), DataTables.Col<AudienceRow>("ID", a => a.ID), DataTables.Col<AudienceRow>("Name", a => a.Name)));
                ds.Tables.Add(DataTables.Make("Tags", tagRows, DataTables.Col<TagRow>("FilterType", t => "Tag"), DataTables.Col<TagRow>("ID", t => t.ID), DataTables.Col<TagRow>("Name", t => t.Name)));
                return ds;
            }
        }

        /// <summary>
        /// The learner's plans (ID, Name, isPersonal, IsEnrolled, SelfEnrolled, Category, PercentComplete, DepartmentList "id|color,...",
        /// PeriodDeadlineDate, TimeZoneID, DateCompleted, AllowCompletionAfterDeadline: no plan here takes completions after its
        /// deadline), by status: 1 not started, 2 under way, 3 completed, other: all; by name.
        /// </summary>
        public DataView RetrieveFilteredForUser(int userId, List<int> sponsors, List<int> audiences, List<int> tags, string currentPeriodLabel, string searchText, int status)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Filtering runs before the status filter below, which is applied row by row.
                var plans = Filter(dc, VisibleToLearner(dc, userId), searchText, tags, audiences, sponsors).ToList();
                // PageSize int.MaxValue fetches every progress row in a single page.
                var progress = PlanUsers.Get(new PlanUsers.Query { UserId = userId, View = PlanUsers.View.ActiveAndComplete, PageSize = int.MaxValue }).Users.ToList();
                // All enrolment rows are loaded, subscribed or not; they only feed the
                // SelfEnrolled column.
                var enrolments = dc.LearningPlanEnrolledUsers.Where(e => e.UserID == userId).ToList();
                var planIds = plans.Select(p => p.ID).ToList();
                var departments = (from d in dc.LearningPlanDepartments join x in dc.Departments on d.DepartmentID equals x.ID where planIds.Contains(d.LearningPlanID) select new { d.LearningPlanID, x.ID, x.ColorCode }).ToList();
                var table = new DataTable("Plans");
                foreach (string column in new[] { "ID", "Name", "isPersonal", "IsEnrolled", "SelfEnrolled", "Category", "PercentComplete", "DepartmentList", "PeriodDeadlineDate", "TimeZoneID", "DateCompleted", "AllowCompletionAfterDeadline" })
                {
                    // Every column is typed object, so DBNull and mixed value types fit.
                    table.Columns.Add(column, typeof(object));
                }
                foreach (LearningPlanRow plan in plans.OrderBy(p => p.Name))
                {
                    PlanUser mine = progress.FirstOrDefault(p => p.PlanId == plan.ID);
                    var enrolment = enrolments.FirstOrDefault(e => e.LearningPlanID == plan.ID);
                    // A plan with no progress row gets 0, which never equals 1 to 3, so it shows
                    // only when status is outside that range. Example: CourseCount 4 and 100
                    // percent give 3 even without a completion date. With CourseCount 0 and 100
                    // percent, the percent test gives 2.
                    int planStatus = mine == null ? 0 : (mine.DateCompleted != null || (mine.CourseCount > 0 && mine.PercentComplete == 100) ? 3 : (mine.PercentComplete > 0 ? 2 : 1));
                    if ((status == 1 || status == 2 || status == 3) && planStatus != status)
                    {
                        continue;
                    }
                    // Department 4 with color code C becomes "4|C", and several are joined with
                    // commas below.
                    var planDepartments = departments.Where(d => d.LearningPlanID == plan.ID).Select(d => d.ID + "|" + d.ColorCode).ToList();
                    // IsEnrolled depends on a progress row, not on an enrolment row, and the
                    // period label is set only then.
                    table.Rows.Add(plan.ID, plan.Name, plan.IsPersonal, mine == null ? 0 : 1, enrolment != null && enrolment.SelfEnrolled, mine == null ? "" : currentPeriodLabel,
                        mine == null ? (object)DBNull.Value : mine.PercentComplete, planDepartments.Count == 0 ? (object)DBNull.Value : string.Join(",", planDepartments),
                        mine == null || mine.Deadline == null ? (object)DBNull.Value : mine.Deadline.Value, plan.TimeZoneID,
                        mine == null || mine.DateCompleted == null ? (object)DBNull.Value : mine.DateCompleted.Value, false);
                }
                // Rows were added in name order, so the default view keeps that order.
                return table.DefaultView;
            }
        }
    }

    public partial class TrainingLearningPlan
    {
        /// <summary>The plan's courses in order (TrainingCourseID, Title, Prefix, Number).</summary>
        public DataSet RetrieveTrainingCourses()
        {
            // The query compares against this local copy of the plan's ID.
            int planId = ID;
            using (DataContext dc = Database.DataContext())
            {
                // SortOrder sets the course order in the table.
                var courses = (from pc in dc.LearningPlanCourses
                               join tc in dc.TrainingCourses on pc.TrainingCourseID equals tc.ID
                               where pc.LearningPlanID == planId
                               orderby pc.SortOrder
                               select tc).ToList();
                var ds = new DataSet();
                // The course title fills both the Title and Name columns, so readers of either
                // column get the same text.
                ds.Tables.Add(DataTables.Make("Courses", courses, DataTables.Col<Entities.TrainingCourse>("TrainingCourseID", c => c.ID),
                    DataTables.Col<Entities.TrainingCourse>("Title", c => c.Title), DataTables.Col<Entities.TrainingCourse>("Name", c => c.Title), DataTables.Col<Entities.TrainingCourse>("Prefix", c => c.Prefix),
                    DataTables.Col<Entities.TrainingCourse>("Number", c => c.Number)));
                return ds;
            }
        }
    }

    public partial class TrainingCourses
    {
        /// <summary>The active courses (ID, fullname), for those who build plans (all of them, e-learning ones or not).</summary>
        public DataSet RetrieveListForLearner(bool includeELearning, bool eLearningOnly)
        {
            using (DataContext dc = Database.DataContext())
            {
                // includeELearning false drops e-learning courses, and eLearningOnly true keeps
                // only them. With false and true together no course passes.
                var courses = dc.TrainingCourses.Where(c => c.IsActive && !c.Deleted && !c.Disabled && (includeELearning || !c.ELearningContent) && (!eLearningOnly || c.ELearningContent))
                    .OrderBy(c => c.Prefix).ThenBy(c => c.Number).ToList();
                var ds = new DataSet();
                // Example: prefix "SAF", number "101" and title "Basics" give "SAF-101 Basics".
                ds.Tables.Add(DataTables.Make("Courses", courses, DataTables.Col<Entities.TrainingCourse>("ID", c => c.ID),
                    DataTables.Col<Entities.TrainingCourse>("fullname", c => c.Prefix + "-" + c.Number + " " + c.Title)));
                return ds;
            }
        }

        /// <summary>The courses the signed-in learner may see (ID, fullname "prefix-number title"), by name.</summary>
        public DataSet RetrieveListForLearner()
        {
            using (DataContext dc = Database.DataContext())
            {
                // The user comes from User.CurrentUserID, so the result depends on who is signed
                // in, not on an argument.
                var courses = VisibleToLearner(dc, User.CurrentUserID).OrderBy(c => c.Prefix).ThenBy(c => c.Number).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Courses", courses, DataTables.Col<Entities.TrainingCourse>("ID", c => c.ID),
                    DataTables.Col<Entities.TrainingCourse>("fullname", c => c.Prefix + "-" + c.Number + " " + c.Title)));
                return ds;
            }
        }
    }
}
