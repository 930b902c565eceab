/*
 * Serves a GET /ping endpoint under the v2 API root: each request builds operation metadata with
 * its allowed auth methods and tenant, runs the before hook, calls the ping service, then returns
 * the result as JSON after the after hook.
 */
using System.Linq;

using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed class PingModule : NancyModule
    {
        static PingModule()
        {
            // Scopes register automatically only when the type's namespace lacks a ".plugins."
            // segment; otherwise SetupScopes must be called explicitly.
            if (!typeof (PingModule).FullName.ToLowerInvariant().Contains(".plugins."))
            {
                SetupScopes();
            }
        }

        public static void SetupScopes()
        {
            AuthScopeHelper.StoreValidScope("read:ping");
            AuthScopeHelper.StoreValidScope("read");
        }

        public PingModule()
            : base(NancyHelper.ApiRoot + "v2/")
        {
            PingService service = new PingServiceImplementation();

            Get["/ping"] = parameters =>
            {
            OperationMetaData metadata = new OperationMetaData("Ping", "/ping", "Get");
            // Either no credentials or an app holding read:ping or read may call this operation.
            metadata.AuthMethods.Add(AuthType.NONE, new OperationAuthMetadata(new string[]{}));
            metadata.AuthMethods.Add(AuthType.APP, new OperationAuthMetadata(new string[] { "read:ping", "read" }));

            var engineTenantName = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, "engineTenantName", ParameterType.Header));
            
            metadata.AddParameter("engineTenantName", engineTenantName);
            ApiCallHooks.Before(metadata, Parameters.ValueOf<string>(parameters, Context.Request, "authorization", ParameterType.Header));
            // After runs only if Before and Ping return without throwing.
            Response response = Response.AsJson(service.Ping(engineTenantName)); ApiCallHooks.After(metadata);return response;
            };
        }
    }
}
