/*
 * Defines how a group of miscellaneous settings and two configuration-cache settings are typed,
 * defaulted, scoped and aliased, and exposes three of them as typed properties. Two static
 * initializers each build one SettingDefinition per setting. They register it in the shared static
 * maps AllSettings and AllAliases under the setting's id constant, and for a few settings under an
 * extra alias key as well. The three properties read a raw string by those same id constants and
 * parse it. When parsing throws, they log the raw value and rethrow it wrapped in a
 * ConfigurationSettingException. Their setters serialize the value, validate it and then write it
 * to writeableStore, in that order.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings {

        /// <summary>
        /// Reads the stored text and turns it into a bool. Boolean.Parse accepts "true" or "false"
        /// in any letter case, with surrounding whitespace, so "TRUE" yields true. Other text such
        /// as "yes" or "1" throws, and so does a null string. Both kinds of failure end up in the
        /// catch below. The definition registered for this id near the end of
        /// InitializeMiscSettings is typed bool with default "true", which parses cleanly.
        /// </summary>
        public virtual Boolean CreateRegistrationIfNeeded {
            get {
                // The raw string is held in a local declared outside the try, so the catch can
                // still put the exact rejected text into both the log line and the exception.
                string settingValue = InternalGetSettingById(CreateRegistrationIfNeededSettingId, true);
                try {
                    return Boolean.Parse(settingValue);
                } catch (Exception e) {
                    // The catch takes Exception, not just FormatException, so the null case is
                    // covered too. Callers therefore see only ConfigurationSettingException from
                    // this getter. Logging comes before the throw, so the bad value reaches the
                    // log even if a caller swallows the exception.
                    Logger.Error("Could not parse CreateRegistrationIfNeeded value: " + settingValue, e);
                    // The setting id, the rejected text and the original exception all go into the
                    // new exception. The underlying parse error stays reachable as the inner
                    // exception after the rethrow.
                    throw new ConfigurationSettingException(CreateRegistrationIfNeededSettingId, settingValue, "The value is not valid", e);
                }
            }
            // Writes go through the same text form that the getter parses. The bool is serialized
            // to a string, checked against this setting id, and only then put into writeableStore.
            set {
                string s = SerializeObject(value);
                // Validation runs before Put. If ValidateSetting throws, the store is left as it
                // was for this id and the getter keeps returning the previous value.
                ValidateSetting(CreateRegistrationIfNeededSettingId, s);
                writeableStore.Put(CreateRegistrationIfNeededSettingId, s);
            }
        }

        /// <summary>
        /// Builds and registers the definition of each miscellaneous setting. Every constructor
        /// call here passes, in order: the id, a level, a permission, an empty
        /// LearningStandardValue array, a type name, an alias string, a default value as text,
        /// null, a flag, and a description. Wherever the alias string is non-empty, an indexer
        /// write into AllAliases follows that uses the same string as a key. The maps are static
        /// and filled with Add, so running this method a second time would try to add every id
        /// again.
        /// </summary>
        private static void InitializeMiscSettings() {
            // Only four levels appear in this method: Base, System, Tenant and Registration. Only
            // two permissions appear: Server and Application. Here both the alias slot and the
            // default are empty strings, so no extra alias key follows and the default list text
            // is empty.
            var PluginsSetting = new SettingDefinition(
                PluginsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "delimitedImplementation",
                "",
                "",
                null,
                false,
                "Comma separated list of implementation definitions that dictates which plugins are loaded by Engine if available.");

            // Each definition goes into both maps under its own id, so a lookup by id succeeds in
            // AllAliases as well as in AllSettings. Only a handful of settings further down add a
            // second key to AllAliases.
            AllSettings.Add(PluginsSettingId, PluginsSetting);
            AllAliases.Add(PluginsSettingId, PluginsSetting);

            // The alias slot holds this setting's own id rather than a different name. The setting
            // is Registration level with Application permission and a default of "true".
            var GenerateTinCanLaunchStatementsSetting = new SettingDefinition(
                GenerateTinCanLaunchStatementsSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "bool",
                GenerateTinCanLaunchStatementsSettingId,
                "true",
                null,
                false,
                "Specifies whether to generate and save 'launched' statements during Tin Can launches");
            // One Add per map, both under the same id, matching the pattern used for every setting
            // in this method.
            AllSettings.Add(GenerateTinCanLaunchStatementsSettingId, GenerateTinCanLaunchStatementsSetting);
            AllAliases.Add(GenerateTinCanLaunchStatementsSettingId, GenerateTinCanLaunchStatementsSetting);
            // The alias equals the id, so this indexer write targets the key the Add above just
            // created and stores the same definition object again. The map's contents are the same
            // before and after.
            AllAliases[GenerateTinCanLaunchStatementsSettingId] = GenerateTinCanLaunchStatementsSetting;

            // Same layout as the previous setting: Registration level, Application permission,
            // bool typed, default "true", and the alias slot holding its own id.
            var TinCanInteractionsEnabledSetting = new SettingDefinition(
                TinCanInteractionsEnabledSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "bool",
                TinCanInteractionsEnabledSettingId,
                "true",
                null,
                false,
                "If enabled, Engine will extract runtime interaction details from certain xAPI statements and include them in the progress data reported by the API and the registration postback (in 'full' format).");
            AllSettings.Add(TinCanInteractionsEnabledSettingId, TinCanInteractionsEnabledSetting);
            AllAliases.Add(TinCanInteractionsEnabledSettingId, TinCanInteractionsEnabledSetting);
            // As with the launch-statement setting, this write repeats the entry just added,
            // because the alias and the id are the same string.
            AllAliases[TinCanInteractionsEnabledSettingId] = TinCanInteractionsEnabledSetting;

            // Tenant level with Server permission, bool typed, default "true". The alias slot is
            // empty, so only the id key is registered for it.
            var UseStatementTimestampInRegistrationUpdatesSetting = new SettingDefinition(
                UseStatementTimestampInRegistrationUpdatesSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "bool",
                "",
                "true",
                null,
                false,
                "Normally the FirstAccessDate and CompletedDate values are set to the current time when the statement is processed and we update the registration state from it. This switches to using the timestamp value from the statement triggering the registration update for these values where applicable.");
            AllSettings.Add(UseStatementTimestampInRegistrationUpdatesSettingId, UseStatementTimestampInRegistrationUpdatesSetting);
            AllAliases.Add(UseStatementTimestampInRegistrationUpdatesSettingId, UseStatementTimestampInRegistrationUpdatesSetting);
            
            // The default "14" counts bytes of entropy, not characters, per the description. The
            // encoded key text is therefore longer than 14. This is one of the settings whose flag
            // argument is true.
            var GeneratedKeyLengthSetting = new SettingDefinition(
                GeneratedKeyLengthSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "int",
                "",
                "14",
                null,
                true,
                "The length in bytes of entropy (string encoded value will be longer) to make any generated API keys or secrets");
            AllSettings.Add(GeneratedKeyLengthSettingId, GeneratedKeyLengthSetting);
            AllAliases.Add(GeneratedKeyLengthSettingId, GeneratedKeyLengthSetting);

            // Tenant-level bool, default "true", Application permission. Like most settings here,
            // it is registered under its id only.
            var ValidateManifestsUsingXsdSetting = new SettingDefinition(
                ValidateManifestsUsingXsdSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "bool",
                "",
                "true",
                null,
                false,
                "Whether to additionally validate manifests using an XML parser as well as the Engine validation");
            AllSettings.Add(ValidateManifestsUsingXsdSettingId, ValidateManifestsUsingXsdSetting);
            AllAliases.Add(ValidateManifestsUsingXsdSettingId, ValidateManifestsUsingXsdSetting);

            // System-level bool with Server permission and default "true". Per the description,
            // turning it off is meant for installations where no content uses this feature.
            var SSPEnabledSetting = new SettingDefinition(
                SSPEnabledSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "bool",
                "",
                "true",
                null,
                false,
                "Can be disabled if no content is ever going to use SSP. Marginal player performance may be perceived by doing so.");
            AllSettings.Add(SSPEnabledSettingId, SSPEnabledSetting);
            AllAliases.Add(SSPEnabledSettingId, SSPEnabledSetting);

            // The default 1048576 equals 1024 × 1024, that is 2^20. The description is empty, so
            // the int type and this default are the only details the definition gives. The flag
            // argument is true here.
            var SSPSizeAllocationSetting = new SettingDefinition(
                SSPSizeAllocationSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "1048576",
                null,
                true,
                "");
            AllSettings.Add(SSPSizeAllocationSettingId, SSPSizeAllocationSetting);
            AllAliases.Add(SSPSizeAllocationSettingId, SSPSizeAllocationSetting);

            // The default "10000" is stored as text and typed int. The definition gives no unit or
            // description, only System level and Application permission.
            var DefaultCommCommitFrequencySetting = new SettingDefinition(
                DefaultCommCommitFrequencySettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "int",
                "",
                "10000",
                null,
                false,
                "");
            AllSettings.Add(DefaultCommCommitFrequencySettingId, DefaultCommCommitFrequencySetting);
            AllAliases.Add(DefaultCommCommitFrequencySettingId, DefaultCommCommitFrequencySetting);

            // Base-level string with an empty default. The alias slot holds a second name, and the
            // indexer write below registers that name as a key too. A lookup by either name
            // therefore returns this same definition.
            var CyririoEngineUrlSetting = new SettingDefinition(
                CyririoEngineUrlSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "string",
                "ScormEngineUrl",
                "",
                null,
                false,
                "Context path to which Engine has been deployed");
            AllSettings.Add(CyririoEngineUrlSettingId, CyririoEngineUrlSetting);
            AllAliases.Add(CyririoEngineUrlSettingId, CyririoEngineUrlSetting);
            // This key differs from the id, so after this line AllAliases holds two keys that
            // point to one definition object, while AllSettings holds only the id.
            AllAliases["ScormEngineUrl"] = CyririoEngineUrlSetting;

            // The same legacy-alias pattern as CyririoEngineUrl, this time under
            // "ScormEngineScriptsUrl".
            var CyririoEngineScriptsUrlSetting = new SettingDefinition(
                CyririoEngineScriptsUrlSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "string",
                "ScormEngineScriptsUrl",
                "",
                null,
                false,
                "Web path to the Cyririo Engine scripts directory");
            AllSettings.Add(CyririoEngineScriptsUrlSettingId, CyririoEngineScriptsUrlSetting);
            AllAliases.Add(CyririoEngineScriptsUrlSettingId, CyririoEngineScriptsUrlSetting);
            // As above, the second name becomes another key in AllAliases that leads to the same
            // definition as the id.
            AllAliases["ScormEngineScriptsUrl"] = CyririoEngineScriptsUrlSetting;

            // The default is null rather than the empty string most settings here use, and the
            // type is webPath. The description allows a path without a domain when content shares
            // the engine's domain.
            var WebPathToContentRootSetting = new SettingDefinition(
                WebPathToContentRootSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "webPath",
                "",
                null,
                null,
                false,
                "A web path (URL) pointing to the directory that is hosting your course content. " +
                "If you're hosting the content on the same domain as Engine, then you can exclude the domain in your URL (i.e. \"/path/to/content/root\").");
            AllSettings.Add(WebPathToContentRootSettingId, WebPathToContentRootSetting);
            AllAliases.Add(WebPathToContentRootSettingId, WebPathToContentRootSetting);

            // Holds past values of WebPathToContentRoot as a delimitedWebPath list with an empty
            // default. The description says the entries need not be in historical order, so code
            // reading it cannot take list position as age.
            var WebPathToContentRootHistorySetting = new SettingDefinition(
                WebPathToContentRootHistorySettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "delimitedWebPath",
                "",
                "",
                null,
                false,
                "A list of historical values used for WebPathToContentRoot, which allows the launch links of packages uploaded when these historical values were in effect to be updated so as to reflect the current value. These entries are not required to be in historical order.");
            AllSettings.Add(WebPathToContentRootHistorySettingId, WebPathToContentRootHistorySetting);
            AllAliases.Add(WebPathToContentRootHistorySettingId, WebPathToContentRootHistorySetting);

            // Typed implementation, a single definition string. As the description shows, it is a
            // full class name, optionally a pipe and an assembly name, then comma-separated
            // constructor arguments. In its example, the last argument is 480, which is 8 hours
            // expressed in minutes. The default is empty.
            var ContentAuthCookieFactorySetting = new SettingDefinition(
                ContentAuthCookieFactorySettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "implementation",
                "",
                "",
                null,
                false,
                "For generating cookies to allow access to content. Definition for an 'ICookieAuthFactory' implementation. Format: 'full.class.name|assembly.name, constuctorarg1, arg2, arg3' (assembly name is not needed for Java, or where class is in TorsaNor.Engine). Engine provides an implementation for Amazon CloudFront. Example for CloudFront authentication cookies that will expire in 8 hours: 'TorsaNor.ScormContentPlayer.Logic.Utilities.CloudFrontCookieFactory, /fullpath/to/privatekey.pem, keyPairId, 480'");
            AllSettings.Add(ContentAuthCookieFactorySettingId, ContentAuthCookieFactorySetting);
            AllAliases.Add(ContentAuthCookieFactorySettingId, ContentAuthCookieFactorySetting);

            // Typed secretString rather than string, at System level with Server permission, and
            // with the flag argument true. The description is empty.
            var JavaScriptLoggerAccountSetting = new SettingDefinition(
                JavaScriptLoggerAccountSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "secretString",
                "",
                "undefined",
                null,
                true,
                "");
            AllSettings.Add(JavaScriptLoggerAccountSettingId, JavaScriptLoggerAccountSetting);
            AllAliases.Add(JavaScriptLoggerAccountSettingId, JavaScriptLoggerAccountSetting);

            // System-level bool with default "true". Per the description, false swaps the combined
            // compressed scripts for individual source scripts and belongs only in debug or test
            // setups.
            var UseCompressedJavascriptSetting = new SettingDefinition(
                UseCompressedJavascriptSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "bool",
                "",
                "true",
                null,
                true,
                "This setting can be disabled (set to false) to use the individual player scripts in /scripts_src rather than the combined, compressed Javascript files. This should only ever be disabled in a debug or testing environment.");
            AllSettings.Add(UseCompressedJavascriptSettingId, UseCompressedJavascriptSetting);
            AllAliases.Add(UseCompressedJavascriptSettingId, UseCompressedJavascriptSetting);

            // Off by default. Per the description, when on, each version lookup returns a fresh
            // UUID, so version-based cache busting changes on every request. The description is
            // three string literals joined with + into one value.
            var FuzzEngineVersionSetting = new SettingDefinition(
                FuzzEngineVersionSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                true,
                "When this setting is enabled, it will generate a UUID and return it every " +
                "time Engine attempts to reflect on its version information. Since the version information is used to bust " +
                "browser caches when Engine upgrades, this will prevent browsers from ever caching player javascript files.");
            AllSettings.Add(FuzzEngineVersionSettingId, FuzzEngineVersionSetting);
            AllAliases.Add(FuzzEngineVersionSettingId, FuzzEngineVersionSetting);

            //UserCountReport
            //The following section is the setting that is used by the User Count Report feature to determine should the report be enabled
            //And how the reportings are being done
            var UserCountReportEnabledSetting = new SettingDefinition(
                UserCountReportEnabledSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                false,
                "");
            // Reporting is off by default. The next several System-level definitions set its
            // interval, target, identifier, timing offset and reporting period.
            AllSettings.Add(UserCountReportEnabledSettingId, UserCountReportEnabledSetting);
            AllAliases.Add(UserCountReportEnabledSettingId, UserCountReportEnabledSetting);

            // The default of 30 is days, counted from the last report, before the next user count
            // is sent, per the description.
            var UserCountReportDaysBetweenReportsSetting = new SettingDefinition(
                UserCountReportDaysBetweenReportsSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "30",
                null,
                false,
                "How many days to wait before reporting a user count after the last time user count was reported.");
            AllSettings.Add(UserCountReportDaysBetweenReportsSettingId, UserCountReportDaysBetweenReportsSetting);
            AllAliases.Add(UserCountReportDaysBetweenReportsSettingId, UserCountReportDaysBetweenReportsSetting);

            var UserCountReportCustomerIdSetting = new SettingDefinition(
                UserCountReportCustomerIdSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "string",
                "",
                "unknown",
                null,
                false,
                "A unique Engine customer identifier provided by TorsaNor.");
            AllSettings.Add(UserCountReportCustomerIdSettingId, UserCountReportCustomerIdSetting);
            AllAliases.Add(UserCountReportCustomerIdSettingId, UserCountReportCustomerIdSetting);

            // Typed plain string rather than webPath, unlike WebPathToContentRoot. The default
            // target is stored as text and is not checked by this definition.
            var UserCountReportTargetUrlSetting = new SettingDefinition(
                UserCountReportTargetUrlSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "string",
                "",
                "https://reports.example/engineUserCount",
                null,
                false,
                "Where will the user count report be sent?");
            AllSettings.Add(UserCountReportTargetUrlSettingId, UserCountReportTargetUrlSetting);
            AllAliases.Add(UserCountReportTargetUrlSettingId, UserCountReportTargetUrlSetting);

            // The default 3600000 ms is 3600 seconds, which is one hour. Per the description, the
            // actual offset is a random amount up to this value, so the next report lands anywhere
            // from zero to one hour later.
            var UserCountReportMaxOffsetMSSetting = new SettingDefinition(
                UserCountReportMaxOffsetMSSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "3600000",
                null,
                false,
                "The maximum number of MS to offset the time to send the next report by (actual amount is a random number up to this value). It should not be necessary to change this value except for testing.");
            AllSettings.Add(UserCountReportMaxOffsetMSSettingId, UserCountReportMaxOffsetMSSetting);
            AllAliases.Add(UserCountReportMaxOffsetMSSettingId, UserCountReportMaxOffsetMSSetting);

            // The default is a date written as text in month/day/year order. The type is plain
            // string, so this definition imposes no date format check.
            var UserCountReportContractPeriodEndDateSetting = new SettingDefinition(
                UserCountReportContractPeriodEndDateSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "string",
                "",
                "12/31/2015",
                null,
                false,
                "In order to ensure taking a user count as soon as possible at the end of each contract period, note the end of the contract period");
            AllSettings.Add(UserCountReportContractPeriodEndDateSettingId, UserCountReportContractPeriodEndDateSetting);
            AllAliases.Add(UserCountReportContractPeriodEndDateSettingId, UserCountReportContractPeriodEndDateSetting);

            // The default of 365 days is, per the description, both the contract period length and
            // the range of usage each report covers.
            var UserCountReportLookBackDaysSetting = new SettingDefinition(
                UserCountReportLookBackDaysSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "365",
                null,
                false,
                "How long is the contract period (and therefore the range to report usage for).");
            AllSettings.Add(UserCountReportLookBackDaysSettingId, UserCountReportLookBackDaysSetting);
            AllAliases.Add(UserCountReportLookBackDaysSettingId, UserCountReportLookBackDaysSetting);

            // The default 600 seconds is ten minutes. The description says the delay doubles after
            // each retry, which gives 600, 1200, 2400 and 4800 seconds for the first four pickups.
            var SimpleQueueRetryInitialDelaySecondsSetting = new SettingDefinition(
                SimpleQueueRetryInitialDelaySecondsSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "600",
                null,
                false,
                "How long to mark tasks as ineligible for processing when picking them up. This time will be doubled after each retry.");
            AllSettings.Add(SimpleQueueRetryInitialDelaySecondsSettingId, SimpleQueueRetryInitialDelaySecondsSetting);
            AllAliases.Add(SimpleQueueRetryInitialDelaySecondsSettingId, SimpleQueueRetryInitialDelaySecondsSetting);

            // The default is 8 tries. Using the description's formula 2^n ×
            // SimpleQueueRetryInitialDelaySeconds, with n = 8 and the 600-second default, gives
            // 256 × 600 = 153600 seconds, about 42.7 hours, for the final delay.
            var SimpleQueueMaxTriesSetting = new SettingDefinition(
                SimpleQueueMaxTriesSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "8",
                null,
                false,
                "How many times to attempt a queued item before giving up. Note that the last retry will have a delay of 2^n * SimpleQueueRetryInitialDelaySeconds");
            AllSettings.Add(SimpleQueueMaxTriesSettingId, SimpleQueueMaxTriesSetting);
            AllAliases.Add(SimpleQueueMaxTriesSettingId, SimpleQueueMaxTriesSetting);

            // The int default "10" caps how many rollup tasks are taken per batch. The alias slot
            // holds an older name, which the indexer write below adds as a second key.
            var ApiPostbackProcessorMaxBatchSizeSetting = new SettingDefinition(
                ApiPostbackProcessorMaxBatchSizeSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "int",
                "ApiRollupRegistrationProcessorMaxBatchSize",
                "10",
                null,
                false,
                "Maximum number of rollup registration tasks to dequeue for processing at once.");
            AllSettings.Add(ApiPostbackProcessorMaxBatchSizeSettingId, ApiPostbackProcessorMaxBatchSizeSetting);
            AllAliases.Add(ApiPostbackProcessorMaxBatchSizeSettingId, ApiPostbackProcessorMaxBatchSizeSetting);
            // After this line, both the id and the older name lead to this one definition in
            // AllAliases.
            AllAliases["ApiRollupRegistrationProcessorMaxBatchSize"] = ApiPostbackProcessorMaxBatchSizeSetting;

            // Typed fileStore with a null default, at Tenant level. Uploaded and unzipped package
            // files go here, per the description.
            var FilePathToContentRootSetting = new SettingDefinition(
                FilePathToContentRootSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "fileStore",
                "",
                null,
                null,
                false,
                "The path to the directory or file store (see file stores) where uploaded and unzipped files should be placed.");
            AllSettings.Add(FilePathToContentRootSettingId, FilePathToContentRootSetting);
            AllAliases.Add(FilePathToContentRootSettingId, FilePathToContentRootSetting);

            // Another Tenant-level fileStore with a null default. The description suggests a local
            // temporary directory is enough for now.
            var FilePathToUploadedZippedPackageSetting = new SettingDefinition(
                FilePathToUploadedZippedPackageSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "fileStore",
                "",
                null,
                null,
                false,
                "The path or file store (see file stores) where uploaded zip files should be placed. In a future release this may be used to allow different Engine instances to receive an upload and process the import, but for now there is no reason this shouldn't just be set to a temporary directory on the local file system.");
            AllSettings.Add(FilePathToUploadedZippedPackageSettingId, FilePathToUploadedZippedPackageSetting);
            AllAliases.Add(FilePathToUploadedZippedPackageSettingId, FilePathToUploadedZippedPackageSetting);

            // The two debug-log settings sit at different levels. This on/off switch is
            // Registration level, default "false", while the storage location below is Tenant
            // level. Per the description, logs are saved on exit only when this is true and that
            // location is set.
            var StorePlayerDebugLogsInFileStoreOnExitSetting = new SettingDefinition(
                StorePlayerDebugLogsInFileStoreOnExitSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                false,
                "Determines whether or not the player debug logs will be saved to the file store automatically when the player exits. With this setting set to true, if PlayerDebugLogsStorageLocation is set, then the player debug logs will be stored in the location configured by that setting.");
            AllSettings.Add(StorePlayerDebugLogsInFileStoreOnExitSettingId, StorePlayerDebugLogsInFileStoreOnExitSetting);
            AllAliases.Add(StorePlayerDebugLogsInFileStoreOnExitSettingId, StorePlayerDebugLogsInFileStoreOnExitSetting);

            // A null default, like the other fileStore settings here. Per the description, when it
            // is set, saving from the debugger writes the logs to this location as well.
            var PlayerDebugLogsStorageLocationSetting = new SettingDefinition(
                PlayerDebugLogsStorageLocationSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server,                 
                new LearningStandardValue[0],
                "fileStore",
                "",
                null,
                null,
                false,
                "The path to the directory or file store (see file stores) where the player debug logs will be stored. If this setting is configured, then clicking 'Save Debug Log' in the debugger will save the player debug logs to this location.");
            AllSettings.Add(PlayerDebugLogsStorageLocationSettingId, PlayerDebugLogsStorageLocationSetting);
            AllAliases.Add(PlayerDebugLogsStorageLocationSettingId, PlayerDebugLogsStorageLocationSetting);

            // Registration level with Application permission and a null default, so it can differ
            // per registration. Typed plain string.
            var RedirectOnExitUrlSetting = new SettingDefinition(
                RedirectOnExitUrlSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "string",
                "",
                null,
                null,
                false,
                "The URL the application should redirect to when the learner exits a course");
            AllSettings.Add(RedirectOnExitUrlSettingId, RedirectOnExitUrlSetting);
            AllAliases.Add(RedirectOnExitUrlSettingId, RedirectOnExitUrlSetting);

            // Bool with default "true". The alias slot holds an older name, which the indexer
            // write below adds as a key. Per the description, a player query string parameter
            // overrides this setting either way.
            var UseModernPlayerSetting = new SettingDefinition(
                UseModernPlayerSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "bool",
                "AlwaysUseModernPlayer",
                "true",
                null,
                false,
                "If true (default), uses modern player. If false, uses legacy player. Regardless of this configuration setting, either can be overridden by the `player` query string parameter (`player=legacy` or `player=modern`)");
            AllSettings.Add(UseModernPlayerSettingId, UseModernPlayerSetting);
            AllAliases.Add(UseModernPlayerSettingId, UseModernPlayerSetting);
            // The older name becomes a second key in AllAliases for the same definition object.
            AllAliases["AlwaysUseModernPlayer"] = UseModernPlayerSetting;

            // Marked deprecated in its own description. It still registers normally, with the
            // string default "default", at Registration level.
            var DefaultModernPlayerThemeSetting = new SettingDefinition(
                DefaultModernPlayerThemeSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application, 
                new LearningStandardValue[0],
                "string",
                "",
                "default",
                null,
                false,
                "(Deprecated) See 'ModernPlayerCustomizationStylesheetUrl'. The modern player theme to use unless otherwise specified in the launch URL.");
            AllSettings.Add(DefaultModernPlayerThemeSettingId, DefaultModernPlayerThemeSetting);
            AllAliases.Add(DefaultModernPlayerThemeSettingId, DefaultModernPlayerThemeSetting);

            // Base-level bool, default "false". Per their descriptions, the three redaction lists
            // below have no effect unless this is true.
            var RedactLogsSetting = new SettingDefinition(
                RedactLogsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                false,
                "Redact personally identifiable information and credentials when logging.");
            AllSettings.Add(RedactLogsSettingId, RedactLogsSetting);
            AllAliases.Add(RedactLogsSettingId, RedactLogsSetting);

            // The default of 0 ms sets the threshold at zero, so every logged SQL statement meets
            // the "at least this many milliseconds" test. A value of 50, for example, would leave
            // out statements that run in under 50 ms.
            var SQLDebugLogMinimumExecutionMSSetting = new SettingDefinition(
                SQLDebugLogMinimumExecutionMSSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "0",
                null,
                false,
                "When DEBUG level loging is enabled so Engine's SQL statements are logged, only log statements that take at least this many milliseconds to execute.");
            AllSettings.Add(SQLDebugLogMinimumExecutionMSSettingId, SQLDebugLogMinimumExecutionMSSetting);
            AllAliases.Add(SQLDebugLogMinimumExecutionMSSettingId, SQLDebugLogMinimumExecutionMSSetting);

            // Base-level bool, default "false", flag true. It adds DB time and call counts to the
            // end-of-call timing log, per the description.
            var SQLLogDBTotalsSetting = new SettingDefinition(
                SQLLogDBTotalsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                true,
                "When logging time taken at the end of a call to Engine (currently API calls), also log the total DB time and # of calls to the DB.");
            AllSettings.Add(SQLLogDBTotalsSettingId, SQLLogDBTotalsSetting);
            AllAliases.Add(SQLLogDBTotalsSettingId, SQLLogDBTotalsSetting);

            // Same shape as the previous setting. Per the description, when it is true, responses
            // carry a header with the DB totals.
            var SQLDBTotalsHeaderSetting = new SettingDefinition(
                SQLDBTotalsHeaderSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                true,
                "Include a header X-Engine-DBCalls with responses (currently for API calls only), noting total DB time and # of calls to the DB.");
            AllSettings.Add(SQLDBTotalsHeaderSettingId, SQLDBTotalsHeaderSetting);
            AllAliases.Add(SQLDBTotalsHeaderSettingId, SQLDBTotalsHeaderSetting);

            // Per the description, each comma-separated entry becomes a case-insensitive pattern
            // anchored at both ends. So ".*secret.*" matches any name containing "secret" in any
            // case, such as "ClientSecret", while "value" matches only a name that is exactly
            // "value".
            var RedactedItemsSetting = new SettingDefinition(
                RedactedItemsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "delimitedString",
                "",
                "ExternalRegistrationId, value, .*secret.*, .*ConnectionString.*, object_value, property_value, .*username.*, .*password.*, queue_entry, global_objective_scope, suspended_activity_id, api_learner_id, first_name, last_name, api_registration_id, data,asserter_id, asserter_json, agent ",
                null,
                false,
                "Comma delimited, case insensitive list of regular expressions (start and end anchors will be added) to match columns, configuration setting ids, or external ID class names to redact, if RedactLogs is enabled (otherwise this list has no effect).");
            AllSettings.Add(RedactedItemsSettingId, RedactedItemsSetting);
            AllAliases.Add(RedactedItemsSettingId, RedactedItemsSetting);

            // Exceptions to RedactedTables. A column matching one of these patterns, such as
            // update_dt, stays visible even when it appears in a table that RedactedTables covers.
            var UnRedactedColumnsSetting = new SettingDefinition(
                UnRedactedColumnsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "delimitedString",
                "",
                "engine_tenant_id, scorm_registration_id, tincan_registration_id, update_by, update_dt",
                null,
                false,
                "Comma delimited, case insensitive list of regular expressions (start and end anchors will be added) to match columns that should NOT be redacted even though they appear in a table referenced in 'RedactedTables', if RedactLogs is enabled (otherwise this list has no effect).");
            AllSettings.Add(UnRedactedColumnsSettingId, UnRedactedColumnsSetting);
            AllAliases.Add(UnRedactedColumnsSettingId, UnRedactedColumnsSetting);

            // Anchoring makes "ScormActivity.*" cover every table whose name begins with
            // ScormActivity, but not a name that only contains it further along. The other three
            // entries match exact names, in any case.
            var RedactedTablesSetting = new SettingDefinition(
                RedactedTablesSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "delimitedString",
                "",
                "ScormActivity.*, ScormLaunchHistory, ScormRegistrationGlobalObj, TinCanRegistration",
                null,
                false,
                "Comma delimited, case insensitive list of regular expressions (start and end anchors will be added) to match tables to redact (all columns that appear in one of these tables are redacted), if RedactLogs is enabled (otherwise this list has no effect).");
            AllSettings.Add(RedactedTablesSettingId, RedactedTablesSetting);
            AllAliases.Add(RedactedTablesSettingId, RedactedTablesSetting);

            // Typed string, although the description speaks of a comma-delimited list. The default
            // holds a single culture code. The flag argument is true.
            var RTLCultureCodesSetting = new SettingDefinition(
                RTLCultureCodesSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "string",
                "",
                "ar-sa",
                null,
                true,
                "Comma delimited list of culture codes for which translations are provided in a right-to-left script, and therefore should be displayed using right-to-left markup.");
            AllSettings.Add(RTLCultureCodesSettingId, RTLCultureCodesSetting);
            AllAliases.Add(RTLCultureCodesSettingId, RTLCultureCodesSetting);

            // The type string names an enum, and the default is one of its member names written as
            // text. It is Registration level, so it can vary per registration.
            var WhenToRestartRegistrationSetting = new SettingDefinition(
                WhenToRestartRegistrationSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[0],
                "Enum.RegistrationInstanceIncrementTimingValue",
                "",
                "WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS",
                null,
                false,
                "Determines whether or not to restart a registration when launching it.");
            AllSettings.Add(WhenToRestartRegistrationSettingId, WhenToRestartRegistrationSetting);
            AllAliases.Add(WhenToRestartRegistrationSettingId, WhenToRestartRegistrationSetting);

            // Per the description, it applies only when WhenToRestartRegistration would restart a
            // registration, and it then assigns the latest package version instead. The default is
            // "false".
            var AssignLatestVersionInsteadOfRestartRegistrationSetting = new SettingDefinition(
                AssignLatestVersionInsteadOfRestartRegistrationSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                true,
                "If a registration would be restarted based on WhenToRestartRegistration, assign the latest package version instead.");
            AllSettings.Add(AssignLatestVersionInsteadOfRestartRegistrationSettingId, AssignLatestVersionInsteadOfRestartRegistrationSetting);
            AllAliases.Add(AssignLatestVersionInsteadOfRestartRegistrationSettingId, AssignLatestVersionInsteadOfRestartRegistrationSetting);

            // The default whitelist has five entries. Per the description, non-API request types
            // left out of this list are not allowed, and valid entries come from the SecureMethod
            // enum.
            var AllowedRequestsSetting = new SettingDefinition(
                AllowedRequestsSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "delimitedString",
                "",
                "LAUNCH_PAGE, DELIVER_PAGE, RECORD_AICC_RESULTS_PAGE, RECORD_SCORM_RESULTS_PAGE, SUPPORT_PAGES",
                null,
                false,
                "Comma delimited whitelist of non-API request types that are allowed (see documentation for SecureMethod enum for valid entries).");
            AllSettings.Add(AllowedRequestsSettingId, AllowedRequestsSetting);
            AllAliases.Add(AllowedRequestsSettingId, AllowedRequestsSetting);

            // Default "false". Per the description, sessions are then created ahead of time per
            // registration and last as long as it does, rather than one per launch.
            var AiccSessionPerLaunchSetting = new SettingDefinition(
                AiccSessionPerLaunchSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                false,
                "If true, the AICC session ID will be created for each launch, and only valid until that launch session has terminated. Otherwise sessions will be precreated for a registration and valid as long as that registration exists.");
            AllSettings.Add(AiccSessionPerLaunchSettingId, AiccSessionPerLaunchSetting);
            AllAliases.Add(AiccSessionPerLaunchSettingId, AiccSessionPerLaunchSetting);

            // The default is 10 seconds of lock per runtime-data update. Per the description, 0
            // turns registration locking off.
            var UpdateRunTimeDataLockExpireSecondsSetting = new SettingDefinition(
                UpdateRunTimeDataLockExpireSecondsSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "10",
                null,
                false,
                "How many seconds to lock the registration for when updating SCORM runtime data. Specifying 0 disables registration locking.");
            AllSettings.Add(UpdateRunTimeDataLockExpireSecondsSettingId, UpdateRunTimeDataLockExpireSecondsSetting);
            AllAliases.Add(UpdateRunTimeDataLockExpireSecondsSettingId, UpdateRunTimeDataLockExpireSecondsSetting);

            // The wait default, 11 seconds, is one second longer than the 10-second expire default
            // above.
            var UpdateRunTimeDataLockWaitSecondsSetting = new SettingDefinition(
                UpdateRunTimeDataLockWaitSecondsSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "int",
                "",
                "11",
                null,
                false,
                "How long to wait for a lock on the registration when updating SCORM runtime data.");
            AllSettings.Add(UpdateRunTimeDataLockWaitSecondsSettingId, UpdateRunTimeDataLockWaitSecondsSetting);
            AllAliases.Add(UpdateRunTimeDataLockWaitSecondsSettingId, UpdateRunTimeDataLockWaitSecondsSetting);

            // The default is empty. Per the description, an empty pattern accepts no manifest
            // path, so preview launches throw until a regex is configured. The description text is
            // four literals joined with +.
            var ManifestDirPathAcceptedRegexSetting = new SettingDefinition(
                ManifestDirPathAcceptedRegexSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, 
                new LearningStandardValue[0],
                "string",
                "",
                "",
                null,
                false,
                "This regex will be used to check the manifestDirPath in a preview launch. " +
                "If the manifestDirPath matches this regex, then the manifest will be downloaded and validated. " +
                "Otherwise preview launch will throw an exception. " +
                "By default this setting is empty, meaning that nothing will be accepted and preview launch will always throw an exception.");
            AllSettings.Add(ManifestDirPathAcceptedRegexSettingId, ManifestDirPathAcceptedRegexSetting);
            AllAliases.Add(ManifestDirPathAcceptedRegexSettingId, ManifestDirPathAcceptedRegexSetting);

            // Registration-level string with Application permission and an empty default. It is
            // passed to cmi5 AUs in their launch data, per the description.
            var Cmi5EntitlementKeyAlternateSetting = new SettingDefinition(
                Cmi5EntitlementKeyAlternateSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[0],
                "string",
                "",
                "",
                null,
                false,
                "Value to be provided to AUs in cmi5 `LMS.LaunchData` as the alternate entitlement key.");
            AllSettings.Add(Cmi5EntitlementKeyAlternateSettingId, Cmi5EntitlementKeyAlternateSetting);
            AllAliases.Add(Cmi5EntitlementKeyAlternateSettingId, Cmi5EntitlementKeyAlternateSetting);

            // Base-level bool, default "false". Per the description, true both records metrics and
            // turns on the endpoint that reports them.
            var EnableRecordingMetricsSetting = new SettingDefinition(
                EnableRecordingMetricsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "bool",
                "",
                "false",
                null,
                false,
                "If true, Engine will record various metrics and enable an endpoint that exposes those metric values for reporting.");
            AllSettings.Add(EnableRecordingMetricsSettingId, EnableRecordingMetricsSetting);
            AllAliases.Add(EnableRecordingMetricsSettingId, EnableRecordingMetricsSetting);

            // Base-level bool, default "true", with the flag argument true and an empty
            // description, the same shape as the definition that follows.
            var IsPackageVersioningEnabledSetting = new SettingDefinition(
                IsPackageVersioningEnabledSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "bool",
                "",
                "true",
                null,
                true,
                "");
            AllSettings.Add(IsPackageVersioningEnabledSettingId, IsPackageVersioningEnabledSetting);
            AllAliases.Add(IsPackageVersioningEnabledSettingId, IsPackageVersioningEnabledSetting);

            // This definition backs the CreateRegistrationIfNeeded property: its bool type matches
            // the Boolean.Parse in that getter, and its id constant is the one both the getter and
            // the setter use.
            var CreateRegistrationIfNeededSetting = new SettingDefinition(
                CreateRegistrationIfNeededSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "bool",
                "",
                "true",
                null,
                true,
                "");
            AllSettings.Add(CreateRegistrationIfNeededSettingId, CreateRegistrationIfNeededSetting);
            AllAliases.Add(CreateRegistrationIfNeededSettingId, CreateRegistrationIfNeededSetting);
        }

        /// <summary>
        /// Reads the cache size limit with ParseNonNegativeInteger, which matches the
        /// nonNegativeInt type registered for it below. If that call throws, the error is logged
        /// and rethrown as ConfigurationSettingException, just as in the bool property.
        /// </summary>
        public virtual int ConfigurationCacheMaxEntries {
            get {
                string settingValue = InternalGetSettingById(ConfigurationCacheMaxEntriesSettingId, true);
                try {
                    // With the default "2000", this returns 2000. Per the registered description,
                    // 0 turns caching off entirely.
                    return ParseNonNegativeInteger(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ConfigurationCacheMaxEntries value: " + settingValue, e);
                    throw new ConfigurationSettingException(ConfigurationCacheMaxEntriesSettingId, settingValue, "The value is not valid", e);
                }
            }
            // The int is turned back into text before validation, so ValidateSetting checks the
            // same string form that the getter later parses.
            set {
                string s = SerializeObject(value);
                ValidateSetting(ConfigurationCacheMaxEntriesSettingId, s);
                writeableStore.Put(ConfigurationCacheMaxEntriesSettingId, s);
            }
        }

        /// <summary>
        /// Cache lifetime in seconds, parsed the same way as the size limit. The registered default
        /// is "60".
        /// </summary>
        public virtual int ConfigurationCacheSeconds {
            get {
                string settingValue = InternalGetSettingById(ConfigurationCacheSecondsSettingId, true);
                try {
                    // Zero parses as a valid result here. Per the description, it turns off
                    // time-based expiry while the size limit still clears the cache.
                    return ParseNonNegativeInteger(settingValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ConfigurationCacheSeconds value: " + settingValue, e);
                    throw new ConfigurationSettingException(ConfigurationCacheSecondsSettingId, settingValue, "The value is not valid", e);
                }
            }
            // Same order as the other setters: serialize, validate, then Put. A value that fails
            // validation never reaches writeableStore.
            set {
                string s = SerializeObject(value);
                ValidateSetting(ConfigurationCacheSecondsSettingId, s);
                writeableStore.Put(ConfigurationCacheSecondsSettingId, s);
            }
        }

        /// <summary>
        /// Registers the two cache settings in the same static maps that InitializeMiscSettings
        /// fills. Both are Base level, Server permission and typed nonNegativeInt, which matches
        /// the parser the two getters above use.
        /// </summary>
        private static void InitializeConfigurationCacheSettings() {
            // Worked example from the description: with the default 2000, once the entries for
            // tenants and packages reach 2000 in total, the whole cache is cleared rather than
            // trimmed. Registration-specific items never count toward it because they are not
            // cached.
            var ConfigurationCacheMaxEntriesSetting = new SettingDefinition(
                ConfigurationCacheMaxEntriesSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "nonNegativeInt",
                "",
                "2000",
                null,
                false,
                "The number of cache entries at which to clear the configuration cache to prevent excessive memory usage. This includes an entry for each tenant and package referenced. (Registration specific configuration items are not cached.) Set to 0 to disable caching.");
            AllSettings.Add(ConfigurationCacheMaxEntriesSettingId, ConfigurationCacheMaxEntriesSetting);
            AllAliases.Add(ConfigurationCacheMaxEntriesSettingId, ConfigurationCacheMaxEntriesSetting);

            // With the 60-second default, a cached entry expires after a minute. On a multi-server
            // installation, a setting change may take up to that long to show everywhere, per the
            // description.
            var ConfigurationCacheSecondsSetting = new SettingDefinition(
                ConfigurationCacheSecondsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[0],
                "nonNegativeInt",
                "",
                "60",
                null,
                false,
                "The number of seconds before cached configuration settings expire. Note that for multi web server installations, it may take up to this long for setting changes to be applied, except for registration settings that are not cached. Setting to zero will disable time-based expiration, but the cache will still clear itself if it reaches a size of ConfigurationCacheMaxEntries.");
            AllSettings.Add(ConfigurationCacheSecondsSettingId, ConfigurationCacheSecondsSetting);
            AllAliases.Add(ConfigurationCacheSecondsSettingId, ConfigurationCacheSecondsSetting);
        }
    }
}
