/*
 * Builds the option lists of the manager app's filters as Filter entries tagged with a filterType.
 * Negative ids stand for the all-inclusive choices and positive ids are database keys.
 * GetLocationFilterItems opens its own DataContext, while GetTags and GetDepartments use the
 * caller's, so the caller owns that context's lifetime.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.DataObjects.Legacy
{
    public partial class LegacyManagerAppModel
    {
        /// <summary>Whose learners the manager sees: direct reports (-3) or everyone down the chain (-1).</summary>
        public static List<Filter> GetDepthFilterItems(int managerId)
        {
            return new List<Filter>
            {
                new Filter { id = -3, name = DataUtils.GetGlobalResource("MyDirectReports"), filterType = "depth" },
                new Filter { id = -1, name = DataUtils.GetGlobalResource("AllMyReports"), filterType = "depth" }
            };
        }

        /// <summary>Any location (-1), then the company's locations by name.</summary>
        public static List<Filter> GetLocationFilterItems()
        {
            using (DataContext dc = Database.DataContext())
            {
                var items = new List<Filter> { new Filter { id = -1, name = DataUtils.GetGlobalResource("AllLocations"), filterType = "location" } };
                // Sorting runs in the query, and ToList fetches the rows before the Filter
                // projection is built in memory. With no locations, the list holds only the -1
                // entry.
                items.AddRange(dc.CompanyLocations.OrderBy(l => l.Name).ToList().Select(l => new Filter { id = l.ID, name = l.Name, filterType = "location" }));
                return items;
            }
        }

        public static List<Filter> GetTags(DataContext dc)
        {
            // Retired tags are left out. When no tag qualifies, the result is an empty list, not
            // null.
            return dc.Tags.Where(t => !t.IsRetired).OrderBy(t => t.Name).ToList().Select(t => new Filter { id = t.ID, name = t.Name, filterType = "tag" }).ToList();
        }

        /// <summary>The sponsors of the courses in the plans that the manager created.</summary>
        public static List<string> GetDepartments(DataContext dc, int managerId)
        {
            // Deleted plans are ignored, so their courses do not count.
            var planIds = dc.LearningPlans.Where(p => p.UserIDCreatedBy == managerId && !p.Deleted).Select(p => p.ID).ToList();
            var courseIds = dc.LearningPlanCourses.Where(c => planIds.Contains(c.LearningPlanID)).Select(c => c.TrainingCourseID).ToList();
            // A department linked to several of those courses appears once, and names are sorted.
            // If the manager created no plans, courseIds is empty and so is the result.
            return (from tcd in dc.TrainingCourseDepartments
                    join d in dc.Departments on tcd.DepartmentID equals d.ID
                    where courseIds.Contains(tcd.TrainingCourseID)
                    select d.Name).Distinct().OrderBy(n => n).ToList();
        }

        public static List<FilterItem<int>> CastToNewFilterType(List<Filter> filters)
        {
            return filters.Select(f => new FilterItem<int> { Id = f.id, Text = f.name }).ToList();
        }

        public static string GetPictureUrl(int userId)
        {
            User user = User.Get(userId, true);
            // A user who is not found or is marked anonymous gets the default picture under the
            // application URL.
            return user.Retrieved && !user.Social_IsAnonymous ? user.GetCurrentPictureURL() : Paths.ApplicationUrl() + "/UserpictureDefault.jpg";
        }
    }
}
