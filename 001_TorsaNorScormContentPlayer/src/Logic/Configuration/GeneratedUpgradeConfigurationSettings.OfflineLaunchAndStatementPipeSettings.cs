/*
 * Presents configuration values for offline course export, concurrent launch detection, launch
 * history expiry, xAPI statement piping and remote deliver pages as typed properties, and
 * registers the matching setting definitions in the shared AllSettings and AllAliases tables. Each
 * getter reads the raw stored string with InternalGetSettingById and converts it with a parser
 * that matches the type name in its definition. On any failure the getter logs the raw text and
 * throws a ConfigurationSettingException that carries the setting id, that text and the original
 * exception. Each setter serializes the value, passes it through ValidateSetting and only then
 * writes it to writeableStore. The static Initialize methods create one SettingDefinition per
 * property and also register the older alias names, so a setting can be looked up by any of them.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration 
{
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        #region Property OfflineContentPathAcceptedRegex

        /// <summary>
        /// This regex will be used to check the pathToContent parameter when exporting an offline course. If the pathToContent matches this regex, then the offline course will be exported, otherwise the export will throw an exception. By default this setting will deny all paths so is required if the pathToContent param is to be used. Note: 'AllowedRequests' must also be set to include 'OFFLINE_SERVICES' to allow exporting courses for offline use.
        /// </summary>
        public virtual string OfflineContentPathAcceptedRegex
        {
            // No parser runs for this setting, because its definition has the plain type name
            // string. The stored text comes back exactly as held, so the pattern is not compiled
            // or checked here.
            get
            {
                // Every getter in this file passes true as the second argument. Whatever that flag
                // controls is decided inside InternalGetSettingById, so any change to its meaning
                // affects all of these properties at once.
                string settingValue = InternalGetSettingById(OfflineContentPathAcceptedRegexSettingId, true);
                try
                {
                    return settingValue;
                }
                catch (Exception e)
                {
                    // The raw value goes into the log before it is wrapped. The log therefore
                    // holds the exact text that was read, while the caller gets a
                    // ConfigurationSettingException with the id, the value and the inner
                    // exception.
                    Logger.Error("Could not parse OfflineContentPathAcceptedRegex value: " + settingValue, e);
                    throw new ConfigurationSettingException(OfflineContentPathAcceptedRegexSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // The setter works in a fixed order: serialize to the stored string form, validate
            // that string against the setting id, then write. Put comes last, so if
            // ValidateSetting throws, the store keeps its previous value.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(OfflineContentPathAcceptedRegexSettingId, serializedValue);
                writeableStore.Put(OfflineContentPathAcceptedRegexSettingId, serializedValue);
            }
        }

        #endregion Property OfflineContentPathAcceptedRegex

        #region Property OfflinePathToContentRoot

        /// <summary>
        /// Path to the directory or file store that is the root of where offline package content can be found.
        /// </summary>
        public virtual string OfflinePathToContentRoot
        {
            // ParseFileStore turns the stored text into the returned string. It matches the
            // fileStore type name that InitializeOfflineSettings gives this setting, so the parser
            // and the type name must change together.
            get
            {
                string settingValue = InternalGetSettingById(OfflinePathToContentRootSettingId, true);
                try
                {
                    return ParseFileStore(settingValue);
                }
                catch (Exception e)
                {
                    // A parse failure from ParseFileStore lands here, whatever its exception type.
                    // The catch takes any Exception, so callers only ever see
                    // ConfigurationSettingException.
                    Logger.Error("Could not parse OfflinePathToContentRoot value: " + settingValue, e);
                    throw new ConfigurationSettingException(OfflinePathToContentRootSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // The path goes through SerializeObject like the other scalar settings.
            // ValidateSetting and the store therefore receive the serialized form, not the raw
            // string passed in.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(OfflinePathToContentRootSettingId, serializedValue);
                writeableStore.Put(OfflinePathToContentRootSettingId, serializedValue);
            }
        }

        #endregion Property OfflinePathToContentRoot

        #region Property OfflineZipOutputLocation

        /// <summary>
        /// The path to the directory or file store (see file stores) where offline zip files should be placed.
        /// </summary>
        public virtual string OfflineZipOutputLocation
        {
            // This getter uses the same ParseFileStore conversion as the content root. The two
            // differ only in their definitions, where this one passes null in place of a linked
            // setting id.
            get
            {
                string settingValue = InternalGetSettingById(OfflineZipOutputLocationSettingId, true);
                try
                {
                    return ParseFileStore(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse OfflineZipOutputLocation value: " + settingValue, e);
                    throw new ConfigurationSettingException(OfflineZipOutputLocationSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // Validation runs before the write, as in every setter here. A rejected output
            // location never reaches writeableStore.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(OfflineZipOutputLocationSettingId, serializedValue);
                writeableStore.Put(OfflineZipOutputLocationSettingId, serializedValue);
            }
        }

        #endregion Property OfflineZipOutputLocation

        #region Property FilePathToEngineRoot

        /// <summary>
        /// The directory that holds the Engine application; used to copy scripts and necessary files to exported offline courses.
        /// </summary>
        public virtual string FilePathToEngineRoot
        {
            // ParseDirectory is used here rather than ParseFileStore. This matches the directory
            // type name in the definition, which sets this setting apart from the two fileStore
            // settings above.
            get
            {
                string settingValue = InternalGetSettingById(FilePathToEngineRootSettingId, true);
                try
                {
                    return ParseDirectory(settingValue);
                }
                catch (Exception e)
                {
                    // An error here concerns the engine root, which the description ties to
                    // copying files into exported offline courses. The wrapped exception names
                    // FilePathToEngineRootSettingId, not any of the offline export settings.
                    Logger.Error("Could not parse FilePathToEngineRoot value: " + settingValue, e);
                    throw new ConfigurationSettingException(FilePathToEngineRootSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(FilePathToEngineRootSettingId, serializedValue);
                writeableStore.Put(FilePathToEngineRootSettingId, serializedValue);
            }
        }

        #endregion Property FilePathToEngineRoot

        #region Property OfflineExporterFileTypeExclusions

        /// <summary>
        /// A comma-delimited list of file extensions to exclude from courses exported for offline viewing.
        /// </summary>
        public virtual string[] OfflineExporterFileTypeExclusions
        {
            // The setting is held as one delimited string and returned as a string array. The
            // ParseDelimitedString call below does the split.
            get
            {
                string settingValue = InternalGetSettingById(OfflineExporterFileTypeExclusionsSettingId, true);
                try
                {
                    // ParseDelimitedString matches the delimitedString type name in this setting's
                    // definition. Whatever separator it splits on must be the one
                    // SerializeAsDelimitedString writes in the setter, or values will not
                    // round-trip.
                    return ParseDelimitedString(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse OfflineExporterFileTypeExclusions value: " + settingValue, e);
                    throw new ConfigurationSettingException(OfflineExporterFileTypeExclusionsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                // Array-valued settings use SerializeAsDelimitedString instead of SerializeObject.
                // This yields the single string that ParseDelimitedString reads back, so the two
                // calls must stay paired.
                string serializedValue = SerializeAsDelimitedString(value);
                ValidateSetting(OfflineExporterFileTypeExclusionsSettingId, serializedValue);
                writeableStore.Put(OfflineExporterFileTypeExclusionsSettingId, serializedValue);
            }
        }

        #endregion Property OfflineExporterFileTypeExclusions

        /// <summary>
        /// Builds one definition per offline export setting and adds each under its own id to both
        /// AllSettings and AllAliases. The constructor arguments are positional: id, level,
        /// permission, an empty LearningStandardValue array, the type name that pairs with the
        /// getter's parser, a comma-separated alias list, a default value, an optional linked
        /// setting id, a flag, and the description text.
        /// </summary>
        private static void InitializeOfflineSettings()
        {
            // The regex setting is Tenant level with Server permission. Its type name is string,
            // which is why its getter returns the text without parsing it.
            SettingDefinition OfflineContentPathAcceptedRegex = new SettingDefinition(OfflineContentPathAcceptedRegexSettingId,
                                                           ConfigurationSettingsLevel.Tenant,
                                                           ConfigurationSettingPermission.Server,
                                                           new LearningStandardValue[0],
                                                           "string",
                                                           "",
                                                           "",
                                                           null,
                                                           false,
                                                           @"This regex will be used to check the pathToContent parameter when exporting an offline course. If the pathToContent matches this regex, then the offline course will be exported, otherwise the export will throw an exception. By default this setting will deny all paths so is required if the pathToContent param is to be used. Note: 'AllowedRequests' must also be set to include 'OFFLINE_SERVICES' to allow exporting courses for offline use."
                                                           );
            // Both tables get the same definition object under the canonical id. Extra alias
            // names, where a setting has them, are added afterwards with indexer assignment.
            AllSettings.Add(OfflineContentPathAcceptedRegexSettingId, OfflineContentPathAcceptedRegex);
            AllAliases.Add(OfflineContentPathAcceptedRegexSettingId, OfflineContentPathAcceptedRegex);
            // The eighth argument names FilePathToContentRootSettingId, linking this definition to
            // that other setting. The zip output definition below passes null in the same
            // position.
            SettingDefinition OfflinePathToContentRoot = new SettingDefinition(OfflinePathToContentRootSettingId,
                                                           ConfigurationSettingsLevel.Tenant,
                                                           ConfigurationSettingPermission.Server,
                                                           new LearningStandardValue[0],
                                                           "fileStore",
                                                           "",
                                                           null,
                                                           FilePathToContentRootSettingId,
                                                           false,
                                                           @"Path to the directory or file store that is the root of where offline package content can be found."
                                                           );
            AllSettings.Add(OfflinePathToContentRootSettingId, OfflinePathToContentRoot);
            AllAliases.Add(OfflinePathToContentRootSettingId, OfflinePathToContentRoot);
            // This is Tenant level with Server permission and type fileStore, matching the
            // ParseFileStore call in the OfflineZipOutputLocation getter.
            SettingDefinition OfflineZipOutputLocation = new SettingDefinition(OfflineZipOutputLocationSettingId,
                                                           ConfigurationSettingsLevel.Tenant,
                                                           ConfigurationSettingPermission.Server,
                                                           new LearningStandardValue[0],
                                                           "fileStore",
                                                           "",
                                                           null,
                                                           null,
                                                           false,
                                                           @"The path to the directory or file store (see file stores) where offline zip files should be placed."
                                                           );
            AllSettings.Add(OfflineZipOutputLocationSettingId, OfflineZipOutputLocation);
            AllAliases.Add(OfflineZipOutputLocationSettingId, OfflineZipOutputLocation);
            // Unlike the other offline settings, this one is Base level and has type directory. It
            // lists ScormEngineFilesystemRoot as its alias and passes true as the flag.
            SettingDefinition FilePathToEngineRoot = new SettingDefinition(FilePathToEngineRootSettingId,
                                                           ConfigurationSettingsLevel.Base,
                                                           ConfigurationSettingPermission.Server,
                                                           new LearningStandardValue[0],
                                                           "directory",
                                                           "ScormEngineFilesystemRoot",
                                                           null,
                                                           null,
                                                           true,
                                                           @"The directory that holds the Engine application; used to copy scripts and necessary files to exported offline courses."
                                                           );
            AllSettings.Add(FilePathToEngineRootSettingId, FilePathToEngineRoot);
            AllAliases.Add(FilePathToEngineRootSettingId, FilePathToEngineRoot);
            // The alias named in the definition is added to AllAliases by a separate line, here
            // and in every later method. Indexer assignment places it under that key even if the
            // key is already present.
            AllAliases["ScormEngineFilesystemRoot"] = FilePathToEngineRoot;
            // This definition uses type delimitedString, matching ParseDelimitedString in the
            // getter, and passes true as the flag, unlike the other Tenant-level offline settings.
            SettingDefinition OfflineExporterFileTypeExclusions = new SettingDefinition(OfflineExporterFileTypeExclusionsSettingId,
                                                           ConfigurationSettingsLevel.Tenant,
                                                           ConfigurationSettingPermission.Server,
                                                           new LearningStandardValue[0],
                                                           "delimitedString",
                                                           "",
                                                           "",
                                                           null,
                                                           true,
                                                           @"A comma-delimited list of file extensions to exclude from courses exported for offline viewing."
                                                           );
            AllSettings.Add(OfflineExporterFileTypeExclusionsSettingId, OfflineExporterFileTypeExclusions);
            AllAliases.Add(OfflineExporterFileTypeExclusionsSettingId, OfflineExporterFileTypeExclusions);
        }



        #region Property ConcurrentLaunchDetectionEnabled

        /// <summary>
        /// Enable or disable concurrent launch detection.
        /// </summary>
        public virtual bool ConcurrentLaunchDetectionEnabled
        {
            // Boolean.Parse accepts true or false in any letter case, with surrounding whitespace
            // allowed. Text such as 1 or yes throws FormatException and null throws
            // ArgumentNullException, and the catch below turns either into a
            // ConfigurationSettingException.
            get
            {
                string settingValue = InternalGetSettingById(ConcurrentLaunchDetectionEnabledSettingId, true);
                try
                {
                    return Boolean.Parse(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ConcurrentLaunchDetectionEnabled value: " + settingValue, e);
                    throw new ConfigurationSettingException(ConcurrentLaunchDetectionEnabledSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // For a bool, SerializeObject produces the stored string that ValidateSetting checks.
            // The getter's Boolean.Parse must be able to read whatever form that call writes.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(ConcurrentLaunchDetectionEnabledSettingId, serializedValue);
                writeableStore.Put(ConcurrentLaunchDetectionEnabledSettingId, serializedValue);
            }
        }

        #endregion Property ConcurrentLaunchDetectionEnabled

        #region Property ConcurrentLaunchDetectionHistoryRows

        /// <summary>
        /// The number of launch history entries to load when detecting concurrent launches.
        /// </summary>
        public virtual int ConcurrentLaunchDetectionHistoryRows
        {
            // ParsePositiveInteger pairs with the positiveInt type name in this setting's
            // definition. The definition's default of 5 is the number of history rows loaded.
            get
            {
                string settingValue = InternalGetSettingById(ConcurrentLaunchDetectionHistoryRowsSettingId, true);
                try
                {
                    return ParsePositiveInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ConcurrentLaunchDetectionHistoryRows value: " + settingValue, e);
                    throw new ConfigurationSettingException(ConcurrentLaunchDetectionHistoryRowsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // The int is serialized and validated under the positiveInt definition before it is
            // stored. A rejected value leaves the earlier row count in place.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(ConcurrentLaunchDetectionHistoryRowsSettingId, serializedValue);
                writeableStore.Put(ConcurrentLaunchDetectionHistoryRowsSettingId, serializedValue);
            }
        }

        #endregion Property ConcurrentLaunchDetectionHistoryRows

        #region Property ForceExitConcurrentLaunches

        /// <summary>
        /// If true, force exit of previous launch without showing concurrent launch detected page.
        /// </summary>
        public virtual bool ForceExitConcurrentLaunches
        {
            // This is a plain boolean read through Boolean.Parse, with a default of false in its
            // definition. The same parse rules and failure path apply as for
            // ConcurrentLaunchDetectionEnabled.
            get
            {
                string settingValue = InternalGetSettingById(ForceExitConcurrentLaunchesSettingId, true);
                try
                {
                    return Boolean.Parse(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ForceExitConcurrentLaunches value: " + settingValue, e);
                    throw new ConfigurationSettingException(ForceExitConcurrentLaunchesSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(ForceExitConcurrentLaunchesSettingId, serializedValue);
                writeableStore.Put(ForceExitConcurrentLaunchesSettingId, serializedValue);
            }
        }

        #endregion Property ForceExitConcurrentLaunches

        /// <summary>
        /// Registers the three concurrent launch settings. All three are Registration level with
        /// Application permission, and none adds alias names beyond its own id.
        /// </summary>
        private static void InitializeConcurrentLaunchSettings()
        {
            // The default here is true, so detection is on unless a stored value says otherwise.
            // The type name bool pairs with Boolean.Parse in the getter.
            SettingDefinition ConcurrentLaunchDetectionEnabled = new SettingDefinition(ConcurrentLaunchDetectionEnabledSettingId,
                                                           ConfigurationSettingsLevel.Registration,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "bool",
                                                           "",
                                                           "true",
                                                           null,
                                                           false,
                                                           @"Enable or disable concurrent launch detection."
                                                           );
            AllSettings.Add(ConcurrentLaunchDetectionEnabledSettingId, ConcurrentLaunchDetectionEnabled);
            AllAliases.Add(ConcurrentLaunchDetectionEnabledSettingId, ConcurrentLaunchDetectionEnabled);
            // The default is 5 and the type name is positiveInt, matching ParsePositiveInteger in
            // the getter.
            SettingDefinition ConcurrentLaunchDetectionHistoryRows = new SettingDefinition(ConcurrentLaunchDetectionHistoryRowsSettingId,
                                                           ConfigurationSettingsLevel.Registration,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "positiveInt",
                                                           "",
                                                           "5",
                                                           null,
                                                           false,
                                                           @"The number of launch history entries to load when detecting concurrent launches."
                                                           );
            AllSettings.Add(ConcurrentLaunchDetectionHistoryRowsSettingId, ConcurrentLaunchDetectionHistoryRows);
            AllAliases.Add(ConcurrentLaunchDetectionHistoryRowsSettingId, ConcurrentLaunchDetectionHistoryRows);
            // The default is false, so without an override the previous launch is not forced to
            // exit.
            SettingDefinition ForceExitConcurrentLaunches = new SettingDefinition(ForceExitConcurrentLaunchesSettingId,
                                                           ConfigurationSettingsLevel.Registration,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "bool",
                                                           "",
                                                           "false",
                                                           null,
                                                           false,
                                                           @"If true, force exit of previous launch without showing concurrent launch detected page."
                                                           );
            AllSettings.Add(ForceExitConcurrentLaunchesSettingId, ForceExitConcurrentLaunches);
            AllAliases.Add(ForceExitConcurrentLaunchesSettingId, ForceExitConcurrentLaunches);
        }
        #region Property ShouldExpireLaunchHistory

        /// <summary>
        /// If true, purge old launch history entries when adding new ones. This can potentially save a lot of DBMS storage space.
        /// </summary>
        public virtual bool ShouldExpireLaunchHistory
        {
            // This flag pairs with ExpireLaunchHistoryAfterDays, which sets the age threshold used
            // when purging. It is read with Boolean.Parse and follows the same failure path as the
            // other boolean settings.
            get
            {
                string settingValue = InternalGetSettingById(ShouldExpireLaunchHistorySettingId, true);
                try
                {
                    return Boolean.Parse(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ShouldExpireLaunchHistory value: " + settingValue, e);
                    throw new ConfigurationSettingException(ShouldExpireLaunchHistorySettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(ShouldExpireLaunchHistorySettingId, serializedValue);
                writeableStore.Put(ShouldExpireLaunchHistorySettingId, serializedValue);
            }
        }

        #endregion Property ShouldExpireLaunchHistory

        #region Property ExpireLaunchHistoryAfterDays

        /// <summary>
        /// The minimum number of days that should pass before purging a launch history entry.
        /// </summary>
        public virtual int ExpireLaunchHistoryAfterDays
        {
            // ParsePositiveInteger matches the positiveInt type name in this setting's definition.
            // The definition default is 30 days.
            get
            {
                string settingValue = InternalGetSettingById(ExpireLaunchHistoryAfterDaysSettingId, true);
                try
                {
                    return ParsePositiveInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse ExpireLaunchHistoryAfterDays value: " + settingValue, e);
                    throw new ConfigurationSettingException(ExpireLaunchHistoryAfterDaysSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // The day count is validated before the write. With positiveInt as its type,
            // ValidateSetting is the step between the caller and the store.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(ExpireLaunchHistoryAfterDaysSettingId, serializedValue);
                writeableStore.Put(ExpireLaunchHistoryAfterDaysSettingId, serializedValue);
            }
        }

        #endregion Property ExpireLaunchHistoryAfterDays

        /// <summary>
        /// Registers the two launch history expiry settings. Both are Tenant level with Application
        /// permission, where the concurrent launch settings are Registration level.
        /// </summary>
        private static void InitializeLaunchHistoryExpirationSettings()
        {
            SettingDefinition ShouldExpireLaunchHistory = new SettingDefinition(ShouldExpireLaunchHistorySettingId,
                                                           ConfigurationSettingsLevel.Tenant,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "bool",
                                                           "",
                                                           "false",
                                                           null,
                                                           false,
                                                           @"If true, purge old launch history entries when adding new ones. This can potentially save a lot of DBMS storage space."
                                                           );
            AllSettings.Add(ShouldExpireLaunchHistorySettingId, ShouldExpireLaunchHistory);
            AllAliases.Add(ShouldExpireLaunchHistorySettingId, ShouldExpireLaunchHistory);
            // The default is 30 and the type is positiveInt, paired with ParsePositiveInteger in
            // the getter.
            SettingDefinition ExpireLaunchHistoryAfterDays = new SettingDefinition(ExpireLaunchHistoryAfterDaysSettingId,
                                                           ConfigurationSettingsLevel.Tenant,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "positiveInt",
                                                           "",
                                                           "30",
                                                           null,
                                                           false,
                                                           @"The minimum number of days that should pass before purging a launch history entry."
                                                           );
            AllSettings.Add(ExpireLaunchHistoryAfterDaysSettingId, ExpireLaunchHistoryAfterDays);
            AllAliases.Add(ExpireLaunchHistoryAfterDaysSettingId, ExpireLaunchHistoryAfterDays);
        }
        #region Property XapiStatementPipeEnabled

        /// <summary>
        /// If true, enable the statement pipe feature.
        /// </summary>
        public virtual bool XapiStatementPipeEnabled
        {
            // This boolean turns the statement pipe feature on or off. It is read with
            // Boolean.Parse, so only true or false text in any letter case is accepted.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeEnabledSettingId, true);
                try
                {
                    return Boolean.Parse(settingValue);
                }
                catch (Exception e)
                {
                    // From here down, the statement pipe getters log under an xAPI-prefixed
                    // spelling that differs from the property names. A case-sensitive log search
                    // for the property name will not find these messages.
                    Logger.Error("Could not parse xAPIStatementPipeEnabled value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeEnabledSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeEnabledSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeEnabledSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeEnabled

        #region Property XapiStatementPipeSleepTimeMilliseconds

        /// <summary>
        /// When no pipes are ready to be processed, the statement pipe thread will sleep for this many milliseconds.
        /// </summary>
        public virtual int XapiStatementPipeSleepTimeMilliseconds
        {
            // ParseNonNegativeInteger admits 0. The definition default is 10000 milliseconds,
            // which is 10 seconds of sleep when no pipe is ready.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeSleepTimeMillisecondsSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeSleepTimeMilliseconds value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeSleepTimeMillisecondsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeSleepTimeMillisecondsSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeSleepTimeMillisecondsSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeSleepTimeMilliseconds

        #region Property XapiStatementPipeCooldownMilliseconds

        /// <summary>
        /// The minimum amount of time, in milliseconds, that the statement pipe thread will wait to poll an endpoint for new statements after running out of new statements.
        /// </summary>
        public virtual int XapiStatementPipeCooldownMilliseconds
        {
            // This is also parsed as non-negative. The default of 60000 milliseconds means at
            // least one minute before an endpoint that ran out of statements is polled again.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeCooldownMillisecondsSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeCooldownMilliseconds value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeCooldownMillisecondsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeCooldownMillisecondsSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeCooldownMillisecondsSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeCooldownMilliseconds

        #region Property XapiStatementPipeMaxBackoffHours

        /// <summary>
        /// When piping statements, we may encounter an error when calling the API of either LRS. If we do, we retry after a set amount of time, that doubles with each successive failure. This value sets a maximum amount of time (in hours) we will wait between retries. If 0 is given, there is no maximum.
        /// </summary>
        public virtual int XapiStatementPipeMaxBackoffHours
        {
            // Being non-negative, this accepts 0, which the description treats as no maximum. The
            // default of 24 hours is 86,400 seconds between retries at most.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeMaxBackoffHoursSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeMaxBackoffHours value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeMaxBackoffHoursSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeMaxBackoffHoursSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeMaxBackoffHoursSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeMaxBackoffHours

        #region Property XapiStatementPipeInactiveSourceMaxBackoffMilliseconds

        /// <summary>
        /// When we poll the statement pipe source, we want to back off for an increasing amount each time we don't get new statements. This sets the maximum number of milliseconds the backoff can be extended until. If this value is a negative number (like the default of -1), we backoff for whatever time is in xAPIStatementPipeCooldownMilliseconds.
        /// </summary>
        public virtual int XapiStatementPipeInactiveSourceMaxBackoffMilliseconds
        {
            // This is the only integer getter in this file that uses int.Parse instead of a
            // range-checking parser, so negative values such as the default of -1 are accepted.
            // Text outside the Int32 range, such as 3000000000, throws OverflowException, which is
            // wrapped below like any other failure.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, true);
                try
                {
                    return int.Parse(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeInactiveSourceMaxBackoffMilliseconds value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // The int goes through SerializeObject and then validation against the definition,
            // whose type name is plain int rather than nonNegativeInt.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeInactiveSourceMaxBackoffMilliseconds

        #region Property XapiStatementPipeBatchSize

        /// <summary>
        /// The maximum number of statements that we will send at a time when using the statement pipe feature.
        /// </summary>
        public virtual int XapiStatementPipeBatchSize
        {
            // ParsePositiveInteger matches the positiveInt type name here. The definition's
            // default batch size is 500 statements.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeBatchSizeSettingId, true);
                try
                {
                    return ParsePositiveInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeBatchSize value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeBatchSizeSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeBatchSizeSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeBatchSizeSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeBatchSize

        #region Property XapiStatementPipeWebTimeoutMilliseconds

        /// <summary>
        /// The timeout, in milliseconds, we will use when sending GET and POST requests to the LRSes involved in a statement pipe. This number is set fairly high by default to accomodate batches involving many attachments.
        /// </summary>
        public virtual int XapiStatementPipeWebTimeoutMilliseconds
        {
            // This is read as non-negative. The default of 10000 milliseconds gives a 10-second
            // limit on each GET or POST to an LRS.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeWebTimeoutMillisecondsSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeWebTimeoutMilliseconds value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeWebTimeoutMillisecondsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeWebTimeoutMillisecondsSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeWebTimeoutMillisecondsSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeWebTimeoutMilliseconds

        #region Property XapiStatementPipeLockTimeSeconds

        /// <summary>
        /// The amount of time, in seconds, a given machine can lock a statement pipe for exclusive use. This value should encompass the 'clock drift' between machines and any delays due to possible slow connections or failed timeouts.
        /// </summary>
        public virtual int XapiStatementPipeLockTimeSeconds
        {
            // This is read as non-negative. The default of 600 seconds lets one machine hold a
            // pipe lock for 10 minutes.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeLockTimeSecondsSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeLockTimeSeconds value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeLockTimeSecondsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeLockTimeSecondsSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeLockTimeSecondsSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeLockTimeSeconds

        #region Property XapiStatementPipeMaxAttempts

        /// <summary>
        /// The maximum number of times a statement pipe can fail (in a row) before Engine stops trying. With default backoff settings, the time between attempts quickly approaches xAPIStatementPipeMaxBackoffHours. So with default settings, this is roughly the # of days Engine will try a failing pipe for. Saving the pipe configuration again (specifying either the source or target url) will reset the attempt count, and restart the pipe.
        /// </summary>
        public virtual int XapiStatementPipeMaxAttempts
        {
            // This is read as non-negative, with a default of 90 attempts in its definition.
            get
            {
                string settingValue = InternalGetSettingById(XapiStatementPipeMaxAttemptsSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse xAPIStatementPipeMaxAttempts value: " + settingValue, e);
                    throw new ConfigurationSettingException(XapiStatementPipeMaxAttemptsSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(XapiStatementPipeMaxAttemptsSettingId, serializedValue);
                writeableStore.Put(XapiStatementPipeMaxAttemptsSettingId, serializedValue);
            }
        }

        #endregion Property XapiStatementPipeMaxAttempts

        #region Property StatementPipeDestinationFilter

        /// <summary>
        /// This determines the class used to filter statements to different destinations, allowing you to choose a statement's destination at runtime, not just with the statement pipe. This class will need to implement the IStatementPipeDestinationFilter interface. This class takes a list of statement objects and returns a list of StatementDestinationFilterResults, which consist of a list of the statement IDs and the destination that the corresponding statements should be sent to. The default implementation sends all statements to the destination(s) defined in the statement pipe(s).
        /// </summary>
        public virtual string StatementPipeDestinationFilter
        {
            // ParseImplementation matches the implementation type name in the definition and
            // returns a string, not an object. The default is the fully qualified name of
            // DefaultStatementPipeDestinationFilter.
            get
            {
                string settingValue = InternalGetSettingById(StatementPipeDestinationFilterSettingId, true);
                try
                {
                    return ParseImplementation(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse StatementPipeDestinationFilter value: " + settingValue, e);
                    throw new ConfigurationSettingException(StatementPipeDestinationFilterSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            // The class name is serialized and validated like any scalar setting before it is
            // stored.
            set
            {
                string serializedValue = SerializeObject(value);
                ValidateSetting(StatementPipeDestinationFilterSettingId, serializedValue);
                writeableStore.Put(StatementPipeDestinationFilterSettingId, serializedValue);
            }
        }

        #endregion Property StatementPipeDestinationFilter

        /// <summary>
        /// Registers the statement pipe settings. All use Application permission, and all but the
        /// cooldown setting are System level. Most list older names in their alias strings, and
        /// each listed name is then added to AllAliases one by one.
        /// </summary>
        private static void InitializexApiStatementPipeSettings()
        {
            // The alias list holds two older names plus XapiStatementPipeEnabled itself. The three
            // indexer lines after the Add calls add each of them.
            SettingDefinition XapiStatementPipeEnabled = new SettingDefinition(XapiStatementPipeEnabledSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "bool",
                                                           "TinCanStatementForwardEnabled,xAPIStatementForwardingEnabled,XapiStatementPipeEnabled",
                                                           "false",
                                                           null,
                                                           false,
                                                           @"If true, enable the statement pipe feature."
                                                           );
            AllSettings.Add(XapiStatementPipeEnabledSettingId, XapiStatementPipeEnabled);
            AllAliases.Add(XapiStatementPipeEnabledSettingId, XapiStatementPipeEnabled);
            // Indexer assignment is used for alias names, so a name that is already a key is
            // replaced rather than added a second time.
            AllAliases["TinCanStatementForwardEnabled"] = XapiStatementPipeEnabled;
            AllAliases["xAPIStatementForwardingEnabled"] = XapiStatementPipeEnabled;
            AllAliases["XapiStatementPipeEnabled"] = XapiStatementPipeEnabled;
            // This is System level with type nonNegativeInt and a default of 10000. Its alias list
            // begins with TinCanStatementForwardSleepTime.
            SettingDefinition XapiStatementPipeSleepTimeMilliseconds = new SettingDefinition(XapiStatementPipeSleepTimeMillisecondsSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "nonNegativeInt",
                                                           "TinCanStatementForwardSleepTime,xAPIStatementForwardingSleepTimeMilliseconds,XapiStatementPipeSleepTimeMilliseconds",
                                                           "10000",
                                                           null,
                                                           false,
                                                           @"When no pipes are ready to be processed, the statement pipe thread will sleep for this many milliseconds."
                                                           );
            AllSettings.Add(XapiStatementPipeSleepTimeMillisecondsSettingId, XapiStatementPipeSleepTimeMilliseconds);
            AllAliases.Add(XapiStatementPipeSleepTimeMillisecondsSettingId, XapiStatementPipeSleepTimeMilliseconds);
            // This maps TinCanStatementForwardSleepTime to the sleep-time definition. The cooldown
            // block below assigns the same key again.
            AllAliases["TinCanStatementForwardSleepTime"] = XapiStatementPipeSleepTimeMilliseconds;
            AllAliases["xAPIStatementForwardingSleepTimeMilliseconds"] = XapiStatementPipeSleepTimeMilliseconds;
            AllAliases["XapiStatementPipeSleepTimeMilliseconds"] = XapiStatementPipeSleepTimeMilliseconds;
            // The cooldown is the one Tenant-level setting in this group. Its alias list also
            // starts with TinCanStatementForwardSleepTime.
            SettingDefinition XapiStatementPipeCooldownMilliseconds = new SettingDefinition(XapiStatementPipeCooldownMillisecondsSettingId,
                                                           ConfigurationSettingsLevel.Tenant,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "nonNegativeInt",
                                                           "TinCanStatementForwardSleepTime,xAPIStatementForwardingCooldownMilliseconds,XapiStatementPipeCooldownMilliseconds",
                                                           "60000",
                                                           null,
                                                           false,
                                                           @"The minimum amount of time, in milliseconds, that the statement pipe thread will wait to poll an endpoint for new statements after running out of new statements."
                                                           );
            AllSettings.Add(XapiStatementPipeCooldownMillisecondsSettingId, XapiStatementPipeCooldownMilliseconds);
            AllAliases.Add(XapiStatementPipeCooldownMillisecondsSettingId, XapiStatementPipeCooldownMilliseconds);
            // This assignment runs after the sleep-time block has set the same key, so after this
            // method TinCanStatementForwardSleepTime resolves to the cooldown definition.
            // Reordering these blocks would change which definition that alias reaches.
            AllAliases["TinCanStatementForwardSleepTime"] = XapiStatementPipeCooldownMilliseconds;
            AllAliases["xAPIStatementForwardingCooldownMilliseconds"] = XapiStatementPipeCooldownMilliseconds;
            AllAliases["XapiStatementPipeCooldownMilliseconds"] = XapiStatementPipeCooldownMilliseconds;
            // This is System level with type nonNegativeInt and a default of 24 hours, matching
            // ParseNonNegativeInteger in the getter.
            SettingDefinition XapiStatementPipeMaxBackoffHours = new SettingDefinition(XapiStatementPipeMaxBackoffHoursSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "nonNegativeInt",
                                                           "TinCanStatementForwardMaxBackoffHours,xAPIStatementForwardingMaxBackoffHours,XapiStatementPipeMaxBackoffHours",
                                                           "24",
                                                           null,
                                                           false,
                                                           @"When piping statements, we may encounter an error when calling the API of either LRS. If we do, we retry after a set amount of time, that doubles with each successive failure. This value sets a maximum amount of time (in hours) we will wait between retries. If 0 is given, there is no maximum."
                                                           );
            AllSettings.Add(XapiStatementPipeMaxBackoffHoursSettingId, XapiStatementPipeMaxBackoffHours);
            AllAliases.Add(XapiStatementPipeMaxBackoffHoursSettingId, XapiStatementPipeMaxBackoffHours);
            AllAliases["TinCanStatementForwardMaxBackoffHours"] = XapiStatementPipeMaxBackoffHours;
            AllAliases["xAPIStatementForwardingMaxBackoffHours"] = XapiStatementPipeMaxBackoffHours;
            AllAliases["XapiStatementPipeMaxBackoffHours"] = XapiStatementPipeMaxBackoffHours;
            // The type name is int and the default is -1, with the flag true. The alias list holds
            // only its own name, so it has no older names.
            SettingDefinition XapiStatementPipeInactiveSourceMaxBackoffMilliseconds = new SettingDefinition(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "int",
                                                           "XapiStatementPipeInactiveSourceMaxBackoffMilliseconds",
                                                           "-1",
                                                           null,
                                                           true,
                                                           @"When we poll the statement pipe source, we want to back off for an increasing amount each time we don't get new statements. This sets the maximum number of milliseconds the backoff can be extended until. If this value is a negative number (like the default of -1), we backoff for whatever time is in xAPIStatementPipeCooldownMilliseconds."
                                                           );
            AllSettings.Add(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, XapiStatementPipeInactiveSourceMaxBackoffMilliseconds);
            AllAliases.Add(XapiStatementPipeInactiveSourceMaxBackoffMillisecondsSettingId, XapiStatementPipeInactiveSourceMaxBackoffMilliseconds);
            // The only alias added here is the setting's own name from its alias list.
            AllAliases["XapiStatementPipeInactiveSourceMaxBackoffMilliseconds"] = XapiStatementPipeInactiveSourceMaxBackoffMilliseconds;
            // The type is positiveInt with a default of 500. It keeps two older names as aliases.
            SettingDefinition XapiStatementPipeBatchSize = new SettingDefinition(XapiStatementPipeBatchSizeSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "positiveInt",
                                                           "TinCanStatementForwardStmtBatchSize,xAPIStatementForwardingBatchSize,XapiStatementPipeBatchSize",
                                                           "500",
                                                           null,
                                                           false,
                                                           @"The maximum number of statements that we will send at a time when using the statement pipe feature."
                                                           );
            AllSettings.Add(XapiStatementPipeBatchSizeSettingId, XapiStatementPipeBatchSize);
            AllAliases.Add(XapiStatementPipeBatchSizeSettingId, XapiStatementPipeBatchSize);
            AllAliases["TinCanStatementForwardStmtBatchSize"] = XapiStatementPipeBatchSize;
            AllAliases["xAPIStatementForwardingBatchSize"] = XapiStatementPipeBatchSize;
            AllAliases["XapiStatementPipeBatchSize"] = XapiStatementPipeBatchSize;
            // The type is nonNegativeInt with a default of 10000 milliseconds. It has two older
            // names plus its own as aliases.
            SettingDefinition XapiStatementPipeWebTimeoutMilliseconds = new SettingDefinition(XapiStatementPipeWebTimeoutMillisecondsSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "nonNegativeInt",
                                                           "TinCanStatementForwardWebTimeout,xAPIStatementForwardingWebTimeoutMilliseconds,XapiStatementPipeWebTimeoutMilliseconds",
                                                           "10000",
                                                           null,
                                                           false,
                                                           @"The timeout, in milliseconds, we will use when sending GET and POST requests to the LRSes involved in a statement pipe. This number is set fairly high by default to accomodate batches involving many attachments."
                                                           );
            AllSettings.Add(XapiStatementPipeWebTimeoutMillisecondsSettingId, XapiStatementPipeWebTimeoutMilliseconds);
            AllAliases.Add(XapiStatementPipeWebTimeoutMillisecondsSettingId, XapiStatementPipeWebTimeoutMilliseconds);
            AllAliases["TinCanStatementForwardWebTimeout"] = XapiStatementPipeWebTimeoutMilliseconds;
            AllAliases["xAPIStatementForwardingWebTimeoutMilliseconds"] = XapiStatementPipeWebTimeoutMilliseconds;
            AllAliases["XapiStatementPipeWebTimeoutMilliseconds"] = XapiStatementPipeWebTimeoutMilliseconds;
            // The type is nonNegativeInt with a default of 600 seconds. The alias list holds one
            // older name and the setting's own name.
            SettingDefinition XapiStatementPipeLockTimeSeconds = new SettingDefinition(XapiStatementPipeLockTimeSecondsSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "nonNegativeInt",
                                                           "XapiStatementForwardingLockTimeSeconds,XapiStatementPipeLockTimeSeconds",
                                                           "600",
                                                           null,
                                                           false,
                                                           @"The amount of time, in seconds, a given machine can lock a statement pipe for exclusive use. This value should encompass the 'clock drift' between machines and any delays due to possible slow connections or failed timeouts."
                                                           );
            AllSettings.Add(XapiStatementPipeLockTimeSecondsSettingId, XapiStatementPipeLockTimeSeconds);
            AllAliases.Add(XapiStatementPipeLockTimeSecondsSettingId, XapiStatementPipeLockTimeSeconds);
            AllAliases["XapiStatementForwardingLockTimeSeconds"] = XapiStatementPipeLockTimeSeconds;
            AllAliases["XapiStatementPipeLockTimeSeconds"] = XapiStatementPipeLockTimeSeconds;
            // The type is nonNegativeInt with a default of 90. The alias list holds only its own
            // name.
            SettingDefinition XapiStatementPipeMaxAttempts = new SettingDefinition(XapiStatementPipeMaxAttemptsSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "nonNegativeInt",
                                                           "XapiStatementPipeMaxAttempts",
                                                           "90",
                                                           null,
                                                           false,
                                                           @"The maximum number of times a statement pipe can fail (in a row) before Engine stops trying. With default backoff settings, the time between attempts quickly approaches xAPIStatementPipeMaxBackoffHours. So with default settings, this is roughly the # of days Engine will try a failing pipe for. Saving the pipe configuration again (specifying either the source or target url) will reset the attempt count, and restart the pipe."
                                                           );
            AllSettings.Add(XapiStatementPipeMaxAttemptsSettingId, XapiStatementPipeMaxAttempts);
            AllAliases.Add(XapiStatementPipeMaxAttemptsSettingId, XapiStatementPipeMaxAttempts);
            AllAliases["XapiStatementPipeMaxAttempts"] = XapiStatementPipeMaxAttempts;
            // The type name is implementation and the flag is true. The default is a fully
            // qualified class name, and the alias list is empty, so no alias lines follow.
            SettingDefinition StatementPipeDestinationFilter = new SettingDefinition(StatementPipeDestinationFilterSettingId,
                                                           ConfigurationSettingsLevel.System,
                                                           ConfigurationSettingPermission.Application,
                                                           new LearningStandardValue[0],
                                                           "implementation",
                                                           "",
                                                           "TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe.DefaultStatementPipeDestinationFilter",
                                                           null,
                                                           true,
                                                           @"This determines the class used to filter statements to different destinations, allowing you to choose a statement's destination at runtime, not just with the statement pipe. This class will need to implement the IStatementPipeDestinationFilter interface. This class takes a list of statement objects and returns a list of StatementDestinationFilterResults, which consist of a list of the statement IDs and the destination that the corresponding statements should be sent to. The default implementation sends all statements to the destination(s) defined in the statement pipe(s)."
                                                           );
            // Like the offline and launch settings, this is added only under its canonical id.
            AllSettings.Add(StatementPipeDestinationFilterSettingId, StatementPipeDestinationFilter);
            AllAliases.Add(StatementPipeDestinationFilterSettingId, StatementPipeDestinationFilter);
        }
        #region Property RemoteDeliverPageUrl

        /// <summary>
        /// If a course has a remotely launched page, this defines the base URL of how we launch that page.
        /// </summary>
        public virtual string RemoteDeliverPageUrl
        {
            // The URL comes back exactly as stored, with no parser, so it is not checked or
            // normalized here.
            get
            {
                string settingValue = InternalGetSettingById(RemoteDeliverPageUrlSettingId, true);
                try
                {
                    return settingValue;
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse RemoteDeliverPageUrl value: " + settingValue, e);
                    throw new ConfigurationSettingException(RemoteDeliverPageUrlSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                // The URL string is serialized, validated and then stored, in the same order as
                // every other setter.
                string serializedValue = SerializeObject(value);
                ValidateSetting(RemoteDeliverPageUrlSettingId, serializedValue);
                writeableStore.Put(RemoteDeliverPageUrlSettingId, serializedValue);
            }
        }

        #endregion Property RemoteDeliverPageUrl

        #region Property RemoteDeliverPageUrlMap

        /// <summary>
        /// Map incoming content IDs to different deliver page urls using the format contentId,newDeliverPageUrl. Separate multiple maps with a semicolon.
        /// </summary>
        public virtual string[] RemoteDeliverPageUrlMap
        {
            // ParseDelimitedString returns the map entries as an array. Each entry is left in its
            // contentId,newDeliverPageUrl form, and nothing here splits it further.
            get
            {
                string settingValue = InternalGetSettingById(RemoteDeliverPageUrlMapSettingId, true);
                try
                {
                    return ParseDelimitedString(settingValue);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse RemoteDeliverPageUrlMap value: " + settingValue, e);
                    throw new ConfigurationSettingException(RemoteDeliverPageUrlMapSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                // SerializeAsDelimitedString writes the array back as one string. It must stay
                // paired with ParseDelimitedString in the getter so that entries round-trip.
                string serializedValue = SerializeAsDelimitedString(value);
                ValidateSetting(RemoteDeliverPageUrlMapSettingId, serializedValue);
                writeableStore.Put(RemoteDeliverPageUrlMapSettingId, serializedValue);
            }
        }

        #endregion Property RemoteDeliverPageUrlMap

        #region Property LegacyPlayerCustomizationScriptUrl

        /// <summary>
        /// The URL of the legacy player customization script.  If the script is "https://localhost/ScormEngineCourses/PlaybackEngineImpl.js", the value for this setting should simply be "PlaybackEngineImpl.js".
        /// </summary>
        public virtual string LegacyPlayerCustomizationScriptUrl
        {
            // The script name or URL comes back exactly as stored. No base location is added and
            // no check is made in this getter.
            get
            {
                string settingValue = InternalGetSettingById(LegacyPlayerCustomizationScriptUrlSettingId, true);
                try
                {
                    return settingValue;
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse LegacyPlayerCustomizationScriptUrl value: " + settingValue, e);
                    throw new ConfigurationSettingException(LegacyPlayerCustomizationScriptUrlSettingId, settingValue, "The value is not valid",
                                                            e);
                }
            }
            set
            {
                // This is serialized with SerializeObject and validated before writeableStore is
                // changed.
                string serializedValue = SerializeObject(value);
                ValidateSetting(LegacyPlayerCustomizationScriptUrlSettingId, serializedValue);
                writeableStore.Put(LegacyPlayerCustomizationScriptUrlSettingId, serializedValue);
            }
        }

        #endregion Property LegacyPlayerCustomizationScriptUrl
    }

}
