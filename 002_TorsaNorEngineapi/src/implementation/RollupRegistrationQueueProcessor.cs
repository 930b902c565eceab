/*
 * Posts a registration's rollup report to a configured URL, using the shared postback queue
 * handling. ProcessEntry rebuilds the registration id and external configuration from their stored
 * strings, then reads the registration's settings. If no rollup URL is set, it returns quietly.
 * Otherwise it maps the format setting to a report level and builds a v1 or current report, which
 * it serializes to JSON. It then POSTs the JSON as is, or wraps it with credentials in a
 * form-encoded body when the auth type is "form". Exceptions, including an unknown format,
 * propagate to the base class's retry handling.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

using TorsaNor.ScormContentPlayer.Logic;
using static TorsaNor.ScormContentPlayer.Logic.Integration;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.RecordingMetrics;
using TorsaNor.ScormContentPlayer.Util.Metrics;

namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// Carries the registration id as a string; the configuration travels in the base entry's
    /// serialized form.
    /// </summary>
    public class RollupRegistrationQueueEntry : MessageQueueEntry
    {
        public string ExternalRegistrationId { get; set; }

        public override IDictionary<string, string> MetaData
        {
            get
            {
                var metaData = base.MetaData;
                metaData.Add("ExtRegId", ExternalRegistrationId);
                return metaData;
            }
        }
    }

    public class RollupRegistrationQueueProcessor : PostbackQueueProcessor
    {
        /// <summary>
        /// Static and shared by all instances. It stays null only if the MessageQueueDefinition
        /// constructor throws.
        /// </summary>
        private static MessageQueueDefinition queueDefinition;


        static RollupRegistrationQueueProcessor()
        {
            try
            {
                queueDefinition = new MessageQueueDefinition("RollupReg", typeof (RollupRegistrationQueueEntry));
                MetricsUtil.RegisterQueueSizeGauge(queueDefinition);
            }
            catch (Exception ex)
            {
                Logger.Error("Error encountered creating rollup queue gauge: ", ex);
            }
        }

        /// <summary>
        /// Creates a new processor per call, as the import processor does.
        /// </summary>
        public static void SubmitTask(MessageQueueEntry entry, bool synchronousRun)
        {
            var rollupSubmittedTask = new RollupRegistrationQueueProcessor();
            rollupSubmittedTask.HandleSubmittedTask(entry, synchronousRun);
        }

        protected override void ProcessEntry(MessageQueueEntry mqe)
        {
            var queueEntry = (RollupRegistrationQueueEntry) mqe;

            var regId = Implementation.GetExternalRegistrationIdObject();
            regId.ParseFromString(queueEntry.ExternalRegistrationId);
            var extConfig = Implementation.GetExternalConfigurationObject();
            // The configuration used for settings and reports is parsed from
            // SerializedExternalConfig, while the webhook headers below use
            // queueEntry.ExternalConfig.
            extConfig.ParseFromString(queueEntry.SerializedExternalConfig);

            var regSettings = regId.GetSettings(extConfig);

            // Returning without throwing means the base class treats a missing URL as success and
            // acks the entry.
            if (string.IsNullOrEmpty(regSettings.ApiRollupRegistrationPostBackUrl))
            {
                return;
            }

            ReportFormatValue reportFormat;

            // The match ignores case: "Activity" gives ACTIVITY_SUMMARY, "summary" or "course"
            // gives COURSE_SUMMARY, and "full" gives FULL_DETAIL. A null format throws at
            // ToLowerInvariant.
            if (regSettings.ApiRollupRegistrationFormat.ToLowerInvariant().Equals("activity"))
            {
                reportFormat = ReportFormatValue.ACTIVITY_SUMMARY;
            }
            else if (regSettings.ApiRollupRegistrationFormat.ToLowerInvariant().Equals("summary") ||
                     regSettings.ApiRollupRegistrationFormat.ToLowerInvariant().Equals("course"))
            {
                reportFormat = ReportFormatValue.COURSE_SUMMARY;
            }
            else if (regSettings.ApiRollupRegistrationFormat.ToLowerInvariant().Equals("full"))
            {
                reportFormat = ReportFormatValue.FULL_DETAIL;
            }
            else
            {
                // An unrecognized format fails the entry, so it is logged and nacked or queued
                // like any other failure.
                throw new Exception("Unexpected value for ApiRollupRegistrationFormat : " +
                                    regSettings.ApiRollupRegistrationFormat);
            }

            // Only v1 selects the v1 reporter; any other version uses the current one.
            var regReport = (regSettings.ApiPostbackDataModelVersion == ApiVersion.v1)
                                ? (object)ApiRegistrationReporterV1.GetRegistrationReport(regId, extConfig, reportFormat)
                                : ApiRegistrationReporter.GetRegistrationReport(regId, extConfig, reportFormat);

            var regReportJson = jsonConverter.SerializeToJSON(regReport);

            // Headers are computed from the JSON string before any form-encoding replaces it.
            var headers = Implementation.GetSendRollupRegistrationHeaders(regId, extConfig, regReportJson);
            var contentType = "application/json";

            var username = regSettings.ApiRollupRegistrationAuthUser;
            var password = regSettings.ApiRollupRegistrationAuthPassword;

            // Form mode puts the credentials in the body as well. With user "a b" and password
            // "p&q" the body starts "username=a+b&password=p%26q&data=" followed by the encoded
            // JSON.
            if (regSettings.ApiRollupRegistrationAuthType.ToLowerInvariant().Equals("form"))
            {
                contentType = "application/x-www-form-urlencoded";
                regReportJson = "username=" + HttpUtility.UrlEncode(username) + "&password=" +
                                HttpUtility.UrlEncode(password) +
                                "&data=" + HttpUtility.UrlEncode(regReportJson);
            }

            using (MetricsHelper.StartTimer("api_postback", "type", "reg_rollup"))
            {
                // The credentials are also passed to the request in both modes, and the timeout is
                // converted from seconds to milliseconds.
                var parms = new HttpRequestParameters(regSettings.ApiRollupRegistrationPostBackUrl,
                                                      regSettings.ApiPostbackTimeoutSeconds * 1000,
                                                      (System.Collections.IDictionary) headers,
                                                      username,
                                                      password)
                                {
                                    Method = "POST",
                                    Body = Encoding.UTF8.GetBytes(regReportJson),
                                    ContentType = contentType
                                };

                HttpUtilities.AddWebHookHeaders(queueEntry.ExternalConfig, parms, WebHookType.RollupRegistration);
                HttpUtilities.MakeLoggedRequest(parms, Logger);
            }

            // Logged at Info level, only after the request returns without throwing, with the
            // URL's path redacted.
            Logger.InfoFormat("RollupRegistration for registration '{0}' posted to '{1}'",
                              queueEntry.ExternalRegistrationId,
                              HttpUtilities.GetRedactedPath(regSettings.ApiRollupRegistrationPostBackUrl));
        }

        public override MessageQueueDefinition QueueDefinition
        {
            get { return queueDefinition; }
        }
    }
}
