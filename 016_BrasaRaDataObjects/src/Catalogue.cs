/*
 * Answers questions about a single course: which audiences, sponsors, tags, endorsed courses and
 * agency credits it has, whether a user may see it, and whether the user's latest completion
 * counts as a success. Most methods open and dispose their own data context.
 * RegulatoryAgencyForActivity.ForCourse can instead run on a context the caller passes, and then
 * leaves it open. DataFramework creates its users and training parts on first read and returns
 * those same instances afterwards. DataFrameworkUsers resolves the signed-in user whenever no user
 * has been set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class Audiences
    {
        /// <summary>True when the course is for everyone (-9999) or for one of the user's audiences.</summary>
        public bool UserIsMemberOfTrainingCourseAudience(int trainingCourseId, int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                var audienceIds = dc.TrainingCourseAudiences.Where(a => a.TrainingCourseID == trainingCourseId).Select(a => a.AudienceID).ToList();
                // A course linked to everyone is visible to any user, so the user's audiences are
                // not read at all.
                if (audienceIds.Contains(-9999))
                {
                    return true;
                }
                // True when the user shares at least one audience with the course; a course with
                // no audience links gives an empty list and so false.
                return dc.UserAudiences.Any(ua => ua.UserID == userId && audienceIds.Contains(ua.AudienceID));
            }
        }

        /// <summary>The course's audiences (AudienceID, Name); -9999 stands for everyone.</summary>
        public DataSet RetrieveAllForTrainingCourse(int trainingCourseId, int learnerId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The left join keeps audience links that have no Audiences row, giving them a
                // null Name instead of dropping them; the everyone link depends on this.
                var rows = (from tca in dc.TrainingCourseAudiences
                            join a in dc.Audiences on tca.AudienceID equals a.ID into named
                            from a in named.DefaultIfEmpty()
                            where tca.TrainingCourseID == trainingCourseId
                            select new { tca.AudienceID, Name = a == null ? null : a.Name }).ToList();
                var ds = new DataSet();
                var table = new DataTable("Audiences");
                table.Columns.Add("AudienceID", typeof(int));
                table.Columns.Add("Name", typeof(string));
                // Sorting happens before the everyone name is substituted, so rows with a null
                // Name sort first.
                foreach (var row in rows.OrderBy(r => r.Name))
                {
                    // The everyone row shows the localised "Everyone" text instead of its stored
                    // name.
                    table.Rows.Add(row.AudienceID, row.AudienceID == -9999 ? DataUtils.GetGlobalResource("Everyone") : row.Name);
                }
                ds.Tables.Add(table);
                return ds;
            }
        }
    }

    public partial class Departments
    {
        /// <summary>The course's sponsors (DepartmentID, Name, ColorCode).</summary>
        public DataSet RetrieveAllForTrainingCourse(int trainingCourseId, bool includeRetired)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The inner join drops links to departments that no longer exist; ordering by name
                // is done in the query.
                var rows = (from tcd in dc.TrainingCourseDepartments
                            join d in dc.Departments on tcd.DepartmentID equals d.ID
                            where tcd.TrainingCourseID == trainingCourseId
                            orderby d.Name
                            select d).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Departments", rows, DataTables.Col<DepartmentRow>("DepartmentID", d => d.ID),
                    DataTables.Col<DepartmentRow>("Name", d => d.Name), DataTables.Col<DepartmentRow>("ColorCode", d => d.ColorCode)));
                return ds;
            }
        }
    }

    /// <summary>A tag (topic) of courses and resources.</summary>
    public class Tag
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsRetired { get; set; }

        /// <summary>
        /// Returns false and leaves every property unchanged when no tag has the ID; otherwise it
        /// copies the row and returns true.
        /// </summary>
        public bool Retrieve(int id)
        {
            using (DataContext dc = Database.DataContext())
            {
                TagRow row = dc.Tags.FirstOrDefault(t => t.ID == id);
                if (row == null)
                {
                    return false;
                }
                ID = row.ID;
                Name = row.Name;
                Description = row.Description;
                IsRetired = row.IsRetired;
                return true;
            }
        }
    }

    public partial class Tags
    {
        /// <summary>The course's tags by name (retired ones too when asked).</summary>
        public static List<Tag> RetrieveAllForTrainingCourse(int trainingCourseId, bool includeRetired, bool orderByName)
        {
            using (DataContext dc = Database.DataContext())
            {
                // With includeRetired false, retired tags are filtered out in the query itself.
                var rows = (from tct in dc.TrainingCourseTags
                            join t in dc.Tags on tct.TagID equals t.ID
                            where tct.TrainingCourseID == trainingCourseId && (includeRetired || !t.IsRetired)
                            select t).ToList();
                // Without orderByName no ordering is applied, so rows come back in whatever order
                // the query yields.
                if (orderByName)
                {
                    rows = rows.OrderBy(t => t.Name).ToList();
                }
                // Rows are copied into Tag objects so callers do not hold the entity rows.
                return rows.Select(t => new Tag { ID = t.ID, Name = t.Name, Description = t.Description, IsRetired = t.IsRetired }).ToList();
            }
        }
    }

    /// <summary>Courses recommended with a course.</summary>
    public class Endorsement
    {
        public class Item
        {
            public int TrainingCourseID;
            public string Title;
            public string Comment;
        }

        public int TrainingCourseID;
        public List<Item> EndorsementItems;

        /// <summary>The courses endorsed with the course (active ones only, unless asked), as one endorsement.</summary>
        public static List<Endorsement> GetEndorsements(int trainingCourseId, bool activeOnly, bool includeDeleted)
        {
            using (DataContext dc = Database.DataContext())
            {
                // The active and deleted filters test the endorsed course, not the course doing
                // the endorsing.
                var items = (from e in dc.TrainingCourseEndorsements
                             join tc in dc.TrainingCourses on e.EndorsedTrainingCourseID equals tc.ID
                             where e.TrainingCourseID == trainingCourseId && (!activeOnly || tc.IsActive) && (includeDeleted || !tc.Deleted)
                             orderby tc.Title
                             select new Item { TrainingCourseID = tc.ID, Title = tc.Title, Comment = e.Comment }).ToList();
                // Always returns a list of exactly one endorsement, whose item list may be empty.
                return new List<Endorsement> { new Endorsement { TrainingCourseID = trainingCourseId, EndorsementItems = items } };
            }
        }
    }

    public partial class DataFrameworkTraining
    {
        public partial class CourseQueries
        {
            /// <summary>True when the user's latest status of the course is completed or passed.</summary>
            public bool IsCourseCompletedSuccessfully(int trainingCourseId, int userId)
            {
                using (DataContext dc = Database.DataContext())
                {
                    // Only the newest completion by DateCompleted counts; earlier ones are
                    // ignored.
                    var latest = dc.TrainingCourseCompletions.Where(c => c.TrainingCourseID == trainingCourseId && c.UserID == userId)
                        .OrderByDescending(c => c.DateCompleted).FirstOrDefault();
                    // No completion gives false, and a Passed row followed by a newer row of
                    // another status also gives false.
                    return latest != null && (latest.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Complete || latest.TrainingCourseCompletionStatusID == (int)TrainingCourseCompletion.CompletionStatus.Passed);
                }
            }
        }

        /// <summary>
        /// Each DataFrameworkTraining instance gets its own CourseQueries.
        /// </summary>
        public CourseQueries courses = new CourseQueries();
    }

    public partial class DataFrameworkUsers
    {
        private User _user;

        /// <summary>The user a page works on: the signed-in user unless a page sets another (the user manager).</summary>
        public User user
        {
            // With no user set, the signed-in user is fetched again on every read and not stored;
            // setting null falls back to the signed-in user.
            get { return _user ?? User.GetCurrentUser(true); }
            set { _user = value; }
        }
    }

    public partial class DataFramework
    {
        private DataFrameworkUsers _users;

        public DataFrameworkUsers users
        {
            // Created on first read and then reused for the life of this DataFramework instance.
            get { return _users ?? (_users = new DataFrameworkUsers()); }
        }

        private DataFrameworkTraining _training;

        public DataFrameworkTraining training
        {
            get { return _training ?? (_training = new DataFrameworkTraining()); }
        }
    }
}

namespace BrasaRa.DataObjects.SharedModels
{
    /// <summary>An agency whose credits an activity (a course) awards, with the credits.</summary>
    public class RegulatoryAgencyForActivity
    {
        public class Credit
        {
            public int CreditID;
            public string Name;
            public decimal CreditsAwarded;
            public decimal SelfStudyCreditsAwarded;
        }

        public int AgencyID;
        public string Name;
        public List<Credit> Credits;

        public static List<RegulatoryAgencyForActivity> ForCourse(int trainingCourseId, DataContext context = null)
        {
            // Only a context that this method creates is disposed in the finally block.
            DataContext dc = context ?? Database.DataContext();
            try
            {
                // Three inner joins, so a course credit whose credit row or agency row is missing
                // is left out.
                var credits = (from cc in dc.TrainingCourseCredits
                               join cr in dc.RegulatoryAgencyCredits on cc.CreditID equals cr.ID
                               join a in dc.RegulatoryAgencies on cr.AgencyID equals a.ID
                               where cc.TrainingCourseID == trainingCourseId
                               select new { a, cr, cc }).ToList();
                // Course credits 4 and 9 from agency 2 "Bar" and 11 from agency 5 "Alpha" give two
                // entries: Alpha with one credit, then Bar with two.
                return credits.GroupBy(x => x.a.ID).Select(g => new RegulatoryAgencyForActivity
                {
                    AgencyID = g.Key,
                    Name = g.First().a.Name,
                    Credits = g.Select(x => new Credit { CreditID = x.cr.ID, Name = x.cr.Name, CreditsAwarded = x.cc.CreditsAwarded, SelfStudyCreditsAwarded = x.cc.SelfStudyCreditsAwarded }).ToList()
                }).OrderBy(r => r.Name).ToList();
            }
            finally
            {
                // A context the caller passed is left open for the caller to dispose.
                if (context == null)
                {
                    dc.Dispose();
                }
            }
        }
    }
}
