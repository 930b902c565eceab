using System;
using System.Collections.Generic;
using System.Threading;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.v2.Models;

/*
 * A note about UTC time:  Some External content connector plugins may have no language option but listen only to the 
 * datetime they are searching from.  If the user only wants content updated since a certain date, the engine will
 * send this in utc time normally.  A @Language value would go along with a time zone offset to support timezone aware
 * search contexts.  It is hoped that all engine users will handle timezone awareness in search for newly modified content.
 */

namespace TorsaNor.Engine.api.implementation {
    /// <summary>
    /// Searches connectors in parallel within a total time limit, merges their entries, and returns
    /// a signed token carrying per-connector continuation tokens together with the original
    /// criteria.
    /// </summary>
    public class ConnectorContentRemoteSearch {
        private static ILogger logger = LoggingFacade.GetLogger(typeof(ConnectorContentRemoteSearch));
        private const string SearchKey = "s";
        private const string LanguageKey = "l";
        private const string SinceKey = "dt";
        // Drawn at random once per process, so only this process can build a token that validates.
        private static byte[] secret = System.Text.Encoding.UTF8.GetBytes(CommonFunctions.GetCryptoRandomString(32));

        public static ConnectorContentListSchema Search(ConnectorContentSearchSchema searchInfo, ExternalConfiguration configuration) {
            IList<ConnectorContentRemoteSearchTask> searchTasks = PrepareSearchTasks(searchInfo, configuration);
            RunSearchTasks(searchTasks);
            return BuildSearchResults(searchTasks, searchInfo);
        }

        /// <summary>
        /// Without a more token every connector gets the same request. With one, each connector
        /// gets the request rebuilt from the token, and connectors missing from the token are
        /// skipped.
        /// </summary>
        private static IList<ConnectorContentRemoteSearchTask> PrepareSearchTasks(ConnectorContentSearchSchema overallSearchRequest, ExternalConfiguration configuration) {
            if (overallSearchRequest == null)
                throw new ArgumentNullException("searchInfo", "SearchInfo is required.");

            List<ConnectorContentRemoteSearchTask> searchTasks = new List<ConnectorContentRemoteSearchTask>();
            ConnectorContentSearchSchema connectorSearchRequest;

            // one search task will be created for each connector specified
            IList<string> connectorIdList = GetSearchIds(overallSearchRequest.ConnectorId, configuration);
            foreach (string connectorId in connectorIdList) {
                connectorSearchRequest = null;

                // get the connector request from the search request
                // 1.  If this is an initial search, pass through all criteria
                // 2.  If this is a refinement (with a "more" token), parse the token
                //     (containing per-connector request details) to pass to the right connector
                if (string.IsNullOrEmpty(overallSearchRequest.More)) {
                    connectorSearchRequest = overallSearchRequest;
                } else {
                    // Criteria must come only from the token when continuing; a context whose
                    // Language is set, or a Search or Since value, makes this throw.
                    if ((overallSearchRequest.Context != null && !string.IsNullOrEmpty(overallSearchRequest.Context.Language)) ||
                        (!string.IsNullOrEmpty(overallSearchRequest.Search) || overallSearchRequest.Since.HasValue))
                        // search fields are duplicate of context fields for this API
                        throw new ArgumentException("A more token and other search parameters were both provided, if continuing a search just include the more token with no other criteria.");
                    connectorSearchRequest = ParseTokenForConnectorId(overallSearchRequest.More, connectorId);
                }
                if (connectorSearchRequest != null) {
                    // create threaded tasks, one for each connector
                    ConnectorContentRemoteSearchTask searchTask = new ConnectorContentRemoteSearchTask(connectorId, connectorSearchRequest, configuration);
                    searchTasks.Add(searchTask);
                }
            }
            return searchTasks;
        }

