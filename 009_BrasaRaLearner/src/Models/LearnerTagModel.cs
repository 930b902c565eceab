/*
 * Builds the landing view for one tag: its details plus the resources, courses and upcoming events
 * tagged with it, all narrowed by the same search text. The constructor does all the loading, so
 * building one instance runs several data queries. The current user's office location and time
 * zone shape the event part.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using BrasaRa;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.SharedModels;
using BrasaRa.DataObjects.SharedModels.Select2;
using VelreVio.WebComponents;

namespace BrasaRa.Learner.Models
{
	public class LearnerTagModel
	{
        public int ID;
        public string Name;
        public string Description;
        public LearnerTagConfig Config;
        public List<LearnerResourcesModel.Resource> OnDemandResources;
        public List<LearnerCoursesModel.Course> Videos;
        public List<LearnerCoursesModel.Course> Courses;
        public List<LearnerEventsModel.CalendarDay> Days;
        public int EventCount;
        public bool MoreCoursesAvailable;
        public bool MoreVideosAvailable;
        public string SearchText;
        public List<Option> SponsorFilters;
        public List<CalendarEventPreview> EventsForPreview;
        public bool? IsRetired;

        public LearnerTagModel(int id, string searchText)
        {
            var user = User.GetCurrentUser(true);
            var tag = new Tag();
            // A missing tag throws before any other lookup runs.
            if(!tag.Retrieve(id)) throw new Exception("The specified tag does not exist");
            Config = new LearnerTagConfig();

            ID = tag.ID;
            Name = tag.Name;
            Description = tag.Description;
            SearchText = searchText;
            IsRetired = tag.IsRetired;

            // The resource and course lists each ask only for page 1 with 7 items, giving a
            // preview rather than the full set.
            OnDemandResources = LearnerResourcesModel.GetResources(null, new List<int> { id }, null, "a", searchText, "a", null, 7, 1, null, null);
            // Videos is always returned empty.
            Videos = new List<LearnerCoursesModel.Course>();
            Courses = LearnerCoursesModel.GetFilteredCourses(new List<int> { 2 }, null, null, new List<int> { id}, null, searchText, 7, 1);
            var eventModel = new LearnerEventsModel(52, 0, user.PreferredOfficeLocationID, "0", id.ToString(), "0", "0", searchText);
            EventCount = eventModel.EventCount;
            Days = eventModel.Days.ToList();
            // Flattens the days in order and keeps the first eight events, converting each UTC
            // start to the user's time zone for display.
            EventsForPreview = eventModel.Days.Where(d => d.Events.Count > 0).SelectMany(d => d.Events).Take(8)
                .Select(e => new CalendarEventPreview
                {
                    ID = e.ID,
                    Title = e.Title,
                    StartTime = TimeZoneUtils.ToLocalTime(user.ssTimeZone, Convert.ToDateTime(e.StartDateUTC)).GetShortMonthDateTimeString()
                }).ToList();
            // Sponsor filter options come from all departments.
            SponsorFilters = Departments.RetrieveAllAsSelectOptions(true);
        }

        /// <summary>
        /// Carries the system settings the tag view needs, read from SystemConfiguration when the
        /// model is built.
        /// </summary>
        public class LearnerTagConfig
        {
            public bool ResourcesEnabled;
            
            public LearnerTagConfig()
            {
                var cfg = new SystemConfiguration();
                ResourcesEnabled = cfg.isEnabledLearningSiteResources;
            }
        }

        public class CalendarEventPreview
        {
            public int ID;
            public string Title;
            public string StartTime;
        }
    }
}
