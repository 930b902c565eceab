/*
 * Registers a DELETE route that hands one course version's zip deletion to the shared course
 * service. The handler reads the tenant header, the course and version path values and the
 * exportType query value, and checks each with Preconditions.IsNotNull before recording it in the
 * operation metadata. It then runs the before-hooks, calls the service, runs the after-hooks and
 * returns 204.
 */
using Nancy;
using Newtonsoft.Json;
using TorsaNor.Engine.apiModel;
using TorsaNor.Engine.api.v2.ApiModel;
using TorsaNor.Engine.api.v2.Services;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic.Api;
using HttpStatusCode = Nancy.HttpStatusCode;
namespace TorsaNor.Engine.api.v2.Modules
{
	public sealed partial class CourseModule : NancyModule
	{
		/// <summary>
		/// The "/v2" base prefixes every route, so the full path is
		/// /v2/courses/{courseId}/versions/{versionId}/zip.
		/// </summary>
		public CourseModule() : base("/v2")
		{
			// The instance is captured once here, and every request this lambda handles uses it.
			var service = CourseService.Instance;
			Delete["/courses/{courseId}/versions/{versionId}/zip"] = delegate(dynamic parameters)
			{
				var ___metaData = 
					new OperationMetaData("DeleteVersionedCourseZip", "/courses/{courseId}/versions/{versionId}/zip", "Delete");
				___metaData.AuthMethods.Add(AuthType.None, new OperationAuthMetadata());
				___metaData.AuthMethods.Add(AuthType.Basic, new OperationAuthMetadata(new string[]{"delete:course", "delete"}));
				var engineTenantName = 
					ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
				string courseId = 
					Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
				// Being nullable, a missing versionId arrives as null and reaches its null check
				// instead of becoming 0.
				int? versionId = 
					Parameters.ValueOf<int?>(parameters, Context.Request, "versionId", ParameterType.Path);
				string exportType = 
					Parameters.ValueOf<string>(parameters, Context.Request, "exportType", ParameterType.Query);
				Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'DeleteVersionedCourseZip'");
				___metaData.AddParameter("engineTenantName", "engineTenantName", engineTenantName);
				Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'DeleteVersionedCourseZip'");
				___metaData.AddParameter("courseId", "courseId", courseId);
				Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'DeleteVersionedCourseZip'");
				___metaData.AddParameter("versionId", "versionId", versionId);
				Preconditions.IsNotNull(exportType, "Required parameter: 'exportType' is missing at 'DeleteVersionedCourseZip'");
				___metaData.AddParameter("exportType", "exportType", exportType);
				// The before-hooks run only after all four parameters are checked and recorded,
				// and they also get the raw authorization header.
				ApiCallHooks.Before(
					___metaData, 
					Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
				
				// If this call throws, the after-hooks and the response below are skipped.
				service.DeleteVersionedCourseZip(engineTenantName, courseId, versionId, exportType);
				// The response is a 204 with no body, though its content type is still set to
				// JSON.
				var ___response = new Response
				{
					ContentType = "application/json",
					StatusCode = HttpStatusCode.NoContent
				};
				ApiCallHooks.After(___metaData);
				return ___response;
			};
		}
	}
}
