/*
 * Builds the about response for the API (platform, version, distribution, valid auth scopes,
 * integration class, exported player hashes and a plugin summary) and produces user-count reports
 * for a date range. GetAbout fills the fixed fields and reads player hashes from an object store
 * picked by whether a tenant configuration is given. It then hands the response to
 * AppendConfiguredPlugins, which splits installed plugins into content connector types and other
 * plugins. A connector type is marked enabled when AddConfiguredConnectors finds a configuration
 * for it at tenant or system level.
 */
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api.v2.Modules;
using TorsaNor.ScormContentPlayer.Logic.Api;
using NodaTime;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using System;

namespace TorsaNor.Engine.api.implementation
{
    class AboutServiceImplementation : AboutApiService, AboutService
    {
        /// <summary>
        /// Interface type used both to pick out content connector plugins and to ask the
        /// configuration repository for connector configurations.
        /// </summary>
        private static readonly System.Type contentConnectorInterface = typeof(IContentConnector);

        public AboutSchema GetAbout(ExternalConfiguration configuration)
        {
            AboutSchema response = new AboutSchema();
            response.Platform = PlatformInfo.getName();
            response.Version = VersionHelper.GetScormContentPlayerVersion();
            response.Distribution = ApiVersionHelper.GetDistribution();
            response.ValidScopes = new List<String>(AuthScopeHelper.GetValidScopes());

            // The integration class name is reported only for integrations other than
            // ApiIntegration; otherwise Integration stays unset.
            if (!(Integration.Implementation is ApiIntegration))
            {
                response.Integration = Integration.Implementation.GetType().FullName;
            }
            // Store choice: a tenant configuration uses its SCORM object store; with no
            // configuration the system store is used when system data access is enabled, and
            // NullCache otherwise.
            IExpirableObjectStore objectStore;
            if (configuration != null)
            {
                objectStore = ExpirableObjectStoreFactory.GetScormObjectStore(configuration);
            }
            else
            {
                if (SystemDataAccess.Enabled)
                {
                    objectStore = ExpirableObjectStoreFactory.GetSystemObjectStore();
                }
                else
                {
                    objectStore = new NullCache();
                }
            }
            object legacyHash = objectStore.get(Exporter.LEGACY_PLAYER_OBJECT_STORE_KEY);
            object modernHash = objectStore.get(Exporter.MODERN_PLAYER_OBJECT_STORE_KEY);
            // The player block is created when either hash exists; the absent one is copied as
            // null, so a caller can tell which player was exported.
            if (legacyHash != null || modernHash != null)
            {
                response.Player = new AboutPlayerSchema();
                response.Player.Legacy = new PlayerInfoSchema();
                response.Player.Modern = new PlayerInfoSchema();
                response.Player.Legacy.ExportedHash = (string)legacyHash;
                response.Player.Modern.ExportedHash = (string)modernHash;
            }

            AppendConfiguredPlugins(response, configuration);

            return response;
        }


        public UserCountSummarySchema GetUserCount(ExternalConfiguration configuration, ZonedDateTime? since, ZonedDateTime? until)
        {
            string sinceIso8601 = SwaggerDateHelper.GetIsoDateTime(since);
            string untilIso8601 = SwaggerDateHelper.GetIsoDateTime(until);

            // An absent since becomes the Unix epoch and an absent until becomes the start of
            // 2038, so passing neither counts over that whole span, and passing only since
            // 2020-01-01 counts from then up to 2038.
            if (string.IsNullOrEmpty(sinceIso8601))
                sinceIso8601 = "1970-01-01T00:00:00.000Z";

            if (string.IsNullOrEmpty(untilIso8601))
                untilIso8601 = "2038-01-01T00:00:00.000Z";

            System.DateTime sinceDateTime = ParserUtil.GetDateTimeFromString(sinceIso8601, true);
            System.DateTime untilDateTime = ParserUtil.GetDateTimeFromString(untilIso8601, true);

            return UserCounter.GetFullReport(sinceDateTime, untilDateTime);
        }

