/*
 * Handles two kinds of runtime posts from course content. The first kind is AICC commands: the
 * static Process parses them into an AiccRequest, hands them to AiccRequestProcessor, and writes
 * the resulting AiccResponse as CRLF-separated text. The second kind is XML runtime-data posts,
 * which ScormRuntimeUpdateRequest receives as follows. Its outer Process overloads read request
 * parameters and then call the core overload. That overload reads a size-limited body,
 * decompresses and parses it, and expands the compressed RTD form. It then either merges a DELTA
 * payload into the stored registration or schema-validates a full payload, decodes suspend data
 * and persists the result. Each Process call stores the HTTP request and response in instance
 * fields, which SendResponseToClient and the final timing log read, so those fields describe the
 * most recent call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic {
	
	/// <summary>
	/// Represents an AICC response.
	///
	/// See http://www.aicc.org/docs/tech/cmi006v4.pdf Section 4.1
	/// </summary>
	[Serializable]
	public class AiccResponse {

		/// <summary>
		/// Code 0 means success; doProcess treats any ErrorCode above 0 as a failure and ends the
		/// response right after writing it.
		/// </summary>
		public const int AICC_ERROR_NONE = 0;
		public const string AICC_ERROR_NONE_TEXT = "Successful";
		public const int AICC_ERROR_INVALID_COMMAND = 1;
		public const string AICC_ERROR_INVALID_COMMAND_TEXT = "Invalid Command";
		
		/// <summary>
		/// The four values are stored exactly as given; ToString writes them without any escaping.
		/// </summary>
		public AiccResponse(int error, string errorText, string version, string aicc_data) {
			ErrorCode = error;
			ErrorText = errorText;
			Version = version;
			Data = aicc_data;
		}

		/// <summary>
		/// Builds the line-based body. For ErrorCode 1, ErrorText "Invalid Command", Version "" and
		/// Data "x", the result is "error=1\r\nerror_text=Invalid
		/// Command\r\nversion=\r\naicc_data=x\r\n". The error_text line is left out when the text
		/// is null or empty, but the other three lines are always written.
		/// </summary>
		public override string ToString() {
			StringBuilder sb = new StringBuilder();
			sb.Append("error=");
			sb.Append(ErrorCode);
			sb.Append("\r\n");

			if ((ErrorText != null) && (ErrorText.Length > 0)) {
				sb.Append("error_text=");
				sb.Append(ErrorText);
				sb.Append("\r\n");
			}
			
			sb.Append("version=");
			sb.Append(Version);
			sb.Append("\r\n");

			sb.Append("aicc_data=");
			sb.Append(Data);
			sb.Append("\r\n");

			return sb.ToString();
		}

		private int errorCode;
		public int ErrorCode {
			get { return errorCode; }
			set { errorCode = value; }
		}

		/// <summary>
		/// These fields default to empty strings, so an unset ErrorText suppresses its line and
		/// unset Version or Data produce "version=" or "aicc_data=" with nothing after.
		/// </summary>
		private string errorText = "";
		public string ErrorText {
			get { return errorText; }
			set { errorText = value; }
		}

		private string version = "";
		public string Version {
			get { return version; }
			set { version = value; }
		}

		private string data = "";
		public string Data {
			get { return data; }
			set { data = value; }
		}
	}
}

namespace TorsaNor.ScormContentPlayer.Logic {
	
	/// <summary>
	/// The web page functionality associated with processing AICC requests.
	/// </summary>
    public static class AiccWebRequest
    {
        /*
         * There is a very similar class ScormRuntimeUpdateRequest. Any changes made here, should also be done over there.
         */

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (AiccWebRequest));
        /// <summary>
        /// This one static timer is shared by every call, and it also measures denied and failing
        /// requests.
        /// </summary>
        private static Metrics.Timer ProcessAiccRequestTimer = Util.Metrics.MetricsUtil.BuildTimer("course_runtime_operations", "operation", "process_aicc_request");

        public static void Process(HttpRequest Request, HttpResponse Response)
        {
            // The timing context is disposed whether doProcess returns or throws, so the measured
            // time covers the whole request.
            using (ProcessAiccRequestTimer.NewContext())
            {
                doProcess(Request, Response);
            }
        }

        private static void doProcess(HttpRequest Request, HttpResponse Response)
        {
            // Culture is reset before the request is parsed or any response text is built.
            CultureHelper.SetCurrentThreadToNeutralCuture();
            HttpUtil.DisableClientsideCacheability(Response);

            // The permission check comes before the body is read; denied callers get 403 and never
            // reach the processor.
            if (Integration.Implementation.IsAllowed(Request, SecureMethod.RECORD_AICC_RESULTS_PAGE) == false)
            {
                HttpUtilities.RespondWithStatus(Response, 403, "Access denied to ProcessAiccRequest");
                return;
            }

            string outgoingData = "";
            // This flag only decides whether the response is ended after the body is written; it
            // does not change the status code.
            bool abortWholeResponse = false;
            AiccResponse response;
            AiccRequest aiccRequest = null;

            try
            {
                // If parsing throws, aiccRequest stays null, and the catch block uses that to tell
                // a parse failure apart from a later failure.
                aiccRequest = new AiccRequest(Request);

                Configuration.IRegistrationSettings settings = ConfigurationManager.GetLaunchSettings(aiccRequest.ExternalRegId, aiccRequest.ExternalPackageId, aiccRequest.ExternalConfig);
                // When the CORS helper reports that it answered the request, the method returns
                // without writing any AICC body.
                if (HttpUtilities.RespondWithCorsHeadersIfNeeded(settings, Request, Response))
                {
                    return;
                }

                Logger.InfoFormat("ProcessAiccRequest page called with command {0} for {1}.",
                    aiccRequest.Command,
                    aiccRequest.ExternalRegId != null ? "registration " + aiccRequest.ExternalRegId : "course " + aiccRequest.ExternalPackageId);

                Logger.Debug(aiccRequest.AiccData);

                response = AiccRequestProcessor.Process(aiccRequest);
                outgoingData = response.ToString();

                // Processor errors are still sent with status 200; a positive ErrorCode only sets
                // the abort flag.
                if (response.ErrorCode > 0)
                {
                    Logger.InfoFormat("Error Processing {0}: {1}", aiccRequest.Command, response.ErrorText);
                    abortWholeResponse = true;
                }
                else
                {
                    // Only successful responses are logged at info level, and only after passing
                    // through LogRedactor.
                    Logger.InfoFormat("Sending response: {0}", LogRedactor.Redact(outgoingData));
                }
            }
            catch (Exception ex)
            {
                string reference = "Error reference: {0}";
                // A fresh GUID ties this log entry to the text returned to the client, which reads
                // "Error reference: " followed by that GUID.
                Guid uuid = Guid.NewGuid();
                string formattedReference = string.Format(reference, uuid.ToString());

                // The rest of the input stream is read here only to test whether the body held any
                // characters; the content itself is discarded.
                bool didReceiveAnyInputStreamData = new System.IO.StreamReader(Request.InputStream).ReadToEnd().Length != 0;
                string errorText;
                // The checks run in order. A GET gets its own message even if a body was present,
                // an empty body on another method gets the empty-body text, and anything else gets
                // the generic text with the reference.
                if (string.Equals(Request.HttpMethod, System.Net.WebRequestMethods.Http.Get, StringComparison.OrdinalIgnoreCase))
                {
                    errorText = "The request to the ProcessAiccRequest page had a method of GET. AICC requests must have a method of POST.";
                }
                else if (!didReceiveAnyInputStreamData)
                {
                    errorText = "The body of the request to the ProcessAiccRequest page was empty. The parameters must be sent in the body of the request.";
                }
                else
                {
                    errorText = "Unexpected error processing request. " + formattedReference;
                }

                // The explanation goes in the aicc_data field with error code 1 and an empty
                // version, so the client sees it in place of data.
                response = new AiccResponse(AiccResponse.AICC_ERROR_INVALID_COMMAND, AiccResponse.AICC_ERROR_INVALID_COMMAND_TEXT, "", errorText);

                outgoingData = response.ToString();

                // we log the request and the response, so we can tell what happened in case of exception
                // we have to be careful not to barf in here, otherwise we'll respond with an empty
                // string -- no effect on player, no information about what went wrong
                string requestStr = "parsing of aicc data failed";
                // When AiccRequest construction failed, requestStr keeps its placeholder text.
                if (aiccRequest != null)
                {
                    requestStr = "command = " + aiccRequest.Command + "\nsession_id = "
                                 + aiccRequest.SessionId + "\nversion = " + aiccRequest.Version
                                 + "\nAICC_Data = " + aiccRequest.AiccData;
                }

                Logger.Error("Error processing AICC Request, sending response-" + LogRedactor.Redact(outgoingData) + ", request was: " + LogRedactor.Redact(requestStr) + ". " + formattedReference, ex);

                //If this is a plain old exception we should abort the whole response, as it's probably an unexpected error
                abortWholeResponse = true;
            }
            // Both the success and exception paths write with HTTP 200, and failure is reported
            // only inside the AICC text. Ending the response comes after the body, so the body is
            // still sent.
            HttpUtilities.RespondWithStatus(Response, 200, outgoingData);
            if (abortWholeResponse) HttpUtil.EndResponse(Response);
        }
    }
}

