/*
 * Serves four HTTP routes under the v2 API root for a player: building a player configuration,
 * downloading or deleting a player zip, and posting player results. Each handler follows the same
 * pipeline. It records the operation name, path, verb and accepted client-credential scopes, then
 * resolves the tenant configuration from the engineTenantName header. After recording the
 * parameters it calls ApiCallHooks.Before with the authorization header, delegates to one
 * PlayerService created per module instance, and calls ApiCallHooks.After. A static constructor
 * registers the scope names unless the module's type name marks it as a plugin build.
 */
using System;
using System.Dynamic;
using System.Linq;
using Nancy;
using Nancy.ModelBinding;
using Nancy.Security;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Utils;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.Api;

namespace TorsaNor.Engine.api.v2.Modules
{
    public sealed class PlayerModule : NancyModule
    {
        static PlayerModule()
        {
            // In case of .Plugins DLLs, only call SetupScopes after the DLL loads, otherwise, call them now
            var nancyInstance = typeof(PlayerModule).FullName;
            // Lowercasing the full type name makes the check case-insensitive, so a namespace
            // containing ".Plugins." also counts as a plugin and skips registration here.
            bool isApiDll = !nancyInstance.ToLowerInvariant().Contains(".plugins.");
            if (isApiDll)
            {
                SetupScopes();
            }        
        }

        /// <summary>
        /// Stores the scope names that the routes list in their auth metadata; the static
        /// constructor calls it for non-plugin builds only.
        /// </summary>
        public static void SetupScopes()
        {
            AuthScopeHelper.StoreValidScope(@"read");
            AuthScopeHelper.StoreValidScope(@"read:player");
            AuthScopeHelper.StoreValidScope(@"write:player");
            AuthScopeHelper.StoreValidScope(@"write");    
            AuthScopeHelper.StoreValidScope(@"read");
            AuthScopeHelper.StoreValidScope(@"read:player");
            AuthScopeHelper.StoreValidScope(@"write:player");
            AuthScopeHelper.StoreValidScope(@"write");    
        }

        /// <summary>
        /// Routes below resolve to ApiRoot + "v2/player/..."; the service created next is captured
        /// by all four handlers.
        /// </summary>
        public PlayerModule() : base(NancyHelper.ApiRoot + "v2/")
        {
            PlayerService service = new PlayerServiceImplementation();

            Post["/player/configuration"] = parameters =>
            {
                var opData = new OperationMetaData("BuildPlayerConfiguration", @"/player/configuration", "Post");
                opData.AuthMethods.Add(AuthType.ClientCredentials, new OperationAuthMetadata(new string[] { @"read", @"read:player" }));

                dynamic cfg = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, @"engineTenantName", ParameterType.Header));
                var v = this.Bind<PlayerConfigurationSchema>();

                // The null checks run before the Before hook, so a missing tenant or body fails
                // before any hook or service call happens.
                Preconditions.IsNotNull(cfg, @"Required parameter: 'engineTenantName' is missing at 'BuildPlayerConfiguration'");
                opData.AddParameter("engineTenantName", cfg);
                Preconditions.IsNotNull(v, @"Required parameter: 'PlayerConfigurationSchema' is missing at 'BuildPlayerConfiguration'");
                opData.AddParameter("PlayerConfigurationSchema", v);

                // The service call only runs once Before returns, which receives both the accepted
                // scopes in opData and the raw authorization header.
                ApiCallHooks.Before(opData, Parameters.ValueOf<string>(parameters, Context.Request, @"authorization", ParameterType.Header));

                // After runs only if the service call and JSON formatting complete without
                // throwing.
                Response rtn = FormatterExtensions.AsJson<object>(Response, service.BuildPlayerConfiguration(cfg, v));
                ApiCallHooks.After(opData);
                return rtn;
            };

