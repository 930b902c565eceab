/*
 * Exposes a POST endpoint that returns a launch link for previewing a specific version of a
 * course. The handler first describes the operation in an OperationMetaData, then reads the tenant
 * header, the course and version path values and the bound request body. It checks each value with
 * Preconditions and records it on the metadata. Only after that does it run the
 * ApiCallHooks.Before hook, call CourseService, serialize the result as JSON and run the After
 * hook.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.apiModel;
using TorsaNor.Engine.apiModel.v2;
using TorsaNor.Engine.engineWrapper.ItemServices;
using System.IO;
using TorsaNor.ScormContentPlayer.Logic.Api;
using RelativeRedirectResponse = TorsaNor.Engine.api.v2.Utils.RelativeRedirectResponse;
using OperationMetaData = TorsaNor.ScormContentPlayer.Logic.Api.OperationMetaData;
using OperationAuthMetadata = TorsaNor.ScormContentPlayer.Logic.Api.OperationAuthMetadata;
using AuthType = TorsaNor.ScormContentPlayer.Logic.Api.AuthType;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        /// <summary>
        /// The route is registered when the module is constructed, and its lambda captures the
        /// injected service for every request.
        /// </summary>
        public CourseModule(CourseService service) {
            Post["/courses/{courseId}/versions/{versionId}/preview"] = parameters => {
                OperationMetaData metaData =
                    new OperationMetaData("BuildCoursePreviewLaunchLinkWithVersion",
                        "/courses/{courseId}/versions/{versionId}/preview", "Post");
                // The operation accepts either no authentication or OAuth2 with the "read" or
                // "read:course" scope.
                metaData.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[] { }));
                metaData.AuthMethods.Add(AuthType.OAuth2,
                    new OperationAuthMetadata(new string[] { "read", "read:course" }));


                // The raw header value is passed through ExternalIdHelper.GetConfigForTenantName,
                // so the service receives that result rather than the header text.
                dynamic engineTenantName_string = ExternalIdHelper.GetConfigForTenantName(
                    Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                dynamic courseId_string = Parameters.ValueOf<string>(parameters, Context.Request, "courseId",
                    ParameterType.Path);
                // versionId is read as a nullable int so the null check below can apply to it.
                dynamic versionId_string =
                    Parameters.ValueOf<int?>(parameters, Context.Request, "versionId", ParameterType.Path);
                LaunchLinkRequestSchema launchLinkRequest_LaunchLinkRequestSchema =
                    this.Bind<LaunchLinkRequestSchema>();

                // Each check is followed by AddParameter, so the metadata holds every value that
                // passed its check.
                Preconditions.IsNotNull(engineTenantName_string,
                    "Required parameter: 'engineTenantName' is missing at 'BuildCoursePreviewLaunchLinkWithVersion'");
                metaData.AddParameter("engineTenantName", engineTenantName_string);
                Preconditions.IsNotNull(courseId_string,
                    "Required parameter: 'courseId' is missing at 'BuildCoursePreviewLaunchLinkWithVersion'");
                metaData.AddParameter("courseId", courseId_string);
                Preconditions.IsNotNull(versionId_string,
                    "Required parameter: 'versionId' is missing at 'BuildCoursePreviewLaunchLinkWithVersion'");
                metaData.AddParameter("versionId", versionId_string);
                Preconditions.IsNotNull(launchLinkRequest_LaunchLinkRequestSchema,
                    "Required parameter: 'launchLinkRequest' is missing at 'BuildCoursePreviewLaunchLinkWithVersion'");
                metaData.AddParameter("launchLinkRequest", (object)launchLinkRequest_LaunchLinkRequestSchema);


                // Before runs only after all parameters are recorded, and it receives the raw
                // authorization header.
                ApiCallHooks.Before(metaData,
                    Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                // The arguments are typed dynamic, so the service overload is chosen at runtime.
                Response response = FormatterExtensions.AsJson<object>(Response,
                    service.BuildCoursePreviewLaunchLinkWithVersion(engineTenantName_string,
                        courseId_string, versionId_string, launchLinkRequest_LaunchLinkRequestSchema));
                // After runs only once the service call has returned and the JSON response has
                // been built.
                ApiCallHooks.After(metaData);

                return response;
            };
        }

    }
}
