/*
 * Serves read-only SDK endpoints for users and their learning-plan progress, each built as a query
 * over report views from a new data context. The user list filters by optional id, email and edit
 * date, pages 100 at a time, and attaches each user's audiences. The single-user endpoints reuse
 * that list with page 1 and take the first match. The plan endpoints build each user's plan
 * progress with its courses and credits, and the email and per-plan variants delegate to the
 * id-based query and narrow its result.
 */
using Microsoft.Web.Http;
using BrasaRa.DataObjects.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using BrasaRa.DataObjects;
using WebApiThrottle;
using BrasaRa.DataObjects.OAuth2;
using BrasaRa.DataObjects.Extensions;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO.Compression;
using System.ServiceModel;
using System.Data;
using System.Xml.Linq;
using BrasaRa.ScormEngineIntegration;

namespace BrasaRa.SDK
{
    /// <summary>
    /// This is our default API, it collects all of the endpoints, I just wanted them in separate files so I could
    ///  Load them via file filter.
    /// </summary>
    public partial class SdkDefaultController : ApiController
    {
        #region "Extensions"

        #region "Users"
        /// <summary>
        /// Each optional filter is skipped when its argument is null, so with no filters every user
        /// is paged. Filtering happens before Page, so a page of 100 counts only matching users:
        /// page 1 holds the first 100 matches.
        /// </summary>
        [HttpGet, Route("sdk/v{version:apiVersion}/users")]
        public IEnumerable<UserData> Users(int page, int? userId = null, string email = null, DateTime? modifiedSince = null)
        {
            var dbContext = Database.DataContext();

            // The group join attaches to each user all of its audience rows, sorted by Audience.
            return (from o in dbContext.__ReportView_Users_s
                    join i in (from a in dbContext.__ReportView_UserAudiences_s
                               orderby a.Audience
                               select a) on o.ID equals i.UserID into audiences
                    select new { Attributes = o, Audiences = audiences })
                   .DefaultIfEmpty()
                   .Where(o => modifiedSince == null || o.Attributes.DateEdited >= modifiedSince)
                   .Where(o => userId == null || o.Attributes.ID == userId)
                   .Where(o => email == null || o.Attributes.EMail == email)
                   .Page(page, 100)
                   .Select(o => new UserData
                   {
                       Attributes = o.Attributes,
                       Relationships = new UserRelationships
                       {
                           Audiences = o.Audiences
                       }
                   });
        }

        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/users/{userId:int}")]
        public UserData _User(int userId)
        {
            // An id filter is expected to match at most one user, so page 1 is enough.
            // FirstOrDefault yields null when no user matches.
            return Users(1, userId).FirstOrDefault();
        }

        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/users/{email}")]
        public UserData _User(string email)
        {
            return Users(1, email: email).FirstOrDefault();
        }
        #endregion

        #region "Learning Plans"

        #region UserPlans

        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/users/{userId:int}/plans")]
        public IEnumerable<UserPlanData> UserPlans(int userID)
        {
            var dbContext = Database.DataContext();

            // Courses and credits are each grouped by PlanProgressID onto their plan progress row.
            // Only after that is the result restricted to the requested user, so each result
            // carries both related lists.
            return from p in (from o in dbContext.__ReportView_PlanProgress_s.GroupJoin(dbContext.__ReportView_PlanProgressForCourses_s, o => o.PlanProgressID, i => i.PlanProgressID, (o, i) => new { Attributes = o, Courses = i })
                               join i in dbContext.__ReportView_PlanProgressForCredits_s on o.Attributes.PlanProgressID equals i.PlanProgressID into credits
                               select new { o.Attributes, o.Courses, Credits = credits })
                   where p.Attributes.UserID == userID
                   select new UserPlanData
                   {
                       Attributes = p.Attributes,

                       Relationships = new UserPlanRelationships
                       {
                           Courses = p.Courses,
                           Credits = p.Credits
                       }
                   };

        }

        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/users/{email}/plans")]
        public IEnumerable<UserPlanData> UserPlans(string email)
        {
            // The email is resolved to an id through UserId and then queried the same way as the
            // id route.
            return UserPlans(UserId(email));
        }

        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/users/{userId:int}/plans/{planId:int}")]
        public UserPlanData UserPlan(int userId, int planId)
        {
            // The user's full plan list is built and then searched for the first plan with the
            // given PlanID. The result is null when the user has no such plan.
            return UserPlans(userId).FirstOrDefault(o => o.Attributes.PlanID == planId);
        }

        [EnableThrottling(PerSecond = 100)]
        [HttpGet, Route("sdk/v{version:apiVersion}/users/{email}/plans/{planId:int}")]
        public UserPlanData UserPlan(string email, int planId)
        {
            // The email is resolved through the email overload of UserPlans, then matched on
            // PlanID the same way as the id route.
            return UserPlans(email).FirstOrDefault(o => o.Attributes.PlanID == planId);
        }

        #endregion
        #endregion

        #endregion
    }

}
