/*
 * Registers a GET route that returns one course version's configuration as JSON. For each request
 * the handler describes the operation and its accepted auth, reads the tenant from a header, the
 * course and version from the path and four flags from the query, then checks and records them. It
 * then calls the before-hook, the service and the after-hook in that order.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;
using ParameterType = TorsaNor.Engine.api.v2.Utils.ParameterType;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed partial class CourseModule : NancyModule
    {
        #region Constructors

        /// <summary>
        /// Nancy registers the route when the module is constructed; the lambda below runs once per
        /// matching request.
        /// </summary>
        public CourseModule(CourseService service)
        {
            Get("/courses/{courseId}/versions/{versionId}/configuration", parameters =>
            {
                OperationMetaData operationMetaData = new OperationMetaData("GetCourseVersionConfiguration", "/courses/{courseId}/versions/{versionId}/configuration", "Get");
                // Two auth options are recorded: none with no scopes, and a bearer token with the
                // scopes "read" and "read:course".
                operationMetaData.AuthMethods.Add(AuthType.None, new OperationAuthMetadata(new string[0]));
                operationMetaData.AuthMethods.Add(AuthType.BearerToken, new OperationAuthMetadata(new [] { "read", "read:course" }));

                // The header value goes through ExternalIdHelper before the null check further
                // down, so that check sees the helper's result rather than the raw header.
                var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, Context.Request, "courseId", ParameterType.Path);
                var versionId = Parameters.ValueOf<int?>(parameters, Context.Request, "versionId", ParameterType.Path);
                var includeMetadata = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeMetadata", ParameterType.Query);
                // Each flag is read as a nullable bool, and ApplyDefault supplies a value when the
                // query omits it; with no query string the flags become false, false, false and
                // true.
                includeMetadata = RequestHelper.ApplyDefault(includeMetadata, false);
                var includeHiddenSettings = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeHiddenSettings", ParameterType.Query);
                includeHiddenSettings = RequestHelper.ApplyDefault(includeHiddenSettings, false);
                var includeSecretSettings = Parameters.ValueOf<bool?>(parameters, Context.Request, "includeSecretSettings", ParameterType.Query);
                includeSecretSettings = RequestHelper.ApplyDefault(includeSecretSettings, false);
                var processReplacementTokens = Parameters.ValueOf<bool?>(parameters, Context.Request, "processReplacementTokens", ParameterType.Query);
                processReplacementTokens = RequestHelper.ApplyDefault(processReplacementTokens, true);

                // Only the tenant, course and version are checked, and each check comes before its
                // value is added to the metadata.
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at 'GetCourseVersionConfiguration'");
                operationMetaData.AddParameter("engineTenantName", engineTenantName);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'GetCourseVersionConfiguration'");
                operationMetaData.AddParameter("courseId", courseId);
                Preconditions.IsNotNull(versionId, "Required parameter: 'versionId' is missing at 'GetCourseVersionConfiguration'");
                operationMetaData.AddParameter("versionId", versionId);
                operationMetaData.AddParameter("includeMetadata", includeMetadata);
                operationMetaData.AddParameter("includeHiddenSettings", includeHiddenSettings);
                operationMetaData.AddParameter("includeSecretSettings", includeSecretSettings);
                operationMetaData.AddParameter("processReplacementTokens", processReplacementTokens);

                // The before-hook receives the metadata with every parameter already added, plus
                // the raw authorization header.
                ApiCallHooks.Before(operationMetaData, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
                Response response = FormatterExtensions.AsJson<object>(Response, service.GetCourseVersionConfiguration(engineTenantName, courseId, versionId, includeMetadata, includeHiddenSettings, includeSecretSettings, processReplacementTokens));
                // This is reached only if the service call and JSON formatting return normally; an
                // exception there skips the after-hook.
                ApiCallHooks.After(operationMetaData);
                return response;
            });
        }

        #endregion
    }
}
