/*
 * Checks an LTI 1.3 launch token for a dispatch and turns it into a redirect to the LTI player
 * page. The constructor looks up the dispatch's destination and its stored platform configuration,
 * picks the signing key by the token's kid, verifies the token and checks its claims. It then
 * copies the learner and exit details into public fields. Those fields, together with the lazily
 * loaded dispatch, feed the player URL that Respond redirects to. Construction must finish before
 * Respond or the URL builders are called.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NodaTime;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Lti;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using com.torsanor.scormengine.dispatch;
using com.torsanor.scormengine.dispatch.db;
using com.torsanor.scormengine.dispatch.model;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.Engine.api.implementation.dispatch
{
    class Lti13Request
    {
        public String DispatchId;
        public String LearnerId;
        public String LearnerName;
        public String RedirectOnExitUrl;
        public String LtiOutcomeInfo;
        public ExternalConfiguration ExternalConfig;

        private IDictionary<string, Object> JwtClaims;

        /// <summary>
        /// Cache behind the Dispatch property; it stays null until first access.
        /// </summary>
        private Dispatch dispatch;

        /// <summary>
        /// DispatchId and ExternalConfig are assigned first because the Dispatch property reads
        /// both for the destination lookup. Lookups before the try block raise their own
        /// exceptions. Any failure inside the try, including a missing claim read by indexer, is
        /// rethrown as UnauthorizedException with the original as inner exception.
        /// </summary>
        public Lti13Request(ExternalConfiguration configuration, string dispatchId, string jwt)
        {
            ExternalConfig = configuration;
            DispatchId = dispatchId;
 
            IDataHelper dataHelper = ExternalConfig.CreateDataHelper();
            Destination destination = DestinationDAO.Instance.LookupByApiId(dataHelper, ExternalConfig.EngineTenant.Id, Dispatch.DestinationId);
            string serializedLti13Configuration = Lti13ToolHelper.LazyLoadSerializedLti13Config(destination, Dispatch.DestinationId, ExternalConfig, true);
            Lti13DestinationPersistedConfiguration platformConfig = Destination.GetPlatformStoredConfigFromString(serializedLti13Configuration);
            try
            {
                string kid = JwtRS256Token.ValidateHeaderAndGetKid(jwt);
                // The candidate keys come from the current key, the old key and the old key's
                // expiry; GetJsonWebKeySet decides which of them the set holds.
                TorsaNor.ScormContentPlayer.Logic.Utilities.JsonWebKey key = FindPublicKeyWithKid(kid, platformConfig.PublicKey, platformConfig.OldPublicKey, platformConfig.OldKeyExpiry);

                JwtClaims = JwtRS256Token.ParseAndValidate(jwt, key, null);
                ValidateJwtClaims();
            }
            catch (Exception e)
            {
                throw new UnauthorizedException("Access to this resource is not allowed", e);
            }
            // learnerId needs no presence check here because ValidateJwtClaims already rejects
            // tokens that lack it. The name and exit URL fall back to empty strings, but
            // LtiOutcomeInfo falls back to null, which GetScoreReportingParameters treats as no
            // score reporting.
            LearnerId = JwtClaims["learnerId"].ToString();
            LearnerName = JwtClaims.ContainsKey("learnerFullName") && JwtClaims["learnerFullName"] != null ? JwtClaims["learnerFullName"].ToString() : "";
            RedirectOnExitUrl = JwtClaims.ContainsKey("redirectOnExitUrl") && JwtClaims["redirectOnExitUrl"] != null ? JwtClaims["redirectOnExitUrl"].ToString() : "";
            LtiOutcomeInfo = JwtClaims.ContainsKey("ltiOutcomeInfo") && JwtClaims["ltiOutcomeInfo"] != null ? JwtClaims["ltiOutcomeInfo"].ToString() : null;
            
        }
        
        /// <summary>
        /// Returns the first key whose Kid equals the given kid by case-sensitive ordinal
        /// comparison. A null or empty set, or no match, throws ValidationException naming the kid.
        /// </summary>
        private JsonWebKey FindPublicKeyWithKid(string kid, string publicKeyString, string oldPublicKeyString, ZonedDateTime? oldKeyExpiry)
        {
            var publicKeySet = JwkRS256Key.GetJsonWebKeySet(publicKeyString, oldPublicKeyString, oldKeyExpiry);
            if (publicKeySet != null && publicKeySet.Keys != null && publicKeySet.Keys.Count > 0)
            {
                foreach (var key in publicKeySet.Keys)
                {
                    if (String.Equals(key.Kid, kid))
                    {
                        return key;
                    }
                } 
            }
            throw new ValidationException("Could not find public key with given kid: " + kid);
        }

        public void Respond()
        {
            HttpUtil.ResponseRedirect(HttpUtil.GetCurrentResponse(),GetLtiPlayerUrl(), true);
        }
        
        /// <summary>
        /// With Ignore handling, null values are dropped, so ltiOutcomeUrl is omitted when there is
        /// no outcome info. The dispatch configuration, built from the tenant name and the dispatch
        /// record, travels as a JSON string in the config parameter.
        /// </summary>
        public string BuildLtiPlayerQueryString()
        {
            IDictionary<string, string> queryParaMap = new Dictionary<string, string>();
            queryParaMap.Add("studentId", LearnerId);
            queryParaMap.Add("studentName", LearnerName);
            queryParaMap.Add("redirectOnExitUrl", RedirectOnExitUrl);
            queryParaMap.Add("ltiOutcomeUrl",  GetScoreReportingParameters());

            DispatchConfiguration dispatchConfig = new DispatchConfiguration(ExternalConfig.EngineTenantName, Dispatch);
            string configAsJsonString = new JsonConverter().SerializeToJSON(dispatchConfig);

            queryParaMap.Add("config", configAsJsonString);

            return '?' + UrlUtilities.MakeQueryString(queryParaMap, UrlUtilities.NullParamterHandling.Ignore);
        }

        /// <summary>
        /// Builds the callback URL the player reports results to, or returns null when
        /// LtiOutcomeInfo is null or empty.
        /// </summary>
        public string GetScoreReportingParameters()
        {
            if (!string.IsNullOrEmpty(LtiOutcomeInfo))
            {
                IDictionary<string, string> queryParaMap = new Dictionary<string, string>();
                queryParaMap.Add("methodName", TorsaNor.ScormContentPlayer.Logic.Dispatch.DispatchRequestType.AssignmentandGradeServices.ToString());
                queryParaMap.Add("tenant", ExternalConfig.EngineTenantName);
                queryParaMap.Add("ltiOutcomeInfo", LtiOutcomeInfo);
                // The score and state parameters carry the literal tokens _SCORE_ and _STATE_
                // rather than real values.
                queryParaMap.Add("score", "_SCORE_");
                queryParaMap.Add("ltiState", "_STATE_");
            
                return DispatchRequestProcessor.Url + '?' + UrlUtilities.MakeQueryString(queryParaMap);
            }

            return null;
        }

        /// <summary>
        /// The base URL comes from system settings, not from the request; the fixed page path and
        /// the query string are appended as they are.
        /// </summary>
        public string GetLtiPlayerUrl()
        {
            ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();
            string dispatchBaseUrl = systemSettings.DispatchBaseUrl;
            string ltiPlayerUrl = dispatchBaseUrl + "/lti/ltiDispatch.html";

            return ltiPlayerUrl + BuildLtiPlayerQueryString();
        }

        /// <summary>
        /// Loads the dispatch by API id on first use and caches it. A null lookup result is not
        /// cached, so the next access queries again.
        /// </summary>
        private Dispatch Dispatch
        {
            get
            {
                if (dispatch == null)
                {
                    ExternalConfiguration configuration = this.ExternalConfig;
                    IDataHelper dataHelper = configuration.CreateDataHelper();
                    // The local variable shadows the field; the assignment on the next line is
                    // what fills the cache.
                    Dispatch dispatch = DispatchDAO.Instance.LookupByApiId(dataHelper, configuration.EngineTenant, DispatchId); //Get other dispatch params from the database
                    this.dispatch = dispatch;
                }
                return this.dispatch;
            }
        }

        /// <summary>
        /// The checks run in order: learnerId present, issuer, audience, tenant, then expiry. The
        /// first failure throws ValidationException, which the constructor rewraps as
        /// UnauthorizedException.
        /// </summary>
        private void ValidateJwtClaims()
        {
            //validate learnerId is present
            if (!JwtClaims.ContainsKey("learnerId") || JwtClaims["learnerId"] == null)
            {
                throw new ValidationException(string.Format("JWT was expected to contain the property '{0}', but did not.", "learnerId"));
            }

            //validate issuer is correct
            //has the format "toolUrlName_tenantName", ie: "tool1_default"
            string expectedIssuer = string.Format("{0}_{1}", Dispatch.DestinationId, ExternalConfig.EngineTenantName);
            // The comparison ignores case, so an issuer that differs from the expected value only
            // in letter case still passes.
            if (!String.Equals(JwtClaims[Lti13Common.ISSUER_IDENTIFIER_CLAIM].ToString(), expectedIssuer, StringComparison.OrdinalIgnoreCase))
            {
                throw new ValidationException(string.Format("Given claim {0} does not contain the required value {1}", Lti13Common.ISSUER_IDENTIFIER_CLAIM, expectedIssuer));
            }

            //validate audience is correct
            //has the format dispatch/dispatches/dispatchId/launches, ie: dispatch/dispatches/testdispatch/launches
            string prefix = @"dispatch/dispatches/";
            string suffix = @"/launches";
            string audience = JwtClaims[Lti13Common.AUDIENCE_CLAIM].ToString();
            // The dispatch id is the text between the first prefix and the next suffix after it.
            // For dispatch/dispatches/abc/launches that gives abc, which is compared with
            // DispatchId ignoring case. An audience missing either marker is rejected.
            if (audience.Contains(prefix) && audience.Contains(suffix))
            {
                int startDispatchIdIndex = (audience.IndexOf(prefix, 0) + prefix.Length);
                int endDispatchIdIndex = audience.IndexOf(suffix, startDispatchIdIndex);
                string dispatchIdFromAudience = audience.Substring(startDispatchIdIndex, (endDispatchIdIndex - startDispatchIdIndex));
                if (!String.Equals(dispatchIdFromAudience, DispatchId, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ValidationException(string.Format("Given claim {0} does not correspond to this dispatch Id {1}", Lti13Common.AUDIENCE_CLAIM, DispatchId));
                }
            }
            else
            {
                throw new ValidationException(string.Format("Given claim '{0}' is  not properly formatted", Lti13Common.AUDIENCE_CLAIM));
            }

            //validate tenantName is correct
            if (!String.Equals(JwtClaims["tenant"].ToString(), ExternalConfig.EngineTenantName, StringComparison.OrdinalIgnoreCase))
            {
                throw new ValidationException(string.Format("Given claim {0} does not contain the required value {1}", "tenant", ExternalConfig.EngineTenantName));
            }

            //validate expiry
            long currMilliSecsSinceEpoch = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            // Integer division drops the milliseconds, so a token whose exp equals the current
            // whole second is still accepted. For example, exp 1000 at 1000.9 s gives 1000 < 1000,
            // which is false.
            long currSecondsSinceEpoch = currMilliSecsSinceEpoch/1000; //exp is in seconds since epoch
            // exp must parse as a whole number; a non-numeric value makes long.Parse throw, and
            // the constructor turns that into UnauthorizedException.
            long expirySecondsSinceEpoch = long.Parse(JwtClaims[Lti13Common.EXPIRY_CLAIM].ToString());
            if (expirySecondsSinceEpoch < currSecondsSinceEpoch)
            {
                throw new ValidationException(Lti13Common.EXPIRY_CLAIM + " claim has passed");
            }
        }
    }
}
