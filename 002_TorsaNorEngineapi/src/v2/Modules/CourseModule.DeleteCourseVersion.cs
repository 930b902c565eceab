using Nancy;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules {
	public sealed partial class CourseModule : NancyModule {
		private sealed partial class q {
			/// <summary>
			/// Handles DELETE /courses/{courseId}/versions/{versionId}: resolves the tenant config,
			/// checks the three required inputs, runs the hooks, deletes the version and returns
			/// 204 with no body.
			/// </summary>
			public object cah(dynamic parameters) {
				OperationMetaData p = new OperationMetaData ("DeleteCourseVersion", "/courses/{courseId}/versions/{versionId}", "Delete");
				// Session auth lists no scopes; OAuth callers need "delete:course" or "delete".
				p.AuthMethods.Add (AuthType.Session, new OperationAuthMetadata (new string[] {
				}));
				p.AuthMethods.Add (AuthType.OAuth, new OperationAuthMetadata (new string[] {
					"delete:course",
					"delete"
				}));
				// The tenant is resolved from the header before the null check, so a missing
				// header is reported as a missing resolved config.
				dynamic s = ExternalIdHelper.GetConfigForTenantName (Parameters.ValueOf<string> (parameters, caa.Context.Request, "engineTenantName", ParameterType.Header));
				dynamic v = Parameters.ValueOf<string> (parameters, caa.Context.Request, "courseId", ParameterType.Path);
				dynamic ap = Parameters.ValueOf<int?> (parameters, caa.Context.Request, "versionId", ParameterType.Path);
				Preconditions.IsNotNull (s, "Required parameter: 'engineTenantName' is missing at 'DeleteCourseVersion'");
				p.AddParameter ("engineTenantName", s);
				Preconditions.IsNotNull (v, "Required parameter: 'courseId' is missing at 'DeleteCourseVersion'");
				p.AddParameter ("courseId", v);
				Preconditions.IsNotNull (ap, "Required parameter: 'versionId' is missing at 'DeleteCourseVersion'");
				p.AddParameter ("versionId", ap);
				// Runs only after all parameters are recorded, so the hook sees the full operation
				// metadata.
				ApiCallHooks.Before (p, Parameters.ValueOf<string> (parameters, caa.Context.Request, "authorization", ParameterType.Header));
				service.DeleteCourseVersion (s, v, ap);
				var response = new Response {
					ContentType = "application/json",
					StatusCode = HttpStatusCode.NoContent
				};
				// Skipped if the delete throws.
				ApiCallHooks.After (p);
				return response;
			}
		}
	}
}
