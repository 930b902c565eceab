/*
 * Supplies data for the manager home page: the depth and location filter lists, a one-day schedule
 * of learners' calendar events laid out on a 24-hour timeline, and a page of learning activities.
 * GetEvents uses the user's time zone for the "today" check and converts each event's start to
 * local time. It then gives each event a start offset and a width as percentages of the day, using
 * the timeline's hourly width. It reads paging and neighbouring-day counts from the first result
 * table so the client can offer more, previous and next controls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Extensions;
using BrasaRa.DataObjects.SharedModels;

namespace BrasaRa.Manager.Models
{
    public class ManagerHomeModel
    {
        public List<FilterItem> DepthFilterOptions;
        public List<FilterItem> LocationFilterOptions;
        /// <summary>
        /// Each of the 24 hourly slots takes 100/24 percent of the timeline, so the slots add up to
        /// 100.
        /// </summary>
        private const double PercentWidthPerHour = 4.1666666666666666666666666666667;

        public static ManagerHomeModel Get()
        {
            return new ManagerHomeModel
            {
                DepthFilterOptions = GetDepthFilterOptions(),
                LocationFilterOptions = GetLocationFilterOptions()
            };
        }

        /// <summary>
        /// The fixed ids 0 and 1 come first. Audience ids are negated to share the same Id space,
        /// so audience 7 becomes -7.
        /// </summary>
        private static List<FilterItem> GetDepthFilterOptions()
        {
            // start with static options ...
            var depthFilterOptions = new List<FilterItem>();
            depthFilterOptions.Add(new FilterItem { Id = 0, Text = "All Employees Under Me" });
            depthFilterOptions.Add(new FilterItem { Id = 1, Text = "Only My Direct Reports" });

            // ... then add one item for each audience that has a learner in my sphere.
            var audiences = Database.DataContext().Audience_RetrieveAllForManager(User.CurrentUserID);
            depthFilterOptions.AddRange(audiences.Select(
                item => new FilterItem
                {
                    Id = item.AudienceID.GetValueOrDefault(0) * -1,
                    Text = "Members of " + item.Name + " audience"
                }));
            return depthFilterOptions;
        }

        private static List<FilterItem> GetLocationFilterOptions()
        {
            // legacy code in CompanyLocations.RetrieveAll has logic for excluding the ones managers shouldn't see.
            return CompanyLocations.RetrieveAll(false, false).Select(l => new FilterItem
            {
                Id = l.ID.GetValueOrDefault(0),
                Text = l.Name
            }).ToList();
        }

        /// <summary>
        /// Builds 24 slots in clock order from 12 AM to 11 PM; index 0 of each half is labelled 12.
        /// </summary>
        private static List<TimeSlot> GetTimeline()
        {
            var timeLine = new List<TimeSlot>();
            for (var i = 0; i < 12; i++)
                timeLine.Add(new TimeSlot { AmPm = "AM", Hour = i == 0 ? "12" : i.ToString(), PercentWidth = PercentWidthPerHour });
            for (var i = 0; i < 12; i++)
                timeLine.Add(new TimeSlot { AmPm = "PM", Hour = i == 0 ? "12" : i.ToString(), PercentWidth = PercentWidthPerHour });
            return timeLine;
        }

        public class TimeSlot
        {
            public string Hour;
            public double PercentWidth;
            public string AmPm;
        }

        public class LearnerRegistrations
        {
            /// <summary>
            /// Short date string of the shown day, taken from the first event's stored start.
            /// </summary>
            public string DateUTC;
            /// <summary>
            /// The first event's start in the user's zone, formatted as "MMM d, yyyy" in the
            /// invariant culture.
            /// </summary>
            public string Date;
            public List<TimeSlot> Timeline;
            public List<LearnerRegistration> Registrations;
            public bool MoreItems;
            public bool IsMoreInFuture;
            public bool IsMoreInPast;
            public bool IsTodayEmpty;
        }

        public class LearnerRegistration
        {
            public int CalendarEventID;
            public string EventTitle;
            public string LearnerName;
            public DateTime StarTimeUTC;
            public DateTime LocalStartTime;
            /// <summary>
            /// Minutes, given how the percent width is computed from it.
            /// </summary>
            public int Duration;
            public double DurationPercentOfDay;
            public double StartAtPercentOfDay;
        }

        /// <summary>
        /// An empty currentTimelineDate means the first load, which shows UTC today. Otherwise the
        /// day before or after that date is shown, depending on showPriorDate. When nothing
        /// matches, the result has null Registrations. When the total is non-zero but the requested
        /// page has no rows, the result is completely blank.
        /// </summary>
        public static ManagerHomeModel.LearnerRegistrations GetEvents(
            LearningActivity.Depth depth,
            int audienceId,
            int locationId,
            string searchText,
            int page,
            int pageSize,
            bool showPriorDate,
            string currentTimelineDate)
        {
            User user = User.GetCurrentUser(true);
            CalendarEvents calendarEvents = new CalendarEvents();

            // Determine the date range to query for ...
            DateTime localToday = TimeZoneUtils.ToLocalTime(user.ssTimeZone, DateTime.UtcNow);
            var today = localToday.Date; // in local zone
            DateTime todayMin = today;
            // The local day runs from midnight to 23:59:59, and both ends are converted to UTC for
            // the count.
            DateTime todayMax = today.AddHours(23).AddMinutes(59).AddSeconds(59);

            // Because of the short-circuit, the count runs only on the first load; on later loads
            // todayIsEmpty stays false.
            bool todayIsEmpty = String.IsNullOrEmpty(currentTimelineDate) && calendarEvents.GetEventCountForManager(
                user.ID,
                depth == LearningActivity.Depth.AllMyReports,
                TimeZoneUtils.ToUniversalTime(user.ssTimeZone, todayMin),
                TimeZoneUtils.ToUniversalTime(user.ssTimeZone, todayMax),
                locationId,
                audienceId,
                searchText) == 0;

            DateTime scheduleDate;
            // Convert.ToDateTime parses the string with the current thread culture.
            if (!String.IsNullOrEmpty(currentTimelineDate))
                scheduleDate = Convert.ToDateTime(currentTimelineDate).Date.AddDays(showPriorDate ? -1 : 1);
            else
                scheduleDate = DateTime.UtcNow.Date;

            // Unlike the today window, this range is passed to the query without converting from
            // the user's zone.
            var scheduleMin = scheduleDate;
            var scheduleMax = scheduleDate.AddHours(23).AddMinutes(59).AddSeconds(59);

            // Get the timeline ...
            List<TimeSlot> timeLine = GetTimeline();

            // Get the events we're going to place on the timeline ...
            var dataSet = calendarEvents.RetrieveScheduleForManager(
                            user.ID,
                            depth == LearningActivity.Depth.AllMyReports,
                            scheduleMin,
                            scheduleMax,
                            locationId,
                            audienceId,
                            searchText,
                            showPriorDate,
                            page,
                            pageSize);

            // dataSet.Tables[0] has 3 columns:
            //          TotalCount: the size of the set of all learning items without paging 
            //          FutureEvents: the count of any items immediately after the current scheduleMax and scheduleMin
            //          PastEvents: the count of any items immediately before the current
            //              scheduleMax and scheduleMin (also the count of events before the current page #
            //          ...so we can calculate if more items exist in the past or future to dynamically
            //          render next and prev buttons 
            // 
            // dataSet.Tables[1] contains all the events for the given date.  If the
            // specified date has no events, then table 1 will be empty.
            if (dataSet.Tables[0].Rows[0]["TotalCount"].ToInt(0) == 0)
                return new LearnerRegistrations
                {
                    DateUTC = scheduleDate.AddDays(1).ToShortDateString(),
                    Date = string.Empty,
                    Timeline = timeLine,
                    Registrations = null,
                    MoreItems = false,
                    IsMoreInFuture = dataSet.Tables[0].Rows[0]["FutureEvents"].ToInt(0) > 0,
                    IsMoreInPast = dataSet.Tables[0].Rows[0]["PastEvents"].ToInt(0) > 0,
                    IsTodayEmpty = todayIsEmpty
                };

            // StartTime is kept as stored and also converted to the user's zone; placement on the
            // timeline uses the local value.
            var registrations = dataSet.Tables[1].Rows.Cast<System.Data.DataRow>().Select(row => new LearnerRegistration
            {
                CalendarEventID = row["CalendarEventID"].ToInt(),
                Duration = row["Duration"].ToInt(0),
                EventTitle = row["EventTitle"].ToString(),
                LearnerName = row["LearnerName"].ToString(),
                StarTimeUTC = Convert.ToDateTime(row["StartTime"]),
                LocalStartTime = TimeZoneUtils.ToLocalTime(user.ssTimeZone, Convert.ToDateTime(row["StartTime"]))
            }).ToList();

            // Positions are given as percentages of the day so that clients without a fixed pixel layout can use them.
            foreach (var registration in registrations)
            {
                // This assumes a day with 24 hours, which is close enough for placing items on the timeline.
                registration.DurationPercentOfDay = (registration.Duration / 60d) * PercentWidthPerHour;
                // Start is the local time of day in hours times the hourly width: 14:30 gives 14.5
                // × 4.1667 ≈ 60.42. The duration line above treats Duration as minutes, so 90
                // gives 1.5 × 4.1667 = 6.25.
                registration.StartAtPercentOfDay = (registration.LocalStartTime - registration.LocalStartTime.Date).TotalHours * PercentWidthPerHour;
            }

            LearnerRegistrations returnValue;
            // MoreItems compares the rows covered so far with the total: page 2 of size 10 with a
            // total of 25 gives 20 < 25, so true.
            if (dataSet.Tables[1].Rows.Count > 0)
                returnValue = new LearnerRegistrations
                {
                    DateUTC = Convert.ToDateTime(dataSet.Tables[1].Rows[0]["StartTime"]).Date.ToShortDateString(),
                    Date = TimeZoneUtils.ToLocalTime(user.ssTimeZone, Convert.ToDateTime(dataSet.Tables[1].Rows[0]["StartTime"])).ToString(
                        "MMM d, yyyy", CultureInfo.InvariantCulture),
                    Timeline = timeLine,
                    Registrations = registrations,
                    MoreItems = (page * pageSize) < (dataSet.Tables[0].Rows[0]["TotalCount"].ToInt(0)),
                    IsMoreInFuture = dataSet.Tables[0].Rows[0]["FutureEvents"].ToInt(0) > 0,
                    IsMoreInPast = dataSet.Tables[0].Rows[0]["PastEvents"].ToInt(0) > 0,
                    IsTodayEmpty = todayIsEmpty
                };
            else
                returnValue = new LearnerRegistrations();
            return returnValue;
        }


        /// <summary>
        /// Builds a query from the filters, pages it, then expands each row with the Manager shape.
        /// The paged query is enumerated once here into a list.
        /// </summary>
        public static IEnumerable<LearningActivity> GetLearningActivities(
        DateTime startDate,
        DateTime endDate,
        LearningActivity.Depth depth,
        int audienceId,
        int locationId,
        string searchText,
        int page = 1,
        int pageSize = 20)
        {
            var query = new LearningActivity.Query
            {
                StartDate = startDate,
                EndDate = endDate,
                Depth = depth,
                AudienceId = audienceId,
                LocationId = locationId,
                SearchText = searchText
            };

            var activitiesQuery = LearningActivity.GetActivityQuery(query).Page(page, pageSize);

            var activities = new List<LearningActivity>();
            foreach (var activity in activitiesQuery)
                activities.Add(LearningActivity.GetActivity(activity, LearningActivity.Shape.Manager));

            return activities;
        }

    }
}
