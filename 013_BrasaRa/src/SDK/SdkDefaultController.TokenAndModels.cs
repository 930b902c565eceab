/*
 * Part of the SDK API controller. It holds a form-posted token endpoint that parses client
 * credentials and passes them to the Token overload, the data shapes the SDK returns, and an
 * OAuth2-protected hello endpoint for checking access. PlanData, CourseData, EventData, UserData
 * and UserPlanData each pair one report-view row, as Attributes, with its related rows under
 * Relationships.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Http;
using Profiscience.DataAccess;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.DataObjects.OAuth2;
using Microsoft.Web.Http;

namespace BrasaRa.SDK
{
    public partial class SdkDefaultController : ApiController
    {
        [HttpPost]
        [Route("sdk/v{version:apiVersion}/token")]
        public TokenData Token()
        {
            var form = HttpContext.Current.Request.Form;
            // Guid.Parse throws on a missing or malformed client_id or client_secret, so bad input
            // ends the request before Token runs.
            var client_id = Guid.Parse(form["client_id"]);
            var client_secret = Guid.Parse(form["client_secret"]);

            // The credential check and token issue happen in the Token(Guid, Guid) overload.
            return Token(client_id, client_secret);
        }

        public class PlanData
        {
            public __ReportView_Plans_ Attributes;
            public PlanRelationships Relationships;
        }
        public class PlanRelationships
        {
            public IEnumerable<__ReportView_PlanAudiences_> Audiences;
            public IEnumerable<__ReportView_PlanCourses_> Courses;
            public IEnumerable<__ReportView_PlanDepartments_> Departments;
            public IEnumerable<__ReportView_PlanTags_> Tags;
        }

        /// <summary>
        /// One user's activity on a course: the user, the date and the status text.
        /// </summary>
        public class CourseLearningActivity
        {
            public int UserID;
            public string Email;
            public DateTime Date;
            public string Status;
        }

        public class CourseData
        {
            public __ReportView_Courses_ Attributes;
            public CourseRelationships Relationships;
        }
        public class CourseRelationships
        {
            public IEnumerable<__ReportView_CourseAudiences_> Audiences;
            public IEnumerable<__ReportView_CourseDepartments_> Departments;
            public IEnumerable<__ReportView_CourseTags_> Tags;
        }
        public class EventData
        {
            public __ReportView_Events_ Attributes;
            public EventRelationships Relationships;
        }
        public class EventRelationships
        {
            public IEnumerable<__ReportView_EventAudiences_> Audiences;
            public IEnumerable<__ReportView_EventDepartments_> Departments;
            public IEnumerable<__ReportView_EventTags_> Tags;
        }
        public class UserData
        {
            public __ReportView_Users_ Attributes;
            public UserRelationships Relationships;
        }
        public class UserRelationships
        {
            public IEnumerable<__ReportView_UserAudiences_> Audiences;
        }

        /// <summary>
        /// A user's progress on a plan, with per-course and per-credit progress rows beneath it.
        /// </summary>
        public class UserPlanData
        {
            public __ReportView_PlanProgress_ Attributes;
            public UserPlanRelationships Relationships;
        }
        public class UserPlanRelationships
        {
            public IEnumerable<__ReportView_PlanProgressForCourses_> Courses;
            public IEnumerable<__ReportView_PlanProgressForCredits_> Credits;
        }

        /// <summary>
        /// One item added to a user's plan; because CourseId and EventId are nullable, a row can
        /// leave either one empty.
        /// </summary>
        public class UserPlanAddition
        {
            public DateTime? DateAdded;
            public int? CourseId;
            public int? EventId;
            public string Title;
            public string LearnerUrl;
            public string LearnerPlayUrl;
        }

        /// <summary>
        /// One user's activity seen from the course side, keyed by course rather than by user.
        /// </summary>
        public class UserCourseLearningActivityData
        {
            public int CourseID;
            public string Course;
            public DateTime Date;
            public string Status;
        }

        // ImportModel, ImportResult and ImportResultDetail are built once, in SdkDefaultController.UserImportExport.cs.

        [RequireOAuth2(ServiceTypes.SdkApi)]
        [HttpGet, HttpPost]
        [Route("sdk/v{version:apiVersion}/hello")]
        public string Hello()
        {
            // The "u" format gives a sortable universal time ending in Z, which lets a caller
            // confirm that its token works.
            return "Hello, " + DateTime.UtcNow.ToString("u");
        }
    }
}
