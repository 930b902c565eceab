/*
 * Serves a GET route under api/v2 that returns a course's xAPI statements as JSON. The handler
 * reads the tenant name from a header, the course id from the path, and learnerId, since, until
 * and more from the query, and records each in an OperationMetaData. It then calls
 * ApiCallHooks.Before with the authorization header, passes the values to
 * CourseService.GetCourseStatements, serializes the result and calls ApiCallHooks.After.
 */
using Nancy;
using NodaTime;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule(CourseService service) :
            base("api/v2")
        {
            // Gets all statements for a course
            Get["/courses/{courseId}/xAPIStatements"] = parameters =>
            {
                var metadata = new OperationMetaData("GetCourseStatements", "/courses/{courseId}/xAPIStatements", "Get");

                // Two accepted auth methods are recorded: None with an empty scope list, and
                // Custom with the scopes read and read:course.
                metadata.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[0]));

                metadata.AuthMethods.Add(
                    AuthType.Custom,
                    new OperationAuthMetadata(
                        new[] { "read", "read:course" }
                    )
                );

                // The header value is resolved to a tenant config here, so the check below tests
                // the resolved config, not the raw header.
                var engineTenant = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
                var learnerId = Parameters.ValueOf<string>(parameters, Context.Request, "learnerId", ParameterType.Query);
                // since and until are nullable ZonedDateTime values and, like learnerId and more,
                // get no precondition check.
                var since = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query);
                var until = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query);
                var more = Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query);

                Preconditions.IsNotNull(engineTenant, "Required parameter: 'engineTenantName' is missing at 'GetCourseStatements'");
                metadata.AddParameter("engineTenantName", engineTenant);

                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'GetCourseStatements'");
                metadata.AddParameter("courseId", courseId);

                // Optional values are added to the metadata even when they are null.
                metadata.AddParameter("learnerId", learnerId);

                metadata.AddParameter("since", since);

                metadata.AddParameter("until", until);

                metadata.AddParameter("more", more);

                // Before runs only once every parameter is in the metadata, and it receives the
                // raw authorization header.
                ApiCallHooks.Before(metadata, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));

                Response response = FormatterExtensions.AsJson<object>(
                    Response,
                    service.GetCourseStatements(
                        engineTenant,
                        courseId,
                        learnerId,
                        since,
                        until,
                        more
                    )
                );
                // After is reached only if the service call and serialization return without
                // throwing.
                ApiCallHooks.After(metadata);
                return response;
            };
        }
    }
}
