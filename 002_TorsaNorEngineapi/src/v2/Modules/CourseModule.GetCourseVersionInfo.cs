/*
 * Serves a GET endpoint that returns information on one version of a course, as JSON. The
 * constructor registers a route whose handler reads the tenant from a header, the course and
 * version from the path, and two optional flags from the query. It records every value on an
 * operation metadata object, runs the before-call hook, asks the service for the result and runs
 * the after-call hook. Warning 1591, which flags missing XML documentation, is off for the whole
 * file.
 */
#pragma warning disable 1591

namespace TorsaNor.Engine.api.v2.Modules {

    using System;
    using Nancy;
    using Nancy.ModelBinding;
    using Nancy.Security;
    using TorsaNor.Engine.api.models;
    using TorsaNor.Engine.api.model;
    using TorsaNor.Engine.api;
    using TorsaNor.Engine.api.permissions;
    
    
    public sealed partial class CourseModule : NancyModule {
        
        /// <summary>
        /// The service is captured by the route lambda, so each request handled by this route uses
        /// the same instance passed here; the empty base path makes the route template absolute.
        /// </summary>
        public CourseModule(CourseService service) : 
                base("") {

            this.Get("/courses/{courseId}/versions/{versionId}", parameters => {
                TorsaNor.ScormContentPlayer.Logic.Api.OperationMetaData m = new TorsaNor.ScormContentPlayer.Logic.Api.OperationMetaData("GetCourseVersionInfo", "/courses/{courseId}/versions/{versionId}", "Get");
                // Two auth methods are recorded: none with no scopes, and bearer listing the read
                // and read:course scopes; the before-call hook receives them through m.
                m.AuthMethods.Add(TorsaNor.ScormContentPlayer.Logic.Api.AuthType.None, new TorsaNor.ScormContentPlayer.Logic.Api.OperationAuthMetadata(new string[] {}));
                m.AuthMethods.Add(TorsaNor.ScormContentPlayer.Logic.Api.AuthType.Bearer, new TorsaNor.ScormContentPlayer.Logic.Api.OperationAuthMetadata(new string[] {
                            "read",
                            "read:course"}));
                // The tenant header value is passed through GetConfigForTenantName, and that
                // result, not the raw header, is checked, recorded and given to the service.
                var engineTenantName = TorsaNor.Engine.api.implementation.ExternalIdHelper.GetConfigForTenantName(TorsaNor.Engine.api.v2.Utils.Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", TorsaNor.Engine.api.v2.Utils.ParameterType.Header));
                var courseId = TorsaNor.Engine.api.v2.Utils.Parameters.ValueOf<string>(parameters, this.Context.Request, "courseId", TorsaNor.Engine.api.v2.Utils.ParameterType.Path);
                var versionId = TorsaNor.Engine.api.v2.Utils.Parameters.ValueOf<System.Nullable<int>>(parameters, this.Context.Request, "versionId", TorsaNor.Engine.api.v2.Utils.ParameterType.Path);
                var includeRegistrationCount = TorsaNor.Engine.api.v2.Utils.Parameters.ValueOf<System.Nullable<bool>>(parameters, this.Context.Request, "includeRegistrationCount", TorsaNor.Engine.api.v2.Utils.ParameterType.Query);
                // ApplyDefault receives false as the fallback, so the value recorded and passed on
                // for an absent flag is already resolved.
                includeRegistrationCount = TorsaNor.Engine.api.util.RequestHelper.ApplyDefault(includeRegistrationCount, false);
                var includeCourseMetadata = TorsaNor.Engine.api.v2.Utils.Parameters.ValueOf<System.Nullable<bool>>(parameters, this.Context.Request, "includeCourseMetadata", TorsaNor.Engine.api.v2.Utils.ParameterType.Query);
                includeCourseMetadata = TorsaNor.Engine.api.util.RequestHelper.ApplyDefault(includeCourseMetadata, false);
                // The three required values are checked one by one, each just before it is
                // recorded, so the metadata holds only values that passed their check.
                TorsaNor.Engine.api.implementation.Preconditions.IsNotNull(engineTenantName, "Required parameter: \'engineTenantName\' is missing at \'GetCourseVersionInfo\'");
                m.AddParameter("engineTenantName", engineTenantName);
                TorsaNor.Engine.api.implementation.Preconditions.IsNotNull(courseId, "Required parameter: \'courseId\' is missing at \'GetCourseVersionInfo\'");
                m.AddParameter("courseId", courseId);
                TorsaNor.Engine.api.implementation.Preconditions.IsNotNull(versionId, "Required parameter: \'versionId\' is missing at \'GetCourseVersionInfo\'");
                m.AddParameter("versionId", versionId);
                m.AddParameter("includeRegistrationCount", includeRegistrationCount);
                m.AddParameter("includeCourseMetadata", includeCourseMetadata);
                TorsaNor.Engine.api.implementation.ApiCallHooks.Before(m, TorsaNor.Engine.api.v2.Utils.Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", TorsaNor.Engine.api.v2.Utils.ParameterType.Header));
                // If the service call throws, the after-call hook below is never reached, because
                // there is no try/finally around these steps.
                Response response = Nancy.FormatterExtensions.AsJson<object>(this.Response, service.GetCourseVersionInfo(engineTenantName, courseId, versionId, includeRegistrationCount, includeCourseMetadata));
                TorsaNor.Engine.api.implementation.ApiCallHooks.After(m);
                return response;
            });
        }
    }
}

#pragma warning restore 1591
