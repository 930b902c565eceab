using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// The learner home page's widget lists. Each answers a page of rows as the paged lists of the site do: table 0 holds
    /// the number of rows there are (TotalRows), table 1 the rows of the page (the first skip rows left out, then pageSize).
    /// Featured items are those tagged with the tag named "Featured" (as the SharePoint web parts read them).
    /// </summary>
    internal static class LearnerHomeLists
    {
        internal const string FeaturedTagName = "Featured";

        /// <summary>
        /// The widgets of the learner home page before pages could be edited (setting LearnerHomeWidgets, names separated
        /// by ','), that the home page's first migration turns into the first pages: the site's standard widgets.
        /// </summary>
        internal static void SeedHomeWidgets(DataContext dc)
        {
            if (!dc.SystemConfigurations.Any(s => s.Name == "LearnerHomeWidgets"))
            {
                dc.SystemConfigurations.InsertOnSubmit(new SystemConfigurationSetting
                {
                    Name = "LearnerHomeWidgets",
                    Value = "BestRatedVideos,FeaturedPlans,LearningActivities,FeaturedEvents,NewVideos,CurrentEvents,TrendingVideos,NewCourses"
                });
            }
        }

        internal static int FeaturedTagID(DataContext dc)
        {
            TagRow tag = dc.Tags.FirstOrDefault(t => t.Name == FeaturedTagName && !t.IsRetired);
            return tag == null ? -1 : tag.ID;
        }

        /// <summary>The page of the rows as a data set: TotalRows, then the rows. A page size of 0 or less gives every row after skip.</summary>
        internal static DataSet Page<T>(IEnumerable<T> rows, int pageSize, int skip, params KeyValuePair<string, Func<T, object>>[] columns)
        {
            List<T> all = rows.ToList();
            IEnumerable<T> page = all.Skip(Math.Max(skip, 0));
            if (pageSize > 0)
            {
                page = page.Take(pageSize);
            }
            var ds = new DataSet();
            var total = new DataTable("Total");
            total.Columns.Add("TotalRows", typeof(int));
            total.Rows.Add(all.Count);
            ds.Tables.Add(total);
            ds.Tables.Add(DataTables.Make("Rows", page, columns));
            return ds;
        }

        /// <summary>The resources the learner may see in the learning site: active, shown there, for one of the learner's audiences or everyone.</summary>
        internal static IQueryable<ResourceRow> VisibleResources(DataContext dc, int userId)
        {
            var audienceIds = dc.UserAudiences.Where(ua => ua.UserID == userId).Select(ua => ua.AudienceID).ToList();
            audienceIds.Add(-9999);
            var visible = dc.ResourceAudiences.Where(ra => audienceIds.Contains(ra.AudienceID)).Select(ra => ra.ResourceRowID).Distinct().ToList();
            DateTime now = DateTime.UtcNow;
            return dc.Resources.Where(r => r.IsActive && r.IsVisibleInLearningSite && visible.Contains(r.ID) && (r.ExpirationDate == null || r.ExpirationDate > now));
        }

        /// <summary>The on-demand (e-learning) courses the learner may see.</summary>
        internal static IQueryable<Entities.TrainingCourse> OnDemandCourses(DataContext dc, int userId)
        {
            return TrainingCourses.VisibleToLearner(dc, userId).Where(c => c.ELearningContent);
        }

        /// <summary>How many learners used each course in the last 30 days: launched it (course data entered) or completed it.</summary>
        internal static Dictionary<int, int> RecentUse(DataContext dc, List<int> courseIds)
        {
            DateTime since = DateTime.UtcNow.AddDays(-30);
            var launched = dc.CourseDatas.Where(d => courseIds.Contains(d.CreditCourseID) && d.LastEntered >= since).Select(d => new { CourseID = d.CreditCourseID, d.UserID }).ToList();
            var completed = dc.TrainingCourseCompletions.Where(c => courseIds.Contains(c.TrainingCourseID) && c.DateCompleted >= since).Select(c => new { CourseID = c.TrainingCourseID, c.UserID }).ToList();
            return launched.Concat(completed).Distinct().GroupBy(u => u.CourseID).ToDictionary(g => g.Key, g => g.Count());
        }

        /// <summary>A widget row of the mixed on-demand list (resources and on-demand courses) the learning site shows when resources are on.</summary>
        internal class OnDemandItem
        {
            public int ID;
            public string Title;
            public bool IsCourse;
            public bool IsVideo;
            public int ViewCount;
            public DateTime DateCreated;
        }

        internal static DataSet OnDemandPage(IEnumerable<OnDemandItem> items, int pageSize, int skip)
        {
            return Page(items, pageSize, skip,
                DataTables.Col<OnDemandItem>("ID", i => i.ID),
                DataTables.Col<OnDemandItem>("Name", i => i.Title),
                DataTables.Col<OnDemandItem>("Title", i => i.Title),
                DataTables.Col<OnDemandItem>("isCourse", i => i.IsCourse),
                DataTables.Col<OnDemandItem>("isVideo", i => i.IsVideo),
                DataTables.Col<OnDemandItem>("ViewCount", i => i.ViewCount),
                DataTables.Col<OnDemandItem>("DateCreated", i => i.DateCreated));
        }

        internal static IEnumerable<OnDemandItem> ResourceItems(IEnumerable<ResourceRow> resources)
        {
            return resources.Select(r => new OnDemandItem { ID = r.ID, Title = r.DisplayName, IsCourse = false, IsVideo = r.IsVideo, ViewCount = r.ViewCount, DateCreated = r.DateCreated });
        }

        internal static IEnumerable<OnDemandItem> CourseItems(DataContext dc, IEnumerable<Entities.TrainingCourse> courses)
        {
            List<Entities.TrainingCourse> list = courses.ToList();
            Dictionary<int, int> use = RecentUse(dc, list.Select(c => c.ID).ToList());
            return list.Select(c => new OnDemandItem { ID = c.ID, Title = c.Title, IsCourse = true, IsVideo = false, ViewCount = use.ContainsKey(c.ID) ? use[c.ID] : 0, DateCreated = c.DateCreated });
        }
    }

    public partial class TrainingCourses
    {
        private class RatedCourse
        {
            public int TrainingCourseID;
            public string Name;
            public int NumRatings;
            public double Rating;
        }

        /// <summary>The learner's on-demand courses that learners rated (TrainingCourseID, Name, NumRatings, Rating), best average first.</summary>
        public DataSet RetrieveBestRatedOnDemand(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                var courses = LearnerHomeLists.OnDemandCourses(dc, userId).Select(c => new { c.ID, c.Title }).ToList();
                var ids = courses.Select(c => c.ID).ToList();
                var ratings = dc.EvaluationSubmissions.Where(e => ids.Contains(e.CourseID) && !e.IsTodo && !e.IsDeleted && e.Rating != null)
                    .Select(e => new { e.CourseID, Rating = e.Rating.Value }).ToList();
                var rated = courses.Join(ratings.GroupBy(r => r.CourseID), c => c.ID, g => g.Key, (c, g) => new RatedCourse
                {
                    TrainingCourseID = c.ID,
                    Name = c.Title,
                    NumRatings = g.Count(),
                    Rating = g.Average(r => r.Rating)
                }).OrderByDescending(r => r.Rating).ThenByDescending(r => r.NumRatings).ThenBy(r => r.Name);
                return LearnerHomeLists.Page(rated, pageSize, skip,
                    DataTables.Col<RatedCourse>("TrainingCourseID", r => r.TrainingCourseID),
                    DataTables.Col<RatedCourse>("Name", r => r.Name),
                    DataTables.Col<RatedCourse>("NumRatings", r => r.NumRatings),
                    DataTables.Col<RatedCourse>("Rating", r => r.Rating));
            }
        }

        /// <summary>The learner's featured on-demand courses (ID, Name), by title.</summary>
        public DataSet RetrieveFeaturedOnDemand(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                int tagId = LearnerHomeLists.FeaturedTagID(dc);
                var featured = dc.TrainingCourseTags.Where(t => t.TagID == tagId).Select(t => t.TrainingCourseID).ToList();
                var courses = LearnerHomeLists.OnDemandCourses(dc, userId).Where(c => featured.Contains(c.ID)).OrderBy(c => c.Title).ToList();
                return LearnerHomeLists.OnDemandPage(LearnerHomeLists.CourseItems(dc, courses), pageSize, skip);
            }
        }

        /// <summary>
        /// The learner's courses, newest first (ID, Title, DateCreated, eLearningContent, InstructorLed, IsAssessment): "E" the
        /// on-demand ones, "I" the instructor-led ones, anything else all.
        /// </summary>
        public DataSet RetrieveRecentlyCreated(int userId, string courseType, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                IQueryable<Entities.TrainingCourse> courses = TrainingCourses.VisibleToLearner(dc, userId);
                if (courseType == "E")
                {
                    courses = courses.Where(c => c.ELearningContent);
                }
                else if (courseType == "I")
                {
                    courses = courses.Where(c => c.InstructorLed == true);
                }
                return LearnerHomeLists.Page(courses.OrderByDescending(c => c.DateCreated).ThenBy(c => c.Title).ToList(), pageSize, skip,
                    DataTables.Col<Entities.TrainingCourse>("ID", c => c.ID),
                    DataTables.Col<Entities.TrainingCourse>("Title", c => c.Title),
                    DataTables.Col<Entities.TrainingCourse>("DateCreated", c => c.DateCreated),
                    DataTables.Col<Entities.TrainingCourse>("eLearningContent", c => c.ELearningContent),
                    DataTables.Col<Entities.TrainingCourse>("InstructorLed", c => c.InstructorLed == true),
                    DataTables.Col<Entities.TrainingCourse>("IsAssessment", c => c.IsAssessment));
            }
        }

        /// <summary>The learner's on-demand courses most used in the last 30 days (ID, Title, ViewCount), unused ones left out.</summary>
        public DataSet RetrieveTrendingOnDemand(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                var items = LearnerHomeLists.CourseItems(dc, LearnerHomeLists.OnDemandCourses(dc, userId))
                    .Where(i => i.ViewCount > 0).OrderByDescending(i => i.ViewCount).ThenBy(i => i.Title);
                return LearnerHomeLists.OnDemandPage(items, pageSize, skip);
            }
        }
    }

    public partial class Resources
    {
        /// <summary>The learner's featured resources and on-demand courses (ID, Name, isCourse, isVideo), by name.</summary>
        public DataSet RetrieveFeatured(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                int tagId = LearnerHomeLists.FeaturedTagID(dc);
                var taggedResources = dc.ResourceTags.Where(t => t.TagID == tagId).Select(t => t.ResourceRowID).ToList();
                var taggedCourses = dc.TrainingCourseTags.Where(t => t.TagID == tagId).Select(t => t.TrainingCourseID).ToList();
                var items = LearnerHomeLists.ResourceItems(LearnerHomeLists.VisibleResources(dc, userId).Where(r => taggedResources.Contains(r.ID)).ToList())
                    .Concat(LearnerHomeLists.CourseItems(dc, LearnerHomeLists.OnDemandCourses(dc, userId).Where(c => taggedCourses.Contains(c.ID))));
                return LearnerHomeLists.OnDemandPage(items.OrderBy(i => i.Title), pageSize, skip);
            }
        }

        /// <summary>The learner's resources and on-demand courses, newest first (ID, Title, isCourse, isVideo).</summary>
        public DataSet RetrieveRecentlyCreated(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                var items = LearnerHomeLists.ResourceItems(LearnerHomeLists.VisibleResources(dc, userId).ToList())
                    .Concat(LearnerHomeLists.CourseItems(dc, LearnerHomeLists.OnDemandCourses(dc, userId)));
                return LearnerHomeLists.OnDemandPage(items.OrderByDescending(i => i.DateCreated).ThenBy(i => i.Title), pageSize, skip);
            }
        }

        /// <summary>The learner's resources and on-demand courses most viewed (ID, Title, ViewCount, isCourse, isVideo), unviewed ones left out.</summary>
        public DataSet RetrieveTrending(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                var items = LearnerHomeLists.ResourceItems(LearnerHomeLists.VisibleResources(dc, userId).ToList())
                    .Concat(LearnerHomeLists.CourseItems(dc, LearnerHomeLists.OnDemandCourses(dc, userId)));
                return LearnerHomeLists.OnDemandPage(items.Where(i => i.ViewCount > 0).OrderByDescending(i => i.ViewCount).ThenBy(i => i.Title), pageSize, skip);
            }
        }
    }

    public partial class TrainingLearningPlans
    {
        /// <summary>The featured plans the learner may see (ID, Name), by name.</summary>
        public DataSet RetrieveFeaturedPlans(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                int tagId = LearnerHomeLists.FeaturedTagID(dc);
                var featured = dc.LearningPlanTags.Where(t => t.TagID == tagId).Select(t => t.LearningPlanID).ToList();
                var plans = VisibleToLearner(dc, userId).Where(p => featured.Contains(p.ID) && p.Public && !p.IsPersonal).OrderBy(p => p.Name);
                return LearnerHomeLists.Page(plans, pageSize, skip,
                    DataTables.Col<LearningPlanRow>("ID", p => p.ID),
                    DataTables.Col<LearningPlanRow>("Name", p => p.Name));
            }
        }
    }

    public partial class CalendarEvents
    {
        private static DataSet EventPage(DataContext dc, IEnumerable<CalendarEvent> events, int pageSize, int skip)
        {
            List<CalendarEvent> list = events.ToList();
            var roomIds = list.Where(e => e.TrainingRoomID != null).Select(e => e.TrainingRoomID.Value).Distinct().ToList();
            Dictionary<int, int?> roomLocation = dc.TrainingRooms.Where(r => roomIds.Contains(r.ID)).ToList().ToDictionary(r => r.ID, r => r.CompanyLocationID);
            return LearnerHomeLists.Page(list, pageSize, skip,
                DataTables.Col<CalendarEvent>("ID", e => e.ID),
                DataTables.Col<CalendarEvent>("ParentID", e => e.ParentID),
                DataTables.Col<CalendarEvent>("Title", e => e.Title),
                DataTables.Col<CalendarEvent>("StartTime", e => e.StartTimeUTC),
                DataTables.Col<CalendarEvent>("CourseID", e => e.TrainingCourseID),
                DataTables.Col<CalendarEvent>("LocationID", e => e.TrainingRoomID != null && roomLocation.ContainsKey(e.TrainingRoomID.Value) ? roomLocation[e.TrainingRoomID.Value] : null),
                DataTables.Col<CalendarEvent>("VirtualMeetingEnabled", e => e.VirtualMeetingEnabled),
                DataTables.Col<CalendarEvent>("PhysicalMeetingEnabled", e => e.PhysicalMeetingEnabled),
                DataTables.Col<CalendarEvent>("OnlineNotAllowedLocationIDsCSV", e => e.OnlineNotAllowedLocationIDsCSV ?? ""));
        }

        /// <summary>
        /// The events the learner may attend that start from now on, soonest first (ID, ParentID, Title, StartTime in UTC,
        /// CourseID, LocationID, VirtualMeetingEnabled, PhysicalMeetingEnabled, OnlineNotAllowedLocationIDsCSV).
        /// </summary>
        public DataSet RetrieveCurrentForLearner(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                DateTime now = DateTime.UtcNow;
                var query = new CalendarEvent.Query { Learner = User.Get(userId, false), StartDate = DateTime.MinValue, EndDate = DateTime.MaxValue };
                List<CalendarEvent> events = dc.CalendarEvents.Query(dc, query).Where(e => e.StartTimeUTC >= now).OrderBy(e => e.StartTimeUTC).ToList();
                return EventPage(dc, events, pageSize, skip);
            }
        }

        /// <summary>The featured events the learner may attend that start from now on, soonest first (ID, Title, StartTime in UTC, CourseID).</summary>
        public DataSet RetrieveFeaturedEvents(int userId, int page, int pageSize, int sortColumn, int skip)
        {
            using (DataContext dc = Database.DataContext())
            {
                DateTime now = DateTime.UtcNow;
                var query = new CalendarEvent.Query { Learner = User.Get(userId, false), StartDate = DateTime.MinValue, EndDate = DateTime.MaxValue };
                List<CalendarEvent> events = dc.CalendarEvents.Query(dc, query).Where(e => e.IsFeatured && e.StartTimeUTC >= now).OrderBy(e => e.StartTimeUTC).ToList();
                return EventPage(dc, events, pageSize, skip);
            }
        }
    }
}