        private void AppendConfiguredPlugins(AboutSchema aboutSchema, ExternalConfiguration configuration)
        {
            List<ConnectorTypeSchema> connectorTypes = new List<ConnectorTypeSchema>();
            // Case-insensitive set, so a configured PluginClass matches a plugin key regardless of
            // letter case, and repeated classes collapse into one entry.
            ICollection<string> configuredConnectors = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase);
            AddConfiguredConnectors(configuredConnectors, configuration);
            List<PluginInformationSchema> plugins = new List<PluginInformationSchema>();
            foreach (KeyValuePair<string, EnginePlugin> entry in EnginePluginManager.GetPlugins())
            {
                // The version is computed for every plugin but used here only for connector types;
                // other plugins get theirs through GetPluginInformation.
                TorsaNor.Engine.api.v2.Models.PluginVersionSchema pluginVersion = GetPluginVersion(entry.Value);
                if (entry.Value.Implements(contentConnectorInterface, true))
                {
                    ConnectorTypeSchema connectorType = new ConnectorTypeSchema();
                    connectorType.ContentConnectorType = EnginePluginManager.GetPluginShorthandType(entry.Value.GetType());
                    connectorType.Name = entry.Value.GetPluginName();
                    // Enabled is true when a tenant or system configuration names this plugin key.
                    connectorType.Enabled = configuredConnectors.Contains(entry.Key);
                    connectorType.Version = pluginVersion;
                    connectorTypes.Add(connectorType);
                }
                else
                {
                    var pluginInformation = GetPluginInformation(entry.Value, configuration);
                    // Non-connector plugins are listed under their plugin manager key and always
                    // reported as installed.
                    pluginInformation.PluginType = entry.Key;
                    pluginInformation.Installed = true;
                    plugins.Add(pluginInformation);
                }
            }

            aboutSchema.Plugins = plugins;
            // Plugins is always a list, possibly empty, while ContentConnectorTypes becomes null
            // when no connector plugin is present.
            aboutSchema.ContentConnectorTypes = connectorTypes.Count > 0 ? connectorTypes : null;
        }

        private PluginInformationSchema GetPluginInformation(EnginePlugin plugin, ExternalConfiguration externalConfig)
        {
            return new PluginInformationSchema
            {
                Version = GetPluginVersion(plugin),
                Info = plugin.GetPluginDataForAbout(externalConfig)
            };
        }

        /// <summary>
        /// Plugin holds the version the plugin reports about itself; Engine is the assembly version
        /// of the plugin's type.
        /// </summary>
        private TorsaNor.Engine.api.v2.Models.PluginVersionSchema GetPluginVersion(TorsaNor.ScormContentPlayer.Logic.Plugins.EnginePlugin plugin)
        {
            return new TorsaNor.Engine.api.v2.Models.PluginVersionSchema
            {
                Plugin = plugin.GetVersion(),
                Engine = VersionHelper.GetAssemblyVersion(plugin.GetType())
            };
        }

        /// <summary>
        /// Adds connector plugin classes configured in the given scope. With a tenant configuration
        /// it calls itself once with null to add system-level connectors as well; that inner call
        /// has no configuration, so the recursion stops there.
        /// </summary>
        private void AddConfiguredConnectors(ICollection<string> configuredConnectors, ExternalConfiguration configuration)
        {
            var configRepo = new PluginConfigurationRepository(configuration);
            IList<PluginConfiguration> connectors = configRepo.GetPluginConfigurationList(contentConnectorInterface);
            foreach (var connector in connectors)
            {
                if (!configuredConnectors.Contains(connector.PluginClass))
                {
                    configuredConnectors.Add(connector.PluginClass);
                }
            }
            if (configuration != null)
            {
                AddConfiguredConnectors(configuredConnectors, null);
            }
        }
    }
}
