namespace TorsaNor.Engine.api.v2.Modules {
    using System.Dynamic;
    using TorsaNor.Engine.api.implementation;
    using TorsaNor.Engine.api.v2.Models;
    using TorsaNor.Engine.api.v2.Utils;
    using TorsaNor.Engine.api.util;
    using TorsaNor.ScormContentPlayer.Logic.Api;
    using Nancy;
    using Nancy.ModelBinding;
    
    /// <summary>The CourseModule class</summary>
    public sealed partial class CourseModule : NancyModule {
        /// <summary>The CreateFetchAndImportCourseJob operation to fetch the course at the remote path in importRequest and import it into the course specified by the courseId.</summary>
        /// <param name="service">course service handling the operation</param>
        /// <param name="parameters">method parameters</param>
        #pragma warning disable 1591
        private dynamic CreateFetchAndImportCourseJob (CourseService service, dynamic parameters) {
            #pragma warning restore 1591
            /* Meta-data about the api operation used for logging and auth
            */
            OperationMetaData operationMetaData = new OperationMetaData("CreateFetchAndImportCourseJob", "/courses/importJobs", "Post");
            // Dispatch auth needs no scopes. A bearer token must carry one of these scopes, either
            // "write:course" or the broader "write".
            operationMetaData.AuthMethods.Add(AuthType.DispatchAuth, new OperationAuthMetadata(new string[0]));
            operationMetaData.AuthMethods.Add(AuthType.BearerToken, new OperationAuthMetadata(new string[] { "write:course", "write" }));
            
            /* Extract required method parameters
            */
            var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, this.Context.Request, "engineTenantName", ParameterType.Header));
            // courseId comes from the query string, not the route. The same value is the course
            // the package is imported into.
            var courseId = Parameters.ValueOf<string>(parameters, this.Context.Request, "courseId", ParameterType.Query);
            // The body is bound here, before any check, so a missing or empty body reaches the
            // null check below and not the service.
            ImportFetchRequestSchema importRequest = this.Bind<ImportFetchRequestSchema>();
            
            /* Extract optional method parameters
            */
            dynamic mayCreateNewVersion = Parameters.ValueOf<bool?>(parameters, this.Context.Request, "mayCreateNewVersion", ParameterType.Query);
            // Without a value in the query, mayCreateNewVersion becomes false, so by default the
            // import does not create a new version of the course.
            mayCreateNewVersion = RequestHelper.ApplyDefault(mayCreateNewVersion, false);

            /* Validate required method parameters
             */
            Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'CreateFetchAndImportCourseJob'");
            // Each parameter is recorded only after its null check passes, so the hooks never get
            // a missing required value.
            operationMetaData.AddParameter("engineTenantName", engineTenantName);
            Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'CreateFetchAndImportCourseJob'");
            operationMetaData.AddParameter("courseId", courseId);
            Preconditions.IsNotNull(importRequest, "Required parameter: 'importRequest' is missing at 'CreateFetchAndImportCourseJob'");
            operationMetaData.AddParameter("importRequest", importRequest);

            /* Track optional operation parameters
             */
            operationMetaData.AddParameter("mayCreateNewVersion", mayCreateNewVersion);

            /* Invoke hook with operation info before calling api operation
             */
            ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, this.Context.Request, "authorization", ParameterType.Header));

            /* Invoke api operation
            */
            Nancy.Response response = this.Response.AsJson(service.CreateFetchAndImportCourseJob(engineTenantName, courseId, importRequest, mayCreateNewVersion));
            
            /* Invoke hook with operation info after calling api operation
            */
            ApiCallHooks.After(operationMetaData);
            // The After hook runs only if the service call returns; an exception skips it.
            return response;
        }
    }
}
