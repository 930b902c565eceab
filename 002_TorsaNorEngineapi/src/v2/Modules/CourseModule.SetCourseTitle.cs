/*
 * Handles a PUT that sets a course's title. The tenant name comes from a header and is resolved
 * through ExternalIdHelper, the course id comes from the path, and the request body is bound to
 * TitleSchema. Each value is null-checked and recorded on the operation metadata. The Before hooks
 * then run, the service updates the title, and the After hooks run before a 204 response is
 * returned.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;
using Nancy.ModelBinding;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule 
    {
        private sealed partial class RouteHandlers
        {
            public object SetCourseTitle(dynamic parameters) { 
                var metadata = new OperationMetaData("SetCourseTitle", "/courses/{courseId}/title", "Put");
                // BASIC is registered with an empty scope list, while OAuth v2 lists the
                // write:course and write scopes.
                metadata.AuthMethods.Add(AuthType.BASIC, new OperationAuthMetadata(new string[0]));
                metadata.AuthMethods.Add(AuthType.OAUTHV2, new OperationAuthMetadata(new string[] {"write:course", "write"}));
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, module.Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, module.Context.Request, "courseId", ParameterType.Path);
                var title = module.Bind<TitleSchema>();
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'SetCourseTitle'");
                metadata.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'SetCourseTitle'");
                metadata.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(title, "Required parameter: 'title' is missing at 'SetCourseTitle'");
                metadata.AddParameter("title", title);
                // The hook receives metadata that already holds all three parameters, along with
                // the raw authorization header, so every AddParameter call must stay ahead of this
                // line.
                ApiCallHooks.Before(metadata, Parameters.ValueOf<string>(parameters, module.Context.Request, "authorization", ParameterType.Header));
                service.SetCourseTitle(engineTenantName, courseId, title);
                // The 204 response has no body.
                var preResponseProcessed = new Response(){ StatusCode = HttpStatusCode.NoContent, ContentType = "application/json" };
                ApiCallHooks.After(metadata);
                return preResponseProcessed;
            }
        }
    }
}
