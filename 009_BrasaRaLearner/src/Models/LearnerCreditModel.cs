/*
 * Builds the learner page data for one regulatory credit. It loads the credit and its agency name,
 * then collects on-demand items, courses and calendar events filtered by that credit and the
 * search text. Video-type content comes either from site resources or from course type 1,
 * depending on a global flag; courses come from course type 2. Each paged list is requested with
 * one extra row, so an overflow sets a "more available" flag before the list is trimmed back to
 * page size. Sponsor filter options are loaded last, after the events model has run.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Legacy;
using BrasaRa.DataObjects.SharedModels.Select2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrasaRa.Learner.Models
{
    public class LearnerCreditModel : LegacyLearnerAppModel
    {
        public int ID;
        public int AgencyID;
        public string AgencyName;
        public string CreditName;
        public bool IsEligibleToAward;
        public List<LearnerResourcesModel.Resource> OnDemandResources;
        public List<LearnerCoursesModel.Course> Courses;
        public List<LearnerCoursesModel.Course> Videos;
        public List<LearnerEventsModel.CalendarDay> Days;
        public List<LearnerEventsModel.Month> DaysGroupedByMonth;
        public int EventCount;
        public bool MoreCoursesAvailable = false;
        public bool MoreVideosAvailable = false;
        public string SearchText;
        public List<Option> SponsorFilters;
        public List<CalendarEventPreview> EventsForPreview;

        public class CalendarEventPreview
        {
            public int ID;
            public string Title;
            public string StartTime;
        }

        public LearnerCreditModel(int creditId, string searchText, int coursesPageSize, int videosPageSize, int coursesPage = 1, int videosPage = 1)
        {
            User currentUser = User.GetCurrentUser(true);
            RegulatoryAgencyCredit credit = new RegulatoryAgencyCredit();
            // A missing credit stops construction with an exception, so every later step can
            // assume the credit and its ID exist.
            if (!credit.Retrieve(creditId)) { throw new Exception("The specified credit does not exist"); }
            // The eligibility flag is read from the data-context row that matches the retrieved
            // ID, not from the credit object.
            var list = from c in Database.DataContext().RegulatoryAgencyCredits
                       where c.ID == credit.ID
                       select c;
            var regCredit = list.First();
            IsEligibleToAward = regCredit.IsEligibleToAward;

            ID = credit.ID;
            CreditName = credit.Name;
            AgencyName = string.Empty;
            SearchText = searchText;

            // When the agency ID is zero or negative, AgencyID stays 0 and AgencyName stays empty;
            // a failed lookup also leaves the name empty.
            if (credit.AgencyID > 0)
            {
                AgencyID = credit.AgencyID;
                RegulatoryAgencyCredit rac = new RegulatoryAgencyCredit();
                if (rac.Retrieve(credit.AgencyID))
                {
                    AgencyName = rac.Name;
                }
            }

            if (Globals.IsEnabledLearningSiteResources)
            {
                // The query asks for one row more than the page size: with a page size of 10 it
                // requests 11, and if 11 come back the flag is set and only the first 10 are kept.
                // Videos is set to an empty list so both lists are non-null whichever branch runs.
                OnDemandResources = LearnerResourcesModel.GetResources(null, null, null, "c", searchText, "a", null, videosPageSize + 1, videosPage, new List<int> { creditId }, null);
                Videos = new List<LearnerCoursesModel.Course>();
                if (OnDemandResources.Count > videosPageSize)
                {
                    MoreVideosAvailable = true;
                    OnDemandResources = OnDemandResources.GetRange(0, videosPageSize);
                }
            }
            else
            {
                // This mirrors the resource branch and uses the same extra-row check; here
                // OnDemandResources is the list left empty.
                Videos = LearnerCoursesModel.GetFilteredCourses(new List<int> { 1 }, null, null, null, new List<int> { creditId }, searchText, videosPageSize + 1, videosPage);
                OnDemandResources = new List<LearnerResourcesModel.Resource>();
                if (Videos.Count > videosPageSize)
                {
                    MoreVideosAvailable = true;
                    Videos = Videos.GetRange(0, videosPageSize);
                }
            }

            // Courses use the same extra-row check against coursesPageSize.
            Courses = LearnerCoursesModel.GetFilteredCourses(new List<int> { 2 }, null, null, null, new List<int> { creditId }, searchText, coursesPageSize + 1, coursesPage);
            if (Courses.Count > coursesPageSize)
            {
                MoreCoursesAvailable = true;
                Courses = Courses.GetRange(0, coursesPageSize);
            }

            // The events search is scoped by the credit ID, passed as a string, by the user's
            // preferred office location and by the search text.
            LearnerEventsModel ed = new LearnerEventsModel(
                52, 
                0, 
                currentUser.PreferredOfficeLocationID,
                "0",
                "0",
                "0",
                ID.ToString(),
                searchText
            );

            EventCount = ed.EventCount;
            Days = ed.Days.ToList();
            DaysGroupedByMonth = ed.DaysGroupedByMonth;

            // The preview takes the first 8 events in day order, converting each UTC start to the
            // current user's time zone before formatting it as a short date-time string.
            EventsForPreview = ed.Days.Where(d => d.Events.Count > 0).SelectMany(d => d.Events).Take(8).Select(e =>
            {
                return new CalendarEventPreview()
                {
                    ID = e.ID,
                    Title = e.Title,
                    StartTime = DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(currentUser.ssTimeZone, Convert.ToDateTime(e.StartDateUTC)))
                };
            }).ToList();

            // Must fetch filter options after events have been searched otherwise the calendar will not have been generated yet
            SponsorFilters = Departments.RetrieveAllAsSelectOptions();
        }
    }
}
