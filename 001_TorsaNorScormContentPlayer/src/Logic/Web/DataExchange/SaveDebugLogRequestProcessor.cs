/*
 * Handles a request to store a player debug log. Process reads the registration, configuration,
 * packageId and log values and parses the configuration, plus the registration when present, into
 * instance fields. It then either writes the log to the tenant's configured file store or posts it
 * to a remote log service, and returns a message. ShouldSaveToFileStore and both save methods read
 * fields that only Process sets, so they work only after Process has run, and an instance holds
 * the state of a single request.
 */
using System;
using System.Web;

using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.Web.DataExchange
{
    public class SaveDebugLogRequestProcessor
    {
        private string logId;
        private string regId;
        private string packageId;
        private string config;
        private string logDataString;
        private IStreamingFileStore fileStore;
        private ExternalConfiguration exCfg;
        private ExternalRegistrationId exReg;
        private ITenantSettings tenantSettings;

        /// <summary>
        /// The log text comes from the "log" parameter when that is non-empty, otherwise from the
        /// raw request body.
        /// </summary>
        public string Process(HttpRequest Request)
        {
            regId = HttpUtil.GetParamValue(Request, "registration");
            config = HttpUtil.GetParamValue(Request, "configuration");
            packageId = HttpUtil.GetParamValue(Request, "packageId");
            
            // The configuration value is parsed as received; its Settings then decide where the
            // log is stored.
            exCfg = Integration.Implementation.GetExternalConfigurationObject();
            exCfg.ParseFromString(config);

            if (!String.IsNullOrEmpty(regId))
            {
                exReg = Integration.Implementation.GetExternalRegistrationIdObject();
                exReg.ParseFromString(regId);
            }

            tenantSettings = exCfg.Settings;
            
            var logDataParam = HttpUtil.GetParamValue(Request, "log");
            if (string.IsNullOrEmpty(logDataParam))
            {
                logDataString = HttpUtil.GetRequestBody(Request, 0L);
            }
            else
            {
                logDataString = logDataParam;
            }

            // Local time to the second, with underscores between the time fields; the file-store
            // path adds ".json" to it.
            logId = DateTime.Now.ToString("yyyy-MM-dd-HH_mm_ss");

            if (ShouldSaveToFileStore)
            {
                logId += ".json";
                return SaveToFileStore();
            }
            else
            {
                return SendToCloud(Request);
            }
        }
        
        private string SaveToFileStore()
        {
            string fileLocation = tenantSettings.PlayerDebugLogsStorageLocation;
           
            string filePath;

            if (string.IsNullOrEmpty(regId))
            {
                // Without a registration the folder is named after packageId; with one, after the
                // SCORM registration id resolved from the external ids.
                filePath = "Package-" + packageId + "-DebugLogs";
            }
            else
            {
                filePath = "ScormRegistration-" + Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(exReg, exCfg) + "-DebugLogs";
            }

            // Rejects '/' and '\' in the folder name, so an id such as "a/b" cannot make the store
            // use a different folder.
            if (filePath.IndexOfAny(new[] { '/', '\\' }) >= 0)
            {
                throw new ArgumentException("Debug log folder name must not contain path separators: " + filePath);
            }

            // The folder name goes to CreateFileStore together with the configured location and
            // the name of the setting that supplied it.
            fileStore = new ToLowerFileStoreWrapper(ConfigurableImplementations.CreateFileStore(
                                        fileLocation, 
                                        "PlayerDebugLogsStorageLocation",
                                        filePath));

            // logId becomes the file name inside that folder, and the log text is written as a
            // stream.
            fileStore.CopyStream(logId, StreamUtil.GetStringAsStream(logDataString));

            return "Log " + filePath + "/" + logId + " successfully saved to file system.";
        }
        
        private string SendToCloud(HttpRequest Request)
        {
            string message = "";
            var cloudHeaders = new System.Collections.Generic.Dictionary<string, string>();
            // The referer of the incoming request is passed on as a header.
            cloudHeaders.Add("referer", HttpUtil.GetReferer(Request));

            var url = "https://debuglogs.example/EngineWebServices/logs/?registration=" + System.Web.HttpUtility.UrlEncode(regId);

            // The log is HTML-decoded before UTF-8 encoding, so an entity such as &lt; is sent as
            // '<'.
            var query = System.Text.Encoding.UTF8.GetBytes(HtmlDecodedLogDataString);
            InputStream stream = HttpUtilities.MakeWebPostRequest(url, 10000, cloudHeaders, "", "", query, "application/xml");

            var result = new System.IO.StreamReader(stream).ReadToEnd();
            // The service must reply with a URL; a reply that does not start with "http" (ignoring
            // case) is thrown as a failure.
            if (!result.ToLowerInvariant().StartsWith("http") && !result.ToLowerInvariant().StartsWith("https"))
            {
                throw new InvalidOperationException("Server did not return http-based URL; returned: " + result);
            }

            // The returned URL is attribute-encoded before it goes into both the href and the link
            // text of the HTML message.
            var escapedResult = HttpUtility.HtmlAttributeEncode(result);
            message = "Log successfully saved and available for viewing at <br /><a target='_blank' href='" + escapedResult + "'>" + escapedResult + "</a>";

            return message;
        }

        public string HtmlDecodedLogDataString
        {
            get
            {
                return HttpUtility.HtmlDecode(logDataString);
            }
        }

        /// <summary>
        /// Reads tenantSettings set in Process; reading it before Process has run throws
        /// NullReferenceException.
        /// </summary>
        public bool ShouldSaveToFileStore
        {
            get
            {
                return tenantSettings.IsPlayerDebugLogsStorageLocationProvided;
            }
        }
    }
}
