/*
 * Serves a GET endpoint that returns a course version's xAPI statements as JSON. Header, path and
 * query values are read, required ones are checked, and all are recorded on an operation record.
 * That record goes to a before-hook with the authorization header, then to the course service,
 * whose result is serialized and passed to an after-hook.
 */
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses.Negotiation;
using Nancy.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NodaTime;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;
using System.IO;
using System.Web;

namespace TorsaNor.Engine.api.v2.Modules {
    /// <summary>
    /// Course API
    /// </summary>
    public sealed partial class CourseModule : NancyModule {
        /// <summary>
        /// Because the base path is "/courses", the route below answers at
        /// /courses/{courseId}/versions/{versionId}/xAPIStatements, and the lambda captures the
        /// injected service for each request.
        /// </summary>
        public CourseModule(CourseService service) : base("/courses") {
            /// <summary>
            /// Get the xAPI Statements for a course version
            /// </summary>
            /// <param name="authorization"></param>
            /// <param name="engineTenantName"></param>
            /// <param name="courseId"></param>
            /// <param name="versionId"></param>
            /// <param name="learnerId"></param>
            /// <param name="since"></param>
            /// <param name="until"></param>
            /// <param name="more"></param>
            /// <returns>xAPI Statements that match query parameters for a course version</returns>
            Get["/{courseId}/versions/{versionId}/xAPIStatements"] = parameters => {
                // The operation accepts two auth methods: None with empty metadata, and OAuth2
                // carrying the strings "read" and "read:course".
                var operation = new OperationMetaData("GetCourseVersionStatements", "/courses/{courseId}/versions/{versionId}/xAPIStatements", "Get") {
                    AuthMethods =
                    {
                        { TorsaNor.ScormContentPlayer.Logic.Api.AuthType.None, new OperationAuthMetadata() },
                        { TorsaNor.ScormContentPlayer.Logic.Api.AuthType.OAuth2, new OperationAuthMetadata("read", "read:course") }
                    }
                };
                // The header value is mapped through ExternalIdHelper first, so the null check
                // below applies to the mapped result rather than the raw header.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
                // A nullable int lets a missing or unparsed path segment surface as null, which
                // the precondition below then rejects.
                var versionId = Parameters.ValueOf<int?>(parameters, Context.Request, "versionId", ParameterType.Path);
                var learnerId = Parameters.ValueOf<string>(parameters, Context.Request, "learnerId", ParameterType.Query);
                var since = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query);
                var until = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query);
                var more = Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query);
                // Only tenant, course and version are checked. learnerId, since, until and more
                // may be null and are recorded as they are.
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetCourseVersionStatements'");
                operation.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'GetCourseVersionStatements'");
                operation.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'GetCourseVersionStatements'");
                operation.AddParameter("versionId", versionId);
                operation.AddParameter("learnerId", learnerId);
                operation.AddParameter("since", since);
                operation.AddParameter("until", until);
                operation.AddParameter("more", more);
                // The authorization header is read only here and handed to the hook. It is never
                // added to the operation's parameters.
                ApiCallHooks.Before(operation, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                var result = service.GetCourseVersionStatements(
                    engineTenantName,
                    courseId,
                    versionId,
                    learnerId,
                    since,
                    until,
                    more
                    );
                Response response = FormatterExtensions.AsJson<object>(Response, result);
                // The after-hook runs once the response is built. If the service call or
                // serialization throws, it is not reached.
                ApiCallHooks.After(operation);
                return response;
            };
        }
    }
}
