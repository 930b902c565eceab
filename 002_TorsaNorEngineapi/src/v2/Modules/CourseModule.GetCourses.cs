/*
 * Serves GET v2/courses by reading a tenant header, a "more" cursor, a since/until window and two
 * include flags from the request, then fetching the course list from the course service. Each
 * value is recorded on the operation metadata, so the hooks see what was passed to the service.
 * The before hook runs, then the service call, then JSON serialization, then the after hook.
 */
using Nancy;
using NodaTime;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.service;
using TorsaNor.Engine.api.service.models;
using TorsaNor.Engine.api.service.models.experienceApi;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.apiModel;
using TorsaNor.Engine.apiModel.json;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    // <summary>
    // Course Controller
    // </summary>
    public sealed partial class CourseModule : NancyModule
    {
        /// <summary>
        /// The "v2/" base path is prefixed to every route below, so "courses" answers at
        /// v2/courses.
        /// </summary>
        public CourseModule(CourseService service) : base("v2/"){

            Get("courses", parameters => {
                var p = new OperationMetaData("GetCourses", "/courses", "Get");

                p.AuthMethods.Add(AuthType.None, new OperationAuthMetadata());

                // A second auth entry is recorded for OAuth, with the read and read:course values.
                p.AuthMethods.Add(AuthType.OAuth, new OperationAuthMetadata("read", "read:course"));

                // The header value is passed through the tenant config lookup, and the result of
                // that lookup is used from here on.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
				
                var more = Parameters.ValueOf<string>(parameters, Context.Request, "more", ParameterType.Query);

                var since = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "since", ParameterType.Query);

                var until = Parameters.ValueOf<ZonedDateTime?>(parameters, Context.Request, "until", ParameterType.Query);

                var includeRegistrationCount = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeRegistrationCount", ParameterType.Query);
                // If the query omits the flag it becomes false, so the service receives false
                // rather than null.
                includeRegistrationCount = RequestHelper.ApplyDefault(includeRegistrationCount, false);

                var includeCourseMetadata = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeCourseMetadata", ParameterType.Query);
                includeCourseMetadata = RequestHelper.ApplyDefault(includeCourseMetadata, false);

                // This check runs before any hook or service call, so a missing tenant stops the
                // request here.
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetCourses'");

                p.AddParameter("engineTenantName", engineTenantName);

                p.AddParameter("more", more);

                p.AddParameter("since", since);

                p.AddParameter("until", until);

				p.AddParameter("includeRegistrationCount", includeRegistrationCount);

				p.AddParameter("includeCourseMetadata", includeCourseMetadata);

                // The raw authorization header goes to the hook along with the metadata built
                // above.
                ApiCallHooks.Before(p, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                var responseObj = service.GetCourses(engineTenantName, more, since, until, includeRegistrationCount, includeCourseMetadata);
                Response response = Response.AsJson(responseObj);
                ApiCallHooks.After(p);
                return response;
            });
        }
    }
}
