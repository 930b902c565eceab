/*
 * Handles an LTI 1.0 basic launch: it checks the launch parameters, verifies the OAuth signature
 * against the dispatch's launch secret, then redirects the browser to the dispatch player page.
 * The oauth_consumer_key parameter is parsed into a tenant name and a dispatch id. Those select
 * the tenant configuration and the dispatch record, which is loaded once and cached in a field.
 * Learner identity, return URL, an optional score-reporting callback and the serialized dispatch
 * configuration become the player's query string. Respond runs both validations before building
 * that URL, so a rejected launch throws before any outcome record is saved.
 */
using System;
using System.Collections.Generic;
using DB = com.torsanor.scormengine.dispatch.db.DispatchDAO;
using Dispatch = com.torsanor.scormengine.dispatch.model.Dispatch;
using Exceptions = TorsaNor.ScormContentPlayer.Util.Exceptions;
using HttpRequest = System.Web.HttpRequest;
using HttpResponse = System.Web.HttpResponse;
using Logging = TorsaNor.ScormContentPlayer.Logic.Logging;
using LtiReporterSchema = TorsaNor.Engine.api.v2.Models.LtiReporterSchema;
using NotFoundException = TorsaNor.ScormContentPlayer.Util.Exceptions.NotFoundException;
using ExternalConfiguration = TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration;
using HttpParameterHelper = TorsaNor.ScormContentPlayer.Logic.Api.HttpParameterHelper;
using LtiConsumerKey = TorsaNor.ScormContentPlayer.Logic.Dispatch.LtiConsumerKey;
using OAuthCredentialsSchema = TorsaNor.Engine.api.v2.Models.OAuthCredentialsSchema;
using OAuthUtilities = TorsaNor.ScormContentPlayer.Logic.OAuth.OAuthUtil;
using ParameterHelper = TorsaNor.ScormContentPlayer.Logic.Api.ParameterHelper;
using JsonConverter = TorsaNor.ScormContentPlayer.Logic.Json.JsonConverter;
using CoreDispatchRequestType = TorsaNor.ScormContentPlayer.Logic.Dispatch.DispatchRequestType;
using UnauthorizedException = TorsaNor.ScormContentPlayer.Util.Exceptions.UnauthorizedException;
using UrlUtilities = TorsaNor.ScormContentPlayer.Logic.UrlUtilities;
using ValidationException = TorsaNor.ScormContentPlayer.Util.Exceptions.ValidationException;
using ISystemSettings = TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings.ISystemSettings;
using ITenantSettings = TorsaNor.ScormContentPlayer.Logic.Configuration.GeneratedConfigurationSettings.ITenantSettings;
using ConfigurationManager = TorsaNor.ScormContentPlayer.Logic.Configuration.ConfigurationManager;
using Consumer = TorsaNor.ScormContentPlayer.Logic.OAuth.Consumer;
using IDataHelper = TorsaNor.ScormContentPlayer.DataHelp.IDataHelper;
using Accessor = TorsaNor.ScormContentPlayer.Logic.OAuth.Accessor;
using Message = TorsaNor.ScormContentPlayer.Logic.OAuth.Message;
using HttpUtil = TorsaNor.ScormContentPlayer.Util.HttpUtil;
using DispatchRequestProcessor = com.torsanor.scormengine.dispatch.DispatchRequestProcessor;

namespace com.torsanor.scormengine.dispatch
{
    public class LtiRequest
    {
        private static readonly Logging.ILogger Logger = Logging.LoggingFacade.GetLogger(typeof (LtiRequest));
        /// <summary>
        /// Every failure turned into UnauthorizedException carries this one text, so a malformed
        /// key, an unknown dispatch and a bad signature all look alike to the caller.
        /// </summary>
        private const string OAuthFailedMessage = "OAuth authentication failed";

        private readonly HttpRequest request;
        private readonly ParameterHelper parameters;
        /// <summary>
        /// Null until the Dispatch property first loads it; one LtiRequest serves one HTTP request,
        /// so the cached value never goes stale within it.
        /// </summary>
        private Dispatch dispatch;

