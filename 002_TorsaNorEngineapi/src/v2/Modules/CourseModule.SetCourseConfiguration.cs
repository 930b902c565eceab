/*
 * Registers a POST route that stores configuration settings for one course within a tenant. The
 * handler resolves the tenant config from a header, takes the course id from the path and binds
 * the request body. It checks that each value is non-null and records it on the operation
 * metadata. It then runs the before hook, calls the service and returns an empty 204 response.
 */
using Nancy;
using Nancy.Security;
using TorsaNor.Engine.api.v2.Utils;
using Preconditions = TorsaNor.Engine.api.implementation.Preconditions;
using Nancy.ModelBinding;
using Nancy.Responses.Negotiation;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule() : base("/")
        {
            this.Post("/courses/{courseId}/configuration", parameters =>
            {
                OperationMetaData operationMetaData = new OperationMetaData("SetCourseConfiguration", "/courses/{courseId}/configuration", "Post");
                // The metadata lists both an unauthenticated entry with no scopes and an OAuth
                // entry with these scopes.
                operationMetaData.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[0]));
                operationMetaData.AuthMethods.Add(AuthType.OAuth, new OperationAuthMetadata(new string[] { "write:course", "write" }));
                var engineTenantConfig = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, this.Context.Request, "courseId", ParameterType.Path);
                SettingsPostSchema configurationSettings = this.Bind<SettingsPostSchema>();
                // This null check applies to the resolved tenant config, not to the raw header
                // text.
                Preconditions.IsNotNull(engineTenantConfig, "Required parameter: 'engineTenantName' is missing at 'SetCourseConfiguration'");
                operationMetaData.AddParameter("engineTenantName", engineTenantConfig);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'SetCourseConfiguration'");
                operationMetaData.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(configurationSettings, "Required parameter: 'configurationSettings' is missing at 'SetCourseConfiguration'");
                operationMetaData.AddParameter("configurationSettings", configurationSettings);
                // The hook runs only after all three parameters are added, so it sees complete
                // metadata, and it runs before the settings are written.
                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));
                service.SetCourseConfiguration(engineTenantConfig, courseId, configurationSettings);
                Response response = new Response();
                response.ContentType = "application/json";
                response.StatusCode = (HttpStatusCode)204;
                // This is reached only if the service call returns without throwing.
                ApiCallHooks.After(operationMetaData);
                return response;
            });
        }
    }
}
