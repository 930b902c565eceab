/*
 * Builds the filter choices for a learner's course list. VisibleToLearner gives the base query of
 * courses the learner may see. RetrieveTrainingCourseFiltersForLearner narrows that query by the
 * e-learning flag, the search words and the selected tags, audiences and sponsors. It then loads
 * the remaining course ids and lists the departments, audiences and non-retired tags those courses
 * use, as three DataTables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>Queries over the course catalogue.</summary>
    public partial class TrainingCourses
    {
        /// <summary>The courses a learner may see: active ones meant for one of the learner's audiences (or for everyone, -9999).</summary>
        internal static IQueryable<Entities.TrainingCourse> VisibleToLearner(DataContext dc, int userId)
        {
            // The learner's audience ids are loaded first, so the course query tests membership in
            // a plain list.
            List<int> audienceIds = dc.UserAudiences.Where(ua => ua.UserID == userId).Select(ua => ua.AudienceID).ToList();
            // Returns an unexecuted query for callers to extend; a course qualifies only through
            // an audience row that is one of the learner's or -9999, so a course with no audience
            // rows never shows.
            return dc.TrainingCourses.Where(tc => tc.IsActive && !tc.Deleted && !tc.Disabled)
                .Where(tc => tc.TrainingCourseAudiences.Any(tca => audienceIds.Contains(tca.AudienceID) || tca.AudienceID == -9999));
        }

        /// <summary>
        /// The sponsor, audience and tag choices of the learner's course list (three tables, in that order, each with a
        /// FilterType column), counting only the courses that the other selections and the search text leave.
        /// </summary>
        public DataSet RetrieveTrainingCourseFiltersForLearner(int userID, bool eLearningOnly, string searchText = null, List<int> selectedTags = null, List<int> selectedAudiences = null, List<int> selectedSponsors = null)
        {
            using (DataContext dc = Database.DataContext())
            {
                IQueryable<Entities.TrainingCourse> courses = VisibleToLearner(dc, userID);
                if (eLearningOnly)
                {
                    courses = courses.Where(tc => tc.ELearningContent);
                }
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    // Each word must appear in "Prefix - Number Title": the text "fire safety"
                    // keeps only courses whose combined text contains both fire and safety.
                    foreach (string term in searchText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        courses = courses.Where(tc => (tc.Prefix + " - " + tc.Number + " " + tc.Title).Contains(term));
                    }
                }
                // Within one kind of selection a course needs any one of the chosen ids; the kinds
                // combine, so a course must match every kind that has a selection, and null or
                // empty lists add no condition.
                if (selectedTags != null && selectedTags.Count > 0)
                {
                    courses = courses.Where(tc => tc.TrainingCourseTags.Any(t => selectedTags.Contains(t.TagID)));
                }
                if (selectedAudiences != null && selectedAudiences.Count > 0)
                {
                    courses = courses.Where(tc => tc.TrainingCourseAudiences.Any(a => selectedAudiences.Contains(a.AudienceID)));
                }
                if (selectedSponsors != null && selectedSponsors.Count > 0)
                {
                    courses = courses.Where(tc => tc.TrainingCourseDepartments.Any(d => selectedSponsors.Contains(d.DepartmentID)));
                }
                // The id list is loaded once and reused by the three lookups; when no course is
                // left, all three tables come back empty.
                List<int> courseIds = courses.Select(tc => tc.ID).ToList();

                // Distinct keeps a department used by several courses once; the list is then
                // sorted by name, as are audiences and tags.
                var departments = (from tcd in dc.TrainingCourseDepartments
                                   join d in dc.Departments on tcd.DepartmentID equals d.ID
                                   where courseIds.Contains(tcd.TrainingCourseID)
                                   select d).Distinct().OrderBy(d => d.Name).ToList();
                var audiences = (from tca in dc.TrainingCourseAudiences
                                 join a in dc.Audiences on tca.AudienceID equals a.ID
                                 where courseIds.Contains(tca.TrainingCourseID)
                                 select a).Distinct().OrderBy(a => a.Name).ToList();
                // Retired tags are never offered, even when a remaining course still carries them.
                var tags = (from tct in dc.TrainingCourseTags
                            join t in dc.Tags on tct.TagID equals t.ID
                            where courseIds.Contains(tct.TrainingCourseID) && !t.IsRetired
                            select t).Distinct().OrderBy(t => t.Name).ToList();

                var ds = new DataSet();
                // FilterType holds Department, Audience or Tag on every row of its table; only
                // departments carry ColorCode.
                ds.Tables.Add(DataTables.Make("Departments", departments,
                    DataTables.Col<DepartmentRow>("FilterType", d => "Department"), DataTables.Col<DepartmentRow>("ID", d => d.ID),
                    DataTables.Col<DepartmentRow>("Name", d => d.Name), DataTables.Col<DepartmentRow>("ColorCode", d => d.ColorCode)));
                ds.Tables.Add(DataTables.Make("Audiences", audiences,
                    DataTables.Col<AudienceRow>("FilterType", a => "Audience"), DataTables.Col<AudienceRow>("ID", a => a.ID),
                    DataTables.Col<AudienceRow>("Name", a => a.Name)));
                ds.Tables.Add(DataTables.Make("Tags", tags,
                    DataTables.Col<TagRow>("FilterType", t => "Tag"), DataTables.Col<TagRow>("ID", t => t.ID),
                    DataTables.Col<TagRow>("Name", t => t.Name)));
                return ds;
            }
        }
    }
}
