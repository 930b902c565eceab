/*
 * Registers a Nancy GET route that exports one version of a course as a downloadable zip. The
 * handler builds operation metadata, reads the tenant, path and query parameters, requires each
 * one and records it on the operation. It then runs the before hook, fetches the download from the
 * service, wraps it as an attachment response and runs the after hook.
 */
using System.IO;
using Nancy;
using Nancy.Extensions;
using Nancy.Responses;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Utils;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
    /// <summary>
    /// Routes are registered when the module is constructed.
    /// </summary>
    public CourseModule()
    {

      /// <summary>
      /// Export a course
      /// </summary>
      Get["/courses/{courseId}/versions/{versionId}/zip"] = parameters =>
      {
        var operation = new OperationMetaData(operationId: "GetVersionedCourseZip", pathTemplate: "/courses/{courseId}/versions/{versionId}/zip", httpMethod: "Get");
        // Two auth options are listed: none with no scopes, or OAuth2 with read scopes.
        operation.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[] { }));
        operation.AuthMethods.Add(AuthType.Oauth2, new OperationAuthMetadata(new [] { "read", "read:course" })); 
        // The header value is mapped through GetConfigForTenantName, so the null check below tests
        // the mapped result.
        var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Request, "engineTenantName", ParameterType.Header));
        var courseId = Parameters.ValueOf<string>(parameters, Request, "courseId", ParameterType.Path);
        // Read as int? so an absent version is null and reaches its precondition.
        var versionId = Parameters.ValueOf<int?>(parameters, Request, "versionId", ParameterType.Path);
        var exportType = Parameters.ValueOf<string>(parameters, Request, "exportType", ParameterType.Query);
        Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetVersionedCourseZip'");
        operation.AddParameter("engineTenantName", engineTenantName);
        Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'GetVersionedCourseZip'");
        operation.AddParameter("courseId", courseId);
        Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'GetVersionedCourseZip'");
        operation.AddParameter("versionId", versionId);
        Preconditions.IsNotNull(exportType, "Required parameter: 'exportType' is missing at 'GetVersionedCourseZip'");
        operation.AddParameter("exportType", exportType);
        // The before hook sees every recorded parameter plus the raw authorization header.
        ApiCallHooks.Before(operation, Parameters.ValueOf<string>(parameters, Request, "authorization", ParameterType.Header));
              DownloadResponse downloadResponse = service.GetVersionedCourseZip(engineTenantName, courseId, versionId, exportType);
        // The stream is passed as a delegate, so it is fetched only when Nancy writes the body.
        var response = new StreamResponse(() => downloadResponse.Stream, downloadResponse.ContentType).AsAttachment(downloadResponse.FileName);

        // The after hook runs once the response is built.
        ApiCallHooks.After(operation);
        return response;
      };
    }
    }
}
