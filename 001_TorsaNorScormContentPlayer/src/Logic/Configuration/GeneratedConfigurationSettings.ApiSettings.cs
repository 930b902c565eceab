/*
 * Registers the definitions for API, CORS and rollup postback settings in the shared static tables
 * AllSettings and AllAliases, and exposes typed, overridable read accessors for settings. Every
 * accessor follows the same path: it fetches the raw string with InternalGetSettingById, converts
 * it (Boolean.Parse, Int32.Parse, ParseDelimitedString, ParseEnum, the positive or non-negative
 * integer parsers, or no conversion), and returns the result. If conversion fails, the accessor
 * logs the raw value and throws a ConfigurationSettingException that carries the setting id, the
 * raw value and the original exception. The Initialize methods are static and only write to the
 * shared tables. If those tables are standard dictionaries, running an Initialize method a second
 * time would throw on the ids it already added.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Configuration setting constants and services (generated)
    /// </summary>
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {

        /// <summary>
        /// Builds one SettingDefinition per API setting and adds it under its id to both
        /// AllSettings and AllAliases, so a lookup by id in either table returns the same instance.
        /// When a definition's alias argument is not empty, a third entry maps that older name to
        /// the same instance. Adding a setting here takes both registration lines; without the
        /// AllAliases line, lookups that go through aliases would not find it even by its own id.
        /// </summary>
        private static void InitializeApiSettings()
        {
            // Every definition below passes its arguments in the same order: id, level,
            // permission, learning-standard list (empty throughout this file), type name, alias,
            // default text, null, a flag, and the description. The type name matches the parser
            // used by the accessor, for example "bool" goes to Boolean.Parse and "delimitedString"
            // to ParseDelimitedString. The default text here is "~".
            SettingDefinition apiAlternateIdDelimiterById = new SettingDefinition(ApiAlternateIdDelimiterSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "~", null, false, "A delimiter that may be used instead of | when passing External IDs to API calls, since | can be a problem in URL paths.");
            // Registers under the id in the main table; the AllAliases line that follows makes the
            // same instance reachable through alias lookups by its own id.
            AllSettings.Add(ApiAlternateIdDelimiterSettingId, apiAlternateIdDelimiterById);
            AllAliases.Add(ApiAlternateIdDelimiterSettingId, apiAlternateIdDelimiterById); //by ID
            // This is the only definition in this file that uses
            // ConfigurationSettingPermission.Server; every other definition uses Application.
            SettingDefinition apiRootById = new SettingDefinition(ApiRootSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", "/api/", null, false, "The root path (under the main application path) for the API (before the API version).");
            AllSettings.Add(ApiRootSettingId, apiRootById);
            AllAliases.Add(ApiRootSettingId, apiRootById); //by ID
            // Uses the "secretString" type with an empty default. The same type is used for the
            // postback URL, the rollup password and the token secret.
            SettingDefinition nancyConsolePasswordById = new SettingDefinition(NancyConsolePasswordSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "secretString", "", "", null, false, "Password for the Nancy Diagnostic Console (/CyririoEngine/_Nancy). Leave blank to disable. (.NET only)");
            AllSettings.Add(NancyConsolePasswordSettingId, nancyConsolePasswordById);
            AllAliases.Add(NancyConsolePasswordSettingId, nancyConsolePasswordById); //by ID
            // Tenant level rather than System. The type is "secretString" even though the value is
            // a URL, which fits the description's user:password@host form that carries
            // credentials.
            SettingDefinition apiImportResultsPostBackUrlById = new SettingDefinition(ApiImportResultsPostBackUrlSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "secretString", "", "", null, false, "Specifies a URL to which to post import results, will convert username:password@hostname to basic authentication if provided. You can use the value 'noop' to disable postbacks configured at a lower level (e.g., disable postbacks for a single tenant when a value has been configured at the system level for everyone).");
            AllSettings.Add(ApiImportResultsPostBackUrlSettingId, apiImportResultsPostBackUrlById);
            AllAliases.Add(ApiImportResultsPostBackUrlSettingId, apiImportResultsPostBackUrlById); //by ID
            SettingDefinition apiPostbackProcessorSleepSecondsById = new SettingDefinition(ApiPostbackProcessorSleepSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "int", "ApiRollupRegistrationProcessorSleepSeconds", "300", null, false, "How long to sleep between checking for postback tasks to retry (note: the first try is always immediate, either by being synchronous or by triggering an async check of the queue.)");
            AllSettings.Add(ApiPostbackProcessorSleepSecondsSettingId, apiPostbackProcessorSleepSecondsById);
            AllAliases.Add(ApiPostbackProcessorSleepSecondsSettingId, apiPostbackProcessorSleepSecondsById); //by ID
            // Uses indexer assignment instead of Add. With standard dictionary semantics, an
            // existing key is overwritten rather than raising an error, so if two registrations
            // claimed this alias, the later one would win silently.
            AllAliases["ApiRollupRegistrationProcessorSleepSeconds"] = apiPostbackProcessorSleepSecondsById; // by Alias 'ApiRollupRegistrationProcessorSleepSeconds'
            SettingDefinition apiResultLimitById = new SettingDefinition(ApiResultLimitSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "int", "", "100", null, false, "Maximum number of items to return in a list at once.");
            AllSettings.Add(ApiResultLimitSettingId, apiResultLimitById);
            AllAliases.Add(ApiResultLimitSettingId, apiResultLimitById); //by ID
            SettingDefinition apiResultLimitSinceNotSpecifiedById = new SettingDefinition(ApiResultLimitSinceNotSpecifiedSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "int", "", "10", null, false, "Maximum number of items to return in a list at once when the 'since' parameter is available and not used. The only reason since is not a required parameter is to make testing the API easy, and long lists are not required for that.");
            AllSettings.Add(ApiResultLimitSinceNotSpecifiedSettingId, apiResultLimitSinceNotSpecifiedById);
            AllAliases.Add(ApiResultLimitSinceNotSpecifiedSettingId, apiResultLimitSinceNotSpecifiedById); //by ID
            // Base level, like the two version switches, IndentJson, the system tenant name and
            // the unauthorized ping switch that follow.
            SettingDefinition apiDoNotCheckAuthenticationById = new SettingDefinition(ApiDoNotCheckAuthenticationSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, "For use when API authentication will be handled by a proxy or other software outside of Engine. All API calls will be allowed, IsAllowed() will not be called.");
            AllSettings.Add(ApiDoNotCheckAuthenticationSettingId, apiDoNotCheckAuthenticationById);
            AllAliases.Add(ApiDoNotCheckAuthenticationSettingId, apiDoNotCheckAuthenticationById); //by ID
            SettingDefinition apiEnableV1ById = new SettingDefinition(ApiEnableV1SettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, "Is the v1 API enabled? If false requests to the v1 API will be rejected regardless of the credential specified.");
            AllSettings.Add(ApiEnableV1SettingId, apiEnableV1ById);
            AllAliases.Add(ApiEnableV1SettingId, apiEnableV1ById); //by ID
            // Default "true", the opposite of the v1 switch above.
            SettingDefinition apiEnableV2ById = new SettingDefinition(ApiEnableV2SettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "true", null, false, "Is the v2 API enabled? If false requests to the v2 API will be rejected regardless of the credential specified.");
            AllSettings.Add(ApiEnableV2SettingId, apiEnableV2ById);
            AllAliases.Add(ApiEnableV2SettingId, apiEnableV2ById); //by ID
            // Boolean switch with default "false".
            SettingDefinition apiIndentJsonById = new SettingDefinition(ApiIndentJsonSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, "Format the JSON returned from the API nicely, useful when developing but should usually be turned off in production for performance and payload size reasons.");
            AllSettings.Add(ApiIndentJsonSettingId, apiIndentJsonById);
            AllAliases.Add(ApiIndentJsonSettingId, apiIndentJsonById); //by ID
            SettingDefinition apiBasicSystemAccountsById = new SettingDefinition(ApiBasicSystemAccountsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "accounts", "ApiBasicAccounts", "", null, false, "A set of basic auth \"accounts\" comprising different API users for the system. The setting takes the form of `username:password[:role]` (the role is optional). A bcrypt password hash may be used for the password portion. At this moment, the only valid role is `root`.");
            AllSettings.Add(ApiBasicSystemAccountsSettingId, apiBasicSystemAccountsById);
            AllAliases.Add(ApiBasicSystemAccountsSettingId, apiBasicSystemAccountsById); //by ID
            // Keeps the older name ApiBasicAccounts resolving to the system account definition.
            AllAliases["ApiBasicAccounts"] = apiBasicSystemAccountsById; // by Alias 'ApiBasicAccounts'
            SettingDefinition apiBasicTenantAccountsById = new SettingDefinition(ApiBasicTenantAccountsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "accounts", "", "", null, false, "A set of basic auth \"accounts\" comprising different API users for a particular tenant. The setting takes the form of `username:password[:role]`, where the role is optional. At this moment, the only valid role is `tenant`.");
            AllSettings.Add(ApiBasicTenantAccountsSettingId, apiBasicTenantAccountsById);
            AllAliases.Add(ApiBasicTenantAccountsSettingId, apiBasicTenantAccountsById); //by ID
            SettingDefinition apiTokenSecretById = new SettingDefinition(ApiTokenSecretSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "secretString", "", null, null, false, "Secret used to sign tokens generated by the API, currently used in signed launch links. If the string starts with '0x' the remainder will be interpreted as hexidecimal.");
            AllSettings.Add(ApiTokenSecretSettingId, apiTokenSecretById);
            AllAliases.Add(ApiTokenSecretSettingId, apiTokenSecretById); //by ID
            // Default "24" hours, stored as text and converted when read.
            SettingDefinition apiTokenPostbackValidHoursById = new SettingDefinition(ApiTokenPostbackValidHoursSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "int", "", "24", null, false, "Number of hours the token used to authenticate SCORM runtime postbacks (when using signed launch links) is valid.");
            AllSettings.Add(ApiTokenPostbackValidHoursSettingId, apiTokenPostbackValidHoursById);
            AllAliases.Add(ApiTokenPostbackValidHoursSettingId, apiTokenPostbackValidHoursById); //by ID
            SettingDefinition apiUseSignedLaunchLinksById = new SettingDefinition(ApiUseSignedLaunchLinksSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, "If enabled, launch links generated by the API will be signed, and only signed launch links will be accepted by the player (so launch links must be generated via the API).");
            AllSettings.Add(ApiUseSignedLaunchLinksSettingId, apiUseSignedLaunchLinksById);
            AllAliases.Add(ApiUseSignedLaunchLinksSettingId, apiUseSignedLaunchLinksById); //by ID
            SettingDefinition importLinkLocationById = new SettingDefinition(ImportLinkLocationSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "defaultui/import", null, false, "The path to the import page used when you have generated an import URL to POST to.");
            AllSettings.Add(ImportLinkLocationSettingId, importLinkLocationById);
            AllAliases.Add(ImportLinkLocationSettingId, importLinkLocationById); //by ID
            SettingDefinition defaultImportRedirectLocationById = new SettingDefinition(DefaultImportRedirectLocationSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "DefaultRedirectLocation", "defaultui/defaultredirect", null, false, "Default redirect URL to redirect to after import via `defaultui\\import` page if none was supplied.");
            AllSettings.Add(DefaultImportRedirectLocationSettingId, defaultImportRedirectLocationById);
            AllAliases.Add(DefaultImportRedirectLocationSettingId, defaultImportRedirectLocationById); //by ID
            // Keeps the older name DefaultRedirectLocation resolving to this definition.
            AllAliases["DefaultRedirectLocation"] = defaultImportRedirectLocationById; // by Alias 'DefaultRedirectLocation'
            SettingDefinition packagePropertiesLocationById = new SettingDefinition(PackagePropertiesLocationSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "defaultui/packagepropertieseditor", null, true, "Location of the package properties editor page");
            AllSettings.Add(PackagePropertiesLocationSettingId, packagePropertiesLocationById);
            AllAliases.Add(PackagePropertiesLocationSettingId, packagePropertiesLocationById); //by ID
            // Tenant-level boolean with default "true" and the flag set.
            SettingDefinition apiManifestImportIsSynchronousById = new SettingDefinition(ApiManifestImportIsSynchronousSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "true", null, true, "Only applies the v1 API: Determines whether manifest imports are run synchronously or asynchronously. Because manifest imports do not involve decompressing a zip archive, processing them synchronously should not cause performance issues. However, we've provided the option to process them asynchronously for customers who regularly import very complicated manifests.");
            AllSettings.Add(ApiManifestImportIsSynchronousSettingId, apiManifestImportIsSynchronousById);
            AllAliases.Add(ApiManifestImportIsSynchronousSettingId, apiManifestImportIsSynchronousById); //by ID
            // String with an empty default and the flag set.
            SettingDefinition apiImportManifestValidationOnlyCourseIdById = new SettingDefinition(ApiImportManifestValidationOnlyCourseIdSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "", null, true, "Only applies the v1 API: When the course ID of the course to import matches this setting, Engine will validate the manifest and return just like a normal import, but without persisting the course to the database.");
            AllSettings.Add(ApiImportManifestValidationOnlyCourseIdSettingId, apiImportManifestValidationOnlyCourseIdById);
            AllAliases.Add(ApiImportManifestValidationOnlyCourseIdSettingId, apiImportManifestValidationOnlyCourseIdById); //by ID
            // Base-level string with an empty default and the flag set.
            SettingDefinition apiConfigurationSystemTenantNameById = new SettingDefinition(ApiConfigurationSystemTenantNameSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "", null, true, "Tenant name to use with the API to allow configuring system settings via `/{tenant}/configuration` (by using the 'system tenant'). Note: to avoid confusion, this tenant can not be used anywhere else.");
            AllSettings.Add(ApiConfigurationSystemTenantNameSettingId, apiConfigurationSystemTenantNameById);
            AllAliases.Add(ApiConfigurationSystemTenantNameSettingId, apiConfigurationSystemTenantNameById); //by ID
            // System-level boolean with default "false".
            SettingDefinition apiPingCheckDatabaseById = new SettingDefinition(ApiPingCheckDatabaseSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, "Determines whether a simple connectivity check of the Engine database should occur in the execution of the /ping resource.");
            AllSettings.Add(ApiPingCheckDatabaseSettingId, apiPingCheckDatabaseById);
            AllAliases.Add(ApiPingCheckDatabaseSettingId, apiPingCheckDatabaseById); //by ID
            // The only Registration-level definition in InitializeApiSettings. Most of the rollup
            // definitions in InitializeApiRollupSettings use that level.
            SettingDefinition apiCourseDeleteAttemptDeleteFilesById = new SettingDefinition(ApiCourseDeleteAttemptDeleteFilesSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, "Controls whether or not deleting a course through the API should also attempt to delete the course's files. This functionality will only work for courses that are located within the FilePathToContentRoot that you have configured. It will not delete the metadata files for remote AICC or Tin Can courses.");
            AllSettings.Add(ApiCourseDeleteAttemptDeleteFilesSettingId, apiCourseDeleteAttemptDeleteFilesById);
            AllAliases.Add(ApiCourseDeleteAttemptDeleteFilesSettingId, apiCourseDeleteAttemptDeleteFilesById); //by ID
            // Default "28800" seconds, which is 28800 / 3600 = 8 hours.
            SettingDefinition apiMaxAuthTokenLifetimeSecondsById = new SettingDefinition(ApiMaxAuthTokenLifetimeSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "int", "", "28800", null, false, "Maximum amount of seconds from now an API token expiration may be set to, when creating a token. Note: there is no way to invalidate individual tokens besides waiting for them to expire, so be careful with long lived tokens.");
            AllSettings.Add(ApiMaxAuthTokenLifetimeSecondsSettingId, apiMaxAuthTokenLifetimeSecondsById);
            AllAliases.Add(ApiMaxAuthTokenLifetimeSecondsSettingId, apiMaxAuthTokenLifetimeSecondsById); //by ID
            // Uses the "secretMergedJson" type with a null default, unlike the plain
            // "secretString" settings above.
            SettingDefinition webHookAuthConfigurationById = new SettingDefinition(WebHookAuthConfigurationSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "secretMergedJson", "", null, null, false, "Configuration for WebHookAuth plugin. See Integrating With Engine / Web Hooks in documentation");
            AllSettings.Add(WebHookAuthConfigurationSettingId, webHookAuthConfigurationById);
            AllAliases.Add(WebHookAuthConfigurationSettingId, webHookAuthConfigurationById); //by ID
            // Tenant-level string with an empty default.
            SettingDefinition webHookCustomUserAgentById = new SettingDefinition(WebHookCustomUserAgentSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "", null, false, "Custom user agent header to set for web hook requests.");
            AllSettings.Add(WebHookCustomUserAgentSettingId, webHookCustomUserAgentById);
            AllAliases.Add(WebHookCustomUserAgentSettingId, webHookCustomUserAgentById); //by ID
            // Last definition registered by this method. It is Base level with default "false" and
            // the flag set.
            SettingDefinition apiAllowUnauthorizedPingById = new SettingDefinition(ApiAllowUnauthorizedPingSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, true, "If true, will override the /ping API resource's authorization requirement and allow for reaching the /ping API endpoint without credentials. Expected use case in health check or other monitoring systems.");
            AllSettings.Add(ApiAllowUnauthorizedPingSettingId, apiAllowUnauthorizedPingById);
            AllAliases.Add(ApiAllowUnauthorizedPingSettingId, apiAllowUnauthorizedPingById); //by ID
        }

        /// <summary>
        /// Reads the raw value and splits it with ParseDelimitedString into an array. Any exception
        /// from the split is logged and rethrown as ConfigurationSettingException, so callers only
        /// need to handle that one exception type.
        /// </summary>
        public virtual string[] CORSOriginDomainWhitelist
        {
            get 
            {
                // Every accessor in this file passes true as the second argument to
                // InternalGetSettingById.
                string rs = InternalGetSettingById(CORSOriginDomainWhitelistSettingId, true);
                try 
                {
                    return ParseDelimitedString(rs);
                } 
                catch ( Exception e ) 
                {
                    // The raw value is part of the log message, so the logged text shows exactly
                    // what failed to parse.
                    Logger.Error("Could not parse CORSOriginDomainWhitelist value: " + rs, e);
                    // Wraps the original exception as the inner exception, keeping its stack trace
                    // and keeping the setting id with the failure.
                    throw new ConfigurationSettingException(CORSOriginDomainWhitelistSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Boolean.Parse accepts "true" or "false" in any letter case, with surrounding whitespace.
        /// Values such as "yes" or "1" throw FormatException and null throws ArgumentNullException,
        /// and the catch turns each of these into ConfigurationSettingException. The registered
        /// default is "false".
        /// </summary>
        public virtual bool CORSAllowCredentials
        {
            get 
            {
                string rs = InternalGetSettingById(CORSAllowCredentialsSettingId, true);
                try 
                {
                    return Boolean.Parse(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse CORSAllowCredentials value: " + rs, e);
                    throw new ConfigurationSettingException(CORSAllowCredentialsSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        public virtual string[] CORSAdditionalAllowedHeaders
        {
            get 
            {
                string rs = InternalGetSettingById(CORSAdditionalAllowedHeadersSettingId, true);
                try 
                {
                    return ParseDelimitedString(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse CORSAdditionalAllowedHeaders value: " + rs, e);
                    throw new ConfigurationSettingException(CORSAdditionalAllowedHeadersSettingId, rs, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// Registers the three CORS definitions. All are Tenant level with the flag argument set,
        /// and the two list settings have empty defaults.
        /// </summary>
        private static void InitializeCORSSettings()
        {
            SettingDefinition cORSOriginDomainWhitelistById = new SettingDefinition(CORSOriginDomainWhitelistSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "delimitedString", "", "", null, true, "A comma/whitespace delimited list of accepted regexes to match against CORS request Origins. Currently only used with xAPI requests.");
            AllSettings.Add(CORSOriginDomainWhitelistSettingId, cORSOriginDomainWhitelistById);
            AllAliases.Add(CORSOriginDomainWhitelistSettingId, cORSOriginDomainWhitelistById); //by ID
            SettingDefinition cORSAllowCredentialsById = new SettingDefinition(CORSAllowCredentialsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, true, "The HTTP response header indicating the response to the request can be exposed when the flag is true. Currently only used with xAPI requests.");
            AllSettings.Add(CORSAllowCredentialsSettingId, cORSAllowCredentialsById);
            AllAliases.Add(CORSAllowCredentialsSettingId, cORSAllowCredentialsById); //by ID
            SettingDefinition cORSAdditionalAllowedHeadersById = new SettingDefinition(CORSAdditionalAllowedHeadersSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "delimitedString", "", "", null, true, "A comma/whitespace delimited list of additional values to add to default set returned in the Access-Control-Allow-Headers response header. Currently only used with xAPI requests.");
            AllSettings.Add(CORSAdditionalAllowedHeadersSettingId, cORSAdditionalAllowedHeadersById);
            AllAliases.Add(CORSAdditionalAllowedHeadersSettingId, cORSAdditionalAllowedHeadersById); //by ID
        }
        
        /// <summary>
        /// Returns the fetched string with no conversion, so no parse failure can occur here. Any
        /// checking of the URL is left to the caller.
        /// </summary>
        public virtual string ApiRollupRegistrationPostBackUrl
        {
            get 
            {
                string rs = InternalGetSettingById(ApiRollupRegistrationPostBackUrlSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiRollupRegistrationPostBackUrl value: " + rs, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationPostBackUrlSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        public virtual bool ApiRollupRegistrationSynchronous
        {
            get 
            {
                string rs = InternalGetSettingById(ApiRollupRegistrationSynchronousSettingId, true);
                try 
                {
                    return Boolean.Parse(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiRollupRegistrationSynchronous value: " + rs, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationSynchronousSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        public virtual string ApiRollupRegistrationAuthType
        {
            get 
            {
                string rs = InternalGetSettingById(ApiRollupRegistrationAuthTypeSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiRollupRegistrationAuthType value: " + rs, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationAuthTypeSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Plain string passthrough with an empty default.
        /// </summary>
        public virtual string ApiRollupRegistrationAuthUser
        {
            get 
            {
                string rs = InternalGetSettingById(ApiRollupRegistrationAuthUserSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiRollupRegistrationAuthUser value: " + rs, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationAuthUserSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Returns the secret as ordinary text. The "secretString" type in its definition does not
        /// change how this accessor reads it.
        /// </summary>
        public virtual string ApiRollupRegistrationAuthPassword
        {
            get 
            {
                string rs = InternalGetSettingById(ApiRollupRegistrationAuthPasswordSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiRollupRegistrationAuthPassword value: " + rs, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationAuthPasswordSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Passthrough string with default "activity". The accessor does not check it against the
        /// course, activity or full values the description lists.
        /// </summary>
        public virtual string ApiRollupRegistrationFormat
        {
            get 
            {
                string rs = InternalGetSettingById(ApiRollupRegistrationFormatSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiRollupRegistrationFormat value: " + rs, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationFormatSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        public virtual int ApiPostbackTimeoutSeconds
        {
            get 
            {
                string rs = InternalGetSettingById(ApiPostbackTimeoutSecondsSettingId, true);
                try 
                {
                    return Int32.Parse(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiPostbackTimeoutSeconds value: " + rs, e);
                    throw new ConfigurationSettingException(ApiPostbackTimeoutSecondsSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Converts the text to the ApiVersion enum through ParseEnum, passing the type both as the
        /// generic argument and as a Type value. The registered default is "v2".
        /// </summary>
        public virtual ApiVersion ApiPostbackDataModelVersion
        {
            get 
            {
                string rs = InternalGetSettingById(ApiPostbackDataModelVersionSettingId, true);
                try 
                {
                    return ParseEnum<ApiVersion>(rs, typeof(ApiVersion));
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiPostbackDataModelVersion value: " + rs, e);
                    throw new ConfigurationSettingException(ApiPostbackDataModelVersionSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        public virtual bool ApiRollupRegistrationDuringSession
        {
            get 
            {
                string rs = InternalGetSettingById(ApiRollupRegistrationDuringSessionSettingId, true);
                try 
                {
                    return Boolean.Parse(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ApiRollupRegistrationDuringSession value: " + rs, e);
                    throw new ConfigurationSettingException(ApiRollupRegistrationDuringSessionSettingId, rs, "The value is not valid", e);
                }
            }
        }

        /// <summary>
        /// Registers the rollup and postback definitions. Most use the Registration level; the
        /// timeout and data model version use the Tenant level. One older name,
        /// ApiRollupRegistrationTimeoutSeconds, is mapped to the timeout definition.
        /// </summary>
        private static void InitializeApiRollupSettings()
        {
            SettingDefinition apiRollupRegistrationPostBackUrlById = new SettingDefinition(ApiRollupRegistrationPostBackUrlSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "", null, false, "Specifies a URL to which to post activity and status data within an interval in which dirty data is available or as soon as possible when the course is completed. You can use the value 'noop' to disable postbacks configured at a lower level (e.g., disable postbacks for a single tenant when a postback url has been configured at the system level).");
            AllSettings.Add(ApiRollupRegistrationPostBackUrlSettingId, apiRollupRegistrationPostBackUrlById);
            AllAliases.Add(ApiRollupRegistrationPostBackUrlSettingId, apiRollupRegistrationPostBackUrlById); //by ID
            SettingDefinition apiRollupRegistrationSynchronousById = new SettingDefinition(ApiRollupRegistrationSynchronousSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "true", null, false, "The initial attempt to post registration data will occur synchronously as the course is being completed.");
            AllSettings.Add(ApiRollupRegistrationSynchronousSettingId, apiRollupRegistrationSynchronousById);
            AllAliases.Add(ApiRollupRegistrationSynchronousSettingId, apiRollupRegistrationSynchronousById); //by ID
            // Default "httpbasic", matching the default named in its own description.
            SettingDefinition apiRollupRegistrationAuthTypeById = new SettingDefinition(ApiRollupRegistrationAuthTypeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "httpbasic", null, false, "Indicates how to authorize against the given postbackurl, can be 'form' or 'httpbasic'. If form authentication, the username and password for authentication are submitted as form fields 'username' and 'password', and the registration data as the form field 'data'. If httpbasic authentication is used, the username and password are placed in the standard Authorization HTTP header, and the registration data is the body of the message. This field is set to 'httpbasic' by default.");
            AllSettings.Add(ApiRollupRegistrationAuthTypeSettingId, apiRollupRegistrationAuthTypeById);
            AllAliases.Add(ApiRollupRegistrationAuthTypeSettingId, apiRollupRegistrationAuthTypeById); //by ID
            SettingDefinition apiRollupRegistrationAuthUserById = new SettingDefinition(ApiRollupRegistrationAuthUserSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "", null, false, "User name to use when posting registration data.");
            AllSettings.Add(ApiRollupRegistrationAuthUserSettingId, apiRollupRegistrationAuthUserById);
            AllAliases.Add(ApiRollupRegistrationAuthUserSettingId, apiRollupRegistrationAuthUserById); //by ID
            // Uses "secretString", like the other credential-bearing settings in this file.
            SettingDefinition apiRollupRegistrationAuthPasswordById = new SettingDefinition(ApiRollupRegistrationAuthPasswordSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "secretString", "", "", null, false, "Password to use when posting registration data.");
            AllSettings.Add(ApiRollupRegistrationAuthPasswordSettingId, apiRollupRegistrationAuthPasswordById);
            AllAliases.Add(ApiRollupRegistrationAuthPasswordSettingId, apiRollupRegistrationAuthPasswordById); //by ID
            // Default "activity", one of the three format names in the description.
            SettingDefinition apiRollupRegistrationFormatById = new SettingDefinition(ApiRollupRegistrationFormatSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "string", "", "activity", null, false, "Level of detail in the information that provided when posting registration data. It may be one of three values: 'course' (course summary), 'activity' (activity summary, or 'full' (full detail), and is set to 'activity' by default. The information will be posted as JSON, using the schemas for the registration /progress or /progress/detail resources depending on the format selected, with an additional wrapper specifying the registration ID.");
            AllSettings.Add(ApiRollupRegistrationFormatSettingId, apiRollupRegistrationFormatById);
            AllAliases.Add(ApiRollupRegistrationFormatSettingId, apiRollupRegistrationFormatById); //by ID
            SettingDefinition apiPostbackTimeoutSecondsById = new SettingDefinition(ApiPostbackTimeoutSecondsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "int", "ApiRollupRegistrationTimeoutSeconds", "10", null, false, "Timeout in seconds for API rollup registration postback.");
            AllSettings.Add(ApiPostbackTimeoutSecondsSettingId, apiPostbackTimeoutSecondsById);
            AllAliases.Add(ApiPostbackTimeoutSecondsSettingId, apiPostbackTimeoutSecondsById); //by ID
            // Keeps the older timeout name resolving to this definition.
            AllAliases["ApiRollupRegistrationTimeoutSeconds"] = apiPostbackTimeoutSecondsById; // by Alias 'ApiRollupRegistrationTimeoutSeconds'
            SettingDefinition apiPostbackDataModelVersionById = new SettingDefinition(ApiPostbackDataModelVersionSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "Enum.ApiVersion", "", "v2", null, false, "The API version that will be used to determine the contents and format of API postbacks.");
            AllSettings.Add(ApiPostbackDataModelVersionSettingId, apiPostbackDataModelVersionById);
            AllAliases.Add(ApiPostbackDataModelVersionSettingId, apiPostbackDataModelVersionById); //by ID
            // Registration-level boolean with default "true".
            SettingDefinition apiRollupRegistrationDuringSessionById = new SettingDefinition(ApiRollupRegistrationDuringSessionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "true", null, false, "Should rollup registration postbacks be sent during a learning session, instead of waiting for the learner to exit?.");
            AllSettings.Add(ApiRollupRegistrationDuringSessionSettingId, apiRollupRegistrationDuringSessionById);
            AllAliases.Add(ApiRollupRegistrationDuringSessionSettingId, apiRollupRegistrationDuringSessionById); //by ID
        }
        
        /// <summary>
        /// Boolean read; a value Boolean.Parse rejects surfaces as ConfigurationSettingException.
        /// </summary>
        public virtual bool SystemDatabaseEnabled
        {
            get 
            {
                string rs = InternalGetSettingById(SystemDatabaseEnabledSettingId, true);
                try 
                {
                    return Boolean.Parse(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse SystemDatabaseEnabled value: " + rs, e);
                    throw new ConfigurationSettingException(SystemDatabaseEnabledSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Boolean read; values other than true or false in any letter case fail through the catch
        /// below.
        /// </summary>
        public virtual bool UseSystemDatabaseForTenantSettings
        {
            get 
            {
                string rs = InternalGetSettingById(UseSystemDatabaseForTenantSettingsSettingId, true);
                try 
                {
                    return Boolean.Parse(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse UseSystemDatabaseForTenantSettings value: " + rs, e);
                    throw new ConfigurationSettingException(UseSystemDatabaseForTenantSettingsSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Returns the connection string as fetched; the catch can only be reached if the return
        /// itself throws.
        /// </summary>
        public virtual string SystemDatabaseConnectionString
        {
            get 
            {
                string rs = InternalGetSettingById(SystemDatabaseConnectionStringSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse SystemDatabaseConnectionString value: " + rs, e);
                    throw new ConfigurationSettingException(SystemDatabaseConnectionStringSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Passthrough string; no schema name check is done here.
        /// </summary>
        public virtual string DatabaseSchema
        {
            get 
            {
                string rs = InternalGetSettingById(DatabaseSchemaSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse DatabaseSchema value: " + rs, e);
                    throw new ConfigurationSettingException(DatabaseSchemaSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Passthrough string with no conversion.
        /// </summary>
        public virtual string TenantDatabaseConnectionString
        {
            get 
            {
                string rs = InternalGetSettingById(TenantDatabaseConnectionStringSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse TenantDatabaseConnectionString value: " + rs, e);
                    throw new ConfigurationSettingException(TenantDatabaseConnectionStringSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        public virtual string TenantDatabaseReadReplicaConnectionString
        {
            get 
            {
                string rs = InternalGetSettingById(TenantDatabaseReadReplicaConnectionStringSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse TenantDatabaseReadReplicaConnectionString value: " + rs, e);
                    throw new ConfigurationSettingException(TenantDatabaseReadReplicaConnectionStringSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Delegates conversion to ParsePositiveInteger instead of Int32.Parse. Whatever that
        /// helper rejects is logged and rethrown as ConfigurationSettingException.
        /// </summary>
        public virtual int ReadReplicaMaximumExpectedLagMS
        {
            get 
            {
                string rs = InternalGetSettingById(ReadReplicaMaximumExpectedLagMSSettingId, true);
                try 
                {
                    return ParsePositiveInteger(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse ReadReplicaMaximumExpectedLagMS value: " + rs, e);
                    throw new ConfigurationSettingException(ReadReplicaMaximumExpectedLagMSSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Passthrough string; the accessor does not check it against any list of engines.
        /// </summary>
        public virtual string DataPersistenceEngine
        {
            get 
            {
                string rs = InternalGetSettingById(DataPersistenceEngineSettingId, true);
                try 
                {
                    return rs;
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse DataPersistenceEngine value: " + rs, e);
                    throw new ConfigurationSettingException(DataPersistenceEngineSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        /// <summary>
        /// Delegates conversion to ParseNonNegativeInteger; any failure from it is wrapped like the
        /// others.
        /// </summary>
        public virtual int DatabaseTimeoutSeconds
        {
            get 
            {
                string rs = InternalGetSettingById(DatabaseTimeoutSecondsSettingId, true);
                try 
                {
                    return ParseNonNegativeInteger(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse DatabaseTimeoutSeconds value: " + rs, e);
                    throw new ConfigurationSettingException(DatabaseTimeoutSecondsSettingId, rs, "The value is not valid", e);
                }
            }
        }
        
        public virtual int DatabaseRetryCount
        {
            get 
            {
                string rs = InternalGetSettingById(DatabaseRetryCountSettingId, true);
                try 
                {
                    return ParseNonNegativeInteger(rs);
                } 
                catch ( Exception e ) 
                {
                    Logger.Error("Could not parse DatabaseRetryCount value: " + rs, e);
                    throw new ConfigurationSettingException(DatabaseRetryCountSettingId, rs, "The value is not valid", e);
                }
            }
        }
    }
}
