/*
 * Handles a POST to a course's preview route by reading the tenant header, the course id from the
 * path and the bound request body, requiring each to be present and recording it in the operation
 * metadata. It then calls ApiCallHooks.Before, the course service and ApiCallHooks.After in that
 * order and returns the service result as JSON.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        /// <summary>
        /// Build Course Preview Launch Link
        /// </summary>
        public CourseModule(CourseService service) : base("/v2/courses/{courseId}/preview")
        {
            Post("", parameters =>
            {
                var __metaData = new OperationMetaData("BuildCoursePreviewLaunchLink", "/courses/{courseId}/preview", "Post");
                __metaData.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[0]));
                __metaData.AuthMethods.Add(AuthType.OAuth, new OperationAuthMetadata(new []{"read","read:course"}));
                // The header value is mapped through ExternalIdHelper first, so the null check
                // below applies to the mapped result.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
                LaunchLinkRequestSchema launchLinkRequest = this.Bind<LaunchLinkRequestSchema>();

                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'BuildCoursePreviewLaunchLink'");
                __metaData.AddParameter("engineTenantName", engineTenantName);

                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'BuildCoursePreviewLaunchLink'");
                __metaData.AddParameter("courseId", courseId);

                Preconditions.IsNotNull(launchLinkRequest, "Required parameter: 'launchLinkRequest' is missing at 'BuildCoursePreviewLaunchLink'");
                __metaData.AddParameter("launchLinkRequest", launchLinkRequest);

                // This runs only after all three parameters are added, so the hook sees the full
                // metadata and the raw authorization header.
                ApiCallHooks.Before(__metaData, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                // If the service call throws, ApiCallHooks.After is not reached, since nothing
                // here catches the exception.
                Response response = Response.AsJson(service.BuildCoursePreviewLaunchLink(engineTenantName, courseId, launchLinkRequest));

                ApiCallHooks.After(__metaData);
                return response;
            });
        }
    }
}
