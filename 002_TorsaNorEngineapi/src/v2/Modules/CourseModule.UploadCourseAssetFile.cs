/*
 * Registers a POST route that uploads one file as a course asset. It reads the tenant from a
 * header, the course id from the path, the destination from form data, the first uploaded file,
 * and an update policy from the query string, which defaults to "lax". It checks the required
 * values and records them on the operation metadata, then runs the before hook. It then passes
 * everything to the course service and returns the result as JSON, followed by the after hook.
 */
using System.IO;
#pragma warning disable 0108

using Nancy;
using TorsaNor.Engine.api.v2.Services;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using TorsaNor.Engine.apiModel.v2;


namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule()
        {
            this.Post["/courses/{courseId}/asset/upload"] = parameters =>
            {
                // The metadata names the operation and its auth options: basic auth with no
                // scopes, or OAuth listing the write:course and write scopes.
                var apiMetaData = new OperationMetaData("UploadCourseAssetFile", "/courses/{courseId}/asset/upload", "Post");
                apiMetaData.AuthMethods.Add(AuthType.BASIC, new OperationAuthMetadata(new string[0]));
                apiMetaData.AuthMethods.Add(AuthType.OAUTH, 
                    new OperationAuthMetadata(new[] { "write:course", "write" }));
                // The header value is resolved through ExternalIdHelper before the null check, so
                // the check applies to the resolved value.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
                var destination = 
                    Parameters.ValueOf<string>(parameters, Context.Request, "destination", ParameterType.FormData);
                // Only the first entry in Request.Files is used, and any others are ignored. With
                // no file, the stream and the name stay null and are passed on as null.
                HttpFile destinationHttpFile = null;
                foreach (HttpFile file in Request.Files) {
                    destinationHttpFile = file;
                    break;
                }
                Stream destinationInputStream = destinationHttpFile == null ? null : destinationHttpFile.Value;
                string destinationFilename = destinationHttpFile == null ? null : destinationHttpFile.Name;
                var updateAssetPolicy = Parameters.ValueOf<string>(parameters, 
                    Context.Request, "updateAssetPolicy", ParameterType.Query);
                // The policy falls back to "lax" through ApplyDefault.
                updateAssetPolicy = RequestHelper.ApplyDefault(updateAssetPolicy, "lax");
                Preconditions.IsNotNull(engineTenantName, 
                    "Required parameter: 'engineTenantName' is missing at 'UploadCourseAssetFile'");
                apiMetaData.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(courseId, 
                    "Required parameter: 'courseId' is missing at 'UploadCourseAssetFile'");
                apiMetaData.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(destination, 
                    "Required parameter: 'destination' is missing at 'UploadCourseAssetFile'");
                apiMetaData.AddParameter("updateAssetPolicy", updateAssetPolicy);
                // The before hook receives the filled metadata and the raw authorization header,
                // and runs ahead of the service call.
                ApiCallHooks.Before(apiMetaData, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                Response response = FormatterExtensions.AsJson<object>(Response, _service.UploadCourseAssetFile(
                    engineTenantName, courseId, destination, destinationInputStream, 
                    FormDataContentDisposition.FromDerivedFileName(destinationFilename), updateAssetPolicy));
                // The after hook runs only when the service call and the JSON formatting return
                // without throwing.
                ApiCallHooks.After(apiMetaData);
                return response;
            };
        }


        /// <summary>
        /// One service instance per module instance, shared by every call to this handler.
        /// </summary>
        readonly CourseService _service = new CourseService();
    }
}
