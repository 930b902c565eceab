/*
 * Registers, in the module constructor, a POST handler that imports an asset into one course
 * version. It reads the tenant header, the course and version path values, the bound request body
 * and an optional policy query value. Required values are checked and recorded on the operation
 * metadata, then the service call runs between before and after hooks and its result is returned
 * as JSON.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;
#pragma warning disable 1591
#pragma warning disable 1573
#pragma warning disable 0105

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        public CourseModule()
        {
            // The handler runs per request; the constructor only wires it up.
            this.Post["/courses/{courseId}/versions/{versionId}/asset"] = parameters =>
            {
                var op = new OperationMetaData("ImportCourseVersionAssetFile", "/courses/{courseId}/versions/{versionId}/asset", "Post");


                // Two auth options are listed: none with no scopes, and a bearer token carrying
                // the write:course and write scopes.
                op.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[] { }));
                op.AuthMethods.Add(AuthType.BearerToken, new OperationAuthMetadata(new string[] { "write:course", "write" }));



                // The tenant header value passes through ExternalIdHelper before any null check,
                // so the check applies to the looked-up result.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Request, "courseId", ParameterType.Path);
                var versionId = Parameters.ValueOf<int?>(parameters, Request, "versionId", ParameterType.Path);
                var assetSchema = this.Bind<TorsaNor.Engine.api.v2.Models.ImportAssetRequestSchema>();
                var updateAssetPolicy = Parameters.ValueOf<string>(parameters, Request, "updateAssetPolicy", ParameterType.Query);
                // A missing policy becomes "lax", which is why it gets no null check below.
                updateAssetPolicy = RequestHelper.ApplyDefault(updateAssetPolicy, "lax");

                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'ImportCourseVersionAssetFile'");
                op.AddParameter("engineTenantName", engineTenantName);

                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'ImportCourseVersionAssetFile'");
                op.AddParameter("courseId", courseId);

                Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'ImportCourseVersionAssetFile'");
                op.AddParameter("versionId", versionId);

                Preconditions.IsNotNull(assetSchema, "Required parameter: 'assetSchema' is missing at 'ImportCourseVersionAssetFile'");
                op.AddParameter("assetSchema", assetSchema);
                op.AddParameter("updateAssetPolicy", updateAssetPolicy);
                // The raw authorization header goes to the hook along with the metadata built
                // above.
                ApiCallHooks.Before(op, Parameters.ValueOf<string>(parameters, Request, "authorization", ParameterType.Header));
                Nancy.Response resp = this.Response.AsJson(service.ImportCourseVersionAssetFile(engineTenantName, courseId, versionId, assetSchema, updateAssetPolicy));
                // If the service call throws, execution never reaches this line, so the after hook
                // runs only on success.
                ApiCallHooks.After(op);
                return resp;
            };

        }
    }
}
