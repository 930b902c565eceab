/*
 * Serves read-only course endpoints on the versioned SDK route: one fetches a single course
 * through the shared Courses query and takes its first result, the other lists a course's attempt
 * history, newest first, paged in blocks passed to Page.
 */
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using WebApiThrottle;

namespace BrasaRa.SDK
{
    public partial class SdkDefaultController : ApiController
    {
        [EnableThrottling(PerSecond = 100)]
        [HttpGet]
        [Route("sdk/v{version:apiVersion}/courses/{courseId:int}")]
        public CourseData Course(int courseId)
        {
            // FirstOrDefault gives null instead of throwing when Courses returns nothing for this
            // id.
            return Courses(1, courseId, null, null).FirstOrDefault();
        }

        [HttpGet]
        [Route("sdk/v{version:apiVersion}/courses/{courseId:int}/learning-activity")]
        public IEnumerable<CourseLearningActivity> GetCourseLearningActivity(int courseId, int page)
        {
            // Email breaks ties between attempts with equal dates, so repeated page requests see
            // one fixed order.
            return
                Database.DataContext().TrainingCourseAttemptHistories
                .Where(x => x.TrainingCourseID == courseId)
                .OrderByDescending(x => x.Date)
                .ThenBy(x => x.User.EMail)
                .Page(page, 100)
                .Select(x => new CourseLearningActivity()
                {
                    UserID = x.UserID,
                    Email = x.User.EMail,
                    Date = x.Date,
                    Status = x.TrainingCourseCompletionStatuse.Status
                });
        }
    }
}
