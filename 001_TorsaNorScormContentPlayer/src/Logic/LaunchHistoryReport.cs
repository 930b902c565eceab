/*
 * Answers launch history report requests over HTTP: it checks that the caller may use this report,
 * reads the configuration, package, registration and action parameters, and dispatches on the
 * action. Only the action "getlaunchinfoxml" is supported; it returns an XML document that joins
 * the stored history log of one launch with the registration status on exit and the status left by
 * the previous launch. Every exception is logged and answered with status 500.
 */
using System;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Util;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Api;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic {
	public class LaunchHistoryReport {

		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LaunchHistoryReport));

		/// <summary>
		/// Entry point: DoProcess does the work, and any exception it throws, including the
		/// missing-launch exception from GetLaunchInfoXml, is logged and returned as a 500 response
		/// containing the exception text.
		/// </summary>
		public static void Process(HttpRequest request, HttpResponse response) {
            try {
                DoProcess(request, response);
            } catch (Exception e) {
                Logger.Error("Error processing Launch History request", e);
                HttpUtilities.RespondWithStatus(response, 500, "Error processing Launch History request: " + e);
            }
        }

        private static void DoProcess(HttpRequest request, HttpResponse response) {
            // On refusal VerifyAllowedElseEnd has already written a 403 and ended the response, so
            // nothing more is written here.
            if (!RequestAuthenticator.VerifyAllowedElseEnd(request, response, SecureMethod.LAUNCH_HISTORY_REPORT)) {
                return;
            }

			ParameterHelper parameters = new HttpParameterHelper(request);

            //get externalConfig passed in as parameter
            String externalConfigStringId = parameters.GetParamValue(HttpParameters.CONFIGURATION);
            
            // Without a configuration parameter the object keeps whatever state the integration
            // gives it, and that state is what builds the data helper later.
            ExternalConfiguration externalConfig = Integration.Implementation.GetExternalConfigurationObject();
            
            if (externalConfigStringId != null) {
                externalConfig.ParseFromString(externalConfigStringId);
            }

			// now get the package passed as parameter
			String packageStringId = parameters.GetParamValue(HttpParameters.PACKAGE);
            
            ExternalPackageId externalPackageId = Integration.Implementation.GetExternalPackageIdObject();

            // if package parmeters not sent, the report call is for all package. Else only for single package.
            if (packageStringId != null) {
                externalPackageId.ParseFromString(packageStringId);
            }

            //get registration passed as parameter
            String registrationStringId = parameters.GetParamValue(HttpParameters.REGISTRATION);

            ExternalRegistrationId externalRegistrationId = Integration.Implementation.GetExternalRegistrationIdObject();

            // if registration parameters not sent, the report call is for all registrations. Else only for single registration.
            if (registrationStringId != null) {
                externalRegistrationId.ParseFromString(registrationStringId);
            }

            // Get the action we're supposed to take
            String action = parameters.GetParamValue(HttpParameters.ACTION);

            // A missing or empty action is rejected with 500 before any dispatch.
            if (String.IsNullOrEmpty(action)) {
				HttpUtilities.RespondWithStatus(response, 500, "error: Action parameter is required.");
                return;
            }

            // Lower-casing with the invariant culture lets "GetLaunchInfoXml" and
            // "getlaunchinfoxml" both match the case below.
            string lowerCaseAction = action.ToLowerInvariant();
            switch (lowerCaseAction) {
                case "getlaunchinfoxml":
                    // get the launch id
                    String launch_id = HttpUtility.HtmlEncode(parameters.GetParamValue(HttpParameters.LAUNCH_ID));

                    // The launch id, HTML-encoded on the previous line, is used both as the query
                    // parameter and as the launch_history_id attribute.
                    XmlDocument launch_info = GetLaunchInfoXml(launch_id, externalConfig);
                    HttpUtil.RespondWithXml(response, launch_info.OuterXml);
                    break;
                default:
                    // The unknown action is HTML-encoded before it is echoed back in the error
                    // text.
                    HttpUtilities.RespondWithStatus(response, 500, "error: Sorry, " + HttpUtility.HtmlEncode(action) + " is not supported.");
                    break;
            }
        }

        /// <summary>
        /// Builds a LaunchInfo root with launch_history_id and clean_termination attributes and up
        /// to three children: the imported history log and a RegistrationStatusOnExit element, both
        /// only when the log is non-empty, and always a RegistrationStatusOnEntry element. Two
        /// queries run with the same parameter list; the first must return a row or the method
        /// throws.
        /// </summary>
        private static XmlDocument GetLaunchInfoXml(String launch_id, ExternalConfiguration externalConfig) {
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            XmlDocument combo_doc = new XmlDocument();
            XmlElement launch_info_root = combo_doc.CreateElement("LaunchInfo");
            launch_info_root.SetAttribute("launch_history_id", launch_id);

            //Create base ScormCoreParams for this operation
            ArrayList scormParameters = new ArrayList();
            // Both queries below reference the tenant and the launch id, so this one parameter
            // list is shared by both calls.
            scormParameters.Add(new EngineSPParam("@launch_history_id", launch_id));
            scormParameters.Add(new EngineSPParam("engine_tenant_id", externalConfig.EngineTenant.Id));
            
            // get the completion, satisfaction, and history log
            String query =
                @"SELECT completion, satisfaction, measure_status, normalized_measure, experienced_duration_tracked, history_log, exit_time 
								FROM " + schemaPrefix +
                @"ScormLaunchHistory
								WHERE engine_tenant_id = @engine_tenant_id AND launch_history_id = @launch_history_id";

            DbRow[] rows = dataHelper.ExecuteSQLReturnDbRows(query, scormParameters);

            // No matching row means the launch does not exist for this tenant; the exception
            // surfaces as a 500 through Process.
            if (rows.Length == 0) {
                throw new ScormContentPlayerApplicationException("No launch information found for launch id " + launch_id);
            }

            // A launch counts as cleanly terminated when exit_time holds a real value rather than
            // the null-date sentinel.
            launch_info_root.SetAttribute("clean_termination", rows[0].GetNullableDateTime("exit_time") != Constants.NullDateTime ? "true" : "false");

            // The history log is decoded only when the integration reports that persistence uses
            // the Latin character set; otherwise it is used as stored.
            bool isHistroyLogEncodedInLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);
            string decodedHistoryLog = isHistroyLogEncodedInLatinCharSet ? CommonFunctions.DecodeFromLatinCharSet(rows[0].GetNullableString("history_log")) : rows[0].GetNullableString("history_log");

            // The decoded value is tested for emptiness and the XML is loaded from it.
            if(!string.IsNullOrEmpty(decodedHistoryLog)) {
                //get the history log and add to report
                XmlDocument entry_history_log_doc = XmlSafety.LoadUntrustedXmlFromString(decodedHistoryLog);
                // The log's root element belongs to another document, so it is deep-copied with
                // ImportNode before it can be appended here.
                launch_info_root.AppendChild(combo_doc.ImportNode(entry_history_log_doc.DocumentElement, true));

                //get the completion information and add to report
                XmlElement entry_info = combo_doc.CreateElement("RegistrationStatusOnExit");
                entry_info.SetAttribute("completion_status", rows[0].GetString("completion"));
                entry_info.SetAttribute("success_status", rows[0].GetString("satisfaction"));
                // Score is "unknown" when measure_status is null or false; otherwise the
                // normalized measure is shown as a percentage, for example 0.5 gives "50%".
                entry_info.SetAttribute("score",  rows[0].IsNull("measure_status") || !rows[0].GetBoolean("measure_status") ? "unknown" : (rows[0].GetDouble("normalized_measure") * 100) + "%");
                // Tracked time is written as the raw long value from the row, without formatting.
                entry_info.SetAttribute("total_time_tracked", rows[0].GetLong("experienced_duration_tracked").ToString());
                launch_info_root.AppendChild(entry_info);
            }

            //get last completion/satisfaction/measure_status before this one and add to report
            query =
                @"SELECT pl.completion, pl.satisfaction, pl.measure_status, pl.normalized_measure, pl.experienced_duration_tracked
									FROM " + schemaPrefix + @"ScormLaunchHistory pl
									INNER JOIN " + schemaPrefix + @"ScormLaunchHistory cl on  pl.engine_tenant_id = cl.engine_tenant_id AND pl.scorm_registration_id = cl.scorm_registration_id and pl.launch_time < cl.launch_time
									WHERE pl.engine_tenant_id = @engine_tenant_id AND cl.launch_history_id = @launch_history_id
										AND pl.completion is not null
									ORDER BY pl.launch_time desc";

            // The second query joins the launch to earlier launches of the same registration and
            // tenant, keeps those with a completion value, and sorts newest first, so row2s[0] is
            // the closest previous launch.
            DbRow[] row2s = dataHelper.ExecuteSQLReturnDbRows(query, scormParameters);
            XmlElement entry_result_info = combo_doc.CreateElement("RegistrationStatusOnEntry");

            if (row2s.Length > 0) {
                entry_result_info.SetAttribute("completion_status", row2s[0].GetString("completion"));
                entry_result_info.SetAttribute("success_status", row2s[0].GetString("satisfaction"));
                entry_result_info.SetAttribute("score", row2s[0].IsNull("measure_status") || !row2s[0].GetBoolean("measure_status") ? "unknown" : (row2s[0].GetDouble("normalized_measure") * 100) + "%");
                entry_result_info.SetAttribute("total_time_tracked", row2s[0].GetLong("experienced_duration_tracked").ToString());
            } else {
                entry_result_info.SetAttribute("completion_status", "unknown");
                entry_result_info.SetAttribute("success_status", "unknown");
                entry_result_info.SetAttribute("score", "unknown");
                entry_result_info.SetAttribute("total_time_tracked", "0");
            }

            launch_info_root.AppendChild(entry_result_info);

            // The root is attached to the document only after all its children are built.
            combo_doc.AppendChild(launch_info_root);

            return combo_doc;
        }
    }
}
