/*
 * Registers a GET handler that lists a course's versions. It reads a tenant name, a course id, an
 * optional since/until window and two include flags from the request, then checks the required
 * values and records every value on an operation metadata object. The service call runs between
 * ApiCallHooks.Before and ApiCallHooks.After, and its result is returned as JSON.
 */
using Nancy;
using NodaTime;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        private CourseService service;

        public CourseModule() : base()
        {
            Get["/courses/{courseId}/versions"] = parameters => {
        var p = new OperationMetaData("GetCourseVersions", "/courses/{courseId}/versions", "Get");
        // Records on the metadata that the operation allows no authentication or OAuth2, listing
        // the scopes "read" and "read:course" for OAuth2.
        p.AuthMethods.Add(AuthType.NONE, new OperationAuthMetadata(new string[0]));
        p.AuthMethods.Add(
            AuthType.OAUTH2,
            new OperationAuthMetadata(
                new[] {
                    "read",
                    "read:course"
                }
            )
        );
        // The header value goes through ExternalIdHelper.GetConfigForTenantName, so the null check
        // below tests that call's result rather than the raw header.
        var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
        var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
        var since = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query);
        var until = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query);
        var includeRegistrationCount = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeRegistrationCount", ParameterType.Query);
        // Gives the flag false as its fallback when the query omits it.
        includeRegistrationCount = RequestHelper.ApplyDefault(includeRegistrationCount, false);
        var includeCourseMetadata = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeCourseMetadata", ParameterType.Query);
        includeCourseMetadata = RequestHelper.ApplyDefault(includeCourseMetadata, false);
        Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetCourseVersions'");
        p.AddParameter("engineTenantName", engineTenantName);
        Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'GetCourseVersions'");
        p.AddParameter("courseId", courseId);
        // The time bounds have no precondition and are recorded even when null.
        p.AddParameter("since", since);
        p.AddParameter("until", until);
        p.AddParameter("includeRegistrationCount", includeRegistrationCount);
        p.AddParameter("includeCourseMetadata", includeCourseMetadata);
        // Runs only after every parameter is on p, and receives the raw authorization header.
        ApiCallHooks.Before(p, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
		Response response = FormatterExtensions.AsJson(Response, service.GetCourseVersions(engineTenantName, courseId, since, until, includeRegistrationCount, includeCourseMetadata));
		// There is no try/finally, so After is skipped when the service call or JSON formatting
		// throws.
		ApiCallHooks.After(p);
		return response;
    };
        }
    }
}
