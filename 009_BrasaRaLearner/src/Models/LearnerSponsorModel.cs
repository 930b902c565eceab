/*
 * Gathers what a learner sees on one sponsor's page. The constructor loads the department by id
 * and throws when it does not exist. It then fills paged external e-learning courses, either
 * on-demand resources or internal-resource courses depending on the resources switch, the
 * sponsor's events with a preview of up to eight, and every sponsor as a filter option. The same
 * search text filters courses, resources and events.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using BrasaRa.DataObjects;
using System.Linq;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.SharedModels.Select2;

namespace BrasaRa.Learner.Models
{
    public class LearnerSponsorModel : LegacyLearnerAppModel
	{
        public int ID;
        public string Name;
        
        /// <summary>
        /// After construction, OnDemandResources and Videos are never null; the branch not taken
        /// gets an empty list.
        /// </summary>
        public List<LearnerResourcesModel.Resource> OnDemandResources;
        
        public List<LearnerCoursesModel.Course> Courses;
        public List<LearnerCoursesModel.Course> Videos;
        public List<LearnerEventsModel.CalendarDay> Days;
        public List<LearnerEventsModel.Month> DaysGroupedByMonth;
        public int EventCount;
        public bool MoreCoursesAvailable;
        public bool MoreVideosAvailable;
        public string SearchText;
        public List<Option> SponsorFilters;
        public List<CalendarEventPreview> EventsForPreview;

        public LearnerSponsorModel(int sponsorId, string searchText, int coursesPageSize, int videosPageSize, int coursesPage = 1, int videosPage = 1)
		{
            User u = User.GetCurrentUser();
            Department department = new Department();
            if (!department.Retrieve(sponsorId))
            {
                throw new System.Exception("The specified sponsor does not exist");
            }

			ID = department.ID;
            Name = department.Name;
            SearchText = searchText;
            Courses = LearnerCoursesModel.GetFilteredCourses(new List<int>() { (int)TrainingCourse.CoursePlatform.ExternalElearning }, new List<int> { ID }, null, null, null, searchText, coursesPageSize, coursesPage);
            
            if (Globals.IsEnabledLearningSiteResources)
            {
                // Resources reuse the videos page size and page number.
                OnDemandResources = LearnerResourcesModel.GetResources(new List<int>() { ID }, null, null, "a", searchText, "a", null, videosPageSize, videosPage);
                Videos = new List<LearnerCoursesModel.Course>();
            }
            else
            {
                Videos = LearnerCoursesModel.GetFilteredCourses(new List<int>() { (int)TrainingCourse.CoursePlatform.InternalResource }, new List<int> { ID }, null, null, null, searchText, videosPageSize, videosPage);
                OnDemandResources = new List<LearnerResourcesModel.Resource>();
            }

            // Events are filtered by this sponsor's id as text, the user's preferred office
            // location and the search text; the remaining arguments are passed as given.
            LearnerEventsModel eventsApp = new LearnerEventsModel(52, 0, u.PreferredOfficeLocationID, ID.ToString(), "0", "0", "0", searchText);
            EventCount = eventsApp.EventCount;
            Days = eventsApp.Days.ToList();
            DaysGroupedByMonth = eventsApp.DaysGroupedByMonth;

            // Days are walked in the order the events model returns them, with each day's events
            // flattened, and Take(8) keeps the first eight. Start times are shifted to the user's
            // time zone and formatted the same way as search event dates.
            EventsForPreview = (from d in eventsApp.Days.Where(d => d.Events.Count > 0)
                                from e in d.Events
                                select new CalendarEventPreview
                                {
                                    ID = e.ID,
                                    Title = e.Title,
                                    StartTime = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(u.ssTimeZone, Convert.ToDateTime(e.StartDateUTC)))

                                }).Take(8).ToList();

            SponsorFilters = Departments.RetrieveAllAsSelectOptions(true);
        }

        /// <summary>
        /// Minimal event shape for the preview list, with the start time already formatted as text.
        /// </summary>
        public class CalendarEventPreview
        {
            public int ID;
            public string Title;
            public string StartTime;
        }
	}
}
