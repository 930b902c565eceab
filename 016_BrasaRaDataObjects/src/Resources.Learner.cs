/*
 * Builds DataSets for two screens: courses whose published on-demand content has no resource
 * attached yet, and the filter choices (sponsors, audiences, tags) for a learner browsing the
 * resource library. RetrieveResourceFiltersForLearner narrows the resources in steps: audience
 * visibility, the active and learning-site flags, text search, then each chosen filter list. It
 * then gathers the distinct sponsors, audiences and tags of what is left. Both methods load ID
 * lists into memory and filter with Contains, and Filters turns each FilterRow list into a table
 * through DataTables.Make.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    public partial class Resources
    {
        /// <summary>
        /// One filter choice; ColorCode is only filled for departments and stays null for audiences
        /// and tags.
        /// </summary>
        private class FilterRow
        {
            public int ID;
            public string Name;
            public string ColorCode;
        }

        /// <summary>
        /// The courses whose on-demand content is published but not yet in the resource library (no resource attached),
        /// searched by title (ID, Title).
        /// </summary>
        public DataSet GetResourcesToMigrate(string searchText)
        {
            using (DataContext dc = Database.DataContext())
            {
                // IDs of every course that already has a resource link, loaded once and then used
                // in Contains, which becomes an IN list in the course query.
                var attached = dc.TrainingCourseResources.Select(r => r.TrainingCourseID).Distinct().ToList();
                var courses = dc.TrainingCourses.Where(tc => !tc.Deleted && tc.HasPublishedOnDemandContent
                        && tc.OnDemandContentType != (int)TrainingCourse.OnDemandContentTypes.None && !attached.Contains(tc.ID))
                    .OrderBy(tc => tc.Title).ToList();
                // A case-insensitive substring match on the title, done in memory after sorting,
                // so the title order is kept.
                if (!string.IsNullOrEmpty(searchText))
                {
                    string text = searchText.ToLower();
                    courses = courses.Where(tc => (tc.Title ?? "").ToLower().Contains(text)).ToList();
                }
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Courses", courses, DataTables.Col<Entities.TrainingCourse>("ID", tc => tc.ID), DataTables.Col<Entities.TrainingCourse>("Title", tc => tc.Title)));
                return ds;
            }
        }

        /// <summary>
        /// The sponsors, audiences and tags (three tables, in that order: FilterType, ID, Name, ColorCode) of the resources
        /// the learner may see (active, shown on the learning site, for everyone or one of the learner's audiences) that
        /// match the search text and the filters already chosen.
        /// </summary>
        public DataSet RetrieveResourceFiltersForLearner(int userId, string searchText, List<int> tags, List<int> audiences, List<int> sponsors)
        {
            using (DataContext dc = Database.DataContext())
            {
                var audienceIds = dc.UserAudiences.Where(ua => ua.UserID == userId).Select(ua => ua.AudienceID).ToList();
                // -9999 is the everyone audience, so resources shared with everyone are visible to
                // every learner, even one with no audiences.
                audienceIds.Add(-9999);
                var visible = dc.ResourceAudiences.Where(ra => audienceIds.Contains(ra.AudienceID)).Select(ra => ra.ResourceRowID).Distinct().ToList();
                var resources = dc.Resources.Where(r => r.IsActive && r.IsVisibleInLearningSite && visible.Contains(r.ID)).ToList();
                // Whitespace-only text is ignored; otherwise a resource matches when its name or
                // description contains the text, case-insensitively.
                if (!string.IsNullOrWhiteSpace(searchText))
                {
                    string text = searchText.ToLower();
                    resources = resources.Where(r => (r.DisplayName ?? "").ToLower().Contains(text) || (r.Description ?? "").ToLower().Contains(text)).ToList();
                }
                var ids = resources.Select(r => r.ID).ToList();
                // The link rows of all visible resources are loaded once, so the filter steps
                // below run in memory.
                var resourceTags = dc.ResourceTags.Where(t => ids.Contains(t.ResourceRowID)).ToList();
                var resourceAudiences = dc.ResourceAudiences.Where(a => ids.Contains(a.ResourceRowID)).ToList();
                var resourceSponsors = dc.ResourceDepartments.Where(d => ids.Contains(d.ResourceRowID)).ToList();
                // Each non-empty list narrows ids. A resource stays if it has any ID of that list,
                // and the lists combine as AND: tags [3,5] with sponsors [2] keep resources with
                // tag 3 or 5 and sponsor 2. A null or empty list filters nothing.
                if (tags != null && tags.Count > 0)
                {
                    ids = ids.Where(id => resourceTags.Any(t => t.ResourceRowID == id && tags.Contains(t.TagID))).ToList();
                }
                if (audiences != null && audiences.Count > 0)
                {
                    ids = ids.Where(id => resourceAudiences.Any(a => a.ResourceRowID == id && audiences.Contains(a.AudienceID))).ToList();
                }
                if (sponsors != null && sponsors.Count > 0)
                {
                    ids = ids.Where(id => resourceSponsors.Any(d => d.ResourceRowID == id && sponsors.Contains(d.DepartmentID))).ToList();
                }

                // Options come only from the resources left after all filters, so each choice
                // already made narrows the other lists.
                var sponsorIds = resourceSponsors.Where(d => ids.Contains(d.ResourceRowID)).Select(d => d.DepartmentID).Distinct().ToList();
                // -9999 is dropped, so "everyone" is never offered as an audience filter.
                var audienceFilterIds = resourceAudiences.Where(a => ids.Contains(a.ResourceRowID) && a.AudienceID != -9999).Select(a => a.AudienceID).Distinct().ToList();
                var tagIds = resourceTags.Where(t => ids.Contains(t.ResourceRowID)).Select(t => t.TagID).Distinct().ToList();

                var ds = new DataSet();
                ds.Tables.Add(Filters("Department", dc.Departments.Where(d => sponsorIds.Contains(d.ID)).OrderBy(d => d.Name)
                    .Select(d => new FilterRow { ID = d.ID, Name = d.Name, ColorCode = d.ColorCode }).ToList()));
                ds.Tables.Add(Filters("Audience", dc.Audiences.Where(a => audienceFilterIds.Contains(a.ID)).OrderBy(a => a.Name)
                    .Select(a => new FilterRow { ID = a.ID, Name = a.Name }).ToList()));
                // Retired tags are left out of the choices even when attached to a matching
                // resource.
                ds.Tables.Add(Filters("Tag", dc.Tags.Where(t => tagIds.Contains(t.ID) && !t.IsRetired).OrderBy(t => t.Name)
                    .Select(t => new FilterRow { ID = t.ID, Name = t.Name }).ToList()));
                return ds;
            }
        }

        private static DataTable Filters(string filterType, List<FilterRow> rows)
        {
            // The FilterType column repeats the table name in every row.
            return DataTables.Make(filterType, rows, DataTables.Col<FilterRow>("FilterType", r => filterType), DataTables.Col<FilterRow>("ID", r => r.ID),
                DataTables.Col<FilterRow>("Name", r => r.Name), DataTables.Col<FilterRow>("ColorCode", r => r.ColorCode));
        }
    }
}
