/*
 * Handles a DELETE request on /courses/{courseId} by reading the tenant header and the course id,
 * checking both, and asking the course service to delete that course. An operation metadata object
 * records the allowed auth methods and the parameter values, and is handed to ApiCallHooks before
 * and after the service call. A successful delete answers with 204 No Content.
 */
using System;
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Exceptions.Http;
using TorsaNor.Engine.api.v2.Model.AbstractClasses;
using TorsaNor.Engine.api.v2.Model.CloudProperties;
using TorsaNor.Engine.api.v2.Model.Registration;
using TorsaNor.Engine.api.v2.Services;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.CourseCfg;
using AuthType = TorsaNor.ScormContentPlayer.Logic.Api.AuthType;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        ///<summary>
        /// Deletes the course.
        ///</summary>
        private object DeleteCourse(dynamic parameters) {
            OperationMetaData __opMetaData = new OperationMetaData(
                operationId: "DeleteCourse",
                path: "/courses/{courseId}",
                httpMethod: "Delete");
            // Tenant auth needs no scopes, while OAuth lists the scopes "delete:course" and
            // "delete".
            __opMetaData.AuthMethods.Add(AuthType.TENANT, new OperationAuthMetadata());
            __opMetaData.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(
                new[] { "delete:course", "delete" })
            );
            // The raw header value goes through ExternalIdHelper first, so the null check below
            // applies to the mapped tenant name.
            var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<String>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
            var courseId = Parameters.ValueOf<String>(parameters, Context.Request, "courseId", ParameterType.Path);
            Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'DeleteCourse'");
            __opMetaData.AddParameter("engineTenantName", engineTenantName);
            Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'DeleteCourse'");
            __opMetaData.AddParameter("courseId", courseId);
            // Both parameters are added to the metadata before this call, so the hook sees them
            // together with the raw authorization header.
            ApiCallHooks.Before(__opMetaData, Parameters.ValueOf<String>(parameters, Context.Request, "authorization", ParameterType.Header));
            service.DeleteCourse(engineTenantName, courseId);
            // The 204 status carries no body, although the JSON content type is still set.
            var _response = new Response()
                                {
                                    ContentType = "application/json",
                                    StatusCode = HttpStatusCode.NoContent
                                };
            // Runs only when the delete returns normally; an exception from the service skips this
            // hook.
            ApiCallHooks.After(__opMetaData);
            return _response;
        }
    }
}