            Delete["/player/zip"] = parameters =>
            {
                var opData = new OperationMetaData("DeletePlayerZip", @"/player/zip", "Delete");
                opData.AuthMethods.Add(AuthType.ClientCredentials, new OperationAuthMetadata(new string[] { @"write:player", @"write" }));

                dynamic cfg = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, @"engineTenantName", ParameterType.Header));
                // Unlike the POST routes, this route does not null-check the tenant config, and
                // the player query value passes through ApplyDefault with "modern" as the
                // fallback.
                dynamic player = RequestHelper.ApplyDefault(Parameters.ValueOf<string>(parameters, Context.Request, @"player", ParameterType.Query), "modern");
                opData.AddParameter("engineTenantName", cfg);
                opData.AddParameter("player", player);

                ApiCallHooks.Before(opData, Parameters.ValueOf<string>(parameters, Context.Request, @"authorization", ParameterType.Header));

                service.DeletePlayerZip(cfg, player);
                // The response is 204 No Content, with a JSON content type but no body.
                var rtn = new Response() { ContentType = "application/json", StatusCode = HttpStatusCode.NoContent };
                ApiCallHooks.After(opData);
                return rtn;
            };

            Get["/player/zip"] = parameters =>
            {
                var opData = new OperationMetaData("GetPlayerZip", @"/player/zip", "Get");
                opData.AuthMethods.Add(AuthType.ClientCredentials, new OperationAuthMetadata(new string[] { @"read", @"read:player" }));

                // Tenant and player are resolved exactly as in the delete route, with the same
                // "modern" fallback for player.
                dynamic cfg = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, @"engineTenantName", ParameterType.Header));
                dynamic player = RequestHelper.ApplyDefault(Parameters.ValueOf<string>(parameters, Context.Request, @"player", ParameterType.Query), "modern");
                opData.AddParameter("engineTenantName", cfg);
                opData.AddParameter("player", player);

                ApiCallHooks.Before(opData, Parameters.ValueOf<string>(parameters, Context.Request, @"authorization", ParameterType.Header));

                DownloadResponse downloadResponse = service.GetPlayerZip(cfg, player);
                // StreamResponse is given a delegate that returns the stream, so the body is
                // copied out when the response is sent. That happens after the After hook below
                // has already run.
                var rtn = new Nancy.Responses.StreamResponse(() => downloadResponse.ContentStream, downloadResponse.ContentType).AsAttachment(downloadResponse.FileName);
                
                ApiCallHooks.After(opData);
                return rtn;
            };

            Post["/player/results"] = parameters =>
            {
                var opData = new OperationMetaData("PostPlayerResults", @"/player/results", "Post");
                opData.AuthMethods.Add(AuthType.ClientCredentials, new OperationAuthMetadata(new string[] { @"write:player", @"write" }));

                dynamic cfg = ExternalIdHelper.GetConfigForTenantName(Parameters.ValueOf<string>(parameters, Context.Request, @"engineTenantName", ParameterType.Header));
                // The request body is bound to PlayerResultsSchema before the null checks,
                // following the same order as the configuration route.
                var v = this.Bind<PlayerResultsSchema>();

                Preconditions.IsNotNull(cfg, @"Required parameter: 'engineTenantName' is missing at 'PostPlayerResults'");
                opData.AddParameter("engineTenantName", cfg);
                Preconditions.IsNotNull(v, @"Required parameter: 'PlayerResultsSchema' is missing at 'PostPlayerResults'");
                opData.AddParameter("PlayerResultsSchema", v);

                ApiCallHooks.Before(opData, Parameters.ValueOf<string>(parameters, Context.Request, @"authorization", ParameterType.Header));

                // No result is returned to the client; a successful call yields an empty 204
                // response.
                service.PostPlayerResults(cfg, v);
                var rtn = new Response() { ContentType = "application/json", StatusCode = HttpStatusCode.NoContent };
                ApiCallHooks.After(opData);
                return rtn;
            };
        }
    }
}
