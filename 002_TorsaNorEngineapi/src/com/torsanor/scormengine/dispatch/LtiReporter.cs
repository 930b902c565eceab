/*
 * Holds everything needed to post one learner's score to an LTI 1.0-extension or LTI 1.1 outcome
 * service: the target URL, the sourced id, the version, and the OAuth consumer key and shared
 * secret. The schema constructor validates these values. `Save` stores the reporter as JSON in the
 * tenant's expirable object store under a key derived from its `Id`, and `Load` restores it from
 * that key. The dispatch processor calls `Load` with the request's `ltiOutcomeInfo` and then
 * `SendReport`. `SendReport` sends either OAuth-signed form parameters (1.0) or an OAuth-signed
 * XML body (1.1). It throws unless the response holds exactly one codeMajor status equal to
 * "success".
 */
using System;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace com.torsanor.scormengine.dispatch
{
    /// <summary>
    /// A way to report LTI results back to the LTI consumer
    /// </summary>
    /// <example>
    /// string url = LtiReporter.Load(config, reporterId).GetUrl();
    /// </example>
    public class LtiReporter
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(LtiReporter));

        /// <summary>
        /// These are the only two version strings the schema constructor accepts;
        /// `GetVersionFromString` maps them to the enum.
        /// </summary>
        public const string Lti10Extension = "1.0";
        public const string Lti11 = "1.1";

        /// <summary>
        /// Lazy-man's XML.  Used for formatting Lti 1.1 result values.
        /// </summary>
        private const string ReplaceResult11Template = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><imsx_POXEnvelopeRequest xmlns=\"http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0\"><imsx_POXHeader><imsx_POXRequestHeaderInfo><imsx_version>V1.0</imsx_version><imsx_messageIdentifier>{0}</imsx_messageIdentifier></imsx_POXRequestHeaderInfo></imsx_POXHeader><imsx_POXBody><replaceResultRequest><resultRecord><sourcedGUID><sourcedId>{1}</sourcedId></sourcedGUID><result><resultScore><language>en</language><textString>{2}</textString></resultScore></result></resultRecord></replaceResultRequest></imsx_POXBody></imsx_POXEnvelopeRequest>";

        /// <summary>
        /// Leaves every property at its default; `Load` gets its values from the stored JSON
        /// instead.
        /// </summary>
        public LtiReporter() { }

        /// <summary>
        /// Assigns a new GUID `Id`, then checks the inputs in order and throws on the first one
        /// that is missing or invalid. A reporter is therefore never built with only some of its
        /// fields.
        /// </summary>
        public LtiReporter(string tenant, LtiReporterSchema reporter)
        {
            Id = Guid.NewGuid().ToString();
            if (string.IsNullOrEmpty(tenant))
            {
                throw new ArgumentNullException("tenant");
            }
            TenantName = tenant;
            if (reporter.Credentials == null || string.IsNullOrEmpty(reporter.Credentials.ConsumerKey))
            {
                throw new ArgumentNullException("reporter.Credentials.ConsumerKey");
            }
            ConsumerKey = reporter.Credentials.ConsumerKey;
            if (string.IsNullOrEmpty(reporter.Credentials.SharedSecret))
            {
                throw new ArgumentNullException("reporter.Credentials.SharedSecret");
            }
            SharedSecret = reporter.Credentials.SharedSecret;
            if (reporter.Version == null)
            {
                throw new ArgumentNullException("reporter.Version");
            }
            if (reporter.Version != Lti10Extension && reporter.Version != Lti11)
            {
                throw new ArgumentException("Invalid version: " + reporter.Version, "reporter.Version");
            }
            Version = GetVersionFromString(reporter.Version);
            if (string.IsNullOrEmpty(reporter.OutcomeUrl))
            {
                throw new ArgumentNullException("reporter.OutcomeUrl");
            }
            LtiOutcomeUrl = reporter.OutcomeUrl;
            if (string.IsNullOrEmpty(reporter.SourcedId))
            {
                throw new ArgumentNullException("reporter.SourcedId");
            }
            SourcedId = reporter.SourcedId;
        }

        public string Id { get; set; }

        /// <summary>
        /// Not serialized, so `Save` does not store it; `Load` sets it again from the configuration
        /// it is given.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public string TenantName { get; set; }

        public string SourcedId { get; set; }

        public LtiReporterVersion Version { get; set; }

        public string LtiOutcomeUrl { get; set; }

        public string ConsumerKey { get; set; }

        /// <summary>
        /// Unlike `TenantName`, this is serialized, so `Save` stores the secret together with the
        /// rest of the object.
        /// </summary>
        public string SharedSecret { get; set; }

        public override string ToString()
        {
            // A null or empty secret is shown as it is; any other value is shown as asterisks, so
            // the debug log of a loaded reporter does not print the secret.
            string maskedSecret = string.IsNullOrEmpty(SharedSecret) ? SharedSecret : "********";
            return string.Format(
                "ID: {0}\r\nSourcedId: {1}\r\nVersion: {2}\r\nLtiOutcomeUrl: {3}\r\nConsumerKey: {4}\r\nSharedSecret: {5}", Id,
                SourcedId, Version, LtiOutcomeUrl, ConsumerKey, maskedSecret);
        }

        /// <summary>
        /// Send the given score to the LTI Consumer.
        /// </summary>
        /// <param name="score">Score for this attempt as a decimal between 0.0 and 1.0.</param>
        public void SendReport(string score)
        {
            // Every version other than `Lti10Extension`, including an unset default, takes the 1.1
            // path.
            if (Version == LtiReporterVersion.Lti10Extension)
            {
                Send10Score(score);
            }
            else
            {
                Send11Score(score);
            }
        }

        private Accessor GetAccessor()
        {
            // Only the consumer key and shared secret from this reporter are used to sign the
            // request.
            Consumer c = new Consumer("about:blank#OAuth+CallBack+NotUsed", null, true, ConsumerKey, SharedSecret, null,
                                      null);
            return new Accessor(c);
        }

        /// <remarks>
        /// <para>See 
        /// http://www.imsglobal.org/lti/blti/bltiv1p0/ltibasicv1p0.html#_Toc311174346
        /// ("Append Score Using 1.0 LTI")
        /// </para>
        /// </remarks>
        public void Send10Score(string score)
        {
            // The score and sourced id travel as form parameters that are covered by the OAuth
            // signature.
            OAuthRequest r = new OAuthRequest("POST", LtiOutcomeUrl, GetAccessor());
            r.Parameters.Add("lti_message_type", "basic-lis-updateresult");
            r.Parameters.Add("lti_version", "LTI-1p0");
            r.Parameters.Add("sourcedid", SourcedId);
            r.Parameters.Add("result_resultscore_textstring", score);
            r.Parameters.Add("result_resultvaluesourcedid", "decimal");

            HttpRequestBasicResponse response = OAuthUtil.MakeOAuthRequest(r, false);
            string responseString = response.BodyString;
            Logger.DebugFormat("Got result from 1.0 LTI: {0}", responseString);

            XmlDocument x = XmlSafety.LoadUntrustedXmlFromString(responseString);
            XmlNodeList nl = x.SelectNodes("/message_response/statusinfo/codemajor/text()");
            // Exactly one codemajor text node is required; zero or several nodes throw a generic
            // `Exception` that includes the raw response.
            if (nl == null || nl.Count != 1)
            {
                throw new Exception("Invalid XML response format: " + responseString);
            }
            string success = nl[0].InnerText.Trim();
            // The comparison is case-insensitive after trimming, so " Success " passes and
            // "failure" throws.
            if (!String.Equals(success, "success", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidArgumentException("LTI Outcome Service responded with failure status; score is likely invalid");
            }
        }

        private string GetReplaceResult11Xml(string score)
        {
            // Each call gets a fresh GUID as its message identifier. `SecurityElement.Escape`
            // turns, for example, "0.5<" into "0.5&lt;", so a value cannot break the XML.
            return string.Format(ReplaceResult11Template, Guid.NewGuid(),
                System.Security.SecurityElement.Escape(SourcedId),
                System.Security.SecurityElement.Escape(score));
        }

        public void Send11Score(string score)
        {
            OAuthRequest r = new OAuthRequest("POST", LtiOutcomeUrl, GetAccessor());
            string xml = GetReplaceResult11Xml(score);
            r.Body = xml;
            // The payload is an XML body rather than form parameters, so a body hash is what ties
            // the body to the OAuth signature.
            r.IncludeBodyHash = true;
            r.ContentTypeOverride = "application/xml";

            HttpRequestBasicResponse response = OAuthUtil.MakeOAuthRequest(r, true);
            string responseString = response.BodyString;
            Logger.DebugFormat("Got result from 1.1 LTI: {0}", responseString);

            XmlDocument x = XmlSafety.LoadUntrustedXmlFromString(responseString);
            const string xpath = "/imsx_POXEnvelopeResponse/imsx_POXHeader/imsx_POXResponseHeaderInfo/imsx_statusInfo/imsx_codeMajor/text()";
            XmlNamespaceManager nm = new XmlNamespaceManager(x.NameTable);
            nm.AddNamespace("lti", "http://www.imsglobal.org/services/ltiv1p1/xsd/imsoms_v1p0");
            // The response elements are namespaced, so every "/imsx" step is rewritten to
            // "/lti:imsx", giving for example "/lti:imsx_POXEnvelopeResponse/...", to match them
            // with the registered prefix.
            XmlNodeList nl = x.SelectNodes(xpath.Replace("/imsx", "/lti:imsx"), nm);
            Logger.DebugFormat("Found {0} nodes", nl.Count);
            if (nl == null || nl.Count != 1)
            {
                throw new Exception("Invalid XML response format: " + responseString);
            }
            string success = nl[0].InnerText.Trim();
            if (!String.Equals(success, "success", StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidArgumentException("LTI Outcome Service responded with failure status; score is likely invalid");
            }
        }

        /// <summary>
        /// Exact ordinal match on "1.0" or "1.1"; anything else throws `ArgumentException`.
        /// </summary>
        private static LtiReporterVersion GetVersionFromString(string versionString)
        {
            if (versionString == Lti10Extension)
            {
                return LtiReporterVersion.Lti10Extension;
            }
            if (versionString == Lti11)
            {
                return LtiReporterVersion.Lti11;
            }
            throw new ArgumentException("unrecognized LTI version: " + versionString, "versionString");
        }

        /// <summary>
        /// Stores the JSON under a key derived from `Id`, with a lifetime in seconds taken from the
        /// tenant's `DispatchLtiSessionTimeSeconds` setting. `TenantName` must already be set,
        /// because the tenant configuration is built from it.
        /// </summary>
        public void Save()
        {
            ExternalConfiguration config = ExternalConfiguration.CreateForTenantName(TenantName);
            int ttlSeconds = config.Settings.DispatchLtiSessionTimeSeconds;
            ConfigurationManager.GetSystemSettings();
            string key = ScormObjectKeyMapper.DispatchLtiOutcomeUrl(Id);
            string objectData = new JsonConverter().SerializeToJSON(this);
            ExpirableObjectStoreFactory.GetScormObjectStore(config).set(key, ttlSeconds, objectData);
        }

        /// <summary>
        /// Uses the same key mapping as `Save`, so `reporterId` must be the `Id` of a saved
        /// reporter. `TenantName` is filled in from the configuration because it is not part of the
        /// stored JSON.
        /// </summary>
        public static LtiReporter Load(ExternalConfiguration config, string reporterId)
        {
            IObjectStore s = ExpirableObjectStoreFactory.GetScormObjectStore(config);
            string key = ScormObjectKeyMapper.DispatchLtiOutcomeUrl(reporterId);
            JsonConverter converter = new JsonConverter();
            LtiReporter loaded = (LtiReporter)converter.DeserializeJSON((string)s.get(key), typeof(LtiReporter));
            loaded.TenantName = config.InvariantEngineTenantName;
            return loaded;
        }
    }
}
