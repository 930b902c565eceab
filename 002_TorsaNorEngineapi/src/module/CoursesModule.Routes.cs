/*
 * Binds each v1 course route to a handler method by path and HTTP verb. Every lambda hands Nancy's
 * dynamic capture bag (tenant and, where present, courseId and settingId) to its handler
 * untouched, so reading and checking those values is the handler's job. Routes that share a path,
 * such as title or configuration/{settingId}, differ only by verb and go to separate handlers.
 */
using Nancy;

namespace TorsaNor.Engine.api.module
{
    /// <summary>
    /// Routes for the course handlers of the other pieces of this module, under the v1 path
    /// /{tenant}/courses like the two routes in the constructor. Called from the constructor.
    /// </summary>
    public partial class CoursesModule : NancyModule
    {
        private void RegisterHandlerRoutes()
        {
            Get["/{tenant}/courses"] = parameters => GetCourses(parameters);
            Post["/{tenant}/courses/importJobs"] = parameters => PostCoursesImportJobs(parameters);
            // A GET for importLink cannot be taken for a course id, since no GET route here has a
            // single segment after courses; only the DELETE route below does.
            Get["/{tenant}/courses/importLink"] = parameters => GetCoursesImportLink(parameters);
            Delete["/{tenant}/courses/{courseId}"] = parameters => DeleteCourse(parameters);
            Get["/{tenant}/courses/{courseId}/versions"] = parameters => GetCourseVersions(parameters);
            Get["/{tenant}/courses/{courseId}/detail"] = parameters => GetCourseDetail(parameters);
            Get["/{tenant}/courses/{courseId}/title"] = parameters => GetCourseTitle(parameters);
            Put["/{tenant}/courses/{courseId}/title"] = parameters => PutCustomCourseTitle(parameters);
            Get["/{tenant}/courses/{courseId}/preview"] = parameters => GetCoursePreview(parameters);
            Get["/{tenant}/courses/{courseId}/xapiActivityId"] = parameters => GetCourseXapiActivityId(parameters);
            Get["/{tenant}/courses/{courseId}/packagePropertiesLink"] = parameters => GetCoursePackagePropertiesLink(parameters);
            Get["/{tenant}/courses/{courseId}/configuration"] = parameters => GetCourseConfiguration(parameters);
            Post["/{tenant}/courses/{courseId}/configuration"] = parameters => PostCourseConfiguration(parameters);
            // This route and its atThisLevel form differ by segment count, so a setting id never
            // absorbs the trailing atThisLevel segment.
            Get["/{tenant}/courses/{courseId}/configuration/{settingId}"] = parameters => GetCourseConfigurationForSetting(parameters);
            Put["/{tenant}/courses/{courseId}/configuration/{settingId}"] = parameters => PutCourseConfiguration(parameters);
            Get["/{tenant}/courses/{courseId}/configuration/{settingId}/atThisLevel"] = parameters => GetCourseConfigurationSetting(parameters);
            Delete["/{tenant}/courses/{courseId}/configuration/{settingId}/atThisLevel"] = parameters => deleteCourseConfigurationAtThisLevel(parameters);
        }
    }
}
