/*
 * Serves a GET request for one course: it reads the tenant header, the course path segment and two
 * optional boolean query flags, checks the required values, records every value in operation
 * metadata, and runs the service call between the before and after hooks before returning its
 * result as JSON.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule(CourseService service) : this()
        {
            Get["/courses/{courseId}"] = parameters =>
            {
                var apiMetaData = new OperationMetaData("GetCourse", "/courses/{courseId}", "Get");
                // The anonymous entry has an empty scope list, while the oauth2 entry lists the
                // read and read:course scopes.
                apiMetaData.AuthMethods.Add(AuthType.none, new OperationAuthMetadata(new string[0]));
                apiMetaData.AuthMethods.Add(AuthType.oauth2, new OperationAuthMetadata(new string[] {"read", "read:course" }));
                // The header value passes through the tenant-config lookup first, so the null
                // check below applies to the looked-up result.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));

                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);

                var includeRegistrationCount = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeRegistrationCount", ParameterType.Query);
                // A missing flag becomes false, so the service and the metadata get a concrete
                // value.
                includeRegistrationCount = RequestHelper.ApplyDefault(includeRegistrationCount, false);

                var includeCourseMetadata = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeCourseMetadata", ParameterType.Query);
                includeCourseMetadata = RequestHelper.ApplyDefault(includeCourseMetadata, false);

                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetCourse'");
                apiMetaData.AddParameter("engineTenantName", engineTenantName);

                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'GetCourse'");
                apiMetaData.AddParameter("courseId", courseId);

                apiMetaData.AddParameter("includeRegistrationCount", includeRegistrationCount);

                apiMetaData.AddParameter("includeCourseMetadata", includeCourseMetadata);

                ApiCallHooks.Before(apiMetaData,
                    Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));

                // The after hook runs only when GetCourse and the JSON conversion return without
                // throwing.
                Response response = Response.AsJson(service.GetCourse(engineTenantName, courseId, includeRegistrationCount, includeCourseMetadata));
                ApiCallHooks.After(apiMetaData);

                return response;
            };
        }
    }
}
