/*
 * Lists the course completion activity of a manager's learners for the dashboard. GetActivityQuery
 * picks the learners by the chosen Depth and loads their completion rows between two dates, newest
 * first. It then filters by the search text in memory. GetActivity turns each resulting
 * ActivityRecord into a LearningActivity, with the date in the viewer's time zone and, for the
 * Manager shape, a picture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.Manager.Models.learningActivities;

namespace BrasaRa.Manager.Models.learningActivities
{
    /// <summary>One thing a learner did: completed (or started) a course, on a date.</summary>
    public class ActivityRecord
    {
        public int UserID;
        public string LearnerName;
        public int TrainingCourseID;
        public string CourseTitle;
        public string Status;
        public DateTime? Date;
    }
}

namespace BrasaRa.Manager.Models
{
    /// <summary>The learning activity of a manager's people, as the manager dashboard lists it.</summary>
    public class LearningActivity
    {
        public enum Depth
        {
            MyEmployees,
            AllMyReports,
            Team,
            Location
        }

        public enum Shape
        {
            Manager,
            Learner
        }

        public class Query
        {
            public DateTime StartDate;
            public DateTime EndDate;
            public Depth Depth;
            public int AudienceId;
            public int LocationId;
            public string SearchText;
        }

        public int UserID;
        public string LearnerName;
        public string PictureUrl;
        public int CourseID;
        public string CourseTitle;
        public string Status;
        public DateTime? DateUTC;
        public string DateLocalized;

        /// <summary>
        /// The course activity (started, completed...) of the signed-in manager's people between the dates, newest first:
        /// the members of an audience among them (MyEmployees with an audience), those at a location (Location), the direct
        /// reports (Team), or all of them; searched by learner or course.
        /// </summary>
        public static IEnumerable<ActivityRecord> GetActivityQuery(Query query)
        {
            int managerId = User.CurrentUserID;
            // An audience only applies with MyEmployees and a location only with Location;
            // otherwise each is sent as -1. Team sets the direct-reports flag, and AllMyReports
            // sets none of these.
            int audienceId = query.Depth == Depth.MyEmployees ? query.AudienceId : -1;
            int locationId = query.Depth == Depth.Location ? query.LocationId : -1;
            var learners = UserManagers.RetrieveLearners(managerId, query.Depth == Depth.Team, null, locationId, audienceId, 1, int.MaxValue);
            var learnerIds = learners.Select(l => l.UserID).ToList();
            using (DataContext dc = Database.DataContext())
            {
                // Both date limits are inclusive, and the newest-first order comes from the
                // database query. The search below keeps that order.
                var rows = (from c in dc.TrainingCourseCompletions
                            join tc in dc.TrainingCourses on c.TrainingCourseID equals tc.ID
                            join s in dc.TrainingCourseCompletionStatuses on c.TrainingCourseCompletionStatusID equals s.ID
                            where learnerIds.Contains(c.UserID) && c.DateCompleted >= query.StartDate && c.DateCompleted <= query.EndDate
                            orderby c.DateCompleted descending
                            select new { c.UserID, c.TrainingCourseID, tc.Title, s.Name, c.DateCompleted }).ToList();
                IEnumerable<ActivityRecord> records = rows.Select(r => new ActivityRecord
                {
                    UserID = r.UserID,
                    LearnerName = learners.First(l => l.UserID == r.UserID).FullName,
                    TrainingCourseID = r.TrainingCourseID,
                    CourseTitle = r.Title,
                    Status = r.Name,
                    Date = r.DateCompleted
                });
                // The search ignores case and matches the learner name or the course title; a
                // blank search keeps every record.
                if (!string.IsNullOrWhiteSpace(query.SearchText))
                {
                    string text = query.SearchText.ToLower();
                    records = records.Where(r => (r.LearnerName ?? "").ToLower().Contains(text) || (r.CourseTitle ?? "").ToLower().Contains(text));
                }
                return records.ToList();
            }
        }

        public static LearningActivity GetActivity(ActivityRecord record, Shape shape)
        {
            // The viewer is looked up on each call, so converting a list costs one lookup per
            // record.
            User viewer = User.GetCurrentUser(true);
            return new LearningActivity
            {
                UserID = record.UserID,
                LearnerName = record.LearnerName,
                PictureUrl = shape == Shape.Manager ? User.Get(record.UserID, true).GetCurrentPictureURL() : null,
                CourseID = record.TrainingCourseID,
                CourseTitle = record.CourseTitle,
                Status = record.Status,
                DateUTC = record.Date,
                DateLocalized = record.Date.HasValue ? DataUtils.GetShortMonthDateTimeString(TimeZoneUtils.ToLocalTime(viewer.ssTimeZone, record.Date.Value)) : ""
            };
        }
    }
}
