/*
 * Serves a GET request for a course's configuration as JSON. It reads the tenant header, the
 * courseId path value and four optional boolean query flags, fills in defaults for absent flags
 * and checks the two required values. Every value is recorded on an operation object, which the
 * before and after hooks receive around the service call. The service result goes back as the
 * response.
 */
#pragma warning disable 1591

using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules {
    public sealed partial class CourseModule : NancyModule {
        private sealed partial class RouteHandlers {
            public object GetCourseConfiguration(dynamic parameters) {
                OperationMetaData operation = new OperationMetaData("GetCourseConfiguration", "/courses/{courseId}/configuration", "Get");
                operation.AuthMethods.Add(AuthType.Basic, new OperationAuthMetadata());
                // Basic auth is registered with empty metadata, while Bearer carries the "read"
                // and "read:course" strings.
                operation.AuthMethods.Add(AuthType.Bearer, new OperationAuthMetadata("read", "read:course"));
                // The header is resolved through ExternalIdHelper first, so the null check below
                // tests the resolved result, not the raw header.
                var tenant = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, module.Context.Request, "engineTenantName", ParameterType.Header));
                var courseId = Parameters.ValueOf<string>(parameters, module.Context.Request, "courseId", ParameterType.Path);
                var includeMetadata = Parameters.ValueOf<bool?>(parameters, module.Context.Request, "includeMetadata", ParameterType.Query);
                // An absent flag becomes false here, and likewise for the two flags below.
                includeMetadata = RequestHelper.ApplyDefault(includeMetadata, false);
                var includeHiddenSettings = Parameters.ValueOf<bool?>(parameters, module.Context.Request, "includeHiddenSettings", ParameterType.Query);
                includeHiddenSettings = RequestHelper.ApplyDefault(includeHiddenSettings, false);
                var includeSecretSettings = Parameters.ValueOf<bool?>(parameters, module.Context.Request, "includeSecretSettings", ParameterType.Query);
                includeSecretSettings = RequestHelper.ApplyDefault(includeSecretSettings, false);
                var processReplacementTokens = Parameters.ValueOf<bool?>(parameters, module.Context.Request, "processReplacementTokens", ParameterType.Query);
                // Unlike the other flags, replacement-token processing defaults to true when the
                // query omits it.
                processReplacementTokens = RequestHelper.ApplyDefault(processReplacementTokens, true);
                // The checks run only after every value has been parsed.
                Preconditions.IsNotNull(tenant, "Required parameter: 'engineTenantName' is missing at 'GetCourseConfiguration'");
                operation.AddParameter("engineTenantName", tenant);
                Preconditions.IsNotNull(courseId, "Required parameter: 'courseId' is missing at 'GetCourseConfiguration'");
                operation.AddParameter("courseId", courseId);
                operation.AddParameter("includeMetadata", includeMetadata);
                operation.AddParameter("includeHiddenSettings", includeHiddenSettings);
                operation.AddParameter("includeSecretSettings", includeSecretSettings);
                operation.AddParameter("processReplacementTokens", processReplacementTokens);
                // The hook receives the fully populated operation plus the raw authorization
                // header, before the service is called.
                ApiCallHooks.Before(operation, Parameters.ValueOf<string>(parameters, module.Context.Request, "authorization", ParameterType.Header));
                Response response = FormatterExtensions.AsJson<object>(module.Response, service.GetCourseConfiguration(tenant, courseId, includeMetadata, includeHiddenSettings, includeSecretSettings, processReplacementTokens));
                // With no try/finally, this hook runs only if the service call and JSON formatting
                // complete without throwing.
                ApiCallHooks.After(operation);
                return response;
            }
        }
    }
}
