/*
 * Serves the LTI 1.3 plugin's API calls by handing each one to the Lti13Connector registered under
 * the given connector id. Every endpoint except the OPTIONS handler follows the same steps: get an
 * ExternalConfiguration, parsing the raw string where one is passed, wrap it in a
 * PluginConfigurationRepository, look the connector up through EnginePluginManager with that
 * repository and configuration, and return the connector's result. The authorization endpoint and
 * its OPTIONS counterpart also set cross-origin headers on the current HTTP response.
 */
using System;
using TorsaNor.Engine.Plugins.ContentConnector.Lti13;
using TorsaNor.Engine.Plugins.Lti13Plugin;
using TorsaNor.Engine.Plugins.Lti13Plugin.Models;
using TorsaNor.Engine.Plugins.Lti13Plugin.Modules;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.api.implementation
{
    public class Lti13ServiceImplementation : PluginApiService, Lti13Service
    {
        private readonly JsonConverter jsonConverter = new JsonConverter();
        private readonly ILogger logger = LoggingFacade.GetLogger(typeof(Lti13ServiceImplementation));

        /// <summary>
        /// Scope setup lives in Lti13Module; this method only triggers it.
        /// </summary>
        public void RegisterApiScopes()
        {
            Lti13Module.SetupScopes();
        }

        /// <summary>
        /// The service object is its own implementation, so the engine calls these endpoint methods
        /// on this same instance.
        /// </summary>
        public IEnginePluginImpl GetApiServiceImplementation()
        {
            return this;
        }

        public String GetApiServiceName()
        {
            return "TorsaNor.Engine.Plugins.Lti13Plugin.PluginApiService";
        }

        /// <summary>
        /// The same parsed configuration feeds both the repository and the plugin lookup, so the
        /// connector is resolved within that configuration.
        /// </summary>
        public JsonWebKeySetSchema GetPlatformJsonWebKeySet(string connectorId, string externalConfig)
        {
            var parsedConfig = ExternalConfiguration.Create(externalConfig);
            var configRepo = new PluginConfigurationRepository(parsedConfig);
            var lti13Plugin = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), configRepo, connectorId, parsedConfig);
            return lti13Plugin.GetJsonWebKeySet();
        }

        /// <summary>
        /// Takes an already parsed configuration, so there is no Create step; the rotation request
        /// is passed on without checks here.
        /// </summary>
        public void PostRotateConnectorKeys(ExternalConfiguration configuration, string connectorId, RotateKeysSchema rotateKeys)
        {
            var configRepo = new PluginConfigurationRepository(configuration);
            Lti13Connector lti13Plugin = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), configRepo, connectorId, configuration);
            lti13Plugin.RotatePlatformKeyPair(rotateKeys);
        }

        public OidcAuthorizationResponseSchema PostAuthorizationRequest(String connectorId, String registrationId, ExternalConfiguration configuration, AuthorizationRequestSchema authorizationRequest)
        {
            var configRepo = new PluginConfigurationRepository(configuration);
            Lti13Connector lti13Plugin = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), configRepo, connectorId, configuration);
            // The headers are added only after the connector lookup succeeds, so a failed lookup
            // leaves them unset; they allow any origin and list the EngineTenantName and
            // authorization headers a browser may send.
            var response = HttpUtil.GetCurrentResponse();
            response.AddHeader("Access-Control-Allow-Origin", "*");
            response.AddHeader("Access-Control-Allow-Headers", "Content-Type,EngineTenantName,authorization");
            return lti13Plugin.PostAuthorizationRequest(configuration, registrationId, connectorId, authorizationRequest);
        }

        /// <summary>
        /// Answers the browser preflight without touching a connector, so both ids are ignored; its
        /// header values must match the POST handler's for the preflight to permit the real
        /// request.
        /// </summary>
        public void OptionsAuthorizationRequest(String connectorId, String registrationId)
        {
            var response = HttpUtil.GetCurrentResponse();
            response.AddHeader("Access-Control-Allow-Origin", "*");
            response.AddHeader("Access-Control-Allow-Headers", "Content-Type,EngineTenantName,authorization");
        }

        public Object PostLti13AccessToken(String connectorId, String grant_type, String client_assertion_type, String client_assertion, String scope, String externalConfig)
        {
            var parsedConfig = ExternalConfiguration.Create(externalConfig);
            var configRepo = new PluginConfigurationRepository(parsedConfig);
            Lti13Connector lti13Plugin = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), configRepo, connectorId, parsedConfig);
            // The token parameters go to GetAccessToken untouched, with the parsed configuration
            // placed first.
            return lti13Plugin.GetAccessToken(parsedConfig, grant_type, client_assertion_type, client_assertion, scope);
        }

        public LineItemResultsSchema GetLineItemResults(String connectorId, String contextId, String lineItemId, String externalConfig, String userId, int? limit, String more)
        {
            var parsedConfig = ExternalConfiguration.Create(externalConfig);
            var configRepo = new PluginConfigurationRepository(parsedConfig);
            Lti13Connector lti13Plugin = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), configRepo, connectorId, parsedConfig);
            // Argument order changes here: the configuration moves last, and a null limit or more
            // is passed through as given.
            return lti13Plugin.GetScores(contextId, lineItemId, userId, limit, more, parsedConfig);
        }

        public LineItemResultSchema GetLineItemResult(String connectorId, String contextId, String lineItemId, String externalConfig, String userId)
        {
            var parsedConfig = ExternalConfiguration.Create(externalConfig);
            var configRepo = new PluginConfigurationRepository(parsedConfig);
            Lti13Connector lti13Plugin = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), configRepo, connectorId, parsedConfig);
            return lti13Plugin.GetScore(contextId, lineItemId, userId, parsedConfig);
        }

        public LineItemResultSchema SendLineItemScore(String connectorId, String contextId, String lineItemId, String externalConfig, PostScoreSchema PostScoreSchema)
        {
            var parsedConfig = ExternalConfiguration.Create(externalConfig);
            var configRepo = new PluginConfigurationRepository(parsedConfig);
            Lti13Connector lti13Plugin = EnginePluginManager.GetPluginInstance<Lti13Connector>(typeof(Lti13Connector), configRepo, connectorId, parsedConfig);
            // The posted score goes to UpdateScore unchanged, and the connector's result is
            // returned as is.
            return lti13Plugin.UpdateScore(contextId, lineItemId, PostScoreSchema, parsedConfig);
        }

        public bool IsGlobalConfigAllowed => true;
    }


}