        public LtiRequest(HttpRequest request)
        {
            this.request = request;
            parameters = new HttpParameterHelper(this.request);
        }

        #region Validation Helpers

        /// <summary>
        /// Null and empty values both throw ValidationException; a whitespace-only value passes and
        /// is returned unchanged.
        /// </summary>
        private string AssertParameterGiven(string parameterName)
        {
            string value = parameters.GetUnexpectedParameter(parameterName);
            if (string.IsNullOrEmpty(value))
            {
                throw new ValidationException(parameterName + " was missing or empty");
            }
            return value;
        }

        /// <summary>
        /// The consumer key is re-read and re-parsed on every access. A parse failure
        /// (ArgumentException) is reported as an authentication failure, not a validation failure.
        /// </summary>
        private string TenantName
        {
            get
            {
                try
                {
                    return new LtiConsumerKey(OAuthConsumerKey).TenantName;
                }
                catch(ArgumentException argumentException)
                {
                    throw new UnauthorizedException(OAuthFailedMessage, argumentException);
                }
            }
        }

        /// <summary>
        /// Builds a new tenant configuration on each access; callers that need it twice should keep
        /// it in a local, as the Dispatch getter does.
        /// </summary>
        private ExternalConfiguration ExternalConfig => ExternalConfiguration.CreateForTenantName(TenantName);

        /// <summary>
        /// A missing key throws ValidationException from AssertParameterGiven before any parsing
        /// happens.
        /// </summary>
        private string OAuthConsumerKey => AssertParameterGiven("oauth_consumer_key");

        private string DispatchId
        {
            get
            {
                try
                {
                    return new LtiConsumerKey(OAuthConsumerKey).DispatchId;
                }
                catch(ArgumentException argumentException)
                {
                    throw new UnauthorizedException(OAuthFailedMessage, argumentException);
                }
            }
        }

        /// <summary>
        /// Loads the dispatch by its API id within the key's tenant on first use. An unknown id
        /// surfaces as UnauthorizedException, because the id came from the client-supplied consumer
        /// key.
        /// </summary>
        private Dispatch Dispatch
        {
            get
            {
                if (dispatch == null)
                {
                    var externalConfig = ExternalConfig;
                    IDataHelper helper = externalConfig.CreateDataHelper();
                    try
                    {
                        // This local shadows the field; the next line is what fills the cache.
                        Dispatch dispatch = DB.Instance.LookupByApiId(helper, externalConfig.EngineTenant, DispatchId);
                        this.dispatch = dispatch;
                    }
                    catch(NotFoundException notFoundException)
                    {
                        throw new UnauthorizedException(OAuthFailedMessage, notFoundException);
                    }
                }
                return this.dispatch;
            }
        }

        /// <summary>
        /// Comparison is ordinal and case-sensitive: "LTI-1P0" for lti_version is rejected, and the
        /// message echoes the received value.
        /// </summary>
        private void AssertParameterEqual(string parameterName, string requiredValue)
        {
            string val = AssertParameterGiven(parameterName);
            if (!string.Equals(val, requiredValue))
            {
                throw new ValidationException(parameterName + " must have a value of `" + requiredValue +
                                              "`, got `" + val + "`");
            }
        }

        public void ValidateRequiredLtiParameters()
        {
            // The method check ignores case, so "post" is accepted.
            if (!string.Equals(request.HttpMethod, "POST", StringComparison.OrdinalIgnoreCase))
            {
                throw new ValidationException("LTI Request must be an HTTP POST");
            }

            AssertParameterEqual("lti_message_type", "basic-lti-launch-request");
            AssertParameterEqual("lti_version", "LTI-1p0");
            AssertParameterGiven("resource_link_id");
        }

