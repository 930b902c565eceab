/*
 * Deletes a course's zip export. It reads the tenant name from a header, the course id from the
 * path and the export type from the query, and requires all three. It records each on the
 * operation metadata, runs the before-call hook with the authorization header, and has the course
 * service delete the zip. The response is 204 No Content.
 */
using System.IO;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.v2.Utils;

namespace TorsaNor.Engine.api.v2.Modules
{
  /// <summary>
  /// Handles requests to the '/courses/*' routes
  /// </summary>
  public sealed partial class CourseModule : NancyModule
  {
    private object DeleteCourseZip(dynamic parameters, CourseService service) {
      OperationMetaData methodMetadata = new OperationMetaData("DeleteCourseZip", "/courses/{courseId}/zip", "Delete");
      // Registers two auth methods: one with no scopes, and NonIdentity listing the
      // "delete:course" and "delete" scopes.
      methodMetadata.AuthMethods.Add(
                AuthType.None,
                new OperationAuthMetadata(new string[0]));
                methodMetadata.AuthMethods.Add(
                AuthType.NonIdentity,
                new OperationAuthMetadata(new string[]{
                  "delete:course",
                  "delete"
              }));

      // The header value is mapped through the tenant config helper first, so the null check below
      // tests the mapped result.
      var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
      var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
      var exportType = Parameters.ValueOf<string>(parameters, Context.Request, "exportType", ParameterType.Query);
      Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'DeleteCourseZip'");
      methodMetadata.AddParameter("engineTenantName", engineTenantName);
      Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'DeleteCourseZip'");
      methodMetadata.AddParameter("courseId", courseId);
      Preconditions.IsNotNull(exportType, "Required parameter: 'exportType' is missing at 'DeleteCourseZip'");
      methodMetadata.AddParameter("exportType", exportType);
      // The hook runs after all three parameters are checked and recorded, so it sees them.
      ApiCallHooks.Before(methodMetadata, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));
      service.DeleteCourseZip(engineTenantName, courseId, exportType);
      Response response = new Response
      {
        ContentType = "application/json",
        StatusCode = HttpStatusCode.NoContent
      };
      // This is reached only if the delete call returned without throwing.
      ApiCallHooks.After(methodMetadata);
      
      return response;
    }
  }
}
