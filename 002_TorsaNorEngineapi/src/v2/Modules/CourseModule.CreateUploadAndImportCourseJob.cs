/*
 * Registers a POST handler on the module's "/courses" base for "/courses/importJobs/upload". It
 * reads the tenant, course id, version flag, first uploaded file, metadata and content type from
 * the request, records them in operation metadata and passes them to the service's
 * CreateUploadAndImportCourseJob. The service result is returned as JSON, and ApiCallHooks.Before
 * and After run around the service call.
 */
using System.IO;
using System.Linq;
using Nancy;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Util.Streaming;
using Preconditions = TorsaNor.Engine.api.implementation.Preconditions;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule(CourseService service) : base("/courses")
        {
            Post["/importJobs/upload"] = parameters =>
            {
                OperationMetaData operationMetaData = new OperationMetaData("CreateUploadAndImportCourseJob", "/courses/importJobs/upload", "Post");
                // Two auth methods are registered: none, or OAuth with the "write:course" and
                // "write" scopes.
                operationMetaData.AuthMethods.Add(AuthType.None, new OperationAuthMetadata());
                operationMetaData.AuthMethods.Add(AuthType.Oauth, new OperationAuthMetadata("write:course", "write"));
                var tenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Query);
                var mayCreateNewVersion = Parameters.ValueOf<bool?>(parameters, Context.Request, "mayCreateNewVersion", ParameterType.Query);
                // A missing or null flag becomes false, so the service always receives a value.
                mayCreateNewVersion = RequestHelper.ApplyDefault(mayCreateNewVersion, false);
                // Only the first file in the request is used; with no file, the stream and name
                // below become null and are passed on as null.
                HttpFile uploadedContent = this.Request.Files.FirstOrDefault();
                Stream uploadedContentStream = uploadedContent?.Value;
                string uploadedContentName = uploadedContent?.Name;
                var contentMetadata = Parameters.ValueOf<string>(parameters, Context.Request, "contentMetadata", ParameterType.FormData);
                var uploadedContentType = Parameters.ValueOf<string>(parameters, Context.Request, "uploadedContentType", ParameterType.Header);
                // A missing header falls back to "application/zip".
                uploadedContentType = RequestHelper.ApplyDefault(uploadedContentType, "application/zip");

                Preconditions.IsNotNull(tenantName, "Required parameter: 'engineTenantName' is missing at 'CreateUploadAndImportCourseJob'");
                // Values are added to the metadata before the Before hook so the hook can see
                // them; contentMetadata and the file are not recorded.
                operationMetaData.AddParameter("engineTenantName", tenantName);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'CreateUploadAndImportCourseJob'");
                operationMetaData.AddParameter("courseId", courseId);
                operationMetaData.AddParameter("mayCreateNewVersion", mayCreateNewVersion);
                operationMetaData.AddParameter("uploadedContentType", uploadedContentType);
                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                Response response = FormatterExtensions.AsJson<object>(this.Response, service.CreateUploadAndImportCourseJob(
                    tenantName, courseId, mayCreateNewVersion, uploadedContentStream, FormDataContentDisposition.FromDerivedFileName(uploadedContentName), contentMetadata, uploadedContentType));
                // If the service call throws, this line is not reached and After does not run.
                ApiCallHooks.After(operationMetaData);
                return response;
            };
        }
    }
}
