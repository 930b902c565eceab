/*
 * Turns the raw text of one configuration setting into a typed value, with the parse rule chosen
 * by the setting's id. ParseSetting maps each known id to a small parse function and hands that
 * function to ParseSettingValue, which runs it inside a try block. A parse function is the
 * identity for plain strings, or bool.Parse, int.Parse or long.Parse, or a helper on this class or
 * a related type. When a parse function fails, the error is logged at debug level and rethrown as
 * the exception BuildInvalidValueException builds; the logged text is replaced by a marker for the
 * four settings flagged as holding secrets. An id that matches no case throws ArgumentException at
 * once, before any parsing or logging. Nothing here caches a result, so every call parses its text
 * again and the order of calls does not matter.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// Returns the parsed value typed as object, so bool, int and long results come back boxed.
        /// A caller must unbox to the exact runtime type. For example, a value from int.Parse
        /// cannot be unboxed directly as long; that throws InvalidCastException. For the
        /// helper-parsed settings, the runtime type is whatever the helper returns. There are two
        /// ways to fail: an unknown id gives ArgumentException, and bad text gives the exception
        /// thrown from ParseSettingValue. A caller can tell the two apart by type.
        /// </summary>
        public static object ParseSetting(string id, string stringValue)
        {
            // A string switch compares ordinally and is case-sensitive, so an id that differs only
            // in letter case from a constant falls to the default branch. Case labels must be
            // compile-time constants, and duplicate labels do not compile, so each id reaches
            // exactly one parser. A null id matches no label and also ends in the default branch.
            switch (id)
            {
                // The identity lambda returns the text untouched, with no trimming, and passes
                // null or empty input straight through. It cannot throw, so the catch in
                // ParseSettingValue never runs for these plain-string settings. As a result, their
                // text is never written to the debug log by this code, whatever the
                // containsSecrets flag says.
                case LogicIntegrationAssemblyNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                // Assembly and class names stay raw strings here. Nothing in this method loads or
                // resolves the named type, so a misspelt name parses without error and only fails
                // wherever the value is later used.
                case LogicIntegrationClassNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                // bool.Parse accepts "True" or "False" in any letter case, with surrounding
                // whitespace allowed, so "  TRUE " yields true. Text such as "1", "yes" or "on"
                // throws FormatException, and null throws ArgumentNullException. ParseSettingValue
                // catches both, logs them and rethrows them as the invalid-value exception.
                case XapiEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The second argument to ParseMergedJson is a typed null: the default of an
                // interface type is null, and the explicit type fixes which parameter type the
                // argument binds to. This case leaves containsSecrets at false, so malformed text
                // for it is logged as written.
                case XapiRewriteStatementModifierSettingId: return ParseSettingValue(id, stringValue, s => ParseMergedJson(s, default(IList<SettingValueInfo>)));
                case XapiRewriteStatementSchemeIdSettingId: return ParseSettingValue(id, stringValue, s => s);
                case XapiFacilitiesFactoryClassNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case XapiFacilitiesFactoryAssemblyNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                // Non-negative parsing goes through a helper instead of int.Parse. Whatever the
                // helper throws is caught by ParseSettingValue, logged and replaced in the same
                // way as a format error from int.Parse. The helper's own return type decides what
                // a caller unboxes.
                case XapiMaxRequestSizeInBytesSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                // The Flags object is built inside the lambda, not on the case line, so its
                // constructor runs inside ParseSettingValue's try. If the constructor throws, the
                // error is logged and wrapped like any other parse failure. The generic argument
                // and the Type argument name the same enum and must be kept in step when the line
                // is edited.
                case XapiObjectStoreRepairsSettingId: return ParseSettingValue(id, stringValue, s => new Flags<TinCan.Implementation.ObjectKeyRepairTypes>(s, typeof(TinCan.Implementation.ObjectKeyRepairTypes)));
                case XapiEnablePublicEndpointSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // int.Parse uses the current culture and NumberStyles.Integer: it allows
                // surrounding whitespace and a leading sign, but no group separators and no
                // decimal point. So "-30" parses to -30, "1,000" and "1.5" throw FormatException,
                // and "3000000000" throws OverflowException because the Int32 maximum is
                // 2147483647.
                case XapiLaunchTokenLifeInSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case XapiLaunchTokenUpdateLifeInSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                // This seconds interval goes through ParsePositiveInteger, a separate helper from
                // ParseNonNegativeInteger and int.Parse. Moving a setting between these three
                // changes which function checks its text, and may change the boxed type the caller
                // sees. The case itself still returns through ParseSettingValue.
                case XapiLaunchTokenCleanupIntervalInSecondsSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case UsePlayerForTinCanLaunchesSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SystemHomepageUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                // The three xAPI storage path settings, this one and the two after it, share
                // ParseFileStore. The content, package, debug log and offline path settings
                // further down use the same helper, so a change to that helper reaches all of
                // them.
                case XapiFilesPathSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                case XapiLargeDocumentsPathSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                case XapiLargeAttachmentsPathSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                case TinCanRootAccountSettingId: return ParseSettingValue(id, stringValue, s => s);
                case HashContentFilesForActivityIdSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // Built the same way as the object-key repair flags: the enum type goes in both as
                // the generic argument and as a Type, and construction happens inside the guarded
                // lambda.
                case XapiValidationsSettingId: return ParseSettingValue(id, stringValue, s => new Flags<XapiValidation>(s, typeof(XapiValidation)));
                // List-valued settings such as this one go through ParseDelimitedString. The same
                // helper serves the CORS lists, tenant names, redaction lists, query-string
                // parameters and playback rates below, so its rules for splitting text apply to
                // all of them at once.
                case XapiPostProcessContextParametersSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case EnableExistingActivityIdParserWarningsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case XapiMaxSizeForDatabaseInBytesSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case xAPIUrlPrefixSettingId: return ParseSettingValue(id, stringValue, s => s);
                case xAPIUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                // A plain int.Parse accepts zero and negative numbers. For example, "-1" parses to
                // -1 without error, and nothing in this method bounds the value for this cache
                // size or the other int.Parse settings.
                case LrsAuthCallbackMaxCacheSizeSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case LrsAuthCallbackUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LrsAuthCacheSecondsSuccessSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case LrsAuthCacheSecondsFailureSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                // Passing true as containsSecrets makes the debug log show "[redacted]" in place
                // of the text when ParseAccounts throws. BuildInvalidValueException still receives
                // the raw stringValue. A new four-entry array of role strings is built on each
                // call, and the third argument, "read-only", is itself one of the array's entries.
                case XapiBasicAccountsSettingId: return ParseSettingValue(id, stringValue, s => ConfiguredAccount.ParseAccounts(s, new[] { "user", "root", "read-only", "write-only" }, "read-only"), true);
                case ApiAlternateIdDelimiterSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiRootSettingId: return ParseSettingValue(id, stringValue, s => s);
                // The console password is an identity parse. The identity lambda never throws, so
                // this value never reaches the log call in ParseSettingValue, even though
                // containsSecrets is left false.
                case NancyConsolePasswordSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiImportResultsPostBackUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiPostbackProcessorSleepSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ApiResultLimitSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ApiResultLimitSinceNotSpecifiedSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ApiDoNotCheckAuthenticationSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiEnableV1SettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiEnableV2SettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiIndentJsonSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The system-account list is given only "root", both as the single array entry and
                // as the third argument. It is also flagged as containing secrets, so a parse
                // failure is logged redacted.
                case ApiBasicSystemAccountsSettingId: return ParseSettingValue(id, stringValue, s => ConfiguredAccount.ParseAccounts(s, new[] { "root" }, "root"), true);
                // Same shape as the system-account case, with "tenant" in place of "root"; it is
                // also redacted on failure.
                case ApiBasicTenantAccountsSettingId: return ParseSettingValue(id, stringValue, s => ConfiguredAccount.ParseAccounts(s, new[] { "tenant" }, "tenant"), true);
                // The token secret is returned unchanged as a string. Like every identity case, it
                // cannot fail parsing here, so it is never logged by this path.
                case ApiTokenSecretSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiTokenPostbackValidHoursSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ApiUseSignedLaunchLinksSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ImportLinkLocationSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DefaultImportRedirectLocationSettingId: return ParseSettingValue(id, stringValue, s => s);
                case PackagePropertiesLocationSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiManifestImportIsSynchronousSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiImportManifestValidationOnlyCourseIdSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiConfigurationSystemTenantNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiPingCheckDatabaseSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiCourseDeleteAttemptDeleteFilesSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiMaxAuthTokenLifetimeSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                // This case uses the same ParseMergedJson call as the statement-modifier setting
                // near the top, but passes true. Only this JSON setting has its malformed text
                // hidden in the debug log; the other is logged as written.
                case WebHookAuthConfigurationSettingId: return ParseSettingValue(id, stringValue, s => ParseMergedJson(s, default(IList<SettingValueInfo>)), true);
                case WebHookCustomUserAgentSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiAllowUnauthorizedPingSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The CORS origin list and the additional-headers list two lines below both go
                // through ParseDelimitedString, while the allow-credentials flag between them is a
                // plain bool.Parse.
                case CORSOriginDomainWhitelistSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case CORSAllowCredentialsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case CORSAdditionalAllowedHeadersSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case ApiRollupRegistrationPostBackUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiRollupRegistrationSynchronousSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiRollupRegistrationAuthTypeSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiRollupRegistrationAuthUserSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiRollupRegistrationAuthPasswordSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiRollupRegistrationFormatSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ApiPostbackTimeoutSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                // ParseEnum is given the enum both as a type argument and as a Type object. The
                // two must name the same enum; if they diverge, the result may not match what
                // callers cast it to.
                case ApiPostbackDataModelVersionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ApiVersion>(s, typeof(ApiVersion)));
                case ApiRollupRegistrationDuringSessionSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SystemDatabaseEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case UseSystemDatabaseForTenantSettingsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SystemDatabaseConnectionStringSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DatabaseSchemaSettingId: return ParseSettingValue(id, stringValue, s => s);
                case TenantDatabaseConnectionStringSettingId: return ParseSettingValue(id, stringValue, s => s);
                case TenantDatabaseReadReplicaConnectionStringSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ReadReplicaMaximumExpectedLagMSSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case DataPersistenceEngineSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DatabaseTimeoutSecondsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case DatabaseRetryCountSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case DataHelperAssemblyNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DataHelperClassNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DataPersistenceAssemblyNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DataPersistencePersistClassNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DataPersistenceRetrieveClassNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case MaxPersistableStringLengthSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case TenantIdLengthSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case UseGuidAsObjectIdSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The table-name mapping has a dedicated helper, ParseTableMapping, that no other
                // case here uses.
                case TableNameMappingSettingId: return ParseSettingValue(id, stringValue, s => ParseTableMapping(s));
                case StoreRuntimeDataAsLobSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case UseNativePostgreSqlUpsertsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ServerTimeSynchronizationThresholdSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case MaxRowsPerDatabaseUpsertSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case MaxUpsertSizeInBytesSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case UpsertSizeOverheadPercentSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case MaxParametersPerDatabaseUpsertSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                // This is the only case that goes through ParseNullableBoolean; its neighbours use
                // bool.Parse. If the helper returns a bool? with no value, boxing turns it into a
                // null object reference, so a caller of ParseSetting must allow null for this id.
                case AttemptInsertBeforeUpsertSettingId: return ParseSettingValue(id, stringValue, s => ParseNullableBoolean(s));
                case DatabaseJdbcClassSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DatabaseUserNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                // The database password stays a raw string. Because the identity lambda cannot
                // throw, ParseSettingValue never logs it, despite containsSecrets being false.
                case DatabasePasswordSettingId: return ParseSettingValue(id, stringValue, s => s);
                case DatabaseUsePoolingSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case DatabasePoolingMaxActiveSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case DatabasePoolingMaxIdleSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                // long.Parse covers the Int64 range, so a millisecond value above the Int32 limit
                // still parses. For example, "3000000000", which is about 34.7 days, works here.
                // The result is boxed as long, so a caller must unbox it as long, not int.
                case DatabasePoolingMinEvictableIdleTimeMillisSettingId: return ParseSettingValue(id, stringValue, s => long.Parse(s));
                // This is the second Int64 setting; it has the same range and the same boxed long
                // result as the line above.
                case DatabasePoolingTimeBetweenEvictionRunsMillisSettingId: return ParseSettingValue(id, stringValue, s => long.Parse(s));
                case OracleBytesPerCharacterSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case DatabaseUseReadOnlySettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // A single implementation setting goes through ParseImplementation. The plugin
                // list further down uses ParseDelimitedImplementation instead, because it holds
                // several entries in one string.
                case JdbcConnectionProviderSettingId: return ParseSettingValue(id, stringValue, s => ParseImplementation(s));
                case TenancyEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case AllowedTenantNamesSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case TenantSettingSyntaxEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case AllowedTenantNameRegexSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ForwardedHostSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ForwardedProtocolSettingId: return ParseSettingValue(id, stringValue, s => s);
                case EnableExternalIdEncryptionSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case EncryptionPasswordSettingId: return ParseSettingValue(id, stringValue, s => s);
                case PreviousEncryptionPasswordSettingId: return ParseSettingValue(id, stringValue, s => s);
                // The current and previous encryptor settings are parsed independently by the same
                // helper. A bad value in one does not affect the other, because each call to
                // ParseSetting handles a single id.
                case EncryptorSettingId: return ParseSettingValue(id, stringValue, s => ParseImplementation(s));
                case PreviousEncryptorSettingId: return ParseSettingValue(id, stringValue, s => ParseImplementation(s));
                case ConfigurationEncryptionExceptionsSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case EncryptConfigurationSettingsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case EncryptStatementForwardingPasswordSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case HashAccountPasswordsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case AiccSessionIdExternalConfigExclusionsSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case AbbreviatedExternalIdSerializationEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The plugins list goes through ParseDelimitedImplementation, the delimited
                // counterpart of ParseImplementation. It is the only setting here that uses it.
                case PluginsSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedImplementation(s));
                case GenerateTinCanLaunchStatementsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case TinCanInteractionsEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case UseStatementTimestampInRegistrationUpdatesSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case GeneratedKeyLengthSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ValidateManifestsUsingXsdSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SSPEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SSPSizeAllocationSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case DefaultCommCommitFrequencySettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case CyririoEngineUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case CyririoEngineScriptsUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                // The content root goes through ParseWebPath, and the history setting on the next
                // line uses ParseDelimitedWebPath for a list of such paths. Most other URL
                // settings here stay raw strings.
                case WebPathToContentRootSettingId: return ParseSettingValue(id, stringValue, s => ParseWebPath(s));
                // This is the list form of the web-path parse above. Any splitting rules come from
                // ParseDelimitedWebPath, not from ParseDelimitedString.
                case WebPathToContentRootHistorySettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedWebPath(s));
                case ContentAuthCookieFactorySettingId: return ParseSettingValue(id, stringValue, s => ParseImplementation(s));
                case JavaScriptLoggerAccountSettingId: return ParseSettingValue(id, stringValue, s => s);
                case UseCompressedJavascriptSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case FuzzEngineVersionSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case UserCountReportEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case UserCountReportDaysBetweenReportsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case UserCountReportCustomerIdSettingId: return ParseSettingValue(id, stringValue, s => s);
                case UserCountReportTargetUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case UserCountReportMaxOffsetMSSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case UserCountReportContractPeriodEndDateSettingId: return ParseSettingValue(id, stringValue, s => s);
                case UserCountReportLookBackDaysSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case SimpleQueueRetryInitialDelaySecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case SimpleQueueMaxTriesSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ApiPostbackProcessorMaxBatchSizeSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                // The content root and uploaded-package paths use ParseFileStore, like the xAPI
                // storage paths. The engine root further down uses a different helper.
                case FilePathToContentRootSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                case FilePathToUploadedZippedPackageSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                case StorePlayerDebugLogsInFileStoreOnExitSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugLogsStorageLocationSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                case RedirectOnExitUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case UseModernPlayerSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case DefaultModernPlayerThemeSettingId: return ParseSettingValue(id, stringValue, s => s);
                case RedactLogsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SQLDebugLogMinimumExecutionMSSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case SQLLogDBTotalsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SQLDBTotalsHeaderSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The redacted items, unredacted columns and redacted tables are three separate
                // delimited lists. Each is parsed on its own, so an error in one names only its
                // own id.
                case RedactedItemsSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case UnRedactedColumnsSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case RedactedTablesSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case RTLCultureCodesSettingId: return ParseSettingValue(id, stringValue, s => s);
                // This enum parse decides the registration restart timing. The bool on the next
                // line is a separate setting and is parsed without reference to this one.
                case WhenToRestartRegistrationSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<RegistrationInstanceIncrementTimingValue>(s, typeof(RegistrationInstanceIncrementTimingValue)));
                case AssignLatestVersionInsteadOfRestartRegistrationSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case AllowedRequestsSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case AiccSessionPerLaunchSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case UpdateRunTimeDataLockExpireSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case UpdateRunTimeDataLockWaitSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ManifestDirPathAcceptedRegexSettingId: return ParseSettingValue(id, stringValue, s => s);
                case Cmi5EntitlementKeyAlternateSettingId: return ParseSettingValue(id, stringValue, s => s);
                case EnableRecordingMetricsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case IsPackageVersioningEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case CreateRegistrationIfNeededSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ConfigurationCacheMaxEntriesSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case ConfigurationCacheSecondsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case OfflineContentPathAcceptedRegexSettingId: return ParseSettingValue(id, stringValue, s => s);
                case OfflinePathToContentRootSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                case OfflineZipOutputLocationSettingId: return ParseSettingValue(id, stringValue, s => ParseFileStore(s));
                // Only the engine root path uses ParseDirectory. The two offline paths just above
                // it use ParseFileStore, so the two kinds of path are checked by different
                // helpers.
                case FilePathToEngineRootSettingId: return ParseSettingValue(id, stringValue, s => ParseDirectory(s));
                case OfflineExporterFileTypeExclusionsSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case ConcurrentLaunchDetectionEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ConcurrentLaunchDetectionHistoryRowsSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case ForceExitConcurrentLaunchesSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ShouldExpireLaunchHistorySettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ExpireLaunchHistoryAfterDaysSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case XapiStatementPipeEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case XapiStatementPipeSleepTimeMillisecondsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case XapiStatementPipeCooldownMillisecondsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case XapiStatementPipeMaxBackoffHoursSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                // Unlike its neighbours in the statement-pipe group, which use
                // ParseNonNegativeInteger or ParsePositiveInteger, this backoff goes through plain
                // int.Parse. So a negative value such as "-1" parses without error.
                case XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case XapiStatementPipeBatchSizeSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case XapiStatementPipeWebTimeoutMillisecondsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case XapiStatementPipeLockTimeSecondsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case XapiStatementPipeMaxAttemptsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                // The destination filter is resolved through ParseImplementation, the same helper
                // used for the encryptors, the JDBC provider and the content auth cookie factory.
                case StatementPipeDestinationFilterSettingId: return ParseSettingValue(id, stringValue, s => ParseImplementation(s));
                case RemoteDeliverPageUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case RemoteDeliverPageUrlMapSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case LegacyPlayerCustomizationScriptUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LegacyPlayerCustomizationStylesheetUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ModernPlayerCustomizationScriptUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ModernPlayerCustomizationStylesheetUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case ModernPlayerCustomizationLogoSettingId: return ParseSettingValue(id, stringValue, s => s);
                case PrivacyPolicyUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case IntermediatePageLoadAtStartSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case OriginTrialTokensSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case ExitPlayerOnSingleScoCloseSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // Most player flags use ParseEnum<YesNoValue>, not bool.Parse. The text they
                // accept is decided by that helper and enum, not by bool.Parse's True/False rule.
                // Switching a setting from one form to the other changes both the accepted text
                // and the boxed type a caller unboxes.
                case PlayerIsAvailableOfflineSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                // The refresh redirect goes through ParseWebPath, while the exit redirect setting
                // higher up is kept as a raw string by the identity lambda.
                case RedirectOnRefreshUrlSettingId: return ParseSettingValue(id, stringValue, s => ParseWebPath(s));
                case RedirectLaunchPageOnExitSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case SupplementalQueryStringParametersForAllActivitiesSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case HeuristicPackagePropertiesEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case CompressRecordResultsPayloadSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case UseDeltaRecordResultsPayloadSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_RollupOnTerminateSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case RecordResultsMaxPayloadSizeInBytesSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerShowFinishButtonSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerShowCloseItemSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerShowHelpSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerShowProgressBarSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerUseMeasureProgressBarSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerShowCourseStructureSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerCourseStructureStartsOpenSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerShowNavBarSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerShowTitleBarSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerEnableFlowNavSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerEnableChoiceNavSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerCourseStructureWidthSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerPreventRightClickSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                // Invalid menu-item action has its own enum. Its accepted text is separate from
                // the YesNoValue settings around it.
                case PlayerInvalidMenuItemActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<InvalidMenuItemActionValue>(s, typeof(InvalidMenuItemActionValue)));
                case SuppressNavbarWhenForcedFramesetSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDesiredWidthSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerDesiredHeightSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerDesiredFullScreenSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerRequiredWidthSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerRequiredHeightSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerRequiredFullScreenSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                // The SCO launch type and the player launch type on the next line share the
                // LaunchTypeValue enum but are parsed as two independent settings.
                case PlayerScoLaunchTypeSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<LaunchTypeValue>(s, typeof(LaunchTypeValue)));
                case PlayerLaunchTypeSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<LaunchTypeValue>(s, typeof(LaunchTypeValue)));
                // The user-agent pattern goes through ParseRegex. Whatever exception that helper
                // raises for a bad pattern is caught and logged by ParseSettingValue with the
                // pattern text shown, since containsSecrets is false.
                case ForceFramesetUserAgentRegexSettingId: return ParseSettingValue(id, stringValue, s => ParseRegex(s));
                case ForceFramesetByRegexSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerPreventWindowResizeSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case UseLegacyMobileFramesetBehaviorSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The media path replacement pattern uses the same ParseRegex helper as the
                // frameset user-agent pattern.
                case MediaContentPathReplacementRegexSettingId: return ParseSettingValue(id, stringValue, s => ParseRegex(s));
                // The intermediate and final SCO exit-action settings from here down all parse to
                // ExitActionValue. Each is a separate case, so one bad value fails only its own
                // setting and leaves the others to be parsed normally.
                case PlayerIntermediateScoSatisfiedNormalExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerIntermediateScoSatisfiedSuspendExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerIntermediateScoSatisfiedLogoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseSatisfiedNormalExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ExitActionValue>(s, typeof(ExitActionValue)));
                case PlayerStatusDisplayPreferenceSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<StatusDisplayValue>(s, typeof(StatusDisplayValue)));
                case PlayerScoreRollupModeValueSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ScoreRollupMethodValue>(s, typeof(ScoreRollupMethodValue)));
                // The number of scoring objects is a plain int.Parse. Zero and negative numbers
                // pass this layer unchanged.
                case PlayerScoreRollupModeNumberOfScoringObjectsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case PlayerStatusRollupModeValueSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<StatusRollupMethodValue>(s, typeof(StatusRollupMethodValue)));
                // This is the only case that uses ParseDouble. Its second argument is fixed to
                // true for this threshold, and what the helper returns for a given text depends on
                // that helper, not on this switch.
                case PlayerStatusRollupModeThresholdScoreSettingId: return ParseSettingValue(id, stringValue, s => ParseDouble(s, true));
                case PlayerApplyRollupStatusToSuccessSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerFirstScoIsPretestSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerWrapScoWindowWithApiSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerFinishCausesImmediateCommitSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerAlwaysFlowToFirstScoSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerLogoutCausesPlayerExitSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                // Reset timing uses ResetRunTimeDataTimingValue, and offline synch mode on the
                // next line uses RsopSynchModeType. Each enum only constrains its own setting.
                case PlayerResetRunTimeDataSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ResetRunTimeDataTimingValue>(s, typeof(ResetRunTimeDataTimingValue)));
                case PlayerOfflineSynchModeSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<RsopSynchModeType>(s, typeof(RsopSynchModeType)));
                case PlayerValidateInteractionResponsesSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerLookaheadSequencerModeSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<LookaheadSequencerModeValue>(s, typeof(LookaheadSequencerModeValue)));
                case PlayerScoreOverridesStatusSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerAllowCompleteStatusChangeSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerScaleRawScoreSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerRollupEmptySetToUnknownSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerReturnToLmsActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ReturnToLmsActionValue>(s, typeof(ReturnToLmsActionValue)));
                case PlayerUseQuickLookaheadSequencerSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerForceDisableRootChoiceSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerRollupRuntimeAtScoUnloadSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerForceObjectiveCompletionSetByContentSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerInvokeRollupAtSuspendAllSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerCompletionStatOfFailedSuccessStatSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<CompletionStatusValue>(s, typeof(CompletionStatusValue)));
                case PlayerSatisfiedCausesCompletionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerMakeStudentPrefsGlobalToCourseSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerLaunchCompletedRegsAsNoCreditSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerSuspendDataMaxLengthSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerTimeLimitSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerIsCompletionTrackedSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerIsSatisfactionTrackedSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerIsScoreTrackedSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerIsIncompleteScoreMeaningfulSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerIsIncompleteSatisfactionMeaningfulSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerInternetExplorerCompatibilityModeSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<InternetExplorerCompatibilityModeValue>(s, typeof(InternetExplorerCompatibilityModeValue)));
                case PromptOnPlayerCloseSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The debug switches from here to the client-debugger line are plain bool.Parse
                // values. They accept only True or False text, unlike the YesNoValue
                // capture-history settings right after them.
                case PlayerDebugControlAuditSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugControlDetailedSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugRteAuditSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugRteDetailedSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugSequencingAuditSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugSequencingDetailedSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugSequencingSimpleSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugLookAheadAuditSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugLookAheadDetailedSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerDebugIncludeTimestampsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case EnableClientDebuggerSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case PlayerCaptureHistorySettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerCaptureHistoryDetailedSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<YesNoValue>(s, typeof(YesNoValue)));
                case PlayerCommMaxFailedSubmissionsSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PlayerCommCommitFrequencySettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case PreferSendBeaconSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case MaxPersistRuntimeDataAttemptsSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                // ParseAbsoluteHttpUri is used only by the two dispatch base URLs and the LTI
                // issuer and base URL. Every other URL-like setting in this switch, such as the
                // homepage and postback URLs, is kept as a raw string with no check.
                case DispatchBaseUrlSettingId: return ParseSettingValue(id, stringValue, s => ParseAbsoluteHttpUri(s));
                case DispatchPollingBaseUrlSettingId: return ParseSettingValue(id, stringValue, s => ParseAbsoluteHttpUri(s));
                case DispatchDebugPreferLti10SettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The LTI session time is a plain int.Parse in seconds, with Int32 limits and no
                // sign check in this method.
                case DispatchLtiSessionTimeSecondsSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case DispatchStatusAuthoritativeSourceSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<DispatchStatusAuthoritativeSourceValue>(s, typeof(DispatchStatusAuthoritativeSourceValue)));
                case DispatchLaunchStateOverrideSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<DispatchLaunchStateOverrideValue>(s, typeof(DispatchLaunchStateOverrideValue)));
                case DispatchPrependDestinationIdForLearnerSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The polling frequency is also a plain int.Parse. A value such as "0" or "-5"
                // parses here without error.
                case DispatchPollingFrequencySettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case DispatchPollingFailureActionSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<DispatchPollingFailureActionValue>(s, typeof(DispatchPollingFailureActionValue)));
                case DispatchHideGetRegistrationErrorDuringTeardownSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case DispatchLaunchTokenExpirySettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case DispatchMasteryScoreOverrideBehaviorSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<DispatchMasteryScoreOverrideBehaviorValue>(s, typeof(DispatchMasteryScoreOverrideBehaviorValue)));
                // The Go1 key, secret, admin email and admin password are all identity parses.
                // Since none of them can throw here, their text is never written by the log call
                // in ParseSettingValue.
                case Go1ApiKeySettingId: return ParseSettingValue(id, stringValue, s => s);
                case Go1ApiSecretSettingId: return ParseSettingValue(id, stringValue, s => s);
                case Go1PortalAdminEmailSettingId: return ParseSettingValue(id, stringValue, s => s);
                case Go1PortalAdminPasswordSettingId: return ParseSettingValue(id, stringValue, s => s);
                case Go1UseDevServersSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The partner portal id is parsed as Int32, so an id longer than ten digits, or
                // above 2147483647, throws OverflowException and is wrapped as an invalid value.
                case Go1PartnerPortalIdSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case Go1ProvisionRequestTimeoutSecondsSettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                case ContentConnectorRemoteSearchTimeoutMSSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case MediaContentCompletionThresholdSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case MediaContentAUVersionSettingId: return ParseSettingValue(id, stringValue, s => s);
                case WebContentForceNewWindowSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case MediaContentStylesheetPathSettingId: return ParseSettingValue(id, stringValue, s => s);
                case AudioVideoContentStylesheetPathSettingId: return ParseSettingValue(id, stringValue, s => s);
                case PDFContentStylesheetPathSettingId: return ParseSettingValue(id, stringValue, s => s);
                case PDFContentPageDurationThresholdSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                // The content-language map is parsed by a static ParseDefinition on
                // ContentLanguageDefinition, not by a helper of this class. Its exceptions are
                // still caught, because the call sits inside the lambda.
                case ContentLangToUrlSettingId: return ParseSettingValue(id, stringValue, s => ContentLanguageDefinition.ParseDefinition(s));
                case PDFContentScalingSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<PDFContentScalingValue>(s, typeof(PDFContentScalingValue)));
                case PDFDownloadButtonSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case AudioVideoPlayerSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<AudioVideoPlayerValue>(s, typeof(AudioVideoPlayerValue)));
                // The quality source list likewise uses a static ParseDefinition on
                // MultiQualitySource. The two ParseDefinition methods belong to different types
                // and are unrelated apart from their name.
                case AudioVideoPlayerQualitySourceListSettingId: return ParseSettingValue(id, stringValue, s => MultiQualitySource.ParseDefinition(s));
                case AudioVideoPlayerSeekForwardSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                case AudioVideoPlayerSeekBackwardSettingId: return ParseSettingValue(id, stringValue, s => ParseNonNegativeInteger(s));
                // Playback rates go through ParseDelimitedString, the same helper as the name and
                // header lists, not through a numeric parser. A number inside the list is
                // therefore not checked as a number in this method.
                case AudioVideoPlayerPlaybackRatesSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case LtiConsumerProductFamilySettingId: return ParseSettingValue(id, stringValue, s => s);
                case LtiConsumerVersionSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LtiConsumerNameSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LtiConsumerIdentifierSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LtiConsumerDescriptionSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LtiConsumerUrlSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LtiConsumerEmailSettingId: return ParseSettingValue(id, stringValue, s => s);
                case LtiJsonWebTokenExpirySettingId: return ParseSettingValue(id, stringValue, s => ParsePositiveInteger(s));
                // The LTI platform issuer and the LTI base URL on the next line are checked by
                // ParseAbsoluteHttpUri, while the LTI consumer URL above them is an identity
                // string.
                case LtiPlatformIssuerSettingId: return ParseSettingValue(id, stringValue, s => ParseAbsoluteHttpUri(s));
                case LtiBaseUrlSettingId: return ParseSettingValue(id, stringValue, s => ParseAbsoluteHttpUri(s));
                // LTI 1.1 and LTI 1.3 privacy settings parse into two different enums, so text
                // valid for one is not necessarily valid for the other.
                case Lti11PrivacySettingsSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<Lti11PrivacySettingValue>(s, typeof(Lti11PrivacySettingValue)));
                case Lti13PrivacySettingsSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<Lti13PrivacySettingValue>(s, typeof(Lti13PrivacySettingValue)));
                // LTI 1.1 roles are kept as one raw string, while LTI 1.3 roles on the next line
                // are split by ParseDelimitedString. As a result, the two settings yield different
                // result types.
                case Lti11RolesSettingId: return ParseSettingValue(id, stringValue, s => s);
                case Lti13RolesSettingId: return ParseSettingValue(id, stringValue, s => ParseDelimitedString(s));
                case ContentVaultEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ApiAllowUnauthorizedContentVaultVerifySettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ContentVaultAuthExpirySettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ContentVaultSlidingAuthExpiryEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ContentVaultSlidingAuthExpirySettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case ContentVaultAuthFingerprintValidationEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ContentVaultIpAddressValidationEnabledSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case ContentVaultPathModifyingPrefixSettingId: return ParseSettingValue(id, stringValue, s => s);
                // The X_ settings from here to the end are mostly plain bool.Parse flags, with one
                // enum and one Int32 among them. They follow the same wrapping and logging path as
                // every other case.
                case X_Use403ResponseForExpiredTokensSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_Use400ResponseForRecordResultsOnExitedLaunchSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_AllowDeleteAllDataSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_LimitPackageInfoInRegistrationResultsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // The most specific configuration scope is parsed into the ConfigurationLevel enum
                // through the same ParseEnum helper as the player enums.
                case X_MostSpecificConfigurationScopeUsedInDBSettingId: return ParseSettingValue(id, stringValue, s => ParseEnum<ConfigurationLevel>(s, typeof(ConfigurationLevel)));
                case X_DeleteXAPIDataOnRegistrationDeleteSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_RequireIdForDestinationAndDispatchDeleteSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // Int32 caps this millisecond lifetime at 2147483647 ms, about 24.8 days. A larger
                // number throws OverflowException, which ParseSettingValue wraps.
                case X_TenantCacheLifetimeMSSettingId: return ParseSettingValue(id, stringValue, s => int.Parse(s));
                case X_PackagePropertiesFirstSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_EnableSkipLaunchPageSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_SkipLaunchPageSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_ValidateApiTokenSubSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_PreventTinCanTokenDeletionSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_StoreAICCRuntimeDataAsLobSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_MitigateBrokenXapiAgentIdsSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                case X_PreventNonPENSImportPostbacksSettingId: return ParseSettingValue(id, stringValue, s => bool.Parse(s));
                // This branch is reached only when no case matches. It throws before
                // ParseSettingValue is called, so nothing is logged and BuildInvalidValueException
                // is not used. For example, id "Foo" gives the message No configuration setting
                // found with id: "Foo" with ParamName "id", and a null id formats as empty quotes.
                // A new setting needs a case above, or it ends here.
                default: throw new ArgumentException(String.Format("No configuration setting found with id: \"{0}\"", id), "id");
            }
        }

        /// <summary>
        /// Runs one parse function and turns any failure into the invalid-value exception. The
        /// parse argument is invoked only inside the try, which is why every case passes a lambda
        /// instead of calling the parser directly. A parser called directly on the case line would
        /// throw before reaching this method, without logging or wrapping. containsSecrets defaults
        /// to false and is passed as true by only four cases.
        /// </summary>
        private static object ParseSettingValue(string id, string stringValue, Func<string, object> parse, bool containsSecrets = false)
        {
            // The try block covers only the call to parse, so the catch handles exceptions from
            // the parser and nothing else.
            try
            {
                // The parser's result is returned as is, with no null check and no type check. A
                // parser that returns null or an unexpected type passes that straight to the
                // caller of ParseSetting.
                return parse(stringValue);
            }
            catch (Exception e)
            {
                // catch (Exception) takes every exception type, including FormatException,
                // OverflowException and ArgumentNullException. The log line joins the id and
                // either "[redacted]" or the raw text, and it attaches the caught exception. For
                // example, for an int.Parse setting given "abc", the line reads Could not parse,
                // then the id, then value: abc, with the FormatException attached.
                Logger.Debug("Could not parse " + id + " value: " + (containsSecrets ? "[redacted]" : stringValue), e);
                // BuildInvalidValueException returns an exception object, which is thrown here. It
                // receives the id, the raw text, the parameter name "stringValue" and the caught
                // exception, even when the log was redacted. The original exception is never
                // rethrown itself, so callers see only the built exception. The original reaches
                // it only as that argument.
                throw BuildInvalidValueException(id, stringValue, "stringValue", e);
            }
        }
    }
}
