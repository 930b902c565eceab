/*
 * Supplies the search boxes of the manager and learner sites. Each method opens its own
 * DataContext, reads rows into a private row class and orders them, in memory where the sort key
 * is built from several columns. It then hands the rows to DataTables.Make with the column names
 * callers read; the user search instead returns a list of UserManagers.Learner. The plan search
 * first asks UserManagers for the manager's learners, then keeps only the personal plans whose
 * learner is among them.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class TrainingCourses
    {
        /// <summary>
        /// Row shape of the course search, with Label already joined from prefix and number.
        /// </summary>
        private class SearchCourse
        {
            public int ID;
            public string Label;
            public string Title;
            public string Description;
        }

        /// <summary>The active courses for the manager site's search box (ID, Label "Prefix-Number", Title, FullName "Label: Title", Description).</summary>
        public DataSet RetrieveForManagerSearch(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Inactive and deleted courses are left out. ToList comes before OrderBy, so the
                // sort runs in memory as text on the joined label: prefix ABC with number 101
                // gives ABC-101, and ABC-20 sorts after ABC-101.
                var courses = dc.TrainingCourses.Where(tc => tc.IsActive && !tc.Deleted)
                    .Select(tc => new SearchCourse { ID = tc.ID, Label = tc.Prefix + "-" + tc.Number, Title = tc.Title, Description = tc.Description })
                    .ToList().OrderBy(c => c.Label).ToList();
                var ds = new DataSet();
                // FullName is computed for each row from label and title, so ABC-101 with title
                // Safety gives ABC-101: Safety.
                ds.Tables.Add(DataTables.Make("Courses", courses, DataTables.Col<SearchCourse>("ID", c => c.ID), DataTables.Col<SearchCourse>("Label", c => c.Label),
                    DataTables.Col<SearchCourse>("Title", c => c.Title), DataTables.Col<SearchCourse>("FullName", c => c.Label + ": " + c.Title),
                    DataTables.Col<SearchCourse>("Description", c => c.Description)));
                return ds;
            }
        }
    }

    public partial class TrainingLearningPlans
    {
        private class SearchPlan
        {
            public int ID;
            public string Name;
            public string Description;
            public string LearnerName;
        }

        /// <summary>
        /// The plans for the manager site's search box (ID, Name, Description, LearnerName): the group plans, and the
        /// personal plans of the manager's reports (every personal plan for training staff), with their learner's name.
        /// </summary>
        public DataSet RetrieveForManagerSearch(int userId, bool isTraining)
        {
            // For training staff, reports stays null, which later admits every personal plan.
            // Otherwise it holds the user IDs of the learners returned for this manager. This call
            // runs before the context below is opened.
            var reports = isTraining ? null : UserManagers.RetrieveLearners(userId, false, null, -1, -1, 1, int.MaxValue).Select(l => l.UserID).ToList();
            using (DataContext dc = Database.DataContext())
            {
                // All non-deleted plans are loaded and then filtered in the loop.
                var plans = dc.LearningPlans.Where(p => !p.Deleted).ToList();
                var personalIds = plans.Where(p => p.IsPersonal).Select(p => p.ID).ToList();
                // Enrolled users of the personal plans only, joined to their names; one plan may
                // yield several rows here.
                var learners = (from e in dc.LearningPlanEnrolledUsers
                                join u in dc.Users on e.UserID equals u.ID
                                where personalIds.Contains(e.LearningPlanID)
                                select new { e.LearningPlanID, u.ID, u.FirstName, u.LastName }).ToList();
                var rows = new List<SearchPlan>();
                foreach (LearningPlanRow plan in plans.OrderBy(p => p.Name))
                {
                    // Group plans are always kept, with an empty learner name.
                    if (!plan.IsPersonal)
                    {
                        rows.Add(new SearchPlan { ID = plan.ID, Name = plan.Name, Description = plan.Description, LearnerName = "" });
                        continue;
                    }
                    // Only the first enrolment row found is used. A personal plan with no enrolled
                    // user is dropped.
                    var learner = learners.FirstOrDefault(l => l.LearningPlanID == plan.ID);
                    if (learner != null && (reports == null || reports.Contains(learner.ID)))
                    {
                        // Null name parts become empty and the result is trimmed, so a learner
                        // with only the last name Smith shows as Smith.
                        rows.Add(new SearchPlan { ID = plan.ID, Name = plan.Name, Description = plan.Description, LearnerName = ((learner.FirstName ?? "") + " " + (learner.LastName ?? "")).Trim() });
                    }
                }
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Plans", rows, DataTables.Col<SearchPlan>("ID", p => p.ID), DataTables.Col<SearchPlan>("Name", p => p.Name),
                    DataTables.Col<SearchPlan>("Description", p => p.Description), DataTables.Col<SearchPlan>("LearnerName", p => p.LearnerName)));
                return ds;
            }
        }
    }

    public partial class Users
    {
        /// <summary>Every user who is not disabled, by name, for the search boxes.</summary>
        public static List<UserManagers.Learner> RetrieveForLearnerSearch()
        {
            using (DataContext dc = Database.DataContext())
            {
                // Disabled users are left out. Ordering by last name, then first name, runs in the
                // query; FullName is built in memory after ToList and trimmed the same way as in
                // the plan search.
                return dc.Users.Where(u => !u.Disabled).OrderBy(u => u.LastName).ThenBy(u => u.FirstName).ToList()
                    .Select(u => new UserManagers.Learner { UserID = u.ID, FullName = ((u.FirstName ?? "") + " " + (u.LastName ?? "")).Trim(), LocationID = u.LocationID }).ToList();
            }
        }
    }

    public partial class RegulatoryAgencyCredits
    {
        private class SearchCredit
        {
            public int CreditID;
            public string FullCreditName;
            public string AgencyDescription;
            public string CreditDescription;
        }

        /// <summary>Every credit for the search boxes (CreditID, FullCreditName "Agency: Credit", AgencyDescription, CreditDescription).</summary>
        public DataSet RetrieveForLearnerSearch()
        {
            using (DataContext dc = Database.DataContext())
            {
                // The inner join leaves out any credit whose AgencyID matches no agency. Sorting
                // by the joined name happens in memory after ToList.
                var credits = (from cr in dc.RegulatoryAgencyCredits
                               join a in dc.RegulatoryAgencies on cr.AgencyID equals a.ID
                               select new SearchCredit { CreditID = cr.ID, FullCreditName = a.Name + ": " + cr.Name, AgencyDescription = a.Description, CreditDescription = cr.Description })
                    .ToList().OrderBy(c => c.FullCreditName).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Credits", credits, DataTables.Col<SearchCredit>("CreditID", c => c.CreditID), DataTables.Col<SearchCredit>("FullCreditName", c => c.FullCreditName),
                    DataTables.Col<SearchCredit>("AgencyDescription", c => c.AgencyDescription), DataTables.Col<SearchCredit>("CreditDescription", c => c.CreditDescription)));
                return ds;
            }
        }
    }
}