        /// <summary>
        /// The Dispatch lookup runs before the try block. A bad key or unknown dispatch therefore
        /// throws UnauthorizedException directly and is not logged here. Any exception from
        /// signature validation is logged at Info and wrapped.
        /// </summary>
        public void ValidateRequestIsAuthorized()
        {
            Message oauthMessage = new Message(request);
            string sharedSecret = Dispatch.LaunchSecret;
            Consumer oauthConsumer = new Consumer("about:blank", null, true, OAuthConsumerKey, sharedSecret, null);
            Accessor oauthAccessor = new Accessor(oauthConsumer);
            try
            {
                OAuthUtilities.Validate(oauthMessage, oauthAccessor);
            }
            catch(Exception e)
            {
                Logger.Info("OAuth authorization failed", e);
                throw new UnauthorizedException(OAuthFailedMessage, e);
            }
        }

        #endregion

        #region Values Calculation

        /// <summary>
        /// Returns null when the parameter is absent. The raw value, which may be an email or a
        /// name, is written to the debug log.
        /// </summary>
        private string GetParameterAndLog(string parameterName)
        {
            var val = parameters.GetUnexpectedParameter(parameterName);

            Logger.DebugFormat("Got value for {0}: `{1}`", parameterName, val);
            return val;
        }

        /// <summary>
        /// Precedence is email, then user_id, then a fresh random GUID. Only null falls through, so
        /// an empty email is returned as is. Because the GUID fallback is random, two calls without
        /// either parameter yield different ids.
        /// </summary>
        public string GetLearnerId()
        {
            var email = GetParameterAndLog("lis_person_contact_email_primary");
            if(email != null)
            {
                return email;
            }
            var uid = GetParameterAndLog("user_id");
            return uid ?? Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Produces "Family, Given". For example, given " Ada " and family "Lovelace" gives
        /// "Lovelace, Ada". With only a full name "Ada, Lovelace", the commas are removed, giving
        /// "Ada Lovelace, UNKNOWN", so the result keeps exactly one separator.
        /// </summary>
        public string GetLearnerName()
        {
            var fullName = GetParameterAndLog("lis_person_name_full");
            var firstName = GetParameterAndLog("lis_person_name_given");
            var lastName = GetParameterAndLog("lis_person_name_family");
            if(!string.IsNullOrEmpty(firstName) && !string.IsNullOrEmpty(lastName))
            {
                return lastName.Trim() + ", " + firstName.Trim();
            }
            if(!string.IsNullOrEmpty(fullName))
            {
                return fullName.Replace(",", "").Trim() + ", " + "UNKNOWN";
            }
            // Only null is replaced here. With family "Lovelace" and an empty given name, the
            // result is "Lovelace, ", and the given part is never trimmed.
            firstName = firstName ?? "GivenNameNotProvided";
            lastName = lastName ?? "FamilyNameNotProvided";
            return lastName.Trim() + ", " + firstName;
        }
        
        public string GetRedirectUrl()
        {
            var val = GetParameterAndLog("launch_presentation_return_url");
            // An absent return URL becomes "" rather than null.
            return val ?? "";
        }

        /// <summary>
        /// Returns null when no outcome URL is usable or when lis_result_sourcedid is missing.
        /// Otherwise it saves an LtiReporter record and returns a dispatch callback URL. Each
        /// successful call saves another record.
        /// </summary>
        public string GetScoreReportingParameters()
        {
            var lti11OutcomeUrl = GetParameterAndLog("lis_outcome_service_url");
            bool hasLti11Url = !string.IsNullOrEmpty(lti11OutcomeUrl);
            var lti10OutcomeUrl = GetParameterAndLog("ext_ims_lis_basic_outcome_url");
            bool hasLti10Url = !string.IsNullOrEmpty(lti10OutcomeUrl);
            // This setting only matters when both URLs are present.
            bool preferLti10 = ExternalConfig.Settings.DispatchDebugPreferLti10;

            LtiReporterSchema ltiReporter = new LtiReporterSchema();
            // Traces: both URLs present with preferLti10 false gives 1.1; with it true gives 1.0.
            // Only the 1.1 URL gives 1.1 regardless of the setting. Only the 1.0 URL gives 1.0.
            if (hasLti11Url && (!preferLti10 || !hasLti10Url))
            {
                // LTI 1.1
                ltiReporter.Version = "1.1";
                ltiReporter.OutcomeUrl = lti11OutcomeUrl;
            }
            else if (hasLti10Url)
            {
                // LTI 1.0
                ltiReporter.Version = "1.0";
                ltiReporter.OutcomeUrl = lti10OutcomeUrl;
            }
            else
            {
                Logger.Info("Neither LTI 1.0 extension or LTI 1.1 outcome services specified. Returning...");
                return null;
            }


            string ltiSourcedId = GetParameterAndLog("lis_result_sourcedid");
            if (string.IsNullOrEmpty(ltiSourcedId))
            {
                Logger.InfoFormat("Got outcome URL {0} but no sourced ID", ltiReporter.OutcomeUrl);
                return null;
            }
            ltiReporter.SourcedId = ltiSourcedId;
            // Outcome reporting is signed with the same consumer key and launch secret that
            // authenticated this launch.
            ltiReporter.Credentials = new OAuthCredentialsSchema()
            {
                ConsumerKey = OAuthConsumerKey,
                SharedSecret = Dispatch.LaunchSecret
            };

            // Save runs before Id is read below, so the callback refers to the stored record.
            LtiReporter ltiInfo = new LtiReporter(TenantName, ltiReporter);
            ltiInfo.Save();

            IDictionary<string, string> queryParameters = new Dictionary<string, string>();
            // The score value is the literal placeholder _SCORE_ rather than a number.
            queryParameters.Add("methodName", CoreDispatchRequestType.LtiOutcome.ToString());
            queryParameters.Add("tenant", TenantName);
            queryParameters.Add("ltiOutcomeInfo", ltiInfo.Id);
            queryParameters.Add("score", "_SCORE_");

            return DispatchRequestProcessor.Url + "?" + UrlUtilities.MakeQueryString(queryParameters);
        }

        #endregion

        #region Redirect URL Calculation

        /// <summary>
        /// Parameter order matters only for the string layout. GetScoreReportingParameters may hit
        /// the database, and it triggers the Dispatch lookup if that has not already run. The
        /// result starts with "?" so it can be appended directly to a base URL.
        /// </summary>
        public string BuildLtiPlayerQueryString()
        {
            IDictionary<string, string> queryParameters = new Dictionary<string, string>();

            queryParameters.Add("studentId", GetLearnerId());
            queryParameters.Add("studentName", GetLearnerName());

            queryParameters.Add("redirectOnExitUrl", GetRedirectUrl());

            // This may be null when no outcome service is usable.
            // NullParamterHandling.Empty below keeps such entries from breaking the
            // query string.
            queryParameters.Add("ltiOutcomeUrl", GetScoreReportingParameters());

            // The whole dispatch configuration travels as one JSON string in the "config"
            // parameter.
            DispatchConfiguration dispatchConfig = new DispatchConfiguration(TenantName, Dispatch);
            JsonConverter converter = new JsonConverter();
            string serializedConfig = converter.SerializeToJSON(dispatchConfig);
            queryParameters.Add("config", serializedConfig);

            return "?" +
                UrlUtilities.MakeQueryString(queryParameters, UrlUtilities.NullParamterHandling.Empty);
        }

        public string GetLtiPlayerUrl()
        {
            // The player page path is fixed; only the base URL comes from system settings.
            ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();
            string baseUrl = systemSettings.DispatchBaseUrl + "/lti/ltiDispatch.html";

            return baseUrl + BuildLtiPlayerQueryString();
        }

        #endregion

        /// <summary>
        /// Order is required: parameter validation, then the signature check, then URL building.
        /// Building the URL saves outcome info, so it must not run for a launch that fails either
        /// check.
        /// </summary>
        public void Respond(HttpResponse response)
        {
            ValidateRequiredLtiParameters();
            ValidateRequestIsAuthorized();
            HttpUtil.ResponseRedirect(response, GetLtiPlayerUrl());
        }
    }
}
