/*
 * Handles a POST to /courses/{courseId}/asset. It reads the tenant, course id, bound asset body
 * and update policy, checks the required ones, and records each in the operation metadata. It then
 * runs the service import between the before and after hooks and returns the result as JSON.
 */
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    { 
        ///<summary>Import a single file into the course directory.</summary>
          private object ImportCourseAssetFile(dynamic parameters, CourseService service)
          {
          var po = new OperationMetaData("ImportCourseAssetFile", "/courses/{courseId}/asset", "Post");
          // Two auth methods are registered: none with no scopes, and OAuth2 with the scopes
          // listed.
          po.AuthMethods.Add(AuthType.NONE, new OperationAuthMetadata(new string[0]));
          po.AuthMethods.Add(AuthType.OAUTH2, new OperationAuthMetadata(new[] {"write:course","write"}));
          // The header value is passed through the tenant config lookup, so the null check below
          // tests the lookup's result, not the raw header.
          dynamic engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
          dynamic courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
          ImportAssetRequestSchema assetSchema = this.Bind<ImportAssetRequestSchema>();
          // "lax" is passed to ApplyDefault as the default for the query value.
          dynamic updateAssetPolicy = RequestHelper.ApplyDefault(Parameters.ValueOf<string>(parameters, Context.Request, "updateAssetPolicy", ParameterType.Query), "lax");

          Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'ImportCourseAssetFile'");
          po.AddParameter("engineTenantName", engineTenantName);

          Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'ImportCourseAssetFile'");
          po.AddParameter("courseId", courseId);

          Preconditions.IsNotNull(assetSchema, "Required parameter: 'assetSchema' is missing at 'ImportCourseAssetFile'");
          po.AddParameter("assetSchema", assetSchema);

          // Not null-checked, unlike the three parameters above.
          po.AddParameter("updateAssetPolicy", updateAssetPolicy);

          // The hook receives the authorization header along with the filled metadata.
          ApiCallHooks.Before(po, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
              Response response = FormatterExtensions.AsJson<object>(Response, service.ImportCourseAssetFile(engineTenantName, courseId, assetSchema, updateAssetPolicy));
            // Reached only if the import and JSON formatting return without throwing.
            ApiCallHooks.After(po);
            return response;
          }

    }
}
