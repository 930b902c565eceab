/*
 * Serves a GET route that returns the status of a course import job as JSON. The handler builds
 * operation metadata with its allowed auth methods. It reads the tenant name from a header and the
 * job id from the path, and requires both. It runs the before-hook with the authorization header,
 * calls CourseService, serializes the result, then runs the after-hook.
 */
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses;
using Nancy.Routing;
using Nancy.Responses.Negotiation;
using Newtonsoft.Json;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Converters;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.apiModel.v1_0_0.model;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
	public sealed partial class CourseModule : NancyModule
	{
		public CourseModule() : base("")
		{
			// One CourseService is created per module instance and captured by the route closure.
			var app = new CourseService();

        Get["/courses/importJobs/{importJobId}"] = parameters =>
        {
            var operationMeta = new OperationMetaData("GetImportJobStatus", "/courses/importJobs/{importJobId}", "Get");

            // The app-config entry lists no scopes, while OAuth2 lists "read" and "read:course".
            operationMeta.AuthMethods.Add(AuthType.UseAppConfigSetting, new OperationAuthMetadata(new string[0]));

            operationMeta.AuthMethods.Add(AuthType.OAuth2, new OperationAuthMetadata(new[] { "read", "read:course" }));

            // The header value is mapped through ExternalIdHelper first, so the null check below
            // tests the mapped value.
            var requestEngineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));

            var requestImportJobId = Parameters.ValueOf<string>(parameters, Context.Request, "importJobId", ParameterType.Path);

Preconditions.IsNotNull(requestEngineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetImportJobStatus'");             
            operationMeta.AddParameter("engineTenantName", requestEngineTenantName); 

Preconditions.IsNotNull(requestImportJobId, "Required parameter: 'importJobId' is missing at 'GetImportJobStatus'");             
            operationMeta.AddParameter("importJobId", requestImportJobId); 

            // Parameters are added to the metadata before this call, so the before-hook can see
            // them.
            ApiCallHooks.Before(operationMeta, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));

            Nancy.Response response = FormatterExtensions.AsJson<object>(Response, app.GetImportJobStatus(requestEngineTenantName, requestImportJobId));
            // The after-hook is skipped if the service call or serialization throws.
            ApiCallHooks.After(operationMeta);
            return response;
			};
		}
	}
}