namespace TorsaNor.ScormContentPlayer.Logic {

	///<summary>
	/// Parses an AICC runtime update request, calls into the 
	/// runtime APIs, and constructs a response.
	///</summary>
	public class ScormRuntimeUpdateRequest {

        /*
         * There is a very similar class AiccWebRequest. Any changes made here, should also be done over there.
         */

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ScormRuntimeUpdateRequest));

        /// <summary>
        /// Each call picks one of these two timers by its isExitScormPlayer flag, so exit postbacks
        /// are measured separately.
        /// </summary>
        private static Metrics.Timer RecordResultsTimer = Util.Metrics.MetricsUtil.BuildTimer("course_runtime_operations", "operation", "record_results");
        private static Metrics.Timer RecordResultsOnPlayerExitTimer = Util.Metrics.MetricsUtil.BuildTimer("course_runtime_operations", "operation", "record_results_on_player_exit");

        /// <summary>
        /// The XSLT is compiled once when the type is first used and then shared by all instances.
        /// Any failure loading it surfaces as a TypeInitializationException on first use.
        /// </summary>
        private static readonly System.Xml.Xsl.XslCompiledTransform CompressedRuntimeXslTransform = GetCompressedRuntimeXslTranform();

        /// <summary>
        /// These fields are set by the Process overloads and read by SendResponseToClient and by
        /// the finally block's timing log.
        /// </summary>
        HttpRequest Request;
        HttpResponse Response;

        public void Process(HttpRequest request, HttpResponse response) {
	        // Reads the runtime XML directly from the request body.
	        Process(request.InputStream, request, response);
        }

        public void Process(System.IO.Stream xmlStream, HttpRequest request, HttpResponse response) {
            // Only Response is set at this point, so the 403 path below can write through
            // SendResponseToClient before the core overload sets Request.
            Response = response;
            string isExitScormPlayerIn = HttpUtil.GetParamValue(request, "isExitScormPlayer");
            // An absent parameter counts as false; a present one is interpreted by
            // ConvertStringToBoolean.
            bool isExitScormPlayer = ((isExitScormPlayerIn != null) && CommonFunctions.ConvertStringToBoolean(isExitScormPlayerIn));
            string sequenceValue = HttpUtil.GetParamValue(request, "sequence");
            // A missing or empty sequence becomes -1. A non-numeric value makes int.Parse throw
            // FormatException, and this method does not catch it.
            int sequence = String.IsNullOrEmpty(sequenceValue) ? -1 : int.Parse(sequenceValue);
            
            ParameterHelper ph = null;
            try
            {
                // A ForbiddenException becomes an empty 403. Because isApi is false here, that 403
                // is always written to the HTTP response.
                ph = ParameterHelperFactory.Create(request, false);
            }
            catch (Util.Exceptions.ForbiddenException e)
            {
                Logger.InfoFormat("Forbidden: {0} Url: {1}", e.Message, request.Url);
                SendResponseToClient("", 403, false);
                return;
            }
            string configValue = ph.GetParamValue(HttpParameters.CONFIGURATION);
            string registrationValue = ph.GetParamValue(HttpParameters.REGISTRATION);

            var reg = Integration.Implementation.GetExternalRegistrationIdObject();
            // The raw registration and configuration strings are parsed into the integration's own
            // id objects before the core overload runs with isApi false.
            reg.ParseFromString(registrationValue);

            var config = Integration.Implementation.GetExternalConfigurationObject();
            config.ParseFromString(configValue);

            Process(xmlStream, isExitScormPlayer, reg, config, sequence, request, response, false);
        }
        /// <summary>
        /// isApi changes how results are reported. When it is false, every outcome is written as an
        /// HTTP response. When it is true, only 500 outcomes become thrown exceptions; see
        /// SendResponseToClient.
        /// </summary>
        public void Process(System.IO.Stream xmlStream, bool isExitScormPlayer, ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, int sequence, HttpRequest request, HttpResponse response, bool isApi) {
            Request = request;
            Response = response;

            // This becomes true when the root element carries a DELTA attribute, and it then
            // chooses the merge path over schema validation.
            bool deltaPayloadReceived = false;

            Metrics.Timer timer = (isExitScormPlayer) ? RecordResultsOnPlayerExitTimer : RecordResultsTimer;
            using (timer.NewContext())
            {
                CultureHelper.SetCurrentThreadToNeutralCuture();

                // Despite its name, this value is milliseconds since the epoch; the finally block
                // subtracts it to log the call's duration.
                long startTimeInTicks = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
                string invocationId = Guid.NewGuid().ToString();

                // The permission check sits before the try, so a 403 here is not followed by the
                // duration log in the finally block.
                if (Integration.Implementation.IsAllowed(Request, SecureMethod.RECORD_SCORM_RESULTS_PAGE) == false)
                {
                    HttpUtilities.RespondWithStatus(Response, 403, "Access denied to RecordResults (Remote)");
                    return;
                }

                HttpUtil.DisableClientsideCacheability(Response);

                string responseXML = "";
                // One GUID per call goes into every error message and log line, so a reference
                // shown to the client matches the log.
                Guid uuid = Guid.NewGuid();

                try
                {
                    var settings = ConfigurationManager.GetLaunchSettings(externalReg, externalConfig);
                    if (HttpUtilities.RespondWithCorsHeadersIfNeeded(settings, Request, Response))
                    {
                        return;
                    }
                    Logger.InfoFormat("RecordResults page requested with registration={0} isExitScormPlayer={1} sequence={2}", externalReg, isExitScormPlayer, sequence);

                    System.Xml.XmlDocument xmlDoc;

                    try
                    {
                        // The body is wrapped in the size limit from the launch settings before
                        // anything is read. Exceptions other than XmlException from reading,
                        // decompressing or loading fall through to the outer catch, which answers
                        // 500.
                        xmlStream = new Util.Streaming.LimitingInputStream(settings.RecordResultsMaxPayloadSizeInBytes, xmlStream);
                        var inputStreamReader = new System.IO.StreamReader(xmlStream);
                        var xmlAsString = inputStreamReader.ReadToEnd();
                        xmlAsString = DecompressLZStringPayloadIfNecessary(xmlAsString);
                        xmlDoc = XmlSafety.LoadUntrustedXmlFromString(xmlAsString);
                        // The marker is removed once it has been recorded, so the document handed
                        // to registration.Update no longer carries it.
                        if (xmlDoc.DocumentElement.HasAttribute("DELTA"))
                        {
                            xmlDoc.DocumentElement.RemoveAttribute("DELTA");
                            deltaPayloadReceived = true;
                        }
                        Logger.Debug("Successfully loaded XML");
                        Logger.Debug(xmlDoc.InnerXml);
                    }
                    catch (System.Xml.XmlException ex)
                    {
                        Logger.Debug("Error Loading XML Doc", ex);
                        // Malformed XML gets a 500 response with an explanatory lmsresponse body.
                        responseXML = FormResponseXML(true, "Exception Processing XML Request, unable to load xml document, mostly likely because it is malformed.");
                        SendResponseToClient(responseXML, 500, isApi);
                        return;
                    }

                    // The DELTA check above ran on the compressed root. Here an RTD root is
                    // expanded by the embedded XSLT and reparsed, so every later step works on the
                    // expanded document.
                    if (xmlDoc.DocumentElement.Name == "RTD")
                    {
                        var xmlTransformWriter = new System.IO.StringWriter();
                        CompressedRuntimeXslTransform.Transform(xmlDoc, null, xmlTransformWriter); // no XsltArgumentList necessary

                        string xmlAsString = xmlTransformWriter.ToString();
                        xmlDoc = XmlSafety.LoadUntrustedXmlFromString(xmlAsString);

                        Logger.Debug("Successfully translated XML");
                        Logger.Debug(xmlDoc.InnerXml);
                    }

                    System.Xml.XmlNode runtimeLogNode = null;

                    if (deltaPayloadReceived)
                    {
                        // If we got a partial payload, we need to get the registration run time data
                        //  and add/update it by ID
                        // At the very least we'll get the log

                        runtimeLogNode = XmlFunctions.GetAtMostOneElementByName(xmlDoc, "RuntimeLog");

                        var registration = Delivery.Implementation.GetRegistration(externalReg, externalConfig);

                        LogInteractionUpdate(xmlDoc);
                        // The delta is applied to the stored registration, and xmlDoc is then
                        // replaced by the full runtime XML, so validation is skipped and
                        // persistence works on complete data.
                        registration.Update(xmlDoc);
                        xmlDoc = registration.GetRuntimeXml();

                        var regInfo = new RegistrationInfo(registration);
                        
                        // The registration status element is created against the new xmlDoc, so it
                        // can be appended without importing.
                        var xmlElem = regInfo.ToRegistrationStatusXmlElement(xmlDoc);
                        xmlDoc.DocumentElement.AppendChild(xmlElem);

                        // The first entry of the launch history supplies both the previous runtime
                        // log and the LaunchHistoryId attribute.
                        LaunchInfo[] launches = ScormEngineManager.Implementation.GetLaunchHistory(externalReg, externalConfig);
                        var prevRuntimeLog = launches[0].Log;

                        //Add the launch id to the runtime XML
                        xmlDoc.DocumentElement.SetAttribute("LaunchHistoryId", launches[0].Id);

                        // With no previous log, the incoming RuntimeLog is used as it is.
                        // Otherwise the previous log's RuntimeLog is kept, and each new entry is
                        // appended after the old ones in order.
                        var finalLogNode = runtimeLogNode;
                        
                        if (!String.IsNullOrEmpty(prevRuntimeLog))
                        {
                            var oldRuntimeDoc = Util.XmlSafety.LoadUntrustedXmlFromString(prevRuntimeLog);
                            finalLogNode = XmlFunctions.GetAtMostOneElementByName(oldRuntimeDoc, "RuntimeLog");
                            
                            if (runtimeLogNode != null)
                            {
                                foreach(System.Xml.XmlNode logNode in runtimeLogNode.ChildNodes)
                                {
                                    // ImportNode is needed because the entries belong to another
                                    // XmlDocument, and XmlNode.AppendChild throws when given a
                                    // node from a different document.
                                    var newLogNode = oldRuntimeDoc.ImportNode(logNode, true);
                                    finalLogNode.AppendChild(newLogNode);
                                }
                            }
                        }

                        // The merged log is imported again, this time into xmlDoc, for the same
                        // cross-document reason.
                        var finalLogNodeForXmlDoc = xmlDoc.ImportNode(finalLogNode, true);
                        xmlDoc.DocumentElement.AppendChild(finalLogNodeForXmlDoc);
                    }
                    
                    
                    if (!deltaPayloadReceived)
                    {
                        Logger.Debug("Validating against DTD");
                        long millisecondsStart = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
                        Logger.DebugFormat("Call to {0} passed a body of: {1}", Request.Url.AbsoluteUri, xmlDoc.InnerXml);
                        // The schema is loaded from an embedded resource on every call, keyed by
                        // its file name for the validator.
                        string xsdScp10 = Util.ResourceUtil.GetResourceFileText(
                                "TorsaNor.Engine",
                                "TorsaNor.ScormContentPlayer.Logic.RunTime.xsds.scp-activity-data_1_0.xsd"
                            );
                        var xsds = new Dictionary<string, string>();
                        xsds.Add("scp-activity-data_1_0.xsd", xsdScp10);
                        var xmlXsdValidator = new XmlXsdValidator(xsds);

                        // An invalid document gets one repair attempt: unhackXmlNode rewrites
                        // attribute values that contain "&#x" escapes. Success is judged only by a
                        // change in OuterXml length, and the document is not validated again. For
                        // example, an attribute holding "&#x41;" becomes "A", which shortens
                        // OuterXml and counts as success.
                        if (!xmlXsdValidator.IsDocumentValid(xmlDoc.OuterXml))
                        {
                            var curSize = xmlDoc.OuterXml.Length;
                            //Try un-hacking that document really quick.
                            this.unhackXmlNode(xmlDoc);

                            bool workedOnSecondTry = (curSize != xmlDoc.OuterXml.Length);

                            // If nothing changed, the client gets a 500 listing the validator's
                            // errors, joined by CRLF.
                            if (!workedOnSecondTry)
                            {
                                responseXML = FormResponseXML(true,
                                                              "Exception Processing XML Request, unable to validate the document against the schema.\r\n" +
                                                              CommonFunctions.GetStringRepresentationOfArrayList(xmlXsdValidator.XmlErrors,
                                                                                                                 "\r\n"));
                                SendResponseToClient(responseXML, 500, isApi);
                                return;
                            }
                        }
                        else
                        {
                            //Since the document is valid anyway, we won't need to do any document modification.  But
                            //We want to "unhack" the node to unescape the escaped characters
                            this.unhackXmlNode(xmlDoc);
                        }
                    }
                    else
                    {
                        Logger.Debug("Skipping Validating against DTD due to receiving a delta payload."); 
                    }
                    
                    // Suspend data is decoded on both the delta path and the full path, just
                    // before persisting.
                    DecodeSuspendDataIfNecessary(xmlDoc);
                    Logger.DebugFormat("Persisting XML to database");
                    try
                    {
                        Delivery.Implementation.PersistRuntimeData(xmlDoc, isExitScormPlayer, externalReg, externalConfig,
                            "RecordResults" + Util.PlatformInfo.getCosmeticPageExtension());
                    }
                    catch (ScormContentPlayerPostbackAfterExitException ex)
                    {
                        Logger.Warning("XML not saved to database. " + ex.Message + " Error reference: " + uuid);
                        // The third argument adds an alreadyexitederror element to the body, so
                        // clients can recognise a postback on an exited launch.
                        responseXML = FormResponseXML(true, "XML not saved to database -- detected non-exit postback on already-exited launch. Error reference: " + uuid, true);

                        // A per-configuration setting chooses between 400 and 500 for this case;
                        // with isApi true, a 400 produces no output and no exception.
                        if (externalConfig.Settings.X_Use400ResponseForRecordResultsOnExitedLaunch)
                        {
                            SendResponseToClient(responseXML, 400, isApi);
                        }
                        else
                        {
                            SendResponseToClient(responseXML, 500, isApi);
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        Logger.Error("Exception trying to save XML to database. Error reference: " + uuid, ex);
                        responseXML = FormResponseXML(true, "Unable to save XML to database. Error reference: " + uuid);
                        SendResponseToClient(responseXML, 500, isApi);
                        return;
                    }
                    
                    // Success sends error present="false" with an empty description and status
                    // 200.
                    responseXML = FormResponseXML(false, "");
                    SendResponseToClient(responseXML, 200, isApi);
                }
                catch (Exception ex)
                {
                    // This catch also receives the exception that SendResponseToClient throws for
                    // an API 500. It logs that exception and calls SendResponseToClient again,
                    // which throws again, so the error reaches the caller.
                    Logger.Error("Error invoking Process method in RecordResults. Error reference: " + uuid, ex);
                    responseXML = FormResponseXML(true, "An unexpected error occurred persisting the runtime data. Error reference: " + uuid);
                    SendResponseToClient(responseXML, 500, isApi);
                    return;
                }
                finally
                {
	                // The duration log runs on every exit from the try, including the CORS and
	                // error returns.
	                var endTimeInTicks = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
	                Logger.InfoFormat("Call to {0} for invocation ID {1} took {2} ms to complete",
		                Request.Url.AbsoluteUri,
		                invocationId,
		                endTimeInTicks - startTimeInTicks);
                }
            }
        }

	    /// <summary>
	    /// Decoding happens only when SuspendDataIsEncoded is true and SuspendData exists: the
	    /// Base64 text is decoded as UTF-8. For example, "aGk=" becomes "hi". Setting the flag to
	    /// "False" makes a second pass leave the value alone, and invalid Base64 throws
	    /// FormatException.
	    /// </summary>
	    public static void DecodeActivitySuspendDataIfNecessary(System.Xml.XmlElement activity)
	    {
		    var suspendDataIsEncoded = XmlFunctions.GetBooleanAttribute(activity, "SuspendDataIsEncoded");
		    var suspendData = XmlFunctions.GetStringAttribute(activity, "SuspendData");
		    if (suspendData != null && suspendDataIsEncoded)
		    {
			    var decodedSuspendData = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(suspendData));
			    activity.SetAttribute("SuspendData", decodedSuspendData);
			    activity.SetAttribute("SuspendDataIsEncoded", "False");
		    }
	    }

	    public static void DecodeSuspendDataIfNecessary(System.Xml.XmlDocument xmlDoc)
	    {
		    // The XPath matches ActivityRunTime elements at any depth, so nested activities are
		    // decoded too.
		    var allActivities = xmlDoc.SelectNodes("//ActivityRunTime");
		    foreach (System.Xml.XmlElement activity in allActivities)
		    {
			    DecodeActivitySuspendDataIfNecessary(activity);
		    }
	    }

	    /// <summary>
	    /// Children are processed before the node's own attributes. Only attribute values
	    /// containing "&amp;#x" are rewritten; text nodes are left unchanged.
	    /// </summary>
	    private void unhackXmlNode(System.Xml.XmlNode node) {
            foreach(System.Xml.XmlNode tmpNode in node.ChildNodes) {
                unhackXmlNode(tmpNode);
            }
            
            if (node.Attributes != null) {
                foreach(System.Xml.XmlAttribute attrib in node.Attributes) {
                    if (attrib.Value.Contains("&#x")) attrib.Value = this.removeCharEscaping(attrib.Value);
                }
            }
        }

        /// <summary>
        /// An empty string is returned as it is. An escape with no following ';' makes Substring
        /// throw ArgumentOutOfRangeException, and non-hex digits make int.Parse throw
        /// FormatException.
        /// </summary>
        private string removeCharEscaping(string str) {
            if (str.Length == 0) return str;

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int curPos = 0;
            int pos = 0;

            for(;0 <= str.IndexOf("&#x", pos);pos++) {
                curPos = str.IndexOf("&#x", pos);
                sb.Append(str.Substring(pos, curPos-pos));
                pos = str.IndexOf(";", curPos);
                string unicodeStr = str.Substring(curPos + 3, pos - curPos - 3);
                int charVal = int.Parse(unicodeStr, System.Globalization.NumberStyles.HexNumber);
                sb.Append((char)charVal);
            }
            // The loop's own pos++ steps past the ';' that pos points at, so the next search
            // starts just after the previous escape. For "a&#x41;b" it appends "a", then
            // (char)0x41 = 'A', then "b", giving "aAb".
            sb.Append(str.Substring(pos));

            return sb.ToString();
        }

        /// <summary>
        /// Non-API calls always write the XML with the given status. API calls throw only for 500,
        /// using the XML as the exception message; other codes produce no output.
        /// </summary>
        private void SendResponseToClient(string responseXml, int statusCode, bool isApi) {
            Logger.InfoFormat("Responding to client with status {0}: {1}", statusCode, LogRedactor.Redact(responseXml));
            
            if (!isApi)
            {
                HttpUtil.RespondWithXml(Response, responseXml, statusCode);
            }
            else
            {
                if (statusCode == 500)
                {
                    throw new Exception(responseXml);
                }
            }
        }

        private static void LogInteractionUpdate(System.Xml.XmlDocument updateDoc)
        {
            // The interaction summary is built only when debug logging is on. Each entry is
            // written as "[index]id:response" and entries are separated by ", ", for example
            // "[0]q1:a, [1]q2:b".
            if (Logger.IsDebugEnabled)
            {
                var output = new System.Text.StringBuilder();
                var all = updateDoc.SelectNodes("//ActivityRunTimeInteraction");
                foreach (System.Xml.XmlNode node in all)
                {
                    var interaction = new ActivityRunTimeInteraction((System.Xml.XmlElement)node);

                    output.AppendFormat("{0}[{1}]{2}:{3}",
                        output.Length > 0 ? ", " : "",
                        interaction.InteractionIndex,
                        interaction.Id,
                        interaction.LearnerResponse);
                }
                if (output.Length > 0)
                {
                    Logger.Debug("Interactions updated: " + output.ToString());
                }
            }
        }

        private static string FormResponseXML(bool errorExists, string errorDescription)
        {
            return FormResponseXML(errorExists, errorDescription, false);
        }
        /// <summary>
        /// The present attribute is the lower-cased bool, "true" or "false". The description is
        /// HTML-encoded, so "a&lt;b" is written as "a&amp;lt;b".
        /// </summary>
        private static string FormResponseXML(bool errorExists, string errorDescription, bool alreadyExitedError)
        {
            var xmlResponse = new System.Text.StringBuilder("");

            xmlResponse.Append("<?xml version=\"1.0\"?>\n");
            xmlResponse.Append("<lmsresponse>\n");
            xmlResponse.Append("<error present=\"" + errorExists.ToString().ToLowerInvariant() + "\">\n");
            if (alreadyExitedError)
            {
                xmlResponse.Append("<alreadyexitederror/>\n");
            }
            xmlResponse.Append("<description>" + HttpUtility.HtmlEncode(errorDescription) + "</description>\n");
            xmlResponse.Append("</error>\n");
            xmlResponse.Append("</lmsresponse>");

            return xmlResponse.ToString();
        }

        private static System.Xml.Xsl.XslCompiledTransform GetCompressedRuntimeXslTranform()
        {
            const string path = "TorsaNor.Engine";
            const string file = "TorsaNor.ScormContentPlayer.Logic.RunTime.xslts.scp-runtime-compressed_1_0.xsl";
            var xslStr = Util.ResourceUtil.GetResourceFileText(path, file);
            var xslTransform = new System.Xml.Xsl.XslCompiledTransform();
            // Passing null XsltSettings applies XsltSettings.Default, and a null resolver leaves
            // external resources unresolved.
            xslTransform.Load(Util.XmlSafety.ParseUntrustedXmlFromString(xslStr), null, null);
            return xslTransform;
        }

        /// <summary>
        /// A payload starting with "&lt;COMP" is decompressed, and any other payload is returned
        /// unchanged. The tag name is the text between the leading '&lt;' and the first '&gt;'; for
        /// example, "&lt;COMP2&gt;abc" gives "COMP2", which is Base64-encoded, while "&lt;COMP&gt;"
        /// means UTF-16. The name is lower-cased before matching, but the StartsWith prefix check
        /// is case-sensitive.
        /// </summary>
        private string DecompressLZStringPayloadIfNecessary(string data)
        {
            if(data.StartsWith("<COMP"))
            {
                var endIndicatorIndex = data.IndexOf(">");
                var detectedCompressionType = data.Substring(1, endIndicatorIndex - 1);

                try
                {
                    switch (detectedCompressionType.ToLowerInvariant())
                    {
                        case "comp":
                            data = Util.LZString.DecompressFromUTF16(data.Substring(endIndicatorIndex+1));
                            break;

                        case "comp2":
                            data = Util.LZString.DecompressFromBase64(data.Substring(endIndicatorIndex + 1));
                            break;

                        default:
                            throw new System.IO.InvalidDataException("Invalid compression indicator included in runtime payload: " + detectedCompressionType);
                    }
                }
                catch (Exception e)
                {
                    // Every decompression failure, including the unknown-indicator exception
                    // thrown above, is wrapped in one InvalidDataException, with the original kept
                    // as the inner exception.
                    throw new System.IO.InvalidDataException("Unable to decompress the runtime payload.", e);
                }
            }

            return data;
        }
    }
}
