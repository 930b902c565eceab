/*
 * Sends the result of an import job to a configured URL, using the queue-and-retry handling in
 * PostbackQueueProcessor. SubmitTask creates a new processor and passes it one entry. ProcessEntry
 * looks up the job's result, converts it to the v1 model if the settings ask for that, and
 * serializes it as UTF-8 JSON. It then POSTs that JSON with the import headers, credentials taken
 * from the URL's user-info part, and webhook headers. ImportResultEntry carries the job id and the
 * package id, stored as a string, through the queue.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using TorsaNor.Engine.api.v2.Models;

using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.Engine.api.implementation
{
    public class ImportPostbackQueueProcessor : PostbackQueueProcessor
    {
        /// <summary>
        /// Static, so every instance's QueueDefinition returns the same definition. It stays null
        /// only if the MessageQueueDefinition constructor throws; if gauge registration fails, the
        /// failure is only logged and the definition remains set.
        /// </summary>
        private static MessageQueueDefinition queueDefinition;

        /// <summary>
        /// Runs before the first instance is created, so the field is already set when the base
        /// constructor reads QueueDefinition to look up the queues.
        /// </summary>
        static ImportPostbackQueueProcessor()
        {
            try
            {
                queueDefinition = new MessageQueueDefinition("ImportResults", typeof (ImportResultEntry));
                MetricsUtil.RegisterQueueSizeGauge(queueDefinition);
            }
            catch (Exception ex)
            {
                Logger.Warning("Error encountered creating import course queue gauge: ", ex);
            }
        }

        /// <summary>
        /// Each call builds its own instance, so each submitted entry gets its own processor and,
        /// in asynchronous mode, its own thread.
        /// </summary>
        public static void SubmitTask(MessageQueueEntry entry, bool synchronousRun)
        {
            var importPostbackProcessor = new ImportPostbackQueueProcessor();
            importPostbackProcessor.HandleSubmittedTask(entry, synchronousRun);
        }

        protected override void ProcessEntry(MessageQueueEntry mqe)
        {
            string username = null;
            string password = null;
            var importResultEntry = (ImportResultEntry) mqe;

            // The result is fetched when the entry is processed, so an entry retried from the
            // queue queries the job again rather than replaying a stored result.
            ImportJobResultSchema schema = ApiImport.CheckResult(importResultEntry.ExternalConfig,
                                                                    importResultEntry.ImportJobId);

            var settings = importResultEntry.ExternalConfig.Settings;

            // Only an explicit v1 setting triggers the conversion; any other version value sends
            // the schema object unchanged.
            var outputSchemaObject = (settings.ApiPostbackDataModelVersion != ApiVersion.v1)
                                         ? (object) schema
                                         : implementation.Conversion.ImportResultSchemaConversionHelper.ToV1(schema);

            var headers = Implementation.GetSendImportPostbackHeaders(importResultEntry.ExternalPackageId,
                                                                      importResultEntry.ExternalConfig,
                                                                      importResultEntry.ImportJobId);
            
            var body = Encoding.UTF8.GetBytes(jsonConverter.SerializeToJSON((outputSchemaObject)));
            
            // A null or malformed URL throws here. On the synchronous path, HandleSubmittedTask
            // catches that exception and queues the entry.
            var postBackUrl = new Uri(settings.ApiImportResultsPostBackUrl);
            if (!string.IsNullOrEmpty(postBackUrl.UserInfo))
            {
                // For user-info "bob:secret" this yields username "bob" and password "secret"; for
                // "bob" alone the password stays null.
                var up = postBackUrl.UserInfo.Split(':');
                username = up[0];
                password = up.Length > 1 ? up[1] : null;
            }

            // Get a context that stops when disposed, recording how long this whole operation took
            using (var _ = MetricsHelper.StartTimer("api_postback", "type", "import_results"))
            {
                // The timeout is converted from seconds to milliseconds, so 30 becomes 30000. The
                // URL is passed in full, user-info included.
                var parms = new HttpRequestParameters(
                    postBackUrl.ToString(),
                    settings.ApiPostbackTimeoutSeconds * 1000,
                    (System.Collections.IDictionary) headers,
                    username,
                    password)
                                {
                                    Method = "POST",
                                    Body = body,
                                    ContentType = "application/json"
                                };

                HttpUtilities.AddWebHookHeaders(importResultEntry.ExternalConfig, parms,
                                                WebHookType.ImportResult);

                // Any failure here propagates out of ProcessEntry, which is the signal the base
                // class uses to log the entry and queue it for retry.
                HttpUtilities.MakeLoggedRequest(parms, Logger);
            }

            Logger.DebugFormat("Posted import results for '{0}' posted to '{1}'", new ToStringWrapper(importResultEntry.MetaData),
                HttpUtilities.GetRedactedPath(settings.ApiImportResultsPostBackUrl));
        }

        public override MessageQueueDefinition QueueDefinition
        {
            get { return queueDefinition; }
        }
    }

    public class ImportResultEntry : MessageQueueEntry
    {
        public string ImportJobId { get; set; }
        public string SerializedExternalPackageId { get; set; }

        /// <summary>
        /// Excluded from JSON so that only the string form travels through the queue. Each get
        /// parses a fresh object from that string.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public ExternalPackageId ExternalPackageId
        {
            get
            {
                var epId = Implementation.GetExternalPackageIdObject();
                epId.ParseFromString(SerializedExternalPackageId, false, false);
                return epId;
            }
            set { SerializedExternalPackageId = value.PersistToString(false); }
        }

        /// <summary>
        /// Adds the job id and package id to the base metadata; this is what the debug log after a
        /// successful post prints.
        /// </summary>
        public override IDictionary<string, string> MetaData
        {
            get
            {
                var metaData = base.MetaData;
                metaData.Add("ImportJob", ImportJobId);
                metaData.Add("ExtPkgId", ExternalPackageId.PersistToString(false));
                return metaData;
            }
        }
    }
}