        /// <summary>
        /// Starts one thread per task, then waits for all of them to share a single deadline;
        /// threads still running after it are left running and their results are ignored.
        /// </summary>
        private static void RunSearchTasks(IList<ConnectorContentRemoteSearchTask> searchTasks) {
            // this array will store all threads so we can wait on only those threads in case the total time is exceeded
            IDictionary<string, Thread> threads = new Dictionary<string, Thread>();
            ISystemSettings settings = ConfigurationManager.GetSystemSettings();

            foreach (ConnectorContentRemoteSearchTask searchTask in searchTasks) {
                // start all jobs and add to the threads array
                Thread t = ThreadUtil.Create(searchTask);
                t.Start();
                // Dictionary.Add throws on a duplicate connector ID, after that task's thread has
                // already started.
                threads.Add(searchTask.ConnectorId, t);
            }
            // Join the total search time is still limited to the specified max ms time they want to wait
            long endTimeMS = DateUtil.MillisecondsSinceEpoch + settings.ContentConnectorRemoteSearchTimeoutMS;

            foreach (string connectorId in threads.Keys) {
                // Each join gets only the time left; for example, with a 5000 ms limit and 3000 ms
                // spent on the first join, the next one waits at most 2000 ms.
                long waitMS = endTimeMS - DateUtil.MillisecondsSinceEpoch;
                if (waitMS <= 0) break;
                // for the remaining threads still to join, wait for what is left
                threads[connectorId].Join((int) waitMS);
            }
        }

        /// <summary>
        /// Only tasks that have finished and found entries contribute entries and a more token;
        /// timed-out tasks are logged and dropped.
        /// </summary>
        private static ConnectorContentListSchema BuildSearchResults(IList<ConnectorContentRemoteSearchTask> searchTasks, ConnectorContentSearchSchema originalSearch) {
            ConnectorContentListSchema overallResult = new ConnectorContentListSchema();
            overallResult.ContentEntries = new List<ConnectorContentListEntrySchema>();

            // a mapping of connector ID to in-connector "more" token
            IDictionary<string, string> moreParts = new Dictionary<string, string>();

            // go through each task and collect its results and "more token" if any
            foreach (ConnectorContentRemoteSearchTask task in searchTasks) {
                // be sure to check the task has finished, as it could still be running
                // after the timeout.
                if (!task.Running && task.ResultEntries.Count > 0) {
                    // lock the entries while reading them
                    lock (task.ResultEntries) {
                        foreach (ConnectorContentListEntrySchema resultEntry in task.ResultEntries) {
                            overallResult.ContentEntries.Add(resultEntry);
                        }
                        // each result can have a different "more token" that we'll pass back on the next search request
                        if (!string.IsNullOrEmpty(task.ResultMore)) {
                            moreParts.Add(task.ConnectorId, task.ResultMore);
                        }
                    }
                } else {
                    // A connector that finished with no entries adds nothing to the token, so
                    // continuing the search will no longer query it.
                    if (task.Running) logger.Info(string.Format("Search with connector {0} timed out", task.ConnectorId));
                }
            }
            // build a "more" token
            overallResult.More = BuildToken(moreParts, originalSearch);

            // if only one plugin and the search failed, throw the exception
            if (searchTasks.Count == 1 && searchTasks[0].Error != null)
                throw new Exception("Exception occurred during remote content search: " + searchTasks[0].Error.Message, searchTasks[0].Error);

            return overallResult;
        }

