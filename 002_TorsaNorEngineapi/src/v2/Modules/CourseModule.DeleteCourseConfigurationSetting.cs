using System.Dynamic;
using Nancy;
using Nancy.Routing;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.services;
using TorsaNor.Engine.api.v2.SchemaHelpers;
using TorsaNor.Engine.api.v2.SchemaHelpers.Responses;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;
using Parameters = TorsaNor.Engine.api.v2.Utils.Parameters;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule(CourseService service) : base("/api/v2/courses")
        {

            // The route is relative to the module base path, giving DELETE
            // /api/v2/courses/{courseId}/configuration/{settingId}.
            Delete["/{courseId}/configuration/{settingId}"] = parameters =>
            {
                // Construct an operation metadata object that describes 
                // the required headers and scopes
                var apiInfo = new OperationMetaData("DeleteCourseConfigurationSetting", "/courses/{courseId}/configuration/{settingId}", "Delete");

                // Basic auth requires no scopes; the empty array marks that, while OAuth callers
                // need one of the scopes listed below.
                apiInfo.AuthMethods.Add(AuthType.BASIC, new OperationAuthMetadata(new string[0]));
                apiInfo.AuthMethods.Add(AuthType.OAUTH,
                    new OperationAuthMetadata(new[] {"write:course", "write"}));

                // Get all parameters
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Request, "engineTenantName", ParameterType.Header));
                // Path values come from the route template above; the names here must match its
                // placeholders exactly.
                var courseId = Parameters.ValueOf<string>(parameters, Request, "courseId", ParameterType.Path);
                var settingId = Parameters.ValueOf<string>(parameters, Request, "settingId", ParameterType.Path);

                // Assert required parameters exist and add them to the operation description
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'DeleteCourseConfigurationSetting'");
                // Each check runs before its AddParameter, so a missing value never reaches the
                // operation metadata or the hooks.
                apiInfo.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'DeleteCourseConfigurationSetting'");
                apiInfo.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(settingId, "Required parameter: 'settingId' is missing at 'DeleteCourseConfigurationSetting'");
                apiInfo.AddParameter("settingId", settingId);

                // After specifying the needed path based parameters,
                // notify the hooks to do their thing (security, etc)
                ApiCallHooks.Before(apiInfo, Parameters.ValueOf<string>(parameters, Request, "authorization", ParameterType.Header));

                // Pass the request off to the service to delete the setting
                service.DeleteCourseConfigurationSetting(engineTenantName, courseId, settingId);

                // Return 204 with the correct content type
                var resp = new Response
                {
                    ContentType = "application/json",
                    StatusCode = HttpStatusCode.NoContent,
                }; 

                // Runs only after the service call returns, so a throw from the delete skips the
                // after-hook and no 204 is sent.
                ApiCallHooks.After(apiInfo);
                // The response is built before the after-hook runs, so the hook cannot see or
                // alter it through this variable.
                return resp;

            };
        }
    }
}
