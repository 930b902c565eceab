/*
 * Registers the PUT handler that sets a course version's configuration. It reads the tenant name
 * from a header and the course and version ids from the path, and binds the request body into the
 * settings model. It then checks each value, records it on the operation metadata, and calls the
 * Before hook with the authorization header. Only after that does it pass everything to the course
 * service and reply 204 No Content, running the After hook once the service call has returned.
 */
#pragma warning disable 1591

using System.Dynamic;

using Nancy;
using Nancy.ModelBinding;

using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules {
    public sealed partial class CourseModule : NancyModule {
        /// <summary>
        /// Takes the service that every route in this partial module forwards to.
        /// </summary>
        void initialize(CourseService service) {
            Put["/courses/{courseId}/versions/{versionId}/configuration"] = parameters => {
                var operation = new OperationMetaData("SetCourseVersionConfiguration", "/courses/{courseId}/versions/{versionId}/configuration", "Put");
                operation.AuthMethods.Add(AuthType.anonymous, new OperationAuthMetadata(new string[] { }));
                operation.AuthMethods.Add(AuthType.oauth, new OperationAuthMetadata(new string[] { "write:course", "write" }));
                // The header value is mapped to a tenant config name before the null check, so
                // that check tests the mapped result.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
                // Read as a nullable int so that a missing version id shows up as null at the
                // check below.
                var versionId = Parameters.ValueOf<int?>(parameters, Context.Request, "versionId", ParameterType.Path);
                SettingsPostSchema configurationSettings = this.Bind<SettingsPostSchema>();
                // All values are read and bound before any check, and every check and record comes
                // before the Before hook, so the hook sees the full parameter set.
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'SetCourseVersionConfiguration'");
                operation.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'SetCourseVersionConfiguration'");
                operation.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'SetCourseVersionConfiguration'");
                operation.AddParameter("versionId", versionId);
                Preconditions.IsNotNull(configurationSettings, "Required parameter: 'configurationSettings' is missing at 'SetCourseVersionConfiguration'");
                operation.AddParameter("configurationSettings", configurationSettings);
                ApiCallHooks.Before(operation, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                service.SetCourseVersionConfiguration(engineTenantName, courseId, versionId, configurationSettings);
                // No body is written, so the JSON content type only labels an empty 204 reply.
                Response r = new Response {
                    ContentType = "application/json",
                    StatusCode = HttpStatusCode.NoContent
                };
                // Runs after the service call returns and before the response is handed back.
                ApiCallHooks.After(operation);
                return r;
            };
        }
    }
}
