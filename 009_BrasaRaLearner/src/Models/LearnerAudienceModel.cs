/*
 * Builds the learner page for one audience: its name and description plus courses, videos or
 * on-demand resources, upcoming events and sponsor filters, each narrowed to that audience id and
 * the search text. The constructor does all the loading, and a missing audience throws before any
 * list is built. Globals.IsEnabledLearningSiteResources decides whether videos or on-demand
 * resources are loaded, and the other list is set to an empty list rather than left null.
 */
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.SharedModels.Select2;

namespace BrasaRa.Learner.Models
{
    public class LearnerAudienceModel : LegacyLearnerAppModel
    {
        public int ID;
        public string Name;
        public string Description;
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

        /// <summary>
        /// coursesPageSize and coursesPage page the courses; videosPageSize and videosPage page
        /// whichever of videos or on-demand resources is loaded; both page numbers default to 1.
        /// </summary>
        public LearnerAudienceModel(int id, string searchText, int coursesPageSize, int videosPageSize, int coursesPage = 1, int videosPage = 1)
        {
            User user = User.GetCurrentUser(true);
            Audience audience = new Audience();
            if (!audience.Retrieve(id))
                throw new System.Exception("The specified audience does not exist");

            ID = audience.ID;

            Name = audience.Name;
            Description = audience.Description;
            SearchText = searchText;
            if (Globals.IsEnabledLearningSiteResources)
            {
                this.OnDemandResources = LearnerResourcesModel.GetResources(null, null, new List<int>() { id }, "a", searchText, "a", null, videosPageSize, videosPage);
                this.Videos = new List<LearnerCoursesModel.Course>();

            }
            else
            {
                this.Videos = LearnerCoursesModel.GetFilteredCourses(new List<int>() { (int)Course.CourseTypeEnum.Video }, null, new List<int>() { id }
                    , null, null, searchText, videosPageSize, videosPage);

                this.OnDemandResources = new List<LearnerResourcesModel.Resource>();

            }
            this.Courses = LearnerCoursesModel.GetFilteredCourses(new List<int>() { (int)Course.CourseTypeEnum.Course }, null, new List<int>() { id }
                , null, null, searchText, coursesPageSize, coursesPage);

            // Events come from a LearnerEventsModel filtered to this audience id, passed as a
            // string, and to the search text, using the user's preferred office location; Days,
            // DaysGroupedByMonth and EventCount are copied from it.
            LearnerEventsModel calendarModel = new LearnerEventsModel(52, 0, user.PreferredOfficeLocationID, "0", "0",
                 id.ToString(), "0", searchText, (CalendarEvent.Type)(-1), true);

            this.EventCount = calendarModel.EventCount;
            this.Days = calendarModel.Days.ToList();
            this.DaysGroupedByMonth = calendarModel.DaysGroupedByMonth;

            // Takes the first eight events across the days in Days order; for example, three
            // events on the first day and six on the second give all three, then the first five.
            // Each StartDateUTC is converted to the user's time zone and formatted as a short
            // month date-time string.
            this.EventsForPreview = calendarModel.Days
                .Where(d => d.Events.Count > 0)
                .SelectMany(d => d.Events)
                .Take(8)
                .Select(e => new CalendarEventPreview
                {
                    ID = e.ID,
                    Title = e.Title,
                    StartTime = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(user.ssTimeZone, System.Convert.ToDateTime(e.StartDateUTC)))
                })
                .ToList();

            // The sponsor filters are the department select options.
            SponsorFilters = Departments.RetrieveAllAsSelectOptions(true);
        }

        /// <summary>
        /// Slim event shape for the preview list, with StartTime already formatted as text.
        /// </summary>
        public class CalendarEventPreview
        {
            public int ID;
            public string Title;
            public string StartTime;
        }
    }
}
