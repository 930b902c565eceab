/*
 * Gives typed read and write access to the API, web hook, postback and CORS settings, and
 * registers their definitions. Each getter reads the raw text for a setting id through
 * InternalGetSettingById and converts it to a bool, int, enum, string array or merged JSON object,
 * or returns it as is. If conversion fails, the getter logs the raw value and throws
 * ConfigurationSettingException with the id, the raw text and the original error. Each setter
 * turns the value back into text, passes it to ValidateSetting and only then writes it to
 * writeableStore. The two static initializers build a SettingDefinition per setting and add each
 * one to AllSettings and AllAliases, plus a few extra alias names.
 */
using System;
using System.Web.SessionState;

using TorsaNor.ScormContentPlayer.Logic.Logging;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings {

        // API settings

        /// <summary>
        /// Controls whether or not deleting a course through the API should also attempt to delete the course's files.
        /// </summary>
        public virtual bool ApiCourseDeleteAttemptDeleteFiles {
            // Reads the raw text with true as the second argument. bool.Parse accepts only "true"
            // or "false", in any letter case and with surrounding white space. Any other text, or
            // a null raw value, throws and is handled by the catch below.
            get {
                string unparsedValue = InternalGetSettingById(ApiCourseDeleteAttemptDeleteFilesSettingId, true);
                try {
                    return bool.Parse(unparsedValue);
                } catch (Exception e) {
                    // The raw text goes into the log before the exception is wrapped, so the bad
                    // stored value can still be seen even if a caller catches and ignores the
                    // exception.
                    Logger.Error("Could not parse ApiCourseDeleteAttemptDeleteFiles value: " + unparsedValue, e);
                    // Every getter in this class ends the same way: any parse failure becomes a
                    // ConfigurationSettingException carrying the setting id, the raw text and the
                    // original exception as its inner cause.
                    throw new ConfigurationSettingException(ApiCourseDeleteAttemptDeleteFilesSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            // SerializeObject produces the text form, ValidateSetting checks it under the setting
            // id, and only then is it Put. Keeping validation before the write means the store is
            // not touched until that check has returned.
            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiCourseDeleteAttemptDeleteFilesSettingId, unparsedValue);
                writeableStore.Put(ApiCourseDeleteAttemptDeleteFilesSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// Maximum amount of seconds from now an API token expiration may be set to, when creating a token.
        /// </summary>
        public virtual int ApiMaxAuthTokenLifetimeSeconds {
            // int.Parse takes an optional sign and surrounding white space. Text such as "1.5" or
            // "8h" throws FormatException, and anything beyond Int32 range, such as "3000000000",
            // throws OverflowException; both end up in the catch. The registered default "28800"
            // parses to 28800 seconds, which is 28800 / 3600 = 8 hours.
            get {
                string unparsedValue = InternalGetSettingById(ApiMaxAuthTokenLifetimeSecondsSettingId, true);
                try {
                    return int.Parse(unparsedValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiMaxAuthTokenLifetimeSeconds value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiMaxAuthTokenLifetimeSecondsSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            // Uses the same serialize, validate, write order as the other setters. An int value
            // always has a text form, so any rejection can only come from ValidateSetting or the
            // store.
            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiMaxAuthTokenLifetimeSecondsSettingId, unparsedValue);
                writeableStore.Put(ApiMaxAuthTokenLifetimeSecondsSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// Configuration for WebHookAuth plugin. See Integrating With Engine / Web Hooks in documentation
        /// </summary>
        public virtual JObject WebHookAuthConfiguration {
            // This is the only getter that passes false as the second argument. It also fetches
            // every stored entry for the id from UnderlyingStore, and ParseMergedJson builds one
            // JObject from the single raw value together with those entries. This matches the
            // "secretMergedJson" type and null default given to the definition in
            // InitializeApiSettings.
            get {
                string unparsedValue = InternalGetSettingById(WebHookAuthConfigurationSettingId,false);
                IList<SettingValueInfo> parts = UnderlyingStore.GetAll(WebHookAuthConfigurationSettingId);
                try {
                    return ParseMergedJson(unparsedValue, parts);
                } catch (Exception e) {
                    // Only the single raw value is logged here; the entries fetched with GetAll
                    // are not included in the message or in the wrapped exception.
                    Logger.Error("Could not parse WebHookAuthConfiguration value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(WebHookAuthConfigurationSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                // The whole JObject is serialized into one string and stored under the id. The
                // separate entries that the getter reads with GetAll are not written or changed by
                // this setter.
                string unparsedValue = SerializeObject(value);
                ValidateSetting(WebHookAuthConfigurationSettingId, unparsedValue);
                writeableStore.Put(WebHookAuthConfigurationSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// Custom user agent header to set for web hook requests.
        /// </summary>
        public virtual string WebHookCustomUserAgent {
            get {
                // The stored text is returned without conversion, and the getter adds no trimming
                // or format check of its own. The registered default for this setting is an empty
                // string.
                string unparsedValue = InternalGetSettingById(WebHookCustomUserAgentSettingId, true);
                try {
                    return unparsedValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse WebHookCustomUserAgent value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(WebHookCustomUserAgentSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                // Even plain strings go through SerializeObject rather than being stored directly,
                // so every setter writes whatever form that method produces.
                string unparsedValue = SerializeObject(value);
                ValidateSetting(WebHookCustomUserAgentSettingId, unparsedValue);
                writeableStore.Put(WebHookCustomUserAgentSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// If true, will override the /ping API resource's authorization requirement and allow for reaching the /ping API endpoint without credentials. Expected use case in health check or other monitoring systems.
        /// </summary>
        public virtual bool ApiAllowUnauthorizedPing {
            // Parsed with bool.Parse like the other flags. The definition registered in
            // InitializeApiSettings gives it Base level and the default "false", so the getter
            // returns false until a value is stored.
            get {
                string unparsedValue = InternalGetSettingById(ApiAllowUnauthorizedPingSettingId, true);
                try {
                    return bool.Parse(unparsedValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiAllowUnauthorizedPing value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiAllowUnauthorizedPingSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiAllowUnauthorizedPingSettingId, unparsedValue);
                writeableStore.Put(ApiAllowUnauthorizedPingSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// A comma/whitespace delimited list of accepted regexes to match against CORS request Origins. Currently only used with xAPI requests.
        /// </summary>
        public virtual string[] CORSOriginDomainWhitelist
        {
            get
            {
                // ParseDelimitedString turns the raw text into an array of entries. The definition
                // in InitializeCORSSettings gives this setting the type "delimitedString" and an
                // empty default.
                string unparsedValue = InternalGetSettingById(CORSOriginDomainWhitelistSettingId, true);
                try
                {
                    // Any exception from the split is caught below, logged with the raw text and
                    // rethrown as ConfigurationSettingException.
                    return ParseDelimitedString(unparsedValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse CORSOriginDomainWhitelist value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(CORSOriginDomainWhitelistSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set
            {
                // Uses SerializeAsDelimitedString instead of SerializeObject, so the array is
                // stored in the delimited text form that ParseDelimitedString in the getter reads
                // back.
                string unparsedValue = SerializeAsDelimitedString(value);
                ValidateSetting(CORSOriginDomainWhitelistSettingId, unparsedValue);
                writeableStore.Put(CORSOriginDomainWhitelistSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// The HTTP response header indicating the response to the request can be exposed when the flag is true. Currently only used with xAPI requests.
        /// </summary>
        public virtual bool CORSAllowCredentials
        {
            get
            {
                // Tenant-level flag with the default "false" in InitializeCORSSettings. Any text
                // other than true or false in some letter case fails in bool.Parse and is wrapped
                // below.
                string unparsedValue = InternalGetSettingById(CORSAllowCredentialsSettingId, true);
                try
                {
                    return bool.Parse(unparsedValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse CORSAllowCredentials value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(CORSAllowCredentialsSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set
            {
                // Uses the same serialize, validate, write sequence as the other bool settings.
                string unparsedValue = SerializeObject(value);
                ValidateSetting(CORSAllowCredentialsSettingId, unparsedValue);
                writeableStore.Put(CORSAllowCredentialsSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// A comma/whitespace delimited list of additional values to add to default set returned in the Access-Control-Allow-Headers response header. Currently only used with xAPI requests.
        /// </summary>
        public virtual string[] CORSAdditionalAllowedHeaders
        {
            get
            {
                // Read and split in the same way as CORSOriginDomainWhitelist; only the setting id
                // differs.
                string unparsedValue = InternalGetSettingById(CORSAdditionalAllowedHeadersSettingId, true);
                try
                {
                    return ParseDelimitedString(unparsedValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse CORSAdditionalAllowedHeaders value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(CORSAdditionalAllowedHeadersSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set
            {
                // Stores the array in the same delimited form the getter splits, keeping reads and
                // writes of this setting symmetric.
                string unparsedValue = SerializeAsDelimitedString(value);
                ValidateSetting(CORSAdditionalAllowedHeadersSettingId, unparsedValue);
                writeableStore.Put(CORSAdditionalAllowedHeadersSettingId, unparsedValue);
            }
        }  

        /// <summary>
        /// The URL of a registration rollup postback that should be received after re-importing a course package in the API.
        /// </summary>
        public virtual string ApiRollupRegistrationPostBackUrl {
            get {
                // The URL text is returned unchanged; this getter applies no URL parsing or check.
                string unparsedValue = InternalGetSettingById(ApiRollupRegistrationPostBackUrlSettingId, true);
                try {
                    return unparsedValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiRollupRegistrationPostBackUrl value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationPostBackUrlSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                // The URL is serialized and validated under its id before it is written.
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiRollupRegistrationPostBackUrlSettingId, unparsedValue);
                writeableStore.Put(ApiRollupRegistrationPostBackUrlSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// Only applies to the v1 API: whether registration report rollups should occur synchronously. Note: this is a list value, because it may be desirable to configure this at a different level (system, tenant, application), even though the value is just 'true' or 'false'.
        /// </summary>
        public virtual bool ApiRollupRegistrationSynchronous {
            get {
                // The raw text is parsed as a bool even though the setting is described as a list
                // value. Whatever InternalGetSettingById returns must reduce to a single "true" or
                // "false" for this parse to succeed.
                string unparsedValue = InternalGetSettingById(ApiRollupRegistrationSynchronousSettingId, true);
                try {
                    return bool.Parse(unparsedValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiRollupRegistrationSynchronous value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationSynchronousSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                // A bool is serialized and stored as one value under the id, using the same
                // sequence as the other flags.
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiRollupRegistrationSynchronousSettingId, unparsedValue);
                writeableStore.Put(ApiRollupRegistrationSynchronousSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// The authentication type that should be used for authenticating registration rollup postbacks.
        /// </summary>
        public virtual string ApiRollupRegistrationAuthType {
            get {
                // The auth type name is returned as stored. Interpreting it is left to the caller.
                string unparsedValue = InternalGetSettingById(ApiRollupRegistrationAuthTypeSettingId, true);
                try {
                    return unparsedValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiRollupRegistrationAuthType value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationAuthTypeSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiRollupRegistrationAuthTypeSettingId, unparsedValue);
                writeableStore.Put(ApiRollupRegistrationAuthTypeSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// The username to use in basic authentication when posting results to ApiRollupRegistrationPostBackUrl.
        /// </summary>
        public virtual string ApiRollupRegistrationAuthUser {
            get {
                // The user name is returned as stored, with no conversion.
                string unparsedValue = InternalGetSettingById(ApiRollupRegistrationAuthUserSettingId, true);
                try {
                    return unparsedValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiRollupRegistrationAuthUser value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationAuthUserSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiRollupRegistrationAuthUserSettingId, unparsedValue);
                writeableStore.Put(ApiRollupRegistrationAuthUserSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// The password to use in basic authentication when posting results to ApiRollupRegistrationPostBackUrl.
        /// </summary>
        public virtual string ApiRollupRegistrationAuthPassword {
            get {
                // The password is returned as stored; this getter neither decodes it nor checks
                // it.
                string unparsedValue = InternalGetSettingById(ApiRollupRegistrationAuthPasswordSettingId, true);
                try {
                    return unparsedValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiRollupRegistrationAuthPassword value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationAuthPasswordSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                // The password goes through the same SerializeObject, ValidateSetting and Put
                // sequence as every other string setting.
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiRollupRegistrationAuthPasswordSettingId, unparsedValue);
                writeableStore.Put(ApiRollupRegistrationAuthPasswordSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// The format the tenant would like to receive registration rollup postbacks in.
        /// </summary>
        public virtual string ApiRollupRegistrationFormat {
            get {
                // The format name is returned as stored, so matching it against known formats
                // happens outside this getter.
                string unparsedValue = InternalGetSettingById(ApiRollupRegistrationFormatSettingId, true);
                try {
                    return unparsedValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiRollupRegistrationFormat value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationFormatSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiRollupRegistrationFormatSettingId, unparsedValue);
                writeableStore.Put(ApiRollupRegistrationFormatSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// The number of seconds to allow postback requests to take before we consider the attempt a failure and move on.
        /// </summary>
        public virtual int ApiPostbackTimeoutSeconds {
            get {
                // int.Parse rules apply: a non-integer or out-of-range value throws and is wrapped
                // below. A negative number such as "-5" parses without error here, because this
                // getter checks no range.
                string unparsedValue = InternalGetSettingById(ApiPostbackTimeoutSecondsSettingId, true);
                try {
                    return int.Parse(unparsedValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiPostbackTimeoutSeconds value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiPostbackTimeoutSecondsSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiPostbackTimeoutSecondsSettingId, unparsedValue);
                writeableStore.Put(ApiPostbackTimeoutSecondsSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// The version of the Data Model in which to post registration rollup postbacks.
        /// </summary>
        public virtual ApiVersion ApiPostbackDataModelVersion
        {
            get
            {
                // ParseEnum turns the raw text into an ApiVersion. Text it cannot map causes an
                // exception, which is wrapped below like the other parse failures.
                string unparsedValue = InternalGetSettingById(ApiPostbackDataModelVersionSettingId, true);
                try
                {
                    return ParseEnum<ApiVersion>(unparsedValue, typeof(ApiVersion));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ApiPostbackDataModelVersion value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiPostbackDataModelVersionSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set
            {
                // The enum value is serialized with SerializeObject and validated before it is
                // written.
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiPostbackDataModelVersionSettingId, unparsedValue);
                writeableStore.Put(ApiPostbackDataModelVersionSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// Whether registration rollup postbacks should be sent during the session launched by this API request. Rollup may not be up to date when session ends but API Postback should still be applied to registration level rollup figures.
        /// </summary>
        public virtual bool ApiRollupRegistrationDuringSession {
            get {
                // Parsed with bool.Parse; an empty or missing value fails the parse and is
                // reported through ConfigurationSettingException.
                string unparsedValue = InternalGetSettingById(ApiRollupRegistrationDuringSessionSettingId, true);
                try {
                    return bool.Parse(unparsedValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ApiRollupRegistrationDuringSession value: " + unparsedValue, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationDuringSessionSettingId, unparsedValue, "The value is not valid", e);
                }
            }

            set {
                string unparsedValue = SerializeObject(value);
                ValidateSetting(ApiRollupRegistrationDuringSessionSettingId, unparsedValue);
                writeableStore.Put(ApiRollupRegistrationDuringSessionSettingId, unparsedValue);
            }
        }

        /// <summary>
        /// Initialize all the API-related settings.
        /// </summary>
        private static void InitializeApiSettings() {
            // The SettingDefinition arguments are, in order: id, level, permission, an empty
            // LearningStandardValue array, type name, alias name, default text, two further values
            // and a description. This first entry is a System-level string with no alias and the
            // default "~". The local variables in this method share names with the instance
            // properties but hold definitions, not setting values.
            SettingDefinition ApiAlternateIdDelimiter = new SettingDefinition(ApiAlternateIdDelimiterSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", "~",null, false, "A delimiter that may be used instead of | when passing External IDs to API calls, since | can be a problem in URL paths.");
			// Each definition is added to AllSettings under its own id.
			AllSettings.Add(ApiAlternateIdDelimiterSettingId, ApiAlternateIdDelimiter);
			// Each definition is also added to AllAliases under its own id, so the alias map
			// resolves a setting's primary id as well as the extra names added further down.
			AllAliases.Add(ApiAlternateIdDelimiterSettingId, ApiAlternateIdDelimiter);

			// Unlike most entries here, this one uses the Server permission. Its default is
			// "/api/".
			SettingDefinition ApiRoot = new SettingDefinition(ApiRootSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string", "", "/api/",null, false, "The root path (under the main application path) for the API (before the API version).");
			AllSettings.Add(ApiRootSettingId, ApiRoot);
			AllAliases.Add(ApiRootSettingId, ApiRoot);

			// Typed as "secretString" with an empty default.
			SettingDefinition NancyConsolePassword = new SettingDefinition(NancyConsolePasswordSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "secretString", "", "",null, false, "Password for the Nancy Diagnostic Console (/CyririoEngine/_Nancy). Leave blank to disable. (.NET only)");
			AllSettings.Add(NancyConsolePasswordSettingId, NancyConsolePassword);
			AllAliases.Add(NancyConsolePasswordSettingId, NancyConsolePassword);

			// The local name differs from the id it registers; the key used in both maps is
			// ApiImportResultsPostBackUrlSettingId. This is a Tenant-level setting with an empty
			// default.
			SettingDefinition ApiImportPostBackUrl = new SettingDefinition(ApiImportResultsPostBackUrlSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "secretString", "", "",null, false, "Specifies a URL to which to post import results, will convert username:password@hostname to basic authentication if provided. You can use the value 'noop' to disable postbacks configured at a lower level (e.g., disable postbacks for a single tenant when a value has been configured at the system level for everyone).");
			AllSettings.Add(ApiImportResultsPostBackUrlSettingId, ApiImportPostBackUrl);
			AllAliases.Add(ApiImportResultsPostBackUrlSettingId, ApiImportPostBackUrl);

			// The fifth argument names the alias "ApiRollupRegistrationProcessorSleepSeconds", and
			// the default is 300 seconds, which is 5 minutes.
			SettingDefinition ApiPostbackProcessorSleepSeconds = new SettingDefinition(ApiPostbackProcessorSleepSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "int", "ApiRollupRegistrationProcessorSleepSeconds", "300",null, false, "How long to sleep between checking for postback tasks to retry (note: the first try is always immediate, either by being synchronous or by triggering an async check of the queue.)");
			AllSettings.Add(ApiPostbackProcessorSleepSecondsSettingId, ApiPostbackProcessorSleepSeconds);
			AllAliases.Add(ApiPostbackProcessorSleepSecondsSettingId, ApiPostbackProcessorSleepSeconds);
			// The alias name is mapped to the same definition object with the indexer instead of
			// Add. On a standard dictionary, the indexer replaces an existing key where Add would
			// throw.
			AllAliases["ApiRollupRegistrationProcessorSleepSeconds"] = ApiPostbackProcessorSleepSeconds;

			// The default list size is "100".
			SettingDefinition ApiResultLimit = new SettingDefinition( ApiResultLimitSettingId,ConfigurationSettingsLevel.System,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"int","","100",null,false,"Maximum number of items to return in a list at once.");
        	AllSettings.Add(ApiResultLimitSettingId, ApiResultLimit);
			AllAliases.Add(ApiResultLimitSettingId, ApiResultLimit);
			
			// The default here is the smaller "10", used for the case named in the description.
			SettingDefinition ApiResultLimitSinceNotSpecified = new SettingDefinition(ApiResultLimitSinceNotSpecifiedSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "int", "", "10", null, false, "Maximum number of items to return in a list at once when the 'since' parameter is available and not used. The only reason since is not a required parameter is to make testing the API easy, and long lists are not required for that.");
			AllSettings.Add(ApiResultLimitSinceNotSpecifiedSettingId, ApiResultLimitSinceNotSpecified);
			AllAliases.Add(ApiResultLimitSinceNotSpecifiedSettingId, ApiResultLimitSinceNotSpecified);

			// A Base-level bool with the default "false".
			SettingDefinition ApiDoNotCheckAuthentication = new SettingDefinition(ApiDoNotCheckAuthenticationSettingId,ConfigurationSettingsLevel.Base,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","false",null,false,"For use when API authentication will be handled by a proxy or other software outside of Engine. All API calls will be allowed, IsAllowed() will not be called.");
        	AllSettings.Add(ApiDoNotCheckAuthenticationSettingId, ApiDoNotCheckAuthentication);
			AllAliases.Add(ApiDoNotCheckAuthenticationSettingId, ApiDoNotCheckAuthentication);
			
			// The v1 API defaults to off ("false").
			SettingDefinition ApiEnableV1 = new SettingDefinition( ApiEnableV1SettingId,ConfigurationSettingsLevel.Base,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","false",null,false,"Is the v1 API enabled? If false requests to the v1 API will be rejected regardless of the credential specified.");
        	AllSettings.Add(ApiEnableV1SettingId, ApiEnableV1);
			AllAliases.Add(ApiEnableV1SettingId, ApiEnableV1);
			
			// The v2 API defaults to on ("true"), the opposite of the v1 default above.
			SettingDefinition ApiEnableV2 = new SettingDefinition( ApiEnableV2SettingId,ConfigurationSettingsLevel.Base,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","true",null,false,"Is the v2 API enabled? If false requests to the v2 API will be rejected regardless of the credential specified.");
        	AllSettings.Add(ApiEnableV2SettingId, ApiEnableV2);
			AllAliases.Add(ApiEnableV2SettingId, ApiEnableV2);
			
			SettingDefinition ApiIndentJson = new SettingDefinition( ApiIndentJsonSettingId,ConfigurationSettingsLevel.Base,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","false",null,false,"Format the JSON returned from the API nicely, useful when developing but should usually be turned off in production for performance and payload size reasons.");
        	AllSettings.Add(ApiIndentJsonSettingId, ApiIndentJson);
			AllAliases.Add(ApiIndentJsonSettingId, ApiIndentJson);
			
			// Typed as "accounts" and given the alias "ApiBasicAccounts", which is registered with
			// the indexer two lines below.
			SettingDefinition ApiBasicSystemAccounts = new SettingDefinition(ApiBasicSystemAccountsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application,new LearningStandardValue[0],"accounts","ApiBasicAccounts","",null,false,"A set of basic auth \"accounts\" comprising different API users for the system. The setting takes the form of `username:password[:role]` (the role is optional). A bcrypt password hash may be used for the password portion. At this moment, the only valid role is `root`.");
			AllSettings.Add(ApiBasicSystemAccountsSettingId, ApiBasicSystemAccounts);
			AllAliases.Add(ApiBasicSystemAccountsSettingId,ApiBasicSystemAccounts);
			// Points the alias name at the system accounts definition; the tenant accounts
			// definition below gets no extra alias.
			AllAliases["ApiBasicAccounts"] = ApiBasicSystemAccounts;
			
			// Also typed as "accounts", but at Tenant level and with no alias.
			SettingDefinition ApiBasicTenantAccounts = new SettingDefinition(ApiBasicTenantAccountsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application,new LearningStandardValue[0],"accounts","","",null,false,"A set of basic auth \"accounts\" comprising different API users for a particular tenant. The setting takes the form of `username:password[:role]`, where the role is optional. At this moment, the only valid role is `tenant`.");
			AllSettings.Add(ApiBasicTenantAccountsSettingId, ApiBasicTenantAccounts);
			AllAliases.Add(ApiBasicTenantAccountsSettingId,ApiBasicTenantAccounts);
			
			// The default is null rather than an empty string, as it is for
			// WebHookAuthConfiguration below.
			SettingDefinition ApiTokenSecret = new SettingDefinition( ApiTokenSecretSettingId,ConfigurationSettingsLevel.Tenant,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"secretString","",null,null,false,"Secret used to sign tokens generated by the API, currently used in signed launch links. If the string starts with '0x' the remainder will be interpreted as hexidecimal.");
        	AllSettings.Add(ApiTokenSecretSettingId, ApiTokenSecret);
			AllAliases.Add(ApiTokenSecretSettingId, ApiTokenSecret);
			
			// The default is "24" hours.
			SettingDefinition ApiTokenPostbackValidHours = new SettingDefinition( ApiTokenPostbackValidHoursSettingId,ConfigurationSettingsLevel.Tenant,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"int","","24",null,false,"Number of hours the token used to authenticate SCORM runtime postbacks (when using signed launch links) is valid.");
        	AllSettings.Add(ApiTokenPostbackValidHoursSettingId, ApiTokenPostbackValidHours);
			AllAliases.Add(ApiTokenPostbackValidHoursSettingId, ApiTokenPostbackValidHours);
			
			// A Tenant-level bool with the default "false".
			SettingDefinition ApiUseSignedLaunchLinks = new SettingDefinition( ApiUseSignedLaunchLinksSettingId,ConfigurationSettingsLevel.Tenant,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","false",null,false,"If enabled, launch links generated by the API will be signed, and only signed launch links will be accepted by the player (so launch links must be generated via the API).");
        	AllSettings.Add(ApiUseSignedLaunchLinksSettingId, ApiUseSignedLaunchLinks);
			AllAliases.Add(ApiUseSignedLaunchLinksSettingId, ApiUseSignedLaunchLinks);
			
			// The default is the relative path "defaultui/import".
			SettingDefinition ImportLinkLocation = new SettingDefinition(ImportLinkLocationSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", "defaultui/import",null,false,"The path to the import page used when you have generated an import URL to POST to.");
			AllSettings.Add(ImportLinkLocationSettingId, ImportLinkLocation);
			AllAliases.Add(ImportLinkLocationSettingId, ImportLinkLocation);

			// Given the alias "DefaultRedirectLocation", which the indexer assignment below also
			// points at this definition.
			SettingDefinition DefaultImportRedirectLocation = new SettingDefinition(DefaultImportRedirectLocationSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "DefaultRedirectLocation", "defaultui/defaultredirect",null,false,"Default redirect URL to redirect to after import via `defaultui\\import` page if none was supplied.");
			AllSettings.Add(DefaultImportRedirectLocationSettingId, DefaultImportRedirectLocation);
			AllAliases.Add(DefaultImportRedirectLocationSettingId, DefaultImportRedirectLocation);
			// Maps the alias name to the same definition object.
			AllAliases["DefaultRedirectLocation"] = DefaultImportRedirectLocation;

			// This is the first definition in this method with true as the ninth argument; the
			// next three entries also use true.
			SettingDefinition PackagePropertiesLocation = new SettingDefinition(PackagePropertiesLocationSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[0], "string", "", "defaultui/packagepropertieseditor", null, true,"Location of the package properties editor page");
			AllSettings.Add(PackagePropertiesLocationSettingId, PackagePropertiesLocation);
			AllAliases.Add(PackagePropertiesLocationSettingId, PackagePropertiesLocation);

            // A Tenant-level bool with the default "true".
            SettingDefinition ApiManifestImportIsSynchronous = new SettingDefinition( ApiManifestImportIsSynchronousSettingId,ConfigurationSettingsLevel.Tenant,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","true",null, true ,"Only applies the v1 API: Determines whether manifest imports are run synchronously or asynchronously. Because manifest imports do not involve decompressing a zip archive, processing them synchronously should not cause performance issues. However, we've provided the option to process them asynchronously for customers who regularly import very complicated manifests.");
			AllSettings.Add(ApiManifestImportIsSynchronousSettingId, ApiManifestImportIsSynchronous);
			AllAliases.Add(ApiManifestImportIsSynchronousSettingId, ApiManifestImportIsSynchronous);
			
			// Tenant level with an empty default, so by default no course ID matches.
			SettingDefinition ApiImportManifestValidationOnlyCourseId = new SettingDefinition( ApiImportManifestValidationOnlyCourseIdSettingId,ConfigurationSettingsLevel.Tenant,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"string","","",null, true ,"Only applies the v1 API: When the course ID of the course to import matches this setting, Engine will validate the manifest and return just like a normal import, but without persisting the course to the database.");
			AllSettings.Add(ApiImportManifestValidationOnlyCourseIdSettingId, ApiImportManifestValidationOnlyCourseId);
			AllAliases.Add(ApiImportManifestValidationOnlyCourseIdSettingId, ApiImportManifestValidationOnlyCourseId);
			
			// Base level with an empty default.
			SettingDefinition ApiConfigurationSystemTenantName = new SettingDefinition( ApiConfigurationSystemTenantNameSettingId,ConfigurationSettingsLevel.Base,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"string","","",null, true ,"Tenant name to use with the API to allow configuring system settings via `/{tenant}/configuration` (by using the 'system tenant'). Note: to avoid confusion, this tenant can not be used anywhere else.");
			AllSettings.Add(ApiConfigurationSystemTenantNameSettingId, ApiConfigurationSystemTenantName);
			AllAliases.Add(ApiConfigurationSystemTenantNameSettingId, ApiConfigurationSystemTenantName);
			
			// A System-level bool with the default "false".
			SettingDefinition ApiPingCheckDatabase = new SettingDefinition( ApiPingCheckDatabaseSettingId,ConfigurationSettingsLevel.System,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","false",null, false ,"Determines whether a simple connectivity check of the Engine database should occur in the execution of the /ping resource.");
			AllSettings.Add(ApiPingCheckDatabaseSettingId, ApiPingCheckDatabase);
			AllAliases.Add(ApiPingCheckDatabaseSettingId, ApiPingCheckDatabase);

			// The same constructor is spread over several lines, and the description is joined
			// from three string literals. This setting is registered at Registration level, the
			// only one in this file at that level.
			SettingDefinition ApiCourseDeleteAttemptDeleteFiles = new SettingDefinition(
				ApiCourseDeleteAttemptDeleteFilesSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[0],
				"bool", "",
				"false",
				null,
				false,
				"Controls whether or not deleting a course through the API should also attempt to delete the course's files." +
				" This functionality will only work for courses that are located within the FilePathToContentRoot that" +
				" you have configured. It will not delete the metadata files for remote AICC or Tin Can courses.");
			// Registered under its id in both maps, like the one-line entries above.
			AllSettings.Add(ApiCourseDeleteAttemptDeleteFilesSettingId, ApiCourseDeleteAttemptDeleteFiles);
			AllAliases.Add(ApiCourseDeleteAttemptDeleteFilesSettingId, ApiCourseDeleteAttemptDeleteFiles);
			
			// The default "28800" seconds equals 8 hours. This is the value the
			// ApiMaxAuthTokenLifetimeSeconds getter parses when nothing else is stored.
			SettingDefinition ApiMaxAuthTokenLifetimeSeconds = new SettingDefinition( ApiMaxAuthTokenLifetimeSecondsSettingId,ConfigurationSettingsLevel.System,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"int","","28800",null, false ,"Maximum amount of seconds from now an API token expiration may be set to, when creating a token. Note: there is no way to invalidate individual tokens besides waiting for them to expire, so be careful with long lived tokens.");
			AllSettings.Add(ApiMaxAuthTokenLifetimeSecondsSettingId, ApiMaxAuthTokenLifetimeSeconds);
			AllAliases.Add(ApiMaxAuthTokenLifetimeSecondsSettingId, ApiMaxAuthTokenLifetimeSeconds);
			
			// Typed as "secretMergedJson" with a null default. That matches the
			// WebHookAuthConfiguration getter, which merges the stored entries through
			// ParseMergedJson.
			SettingDefinition WebHookAuthConfiguration = new SettingDefinition( WebHookAuthConfigurationSettingId,ConfigurationSettingsLevel.Tenant,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"secretMergedJson","",null,null, false ,"Configuration for WebHookAuth plugin. See Integrating With Engine / Web Hooks in documentation");
			AllSettings.Add(WebHookAuthConfigurationSettingId, WebHookAuthConfiguration);
			AllAliases.Add(WebHookAuthConfigurationSettingId, WebHookAuthConfiguration);

			// A Tenant-level string with an empty default.
			SettingDefinition WebHookCustomUserAgent = new SettingDefinition( WebHookCustomUserAgentSettingId,ConfigurationSettingsLevel.Tenant,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"string","","",null, false ,"Custom user agent header to set for web hook requests.");
			AllSettings.Add(WebHookCustomUserAgentSettingId, WebHookCustomUserAgent);
			AllAliases.Add(WebHookCustomUserAgentSettingId, WebHookCustomUserAgent);
			
			// A Base-level bool with the default "false", and with true as the ninth argument.
			SettingDefinition ApiAllowUnauthorizedPing = new SettingDefinition( ApiAllowUnauthorizedPingSettingId,ConfigurationSettingsLevel.Base,ConfigurationSettingPermission.Application,new LearningStandardValue[0],"bool","","false",null, true ,"If true, will override the /ping API resource's authorization requirement and allow for reaching the /ping API endpoint without credentials. Expected use case in health check or other monitoring systems.");
			AllSettings.Add(ApiAllowUnauthorizedPingSettingId, ApiAllowUnauthorizedPing);
			AllAliases.Add(ApiAllowUnauthorizedPingSettingId, ApiAllowUnauthorizedPing);
		}

        /// <summary>
        /// Initialize all the CORS-related settings.
        /// </summary>
        private static void InitializeCORSSettings() {
            // Registers the three CORS settings, all at Tenant level with Application permission
            // and true as the ninth argument. The "delimitedString" type and empty default match
            // the CORS getters and setters above, which use ParseDelimitedString and
            // SerializeAsDelimitedString.
            SettingDefinition CORSOriginDomainWhitelist = new SettingDefinition(CORSOriginDomainWhitelistSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application,
                new LearningStandardValue[0], "delimitedString", "", "", null, true, "A comma/whitespace delimited list of accepted regexes to match against CORS request Origins. Currently only used with xAPI requests.");
            // Added to both maps under its id, with no extra alias.
            AllSettings.Add(CORSOriginDomainWhitelistSettingId, CORSOriginDomainWhitelist);
            AllAliases.Add(CORSOriginDomainWhitelistSettingId, CORSOriginDomainWhitelist);

            // A bool with the default "false", read by the CORSAllowCredentials getter through
            // bool.Parse.
            SettingDefinition CORSAllowCredentials = new SettingDefinition(CORSAllowCredentialsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application,
                new LearningStandardValue[0], "bool", "", "false", null, true, "The HTTP response header indicating the response to the request can be exposed when the flag is true. Currently only used with xAPI requests.");
            AllSettings.Add(CORSAllowCredentialsSettingId, CORSAllowCredentials);
            AllAliases.Add(CORSAllowCredentialsSettingId, CORSAllowCredentials);

            // Uses the same delimited type and empty default as the whitelist, matching the
            // CORSAdditionalAllowedHeaders accessor.
            SettingDefinition CORSAdditionalAllowedHeaders = new SettingDefinition(CORSAdditionalAllowedHeadersSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application,
                new LearningStandardValue[0], "delimitedString", "", "", null, true, "A comma/whitespace delimited list of additional values to add to default set returned in the Access-Control-Allow-Headers response header. Currently only used with xAPI requests.");
            // The last registration in this file, added to AllSettings and AllAliases under its
            // own id.
            AllSettings.Add(CORSAdditionalAllowedHeadersSettingId, CORSAdditionalAllowedHeaders);
            AllAliases.Add(CORSAdditionalAllowedHeadersSettingId, CORSAdditionalAllowedHeaders);
        }

    }
}
