/*
 * Builds the one-table data sets behind the learning site's search boxes: courses, learning plans
 * and resources the learner may see, plus a list of every course attachment. Each method opens its
 * own data context, filters, orders and loads the rows into memory, then turns them into a single
 * named table with DataTables.Make. None of these lists is paged, and none has the TotalRows table
 * the home page widgets use.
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
        /// The courses the signed-in learner may see for the search box (ID, Label, Title, FullName, Description): "E" the
        /// e-learning courses, any other platform the rest.
        /// </summary>
        public DataSet RetrieveForLearnerSearch(string platform)
        {
            // Only an exact, case-sensitive "E" picks e-learning courses; null, "e" or any other
            // value picks the courses that are not e-learning.
            bool elearning = platform == "E";
            using (DataContext dc = Database.DataContext())
            {
                // The visible courses come from the signed-in user, not from a parameter, so this
                // method needs a current user.
                var ids = LearnerCatalogue.VisibleCourseIds(dc, User.CurrentUserID, false);
                // Label is built from Prefix and Number, so a course with prefix "ENG" and number
                // "101" gets "ENG-101" and, below, the FullName "ENG-101: Intro". The rows are
                // loaded first and then sorted by Label in memory.
                var courses = dc.TrainingCourses.Where(tc => ids.Contains(tc.ID) && tc.ELearningContent == elearning)
                    .Select(tc => new SearchCourse { ID = tc.ID, Label = tc.Prefix + "-" + tc.Number, Title = tc.Title, Description = tc.Description })
                    .ToList().OrderBy(c => c.Label).ToList();
                var ds = new DataSet();
                // The table is named "Courses", and FullName is worked out from Label and Title as
                // each row is written, not read from the database.
                ds.Tables.Add(DataTables.Make("Courses", courses, DataTables.Col<SearchCourse>("ID", c => c.ID), DataTables.Col<SearchCourse>("Label", c => c.Label),
                    DataTables.Col<SearchCourse>("Title", c => c.Title), DataTables.Col<SearchCourse>("FullName", c => c.Label + ": " + c.Title),
                    DataTables.Col<SearchCourse>("Description", c => c.Description)));
                return ds;
            }
        }
    }

    public partial class TrainingLearningPlans
    {
        /// <summary>The plans the learner sees, for the search box (ID, Name, Description).</summary>
        public DataSet RetrieveForLearnerSearch(int userId)
        {
            using (DataContext dc = Database.DataContext())
            {
                // Every plan VisibleToLearner returns is listed, ordered by name, with no further
                // Public or IsPersonal filter.
                var plans = VisibleToLearner(dc, userId).OrderBy(p => p.Name).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Plans", plans, DataTables.Col<LearningPlanRow>("ID", p => p.ID), DataTables.Col<LearningPlanRow>("Name", p => p.Name),
                    DataTables.Col<LearningPlanRow>("Description", p => p.Description)));
                return ds;
            }
        }
    }

    public partial class Resources
    {
        /// <summary>The resources the signed-in learner may see, for the search box: "v" videos, otherwise documents (ID, DisplayName, Description).</summary>
        public DataSet RetrieveForLearnerSearch(string resourceType)
        {
            // Only a lowercase "v" selects videos; any other value, null included, selects the
            // resources that are not videos.
            bool videos = resourceType == "v";
            using (DataContext dc = Database.DataContext())
            {
                int userId = User.CurrentUserID;
                // The learner's audience ids get -9999 added, so resources linked to that audience
                // id are found as well, even for a learner with no audiences.
                var audienceIds = dc.UserAudiences.Where(ua => ua.UserID == userId).Select(ua => ua.AudienceID).ToList();
                audienceIds.Add(-9999);
                // Distinct keeps each resource id once when it is linked to several of the
                // learner's audiences.
                var visible = dc.ResourceAudiences.Where(ra => audienceIds.Contains(ra.AudienceID)).Select(ra => ra.ResourceRowID).Distinct().ToList();
                // A resource is listed only when it is active, shown in the learning site, of the
                // chosen kind and linked to one of the audience ids gathered above.
                var resources = dc.Resources.Where(r => r.IsActive && r.IsVisibleInLearningSite && r.IsVideo == videos && visible.Contains(r.ID))
                    .OrderBy(r => r.DisplayName).ToList();
                var ds = new DataSet();
                ds.Tables.Add(DataTables.Make("Resources", resources, DataTables.Col<ResourceRow>("ID", r => r.ID),
                    DataTables.Col<ResourceRow>("DisplayName", r => r.DisplayName), DataTables.Col<ResourceRow>("Description", r => r.Description)));
                return ds;
            }
        }
    }

    public partial class TrainingCourseFileAttachments
    {
        public TrainingCourseFileAttachments()
        {
        }

        /// <summary>
        /// One in-memory row for each course-resource link, filled by the join below before the
        /// text search runs.
        /// </summary>
        private class Attachment
        {
            public int ID;
            public int TrainingCourseID;
            public string CourseName;
            public string DisplayName;
            public string FileName;
            public bool IsExternalContent;
            public string ExternalContentUrl;
        }

        /// <summary>
        /// The files and links of all courses (ID, TrainingCourseID, TrainingCourseContentVersionID, CourseName, DisplayName,
        /// FileName, IsExternalContent 0/1, ExternalContentUrl): of active courses and shown on the learning site when asked,
        /// searched by name.
        /// </summary>
        public DataSet RetrieveForAllCourses(bool activeCoursesOnly, string searchText, bool includeDeletedCourses, bool includeHidden)
        {
            using (DataContext dc = Database.DataContext())
            {
                // These are inner joins, so a link whose resource or course row cannot be found is
                // left out. Each flag widens the list when true: inactive courses, deleted
                // courses, or resources hidden from the learning site.
                var rows = (from tr in dc.TrainingCourseResources
                            join r in dc.Resources on tr.ResourceID equals r.ID
                            join tc in dc.TrainingCourses on tr.TrainingCourseID equals tc.ID
                            where (!activeCoursesOnly || tc.IsActive) && (includeDeletedCourses || !tc.Deleted) && (includeHidden || r.IsVisibleInLearningSite)
                            select new Attachment
                            {
                                ID = tr.ID, TrainingCourseID = tc.ID, CourseName = tc.Title, DisplayName = r.DisplayName, FileName = r.FileName,
                                IsExternalContent = r.IsExternalLink, ExternalContentUrl = r.ExternalContentUrl
                            }).ToList();
                // The search runs in memory after loading and ignores case. "safety" matches a
                // display name "Fire Safety Basics" or a course titled "Safety 101", and a null
                // name counts as empty.
                if (!string.IsNullOrEmpty(searchText))
                {
                    string text = searchText.ToLower();
                    rows = rows.Where(a => (a.DisplayName ?? "").ToLower().Contains(text) || (a.CourseName ?? "").ToLower().Contains(text)).ToList();
                }
                var ds = new DataSet();
                // IsExternalContent is written as the integer 1 or 0, not as a bool.
                ds.Tables.Add(DataTables.Make("Attachments", rows, DataTables.Col<Attachment>("ID", a => a.ID), DataTables.Col<Attachment>("TrainingCourseID", a => a.TrainingCourseID),
                    DataTables.Col<Attachment>("TrainingCourseContentVersionID", a => null), DataTables.Col<Attachment>("CourseName", a => a.CourseName),
                    DataTables.Col<Attachment>("DisplayName", a => a.DisplayName), DataTables.Col<Attachment>("FileName", a => a.FileName),
                    DataTables.Col<Attachment>("IsExternalContent", a => a.IsExternalContent ? 1 : 0), DataTables.Col<Attachment>("ExternalContentUrl", a => a.ExternalContentUrl)));
                return ds;
            }
        }
    }
}

namespace BrasaRa.DataObjects.Entities
{
    public partial class Audiences_GetReferencedForLearnerResult
    {
        public string Description { get; set; }
    }

    public partial class Departments_GetReferencedForLearnerResult
    {
        public string Description { get; set; }
    }

    public partial class Tags_GetReferencedForLearnerResult
    {
        public string Description { get; set; }
    }
}
