/*
 * Handles the course upload POST route. It reads the tenant, course id, flags and content type
 * from the request and takes the first uploaded file. It then records these values on an operation
 * description and passes them to the service. The service call is wrapped by before and after
 * hooks, and its result is returned as JSON.
 */
using System.IO;
using System.Linq;
using System.Web;
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.Engine.api.v2.Modules
{
        // Methods to assist with hosting courses

    public sealed partial class CourseModule : NancyModule
    {
        private sealed partial class RouteHandlers
        {
            public object UploadAndImportCourse(dynamic parameters)
            {
                OperationMetaData operation = new OperationMetaData("UploadAndImportCourse", "/courses/upload", "Post");
                // Anonymous access is registered with no scopes, while bearer access lists the
                // course write scopes.
                operation.AuthMethods.Add(AuthType.anonymous, new OperationAuthMetadata(new string[0]));
                operation.AuthMethods.Add(AuthType.bearer, new OperationAuthMetadata(new string[] { "write:course", "write" }));
                dynamic engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, module.Context.Request, "engineTenantName", ParameterType.Header));
                dynamic courseId = Parameters.ValueOf<string>(parameters, module.Context.Request, "courseId", ParameterType.Query);
                dynamic mayCreateNewVersion = Parameters.ValueOf<bool?>(parameters, module.Context.Request, "mayCreateNewVersion", ParameterType.Query);
                // When the query omits the flag, it is given an explicit false default; dryRun
                // below is handled the same way.
                mayCreateNewVersion = RequestHelper.ApplyDefault(mayCreateNewVersion, false);
                dynamic dryRun = Parameters.ValueOf<bool?>(parameters, module.Context.Request, "dryRun", ParameterType.Query);
                dryRun = RequestHelper.ApplyDefault(dryRun, false);
                // Only the first file in the request is used. When no file is sent, both the
                // stream and the name stay null and are passed on to the service as null.
                HttpFile uploadedFile = module.Request.Files.FirstOrDefault();
                Stream fileStream = uploadedFile == null ? null : uploadedFile.Value;
                string fileName = uploadedFile == null ? null : uploadedFile.Name;
                dynamic contentMetadata = Parameters.ValueOf<string>(parameters, module.Context.Request, "contentMetadata", ParameterType.FormData);
                dynamic uploadedContentType = Parameters.ValueOf<string>(parameters, module.Context.Request, "uploadedContentType", ParameterType.Header);
                // A missing content type header falls back to a zip upload.
                uploadedContentType = RequestHelper.ApplyDefault(uploadedContentType, "application/zip");
                // Tenant and course id are checked before the hooks run, so a missing value stops
                // the request before any hook or service call.
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'UploadAndImportCourse'");
                operation.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'UploadAndImportCourse'");
                operation.AddParameter("courseId", courseId);
                operation.AddParameter("mayCreateNewVersion", mayCreateNewVersion);
                operation.AddParameter("dryRun", dryRun);
                operation.AddParameter("uploadedContentType", uploadedContentType);
                // The authorization header goes only to the before hook, which runs ahead of the
                // import.
                ApiCallHooks.Before(operation, Parameters.ValueOf<string>(parameters, module.Context.Request, "authorization", ParameterType.Header));
                Response response = FormatterExtensions.AsJson<object>(module.Response, service.UploadAndImportCourse(engineTenantName, courseId, mayCreateNewVersion, dryRun, fileStream, FormDataContentDisposition.FromDerivedFileName(fileName), contentMetadata, uploadedContentType));
                // This line is reached only if the service call returns normally.
                ApiCallHooks.After(operation);
                return response;
            }
        }
    }
}
