/*
 * Lists the audiences, sponsoring departments, tags and regulatory credits that are linked to at
 * least one course a given learner may see. Each public lookup opens its own data context and
 * passes it to LearnerCatalogue.VisibleCourseIds, so the visibility rule is written once and runs
 * inside the same context. The lookup then reads the distinct linked IDs from that kind's course
 * link table and loads those rows ordered by name. The credits lookup returns a DataSet of one
 * table instead of a list, shaped either as credits or as their agencies.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects.Entities
{
    public partial class Audiences_GetReferencedForLearnerResult
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public partial class Departments_GetReferencedForLearnerResult
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }

    public partial class Tags_GetReferencedForLearnerResult
    {
        public int ID { get; set; }
        public string Name { get; set; }
    }
}

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// Holds the course visibility rule that all four referenced-item lookups share; it never opens
    /// or disposes a context itself, so the caller's context must still be open.
    /// </summary>
    internal static class LearnerCatalogue
    {
        /// <summary>
        /// The IDs of the courses the learner may see: not deleted, active (inactive ones too when asked), and meant for
        /// everyone (-9999) or one of the learner's audiences.
        /// </summary>
        internal static List<int> VisibleCourseIds(DataContext dc, int userId, bool includeInactive)
        {
            // The list is materialised so the everyone ID can be appended before it is used as a
            // Contains filter.
            var audienceIds = dc.UserAudiences.Where(ua => ua.UserID == userId).Select(ua => ua.AudienceID).ToList();
            // Appending -9999 makes courses meant for everyone match even for a user in no
            // audience; a user in audiences 3 and 7 searches for [3, 7, -9999].
            audienceIds.Add(-9999);
            // Distinct is needed because a course linked to two of the user's audiences, such as 3
            // and -9999, would otherwise appear twice.
            var open = dc.TrainingCourseAudiences.Where(a => audienceIds.Contains(a.AudienceID)).Select(a => a.TrainingCourseID).Distinct().ToList();
            // Deleted courses are always excluded, whatever includeInactive says; inactive ones
            // pass only when it is true.
            return dc.TrainingCourses.Where(tc => !tc.Deleted && (includeInactive || tc.IsActive) && open.Contains(tc.ID)).Select(tc => tc.ID).ToList();
        }
    }

    public partial class Audiences
    {
        /// <summary>The audiences (other than everyone) that the courses the learner may see are meant for, by name.</summary>
        public static List<Audiences_GetReferencedForLearnerResult> GetReferencedAudiencesForLearner(int userId, bool includeInactiveCourses)
        {
            using (DataContext dc = Database.DataContext())
            {
                var courses = LearnerCatalogue.VisibleCourseIds(dc, userId, includeInactiveCourses);
                // Collects every audience linked to any visible course, not only the user's own
                // audiences.
                var ids = dc.TrainingCourseAudiences.Where(a => courses.Contains(a.TrainingCourseID)).Select(a => a.AudienceID).Distinct().ToList();
                // Only IDs that have an Audiences row produce a result, so a linked ID with no
                // such row is dropped here.
                return dc.Audiences.Where(a => ids.Contains(a.ID)).OrderBy(a => a.Name)
                    .Select(a => new Audiences_GetReferencedForLearnerResult { ID = a.ID, Name = a.Name, Description = a.Description }).ToList();
            }
        }
    }

    public partial class Departments
    {
        /// <summary>The sponsors of the courses the learner may see, by name.</summary>
        public static List<Departments_GetReferencedForLearnerResult> GetReferencedDepartmentsForLearner(int userId, bool includeInactiveCourses)
        {
            using (DataContext dc = Database.DataContext())
            {
                var courses = LearnerCatalogue.VisibleCourseIds(dc, userId, includeInactiveCourses);
                // A department sponsoring several visible courses is counted once thanks to
                // Distinct.
                var ids = dc.TrainingCourseDepartments.Where(d => courses.Contains(d.TrainingCourseID)).Select(d => d.DepartmentID).Distinct().ToList();
                return dc.Departments.Where(d => ids.Contains(d.ID)).OrderBy(d => d.Name)
                    .Select(d => new Departments_GetReferencedForLearnerResult { ID = d.ID, Name = d.Name, Description = d.Description }).ToList();
            }
        }
    }

    public partial class Tags
    {
        /// <summary>The tags (not retired) of the courses the learner may see, by name.</summary>
        public static List<Tags_GetReferencedForLearnerResult> GetReferencedTagsForLearner(int userId, bool includeInactiveCourses)
        {
            using (DataContext dc = Database.DataContext())
            {
                var courses = LearnerCatalogue.VisibleCourseIds(dc, userId, includeInactiveCourses);
                var ids = dc.TrainingCourseTags.Where(t => courses.Contains(t.TrainingCourseID)).Select(t => t.TagID).Distinct().ToList();
                // Retired tags are removed only at this step, so a retired tag is left out even
                // when visible courses still carry it.
                return dc.Tags.Where(t => ids.Contains(t.ID) && !t.IsRetired).OrderBy(t => t.Name)
                    .Select(t => new Tags_GetReferencedForLearnerResult { ID = t.ID, Name = t.Name, Description = t.Description }).ToList();
            }
        }
    }

    public partial class RegulatoryAgencyCredits
    {
        /// <summary>
        /// A flat row joining one credit to its agency; both output shapes are projected from a
        /// list of these.
        /// </summary>
        private class ReferencedCredit
        {
            public int ID;
            public string CreditName;
            public int AgencyID;
            public string AgencyName;
            public string CreditDescription;
            public string AgencyDescription;
        }

        /// <summary>
        /// The credits the courses the learner may see award (ID, CreditName, AgencyID, AgencyName, and for the search box CreditID,
        /// Name, CreditDescription, AgencyDescription), by name; or, asked for
        /// agencies, those credits' agencies (ID, Name).
        /// </summary>
        public DataSet GetReferencedCreditsForLearner(int userId, bool includeInactiveCourses = false, bool agencies = false)
        {
            using (DataContext dc = Database.DataContext())
            {
                var courses = LearnerCatalogue.VisibleCourseIds(dc, userId, includeInactiveCourses);
                // Credit IDs are de-duplicated first, so a credit awarded by several visible
                // courses yields one row.
                var ids = dc.TrainingCourseCredits.Where(c => courses.Contains(c.TrainingCourseID)).Select(c => c.CreditID).Distinct().ToList();
                // The inner join drops any credit whose agency row is missing.
                var credits = (from cr in dc.RegulatoryAgencyCredits
                               join a in dc.RegulatoryAgencies on cr.AgencyID equals a.ID
                               where ids.Contains(cr.ID)
                               select new ReferencedCredit { ID = cr.ID, CreditName = cr.Name, AgencyID = a.ID, AgencyName = a.Name, CreditDescription = cr.Description, AgencyDescription = a.Description }).ToList();
                var ds = new DataSet();
                if (agencies)
                {
                    // Grouping by agency and keeping the first row gives one row per agency; with
                    // credits 4 and 9 both from agency 2, one row remains, and since only agency
                    // fields are read, which credit survives does not matter.
                    var rows = credits.GroupBy(c => c.AgencyID).Select(g => g.First()).OrderBy(c => c.AgencyName);
                    ds.Tables.Add(DataTables.Make("Agencies", rows, DataTables.Col<ReferencedCredit>("ID", c => c.AgencyID),
                        DataTables.Col<ReferencedCredit>("Name", c => c.AgencyName)));
                }
                else
                {
                    // The credit ID and name each appear twice, under ID and CreditID and under
                    // CreditName and Name, so both column sets carry the same values.
                    ds.Tables.Add(DataTables.Make("Credits", credits.OrderBy(c => c.CreditName), DataTables.Col<ReferencedCredit>("ID", c => c.ID),
                        DataTables.Col<ReferencedCredit>("CreditName", c => c.CreditName), DataTables.Col<ReferencedCredit>("AgencyID", c => c.AgencyID),
                        DataTables.Col<ReferencedCredit>("AgencyName", c => c.AgencyName), DataTables.Col<ReferencedCredit>("CreditID", c => c.ID),
                        DataTables.Col<ReferencedCredit>("Name", c => c.CreditName), DataTables.Col<ReferencedCredit>("CreditDescription", c => c.CreditDescription),
                        DataTables.Col<ReferencedCredit>("AgencyDescription", c => c.AgencyDescription)));
                }
                // The DataSet always holds exactly one table, named Agencies or Credits depending
                // on the flag.
                return ds;
            }
        }
    }
}
