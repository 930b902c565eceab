/*
 * Serves a course's exported zip as a downloadable attachment from a Nancy GET route. The handler
 * reads the tenant name from a header, the course id from the path and the export type from the
 * query, checks each with Preconditions.IsNotNull and records it in the operation metadata. It
 * then runs the before hook with the authorization header, gets the download from the course
 * service, wraps it in a stream response and runs the after hook before returning.
 */
using System.IO;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Responses;
using Newtonsoft.Json;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed class CourseModule : NancyModule
    {
        public CourseModule(CourseService service)
        {
            Get["/courses/{courseId}/zip"] = parameters =>
            {
                // create meta-data for the call
                var _op = new OperationMetaData("GetCourseZip","/courses/{courseId}/zip","Get");
                // Two auth methods are listed: none with no scopes, and tenant auth with the
                // scopes read and read:course.
                _op.AuthMethods.Add(AuthType.None,new OperationAuthMetadata(new string[]{}));
                _op.AuthMethods.Add(AuthType.TenantAuth,new OperationAuthMetadata(new string[]{"read","read:course"}));
                // The header value goes through ExternalIdHelper.GetConfigForTenantName first, so
                // the null check below applies to that result.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Request, "courseId", ParameterType.Path);
                var exportType = Parameters.ValueOf<string>(parameters, Request, "exportType", ParameterType.Query);
                // verify required params are set
                Preconditions.IsNotNull(engineTenantName,"Required parameter: 'engineTenantName' is missing at 'GetCourseZip'");
                _op.AddParameter("engineTenantName",engineTenantName);
                Preconditions.IsNotNull(courseId,"Required parameter: 'courseId' is missing at 'GetCourseZip'");
                _op.AddParameter("courseId",courseId);
                Preconditions.IsNotNull(exportType,"Required parameter: 'exportType' is missing at 'GetCourseZip'");
                _op.AddParameter("exportType",exportType);
                // Execute pre-invocation hooks
                ApiCallHooks.Before(_op, Parameters.ValueOf<string>(parameters, Request, "authorization", ParameterType.Header));
                // Invoke the business logic
                DownloadResponse downloadResponse = service.GetCourseZip(engineTenantName, courseId, exportType);
                // Nancy calls the lambda only when it writes the body, so downloadResponse.File is
                // read after ApiCallHooks.After has run.
                var response = new StreamResponse(()=>downloadResponse.File, downloadResponse.ContentType)
                    .AsAttachment(downloadResponse.FileName);
                // Execute post-invocation hooks
                ApiCallHooks.After(_op);
                return response;
            };
        }
    }
}
