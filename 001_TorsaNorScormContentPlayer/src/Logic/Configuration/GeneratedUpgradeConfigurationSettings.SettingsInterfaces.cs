/*
 * Declares the typed shape of the player's configuration. Five nested interfaces group setting
 * properties by scope: base, registration, special, system and tenant. Each interface is a flat
 * list of read-write properties whose C# types fix how a value must be held once parsed from text.
 * The class hooks into BaseConfigurationSettings by overriding ParseSettingById, which turns a
 * setting id and its raw string into an object by handing both to ParseSetting. A static
 * AllSettings dictionary maps string keys to SettingDefinition objects and is shared by every
 * instance.
 */
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
	public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings {
		/// <summary>
		/// Passes the id and raw text through unchanged, so any conversion rules come from
		/// ParseSetting: unknown ids, empty strings and malformed values are handled there or not
		/// at all. The return type is object, so value-typed results such as bool, int or double
		/// come back boxed, and a caller must cast to the exact property type declared below. For
		/// example, an int setting returns a boxed int that cannot be unboxed directly as long.
		/// </summary>
		protected override object ParseSettingById(string id, string stringValue) {
			// Keeping this a one-line delegation means the base class's protected entry point and
			// ParseSetting cannot drift apart in behaviour.
			return ParseSetting(id, stringValue);
		}
		#region Automatically Generated Interfaces And Assignments
		#region ScormEngine.Base Setting Interface
		/// <summary>
		/// Contains only properties, each with both get and set, so an implementing class must
		/// expose every member as writable. Nested inside the class, it is referenced from outside
		/// as GeneratedUpgradeConfigurationSettings.IBaseSettings.
		/// </summary>
		public interface IBaseSettings {
			bool ApiDoNotCheckAuthentication { get; set; }
			bool ApiEnableV1 { get; set; }
			bool ApiEnableV2 { get; set; }
			bool ApiIndentJson { get; set; }
			string ApiConfigurationSystemTenantName { get; set; }
			bool ApiAllowUnauthorizedPing { get; set; }
			bool SystemDatabaseEnabled { get; set; }
			bool UseSystemDatabaseForTenantSettings { get; set; }
			string SystemDatabaseConnectionString { get; set; }
			string DatabaseSchema { get; set; }
			string DataPersistenceEngine { get; set; }
			/// <summary>
			/// Plain int with the unit carried only by the name; nothing here enforces a lower
			/// bound, so zero or negative values reach whatever reads them.
			/// </summary>
			int DatabaseTimeoutSeconds { get; set; }
			int DatabaseRetryCount { get; set; }
			string DataHelperAssemblyName { get; set; }
			string DataHelperClassName { get; set; }
			string DataPersistenceAssemblyName { get; set; }
			string DataPersistencePersistClassName { get; set; }
			string DataPersistenceRetrieveClassName { get; set; }
			int MaxPersistableStringLength { get; set; }
			int TenantIdLength { get; set; }
			bool UseGuidAsObjectId { get; set; }
			/// <summary>
			/// Typed TableMapping rather than string, so the parsed result must already be that
			/// structured object, not raw text.
			/// </summary>
			TableMapping TableNameMapping { get; set; }
			bool StoreRuntimeDataAsLob { get; set; }
			bool UseNativePostgreSqlUpserts { get; set; }
			int ServerTimeSynchronizationThreshold { get; set; }
			string DatabaseJdbcClass { get; set; }
			string DatabaseUserName { get; set; }
			string DatabasePassword { get; set; }
			bool DatabaseUsePooling { get; set; }
			int DatabasePoolingMaxActive { get; set; }
			int DatabasePoolingMaxIdle { get; set; }
			/// <summary>
			/// These two durations are long while every other numeric member of this interface is
			/// int. An int holds at most 2,147,483,647 milliseconds, about 24.8 days, so long lets
			/// larger millisecond values be stored without overflow.
			/// </summary>
			long DatabasePoolingMinEvictableIdleTimeMillis { get; set; }
			long DatabasePoolingTimeBetweenEvictionRunsMillis { get; set; }
			int OracleBytesPerCharacter { get; set; }
			bool DatabaseUseReadOnly { get; set; }
			string JdbcConnectionProvider { get; set; }
			bool TenantSettingSyntaxEnabled { get; set; }
			/// <summary>
			/// List-valued settings are string arrays. This interface does not say whether an
			/// absent list is null or empty, so readers should handle both.
			/// </summary>
			string[] Plugins { get; set; }
			string CyririoEngineUrl { get; set; }
			string CyririoEngineScriptsUrl { get; set; }
			bool FuzzEngineVersion { get; set; }
			bool RedactLogs { get; set; }
			int SQLDebugLogMinimumExecutionMS { get; set; }
			bool SQLLogDBTotals { get; set; }
			bool SQLDBTotalsHeader { get; set; }
			/// <summary>
			/// Three separate arrays cover the redaction lists, so each is set and read on its own
			/// with no combined view here.
			/// </summary>
			string[] RedactedItems { get; set; }
			string[] UnRedactedColumns { get; set; }
			string[] RedactedTables { get; set; }
			bool EnableRecordingMetrics { get; set; }
			bool IsPackageVersioningEnabled { get; set; }
			bool CreateRegistrationIfNeeded { get; set; }
			int ConfigurationCacheMaxEntries { get; set; }
			int ConfigurationCacheSeconds { get; set; }
			string FilePathToEngineRoot { get; set; }
			bool HeuristicPackagePropertiesEnabled { get; set; }
			bool ApiAllowUnauthorizedContentVaultVerify { get; set; }
			/// <summary>
			/// The X_-prefixed members are declared exactly like the others. The prefix brings no
			/// different type or accessor rule in this interface.
			/// </summary>
			bool X_Use403ResponseForExpiredTokens { get; set; }
			bool X_Use400ResponseForRecordResultsOnExitedLaunch { get; set; }
			bool X_AllowDeleteAllData { get; set; }
			/// <summary>
			/// Unlike the bool flags around it, this holds a ConfigurationLevel value, so
			/// comparisons use that type's members.
			/// </summary>
			ConfigurationLevel X_MostSpecificConfigurationScopeUsedInDB { get; set; }
			bool X_DeleteXAPIDataOnRegistrationDelete { get; set; }
			int X_TenantCacheLifetimeMS { get; set; }
			bool X_ValidateApiTokenSub { get; set; }
		}
		#endregion // ScormEngine.Base Setting Interface
		#region ScormEngine.Registration Setting Interface
		/// <summary>
		/// The largest group, it holds player, launch, rollup, content and LTI options. Many player
		/// switches use YesNoValue instead of bool, so callers compare against that type's values
		/// rather than testing truthiness.
		/// </summary>
		public interface IRegistrationSettings {
			/// <summary>
			/// A Newtonsoft JObject is a mutable reference type. If an implementation returns its
			/// stored instance, a caller that edits the tree changes the setting for every later
			/// reader.
			/// </summary>
			Newtonsoft.Json.Linq.JObject XapiRewriteStatementModifier { get; set; }
			bool UsePlayerForTinCanLaunches { get; set; }
			bool ApiCourseDeleteAttemptDeleteFiles { get; set; }
			string ApiRollupRegistrationPostBackUrl { get; set; }
			bool ApiRollupRegistrationSynchronous { get; set; }
			string ApiRollupRegistrationAuthType { get; set; }
			string ApiRollupRegistrationAuthUser { get; set; }
			string ApiRollupRegistrationAuthPassword { get; set; }
			string ApiRollupRegistrationFormat { get; set; }
			bool ApiRollupRegistrationDuringSession { get; set; }
			bool GenerateTinCanLaunchStatements { get; set; }
			bool TinCanInteractionsEnabled { get; set; }
			bool StorePlayerDebugLogsInFileStoreOnExit { get; set; }
			string RedirectOnExitUrl { get; set; }
			bool UseModernPlayer { get; set; }
			string DefaultModernPlayerTheme { get; set; }
			/// <summary>
			/// An enum-like type selects when a registration restarts, instead of a bool on/off
			/// switch.
			/// </summary>
			RegistrationInstanceIncrementTimingValue WhenToRestartRegistration { get; set; }
			bool AssignLatestVersionInsteadOfRestartRegistration { get; set; }
			string Cmi5EntitlementKeyAlternate { get; set; }
			bool ConcurrentLaunchDetectionEnabled { get; set; }
			int ConcurrentLaunchDetectionHistoryRows { get; set; }
			bool ForceExitConcurrentLaunches { get; set; }
			string RemoteDeliverPageUrl { get; set; }
			string[] RemoteDeliverPageUrlMap { get; set; }
			string LegacyPlayerCustomizationScriptUrl { get; set; }
			string LegacyPlayerCustomizationStylesheetUrl { get; set; }
			string ModernPlayerCustomizationScriptUrl { get; set; }
			string ModernPlayerCustomizationStylesheetUrl { get; set; }
			string ModernPlayerCustomizationLogo { get; set; }
			string PrivacyPolicyUrl { get; set; }
			bool IntermediatePageLoadAtStart { get; set; }
			string[] OriginTrialTokens { get; set; }
			bool ExitPlayerOnSingleScoClose { get; set; }
			/// <summary>
			/// First of many YesNoValue members. Mixing YesNoValue and bool in one interface means
			/// a reader must check each property's declared type before assuming two-state logic.
			/// </summary>
			YesNoValue PlayerIsAvailableOffline { get; set; }
			string RedirectOnRefreshUrl { get; set; }
			bool RedirectLaunchPageOnExit { get; set; }
			string[] SupplementalQueryStringParametersForAllActivities { get; set; }
			bool CompressRecordResultsPayload { get; set; }
			bool UseDeltaRecordResultsPayload { get; set; }
			bool X_RollupOnTerminate { get; set; }
			int RecordResultsMaxPayloadSizeInBytes { get; set; }
			YesNoValue PlayerShowFinishButton { get; set; }
			YesNoValue PlayerShowCloseItem { get; set; }
			YesNoValue PlayerShowHelp { get; set; }
			YesNoValue PlayerShowProgressBar { get; set; }
			YesNoValue PlayerUseMeasureProgressBar { get; set; }
			YesNoValue PlayerShowCourseStructure { get; set; }
			YesNoValue PlayerCourseStructureStartsOpen { get; set; }
			YesNoValue PlayerShowNavBar { get; set; }
			YesNoValue PlayerShowTitleBar { get; set; }
			YesNoValue PlayerEnableFlowNav { get; set; }
			YesNoValue PlayerEnableChoiceNav { get; set; }
			int PlayerCourseStructureWidth { get; set; }
			YesNoValue PlayerPreventRightClick { get; set; }
			InvalidMenuItemActionValue PlayerInvalidMenuItemAction { get; set; }
			bool SuppressNavbarWhenForcedFrameset { get; set; }
			int PlayerDesiredWidth { get; set; }
			int PlayerDesiredHeight { get; set; }
			YesNoValue PlayerDesiredFullScreen { get; set; }
			int PlayerRequiredWidth { get; set; }
			int PlayerRequiredHeight { get; set; }
			YesNoValue PlayerRequiredFullScreen { get; set; }
			LaunchTypeValue PlayerScoLaunchType { get; set; }
			LaunchTypeValue PlayerLaunchType { get; set; }
			/// <summary>
			/// Held as a System.Text.RegularExpressions.Regex object, so the pattern is already
			/// compiled when read. A Regex instance is immutable and can be shared across threads
			/// for matching.
			/// </summary>
			System.Text.RegularExpressions.Regex ForceFramesetUserAgentRegex { get; set; }
			bool ForceFramesetByRegex { get; set; }
			YesNoValue PlayerPreventWindowResize { get; set; }
			bool UseLegacyMobileFramesetBehavior { get; set; }
			/// <summary>
			/// Also a ready Regex, unlike the string-typed regex settings in ISystemSettings and
			/// ITenantSettings, which their readers must compile.
			/// </summary>
			System.Text.RegularExpressions.Regex MediaContentPathReplacementRegex { get; set; }
			/// <summary>
			/// The sixteen exit-action members form a full grid: intermediate versus final SCO (2)
			/// × satisfied versus not satisfied (2) × normal, suspend, timeout, logout (4) = 16.
			/// Adding a new exit kind therefore needs four new members to keep the grid complete.
			/// </summary>
			ExitActionValue PlayerIntermediateScoSatisfiedNormalExitAction { get; set; }
			ExitActionValue PlayerIntermediateScoSatisfiedSuspendExitAction { get; set; }
			ExitActionValue PlayerIntermediateScoSatisfiedTimeoutExitAction { get; set; }
			ExitActionValue PlayerIntermediateScoSatisfiedLogoutExitAction { get; set; }
			ExitActionValue PlayerIntermediateScoNotSatisfiedNormalExitAction { get; set; }
			ExitActionValue PlayerIntermediateScoNotSatisfiedSuspendExitAction { get; set; }
			ExitActionValue PlayerIntermediateScoNotSatisfiedTimeoutExitAction { get; set; }
			ExitActionValue PlayerIntermediateScoNotSatisfiedLogoutExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseSatisfiedNormalExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseSatisfiedSuspendExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseSatisfiedTimeoutExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseSatisfiedLogoutExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseNotSatisfiedNormalExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseNotSatisfiedSuspendExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseNotSatisfiedTimeoutExitAction { get; set; }
			ExitActionValue PlayerFinalScoCourseNotSatisfiedLogoutExitAction { get; set; }
			StatusDisplayValue PlayerStatusDisplayPreference { get; set; }
			ScoreRollupMethodValue PlayerScoreRollupModeValue { get; set; }
			/// <summary>
			/// An int count paired with the score rollup mode above. Nothing here ties the two
			/// together or checks that the count is positive.
			/// </summary>
			int PlayerScoreRollupModeNumberOfScoringObjects { get; set; }
			StatusRollupMethodValue PlayerStatusRollupModeValue { get; set; }
			/// <summary>
			/// The only double among these interfaces, so a threshold such as 0.8 keeps its
			/// fraction; parsing must produce a double, not an int or decimal.
			/// </summary>
			double PlayerStatusRollupModeThresholdScore { get; set; }
			YesNoValue PlayerApplyRollupStatusToSuccess { get; set; }
			YesNoValue PlayerFirstScoIsPretest { get; set; }
			YesNoValue PlayerWrapScoWindowWithApi { get; set; }
			YesNoValue PlayerFinishCausesImmediateCommit { get; set; }
			YesNoValue PlayerAlwaysFlowToFirstSco { get; set; }
			YesNoValue PlayerLogoutCausesPlayerExit { get; set; }
			/// <summary>
			/// Each of these enum-typed members (ResetRunTimeDataTimingValue, RsopSynchModeType,
			/// LookaheadSequencerModeValue) takes a fixed set of values, unlike the int and string
			/// settings.
			/// </summary>
			ResetRunTimeDataTimingValue PlayerResetRunTimeData { get; set; }
			RsopSynchModeType PlayerOfflineSynchMode { get; set; }
			YesNoValue PlayerValidateInteractionResponses { get; set; }
			LookaheadSequencerModeValue PlayerLookaheadSequencerMode { get; set; }
			YesNoValue PlayerScoreOverridesStatus { get; set; }
			YesNoValue PlayerAllowCompleteStatusChange { get; set; }
			YesNoValue PlayerScaleRawScore { get; set; }
			YesNoValue PlayerRollupEmptySetToUnknown { get; set; }
			ReturnToLmsActionValue PlayerReturnToLmsAction { get; set; }
			YesNoValue PlayerUseQuickLookaheadSequencer { get; set; }
			YesNoValue PlayerForceDisableRootChoice { get; set; }
			YesNoValue PlayerRollupRuntimeAtScoUnload { get; set; }
			YesNoValue PlayerForceObjectiveCompletionSetByContent { get; set; }
			YesNoValue PlayerInvokeRollupAtSuspendAll { get; set; }
			CompletionStatusValue PlayerCompletionStatOfFailedSuccessStat { get; set; }
			YesNoValue PlayerSatisfiedCausesCompletion { get; set; }
			YesNoValue PlayerMakeStudentPrefsGlobalToCourse { get; set; }
			YesNoValue PlayerLaunchCompletedRegsAsNoCredit { get; set; }
			/// <summary>
			/// Plain int limits with no declared range; zero or negative values are not rejected at
			/// this level.
			/// </summary>
			int PlayerSuspendDataMaxLength { get; set; }
			int PlayerTimeLimit { get; set; }
			YesNoValue PlayerIsCompletionTracked { get; set; }
			YesNoValue PlayerIsSatisfactionTracked { get; set; }
			YesNoValue PlayerIsScoreTracked { get; set; }
			YesNoValue PlayerIsIncompleteScoreMeaningful { get; set; }
			YesNoValue PlayerIsIncompleteSatisfactionMeaningful { get; set; }
			InternetExplorerCompatibilityModeValue PlayerInternetExplorerCompatibilityMode { get; set; }
			bool PromptOnPlayerClose { get; set; }
			/// <summary>
			/// The debug switches are bool, not YesNoValue, so they follow two-state logic unlike
			/// the neighbouring player display options.
			/// </summary>
			bool PlayerDebugControlAudit { get; set; }
			bool PlayerDebugControlDetailed { get; set; }
			bool PlayerDebugRteAudit { get; set; }
			bool PlayerDebugRteDetailed { get; set; }
			bool PlayerDebugSequencingAudit { get; set; }
			bool PlayerDebugSequencingDetailed { get; set; }
			bool PlayerDebugSequencingSimple { get; set; }
			bool PlayerDebugLookAheadAudit { get; set; }
			bool PlayerDebugLookAheadDetailed { get; set; }
			bool PlayerDebugIncludeTimestamps { get; set; }
			bool EnableClientDebugger { get; set; }
			YesNoValue PlayerCaptureHistory { get; set; }
			YesNoValue PlayerCaptureHistoryDetailed { get; set; }
			int PlayerCommMaxFailedSubmissions { get; set; }
			int PlayerCommCommitFrequency { get; set; }
			bool PreferSendBeacon { get; set; }
			int MaxPersistRuntimeDataAttempts { get; set; }
			DispatchLaunchStateOverrideValue DispatchLaunchStateOverride { get; set; }
			int DispatchPollingFrequency { get; set; }
			bool DispatchHideGetRegistrationErrorDuringTeardown { get; set; }
			DispatchMasteryScoreOverrideBehaviorValue DispatchMasteryScoreOverrideBehavior { get; set; }
			int MediaContentCompletionThreshold { get; set; }
			bool WebContentForceNewWindow { get; set; }
			string MediaContentStylesheetPath { get; set; }
			string AudioVideoContentStylesheetPath { get; set; }
			string PDFContentStylesheetPath { get; set; }
			int PDFContentPageDurationThreshold { get; set; }
			/// <summary>
			/// An array of structured ContentLanguageDefinition elements, so its text form must
			/// parse into objects, not plain strings.
			/// </summary>
			ContentLanguageDefinition[] ContentLangToUrl { get; set; }
			PDFContentScalingValue PDFContentScaling { get; set; }
			bool PDFDownloadButton { get; set; }
			AudioVideoPlayerValue AudioVideoPlayer { get; set; }
			MultiQualitySource[] AudioVideoPlayerQualitySourceList { get; set; }
			int AudioVideoPlayerSeekForward { get; set; }
			int AudioVideoPlayerSeekBackward { get; set; }
			/// <summary>
			/// Playback rates are strings, so turning them into numbers and rejecting bad entries
			/// is left to the code that reads them.
			/// </summary>
			string[] AudioVideoPlayerPlaybackRates { get; set; }
			Lti11PrivacySettingValue Lti11PrivacySettings { get; set; }
			Lti13PrivacySettingValue Lti13PrivacySettings { get; set; }
			/// <summary>
			/// Lti11Roles is one string while Lti13Roles below is an array, so the two LTI versions
			/// store roles in different shapes.
			/// </summary>
			string Lti11Roles { get; set; }
			string[] Lti13Roles { get; set; }
			bool ContentVaultEnabled { get; set; }
			int ContentVaultAuthExpiry { get; set; }
			bool ContentVaultSlidingAuthExpiryEnabled { get; set; }
			int ContentVaultSlidingAuthExpiry { get; set; }
			bool ContentVaultAuthFingerprintValidationEnabled { get; set; }
			bool ContentVaultIpAddressValidationEnabled { get; set; }
			string ContentVaultPathModifyingPrefix { get; set; }
			bool X_SkipLaunchPage { get; set; }
		}
		#endregion // ScormEngine.Registration Setting Interface
		#region ScormEngine.Special Setting Interface
		/// <summary>
		/// Groups encryption and integration-class settings. Current and previous password and
		/// encryptor values are declared side by side as separate strings, with nothing here
		/// linking them.
		/// </summary>
		public interface ISpecialSettings {
			string LogicIntegrationAssemblyName { get; set; }
			string LogicIntegrationClassName { get; set; }
			string EncryptionPassword { get; set; }
			string PreviousEncryptionPassword { get; set; }
			string Encryptor { get; set; }
			string PreviousEncryptor { get; set; }
			/// <summary>
			/// A list of exceptions sits beside the EncryptConfigurationSettings switch. The two
			/// are independent properties, so setting one does not change the other.
			/// </summary>
			string[] ConfigurationEncryptionExceptions { get; set; }
			bool EncryptConfigurationSettings { get; set; }
		}
		#endregion // ScormEngine.Special Setting Interface
		#region ScormEngine.System Setting Interface
		/// <summary>
		/// System-scope settings, which include API, upsert sizing, queue, statement pipe and
		/// dispatch options.
		/// </summary>
		public interface ISystemSettings {
			bool XapiEnabled { get; set; }
			string XapiFacilitiesFactoryClassName { get; set; }
			string XapiFacilitiesFactoryAssemblyName { get; set; }
			int XapiMaxRequestSizeInBytes { get; set; }
			/// <summary>
			/// Fully qualified IFlags over ObjectKeyRepairTypes, so several repair kinds can be
			/// held in one value rather than a single enum choice.
			/// </summary>
			IFlags<TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.ObjectKeyRepairTypes> XapiObjectStoreRepairs { get; set; }
			bool XapiEnablePublicEndpoint { get; set; }
			int XapiLaunchTokenLifeInSeconds { get; set; }
			int XapiLaunchTokenUpdateLifeInSeconds { get; set; }
			int XapiLaunchTokenCleanupIntervalInSeconds { get; set; }
			/// <summary>
			/// The lower-case start must be matched exactly in C#. Compare xAPIUrl in
			/// ITenantSettings, which uses the same casing.
			/// </summary>
			string xAPIUrlPrefix { get; set; }
			string ApiAlternateIdDelimiter { get; set; }
			string ApiRoot { get; set; }
			string NancyConsolePassword { get; set; }
			int ApiPostbackProcessorSleepSeconds { get; set; }
			int ApiResultLimit { get; set; }
			int ApiResultLimitSinceNotSpecified { get; set; }
			/// <summary>
			/// ConfiguredAccount arrays appear here and twice in ITenantSettings, so all three
			/// account lists share one element type.
			/// </summary>
			ConfiguredAccount[] ApiBasicSystemAccounts { get; set; }
			string ImportLinkLocation { get; set; }
			string DefaultImportRedirectLocation { get; set; }
			string PackagePropertiesLocation { get; set; }
			bool ApiPingCheckDatabase { get; set; }
			int ApiMaxAuthTokenLifetimeSeconds { get; set; }
			/// <summary>
			/// Upsert batching is bounded three ways: rows, bytes and parameters. A percentage
			/// overhead is declared beside them, so callers can weigh more than one limit for each
			/// batch.
			/// </summary>
			int MaxRowsPerDatabaseUpsert { get; set; }
			int MaxUpsertSizeInBytes { get; set; }
			int UpsertSizeOverheadPercent { get; set; }
			int MaxParametersPerDatabaseUpsert { get; set; }
			/// <summary>
			/// Declared as NullableBoolean rather than bool, the one member of that type here.
			/// </summary>
			NullableBoolean AttemptInsertBeforeUpsert { get; set; }
			bool TenancyEnabled { get; set; }
			string[] AllowedTenantNames { get; set; }
			/// <summary>
			/// A plain string, not a Regex, so each reader compiles the pattern and meets any
			/// invalid syntax at that point. The same holds for ManifestDirPathAcceptedRegex below.
			/// </summary>
			string AllowedTenantNameRegex { get; set; }
			string ForwardedHost { get; set; }
			string ForwardedProtocol { get; set; }
			bool EnableExternalIdEncryption { get; set; }
			bool EncryptStatementForwardingPassword { get; set; }
			bool HashAccountPasswords { get; set; }
			bool AbbreviatedExternalIdSerializationEnabled { get; set; }
			int GeneratedKeyLength { get; set; }
			bool SSPEnabled { get; set; }
			int SSPSizeAllocation { get; set; }
			int DefaultCommCommitFrequency { get; set; }
			string JavaScriptLoggerAccount { get; set; }
			bool UseCompressedJavascript { get; set; }
			bool UserCountReportEnabled { get; set; }
			int UserCountReportDaysBetweenReports { get; set; }
			string UserCountReportCustomerId { get; set; }
			string UserCountReportTargetUrl { get; set; }
			int UserCountReportMaxOffsetMS { get; set; }
			/// <summary>
			/// A date kept as a string, so its format and parsing belong to the code that reads it.
			/// </summary>
			string UserCountReportContractPeriodEndDate { get; set; }
			int UserCountReportLookBackDays { get; set; }
			/// <summary>
			/// Retry delay and maximum tries are separate ints. Nothing here stops a zero or
			/// negative try count.
			/// </summary>
			int SimpleQueueRetryInitialDelaySeconds { get; set; }
			int SimpleQueueMaxTries { get; set; }
			int ApiPostbackProcessorMaxBatchSize { get; set; }
			string RTLCultureCodes { get; set; }
			string[] AllowedRequests { get; set; }
			bool AiccSessionPerLaunch { get; set; }
			int UpdateRunTimeDataLockExpireSeconds { get; set; }
			int UpdateRunTimeDataLockWaitSeconds { get; set; }
			string ManifestDirPathAcceptedRegex { get; set; }
			/// <summary>
			/// The statement pipe settings mix milliseconds, hours and seconds. Each unit appears
			/// only in its name, so conversions must follow the suffix.
			/// </summary>
			bool XapiStatementPipeEnabled { get; set; }
			int XapiStatementPipeSleepTimeMilliseconds { get; set; }
			int XapiStatementPipeMaxBackoffHours { get; set; }
			int XapiStatementPipeInactiveSourceMaxBackoffMilliseconds { get; set; }
			int XapiStatementPipeBatchSize { get; set; }
			int XapiStatementPipeWebTimeoutMilliseconds { get; set; }
			int XapiStatementPipeLockTimeSeconds { get; set; }
			int XapiStatementPipeMaxAttempts { get; set; }
			string StatementPipeDestinationFilter { get; set; }
			string DispatchBaseUrl { get; set; }
			string DispatchPollingBaseUrl { get; set; }
			bool DispatchPrependDestinationIdForLearner { get; set; }
			int Go1PartnerPortalId { get; set; }
			int Go1ProvisionRequestTimeoutSeconds { get; set; }
			int ContentConnectorRemoteSearchTimeoutMS { get; set; }
			string LtiPlatformIssuer { get; set; }
			bool X_PreventTinCanTokenDeletion { get; set; }
			bool X_StoreAICCRuntimeDataAsLob { get; set; }
			bool X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage { get; set; }
			bool X_PreventNonPENSImportPostbacks { get; set; }
		}
		#endregion // ScormEngine.System Setting Interface
		#region ScormEngine.Tenant Setting Interface
		/// <summary>
		/// Tenant-scope settings, which include xAPI storage paths, LRS auth caching, CORS,
		/// connection strings, content paths, dispatch and LTI consumer details.
		/// </summary>
		public interface ITenantSettings {
			string XapiRewriteStatementSchemeId { get; set; }
			string SystemHomepageUrl { get; set; }
			string XapiFilesPath { get; set; }
			string XapiLargeDocumentsPath { get; set; }
			string XapiLargeAttachmentsPath { get; set; }
			string TinCanRootAccount { get; set; }
			bool HashContentFilesForActivityId { get; set; }
			/// <summary>
			/// IFlags over XapiValidation, so several validations can be enabled at once in one
			/// property.
			/// </summary>
			IFlags<XapiValidation> XapiValidations { get; set; }
			string[] XapiPostProcessContextParameters { get; set; }
			bool EnableExistingActivityIdParserWarnings { get; set; }
			int XapiMaxSizeForDatabaseInBytes { get; set; }
			string xAPIUrl { get; set; }
			/// <summary>
			/// The maximum cache size and separate success and failure cache durations are
			/// independent ints, so the two outcomes can be cached for different lengths of time.
			/// </summary>
			int LrsAuthCallbackMaxCacheSize { get; set; }
			string LrsAuthCallbackUrl { get; set; }
			int LrsAuthCacheSecondsSuccess { get; set; }
			int LrsAuthCacheSecondsFailure { get; set; }
			ConfiguredAccount[] XapiBasicAccounts { get; set; }
			string ApiImportResultsPostBackUrl { get; set; }
			ConfiguredAccount[] ApiBasicTenantAccounts { get; set; }
			string ApiTokenSecret { get; set; }
			int ApiTokenPostbackValidHours { get; set; }
			bool ApiUseSignedLaunchLinks { get; set; }
			bool ApiManifestImportIsSynchronous { get; set; }
			string ApiImportManifestValidationOnlyCourseId { get; set; }
			/// <summary>
			/// Another mutable JObject, with the same shared-instance concern as
			/// XapiRewriteStatementModifier.
			/// </summary>
			Newtonsoft.Json.Linq.JObject WebHookAuthConfiguration { get; set; }
			string WebHookCustomUserAgent { get; set; }
			string[] CORSOriginDomainWhitelist { get; set; }
			bool CORSAllowCredentials { get; set; }
			string[] CORSAdditionalAllowedHeaders { get; set; }
			int ApiPostbackTimeoutSeconds { get; set; }
			ApiVersion ApiPostbackDataModelVersion { get; set; }
			/// <summary>
			/// A primary and a read-replica connection string sit side by side, with an
			/// expected-lag value in milliseconds just below.
			/// </summary>
			string TenantDatabaseConnectionString { get; set; }
			string TenantDatabaseReadReplicaConnectionString { get; set; }
			int ReadReplicaMaximumExpectedLagMS { get; set; }
			string[] AiccSessionIdExternalConfigExclusions { get; set; }
			bool UseStatementTimestampInRegistrationUpdates { get; set; }
			bool ValidateManifestsUsingXsd { get; set; }
			string WebPathToContentRoot { get; set; }
			/// <summary>
			/// The current web content root and an array of earlier roots are stored as separate
			/// properties, so updating one does not update the other.
			/// </summary>
			string[] WebPathToContentRootHistory { get; set; }
			string ContentAuthCookieFactory { get; set; }
			string FilePathToContentRoot { get; set; }
			string FilePathToUploadedZippedPackage { get; set; }
			string PlayerDebugLogsStorageLocation { get; set; }
			/// <summary>
			/// Another string-typed regex that its reader must compile.
			/// </summary>
			string OfflineContentPathAcceptedRegex { get; set; }
			string OfflinePathToContentRoot { get; set; }
			string OfflineZipOutputLocation { get; set; }
			string[] OfflineExporterFileTypeExclusions { get; set; }
			bool ShouldExpireLaunchHistory { get; set; }
			int ExpireLaunchHistoryAfterDays { get; set; }
			/// <summary>
			/// This statement pipe cooldown is tenant-scoped, while the other statement pipe
			/// settings are declared in ISystemSettings.
			/// </summary>
			int XapiStatementPipeCooldownMilliseconds { get; set; }
			bool DispatchDebugPreferLti10 { get; set; }
			int DispatchLtiSessionTimeSeconds { get; set; }
			DispatchStatusAuthoritativeSourceValue DispatchStatusAuthoritativeSource { get; set; }
			DispatchPollingFailureActionValue DispatchPollingFailureAction { get; set; }
			int DispatchLaunchTokenExpiry { get; set; }
			/// <summary>
			/// Credential values are plain strings in this interface, with no type marking them as
			/// encrypted.
			/// </summary>
			string Go1ApiKey { get; set; }
			string Go1ApiSecret { get; set; }
			string Go1PortalAdminEmail { get; set; }
			string Go1PortalAdminPassword { get; set; }
			bool Go1UseDevServers { get; set; }
			string MediaContentAUVersion { get; set; }
			string LtiConsumerProductFamily { get; set; }
			string LtiConsumerVersion { get; set; }
			string LtiConsumerName { get; set; }
			string LtiConsumerIdentifier { get; set; }
			string LtiConsumerDescription { get; set; }
			string LtiConsumerUrl { get; set; }
			string LtiConsumerEmail { get; set; }
			int LtiJsonWebTokenExpiry { get; set; }
			string LtiBaseUrl { get; set; }
			bool X_LimitPackageInfoInRegistrationResults { get; set; }
			bool X_RequireIdForDestinationAndDispatchDelete { get; set; }
			bool X_PackagePropertiesFirst { get; set; }
			bool X_EnableSkipLaunchPage { get; set; }
			bool X_MitigateBrokenXapiAgentIds { get; set; }
		}
		#endregion // ScormEngine.Tenant Setting Interface
		#endregion // Automatically Generated Interfaces And Assignments
		/// <summary>
		/// Static, so one dictionary is shared by all instances and threads, and the private setter
		/// lets only this class assign it. Under the IDictionary contract, indexing a missing key
		/// throws KeyNotFoundException while TryGetValue returns false. Whether key lookup ignores
		/// case depends on the comparer of the dictionary actually assigned.
		/// </summary>
		public static IDictionary<string, SettingDefinition> AllSettings { get; private set; }
	}
}
