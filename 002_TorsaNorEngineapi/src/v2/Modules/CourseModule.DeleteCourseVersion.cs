/*
 * Handles a DELETE request for one course version. It builds operation metadata with its auth
 * requirements, reads the tenant header and the course and version path values, and rejects any
 * that are missing. It then runs the before hook, the deletion and the after hook, and returns an
 * empty 204 response.
 */
using Nancy;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules {
	public sealed partial class CourseModule : NancyModule {
		private sealed partial class RouteHandlers {
			public object DeleteCourseVersion(dynamic parameters) {
				OperationMetaData operation = new OperationMetaData ("DeleteCourseVersion", "/courses/{courseId}/versions/{versionId}", "Delete");
				// Session auth lists no scopes, while OAuth lists the delete:course and delete
				// scopes.
				operation.AuthMethods.Add (AuthType.Session, new OperationAuthMetadata (new string[] {
				}));
				operation.AuthMethods.Add (AuthType.OAuth, new OperationAuthMetadata (new string[] {
					"delete:course",
					"delete"
				}));
				dynamic engineTenantName = ExternalIdHelper.GetConfigForTenantName (Parameters.ValueOf<string> (parameters, module.Context.Request, "engineTenantName", ParameterType.Header));
				dynamic courseId = Parameters.ValueOf<string> (parameters, module.Context.Request, "courseId", ParameterType.Path);
				// versionId is read as a nullable int so an absent value can reach the null check
				// below.
				dynamic versionId = Parameters.ValueOf<int?> (parameters, module.Context.Request, "versionId", ParameterType.Path);
				Preconditions.IsNotNull (engineTenantName, "Required parameter: 'engineTenantName' is missing at 'DeleteCourseVersion'");
				operation.AddParameter ("engineTenantName", engineTenantName);
				Preconditions.IsNotNull (courseId, "Required parameter: 'courseId' is missing at 'DeleteCourseVersion'");
				operation.AddParameter ("courseId", courseId);
				Preconditions.IsNotNull (versionId, "Required parameter: 'versionId' is missing at 'DeleteCourseVersion'");
				operation.AddParameter ("versionId", versionId);
				// The before hook gets the raw authorization header and runs only after every
				// parameter has been checked and recorded on the operation.
				ApiCallHooks.Before (operation, Parameters.ValueOf<string> (parameters, module.Context.Request, "authorization", ParameterType.Header));
				service.DeleteCourseVersion (engineTenantName, courseId, versionId);
				var response = new Response {
					ContentType = "application/json",
					StatusCode = HttpStatusCode.NoContent
				};
				// Reached only if the deletion returned without throwing.
				ApiCallHooks.After (operation);
				return response;
			}
		}
	}
}
