/*
 * Implements the content connector endpoints: creating, listing, updating and deleting connector
 * configurations, starting and polling content-list refresh jobs, searching remote content and
 * paging through the stored connector content list. Connector settings are kept as JSON strings
 * through PluginConfigurationRepository and checked by EnginePluginManager.ValidateConfiguration.
 * Creation validates after writing and removes the entry on failure, while an update validates
 * before writing. Update and delete clear the EnginePluginManager cache afterwards. Refresh jobs
 * run on the thread pool and are tracked by an id that the caller later passes to
 * GetRefreshJobStatus.
 */
using System;
using System.Collections.Generic;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.Engine.api;
using TorsaNor.Engine.api.v2.Modules;
using TorsaNor.Engine.api.v2;
using NodaTime;
using TorsaNor.Engine.api.implementation;
using JsonConverter = TorsaNor.ScormContentPlayer.Logic.Json.JsonConverter;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.Engine.api.implementation
{
    public class ContentConnectorsServiceImplementation : ApiBaseImplementation, ContentConnectorsApiService, ContentConnectorsService
    {
        private static ILogger logger = LoggingFacade.GetLogger(typeof(ContentConnectorsServiceImplementation));

        /// <summary>
        /// One converter per service instance, used to serialize incoming configuration objects and
        /// to deserialize stored configuration when listing.
        /// </summary>
        private JsonConverter jsonConverter = new JsonConverter();

        public StringResultSchema CreateConnector(CreateConnectorSchema createConnector,
            ExternalConfiguration configuration)
        {
            // The id is generated up front; it becomes the stored ConfigurationId and is returned
            // as the result on success.
            string id = Guid.NewGuid().ToString();

            var response = new StringResultSchema();
            response.Result = id;

            if (createConnector.Configuration == null)
            {
                throw new ArgumentNullException("Connector configuration must not be null.");
            }
            
            // An omitted Enabled flag means the connector is created enabled.
            var enabled = createConnector.Enabled == null || createConnector.Enabled.Value;
            PluginConfiguration config =
                new PluginConfiguration(id, createConnector.ContentConnectorType,
                    SerializeConfiguration(createConnector.Configuration), null, configuration, enabled);

            // The entry is written before validation, so validation runs against a stored
            // configuration; on failure the catch block deletes it again.
            PluginConfigurationRepository pRepo = new PluginConfigurationRepository(configuration);
            pRepo.CreatePluginConfiguration(config);
            try
            {
                EnginePluginManager.ValidateConfiguration<IContentConnector>(typeof(IContentConnector),
                    configuration, config);
            }
            catch
            {
                // A cleanup failure is only logged; the validation exception is then rethrown with
                // its original stack trace, so the caller sees why the configuration was rejected
                // rather than the cleanup error.
                try
                {
                    // Clean up the newly written connector configuration
                    pRepo.DeletePluginConfiguration(config.ConfigurationId);
                }
                catch (Exception e)
                {
                    logger.Warning("Failed to clean up invalid content connector entry with id:  " + config.ConfigurationId, e);
                }
                throw;
            }


            return response;
        }

        public void DeleteConnector(string connectorId, ExternalConfiguration configuration)
        {
            PluginConfigurationRepository pRepo = new PluginConfigurationRepository(configuration);
            // The connector's object store is emptied while its configuration still exists, then
            // the configuration is deleted and the plugin manager cache cleared.
            pRepo.GetPluginObjectStore(connectorId).clear();
            pRepo.DeletePluginConfiguration(connectorId);
            EnginePluginManager.ClearCache();
        }

        public ConnectorListSchema GetConnectorsList(ExternalConfiguration configuration, bool? includeAdditionalInstanceInformation)
        {
            var connectorsList = new ConnectorListSchema { ConnectorEntries = new List<ConnectorSchema>() };
            IList<PluginConfiguration> plugins = new PluginConfigurationRepository(configuration).GetPluginConfigurationList(
                typeof(IContentConnector), true);

            foreach (var plugin in plugins)
            {
                var connectorEntry = new ConnectorSchema();
                // The stored configuration JSON is turned back into a plain object so the response
                // shows it in the shape the caller supplied.
                connectorEntry.Configuration = jsonConverter.DeserializeJSON(plugin.UserPluginConfigurationData, typeof(object));
                connectorEntry.ConnectorId = plugin.ConfigurationId;
                connectorEntry.ContentConnectorType = plugin.PluginClass;
                connectorEntry.Enabled = plugin.Enabled;
                connectorsList.ConnectorEntries.Add(connectorEntry);
                // Instance information needs both an enabled connector and an explicit true flag,
                // a null flag counting as false; a plugin instance is then loaded for each such
                // connector.
                if (plugin.Enabled && includeAdditionalInstanceInformation != null && includeAdditionalInstanceInformation.Value)
                {
                    PluginConfigurationRepository pRepo = new PluginConfigurationRepository(configuration);
                    IContentConnector instance =
                        EnginePluginManager.GetPluginInstance<IContentConnector>(typeof(IContentConnector),
                            pRepo, plugin.ConfigurationId, configuration);
                    connectorEntry.AdditionalInstanceInformation = instance.GetInternalInstanceInformation();
                }
            }
            return connectorsList;
        }

        public void UpdateConnector(string connectorId, UpdateConnectorSchema updateConnector, ExternalConfiguration configuration)
        {
            // At least one field must be present; a request with neither is rejected before
            // anything is read.
            if (updateConnector.Configuration == null && updateConnector.Enabled == null)
            {
                throw new ArgumentException("Either Configuration or Enabled must be provided.");
            }

            var pluginUpdate = new PluginConfigurationRepository.PluginUpdate();
            var repository = new PluginConfigurationRepository(configuration);

            if (updateConnector.Configuration != null)
            {
                // If the same request sets Enabled to true, the entry is loaded with
                // UnconditionalGet; otherwise GetPluginConfiguration is used.
                PluginConfiguration config = updateConnector.Enabled != null && updateConnector.Enabled.Value
                    ? repository.UnconditionalGet(connectorId, true, false)
                    : repository.GetPluginConfiguration(connectorId, true, false);
                config.UserPluginConfigurationData = SerializeConfiguration(updateConnector.Configuration);
                // Validation runs on the changed entry before UpdatePlugin, so a rejected
                // configuration throws and nothing is written.
                EnginePluginManager.ValidateConfiguration<IContentConnector>(typeof(IContentConnector),
                    configuration, config);
                pluginUpdate.Configuration = config.UserPluginConfigurationData;
            }

            // Enabled is passed on as given, including null when only the configuration is being
            // changed.
            pluginUpdate.Enabled = updateConnector.Enabled;

            repository.UpdatePlugin(connectorId, pluginUpdate);

            EnginePluginManager.ClearCache();
        }

        public StringResultSchema RefreshConnectorContentListJob(ExternalConfiguration configuration,
            string connectorId)
        {
            var refresh = new ConnectorContentRefresh(configuration, connectorId);
            var response = new StringResultSchema();
            // The job starts on the thread pool and its id is returned at once; the outcome is
            // read later through GetRefreshJobStatus with this id.
            ScormContentPlayer.Util.ThreadUtil.ThreadPoolRun(refresh);
            response.Result = refresh.Id;

            return response;
        }

        public RefreshConnectorResultListSchema GetRefreshJobStatus(string refreshJobId,
            ExternalConfiguration configuration)
        {
            return ConnectorContentRefresh.CheckResult(configuration, refreshJobId);
        }

        public ConnectorContentListSchema SearchRemoteConnectorContent(ConnectorContentSearchSchema searchInfo,
            ExternalConfiguration configuration)
        {
            return ConnectorContentRemoteSearch.Search(searchInfo, configuration);
        }
        
        public ConnectorContentListSchema GetConnectorContentList(ExternalConfiguration configuration, string connectorId, ZonedDateTime? since, string more, bool? notImported, string search, bool? includeAllMetadata)
        {
            var pluginConfigurationRepository = new PluginConfigurationRepository(configuration);
            var connectorContentRepository = new ConnectorContentRepository(configuration);
            var settings = ConfigurationManager.GetSystemSettings();
            // A missing since selects ApiResultLimitSinceNotSpecified as the page size; any since
            // value selects ApiResultLimit.
            int limit = since == null ? settings.ApiResultLimitSinceNotSpecified : settings.ApiResultLimit;
            // Filtering to content not yet imported needs a tenant, so notImported set to true
            // without a configuration is rejected.
            if (configuration == null && notImported != null && notImported.Value)
            {
                throw new ScormContentPlayer.Util.Exceptions.InvalidArgumentException("NotImported can only be applied when a tenant is specified.");
            }
            // A more token carries an earlier query, so it may only be combined with defaults:
            // since and connectorId unset, notImported and includeAllMetadata null or false. For
            // example, more with notImported false passes, while more with notImported true
            // throws; search is not checked here.
            if (!String.IsNullOrWhiteSpace(more))
            {
                if (since != null || !String.IsNullOrWhiteSpace(connectorId) || HasNonDefaultValue(notImported, false) || HasNonDefaultValue(includeAllMetadata, false))
                {
                    throw new ScormContentPlayer.Util.Exceptions.InvalidArgumentException("More is provided, but so are other non-default parameters. If more is provided, do not set any other parameters to non-default values.");
                }
            }

            GetCCContentListParameters parameters;
            if (String.IsNullOrWhiteSpace(more))
            {
                // Null flags are resolved through NullableHelper with HasDefault.
                parameters = new GetCCContentListParameters { ConnectorId = connectorId, Since = since, Search = search, NotImported = NullableHelper.GetValue(notImported, "notImported", NonNullReason.HasDefault), IncludeAllMetadata = NullableHelper.GetValue(includeAllMetadata, "includeAllMetadata", NonNullReason.HasDefault) };
            }
            else
            {
                // With a token, every query parameter, including IncludeAllMetadata used below, is
                // rebuilt from the token itself.
                parameters = new GetCCContentListParameters(more);
            }
            ConnectorContentListSchema response = connectorContentRepository.GetContentList(
                 parameters, limit, pluginConfigurationRepository);

            // Unless full metadata is requested, plugin-specific metadata is removed from each
            // entry that has metadata; entries without metadata are left as they are.
            if (!parameters.IncludeAllMetadata)
            {
                foreach (ConnectorContentListEntrySchema entry in response.ContentEntries)
                {
                    if (entry.Details.Metadata != null)
                    {
                        entry.Details.Metadata.PluginSpecificMetadata = null;
                    }
                }
            }

            return response;
        }

        private bool HasNonDefaultValue(bool? p, bool defaultValue)
        {
            // Null counts as the default. Example: (true, false) gives true, while (null, false)
            // and (false, false) give false.
            return p != null && !p.Value.Equals(defaultValue);
        }

        private string SerializeConfiguration(object config)
        {
            return jsonConverter.SerializeToJSON(config);
        }

        public void ClearConnectorContentList(ExternalConfiguration configuration, string connectorId)
        {
            new ConnectorContentRepository(configuration).ClearContentList(connectorId);
        }
    }
}
