/*
 * Holds what is needed to post one learner's score to an LTI 1.3 platform's grade service, and
 * does the posting. The constructor fills the fields and a new Guid id. Save writes the object as
 * JSON under a key built from that id, with a time-to-live from the tenant settings. Load reads it
 * back by id and restores the tenant name that the JSON leaves out. SendReport resolves the
 * destination's platform configuration, gets an access token with a signed client assertion,
 * creates a line item when the grading claim has none, and posts the score to that line item's
 * scores url.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using com.torsanor.scormengine.dispatch.db;
using com.torsanor.scormengine.dispatch.model;
using Newtonsoft.Json.Linq;
using NodaTime;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using static TorsaNor.ScormContentPlayer.Logic.Lti.AssignmentAndGradesCommon;

namespace com.torsanor.scormengine.dispatch
{
    /// <summary>
    /// Sends the score of an LTI 1.3 dispatch launch back to the platform through the Assignment
    /// and Grade Services: it is saved in the object store when the launch token is signed, and
    /// loaded again by id (the token's ltiOutcomeInfo claim) when the dispatched content reports.
    /// </summary>
    public class Lti13Reporter
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(Lti13Reporter));

        public Lti13Reporter() { }

        public Lti13Reporter(string tenant, string learnerId, string resourceLinkId, string resourceLinkTitle,
            string destinationId, GradingClaim gradingClaim)
        {
            // Only the tenant is checked here, although SendReport later reads GradingClaim and
            // looks up DestinationId.
            if (string.IsNullOrEmpty(tenant))
            {
                throw new ArgumentNullException("tenant");
            }
            // The Guid is the only varying part of the object-store key, so each reporter is saved
            // under its own key.
            Id = Guid.NewGuid().ToString();
            TenantName = tenant;
            LearnerId = learnerId;
            ResourceLinkId = resourceLinkId;
            ResourceLinkTitle = resourceLinkTitle;
            DestinationId = destinationId;
            GradingClaim = gradingClaim;
        }

        public string Id { get; set; }

        /// <summary>
        /// Left out of the stored JSON. Load sets it from the configuration it was given, and Save
        /// and SendReport use it to rebuild that configuration.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public string TenantName { get; set; }

        public string LearnerId { get; set; }

        public string ResourceLinkId { get; set; }

        public string ResourceLinkTitle { get; set; }

        public string DestinationId { get; set; }

        public GradingClaim GradingClaim { get; set; }

        public override string ToString()
        {
            return string.Format("ID: {0}\r\nLearnerId: {1}\r\nResourceLinkId: {2}\r\nDestinationId: {3}\r\nLineItem: {4}\r\nLineItems: {5}",
                Id, LearnerId, ResourceLinkId, DestinationId,
                GradingClaim == null ? null : GradingClaim.lineitem, GradingClaim == null ? null : GradingClaim.lineitems);
        }

        public void Save()
        {
            ExternalConfiguration config = ExternalConfiguration.CreateForTenantName(TenantName);
            // The time-to-live handed to the store is the tenant's DispatchLtiSessionTimeSeconds
            // setting.
            int ttlSeconds = config.Settings.DispatchLtiSessionTimeSeconds;
            string key = ScormObjectKeyMapper.DispatchLtiAssignmentAndGrades(Id);
            string objectData = new JsonConverter().SerializeToJSON(this);
            ExpirableObjectStoreFactory.GetScormObjectStore(config).set(key, ttlSeconds, objectData);
        }

        public static Lti13Reporter Load(ExternalConfiguration config, string reporterId)
        {
            IObjectStore s = ExpirableObjectStoreFactory.GetScormObjectStore(config);
            string key = ScormObjectKeyMapper.DispatchLtiAssignmentAndGrades(reporterId);
            string stored = (string)s.get(key);
            // A null from the store, meaning no entry under this id, becomes NotFoundException
            // instead of a null reporter.
            if (stored == null)
            {
                throw new NotFoundException("LTI 1.3 reporter not found: " + reporterId);
            }
            Lti13Reporter loaded = (Lti13Reporter)new JsonConverter().DeserializeJSON(stored, typeof(Lti13Reporter));
            loaded.TenantName = config.InvariantEngineTenantName;
            return loaded;
        }

        /// <summary>
        /// Posts the score (a decimal between 0.0 and 1.0) to the line item of the launch.
        /// </summary>
        /// <param name="ltiState">One of the *_LTI_STATE values: completed, passed and failed mark
        /// the activity as completed; any other state leaves it in progress.</param>
        public void SendReport(string score, string ltiState)
        {
            double scoreGiven;
            // Parsed with the invariant culture, so "0.85" gives 0.85 while "0,85" throws
            // InvalidArgumentException before any network call.
            if (!double.TryParse(score, NumberStyles.Float, CultureInfo.InvariantCulture, out scoreGiven))
            {
                throw new InvalidArgumentException("Invalid score: " + score);
            }

            ExternalConfiguration config = ExternalConfiguration.CreateForTenantName(TenantName);
            IDataHelper dataHelper = config.CreateDataHelper();
            // The destination is looked up by its API id within the tenant. Its stored LTI 1.3
            // settings supply the client id, the keys and the token url used below.
            Destination destination = DestinationDAO.Instance.LookupByApiId(dataHelper, config.EngineTenant.Id, DestinationId);
            Lti13DestinationPersistedConfiguration platform = Destination.GetPlatformStoredConfigFromString(
                Lti13ToolHelper.LazyLoadSerializedLti13Config(destination, DestinationId, config, false));

            string accessToken = GetAccessToken(platform);
            string lineItem = GradingClaim.lineitem;
            // Without a line item in the claim, one is created first through the line items url.
            // The new item's id is used for this report only.
            if (string.IsNullOrEmpty(lineItem))
            {
                lineItem = CreateLineItem(accessToken);
            }

            var scoreSchema = new SendScoreForLineItemSchema
            {
                userId = LearnerId,
                scoreGiven = scoreGiven,
                scoreMaximum = 1.0,
                timestamp = SystemClock.Instance.GetCurrentInstant().InUtc(),
                activityProgress = (ltiState == COMPLETED_LTI_STATE || ltiState == PASSED_LTI_STATE || ltiState == FAILED_LTI_STATE)
                    ? COMPLETED_ACTIVITY_PROGRESS : IN_PROGRESS_ACTIVITY_PROGRESS,
                gradingProgress = FULLY_GRADED_GRADING_PROGRESS
            };
            string body = new JsonConverter().SerializeToJSON(scoreSchema);
            // AppendPath puts /scores before any query string of the line item url.
            string response = Send("POST", AppendPath(lineItem, "/scores"), SCORES_MEDIA_TYPE, body, "Bearer " + accessToken);
            Logger.DebugFormat("Got result from LTI 1.3 score service: {0}", response);
        }

        private string CreateLineItem(string accessToken)
        {
            // A claim with neither a line item nor a line items url ends the report here.
            if (string.IsNullOrEmpty(GradingClaim.lineitems))
            {
                throw new InvalidArgumentException("The grading claim holds neither a line item nor a line items url.");
            }
            var lineItem = new CreateLineItemSchema
            {
                label = string.IsNullOrEmpty(ResourceLinkTitle) ? ResourceLinkId : ResourceLinkTitle,
                scoreMaximum = 1.0,
                resourceLinkId = ResourceLinkId
            };
            string response = Send("POST", GradingClaim.lineitems, LINE_ITEM_MEDIA_TYPE,
                new JsonConverter().SerializeToJSON(lineItem), "Bearer " + accessToken);
            // The platform's reply must be JSON with an id field. That id serves as the url of the
            // new line item.
            return (string)JObject.Parse(response)["id"];
        }

        /// <summary>
        /// Client credentials grant with a JWT client assertion signed by the destination's key.
        /// </summary>
        private string GetAccessToken(Lti13DestinationPersistedConfiguration platform)
        {
            // JWT times are seconds since the Unix epoch, hence the division of milliseconds by
            // 1000.
            long now = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow) / 1000;
            IDictionary<string, object> claims = new Dictionary<string, object>();
            claims["iss"] = platform.ClientId;
            claims["sub"] = platform.ClientId;
            claims["aud"] = platform.PlatformAccessTokenUrl;
            claims["iat"] = now;
            // The assertion is valid for 300 seconds: an iat of 1000 gives an exp of 1300.
            claims["exp"] = now + 300;
            // A fresh Guid gives each assertion its own JWT id.
            claims[JWT_ID_CLAIM] = Guid.NewGuid().ToString();
            // The key id is taken from the destination's public JWK and passed to the token
            // builder alongside the private key that signs the assertion.
            string kid = JwkRS256Key.JsonWebKeyFromString(platform.PublicKey).Kid;
            string assertion = new JwtRS256Token(kid).Build(claims, platform.PrivateKey);

            // Each form value is URL-encoded. The claim's scopes are joined with spaces, and a
            // null scope list sends an empty scope.
            string form = "grant_type=" + HttpUtility.UrlEncode(EXPECTED_GRANT_TYPE)
                + "&client_assertion_type=" + HttpUtility.UrlEncode(EXPECTED_CLIENT_ASSERTION_TYPE)
                + "&client_assertion=" + HttpUtility.UrlEncode(assertion)
                + "&scope=" + HttpUtility.UrlEncode(string.Join(" ", GradingClaim.scope ?? new List<string>()));
            // No Authorization header is sent; the client assertion in the form body authenticates
            // this token request.
            string response = Send("POST", platform.PlatformAccessTokenUrl, "application/x-www-form-urlencoded", form, null);
            var token = (AccessTokenResponse)new JsonConverter().DeserializeJSON(response, typeof(AccessTokenResponse));
            return token.access_token;
        }

        /// <summary>
        /// Adds a path segment before the query string: "https://p/li/1?x=y" + "/scores" gives
        /// "https://p/li/1/scores?x=y".
        /// </summary>
        private static string AppendPath(string url, string path)
        {
            // Only the first '?' counts; a url without one simply gets the path appended.
            int q = url.IndexOf('?');
            return q < 0 ? url + path : url.Substring(0, q) + path + url.Substring(q);
        }

        private static string Send(string method, string url, string contentType, string body, string authorization)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            request.ContentType = contentType;
            // A null authorization leaves the header unset, which GetAccessToken relies on.
            if (authorization != null)
            {
                request.Headers[HttpRequestHeader.Authorization] = authorization;
            }
            // ContentLength is the UTF-8 byte count, which can exceed the character count for
            // non-ASCII text.
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            request.ContentLength = bytes.Length;
            using (Stream s = request.GetRequestStream())
            {
                s.Write(bytes, 0, bytes.Length);
            }
            // Only the response phase is wrapped. GetResponse throws WebException for error
            // statuses and connection failures, and these become InvalidArgumentException with the
            // url. A failure while writing the body propagates as WebException.
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                throw new InvalidArgumentException("LTI 1.3 platform refused the request to " + url + ": " + e.Message);
            }
        }
    }
}
