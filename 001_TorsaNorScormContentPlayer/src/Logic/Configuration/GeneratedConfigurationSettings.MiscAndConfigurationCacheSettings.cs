/*
 * Defines a group of miscellaneous settings and the two configuration-cache settings, and exposes
 * typed getters for the cache settings and three offline-content settings. InitializeMiscSettings
 * and InitializeConfigurationCacheSettings build one SettingDefinition per setting. Each
 * definition holds the id, scope level, permission, an empty LearningStandardValue array, a type
 * name, an alias, a default string and a description. Each one is added to the shared static
 * AllSettings and AllAliases maps under its id, and a few are also keyed by an alternative name. A
 * lookup by id or alias finds a setting only after its initializer has run. The getters read the
 * raw string through InternalGetSettingById and convert it with a parse helper. If conversion
 * throws, they log the raw value and rethrow as ConfigurationSettingException carrying the setting
 * id.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using NodaTime;
using log4net;
using Oracle.ManagedDataAccess.Client;
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
	{

		/// <summary>
		/// Builds and registers each miscellaneous setting one after another. Every definition here
		/// passes an empty LearningStandardValue array and null as the eighth argument. They differ
		/// only in scope level, permission, type name, alias, default, the boolean flag and
		/// description. The type name string ("bool", "int", "fileStore", "delimitedString" and so
		/// on) is the only place the expected value format is recorded. The getters in this class
		/// parse the stored string according to that format.
		/// </summary>
		private static void InitializeMiscSettings()
		{
			// Setting : PluginsSetting

			SettingDefinition PluginsSetting = new SettingDefinition(PluginsSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"delimitedImplementation", @"", @"", null, false, @"Comma separated list of implementation definitions that dictates which plugins are loaded by Engine if available.");
			// Registered at Base level with Server permission, so it is not meant to vary per
			// tenant or registration. The type "delimitedImplementation" and its empty default
			// mean no plugin list applies until one is configured.
			AllSettings.Add(PluginsSettingId, PluginsSetting);

			// Every setting is also placed in AllAliases under its own id, so the alias map alone
			// resolves both current ids and the alternative names added further down.
			AllAliases.Add(PluginsSettingId, PluginsSetting);


			// Setting : GenerateTinCanLaunchStatements

			SettingDefinition GenerateTinCanLaunchStatements = new SettingDefinition(GenerateTinCanLaunchStatementsSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"bool", GenerateTinCanLaunchStatementsSettingId, @"true", null, false, @"Specifies whether to generate and save 'launched' statements during Tin Can launches");
			// Registration-level setting with Application permission, so it can differ per
			// registration. Unlike most settings here, the constructor's alias argument is the
			// setting's own id rather than an empty string or a different name.
			AllSettings.Add(GenerateTinCanLaunchStatementsSettingId, GenerateTinCanLaunchStatements);

			AllAliases.Add(GenerateTinCanLaunchStatementsSettingId, GenerateTinCanLaunchStatements);

			// The alias argument equals the id, so this indexer write targets the key added on the
			// previous statement and leaves it mapped to the same definition object. The indexer
			// assigns rather than adds, so the key is not inserted a second time.
			AllAliases[GenerateTinCanLaunchStatementsSettingId] = GenerateTinCanLaunchStatements;
			// Setting : TinCanInteractionsEnabled

			SettingDefinition TinCanInteractionsEnabled = new SettingDefinition(TinCanInteractionsEnabledSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"bool", TinCanInteractionsEnabledSettingId, @"true", null, false, @"If enabled, Engine will extract runtime interaction details from certain xAPI statements and include them in the progress data reported by the API and the registration postback (in 'full' format).");
			// Same shape as the launch-statement setting above: Registration level, Application
			// permission, bool defaulting to "true", and an alias equal to its own id.
			AllSettings.Add(TinCanInteractionsEnabledSettingId, TinCanInteractionsEnabled);

			AllAliases.Add(TinCanInteractionsEnabledSettingId, TinCanInteractionsEnabled);

			// Rewrites the entry just added under the same id with the same definition, as the
			// constructor's alias is the id itself.
			AllAliases[TinCanInteractionsEnabledSettingId] = TinCanInteractionsEnabled;
			// Setting : UseStatementTimestampInRegistrationUpdates

			SettingDefinition UseStatementTimestampInRegistrationUpdates = new SettingDefinition(UseStatementTimestampInRegistrationUpdatesSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"true", null, false, @"Normally the FirstAccessDate and CompletedDate values are set to the current time when the statement is processed and we update the registration state from it. This switches to using the timestamp value from the statement triggering the registration update for these values where applicable.");
			// Tenant level with Server permission; bool defaulting to "true". Per its description,
			// it switches FirstAccessDate and CompletedDate from processing time to the triggering
			// statement's timestamp.
			AllSettings.Add(UseStatementTimestampInRegistrationUpdatesSettingId, UseStatementTimestampInRegistrationUpdates);

			AllAliases.Add(UseStatementTimestampInRegistrationUpdatesSettingId, UseStatementTimestampInRegistrationUpdates);

			// Setting : GeneratedKeyLengthSetting

			SettingDefinition GeneratedKeyLengthSetting = new SettingDefinition(GeneratedKeyLengthSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"int", @"", @"14", null, true, @"The length in bytes of entropy (string encoded value will be longer) to make any generated API keys or secrets");
			// System level, int defaulting to "14", with the ninth-argument flag set to true. By
			// its description the number counts bytes of entropy, so the encoded key string ends
			// up longer than this many characters.
			AllSettings.Add(GeneratedKeyLengthSettingId, GeneratedKeyLengthSetting);

			AllAliases.Add(GeneratedKeyLengthSettingId, GeneratedKeyLengthSetting);
			// Setting : ValidateManifestsUsingXsdSetting

			SettingDefinition ValidateManifestsUsingXsdSetting = new SettingDefinition(ValidateManifestsUsingXsdSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"bool", @"", @"true", null, false, @"Whether to additionally validate manifests using an XML parser as well as the Engine validation");
			// Tenant level with Application permission. Validation against the XML schema is in
			// addition to, not instead of, the engine's own manifest checks, per the description.
			AllSettings.Add(ValidateManifestsUsingXsdSettingId, ValidateManifestsUsingXsdSetting);

			AllAliases.Add(ValidateManifestsUsingXsdSettingId, ValidateManifestsUsingXsdSetting);

			// Setting : SSPEnabledSetting

			SettingDefinition SSPEnabledSetting = new SettingDefinition(SSPEnabledSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"true", null, false, @"Can be disabled if no content is ever going to use SSP. Marginal player performance may be perceived by doing so.");
			// System level with Server permission, defaulting to enabled. Its companion size
			// setting follows.
			AllSettings.Add(SSPEnabledSettingId, SSPEnabledSetting);

			AllAliases.Add(SSPEnabledSettingId, SSPEnabledSetting);
			// Setting : SSPSizeAllocationSetting

			SettingDefinition SSPSizeAllocationSetting = new SettingDefinition(SSPSizeAllocationSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"1048576", null, true, @"");
			// Integer sizing value for the same feature. The flag argument is true and the
			// description is empty, so the type name and default are the only recorded facts about
			// it.
			AllSettings.Add(SSPSizeAllocationSettingId, SSPSizeAllocationSetting);

			AllAliases.Add(SSPSizeAllocationSettingId, SSPSizeAllocationSetting);
			// Setting : DefaultCommCommitFrequencySetting

			SettingDefinition DefaultCommCommitFrequencySetting = new SettingDefinition(DefaultCommCommitFrequencySettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"int", @"", @"10000", null, false, @"");
			// System-level integer defaulting to "10000", with Application permission rather than
			// Server and an empty description.
			AllSettings.Add(DefaultCommCommitFrequencySettingId, DefaultCommCommitFrequencySetting);

			AllAliases.Add(DefaultCommCommitFrequencySettingId, DefaultCommCommitFrequencySetting);
			// Setting : CyririoEngineUrlSetting

			SettingDefinition CyririoEngineUrlSetting = new SettingDefinition(CyririoEngineUrlSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"string", @"ScormEngineUrl", @"", null, false, @"Context path to which Engine has been deployed");
			// Base-level string with an empty default and a non-empty alias argument,
			// "ScormEngineUrl". That alias is registered as a second key two statements below.
			AllSettings.Add(CyririoEngineUrlSettingId, CyririoEngineUrlSetting);

			AllAliases.Add(CyririoEngineUrlSettingId, CyririoEngineUrlSetting);

			// Keys the same definition under the alternative name given as the constructor's
			// alias, so a lookup by that name yields this setting.
			AllAliases[@"ScormEngineUrl"] = CyririoEngineUrlSetting;
			// Setting : CyririoEngineScriptsUrlSetting

			SettingDefinition CyririoEngineScriptsUrlSetting = new SettingDefinition(CyririoEngineScriptsUrlSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"string", @"ScormEngineScriptsUrl", @"", null, false, @"Web path to the Cyririo Engine scripts directory");
			// Same pattern as the preceding URL setting: Base level, Server permission, empty
			// default, and an alternative name passed as alias.
			AllSettings.Add(CyririoEngineScriptsUrlSettingId, CyririoEngineScriptsUrlSetting);

			AllAliases.Add(CyririoEngineScriptsUrlSettingId, CyririoEngineScriptsUrlSetting);

			// Registers the alternative name so both it and the id resolve to one definition
			// object.
			AllAliases[@"ScormEngineScriptsUrl"] = CyririoEngineScriptsUrlSetting;
			// Setting : WebPathToContentRootSetting

			SettingDefinition WebPathToContentRootSetting = new SettingDefinition(WebPathToContentRootSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"webPath", @"", null, null, false, @"A web path (URL) pointing to the directory that is hosting your course content. If you're hosting the content on the same domain as Engine, then you can exclude the domain in your URL (i.e. ""/path/to/content/root"").");
			// Tenant-level "webPath". The default is null rather than a string, so the definition
			// carries no fallback value of its own.
			AllSettings.Add(WebPathToContentRootSettingId, WebPathToContentRootSetting);

			AllAliases.Add(WebPathToContentRootSettingId, WebPathToContentRootSetting);
			// Setting : WebPathToContentRootHistorySetting

			SettingDefinition WebPathToContentRootHistorySetting = new SettingDefinition(WebPathToContentRootHistorySettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"delimitedWebPath", @"", @"", null, false, @"A list of historical values used for WebPathToContentRoot, which allows the launch links of packages uploaded when these historical values were in effect to be updated so as to reflect the current value. These entries are not required to be in historical order.");
			// Tenant-level "delimitedWebPath" list. The description says entries need not be in
			// historical order, so consumers treat it as an unordered set of earlier values of the
			// content-root path.
			AllSettings.Add(WebPathToContentRootHistorySettingId, WebPathToContentRootHistorySetting);

			AllAliases.Add(WebPathToContentRootHistorySettingId, WebPathToContentRootHistorySetting);
			// Setting : ContentAuthCookieFactorySetting

			SettingDefinition ContentAuthCookieFactorySetting = new SettingDefinition(ContentAuthCookieFactorySettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"implementation", @"", @"", null, false, @"For generating cookies to allow access to content. Definition for an 'ICookieAuthFactory' implementation. Format: 'full.class.name|assembly.name, constuctorarg1, arg2, arg3' (assembly name is not needed for Java, or where class is in TorsaNor.Engine). Engine provides an implementation for Amazon CloudFront. Example for CloudFront authentication cookies that will expire in 8 hours: 'TorsaNor.ScormContentPlayer.Logic.Utilities.CloudFrontCookieFactory, /fullpath/to/privatekey.pem, keyPairId, 480'");
			// Tenant-level "implementation" setting. Per its description the value is a class name
			// optionally joined to an assembly name with '|', followed by comma-separated
			// constructor arguments.
			AllSettings.Add(ContentAuthCookieFactorySettingId, ContentAuthCookieFactorySetting);

			AllAliases.Add(ContentAuthCookieFactorySettingId, ContentAuthCookieFactorySetting);
			// Setting : JavaScriptLoggerAccountSetting

			SettingDefinition JavaScriptLoggerAccountSetting = new SettingDefinition(JavaScriptLoggerAccountSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"secretString", @"", @"undefined", null, true, @"");
			// System level, declared with type "secretString" rather than "string", and with the
			// flag argument set to true.
			AllSettings.Add(JavaScriptLoggerAccountSettingId, JavaScriptLoggerAccountSetting);

			AllAliases.Add(JavaScriptLoggerAccountSettingId, JavaScriptLoggerAccountSetting);
			// Setting : UseCompressedJavascriptSetting

			SettingDefinition UseCompressedJavascriptSetting = new SettingDefinition(UseCompressedJavascriptSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"true", null, true, @"This setting can be disabled (set to false) to use the individual player scripts in /scripts_src rather than the combined, compressed Javascript files. This should only ever be disabled in a debug or testing environment.");
			// System level, defaulting to "true" so the combined compressed scripts are used. Per
			// its description, turning it off loads the individual source scripts instead.
			AllSettings.Add(UseCompressedJavascriptSettingId, UseCompressedJavascriptSetting);

			AllAliases.Add(UseCompressedJavascriptSettingId, UseCompressedJavascriptSetting);
			// Setting : FuzzEngineVersionSetting

			SettingDefinition FuzzEngineVersionSetting = new SettingDefinition(FuzzEngineVersionSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"false", null, true, @"When this setting is enabled, it will generate a UUID and return it every time Engine attempts to reflect on its version information. Since the version information is used to bust browser caches when Engine upgrades, this will prevent browsers from ever caching player javascript files.");
			// Base level, defaulting to "false". Per its description, enabling it makes every
			// version query return a fresh UUID, which defeats version-based browser caching of
			// player scripts.
			AllSettings.Add(FuzzEngineVersionSettingId, FuzzEngineVersionSetting);

			AllAliases.Add(FuzzEngineVersionSettingId, FuzzEngineVersionSetting);
			// Setting : UserCountReportEnabledSetting

			SettingDefinition UserCountReportEnabledSetting = new SettingDefinition(UserCountReportEnabledSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"false", null, false, @"");
			// Switch for the user-count report; the report settings that follow are all System
			// level with Server permission. It defaults to "false" and has an empty description.
			AllSettings.Add(UserCountReportEnabledSettingId, UserCountReportEnabledSetting);

			AllAliases.Add(UserCountReportEnabledSettingId, UserCountReportEnabledSetting);
			// Setting : UserCountReportDaysBetweenReportsSetting

			SettingDefinition UserCountReportDaysBetweenReportsSetting = new SettingDefinition(UserCountReportDaysBetweenReportsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"30", null, false, @"How many days to wait before reporting a user count after the last time user count was reported.");
			// Integer number of days between reports, defaulting to "30", measured from the last
			// time a count was reported.
			AllSettings.Add(UserCountReportDaysBetweenReportsSettingId, UserCountReportDaysBetweenReportsSetting);

			AllAliases.Add(UserCountReportDaysBetweenReportsSettingId, UserCountReportDaysBetweenReportsSetting);
			// Setting : UserCountReportCustomerIdSetting

			SettingDefinition UserCountReportCustomerIdSetting = new SettingDefinition(UserCountReportCustomerIdSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"string", @"", @"unknown", null, false, @"A unique Engine customer identifier provided by TorsaNor.");
			// String identifier defaulting to the literal "unknown".
			AllSettings.Add(UserCountReportCustomerIdSettingId, UserCountReportCustomerIdSetting);

			AllAliases.Add(UserCountReportCustomerIdSettingId, UserCountReportCustomerIdSetting);
			// Setting : UserCountReportTargetUrlSetting

			SettingDefinition UserCountReportTargetUrlSetting = new SettingDefinition(UserCountReportTargetUrlSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"string", @"", @"https://usercount.example/report", null, false, @"Where will the user count report be sent?");
			// Destination for the report, declared as a plain "string" rather than "webPath".
			AllSettings.Add(UserCountReportTargetUrlSettingId, UserCountReportTargetUrlSetting);

			AllAliases.Add(UserCountReportTargetUrlSettingId, UserCountReportTargetUrlSetting);
			// Setting : UserCountReportMaxOffsetMSSetting

			SettingDefinition UserCountReportMaxOffsetMSSetting = new SettingDefinition(UserCountReportMaxOffsetMSSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"3600000", null, false, @"The maximum number of MS to offset the time to send the next report by (actual amount is a random number up to this value). It should not be necessary to change this value except for testing.");
			// Default is 3,600,000 milliseconds, which is one hour. Per its description, the
			// actual delay added to the next report time is a random amount up to this value.
			AllSettings.Add(UserCountReportMaxOffsetMSSettingId, UserCountReportMaxOffsetMSSetting);

			AllAliases.Add(UserCountReportMaxOffsetMSSettingId, UserCountReportMaxOffsetMSSetting);
			// Setting : UserCountReportContractPeriodEndDateSetting

			SettingDefinition UserCountReportContractPeriodEndDateSetting = new SettingDefinition(UserCountReportContractPeriodEndDateSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"string", @"", @"12/31/2015", null, false, @"In order to ensure taking a user count as soon as possible at the end of each contract period, note the end of the contract period");
			// Declared with type "string" rather than any date-specific type, even though its
			// description refers to the end of a contract period.
			AllSettings.Add(UserCountReportContractPeriodEndDateSettingId, UserCountReportContractPeriodEndDateSetting);

			AllAliases.Add(UserCountReportContractPeriodEndDateSettingId, UserCountReportContractPeriodEndDateSetting);
			// Setting : UserCountReportLookBackDaysSetting

			SettingDefinition UserCountReportLookBackDaysSetting = new SettingDefinition(UserCountReportLookBackDaysSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"365", null, false, @"How long is the contract period (and therefore the range to report usage for).");
			// Integer length in days of the period a report covers, defaulting to "365".
			AllSettings.Add(UserCountReportLookBackDaysSettingId, UserCountReportLookBackDaysSetting);

			AllAliases.Add(UserCountReportLookBackDaysSettingId, UserCountReportLookBackDaysSetting);
			// Setting : SimpleQueueRetryInitialDelaySecondsSetting

			SettingDefinition SimpleQueueRetryInitialDelaySecondsSetting = new SettingDefinition(SimpleQueueRetryInitialDelaySecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"600", null, false, @"How long to mark tasks as ineligible for processing when picking them up. This time will be doubled after each retry.");
			// System-level integer in seconds, defaulting to "600". Per its description, it is
			// doubled after each retry.
			AllSettings.Add(SimpleQueueRetryInitialDelaySecondsSettingId, SimpleQueueRetryInitialDelaySecondsSetting);

			AllAliases.Add(SimpleQueueRetryInitialDelaySecondsSettingId, SimpleQueueRetryInitialDelaySecondsSetting);
			// Setting : SimpleQueueMaxTriesSetting

			SettingDefinition SimpleQueueMaxTriesSetting = new SettingDefinition(SimpleQueueMaxTriesSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"8", null, false, @"How many times to attempt a queued item before giving up. Note that the last retry will have a delay of 2^n * SimpleQueueRetryInitialDelaySeconds");
			// Combined with the previous setting, by its description the delay grows from 600
			// seconds to 1200, then 2400, and so on, up to 2^n times the initial delay on the last
			// retry. With the default of "8" tries, that reaches several hundred times the initial
			// delay.
			AllSettings.Add(SimpleQueueMaxTriesSettingId, SimpleQueueMaxTriesSetting);

			AllAliases.Add(SimpleQueueMaxTriesSettingId, SimpleQueueMaxTriesSetting);
			// Setting : ApiPostbackProcessorMaxBatchSize

			SettingDefinition ApiPostbackProcessorMaxBatchSize = new SettingDefinition(ApiPostbackProcessorMaxBatchSizeSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"ApiRollupRegistrationProcessorMaxBatchSize", @"10", null, false, @"Maximum number of rollup registration tasks to dequeue for processing at once.");
			// Its alias argument is "ApiRollupRegistrationProcessorMaxBatchSize", while the
			// description speaks of rollup registration tasks. The default batch size is "10".
			AllSettings.Add(ApiPostbackProcessorMaxBatchSizeSettingId, ApiPostbackProcessorMaxBatchSize);

			AllAliases.Add(ApiPostbackProcessorMaxBatchSizeSettingId, ApiPostbackProcessorMaxBatchSize);

			// Lets the alternative batch-size name resolve to this same definition.
			AllAliases[@"ApiRollupRegistrationProcessorMaxBatchSize"] = ApiPostbackProcessorMaxBatchSize;
			// Setting : FilePathToContentRootSetting

			SettingDefinition FilePathToContentRootSetting = new SettingDefinition(FilePathToContentRootSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"fileStore", @"", null, null, false, @"The path to the directory or file store (see file stores) where uploaded and unzipped files should be placed.");
			// Tenant-level "fileStore" with a null default, so the definition supplies no fallback
			// location.
			AllSettings.Add(FilePathToContentRootSettingId, FilePathToContentRootSetting);

			AllAliases.Add(FilePathToContentRootSettingId, FilePathToContentRootSetting);
			// Setting : FilePathToUploadedZippedPackageSetting

			SettingDefinition FilePathToUploadedZippedPackageSetting = new SettingDefinition(FilePathToUploadedZippedPackageSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"fileStore", @"", null, null, false, @"The path or file store (see file stores) where uploaded zip files should be placed. In a future release this may be used to allow different Engine instances to receive an upload and process the import, but for now there is no reason this shouldn't just be set to a temporary directory on the local file system.");
			// Another Tenant-level "fileStore" with a null default. Per its description it is
			// where uploaded zip files are placed before import.
			AllSettings.Add(FilePathToUploadedZippedPackageSettingId, FilePathToUploadedZippedPackageSetting);

			AllAliases.Add(FilePathToUploadedZippedPackageSettingId, FilePathToUploadedZippedPackageSetting);
			// Setting : StorePlayerDebugLogsInFileStoreOnExitSetting

			SettingDefinition StorePlayerDebugLogsInFileStoreOnExitSetting = new SettingDefinition(StorePlayerDebugLogsInFileStoreOnExitSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"false", null, false, @"Determines whether or not the player debug logs will be saved to the file store automatically when the player exits. With this setting set to true, if PlayerDebugLogsStorageLocation is set, then the player debug logs will be stored in the location configured by that setting.");
			// Registration-level bool defaulting to "false". Per its description it only has an
			// effect together with PlayerDebugLogsStorageLocation, which decides where the logs
			// go.
			AllSettings.Add(StorePlayerDebugLogsInFileStoreOnExitSettingId, StorePlayerDebugLogsInFileStoreOnExitSetting);

			AllAliases.Add(StorePlayerDebugLogsInFileStoreOnExitSettingId, StorePlayerDebugLogsInFileStoreOnExitSetting);
			// Setting : PlayerDebugLogsStorageLocationSetting

			SettingDefinition PlayerDebugLogsStorageLocationSetting = new SettingDefinition(PlayerDebugLogsStorageLocationSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"fileStore", @"", null, null, false, @"The path to the directory or file store (see file stores) where the player debug logs will be stored. If this setting is configured, then clicking 'Save Debug Log' in the debugger will save the player debug logs to this location.");
			// Tenant-level "fileStore" with a null default. Per its description, when it is set,
			// the debugger's save action writes the player logs to it.
			AllSettings.Add(PlayerDebugLogsStorageLocationSettingId, PlayerDebugLogsStorageLocationSetting);

			AllAliases.Add(PlayerDebugLogsStorageLocationSettingId, PlayerDebugLogsStorageLocationSetting);
			// Setting : RedirectOnExitUrlSetting

			SettingDefinition RedirectOnExitUrlSetting = new SettingDefinition(RedirectOnExitUrlSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"string", @"", null, null, false, @"The URL the application should redirect to when the learner exits a course");
			// Registration-level string with Application permission and a null default.
			AllSettings.Add(RedirectOnExitUrlSettingId, RedirectOnExitUrlSetting);

			AllAliases.Add(RedirectOnExitUrlSettingId, RedirectOnExitUrlSetting);
			// Setting : UseModernPlayerSetting

			SettingDefinition UseModernPlayerSetting = new SettingDefinition(UseModernPlayerSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"bool", @"AlwaysUseModernPlayer", @"true", null, false, @"If true (default), uses modern player. If false, uses legacy player. Regardless of this configuration setting, either can be overridden by the `player` query string parameter (`player=legacy` or `player=modern`)");
			// Registration-level bool defaulting to "true", with alias "AlwaysUseModernPlayer".
			// Per its description, the player query-string parameter overrides it either way.
			AllSettings.Add(UseModernPlayerSettingId, UseModernPlayerSetting);

			AllAliases.Add(UseModernPlayerSettingId, UseModernPlayerSetting);

			// Keys the same definition under the alternative modern-player name.
			AllAliases[@"AlwaysUseModernPlayer"] = UseModernPlayerSetting;
			// Setting : DefaultModernPlayerThemeSetting

			SettingDefinition DefaultModernPlayerThemeSetting = new SettingDefinition(DefaultModernPlayerThemeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"string", @"", @"default", null, false, @"(Deprecated) See 'ModernPlayerCustomizationStylesheetUrl'. The modern player theme to use unless otherwise specified in the launch URL.");
			// Registration-level string defaulting to "default". Its description marks it as
			// deprecated in favour of a stylesheet URL setting.
			AllSettings.Add(DefaultModernPlayerThemeSettingId, DefaultModernPlayerThemeSetting);

			AllAliases.Add(DefaultModernPlayerThemeSettingId, DefaultModernPlayerThemeSetting);
			// Setting : RedactLogsSetting

			SettingDefinition RedactLogsSetting = new SettingDefinition(RedactLogsSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"false", null, false, @"Redact personally identifiable information and credentials when logging.");
			// Base-level bool defaulting to "false". Per their descriptions, the three redaction
			// lists below have no effect unless this is enabled.
			AllSettings.Add(RedactLogsSettingId, RedactLogsSetting);

			AllAliases.Add(RedactLogsSettingId, RedactLogsSetting);
			// Setting : SQLDebugLogMinimumExecutionMSSetting

			SettingDefinition SQLDebugLogMinimumExecutionMSSetting = new SettingDefinition(SQLDebugLogMinimumExecutionMSSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"0", null, false, @"When DEBUG level loging is enabled so Engine's SQL statements are logged, only log statements that take at least this many milliseconds to execute.");
			// Base-level int defaulting to "0". Per the description, only statements taking at
			// least this many milliseconds are logged, so with 0 every timed statement meets the
			// threshold.
			AllSettings.Add(SQLDebugLogMinimumExecutionMSSettingId, SQLDebugLogMinimumExecutionMSSetting);

			AllAliases.Add(SQLDebugLogMinimumExecutionMSSettingId, SQLDebugLogMinimumExecutionMSSetting);
			// Setting : SQLLogDBTotalsSetting

			SettingDefinition SQLLogDBTotalsSetting = new SettingDefinition(SQLLogDBTotalsSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"false", null, true, @"When logging time taken at the end of a call to Engine (currently API calls), also log the total DB time and # of calls to the DB.");
			// Base-level bool defaulting to "false", with the flag argument set to true. It
			// controls logging of total database time and call count at the end of an engine call.
			AllSettings.Add(SQLLogDBTotalsSettingId, SQLLogDBTotalsSetting);

			AllAliases.Add(SQLLogDBTotalsSettingId, SQLLogDBTotalsSetting);
			// Setting : SQLDBTotalsHeaderSetting

			SettingDefinition SQLDBTotalsHeaderSetting = new SettingDefinition(SQLDBTotalsHeaderSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"false", null, true, @"Include a header X-Engine-DBCalls with responses (currently for API calls only), noting total DB time and # of calls to the DB.");
			// Companion to the previous setting. Instead of logging, it adds the totals as a
			// response header.
			AllSettings.Add(SQLDBTotalsHeaderSettingId, SQLDBTotalsHeaderSetting);

			AllAliases.Add(SQLDBTotalsHeaderSettingId, SQLDBTotalsHeaderSetting);
			// Setting : RedactedItemsSetting

			SettingDefinition RedactedItemsSetting = new SettingDefinition(RedactedItemsSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"delimitedString", @"", @"ExternalRegistrationId, value, .*secret.*, .*ConnectionString.*, object_value, property_value, .*username.*, .*password.*, queue_entry, global_objective_scope, suspended_activity_id, api_learner_id, first_name, last_name, api_registration_id, data,asserter_id, asserter_json, agent ", null, false, @"Comma delimited, case insensitive list of regular expressions (start and end anchors will be added) to match columns, configuration setting ids, or external ID class names to redact, if RedactLogs is enabled (otherwise this list has no effect).");
			// Per its description, each comma-separated entry is a case-insensitive regular
			// expression that gets start and end anchors. So ".*secret.*" matches any name
			// containing "secret", while "value" matches only a name that is exactly "value".
			AllSettings.Add(RedactedItemsSettingId, RedactedItemsSetting);

			AllAliases.Add(RedactedItemsSettingId, RedactedItemsSetting);
			// Setting : UnRedactedColumnsSetting

			SettingDefinition UnRedactedColumnsSetting = new SettingDefinition(UnRedactedColumnsSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"delimitedString", @"", @"engine_tenant_id, scorm_registration_id, tincan_registration_id, update_by, update_dt", null, false, @"Comma delimited, case insensitive list of regular expressions (start and end anchors will be added) to match columns that should NOT be redacted even though they appear in a table referenced in 'RedactedTables', if RedactLogs is enabled (otherwise this list has no effect).");
			// Per its description, these patterns exempt columns from table-wide redaction. With
			// the defaults, engine_tenant_id stays visible even inside a table matched by the
			// table list below.
			AllSettings.Add(UnRedactedColumnsSettingId, UnRedactedColumnsSetting);

			AllAliases.Add(UnRedactedColumnsSettingId, UnRedactedColumnsSetting);
			// Setting : RedactedTablesSetting

			SettingDefinition RedactedTablesSetting = new SettingDefinition(RedactedTablesSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"delimitedString", @"", @"ScormActivity.*, ScormLaunchHistory, ScormRegistrationGlobalObj, TinCanRegistration", null, false, @"Comma delimited, case insensitive list of regular expressions (start and end anchors will be added) to match tables to redact (all columns that appear in one of these tables are redacted), if RedactLogs is enabled (otherwise this list has no effect).");
			// Per its description, every column of a matched table is redacted. With the defaults,
			// the anchored pattern "ScormActivity.*" matches ScormActivity and any table name
			// beginning with it, while "TinCanRegistration" matches that exact name only.
			AllSettings.Add(RedactedTablesSettingId, RedactedTablesSetting);

			AllAliases.Add(RedactedTablesSettingId, RedactedTablesSetting);
			// Setting : RTLCultureCodesSetting

			SettingDefinition RTLCultureCodesSetting = new SettingDefinition(RTLCultureCodesSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"string", @"", @"ar-sa", null, true, @"Comma delimited list of culture codes for which translations are provided in a right-to-left script, and therefore should be displayed using right-to-left markup.");
			// System level, defaulting to "ar-sa". It is declared with type "string", not
			// "delimitedString", even though its description calls it comma delimited.
			AllSettings.Add(RTLCultureCodesSettingId, RTLCultureCodesSetting);

			AllAliases.Add(RTLCultureCodesSettingId, RTLCultureCodesSetting);
			// Setting : WhenToRestartRegistrationSetting

			SettingDefinition WhenToRestartRegistrationSetting = new SettingDefinition(WhenToRestartRegistrationSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"Enum.RegistrationInstanceIncrementTimingValue", @"", @"WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS", null, false, @"Determines whether or not to restart a registration when launching it.");
			// Its type name is "Enum." followed by an enum type name, and the default is the name
			// of one member of that enum rather than a number.
			AllSettings.Add(WhenToRestartRegistrationSettingId, WhenToRestartRegistrationSetting);

			AllAliases.Add(WhenToRestartRegistrationSettingId, WhenToRestartRegistrationSetting);
			// Setting : AssignLatestVersionInsteadOfRestartRegistrationSetting

			SettingDefinition AssignLatestVersionInsteadOfRestartRegistrationSetting = new SettingDefinition(AssignLatestVersionInsteadOfRestartRegistrationSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"bool", @"", @"false", null, true, @"If a registration would be restarted based on WhenToRestartRegistration, assign the latest package version instead.");
			// Registration-level bool defaulting to "false", with the flag argument set to true.
			// Per its description, it applies only when WhenToRestartRegistration would restart
			// the registration, and then assigns the latest package version instead.
			AllSettings.Add(AssignLatestVersionInsteadOfRestartRegistrationSettingId, AssignLatestVersionInsteadOfRestartRegistrationSetting);

			AllAliases.Add(AssignLatestVersionInsteadOfRestartRegistrationSettingId, AssignLatestVersionInsteadOfRestartRegistrationSetting);
			// Setting : AllowedRequestsSetting

			SettingDefinition AllowedRequestsSetting = new SettingDefinition(AllowedRequestsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"delimitedString", @"", @"LAUNCH_PAGE, DELIVER_PAGE, RECORD_AICC_RESULTS_PAGE, RECORD_SCORM_RESULTS_PAGE, SUPPORT_PAGES", null, false, @"Comma delimited whitelist of non-API request types that are allowed (see documentation for SecureMethod enum for valid entries).");
			// Comma-delimited allow-list of non-API request type names. The default lists five
			// entries, and its description points to the SecureMethod enum for valid names.
			AllSettings.Add(AllowedRequestsSettingId, AllowedRequestsSetting);

			AllAliases.Add(AllowedRequestsSettingId, AllowedRequestsSetting);
			// Setting : AiccSessionPerLaunchSetting

			SettingDefinition AiccSessionPerLaunchSetting = new SettingDefinition(AiccSessionPerLaunchSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"bool", @"", @"false", null, false, @"If true, the AICC session ID will be created for each launch, and only valid until that launch session has terminated. Otherwise sessions will be precreated for a registration and valid as long as that registration exists.");
			// System level with Application permission, defaulting to "false". Per its
			// description, false means sessions are created ahead of time per registration, and
			// true means one session per launch.
			AllSettings.Add(AiccSessionPerLaunchSettingId, AiccSessionPerLaunchSetting);

			AllAliases.Add(AiccSessionPerLaunchSettingId, AiccSessionPerLaunchSetting);
			// Setting : UpdateRunTimeDataLockExpireSecondsSetting

			SettingDefinition UpdateRunTimeDataLockExpireSecondsSetting = new SettingDefinition(UpdateRunTimeDataLockExpireSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"10", null, false, @"How many seconds to lock the registration for when updating SCORM runtime data. Specifying 0 disables registration locking.");
			// System-level int defaulting to "10" seconds. Per its description, 0 disables locking
			// the registration during runtime-data updates.
			AllSettings.Add(UpdateRunTimeDataLockExpireSecondsSettingId, UpdateRunTimeDataLockExpireSecondsSetting);

			AllAliases.Add(UpdateRunTimeDataLockExpireSecondsSettingId, UpdateRunTimeDataLockExpireSecondsSetting);
			// Setting : UpdateRunTimeDataLockWaitSecondsSetting

			SettingDefinition UpdateRunTimeDataLockWaitSecondsSetting = new SettingDefinition(UpdateRunTimeDataLockWaitSecondsSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"int", @"", @"11", null, false, @"How long to wait for a lock on the registration when updating SCORM runtime data.");
			// Defaults to "11" seconds, one second longer than the default lock expiry of 10. So,
			// with defaults, a waiter can outlast a lock that expires without being released.
			AllSettings.Add(UpdateRunTimeDataLockWaitSecondsSettingId, UpdateRunTimeDataLockWaitSecondsSetting);

			AllAliases.Add(UpdateRunTimeDataLockWaitSecondsSettingId, UpdateRunTimeDataLockWaitSecondsSetting);
			// Setting : ManifestDirPathAcceptedRegexSetting

			SettingDefinition ManifestDirPathAcceptedRegexSetting = new SettingDefinition(ManifestDirPathAcceptedRegexSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"string", @"", @"", null, false, @"This regex will be used to check the manifestDirPath in a preview launch. If the manifestDirPath matches this regex, then the manifest will be downloaded and validated. Otherwise preview launch will throw an exception. By default this setting is empty, meaning that nothing will be accepted and preview launch will always throw an exception.");
			// System-level string holding a regular expression that a preview launch checks the
			// manifestDirPath against. Per its description, a non-matching path makes the preview
			// launch throw.
			AllSettings.Add(ManifestDirPathAcceptedRegexSettingId, ManifestDirPathAcceptedRegexSetting);

			AllAliases.Add(ManifestDirPathAcceptedRegexSettingId, ManifestDirPathAcceptedRegexSetting);
			// Setting : Cmi5EntitlementKeyAlternateSetting

			SettingDefinition Cmi5EntitlementKeyAlternateSetting = new SettingDefinition(Cmi5EntitlementKeyAlternateSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, @"string", @"", @"", null, false, @"Value to be provided to AUs in cmi5 `LMS.LaunchData` as the alternate entitlement key.");
			// Registration-level string with Application permission. Per its description, the
			// value is passed to cmi5 AUs in LMS.LaunchData as the alternate entitlement key.
			AllSettings.Add(Cmi5EntitlementKeyAlternateSettingId, Cmi5EntitlementKeyAlternateSetting);

			AllAliases.Add(Cmi5EntitlementKeyAlternateSettingId, Cmi5EntitlementKeyAlternateSetting);
			// Setting : EnableRecordingMetricsSetting

			SettingDefinition EnableRecordingMetricsSetting = new SettingDefinition(EnableRecordingMetricsSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"false", null, false, @"If true, Engine will record various metrics and enable an endpoint that exposes those metric values for reporting.");
			// Base-level bool defaulting to "false". Per its description, it turns on both metric
			// recording and the endpoint that exposes the metrics.
			AllSettings.Add(EnableRecordingMetricsSettingId, EnableRecordingMetricsSetting);

			AllAliases.Add(EnableRecordingMetricsSettingId, EnableRecordingMetricsSetting);
			// Setting : IsPackageVersioningEnabledSetting

			SettingDefinition IsPackageVersioningEnabledSetting = new SettingDefinition(IsPackageVersioningEnabledSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"true", null, true, @"");
			// Base-level bool defaulting to "true", with the flag argument set to true and an
			// empty description.
			AllSettings.Add(IsPackageVersioningEnabledSettingId, IsPackageVersioningEnabledSetting);

			AllAliases.Add(IsPackageVersioningEnabledSettingId, IsPackageVersioningEnabledSetting);
			// Setting : CreateRegistrationIfNeededSetting

			SettingDefinition CreateRegistrationIfNeededSetting = new SettingDefinition(CreateRegistrationIfNeededSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"bool", @"", @"true", null, true, @"");
			// Same shape as the previous setting: Base level, Server permission, bool defaulting
			// to "true", flag set to true, no description.
			AllSettings.Add(CreateRegistrationIfNeededSettingId, CreateRegistrationIfNeededSetting);

			AllAliases.Add(CreateRegistrationIfNeededSettingId, CreateRegistrationIfNeededSetting);
		}

		/// <summary>
		/// Typed, overridable accessor for the cache-size limit. It reads the raw string each time
		/// it is called and converts it, rather than storing a parsed value.
		/// </summary>
		public virtual int ConfigurationCacheMaxEntries
		{
			get
			{
				// Fetches the raw configured string for this id. The same value is reused in the
				// error message and the exception, so the offending text reaches both the log and
				// the caller.
				string value = InternalGetSettingById(ConfigurationCacheMaxEntriesSettingId, true);
				try {
					// The definition declares this setting as "nonNegativeInt", and this helper is
					// the matching converter. Any exception it throws, for example on non-numeric
					// text, goes to the catch below.
					return ParseNonNegativeInteger(value);
				} catch (Exception e) {
					// Logs the raw string together with the original exception before rethrowing,
					// so the unparsed value is recorded even if a caller handles the exception
					// silently.
					Logger.Error("Could not parse ConfigurationCacheMaxEntries value: " + value, e);
					// Wraps the failure in ConfigurationSettingException with the setting id, the
					// raw value and the original exception as inner. Callers therefore see one
					// exception type for every bad setting value.
					throw new ConfigurationSettingException(ConfigurationCacheMaxEntriesSettingId, value, "The value is not valid", e);
				}
			}
		}

		/// <summary>
		/// Same read-then-parse pattern as the max-entries accessor, for the cache lifetime in
		/// seconds.
		/// </summary>
		public virtual int ConfigurationCacheSeconds
		{
			get
			{
				// Reads the raw string on each access, so a changed value is picked up the next
				// time this property is read.
				string value = InternalGetSettingById(ConfigurationCacheSecondsSettingId, true);
				try {
					// Uses the same non-negative integer conversion declared for this setting's
					// "nonNegativeInt" type.
					return ParseNonNegativeInteger(value);
				} catch (Exception e) {
					// Records the unparsed value before the exception is wrapped.
					Logger.Error("Could not parse ConfigurationCacheSeconds value: " + value, e);
					// Rethrows with this setting's own id so the caller can tell which of the two
					// cache settings was invalid.
					throw new ConfigurationSettingException(ConfigurationCacheSecondsSettingId, value, "The value is not valid", e);
				}
			}
		}
		/// <summary>
		/// Registers the two cache settings, both Base level with Server permission and type
		/// "nonNegativeInt". Their accessors above read them back by the same ids.
		/// </summary>
		private static void InitializeConfigurationCacheSettings()
		{
			// Setting : ConfigurationCacheMaxEntries

			SettingDefinition ConfigurationCacheMaxEntries = new SettingDefinition(ConfigurationCacheMaxEntriesSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"nonNegativeInt", @"", @"2000", null, false, @"The number of cache entries at which to clear the configuration cache to prevent excessive memory usage. This includes an entry for each tenant and package referenced. (Registration specific configuration items are not cached.) Set to 0 to disable caching.");
			// Defaults to "2000". Per its description, the whole cache is cleared when it reaches
			// this many entries (one per tenant and per package), registration-level items are not
			// cached, and 0 disables caching entirely.
			AllSettings.Add(ConfigurationCacheMaxEntriesSettingId, ConfigurationCacheMaxEntries);

			AllAliases.Add(ConfigurationCacheMaxEntriesSettingId, ConfigurationCacheMaxEntries);
			// Setting : ConfigurationCacheSeconds

			SettingDefinition ConfigurationCacheSeconds = new SettingDefinition(ConfigurationCacheSecondsSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue[] {}, @"nonNegativeInt", @"", @"60", null, false, @"The number of seconds before cached configuration settings expire. Note that for multi web server installations, it may take up to this long for setting changes to be applied, except for registration settings that are not cached. Setting to zero will disable time-based expiration, but the cache will still clear itself if it reaches a size of ConfigurationCacheMaxEntries.");
			// Defaults to "60" seconds. Per its description, 0 turns off time-based expiry only,
			// and the size limit from the previous setting still clears the cache. It also notes
			// that a change may take up to this long to reach every web server.
			AllSettings.Add(ConfigurationCacheSecondsSettingId, ConfigurationCacheSeconds);

			AllAliases.Add(ConfigurationCacheSecondsSettingId, ConfigurationCacheSeconds);

		}

		/// <summary>
		/// Accessor for a regular-expression setting. Unlike the other accessors, it returns the
		/// stored string without any conversion.
		/// </summary>
		public virtual string OfflineContentPathAcceptedRegex
		{
			get
			{
				// Reads the raw string for the id; this is the value the getter returns.
				string value = InternalGetSettingById(OfflineContentPathAcceptedRegexSettingId, true);
				try {
					return value;
				} catch (Exception e) {
					// Same logging step as the other accessors, including the raw value in the
					// message.
					Logger.Error("Could not parse OfflineContentPathAcceptedRegex value: " + value, e);
					// Wraps the failure with this setting's id so it matches the error shape of
					// the other accessors.
					throw new ConfigurationSettingException(OfflineContentPathAcceptedRegexSettingId, value, "The value is not valid", e);
				}
			}
		}
		/// <summary>
		/// Converts the raw value with ParseFileStore, the same file-store format that the
		/// "fileStore" type name marks in the definitions above.
		/// </summary>
		public virtual string OfflinePathToContentRoot
		{
			get
			{
				// Reads the raw string fresh on each access.
				string value = InternalGetSettingById(OfflinePathToContentRootSettingId, true);
				try {
					// If ParseFileStore throws on this value, the catch below logs it and rethrows
					// it as ConfigurationSettingException.
					return ParseFileStore(value);
				} catch (Exception e) {
					// Includes the raw value so a malformed file-store string can be seen in the
					// log.
					Logger.Error("Could not parse OfflinePathToContentRoot value: " + value, e);
					// Reports the failure under this setting's id, with the original exception
					// kept as inner.
					throw new ConfigurationSettingException(OfflinePathToContentRootSettingId, value, "The value is not valid", e);
				}
			}
		}
		/// <summary>
		/// Same file-store accessor pattern as OfflinePathToContentRoot, for the location where
		/// offline zip output is written.
		/// </summary>
		public virtual string OfflineZipOutputLocation
		{
			get
			{
				// Reads the raw configured string for the output location.
				string value = InternalGetSettingById(OfflineZipOutputLocationSettingId, true);
				try {
					// Converts the raw value with the shared file-store helper.
					return ParseFileStore(value);
				} catch (Exception e) {
					// Records the unparsed value before rethrowing.
					Logger.Error("Could not parse OfflineZipOutputLocation value: " + value, e);
					// Wraps the failure in ConfigurationSettingException with this setting's id
					// and the raw value.
					throw new ConfigurationSettingException(OfflineZipOutputLocationSettingId, value, "The value is not valid", e);
				}
			}
		}
	}
}
