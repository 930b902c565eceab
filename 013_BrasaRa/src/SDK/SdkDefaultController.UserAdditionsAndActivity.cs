/*
 * Serves per-user SDK endpoints that list pending course additions and course attempt history,
 * each reachable by numeric user id or by email. The email routes resolve the id through UserId
 * and delegate to the int overloads, so both routes run the same query. The additions query
 * gathers incomplete plan courses, adds upcoming events for those courses held at the user's
 * office location or online, merges both and keeps one row per course. Each call opens its own
 * data context and returns the query without materializing it here.
 */
using Hangfire;
using log4net;
using Microsoft.Web.Http;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using WebApiThrottle;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.Extensions;

namespace BrasaRa.SDK
{
    #region Version 1

    public partial class SdkDefaultController : ApiController
    {
        /// <summary>
        /// Get upcoming user plan additions, including courses from both upcoming events and plans.
        /// </summary>
        [EnableThrottling(PerSecond = 100)]
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/users/{userId:int}/plans/additions")]
        public IEnumerable<UserPlanAddition> UserPlanAdditions(int userId)
        {
            var context = Database.DataContext();
            // Single throws if no user row, or more than one, has this id, so an unknown id fails
            // before any course query is built.
            var userLocation = context.__ReportView_Users_s.Single(u => u.ID == userId).OfficeLocation;

            // Keeps only courses the user has not completed and matches them to plan course rows
            // on both course and plan. A course listed in several plans can yield several rows,
            // and Distinct collapses only rows whose fields are all identical.
            var planAdditions = context.__ReportView_PlanProgressForCourses_s
                .Where(ppc => ppc.IsComplete == 0 && ppc.UserID == userId)
                .Join(context.__ReportView_PlanProgress_s,
                    outer => outer.PlanProgressID,
                    inner => inner.PlanProgressID,
                    (ppc, pp) => new { ppc, pp })
                .Join(context.__ReportView_PlanCourses_s,
                    outer => new { CourseID = outer.ppc.CourseID, PlanID = outer.pp.PlanID },
                    inner => new { CourseID = inner.CourseID, PlanID = inner.PlanID },
                    (outer, inner) => inner)
                .Select(o => new UserPlanAddition()
                {
                    DateAdded = o.DateAdded,
                    CourseId = o.CourseID,
                    EventId = null,
                    LearnerUrl = o.LearnerUrl,
                    LearnerPlayUrl = o.LearnerPlayUrl,
                    Title = o.Title
                })
                .OrderByDescending(o => o.DateAdded)
                .Distinct();

            // Only plan courses that have an event starting after now, at the user's location or
            // "online", produce event rows. These rows carry EventId and a null LearnerPlayUrl, so
            // they never equal the plan row for the same course. After the union, rows are sorted
            // newest first and DistinctBy keeps the first row per CourseId: a plan row added on
            // day 1 and an event created on day 5 for course 7 leave only the event row.
            return planAdditions
                .Join(context.__ReportView_Events_s
                    .Where(e => e.StartTime > DateTime.UtcNow && (e.Location == userLocation || e.Location == "online")),
                    outer => outer.CourseId,
                    inner => inner.CourseID,
                    (o, e) => e)
                .Select(e => new UserPlanAddition()
                {
                    DateAdded = e.DateCreated,
                    CourseId = e.CourseID,
                    EventId = e.EventID,
                    LearnerUrl = e.LearnerUrl,
                    LearnerPlayUrl = null,
                    Title = e.Title
                })
                .OrderByDescending(o => o.DateAdded)
                .Distinct()
                .Union(planAdditions)
                .OrderByDescending(o => o.DateAdded)
                .ThenByDescending(o => o.CourseId)
                .DistinctBy(o => o.CourseId);
        }

        /// <summary>
        /// Get upcoming user plan additions, including courses from both upcoming events and plans.
        /// </summary>
        [EnableThrottling(PerSecond = 100)]
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/users/{email}/plans/additions")]
        public IEnumerable<UserPlanAddition> UserPlanAdditions(string email)
        {
            // UserId throws if no user has this email.
            return UserPlanAdditions(UserId(email));
        }

        /// <summary>
        /// Get user learning activity.
        /// </summary>
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/users/{userId:int}/course-learning-activity")]
        public IEnumerable<UserCourseLearningActivityData> UserCourseLearningActivity(int userId)
        {
            // Newest attempts come first, and attempts on the same date are ordered by course
            // prefix, then number. A course with prefix "AB", number 12 and title "Intro" is
            // labelled "AB-12: Intro".
            return Database.DataContext().TrainingCourseAttemptHistories
                .Where(x => x.UserID == userId)
                .OrderByDescending(x => x.Date)
                .ThenBy(x => x.TrainingCourse.Prefix)
                .ThenBy(x => x.TrainingCourse.Number)
                .Select(x => new UserCourseLearningActivityData()
                {
                    CourseID = x.TrainingCourseID,
                    Course = $"{x.TrainingCourse.Prefix}-{x.TrainingCourse.Number}: {x.TrainingCourse.Title}",
                    Date = x.Date,
                    Status = x.TrainingCourseCompletionStatuse.Status
                });
        }

        /// <summary>
        /// Get user learning activity.
        /// </summary>
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/users/{email}/course-learning-activity")]
        public IEnumerable<UserCourseLearningActivityData> UserCourseLearningActivity(string email)
        {
            // Same lookup and failure on an unknown email as the plan additions route.
            return UserCourseLearningActivity(UserId(email));
        }

        /// <summary>
        /// Takes the first user whose EMail equals the argument, so duplicate emails resolve to
        /// whichever row the query returns first. It throws a plain Exception naming the email when
        /// none matches.
        /// </summary>
        private int UserId(string email) 
        {
            var u = Database.DataContext().Users.FirstOrDefault(u => u.EMail == email);
            if (u == null) 
            {
                throw new Exception("User not found:  " + email);
            }
            return u.ID;
        }
    }

    #endregion
}
