/*
 * Runs a background job that pulls updated content listings from one connector or from every
 * configured content connector, and records progress under a job id in an expiring object store.
 * DoRun first adds a SUBMITTED entry for each connector. It then refreshes the connectors one at a
 * time, marking each RUNNING. The per-connector refresh pages through FindContent, saves each page
 * of items, and re-stores the overall result before each page, so CheckResult can poll progress. A
 * failure marks only that connector's entry ERROR, and a per-connector timestamp limits the next
 * refresh to newer changes.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;

namespace TorsaNor.Engine.api.implementation {
    public class ConnectorContentRefresh : AbstractRunnable {
        private const string refreshPrefix = "ConnectorContentRefresh/";
        /// <summary>
        /// Seven days in seconds (7 × 24 × 3600); stored job results expire this long after their
        /// latest write.
        /// </summary>
        private const int secondsInWeek = 604800;
        private static ILogger logger = LoggingFacade.GetLogger(typeof(ConnectorContentRefresh));
        private static JsonConverter jsonConverter = new JsonConverter(new JsonConverterConfiguration() {TypeConverters = { new OffsetDateTimeConverter(typeof(NodaTime.ZonedDateTime)) }});  // need this to deserialize into RefreshConnectorResultListSchema, which uses ZonedDateTime type

        /// <summary>
        /// A fresh GUID per job instance; it forms the storage key suffix, and callers pass it to
        /// CheckResult to poll.
        /// </summary>
        public string Id { get; private set; }

        private ExternalConfiguration extConfig;
        private string singleConnectorId;

        /// <summary>
        /// A null or empty connectorId makes the job cover every configured content connector.
        /// </summary>
        public ConnectorContentRefresh(ExternalConfiguration externalConfig, string connectorId) {
            this.singleConnectorId = connectorId;
            this.extConfig = externalConfig;
            this.Id = System.Guid.NewGuid().ToString();
        }
        
        public override void DoRun() {
            RefreshConnectorResultListSchema resultObject = new RefreshConnectorResultListSchema();
            resultObject.Results = new List<RefreshConnectorResultSchema>();
            PluginConfigurationRepository repo = new PluginConfigurationRepository(extConfig);

            // one resultEntry will be added for each connector that will be refreshed
            RefreshConnectorResultSchema resultEntry;
            PluginInstanceContainer pluginInstanceContainer;
            // Entries for all connectors are created before any refresh starts, so a poll during
            // the run lists every connector, not only those already processed. An exception while
            // loading a plugin here escapes DoRun before anything is stored.
            foreach (string connectorId in GetConfigurationIdsForJob()) {
                resultEntry = new RefreshConnectorResultSchema();
                resultEntry.ConnectorId = connectorId;
                pluginInstanceContainer = EnginePluginManager.GetPluginInstanceContainer<IContentConnector>(typeof(IContentConnector), repo, connectorId, extConfig);
                resultEntry.ConnectorPluginName = pluginInstanceContainer.Plugin.GetPluginName();
                EnumUtilities.SetEnum(resultEntry, "RefreshStatus", "SUBMITTED");

                resultObject.Results.Add(resultEntry);
            }

            // process each connector, once all entries are in the resultObject
            foreach (string connectorId in GetConfigurationIdsForJob()) {
                // The id list is built again here, and each entry is looked up by connector id
                // from the list built in the first loop.
                resultEntry = FindResultEntry(resultObject, connectorId);
                EnumUtilities.SetEnum(resultEntry, "RefreshStatus", "RUNNING");
                try {
                    RefreshConnectorContentListForConnector(connectorId, resultEntry, resultObject);
                } catch (Exception ex) {
                    EnumUtilities.SetEnum(resultEntry, "RefreshStatus", "ERROR");
                    resultEntry.Message = ex.Message;
                    logger.Info(string.Format("Connector content refresh of connector {0} failed:  {1}", connectorId, ex.Message), ex);
                }
            }

            // finally, store the results
            StoreResult(extConfig, Id, resultObject);
        }

        /// <summary>
        /// Linear scan over the entries; it throws InvalidOperationException if no entry has the
        /// given id.
        /// </summary>
        private RefreshConnectorResultSchema FindResultEntry(RefreshConnectorResultListSchema results, string connectorId) {
            foreach (RefreshConnectorResultSchema resultEntry in results.Results) {
                if (resultEntry.ConnectorId == connectorId)
                    return resultEntry;
            }
            throw new InvalidOperationException("Result entry not found for connector ID: " + connectorId);
        }

        /// <summary>
        /// A single id is returned as given, without checking that it is configured. If no
        /// connectors are configured, the list is empty and the job stores an empty result.
        /// </summary>
        private IList<string> GetConfigurationIdsForJob() {
            IList<string> connectorIds = new List<string>();
            if (!string.IsNullOrEmpty(this.singleConnectorId)) {
                connectorIds.Add(this.singleConnectorId);
                return connectorIds;
            }

            // make list of all connector IDs
            PluginConfigurationRepository repo = new PluginConfigurationRepository(extConfig);
            IList<PluginConfiguration> pluginConfigList = repo.GetPluginConfigurationList(typeof(IContentConnector));
            foreach (PluginConfiguration pConfig in pluginConfigList) {
                connectorIds.Add(pConfig.ConfigurationId);
            }

            // return list
            return connectorIds;
        }

        /// <summary>
        /// Reads from the same store that StoreResult chooses for the same configuration. It throws
        /// NotFoundException when the key is absent, for example after the one-week expiry.
        /// </summary>
        public static RefreshConnectorResultListSchema CheckResult(ExternalConfiguration cfg, string refreshJobId) {
            IExpirableObjectStore store = GetSystemOrTenantStore(cfg);
            string jsonResult = (string)((IObjectStore)store).get(refreshPrefix + refreshJobId);
            if (jsonResult == null)
                throw new NotFoundException("Refresh Job: " + refreshJobId + " was not found");

            return (RefreshConnectorResultListSchema) jsonConverter.DeserializeJSON(jsonResult, typeof(RefreshConnectorResultListSchema));
        }

        private static void StoreResult(ExternalConfiguration cfg, string refreshJobId, RefreshConnectorResultListSchema result) {
            string jsonResult = jsonConverter.SerializeToJSON(result);

            IExpirableObjectStore store = GetSystemOrTenantStore(cfg);
            store.set(refreshPrefix + refreshJobId, secondsInWeek, jsonResult);
        }

        private void RefreshConnectorContentListForConnector(string connectorId, RefreshConnectorResultSchema connectorResult, RefreshConnectorResultListSchema overallResult) {
            PluginConfigurationRepository repo = new PluginConfigurationRepository(extConfig);
            IObjectStore store = repo.GetPluginObjectStore(connectorId);
            // Key of the per-connector timestamp of the last fully successful refresh, kept in
            // that plugin's own object store.
            string lastUpdated = "CCListLastUpdate_" + connectorId;

            ConnectorContentRepository dataAccess = new ConnectorContentRepository(extConfig);
            IContentConnector connector = EnginePluginManager.GetPluginInstance<IContentConnector>(typeof(IContentConnector), repo, connectorId, extConfig);

            // the connector object is not thread-safe, so acquire a lock to prevent other threads from using it at the
            // same time
            lock (connector) {
                FindContentResponse result = null;
                // Reset before paging, so the count reflects only this run.
                connectorResult.UpdatedItems = 0;
                FindContentRequest newSearch = new FindContentRequest(SwaggerDateHelper.GetApiDateTime((string) store.get(lastUpdated)));
                // The start time is captured before the first page. Content changed while paging
                // is then requested again on the next run rather than skipped.
                string refreshStartTime = SwaggerDateHelper.GetIsoDateTime(SwaggerDateHelper.GetApiDateTimeFromUtc(DateTime.UtcNow));
                // At least one FindContent call is made; the loop continues while the connector
                // returns a non-empty MoreToken, which is fed back into the next request.
                do {
                    // store in progress result so it can be polled for details
                    StoreResult(extConfig, Id, overallResult);

                    result = connector.FindContent(newSearch);
                    dataAccess.AddUpdateContent(result.Items, connectorId);
                    connectorResult.UpdatedItems += result.Items.Count;
                    newSearch.MoreToken = result.MoreToken;
                } while (!String.IsNullOrEmpty(result.MoreToken));
                // Written only after every page succeeds; if any page throws, the next refresh
                // again searches from the previous timestamp.
                store.set(lastUpdated, refreshStartTime);
                EnumUtilities.SetEnum(connectorResult, "RefreshStatus", "COMPLETE");
            }
        }
        
        /// <summary>
        /// A null configuration selects the system-wide store; otherwise the SCORM object store for
        /// that configuration is used.
        /// </summary>
        private static IExpirableObjectStore GetSystemOrTenantStore(ExternalConfiguration cfg) {
            if (cfg == null)
                return ExpirableObjectStoreFactory.GetSystemObjectStore();
            return ExpirableObjectStoreFactory.GetScormObjectStore(cfg);
        }
    }
}
