/*
 * Handles a POST that uploads one asset file into a given course version. It reads the tenant
 * header, the path ids, a form-field destination, the first uploaded file and a query policy. It
 * checks the required values and records most of them on an operation record. The record then
 * wraps the service call through before and after hooks, and the service result is returned as
 * JSON.
 */
using System.Linq;
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.Engine.api.v2.Modules
{
    
    public sealed partial class CourseModule: NancyModule
    {
        private sealed partial class RouteHandlers
        {
            public object UploadCourseVersionAssetFile(dynamic parameters)
            {
                var op = new OperationMetaData("UploadCourseVersionAssetFile", "/courses/{courseId}/versions/{versionId}/asset/upload", "Post");
                // Basic auth is registered with an empty scope list, while Bearer is registered
                // with the two write scopes below.
                op.AuthMethods.Add(AuthType.Basic, new OperationAuthMetadata(new string[0]));
                op.AuthMethods.Add(AuthType.Bearer, new OperationAuthMetadata(new[] {
                    "write:course", 
                    "write"}));

                // The raw header value is passed through ExternalIdHelper, so the name used from
                // here on is what that helper returns.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, module.Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, module.Context.Request, "courseId", ParameterType.Path);
                var versionId = Parameters.ValueOf<int?>(parameters, module.Context.Request, "versionId", ParameterType.Path);
                var destination = Parameters.ValueOf<string>(parameters, module.Context.Request, "destination", ParameterType.FormData);
                // Only the first file in the request is used. If none was sent, the file and its
                // name stay null and are still passed to the service.
                var upload = module.Request.Files.FirstOrDefault();
                var destinationFile = upload == null ? null : upload.Value;
                var destinationFileName = upload == null ? null : upload.Name;
                var updateAssetPolicy = Parameters.ValueOf<string>(parameters, module.Context.Request, "updateAssetPolicy", ParameterType.Query);
                // The value returned here, not the raw query value, is both recorded on the
                // operation and passed to the service.
                updateAssetPolicy = TorsaNor.Engine.api.util.RequestHelper.ApplyDefault(updateAssetPolicy, "lax");
                
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'UploadCourseVersionAssetFile'");
                op.AddParameter("engineTenantName", engineTenantName);

                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'UploadCourseVersionAssetFile'");
                op.AddParameter("courseId", courseId);

                Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'UploadCourseVersionAssetFile'");
                op.AddParameter("versionId", versionId);

                Preconditions.IsNotNull(destination, "Required parameter: 'destination' is missing at 'UploadCourseVersionAssetFile'");
                op.AddParameter("updateAssetPolicy", updateAssetPolicy);

                // The hook receives the operation after its parameters are added, together with
                // the raw authorization header.
                ApiCallHooks.Before(op, Parameters.ValueOf<string>(parameters, module.Context.Request, "authorization", ParameterType.Header));
                Response resp = FormatterExtensions.AsJson(module.Response, service.UploadCourseVersionAssetFile(engineTenantName, courseId, versionId, destination, destinationFile, FormDataContentDisposition.FromDerivedFileName(destinationFileName), updateAssetPolicy));
                // This is reached only if the service call returns, so an exception thrown above
                // skips the after hook.
                ApiCallHooks.After(op);
                return resp;
            }
        }
    }
}
