/*
 * Supplies the steps that v2 routes take in order. Operation creates the call's metadata, with an
 * UNAUTHENTICATED entry and an OAuth entry carrying the route's scopes, and attaches the resolved
 * engineTenantName configuration. PathValue and Flag read typed values through Parameters. Run
 * calls the service between ApiCallHooks.Before and After.
 */
using Nancy;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.v2.Utils
{
    /// <summary>
    /// What the v2 modules' routes share: an operation's metadata with its scopes and the engineTenantName header's tenant,
    /// required path values, query flags, and running the operation between the API's call hooks.
    /// </summary>
    internal static class ModuleOperations
    {
        internal static OperationMetaData Operation(NancyModule module, object parameters, string operation, string path, string method,
            string[] scopes, bool tenantRequired)
        {
            var apicall = new OperationMetaData(operation, path, method);
            // The UNAUTHENTICATED entry carries an empty scope array, while the OAuth entry
            // carries the route's scopes.
            apicall.AuthMethods.Add(AuthType.UNAUTHENTICATED, new OperationAuthMetadata(new string[0]));
            apicall.AuthMethods.Add(AuthType.OAUTH, new OperationAuthMetadata(scopes));

            // The header is read as null when absent, and what is passed on is the helper's result
            // for it, which may also be null.
            var engineTenantName = ExternalIdHelper.GetConfigForTenantName(
                Parameters.ValueOf<string>(parameters, module.Context.Request, "engineTenantName", ParameterType.Header));
            if (tenantRequired)
            {
                Preconditions.IsNotNull(engineTenantName, "Required parameter: 'engineTenantName' is missing at '" + operation + "'");
            }
            // Only a non-null configuration is recorded, so a call without a tenant carries no
            // engineTenantName parameter.
            if (engineTenantName != null)
            {
                apicall.AddParameter("engineTenantName", engineTenantName);
            }
            return apicall;
        }

        internal static T PathValue<T>(NancyModule module, object parameters, OperationMetaData apicall, string name, string operation)
        {
            T value = Parameters.ValueOf<T>(parameters, module.Context.Request, name, ParameterType.Path);
            Preconditions.IsNotNull(value, "Required parameter: '" + name + "' is missing at '" + operation + "'");
            apicall.AddParameter(name, value);
            return value;
        }

        /// <summary>A flag from the query; false when the query does not name it.</summary>
        internal static bool? Flag(NancyModule module, object parameters, string name)
        {
            // Example: ?includeMetadata=true gives true and no includeMetadata gives false. An
            // empty ?includeMetadata= also gives false, because Parameters turns empty text into
            // null for bool?.
            return RequestHelper.ApplyDefault(Parameters.ValueOf<bool?>(parameters, module.Context.Request, name, ParameterType.Query), false);
        }

        internal static Response Run<T>(NancyModule module, object parameters, OperationMetaData apicall, System.Func<T> operation)
        {
            // The authorization header goes to Before ahead of the operation. There is no
            // try/finally, so After is reached only when the operation and the JSON conversion
            // return normally.
            ApiCallHooks.Before(apicall, Parameters.ValueOf<string>(parameters, module.Context.Request, "authorization", ParameterType.Header));
            Response response = module.Response.AsJson(operation());
            ApiCallHooks.After(apicall);
            return response;
        }

        internal static Response Run(NancyModule module, object parameters, OperationMetaData apicall, System.Action operation)
        {
            ApiCallHooks.Before(apicall, Parameters.ValueOf<string>(parameters, module.Context.Request, "authorization", ParameterType.Header));
            operation();
            // A void operation is answered with 204 No Content and no body, though the content
            // type is still set to JSON.
            var response = new Response() { ContentType = "application/json", StatusCode = HttpStatusCode.NoContent };
            ApiCallHooks.After(apicall);
            return response;
        }
    }
}
