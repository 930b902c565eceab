/*
 * Answers LTI 1.1 Basic Outcomes requests. A POX XML envelope arrives as a string, and a POX XML
 * envelope string goes back; the failures the code catches are also returned as envelopes rather
 * than thrown. ProcessLtiBasicOutcomesRequest first reads the request type, sourcedId, message
 * identifier and score into instance fields, then checks the XML against an embedded XSD. It then
 * splits the sourcedId into registration and configuration ids, confirms the registration exists
 * and verifies the OAuth signature, and finally dispatches to a read, replace or delete handler.
 * The handlers and response builders all read those fields, so one instance carries the state of a
 * single request and the parse step must run first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using OauthMessage = TorsaNor.ScormContentPlayer.Logic.OAuth.Message;
using OauthConsumer = TorsaNor.ScormContentPlayer.Logic.OAuth.Consumer;
using OauthAccessor = TorsaNor.ScormContentPlayer.Logic.OAuth.Accessor;

namespace TorsaNor.ScormContentPlayer.Logic.Lti
{
    public class LtiBasicOutcomesHelper
    {
        #region Request Types

        /// <summary>
        /// These names are compared with the element found inside imsx_POXBody. isRequestTypeKnown
        /// ignores case here, while the switch in ProcessLtiBasicOutcomesRequest matches
        /// case-sensitively.
        /// </summary>
        private const string readResultRequest    = "readResultRequest";
        private const string replaceResultRequest = "replaceResultRequest";
        private const string deleteResultRequest  = "deleteResultRequest";

        #endregion

        #region Response Templates

        /// <summary>
        /// This is the generic error envelope for string.Format. The slots are {0} a new message
        /// id, {1} codeMajor, {2} severity, {3} description, {4} the id of the request being
        /// answered and {5} the body element. Literal braces added to the template would break the
        /// formatting.
        /// </summary>
        private const string xmlParsingErrorResponse = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                                       "<imsx_POXEnvelopeResponse " +
                                                            "xmlns=\"http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0\">" +
                                                            "<imsx_POXHeader>" +
                                                                "<imsx_POXResponseHeaderInfo>" +
                                                                    "<imsx_version>V1.0</imsx_version>" +
                                                                    "<imsx_messageIdentifier>{0}</imsx_messageIdentifier>" +
                                                                    "<imsx_statusInfo>" +
                                                                        "<imsx_codeMajor>{1}</imsx_codeMajor>" +
                                                                        "<imsx_severity>{2}</imsx_severity>" +
                                                                        "<imsx_description>{3}</imsx_description>" +
                                                                        "<imsx_messageRefIdentifier>{4}</imsx_messageRefIdentifier>" +
                                                                    "</imsx_statusInfo>" +
                                                                "</imsx_POXResponseHeaderInfo>" +
                                                            "</imsx_POXHeader>" +
                                                            "<imsx_POXBody>{5}</imsx_POXBody>" + 
                                                       "</imsx_POXEnvelopeResponse>";

        /// <summary>
        /// For reads, severity is fixed to status. The slots are {2} the description, {3} the
        /// request's message id and {4} the result XML.
        /// </summary>
        private const string readResultResponseTemplate =  "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                                           "<imsx_POXEnvelopeResponse " +
                                                                "xmlns=\"http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0\">" +
                                                                "<imsx_POXHeader>" +
                                                                    "<imsx_POXResponseHeaderInfo>" +
                                                                        "<imsx_version>V1.0</imsx_version>" +
                                                                        "<imsx_messageIdentifier>{0}</imsx_messageIdentifier>" +
                                                                        "<imsx_statusInfo>" +
                                                                            "<imsx_codeMajor>{1}</imsx_codeMajor>" +
                                                                            "<imsx_severity>status</imsx_severity>" +
                                                                            "<imsx_description>{2}</imsx_description>" +
                                                                            "<imsx_messageRefIdentifier>{3}</imsx_messageRefIdentifier>" +
                                                                            "<imsx_operationRefIdentifier>readResult</imsx_operationRefIdentifier>" +
                                                                        "</imsx_statusInfo>" +
                                                                    "</imsx_POXResponseHeaderInfo>" +
                                                                "</imsx_POXHeader>" +
                                                                "<imsx_POXBody><readResultResponse>{4}</readResultResponse></imsx_POXBody>" +
                                                           "</imsx_POXEnvelopeResponse>";

        /// <summary>
        /// Slots {0} to {4} match the error envelope, and the body is an empty
        /// replaceResultResponse.
        /// </summary>
        private const string replaceResultResponseTemplate = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                                             "<imsx_POXEnvelopeResponse " +
                                                                "xmlns=\"http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0\">" +
                                                                "<imsx_POXHeader>" +
                                                                    "<imsx_POXResponseHeaderInfo>" +
                                                                        "<imsx_version>V1.0</imsx_version>" +
                                                                        "<imsx_messageIdentifier>{0}</imsx_messageIdentifier>" +
                                                                        "<imsx_statusInfo>" +
                                                                            "<imsx_codeMajor>{1}</imsx_codeMajor>" +
                                                                            "<imsx_severity>{2}</imsx_severity>" +
                                                                            "<imsx_description>{3}</imsx_description>" +
                                                                            "<imsx_messageRefIdentifier>{4}</imsx_messageRefIdentifier>" +
                                                                            "<imsx_operationRefIdentifier>replaceResult</imsx_operationRefIdentifier>" +
                                                                        "</imsx_statusInfo>" +
                                                                    "</imsx_POXResponseHeaderInfo>" +
                                                                "</imsx_POXHeader>" +
                                                                "<imsx_POXBody><replaceResultResponse/></imsx_POXBody>" +
                                                             "</imsx_POXEnvelopeResponse>";

        /// <summary>
        /// Only {0}, {1} and {2} vary here; the description text stays the same whatever the code
        /// major is.
        /// </summary>
        private const string deleteResultResponseTemplate = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                                                            "<imsx_POXEnvelopeResponse " +
                                                                "xmlns=\"http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0\">" +
                                                                "<imsx_POXHeader>" +
                                                                    "<imsx_POXResponseHeaderInfo>" +
                                                                        "<imsx_version>V1.0</imsx_version>" +
                                                                        "<imsx_messageIdentifier>{0}</imsx_messageIdentifier>" +
                                                                        "<imsx_statusInfo>" +
                                                                            "<imsx_codeMajor>{1}</imsx_codeMajor>" +
                                                                            "<imsx_severity>status</imsx_severity>" +
                                                                            "<imsx_description>Score deleted</imsx_description>" +
                                                                            "<imsx_messageRefIdentifier>{2}</imsx_messageRefIdentifier>" +
                                                                            "<imsx_operationRefIdentifier>deleteResult</imsx_operationRefIdentifier>" +
                                                                        "</imsx_statusInfo>" +
                                                                    "</imsx_POXResponseHeaderInfo>" +
                                                                "</imsx_POXHeader>" +
                                                                "<imsx_POXBody><deleteResultResponse /></imsx_POXBody>" +
                                                            "</imsx_POXEnvelopeResponse>";

        #endregion

        /// <summary>
        /// Both ids are parsed from the sourcedId during processing, and every handler uses them to
        /// locate the registration.
        /// </summary>
        private ExternalRegistrationId ExternalRegistrationId;
        private ExternalConfiguration ExternalConfiguration;
        /// <summary>
        /// The parsed request document is kept in a field so that schema validation can reuse it
        /// after parsing.
        /// </summary>
        private XmlDocument xDoc;
        
        /// <summary>
        /// RequestType holds the name of the first non-empty child element of imsx_POXBody, for
        /// example replaceResultRequest. It stays null if parsing failed before it was read.
        /// </summary>
        private string RequestType;
        private string SourcedId;
        /// <summary>
        /// This is the raw resultScore/textString text. Only the replace handler parses it.
        /// </summary>
        private string ScoreToSet;

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LtiBasicOutcomesHelper));

        /// <summary>
        /// The value is echoed back as imsx_messageRefIdentifier, and it is set to an empty string
        /// when the request had none.
        /// </summary>
        private string RequestMessageIdentifier { get; set; }
        public LtiBasicOutcomesHelper()
        {

        }

        /// <summary>
        /// Callers must ensure that RequestType is not null first; the only caller checks this
        /// before calling.
        /// </summary>
        private bool isRequestTypeKnown()
        {
            return RequestType.Equals(readResultRequest, StringComparison.OrdinalIgnoreCase) ||
                   RequestType.Equals(replaceResultRequest, StringComparison.OrdinalIgnoreCase) ||
                   RequestType.Equals(deleteResultRequest, StringComparison.OrdinalIgnoreCase);
        }

        private string ConstructErrorResponse(string errorMessage)
        {
            return ConstructErrorResponse(errorMessage, "failure");
        }

        /// <summary>
        /// Builds the body element by turning the request name into its response name, so
        /// readResultRequest becomes &lt;readResultResponse/&gt;. An unknown type is echoed as its
        /// own empty element, and a null type leaves the body empty.
        /// </summary>
        private string ConstructErrorResponse(string errorMessage, string codeMajor)
        {
            string responseType = "";

            if (RequestType != null)
            {
                if (isRequestTypeKnown())
                {
                    responseType = $"<{RequestType.Replace("Request", "Response")}/>";
                }
                else
                {
                    responseType = $"<{RequestType}/>";
                }
            }
            // Severity is always status here. codeMajor is failure unless the caller passes
            // another value, such as unsupported.
            return string.Format(xmlParsingErrorResponse,
                                 Guid.NewGuid(),
                                 codeMajor,
                                 "status",
                                 errorMessage,
                                 RequestMessageIdentifier ?? "",
                                 responseType);
        }

        private string ConstructReplaceResultResponse(bool isSuccess, string description)
        {
            var codeMajor = isSuccess ? "success" : "failure";
            return string.Format(replaceResultResponseTemplate,
                                 Guid.NewGuid(),
                                 codeMajor,
                                 "status",
                                 description,
                                 RequestMessageIdentifier);
        }

        /// <summary>
        /// Reads the stored score and reports it on the 0 to 1 scale that outcomes use. If the
        /// lookup throws, it logs a warning and returns code failure with an empty
        /// readResultResponse instead of propagating the exception.
        /// </summary>
        private string GetReadResultResponse()
        {
            bool isSuccess = true;
            string textStringElement;
            try
            {
                RegistrationSummary summary = Retrieve.Implementation.GetRegistrationSummary(ExternalRegistrationId, ExternalConfiguration);
                string textStringTemplate = "<result>" +
                                                "<resultScore>" + 
                                                    "<language>en</language>" + 
                                                    "<textString>{0}</textString>" +
                                                "</resultScore>" +
                                            "</result>";

                string score;
                // When the score is unknown, the reply has an empty textString and still carries
                // code success.
                if (!summary.ScoreIsKnown)
                {
                    score = "";
                }
                else
                {
                    // Dividing by 100 means a summary score of 85 is reported as 0.85.
                    double ltiOutcomeScore = summary.Score / 100d;
                    // Formatted with the invariant culture, so the decimal separator is always a
                    // dot.
                    score = ltiOutcomeScore.ToString(CultureInfo.InvariantCulture);
                }
                textStringElement = string.Format(textStringTemplate, score);
            }
            catch (Exception ex)
            {
                Logger.Warning("Error retrieving registration summary", ex);
                textStringElement = "";
                isSuccess = false;
            }

            // The code major and the description both follow isSuccess, so they always agree.
            return string.Format(readResultResponseTemplate,
                                 Guid.NewGuid(),
                                 isSuccess ? "success" : "failure",
                                 isSuccess ? "Result read" : "Error reading result",
                                 RequestMessageIdentifier,
                                 textStringElement
                                );
        }

        /// <summary>
        /// Checks ScoreToSet before touching the registration. A missing, non-numeric or
        /// out-of-range score returns a failure envelope with no update: "0.7" passes, "1.2" fails
        /// the range check and "abc" fails parsing. Both 0 and 1 are accepted.
        /// </summary>
        private string GetReplaceResultResponse()
        {
            string resultMessage;
            bool isSuccess = true;

            if (ScoreToSet != null)
            {
                double scoreValueParsed;
                // Float plus AllowThousands under the invariant culture accepts forms like 0.5, .5
                // or 5e-1, with a dot as the decimal separator.
                if (!Double.TryParse(ScoreToSet, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out scoreValueParsed))
                {
                    return ConstructReplaceResultResponse(false, "Score must be numeric");
                }
                else if (scoreValueParsed < 0 || scoreValueParsed > 1)
                {
                    return ConstructReplaceResultResponse(false, "Score must be between 0.0 and 1.0");
                }
            }
            else
            {
                return ConstructReplaceResultResponse(false, "No score provided");
            }

            try
            {
                var reg = ScormEngineManager.Implementation.GetRegistration(ExternalRegistrationId, ExternalConfiguration);
                // The score is parsed again with the same styles and culture as the check above,
                // so the stored value is the one that was validated.
                PersistScoreToRegistration(reg, Double.Parse(ScoreToSet, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture));
                // After the score is written into the first activity, rollup from the root
                // recomputes the dependent activity state. The touched activities decide which
                // update data is generated and then persisted.
                var activitiesTouched = reg.RollupActivityState(reg.GetRootActivity(), true);
                var updateData = reg.GenerateUpdateData(activitiesTouched);
                Delivery.Implementation.PersistRuntimeData(
                    updateData, false, ExternalRegistrationId, ExternalConfiguration, "LtiOutcomesService");
                // The success message echoes the raw request text, not the parsed number.
                resultMessage = $"Score for {SourcedId} is now {ScoreToSet}";
            }
            catch (Exception ex)
            {
                Logger.Warning("Could not update score", ex);
                resultMessage = $"Could not update score for sourcedId {SourcedId}";
                isSuccess = false;
            }
            // Failure is reported when the update threw.
            return ConstructReplaceResultResponse(isSuccess, resultMessage);
        }

        /// <summary>
        /// Writes only to reg.Activities[0], so the registration must have at least one activity.
        /// The primary objective gets a known measure equal to the score with progress status
        /// cleared, and the runtime scaled score gets the same value.
        /// </summary>
        private static void PersistScoreToRegistration(Registration reg, double scoreValue)
        {
            var activity = reg.Activities[0];
            var objective = activity.GetPrimaryObjective();
            objective.ProgressStatus = false;
            objective.MeasureStatus = true;
            objective.NormalizedMeasure = scoreValue;
            activity.RunTime.ScoreScaled = scoreValue;
        }

        private string GetDeleteResultResponse()
        {
            bool isSuccess = true;
            try
            {
                // Clears the whole registration. Any exception turns into code failure rather than
                // propagating.
                ScormEngineManager.Implementation.ClearRegistration(ExternalRegistrationId, ExternalConfiguration);
            }
            catch (Exception ex)
            {
                Logger.Warning("Could not delete registration", ex);
                isSuccess = false;
            }
            return string.Format(deleteResultResponseTemplate,
                                 Guid.NewGuid(),
                                 isSuccess ? "success" : "failure",
                                 RequestMessageIdentifier);
        }

        /// <summary>
        /// Checks run in this order: content type, parsing the Authorization header into a
        /// name-to-value map, loading the stored LTI 1.1 key and secret for this registration,
        /// comparing consumer keys, requiring oauth_body_hash, and finally OAuthUtil validation
        /// against the live request. The explicit failures throw LtiOutcomesException, whose
        /// message the caller returns to the sender.
        /// </summary>
        private void ValidateOauthHeaders()
        {
            var request = HttpUtil.GetCurrentRequest();

            var uri = request.Url.AbsoluteUri;      
            var headers = HttpUtil.GetRequestHeaders(request);
            // This is an exact string match, so a value with a parameter such as application/xml;
            // charset=utf-8 is rejected.
            if (headers["Content-Type"] != "application/xml")
            {
                throw new LtiOutcomesException("Content-Type must be application/xml");
            }

            IDictionary<string, string> authHeaders = new Dictionary<string, string>();
            var authHeaderParams = HeaderAuthentication.ParseHeader(headers["Authorization"], false);

            foreach (var param in authHeaderParams)
            {
                // Only the first '=' separates the name from the value, so a value holding '='
                // is kept whole.
                var pieces = param.Split(new[] { '=' }, 2);
                // Surrounding spaces are trimmed, and one leading and one trailing double quote
                // are removed. For example, oauth_nonce="abc" becomes key oauth_nonce with value
                // abc.
                var key = pieces[0].Trim(' ');
                var value = pieces[1].Trim(' ');

                if(value.StartsWith("\""))
                {
                    value = value.Substring(1);
                }

                if (value.EndsWith("\""))
                {
                    value = value.Substring(0, value.Length - 1);
                }

                // Add throws on a repeated parameter name, and the caller turns that into the
                // generic verification failure.
                authHeaders.Add(key, value);
            }

            // Credentials are looked up for the LTI 1.1 standard only, using the ids parsed from
            // the sourcedId.
            var credentials = LtiLinkStorage.RetrieveCredentialsForLtiReg(
                ExternalRegistrationId, ExternalConfiguration, new LearningStandard(LearningStandardValue.LTI_11));

            if (credentials == null)
            {
                throw new LtiOutcomesException("Registration does not exist");
            }

            // The credential array holds the key at index 0 and the secret at index 1.
            var key_ = credentials[0];
            var secret = credentials[1];

            // The header value is URL-decoded before comparison because OAuth percent-encodes
            // header parameter values.
            if (HttpUtility.UrlDecode(authHeaders["oauth_consumer_key"]) != key_)
            {
                throw new LtiOutcomesException("Could not verify oauth signed message");
            }

            try
            {
                // The indexer is read only so that a missing parameter throws
                // KeyNotFoundException; the discard keeps the lookup.
                _ = authHeaders["oauth_body_hash"];
            }
            catch (Exception ex)
            {
                Logger.Info("No 'oauth_body_hash' found in request headers", ex);
                throw new LtiOutcomesException("OAuth request body signing requires 'oauth_body_hash'");
            }

            // The consumer receives the key exactly as sent in the header, not the decoded form
            // compared above, together with the stored secret.
            var message = new OauthMessage(request, uri, true);
            var consumer = new OauthConsumer("about:blank", null, true, authHeaders["oauth_consumer_key"], secret, null, null);
            var accessor = new OauthAccessor(consumer);
            OAuthUtil.Validate(message, accessor);
        }

        /**
             * See the appropriate Messages Named with "replaceResult" for examples of this request style,
             * and see that spec & the basicOutcomes.xsd for details
             */
        public string ProcessLtiBasicOutcomesRequest(string outcomesRequest)
        {
            try
            {
                // The fields are filled in this order, so if parsing throws partway, the fields
                // already read keep their values. Processing stops at this stage only when
                // RequestType is still null.
                xDoc = XmlSafety.LoadUntrustedXmlFromString(outcomesRequest);
                RequestType = XmlFunctions.GetFirstNonEmptyChildNodeName(xDoc, "imsx_POXBody");
                SourcedId = XmlFunctions.GetChildTextIfNodeExists(xDoc, "sourcedGUID", "sourcedId");
                RequestMessageIdentifier = XmlFunctions.GetChildTextIfNodeExists(xDoc,
                    "imsx_POXRequestHeaderInfo", "imsx_messageIdentifier") ?? "";
                ScoreToSet = XmlFunctions.GetChildTextIfNodeExists(xDoc, "resultScore", "textString");
            }
            catch (Exception ex)
            {
                Logger.Info("Xml message could not be parsed, check formatting", ex);
                if (RequestType == null)
                {
                    return ConstructErrorResponse("Could not parse Xml");

                }

            }
            // The embedded XSD is loaded on every call and registered under the name
            // basicOutcomes.xsd.
            IDictionary<string, string> schemaMap = new Dictionary<string, string>();

            var xmlResourceString =
                ResourceUtil.GetResourceFileText("TorsaNor.Engine", "TorsaNor.ScormContentPlayer.Logic.Lti.xsd.basicOutcomes.xsd");
            schemaMap.Add("basicOutcomes.xsd", xmlResourceString);

            var xvalidator = new XmlXsdValidator(
                schemaMap);

            // Any schema failure while a RequestType is known is reported as unsupported with that
            // name. Only a missing type produces the Xml is not Valid reply.
            if (!xvalidator.IsDocumentValid(xDoc.OuterXml))
            {
                if (RequestType != null)
                {
                    return ConstructErrorResponse($"Operation not supported - {RequestType}", "unsupported");
                }
                return ConstructErrorResponse("Xml is not Valid");
 
            }

            try
            {

                // The sourcedId is expected in the form registrationId||configuration, so
                // reg-42||cfg gives parts reg-42 and cfg. A null sourcedId, or one without ||,
                // throws and is answered with Invalid SourcedId format; text after a second || is
                // ignored.
                String[] sourcedIdParts = SourcedId.Split(new[] {"||"}, StringSplitOptions.None);

                ExternalRegistrationId = Integration.Implementation.GetExternalRegistrationIdObject();
                ExternalRegistrationId.ParseFromString(sourcedIdParts[0]);
    
                ExternalConfiguration = Integration.Implementation.GetExternalConfigurationObject();
                ExternalConfiguration.ParseFromString(sourcedIdParts[1]);
            }
            catch (Exception ex)
            {
                Logger.Info("SourcedId was not in the expected format and cannot be parsed", ex);
                return ConstructErrorResponse("Invalid SourcedId format");
            }
             
            try
            {
                // Existence is checked before OAuth because the OAuth step needs this
                // registration's stored credentials.
                if (!Integration.Implementation.DoesRegistrationExist(ExternalRegistrationId, ExternalConfiguration))
                {
                    return ConstructErrorResponse("Registration does not exist");
                }
            }
            catch (Exception ex)
            {
                Logger.Info("Error locating registration for given SourcedId " + SourcedId, ex);
                return ConstructErrorResponse("Error locating registration for given SourcedId " + SourcedId); 
            }

            try
            {
                // LtiOutcomesException messages are returned verbatim, while any other exception
                // produces the generic message.
                ValidateOauthHeaders();
            }
            catch (LtiOutcomesException ex)
            {
                Logger.Info("OAuth header validation failed", ex);
                return ConstructErrorResponse(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Info("OAuth header validation failed", ex);
                return ConstructErrorResponse("Could not verify oauth signed message");
            }

            // The case labels match case-sensitively, so a type that is recognised only when case
            // is ignored falls through to unsupported.
            switch (RequestType)
            {
                case readResultRequest:
                        return GetReadResultResponse();
                case replaceResultRequest:
                        return GetReplaceResultResponse();
                case deleteResultRequest:
                        return GetDeleteResultResponse();
                
            }

            return ConstructErrorResponse($"Operation not supported - {RequestType}", "unsupported");
        }
    }
}
