using System;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {
        #region FilePathToEngineRoot


        /// <summary>
        /// Resolves the engine root directory through ParseDirectory. The property is virtual, as
        /// is every getter in this file, so a derived settings class can replace it.
        /// </summary>
        public virtual string FilePathToEngineRoot
        {
            get
            {
                // The raw value is read before the try block so it stays in scope for the log
                // message and the exception in the catch. A failure inside InternalGetSettingById
                // itself is therefore not wrapped here and propagates as thrown.
                var rawValue = InternalGetSettingById(FilePathToEngineRootSettingId, true);
                try
                {
                    // Anything ParseDirectory throws is caught below. The definition registered
                    // for this id carries the "directory" type tag, which is the kind of value
                    // this parser is paired with.
                    return ParseDirectory(rawValue);
                }
                catch (Exception exception)
                {
                    // The bad raw text is logged before rethrowing, so it appears in the log even
                    // if a caller later swallows the exception.
                    Logger.Error($"Could not parse FilePathToEngineRoot value: {rawValue}", exception);
                    // Wrapping keeps the setting id and the raw value with the failure and passes
                    // the original exception as the inner one. Callers see one exception type no
                    // matter which parser failed.
                    throw new ConfigurationSettingException(FilePathToEngineRootSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region OfflineExporterFileTypeExclusions


        /// <summary>
        /// Returns the excluded file extensions as the array produced by ParseDelimitedString. Its
        /// definition is tagged "delimitedString" and is registered at Tenant level.
        /// </summary>
        public virtual string[] OfflineExporterFileTypeExclusions
        {
            get
            {
                var rawValue = InternalGetSettingById(OfflineExporterFileTypeExclusionsSettingId, true);
                try
                {
                    // Any failure while splitting is turned into a ConfigurationSettingException
                    // that names this setting, the same handling every getter in this file uses.
                    return ParseDelimitedString(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse OfflineExporterFileTypeExclusions value: {rawValue}", exception);
                    throw new ConfigurationSettingException(OfflineExporterFileTypeExclusionsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        /// <summary>
        /// Registers five offline export definitions: the content path regex, the offline content
        /// root, the zip output location, the engine root and the file type exclusions. Each is
        /// created, then added under its own id to both AllSettings and AllAliases. The engine root
        /// also gets an older name added as an extra alias.
        /// </summary>
        private static void InitializeOfflineSettings()
        {
            // Every definition in this file uses one positional layout: id, level, permission,
            // learning standards (always an empty array here), a type tag, a comma-separated list
            // of alternate names, a value string, another setting id or null, a flag, and the
            // description text.
            var theSetting = new SettingDefinition(OfflineContentPathAcceptedRegexSettingId, ConfigurationSettingsLevel.Tenant,
                                                   ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string", "", "",
                                                   null, false,
                                                   @"This regex will be used to check the pathToContent parameter when exporting an offline course. If the pathToContent matches this regex, then the offline course will be exported, otherwise the export will throw an exception. By default this setting will deny all paths so is required if the pathToContent param is to be used. Note: 'AllowedRequests' must also be set to include 'OFFLINE_SERVICES' to allow exporting courses for offline use.");
            // Adding the definition under its id to AllAliases as well as AllSettings means a
            // lookup by the primary id and a lookup by an older name go through the same alias
            // map.
            AllSettings.Add(OfflineContentPathAcceptedRegexSettingId, theSetting);
            AllAliases.Add(OfflineContentPathAcceptedRegexSettingId, theSetting);
            // This is the only definition in the file that passes another setting's id,
            // FilePathToContentRootSettingId, in the eighth position. Every other definition
            // passes null there.
            theSetting = new SettingDefinition(OfflinePathToContentRootSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server,
                                               new LearningStandardValue[0], "fileStore", "", null, FilePathToContentRootSettingId, false,
                                               "Path to the directory or file store that is the root of where offline package content can be found.");
            AllSettings.Add(OfflinePathToContentRootSettingId, theSetting);
            AllAliases.Add(OfflinePathToContentRootSettingId, theSetting);
            // It shares the "fileStore" type tag with the offline content root above, so both are
            // described as either a directory or a file store.
            theSetting = new SettingDefinition(OfflineZipOutputLocationSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server,
                                               new LearningStandardValue[0], "fileStore", "", null, null, false,
                                               "The path to the directory or file store (see file stores) where offline zip files should be placed.");
            AllSettings.Add(OfflineZipOutputLocationSettingId, theSetting);
            AllAliases.Add(OfflineZipOutputLocationSettingId, theSetting);
            // Registered at Base level, unlike the other offline settings, which are Tenant level.
            // The name "ScormEngineFilesystemRoot" in its alternate name list is also added to
            // AllAliases separately below.
            theSetting = new SettingDefinition(FilePathToEngineRootSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server,
                                               new LearningStandardValue[0], "directory", "ScormEngineFilesystemRoot", null, null, true,
                                               "The directory that holds the Engine application; used to copy scripts and necessary files to exported offline courses.");
            AllSettings.Add(FilePathToEngineRootSettingId, theSetting);
            AllAliases.Add(FilePathToEngineRootSettingId, theSetting);
            // Indexer assignment maps the older name to the same definition object, so looking up
            // "ScormEngineFilesystemRoot" or the id reaches one definition.
            AllAliases["ScormEngineFilesystemRoot"] = theSetting;
            // The value argument here is an empty string, and its type tag is "delimitedString".
            // ParseDelimitedString in the OfflineExporterFileTypeExclusions getter turns the
            // stored text into the array.
            theSetting = new SettingDefinition(OfflineExporterFileTypeExclusionsSettingId, ConfigurationSettingsLevel.Tenant,
                                               ConfigurationSettingPermission.Server, new LearningStandardValue[0], "delimitedString", "", "", null, true,
                                               "A comma-delimited list of file extensions to exclude from courses exported for offline viewing.");
            AllSettings.Add(OfflineExporterFileTypeExclusionsSettingId, theSetting);
            AllAliases.Add(OfflineExporterFileTypeExclusionsSettingId, theSetting);
        }

        #region ConcurrentLaunchDetectionEnabled
        /// <summary>
        /// Converts the stored text with bool.Parse, which accepts "true" or "false" in any letter
        /// case and ignores surrounding whitespace. Values such as "1", "yes" or null throw, and
        /// the catch wraps that exception.
        /// </summary>
        public virtual bool ConcurrentLaunchDetectionEnabled
        {
            get
            {
                var rawValue = InternalGetSettingById(ConcurrentLaunchDetectionEnabledSettingId, true);
                try
                {
                    // For example, " TRUE " yields true, while "on" throws FormatException, which
                    // the catch logs and rethrows as a setting error.
                    return bool.Parse(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ConcurrentLaunchDetectionEnabled value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ConcurrentLaunchDetectionEnabledSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region ConcurrentLaunchDetectionHistoryRows


        /// <summary>
        /// Gives the number of launch history rows loaded for concurrent launch detection,
        /// converted by ParsePositiveInteger. Its definition uses the "positiveInt" tag with the
        /// value "5", so the unchanged value reads as 5.
        /// </summary>
        public virtual int ConcurrentLaunchDetectionHistoryRows
        {
            get
            {
                var rawValue = InternalGetSettingById(ConcurrentLaunchDetectionHistoryRowsSettingId, true);
                try
                {
                    // Anything ParsePositiveInteger rejects, such as non-numeric text, surfaces as
                    // a ConfigurationSettingException with this setting's id.
                    return ParsePositiveInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ConcurrentLaunchDetectionHistoryRows value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ConcurrentLaunchDetectionHistoryRowsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region ForceExitConcurrentLaunches


        /// <summary>
        /// Read the same way as ConcurrentLaunchDetectionEnabled but stored as a separate setting,
        /// so this getter does not consult the detection switch.
        /// </summary>
        public virtual bool ForceExitConcurrentLaunches
        {
            get
            {
                var rawValue = InternalGetSettingById(ForceExitConcurrentLaunchesSettingId, true);
                try
                {
                    // Only case-insensitive "true" or "false" parse here; any other text ends in
                    // the catch below.
                    return bool.Parse(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ForceExitConcurrentLaunches value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ForceExitConcurrentLaunchesSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        /// <summary>
        /// Registers the three concurrent launch definitions. All three are at Registration level
        /// with Application permission, and none has alternate names.
        /// </summary>
        private static void InitializeConcurrentLaunchSettings()
        {
            // The value strings "true", "5" and "false" in these three definitions are each in the
            // form their getter's conversion accepts, so reading any of them with that value
            // parses without error.
            var theSetting = new SettingDefinition(ConcurrentLaunchDetectionEnabledSettingId, ConfigurationSettingsLevel.Registration,
                                                   ConfigurationSettingPermission.Application, new LearningStandardValue[0], "bool", "", "true", null, false,
                                                   "Enable or disable concurrent launch detection.");
            AllSettings.Add(ConcurrentLaunchDetectionEnabledSettingId, theSetting);
            AllAliases.Add(ConcurrentLaunchDetectionEnabledSettingId, theSetting);
            // The "positiveInt" tag here pairs with ParsePositiveInteger in
            // ConcurrentLaunchDetectionHistoryRows. Changing the tag or the parser alone would
            // leave the two describing different rules for the same value.
            theSetting = new SettingDefinition(ConcurrentLaunchDetectionHistoryRowsSettingId, ConfigurationSettingsLevel.Registration,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "positiveInt", "", "5", null,
                                               false,
                                               "The number of launch history entries to load when detecting concurrent launches.");
            AllSettings.Add(ConcurrentLaunchDetectionHistoryRowsSettingId, theSetting);
            AllAliases.Add(ConcurrentLaunchDetectionHistoryRowsSettingId, theSetting);
            // Like the two above, this definition passes an empty alternate name list, so only its
            // id is added to AllAliases.
            theSetting = new SettingDefinition(ForceExitConcurrentLaunchesSettingId, ConfigurationSettingsLevel.Registration,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "bool", "", "false", null,
                                               false,
                                               "If true, force exit of previous launch without showing concurrent launch detected page.");
            AllSettings.Add(ForceExitConcurrentLaunchesSettingId, theSetting);
            AllAliases.Add(ForceExitConcurrentLaunchesSettingId, theSetting);
        }

        #region LaunchHistoryExpiration



        #region ShouldExpireLaunchHistory


        /// <summary>
        /// This boolean switch is read with bool.Parse, so the same accepted forms and wrapping
        /// apply as for the other boolean getters in this file.
        /// </summary>
        public virtual bool ShouldExpireLaunchHistory
        {
            get
            {
                var rawValue = InternalGetSettingById(ShouldExpireLaunchHistorySettingId, true);
                try
                {
                    // A value like "False" parses as false, while an empty or null value throws
                    // and is wrapped below.
                    return bool.Parse(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ShouldExpireLaunchHistory value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ShouldExpireLaunchHistorySettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region ExpireLaunchHistoryAfterDays


        /// <summary>
        /// Reads a day count through ParsePositiveInteger. With the "30" value from its definition,
        /// the getter returns 30.
        /// </summary>
        public virtual int ExpireLaunchHistoryAfterDays
        {
            get
            {
                var rawValue = InternalGetSettingById(ExpireLaunchHistoryAfterDaysSettingId, true);
                try
                {
                    // Zero or non-numeric text is handled by whatever ParsePositiveInteger throws,
                    // which the catch converts into a setting error.
                    return ParsePositiveInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ExpireLaunchHistoryAfterDays value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ExpireLaunchHistoryAfterDaysSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        /// <summary>
        /// Registers the two launch history expiration definitions, both at Tenant level, with the
        /// same create-then-add sequence as the other Initialize methods.
        /// </summary>
        private static void InitializeLaunchHistoryExpirationSettings()
        {
            // Its value "false" means that ShouldExpireLaunchHistory reads as false unless the
            // setting is changed.
            var theSetting = new SettingDefinition(ShouldExpireLaunchHistorySettingId, ConfigurationSettingsLevel.Tenant,
                                                   ConfigurationSettingPermission.Application, new LearningStandardValue[0], "bool", "", "false", null,
                                                   false,
                                                   "If true, purge old launch history entries when adding new ones. This can potentially save a lot of DBMS storage space.");
            AllSettings.Add(ShouldExpireLaunchHistorySettingId, theSetting);
            AllAliases.Add(ShouldExpireLaunchHistorySettingId, theSetting);
            // Tagged "positiveInt" like ConcurrentLaunchDetectionHistoryRows, so
            // ExpireLaunchHistoryAfterDays goes through the same parser.
            theSetting = new SettingDefinition(ExpireLaunchHistoryAfterDaysSettingId, ConfigurationSettingsLevel.Tenant,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "positiveInt", "", "30", null,
                                               false,
                                               "The minimum number of days that should pass before purging a launch history entry.");
            AllSettings.Add(ExpireLaunchHistoryAfterDaysSettingId, theSetting);
            AllAliases.Add(ExpireLaunchHistoryAfterDaysSettingId, theSetting);
        }

        #endregion

        #region XapiStatementPipe
        #region XapiStatementPipeEnabled

        /// <summary>
        /// Reads the switch for the statement pipe feature with bool.Parse. Its definition lists
        /// three older names, and each also resolves to this setting through AllAliases.
        /// </summary>
        public virtual bool XapiStatementPipeEnabled
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeEnabledSettingId, true);
                try
                {
                    return bool.Parse(rawValue);
                }
                catch (Exception exception)
                {
                    // This log text and those of the other statement pipe getters below use the
                    // "xAPIStatementPipe" spelling rather than the property name, so searches of
                    // the log should use that form.
                    Logger.Error($"Could not parse xAPIStatementPipeEnabled value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeEnabledSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region XapiStatementPipeSleepTimeMilliseconds


        /// <summary>
        /// Reads the idle sleep time in milliseconds through ParseNonNegativeInteger, matching the
        /// "nonNegativeInt" tag of its definition. The value "10000" gives 10 seconds.
        /// </summary>
        public virtual int XapiStatementPipeSleepTimeMilliseconds
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeSleepTimeMillisecondsSettingId, true);
                try
                {
                    // Negative or non-numeric text fails inside ParseNonNegativeInteger and is
                    // wrapped by the catch below.
                    return ParseNonNegativeInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeSleepTimeMilliseconds value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeSleepTimeMillisecondsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region XapiStatementPipeCooldownMilliseconds


        /// <summary>
        /// Reads the cooldown in milliseconds before an endpoint is polled again. The definition's
        /// "60000" is 60 seconds, six times the idle sleep value.
        /// </summary>
        public virtual int XapiStatementPipeCooldownMilliseconds
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeCooldownMillisecondsSettingId, true);
                try
                {
                    // Parsed the same way as the sleep time, so the same non-negative rule and
                    // wrapping apply.
                    return ParseNonNegativeInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeCooldownMilliseconds value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeCooldownMillisecondsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region XapiStatementPipeMaxBackoffHours


        /// <summary>
        /// Reads the cap, in hours, on the wait between retries after failures. Per its definition
        /// text, 0 removes the cap rather than meaning a zero-hour wait.
        /// </summary>
        public virtual int XapiStatementPipeMaxBackoffHours
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeMaxBackoffHoursSettingId, true);
                try
                {
                    // The value "24" from its definition makes the cap one day.
                    return ParseNonNegativeInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeMaxBackoffHours value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeMaxBackoffHoursSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region xAPIStatementPipeInactiveSourceMaxBackoffMilliseconds


        /// <summary>
        /// Unlike the other statement pipe numbers, this one is parsed with plain int.Parse, which
        /// accepts negative values. That lets the "-1" value of its "int" definition through, and
        /// per that definition's text a negative value means the cooldown setting is used instead.
        /// </summary>
        public virtual int XapiStatementPipeInactiveSourceMaxBackoffMilliseconds
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, true);
                try
                {
                    // int.Parse throws FormatException for non-numeric text and OverflowException
                    // for numbers outside the Int32 range, such as "2147483648". The catch below
                    // wraps both.
                    return int.Parse(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeInactiveSourceMaxBackoffMilliseconds value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region XapiStatementPipeBatchSize


        /// <summary>
        /// Gives the maximum number of statements sent at a time, read through
        /// ParsePositiveInteger. With the value "500", 1200 pending statements need at least three
        /// sends.
        /// </summary>
        public virtual int XapiStatementPipeBatchSize
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeBatchSizeSettingId, true);
                try
                {
                    // A zero batch size would send nothing, and the positive-integer parser is the
                    // check applied to it.
                    return ParsePositiveInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeBatchSize value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeBatchSizeSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region XapiStatementPipeWebTimeoutMilliseconds


        /// <summary>
        /// Gives the request timeout in milliseconds for calls to the LRS endpoints of a pipe, per
        /// its definition. The value "10000" is 10 seconds.
        /// </summary>
        public virtual int XapiStatementPipeWebTimeoutMilliseconds
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeWebTimeoutMillisecondsSettingId, true);
                try
                {
                    // Read as a non-negative integer like the other statement pipe timings.
                    return ParseNonNegativeInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeWebTimeoutMilliseconds value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeWebTimeoutMillisecondsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region XapiStatementPipeLockTimeSeconds


        /// <summary>
        /// Gives how long, in seconds, one machine may hold a pipe for exclusive use. The value
        /// "600" gives 10 minutes.
        /// </summary>
        public virtual int XapiStatementPipeLockTimeSeconds
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeLockTimeSecondsSettingId, true);
                try
                {
                    // Non-numeric or negative text is rejected by ParseNonNegativeInteger and
                    // wrapped below.
                    return ParseNonNegativeInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeLockTimeSeconds value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeLockTimeSecondsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region XapiStatementPipeMaxAttempts


        /// <summary>
        /// Gives the limit on consecutive failures, read as a non-negative integer. Per its
        /// definition text, retry waits soon reach the 24-hour cap, so the value "90" works out to
        /// roughly 90 days of retries.
        /// </summary>
        public virtual int XapiStatementPipeMaxAttempts
        {
            get
            {
                var rawValue = InternalGetSettingById(XapiStatementPipeMaxAttemptsSettingId, true);
                try
                {
                    // Same parser and wrapping as the other statement pipe counts.
                    return ParseNonNegativeInteger(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse xAPIStatementPipeMaxAttempts value: {rawValue}", exception);
                    throw new ConfigurationSettingException(XapiStatementPipeMaxAttemptsSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region StatementPipeDestinationFilter


        /// <summary>
        /// Returns the destination filter implementation as produced by ParseImplementation. The
        /// definition's value names DefaultStatementPipeDestinationFilter.
        /// </summary>
        public virtual string StatementPipeDestinationFilter
        {
            get
            {
                var rawValue = InternalGetSettingById(StatementPipeDestinationFilterSettingId, true);
                try
                {
                    // A value that ParseImplementation cannot accept is wrapped like every other
                    // setting error. The getter does not fall back to the default class.
                    return ParseImplementation(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse StatementPipeDestinationFilter value: {rawValue}", exception);
                    throw new ConfigurationSettingException(StatementPipeDestinationFilterSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        /// <summary>
        /// Registers the nine statement pipe definitions. All are System level except the cooldown,
        /// which is Tenant level. When a definition has alternate names, each one is written into
        /// AllAliases with the indexer after its id is added.
        /// </summary>
        private static void InitializexApiStatementPipeSettings()
        {
            // The alias list argument names three forms of this setting, and those same three
            // strings are then added to AllAliases one by one below.
            var theSetting = new SettingDefinition(XapiStatementPipeEnabledSettingId, ConfigurationSettingsLevel.System,
                                                   ConfigurationSettingPermission.Application, new LearningStandardValue[0], "bool",
                                                   "TinCanStatementForwardEnabled,xAPIStatementForwardingEnabled,XapiStatementPipeEnabled", "false", null,
                                                   false,
                                                   "If true, enable the statement pipe feature.");
            AllSettings.Add(XapiStatementPipeEnabledSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeEnabledSettingId, theSetting);
            // Each older name points at the same definition object as the id, so a lookup under
            // any of these names reaches this one setting.
            AllAliases["TinCanStatementForwardEnabled"] = theSetting;
            AllAliases["xAPIStatementForwardingEnabled"] = theSetting;
            AllAliases["XapiStatementPipeEnabled"] = theSetting;
            // Registered at System level with the value "10000", which
            // XapiStatementPipeSleepTimeMilliseconds returns unless the setting is changed.
            theSetting = new SettingDefinition(XapiStatementPipeSleepTimeMillisecondsSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt",
                                               "TinCanStatementForwardSleepTime,xAPIStatementForwardingSleepTimeMilliseconds,XapiStatementPipeSleepTimeMilliseconds",
                                               "10000", null, false,
                                               "When no pipes are ready to be processed, the statement pipe thread will sleep for this many milliseconds.");
            AllSettings.Add(XapiStatementPipeSleepTimeMillisecondsSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeSleepTimeMillisecondsSettingId, theSetting);
            AllAliases["TinCanStatementForwardSleepTime"] = theSetting;
            AllAliases["xAPIStatementForwardingSleepTimeMilliseconds"] = theSetting;
            AllAliases["XapiStatementPipeSleepTimeMilliseconds"] = theSetting;
            // This is the only Tenant-level definition among the statement pipe settings. Its
            // "60000" value is the wait the inactive source definition below refers to when that
            // setting is negative.
            theSetting = new SettingDefinition(XapiStatementPipeCooldownMillisecondsSettingId, ConfigurationSettingsLevel.Tenant,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt",
                                               "TinCanStatementForwardSleepTime,xAPIStatementForwardingCooldownMilliseconds,XapiStatementPipeCooldownMilliseconds",
                                               "60000", null, false,
                                               "The minimum amount of time, in milliseconds, that the statement pipe thread will wait to poll an endpoint for new statements after running out of new statements.");
            AllSettings.Add(XapiStatementPipeCooldownMillisecondsSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeCooldownMillisecondsSettingId, theSetting);
            AllAliases["TinCanStatementForwardSleepTime"] = theSetting;
            AllAliases["xAPIStatementForwardingCooldownMilliseconds"] = theSetting;
            AllAliases["XapiStatementPipeCooldownMilliseconds"] = theSetting;
            // The value "24" caps retry waits at one day. Per the description, 0 would remove the
            // cap.
            theSetting = new SettingDefinition(XapiStatementPipeMaxBackoffHoursSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt",
                                               "TinCanStatementForwardMaxBackoffHours,xAPIStatementForwardingMaxBackoffHours,XapiStatementPipeMaxBackoffHours",
                                               "24", null, false,
                                               "When piping statements, we may encounter an error when calling the API of either LRS. If we do, we retry after a set amount of time, that doubles with each successive failure. This value sets a maximum amount of time (in hours) we will wait between retries. If 0 is given, there is no maximum.");
            AllSettings.Add(XapiStatementPipeMaxBackoffHoursSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeMaxBackoffHoursSettingId, theSetting);
            AllAliases["TinCanStatementForwardMaxBackoffHours"] = theSetting;
            AllAliases["xAPIStatementForwardingMaxBackoffHours"] = theSetting;
            AllAliases["XapiStatementPipeMaxBackoffHours"] = theSetting;
            // Tagged "int" rather than "nonNegativeInt", which keeps the negative "-1" value
            // consistent with the getter's plain int.Parse. Its alias list holds just its own
            // name.
            theSetting = new SettingDefinition(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "int",
                                               "XapiStatementPipeInactiveSourceMaxBackoffMilliseconds",
                                               "-1", null, true,
                                               "When we poll the statement pipe source, we want to back off for an increasing amount each time we don't get new statements. This sets the maximum number of milliseconds the backoff can be extended until. If this value is a negative number (like the default of -1), we backoff for whatever time is in xAPIStatementPipeCooldownMilliseconds.");
            AllSettings.Add(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, theSetting);
            AllAliases["XapiStatementPipeInactiveSourceMaxBackoffMilliseconds"] = theSetting;
            // The value "500" is the per-send maximum the XapiStatementPipeBatchSize getter
            // returns when the setting is unchanged.
            theSetting = new SettingDefinition(XapiStatementPipeBatchSizeSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "positiveInt",
                                               "TinCanStatementForwardStmtBatchSize,xAPIStatementForwardingBatchSize,XapiStatementPipeBatchSize", "500",
                                               null, false,
                                               "The maximum number of statements that we will send at a time when using the statement pipe feature.");
            AllSettings.Add(XapiStatementPipeBatchSizeSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeBatchSizeSettingId, theSetting);
            AllAliases["TinCanStatementForwardStmtBatchSize"] = theSetting;
            AllAliases["xAPIStatementForwardingBatchSize"] = theSetting;
            AllAliases["XapiStatementPipeBatchSize"] = theSetting;
            // The value "10000" applies to both GET and POST requests to the LRS endpoints, per
            // the description.
            theSetting = new SettingDefinition(XapiStatementPipeWebTimeoutMillisecondsSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt",
                                               "TinCanStatementForwardWebTimeout,xAPIStatementForwardingWebTimeoutMilliseconds,XapiStatementPipeWebTimeoutMilliseconds",
                                               "10000", null, false,
                                               "The timeout, in milliseconds, we will use when sending GET and POST requests to the LRSes involved in a statement pipe. This number is set fairly high by default to accomodate batches involving many attachments.");
            AllSettings.Add(XapiStatementPipeWebTimeoutMillisecondsSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeWebTimeoutMillisecondsSettingId, theSetting);
            AllAliases["TinCanStatementForwardWebTimeout"] = theSetting;
            AllAliases["xAPIStatementForwardingWebTimeoutMilliseconds"] = theSetting;
            AllAliases["XapiStatementPipeWebTimeoutMilliseconds"] = theSetting;
            // The alias list has two names, the older "XapiStatementForwardingLockTimeSeconds" and
            // the current one, and both are added to AllAliases below.
            theSetting = new SettingDefinition(XapiStatementPipeLockTimeSecondsSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt",
                                               "XapiStatementForwardingLockTimeSeconds,XapiStatementPipeLockTimeSeconds", "600", null, false,
                                               "The amount of time, in seconds, a given machine can lock a statement pipe for exclusive use. This value should encompass the 'clock drift' between machines and any delays due to possible slow connections or failed timeouts.");
            AllSettings.Add(XapiStatementPipeLockTimeSecondsSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeLockTimeSecondsSettingId, theSetting);
            AllAliases["XapiStatementForwardingLockTimeSeconds"] = theSetting;
            AllAliases["XapiStatementPipeLockTimeSeconds"] = theSetting;
            // The value "90" sets the limit on consecutive failures. The description states that
            // saving the pipe configuration again resets the attempt count.
            theSetting = new SettingDefinition(XapiStatementPipeMaxAttemptsSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "nonNegativeInt",
                                               "XapiStatementPipeMaxAttempts", "90", null, false,
                                               "The maximum number of times a statement pipe can fail (in a row) before Engine stops trying. With default backoff settings, the time between attempts quickly approaches xAPIStatementPipeMaxBackoffHours. So with default settings, this is roughly the # of days Engine will try a failing pipe for. Saving the pipe configuration again (specifying either the source or target url) will reset the attempt count, and restart the pipe.");
            AllSettings.Add(XapiStatementPipeMaxAttemptsSettingId, theSetting);
            AllAliases.Add(XapiStatementPipeMaxAttemptsSettingId, theSetting);
            AllAliases["XapiStatementPipeMaxAttempts"] = theSetting;
            // The value is a fully qualified class name, which the StatementPipeDestinationFilter
            // getter passes to ParseImplementation. Per the description, a replacement class must
            // implement IStatementPipeDestinationFilter.
            theSetting = new SettingDefinition(StatementPipeDestinationFilterSettingId, ConfigurationSettingsLevel.System,
                                               ConfigurationSettingPermission.Application, new LearningStandardValue[0], "implementation", "", "TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe.DefaultStatementPipeDestinationFilter", null, true,
                                               "This determines the class used to filter statements to different destinations, allowing you to choose a statement's destination at runtime, not just with the statement pipe. This class will need to implement the IStatementPipeDestinationFilter interface. This class takes a list of statement objects and returns a list of StatementDestinationFilterResults, which consist of a list of the statement IDs and the destination that the corresponding statements should be sent to. The default implementation sends all statements to the destination(s) defined in the statement pipe(s).");
            AllSettings.Add(StatementPipeDestinationFilterSettingId, theSetting);
            AllAliases.Add(StatementPipeDestinationFilterSettingId, theSetting);
        }
        #endregion

        #region RemoteDeliverPageUrl


        /// <summary>
        /// Returns the stored text unchanged with no parsing, so any string is returned as is,
        /// including one that is not a well-formed URL.
        /// </summary>
        public virtual string RemoteDeliverPageUrl
        {
            get
            {
                var rawValue = InternalGetSettingById(RemoteDeliverPageUrlSettingId, true);
                try
                {
                    return rawValue;
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse RemoteDeliverPageUrl value: {rawValue}", exception);
                    throw new ConfigurationSettingException(RemoteDeliverPageUrlSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region RemoteDeliverPageUrlMap


        /// <summary>
        /// Splits the stored text with ParseDelimitedString, the same parser
        /// OfflineExporterFileTypeExclusions uses, and wraps any failure the same way.
        /// </summary>
        public virtual string[] RemoteDeliverPageUrlMap
        {
            get
            {
                var rawValue = InternalGetSettingById(RemoteDeliverPageUrlMapSettingId, true);
                try
                {
                    return ParseDelimitedString(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse RemoteDeliverPageUrlMap value: {rawValue}", exception);
                    throw new ConfigurationSettingException(RemoteDeliverPageUrlMapSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region LegacyPlayerCustomizationScriptUrl


        /// <summary>
        /// Returns the legacy player script URL exactly as stored, without validation.
        /// </summary>
        public virtual string LegacyPlayerCustomizationScriptUrl
        {
            get
            {
                var rawValue = InternalGetSettingById(LegacyPlayerCustomizationScriptUrlSettingId, true);
                try
                {
                    return rawValue;
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse LegacyPlayerCustomizationScriptUrl value: {rawValue}", exception);
                    throw new ConfigurationSettingException(LegacyPlayerCustomizationScriptUrlSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region LegacyPlayerCustomizationStylesheetUrl


        /// <summary>
        /// Returns the legacy player stylesheet URL exactly as stored, without parsing.
        /// </summary>
        public virtual string LegacyPlayerCustomizationStylesheetUrl
        {
            get
            {
                var rawValue = InternalGetSettingById(LegacyPlayerCustomizationStylesheetUrlSettingId, true);
                try
                {
                    return rawValue;
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse LegacyPlayerCustomizationStylesheetUrl value: {rawValue}", exception);
                    throw new ConfigurationSettingException(LegacyPlayerCustomizationStylesheetUrlSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region ModernPlayerCustomizationScriptUrl


        /// <summary>
        /// Returns the modern player script URL exactly as stored, without parsing.
        /// </summary>
        public virtual string ModernPlayerCustomizationScriptUrl
        {
            get
            {
                var rawValue = InternalGetSettingById(ModernPlayerCustomizationScriptUrlSettingId, true);
                try
                {
                    return rawValue;
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ModernPlayerCustomizationScriptUrl value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ModernPlayerCustomizationScriptUrlSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region ModernPlayerCustomizationStylesheetUrl


        /// <summary>
        /// Returns the modern player stylesheet URL exactly as stored, without parsing.
        /// </summary>
        public virtual string ModernPlayerCustomizationStylesheetUrl
        {
            get
            {
                var rawValue = InternalGetSettingById(ModernPlayerCustomizationStylesheetUrlSettingId, true);
                try
                {
                    return rawValue;
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ModernPlayerCustomizationStylesheetUrl value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ModernPlayerCustomizationStylesheetUrlSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
        #region ModernPlayerCustomizationLogo


        /// <summary>
        /// Returns the logo value as stored text. The getter does not check whether it is a URL, a
        /// path or something else.
        /// </summary>
        public virtual string ModernPlayerCustomizationLogo
        {
            get
            {
                var rawValue = InternalGetSettingById(ModernPlayerCustomizationLogoSettingId, true);
                try
                {
                    return rawValue;
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse ModernPlayerCustomizationLogo value: {rawValue}", exception);
                    throw new ConfigurationSettingException(ModernPlayerCustomizationLogoSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region PrivacyPolicyUrl


        /// <summary>
        /// Returns the privacy policy URL as stored, with no format check.
        /// </summary>
        public virtual string PrivacyPolicyUrl
        {
            get
            {
                var rawValue = InternalGetSettingById(PrivacyPolicyUrlSettingId, true);
                try
                {
                    return rawValue;
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse PrivacyPolicyUrl value: {rawValue}", exception);
                    throw new ConfigurationSettingException(PrivacyPolicyUrlSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }

        #endregion

        #region IntermediatePageLoadAtStart


        /// <summary>
        /// This boolean flag is parsed with bool.Parse. Like the other boolean getters here, only
        /// case-insensitive "true" or "false" parse, and anything else is wrapped in a
        /// ConfigurationSettingException.
        /// </summary>
        public virtual bool IntermediatePageLoadAtStart
        {
            get
            {
                var rawValue = InternalGetSettingById(IntermediatePageLoadAtStartSettingId, true);
                try
                {
                    // For example, "True" yields true, while "0" throws FormatException and ends
                    // in the catch below.
                    return bool.Parse(rawValue);
                }
                catch (Exception exception)
                {
                    Logger.Error($"Could not parse IntermediatePageLoadAtStart value: {rawValue}", exception);
                    throw new ConfigurationSettingException(IntermediatePageLoadAtStartSettingId, rawValue, "The value is not valid", exception);
                }
            }
        }
        #endregion
    }
}
