/*
 * Registers a DELETE route that removes one configuration setting from a given version of a course
 * for a tenant. The handler reads the tenant name from a header and the course, version and
 * setting ids from the path, checks each for null and records it in the operation metadata. It
 * then runs the before hook, calls the course service, runs the after hook and returns an empty
 * 204 response.
 */
namespace TorsaNor.Engine.api.v2.Modules
{
    using Api;
    using Nancy;
    using Nancy.Extensions;
    using Nancy.Responses;
    using Nancy.ModelBinding;
    using Metrics.Utils;
    using Options;
    using TorsaNor.Engine.api.v2.Utils;
    using TorsaNor.Engine.apiModel;
    using TorsaNor.Engine.apiModel.v2;
    using Newtonsoft.Json;
    using v2;
    using TorsaNor.ScormContentPlayer.Logic.Api;
    using TorsaNor.Engine.api.implementation;
    using Sharpility.Extensions;
    using TorsaNor.ScormContentPlayer.Logic.Configuration;
    using Map = TorsaNor.Engine.api.implementation.Map;
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule()
        {
            // A single service instance is created when the module is constructed and is captured
            // by the route handler.
            var service = new CourseService();

            #region CourseModule's Routes
            Delete["/courses/{courseId}/versions/{versionId}/configuration/{settingId}"] = parameters =>
            {
                // The tenant name header is resolved to a tenant configuration, and that
                // configuration, not the raw name, is checked and passed on.
                var tenantConfig = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
                var versionId = Parameters.ValueOf<int?>(parameters, Context.Request, "versionId", ParameterType.Path);
                var settingId = Parameters.ValueOf<string>(parameters, Context.Request, "settingId", ParameterType.Path);

                Preconditions.IsNotNull(tenantConfig, "Required parameter: 'engineTenantName' is missing at 'DeleteCourseVersionConfigurationSetting'");
                var operationMetaData = new OperationMetaData("DeleteCourseVersionConfigurationSetting", "/courses/{courseId}/versions/{versionId}/configuration/{settingId}", "Delete");
                operationMetaData.AddParameter("engineTenantName", tenantConfig);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'DeleteCourseVersionConfigurationSetting'");
                operationMetaData.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'DeleteCourseVersionConfigurationSetting'");
                operationMetaData.AddParameter("versionId", versionId);
                Preconditions.IsNotNull(settingId, "Required parameter: 'settingId' is missing at 'DeleteCourseVersionConfigurationSetting'");
                operationMetaData.AddParameter("settingId", settingId);

                // Two auth options are attached: one with no scopes, and a bearer one with the
                // write:course and write scopes.
                operationMetaData.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[0]));
                operationMetaData.AuthMethods.Add(AuthType.Bearer, new OperationAuthMetadata(new[] { "write:course", "write" }));
                // The before hook runs only after all parameters and auth options are in the
                // metadata, and it also gets the raw authorization header.
                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                service.DeleteCourseVersionConfigurationSetting(tenantConfig, courseId, versionId, settingId);
                // The response has no body and is built before the after hook runs.
                var response = new Response { ContentType = "application/json", StatusCode = HttpStatusCode.NoContent };
                ApiCallHooks.After(operationMetaData);
                return response;
            };
            #endregion
        }
    }
}