        private static IList<string> GetSearchIds(string singleConnectorId, ExternalConfiguration extConfig) {
            IList<string> connectorIds = new List<string>();
            if (!string.IsNullOrEmpty(singleConnectorId)) {
                connectorIds.Add(singleConnectorId);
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

        /* 'Search' the given more token for the given Connector ID, returning a new connector request
         * built from the token's details.
         * If the more token doesn't contain the connector ID then return null (ignore them).
         */

        private static ConnectorContentSearchSchema ParseTokenForConnectorId(string more, string connectorId) {
            // Throws if the token's HS256 signature does not check out against the secret.
            IDictionary<string, object> payload = JwtHS256Token.ParseAndValidate(more, secret);
            if (payload.ContainsKey(connectorId)) {
                ConnectorContentSearchSchema search = new ConnectorContentSearchSchema();
                search.More = (string) payload[connectorId];
                search.Context = new ConnectorContentSearchContextSchema();
                search.Context.Language = GetItemIfSet(LanguageKey, payload);
                search.Search = GetItemIfSet(SearchKey, payload);
                search.Since = SwaggerDateHelper.GetApiDateTime(GetItemIfSet(SinceKey, payload));
                return search;
            }
            return null;
        }

        /// <summary>
        /// Returns null when no connector has more results, which tells the caller the search is
        /// finished.
        /// </summary>
        private static string BuildToken(IDictionary<string, string> moreParts, ConnectorContentSearchSchema searchRequest) {

            if (moreParts == null || moreParts.Count == 0) {
                return null;
            }
            IDictionary<string, object> payload = new Dictionary<string, object>();

            // add all connector IDs included in the existing more token, so we'll get those back in future searches (as long as they still have content to return)
            // If the plugin fails it'll be removed from more token com time to time.
            foreach (string connector in moreParts.Keys) {
                payload[connector] = moreParts[connector];
            }
            //Add any search terms passed by the user so follow up searches are more specific.
            if(searchRequest.Context != null) {
                AddItemIfSet(LanguageKey, searchRequest.Context.Language, payload);
            }
            AddItemIfSet(SearchKey, searchRequest.Search, payload);
            AddItemIfSet(SinceKey, SwaggerDateHelper.GetIsoDateTime(searchRequest.Since), payload);

            return JwtHS256Token.Build(payload, secret);
        }
        private static void AddItemIfSet(string key, string value, IDictionary<string, object> payload) {
            if(!string.IsNullOrEmpty(value)) {
                payload[key] = value;
            }
        }
        /// <summary>
        /// Returns null when the key is absent; a value that is not a string throws on the cast.
        /// </summary>
        private static string GetItemIfSet(string key, IDictionary<string, object> payload) {
            object value = null;
            payload.TryGetValue(key, out value);
            return (string)value;

        }
    }

    /// <summary>
    /// Runs one connector's search on its own thread. Running, ResultEntries, ResultMore and Error
    /// are read by the coordinating thread.
    /// </summary>
    public class ConnectorContentRemoteSearchTask : AbstractRunnable {
        private static ILogger logger = LoggingFacade.GetLogger(typeof(ConnectorContentRemoteSearchTask));

        public string ConnectorId { get; private set; }
        public List<ConnectorContentListEntrySchema> ResultEntries { get; private set; }
        public Exception Error { get; private set; }
        public string ResultMore { get; private set; }

        private ConnectorContentSearchSchema searchInfo;
        private ExternalConfiguration extConfig;

        public ConnectorContentRemoteSearchTask(string connectorId, ConnectorContentSearchSchema searchInfo, ExternalConfiguration extConfig) {
            this.ResultEntries = new List<ConnectorContentListEntrySchema>();
            this.searchInfo = searchInfo;
            this.extConfig = extConfig;
            this.ConnectorId = connectorId;
        }

        public override void DoRun() {
            try {
                PluginConfigurationRepository repo = new PluginConfigurationRepository(extConfig);
                PluginInstanceContainer connectorContainer = EnginePluginManager.GetPluginInstanceContainer<IContentConnector>(typeof(IContentConnector), repo, ConnectorId, extConfig);
                String connectorType = EnginePluginManager.GetPluginShorthandType(connectorContainer.Plugin.GetType());
                IContentConnector connector = (IContentConnector)connectorContainer.Instance;
                FindContentResponse searchResult = connector.FindContent(new FindContentRequest(searchInfo));
                // Entries and the more token are written under the same lock the reader takes, so
                // a reader never sees a half-filled list.
                lock (ResultEntries) {
                    foreach (ContentConnectorContentItem plugInResult in searchResult.Items) {
                        ConnectorContentListEntrySchema resultEntry = new ConnectorContentListEntrySchema();
                        resultEntry.ConnectorId = ConnectorId;
                        resultEntry.ConnectorType = connectorType;
                        resultEntry.Details = plugInResult.Item;
                        ResultEntries.Add(resultEntry);
                    }
                    ResultMore = searchResult.MoreToken;
                }
            } catch (Exception ex) {
                logger.Info(string.Format("Failed to search remote content for connector: {0} error was: {1}", ConnectorId, ex.Message), ex);
                // Stores the exception here rather than rethrowing it, so one connector's failure
                // cannot end the thread with an error; the coordinator decides whether to raise
                // it.
                Error = ex;
            }
        }
    }
}
