/*
 * Registers a Nancy POST route on /courses that imports a course without an upload. The handler
 * reads the tenant header, query values and bound body, checks required values, and records each
 * value in operation metadata. It then runs the before hooks, calls the course service, returns
 * its result as JSON, and finally runs the after hooks.
 */
namespace TorsaNor.Engine.api.v2.Modules
{
    using Nancy;
    using Nancy.ModelBinding;
	using TorsaNor.Engine.api.implementation;
	using TorsaNor.Engine.api.util;
	using TorsaNor.Engine.api.v2.Models;
	using TorsaNor.Engine.api.v2.Utils;
	using TorsaNor.ScormContentPlayer.Logic.Api;

	/// <summary>
	/// Module for courseController
	/// </summary>
	public sealed partial class CourseModule : NancyModule
	{
        public CourseModule(CourseService service)
        {
			Post["ImportCourseWithoutUpload", "/courses"] = parameters => 
			{
				OperationMetaData metaData = new OperationMetaData("ImportCourseWithoutUpload", "/courses", "Post");
				// Two auth options are listed: none with no scopes, or OAuth with the write:course
				// and write scopes.
				metaData.AuthMethods.Add(AuthType.NONE, new OperationAuthMetadata(new string[0]));
				metaData.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(new string[] { "write:course", "write" }));
				// The raw header value is passed through the tenant-config helper before the null
				// check below.
				var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
				var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Query);
				var importRequest = this.Bind<ImportRequestSchema>();
				var mayCreateNewVersion = Parameters.ValueOf<bool?>(parameters, Context.Request, "mayCreateNewVersion", ParameterType.Query);
				// False is passed as the default for an absent flag, so the service gets it
				// alongside the other values.
				mayCreateNewVersion = RequestHelper.ApplyDefault(mayCreateNewVersion, false);
				var dryRun = Parameters.ValueOf<bool?>(parameters, Context.Request, "dryRun", ParameterType.Query);
				dryRun = RequestHelper.ApplyDefault(dryRun, false);
				Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'ImportCourseWithoutUpload'");
				metaData.AddParameter("engineTenantName", engineTenantName);
				Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'ImportCourseWithoutUpload'");
				metaData.AddParameter("courseId", courseId);
				Preconditions.IsNotNull(importRequest, "Required parameter: 'importRequest' is missing at 'ImportCourseWithoutUpload'");
				metaData.AddParameter("importRequest", importRequest);
				metaData.AddParameter("mayCreateNewVersion", mayCreateNewVersion);
				metaData.AddParameter("dryRun", dryRun);
				// Runs after every parameter is added, so the hooks see the full metadata.
				ApiCallHooks.Before(metaData, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
				Response response = FormatterExtensions.AsJson<object>(this.Response, service.ImportCourseWithoutUpload(engineTenantName, courseId, importRequest, mayCreateNewVersion, dryRun));

				// If the service call throws, execution never reaches this line and the after
				// hooks do not run.
				ApiCallHooks.After(metaData);
				return response;
			};
        }
		
		
	}
}
