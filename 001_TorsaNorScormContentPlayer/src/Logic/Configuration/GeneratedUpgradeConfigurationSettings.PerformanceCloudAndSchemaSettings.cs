/*
 * Declares upgrade-time configuration settings and exposes typed accessors for reading and writing
 * them. Three static initializers each build a SettingDefinition per setting and register it in
 * AllSettings and AllAliases. Each definition carries a type tag, an optional alternate name, a
 * default text and a description. Each property getter fetches the stored text through
 * InternalGetSettingById and converts it to the property's type (bool, string or string array). On
 * failure it logs and rethrows as a ConfigurationSettingException that carries the setting id and
 * raw text. Each setter serializes the value, passes it through ValidateSetting and only then
 * writes it to writeableStore, so the registration methods must run before any accessor is used
 * for these ids.
 */
using System;
using System.Xml.Serialization;
using log4net;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        
        /// <summary>
        /// Registers the batching and thread-pool settings for the upgrade. Every entry is added to
        /// AllSettings and to AllAliases under its own id. Four entries also get a second alias
        /// key, so a lookup by either name reaches the same SettingDefinition object. The threading
        /// and batch values are only declared here; the code that reads them is not in this class
        /// part.
        /// </summary>
        private static void InitializeUpgradePerformanceSettings()
        {
            // The "positiveInt" tag and default "500" mean an unset batch size reads back as 500.
            // The empty string in the alias slot means no alternate name is registered for this
            // setting.
            SettingDefinition batchSizeSetting = new SettingDefinition(BatchSizeSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "positiveInt", "", "500", null, false, "The number of rows to process in a single batch.");
            AllSettings.Add(BatchSizeSettingId, batchSizeSetting);
            AllAliases.Add(BatchSizeSettingId, batchSizeSetting);
            
            // The "stringPositiveIntMapping" tag with an empty default means no per-phase
            // overrides exist unless configured, so the single BatchSize value applies everywhere.
            // No typed accessor for this id appears among the properties here.
            SettingDefinition batchSizeOverridesSetting = new SettingDefinition(BatchSizeOverridesSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "stringPositiveIntMapping", "", "", null, false, "A mapping of phase names to batch sizes which will override the BatchSize setting, for situations where different phases call for different batch sizes.");
            AllSettings.Add(BatchSizeOverridesSettingId, batchSizeOverridesSetting);
            AllAliases.Add(BatchSizeOverridesSettingId, batchSizeOverridesSetting);
            
            // A "positiveInt" setting with a default of "3". Together with the batch-size default
            // of 500, a full queue at the defaults would hold 3 × 500 = 1500 rows, if every queued
            // batch is full.
            SettingDefinition maxProcessingQueueSizeSetting = new SettingDefinition(MaxProcessingQueueSizeSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "positiveInt", "", "3", null, false, "The maximum number of batches that can be queued up at once.");
            AllSettings.Add(MaxProcessingQueueSizeSettingId, maxProcessingQueueSizeSetting);
            AllAliases.Add(MaxProcessingQueueSizeSettingId, maxProcessingQueueSizeSetting);
            
            // Uses the same mapping tag as the batch overrides, but its keys are meant to be
            // worker names rather than phase names. It defaults to empty, so no worker gets a
            // dedicated thread count by default.
            SettingDefinition threadCountOverridesSetting = new SettingDefinition(ThreadCountOverridesSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "stringPositiveIntMapping", "", "", null, false, "A mapping of worker names to thread counts to allocate a given number of threads for a specific worker.");
            AllSettings.Add(ThreadCountOverridesSettingId, threadCountOverridesSetting);
            AllAliases.Add(ThreadCountOverridesSettingId, threadCountOverridesSetting);
            
            // Defaults to "1", which leaves the configured counts unchanged if the multiplier is
            // applied as its description states. For example, a value of 3 would turn the default
            // of 4 write threads into 12 while keeping the 2:1:4:2 ratio of read, processing,
            // write and filesystem threads.
            SettingDefinition threadCountMultiplierSetting = new SettingDefinition(ThreadCountMultiplierSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "positiveInt", "", "1", null, false, "A multiplier that will be applied to the configured thread counts. This allows customers to increase the number of active threads easily while maintaining the default proportions.");
            AllSettings.Add(ThreadCountMultiplierSettingId, threadCountMultiplierSetting);
            AllAliases.Add(ThreadCountMultiplierSettingId, threadCountMultiplierSetting);
            
            // "ReadThreads" is passed as the alias argument and, after the two Add calls, is also
            // written into AllAliases as its own key. A lookup by either name therefore finds this
            // definition. The default is "2".
            SettingDefinition databaseReadThreadsSetting = new SettingDefinition(DatabaseReadThreadsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "positiveInt", "ReadThreads", "2", null, false, "The number of threads available for workers that read from the database. This does not affect the number of threads devoted to getting the rows into the batch pipeline in the first place, which is always a single-threaded operation.");
            AllSettings.Add(DatabaseReadThreadsSettingId, databaseReadThreadsSetting);
            AllAliases.Add(DatabaseReadThreadsSettingId, databaseReadThreadsSetting);
            // Indexer assignment is used here instead of Add, so a key already present under this
            // alternate name is replaced rather than sent through Add a second time.
            AllAliases["ReadThreads"] = databaseReadThreadsSetting;
            
            // "ConverterThreads" is the alternate name, and it gets the same two-step registration
            // as ReadThreads. The default of "1" is the lowest of the four thread defaults in this
            // method.
            SettingDefinition processingThreadsSetting = new SettingDefinition(ProcessingThreadsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "positiveInt", "ConverterThreads", "1", null, false, "The number of threads available for workers that process data in memory. Since I/O is not involved in these threads, the benefit from multi-threading is presumably small.");
            AllSettings.Add(ProcessingThreadsSettingId, processingThreadsSetting);
            AllAliases.Add(ProcessingThreadsSettingId, processingThreadsSetting);
            // Makes the alternate name resolve to the same definition object as
            // ProcessingThreadsSettingId. A change to one is then seen under both keys.
            AllAliases["ConverterThreads"] = processingThreadsSetting;
            
            // "WriteThreads" is the alternate name, and the default of "4" is the largest thread
            // default declared here.
            SettingDefinition databaseWriteThreadsSetting = new SettingDefinition(DatabaseWriteThreadsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "positiveInt", "WriteThreads", "4", null, false, "The number of threads available for workers that write to the database.");
            AllSettings.Add(DatabaseWriteThreadsSettingId, databaseWriteThreadsSetting);
            AllAliases.Add(DatabaseWriteThreadsSettingId, databaseWriteThreadsSetting);
            // Maps the alternate name onto the write-thread definition, in the same way as the
            // read and processing aliases above.
            AllAliases["WriteThreads"] = databaseWriteThreadsSetting;
            
            // Unlike the three database and processing thread settings, this one passes an empty
            // alias and adds no extra AllAliases key. It is reachable only by its own id.
            SettingDefinition filesystemThreadsSetting = new SettingDefinition(FilesystemThreadsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "positiveInt", "", "2", null, false, "The number of threads available for workers that access the filesystem.");
            AllSettings.Add(FilesystemThreadsSettingId, filesystemThreadsSetting);
            AllAliases.Add(FilesystemThreadsSettingId, filesystemThreadsSetting);
            
            // A "bool" setting whose alternate name "OnlineIndexingEnabled" differs from the id.
            // The default of "true" means online index creation is assumed available unless it is
            // turned off.
            SettingDefinition onlineIndexingSupportedSetting = new SettingDefinition(OnlineIndexingSupportedSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "OnlineIndexingEnabled", "true", null, false, "Stipulates whether the CREATE INDEX statements used during phase 1 of an online upgrade can be used without locking the table. This setting is not checked for PostgreSQL. For technical reasons we can't do lock-free indexing on PostgreSQL. This setting should only be marked false if you are running a non-Enterprise Edition of Oracle/SQL Server.");
            AllSettings.Add(OnlineIndexingSupportedSettingId, onlineIndexingSupportedSetting);
            AllAliases.Add(OnlineIndexingSupportedSettingId, onlineIndexingSupportedSetting);
            // Registers the "OnlineIndexingEnabled" key, so configuration written under that name
            // reaches this definition.
            AllAliases["OnlineIndexingEnabled"] = onlineIndexingSupportedSetting;
            
            // The "nullableDateTime" tag with an empty default means no cutoff unless one is
            // given. No typed accessor for this id appears among the properties here, so its
            // parsing is not shown.
            SettingDefinition rowCopyStartAfterSetting = new SettingDefinition(RowCopyStartAfterSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "nullableDateTime", "", "", null, false, "If given, only copy rows after this date.");
            AllSettings.Add(RowCopyStartAfterSettingId, rowCopyStartAfterSetting);
            AllAliases.Add(RowCopyStartAfterSettingId, rowCopyStartAfterSetting);
        }
        /// <summary>
        /// Returns the stored text without conversion. Because the setting's registered default is
        /// null, what comes back when nothing is configured depends on InternalGetSettingById.
        /// </summary>
        public virtual string AwsSecretKey
        {
            get
            {
                // The second argument is true for every getter in this class part; its meaning is
                // defined by InternalGetSettingById.
                string awsSecretKeySettingValue = InternalGetSettingById(AwsSecretKeySettingId, true);
                try
                {
                    return awsSecretKeySettingValue;
                }
                catch
                (Exception e)
                {
                    // This log message leaves out the raw value, unlike every other getter here,
                    // so the key text is not written to the log. The thrown exception still
                    // carries the value as an argument.
                    Logger.Error("Could not parse AwsSecretKey value", e);
                    throw new ConfigurationSettingException(AwsSecretKeySettingId, awsSecretKeySettingValue, "The value is not valid", e);
                }
            }
            set
            {
                // Even plain strings go through SerializeObject, so the stored form is whatever
                // that method produces rather than the raw value.
                string awsSecretKeySettingValue = SerializeObject(value);
                // Validation runs against the definition registered for this id. Since Put comes
                // after it, the store is written only if ValidateSetting returns normally.
                ValidateSetting(AwsSecretKeySettingId, awsSecretKeySettingValue);
                // Writes to writeableStore only. Any other stores InternalGetSettingById may
                // consult are not touched here.
                writeableStore.Put(AwsSecretKeySettingId, awsSecretKeySettingValue);
            }
        }
        /// <summary>
        /// Reads and writes the same way as AwsSecretKey, except that its log message includes the
        /// raw value. The registered default is null.
        /// </summary>
        public virtual string AwsSecretId
        {
            get
            {
                string awsSecretIdSettingValue = InternalGetSettingById(AwsSecretIdSettingId, true);
                try
                {
                    return awsSecretIdSettingValue;
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse AwsSecretId value: " + awsSecretIdSettingValue, e);
                    throw new ConfigurationSettingException(AwsSecretIdSettingId, awsSecretIdSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string awsSecretIdSettingValue = SerializeObject(value);
                ValidateSetting(AwsSecretIdSettingId, awsSecretIdSettingValue);
                writeableStore.Put(AwsSecretIdSettingId, awsSecretIdSettingValue);
            }
        }
        /// <summary>
        /// A plain string accessor for the bucket name. There is no conversion step, and the
        /// default is null, so an unset bucket is reported by whatever InternalGetSettingById
        /// returns.
        /// </summary>
        public virtual string S3BucketName
        {
            get
            {
                string s3BucketNameSettingValue = InternalGetSettingById(S3BucketNameSettingId, true);
                try
                {
                    return s3BucketNameSettingValue;
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse S3BucketName value: " + s3BucketNameSettingValue, e);
                    throw new ConfigurationSettingException(S3BucketNameSettingId, s3BucketNameSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string s3BucketNameSettingValue = SerializeObject(value);
                ValidateSetting(S3BucketNameSettingId, s3BucketNameSettingValue);
                writeableStore.Put(S3BucketNameSettingId, s3BucketNameSettingValue);
            }
        }
        /// <summary>
        /// Follows the same string pattern as S3BucketName: the text is returned unchanged, and the
        /// setter serializes, validates and then writes it.
        /// </summary>
        public virtual string S3RegionName
        {
            get
            {
                string s3RegionNameSettingValue = InternalGetSettingById(S3RegionNameSettingId, true);
                try
                {
                    return s3RegionNameSettingValue;
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse S3RegionName value: " + s3RegionNameSettingValue, e);
                    throw new ConfigurationSettingException(S3RegionNameSettingId, s3RegionNameSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string s3RegionNameSettingValue = SerializeObject(value);
                ValidateSetting(S3RegionNameSettingId, s3RegionNameSettingValue);
                writeableStore.Put(S3RegionNameSettingId, s3RegionNameSettingValue);
            }
        }
        /// <summary>
        /// Converts the stored text with bool.Parse, which accepts "true" or "false" in any letter
        /// case, ignoring surrounding whitespace. Null or any other text makes it throw, and that
        /// exception is then wrapped. The registered default is "true".
        /// </summary>
        public virtual bool FailOnMissingXapiStatements
        {
            get
            {
                string failOnMissingXapiStatementsSettingValue = InternalGetSettingById(FailOnMissingXapiStatementsSettingId, true);
                try
                {
                    // For example, a stored value of "yes" fails here with a FormatException. That
                    // failure ends up as a ConfigurationSettingException whose inner exception is
                    // the FormatException.
                    return bool.Parse(failOnMissingXapiStatementsSettingValue);
                }
                catch
                (Exception e)
                {
                    // The raw value is logged before rethrowing, so a malformed entry can be
                    // traced from the log even if the caller swallows the exception.
                    Logger.Error("Could not parse FailOnMissingXapiStatements value: " + failOnMissingXapiStatementsSettingValue, e);
                    throw new ConfigurationSettingException(FailOnMissingXapiStatementsSettingId, failOnMissingXapiStatementsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string failOnMissingXapiStatementsSettingValue = SerializeObject(value);
                ValidateSetting(FailOnMissingXapiStatementsSettingId, failOnMissingXapiStatementsSettingValue);
                writeableStore.Put(FailOnMissingXapiStatementsSettingId, failOnMissingXapiStatementsSettingValue);
            }
        }
        /// <summary>
        /// A bool accessor with a registered default of "true". On read it parses with bool.Parse,
        /// and the setter stores the serialized bool after validation.
        /// </summary>
        public virtual bool CleanUpFileStore
        {
            get
            {
                string cleanUpFileStoreSettingValue = InternalGetSettingById(CleanUpFileStoreSettingId, true);
                try
                {
                    return bool.Parse(cleanUpFileStoreSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse CleanUpFileStore value: " + cleanUpFileStoreSettingValue, e);
                    throw new ConfigurationSettingException(CleanUpFileStoreSettingId, cleanUpFileStoreSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string cleanUpFileStoreSettingValue = SerializeObject(value);
                ValidateSetting(CleanUpFileStoreSettingId, cleanUpFileStoreSettingValue);
                writeableStore.Put(CleanUpFileStoreSettingId, cleanUpFileStoreSettingValue);
            }
        }
        /// <summary>
        /// Same bool pattern with a default of "true"; an unparseable stored value raises
        /// ConfigurationSettingException for SkipXapiSandboxesSettingId.
        /// </summary>
        public virtual bool SkipXapiSandboxes
        {
            get
            {
                string skipXapiSandboxesSettingValue = InternalGetSettingById(SkipXapiSandboxesSettingId, true);
                try
                {
                    return bool.Parse(skipXapiSandboxesSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse SkipXapiSandboxes value: " + skipXapiSandboxesSettingValue, e);
                    throw new ConfigurationSettingException(SkipXapiSandboxesSettingId, skipXapiSandboxesSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string skipXapiSandboxesSettingValue = SerializeObject(value);
                ValidateSetting(SkipXapiSandboxesSettingId, skipXapiSandboxesSettingValue);
                writeableStore.Put(SkipXapiSandboxesSettingId, skipXapiSandboxesSettingValue);
            }
        }
        /// <summary>
        /// Same bool pattern with a default of "true". The setting governs whether unrecognized
        /// older tables are removed, so changing the default alters the upgrade's effect on the
        /// schema.
        /// </summary>
        public virtual bool DropObsoleteTables
        {
            get
            {
                string dropObsoleteTablesSettingValue = InternalGetSettingById(DropObsoleteTablesSettingId, true);
                try
                {
                    return bool.Parse(dropObsoleteTablesSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse DropObsoleteTables value: " + dropObsoleteTablesSettingValue, e);
                    throw new ConfigurationSettingException(DropObsoleteTablesSettingId, dropObsoleteTablesSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string dropObsoleteTablesSettingValue = SerializeObject(value);
                ValidateSetting(DropObsoleteTablesSettingId, dropObsoleteTablesSettingValue);
                writeableStore.Put(DropObsoleteTablesSettingId, dropObsoleteTablesSettingValue);
            }
        }
        /// <summary>
        /// Registers the object-store credentials and the cloud-migration flags. The four string
        /// settings have no alias and a null default. The four bool settings default to "true". All
        /// eight pass true as the ninth constructor argument, where every performance setting
        /// passes false.
        /// </summary>
        private static void InitializeUpgradeCloudSettings()
        {
            // Null as the default text, rather than "", distinguishes "no value" from an empty one
            // for this credential.
            SettingDefinition awsSecretKeySetting = new SettingDefinition(AwsSecretKeySettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", null, null, true, "The secret key used for AWS API access to S3.");
            AllSettings.Add(AwsSecretKeySettingId, awsSecretKeySetting);
            AllAliases.Add(AwsSecretKeySettingId, awsSecretKeySetting);
            
            SettingDefinition awsSecretIdSetting = new SettingDefinition(AwsSecretIdSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", null, null, true, "The secret id used for AWS API access to S3.");
            AllSettings.Add(AwsSecretIdSettingId, awsSecretIdSetting);
            AllAliases.Add(AwsSecretIdSettingId, awsSecretIdSetting);
            
            SettingDefinition s3BucketNameSetting = new SettingDefinition(S3BucketNameSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", null, null, true, "The name of the S3 bucket used for object storage.");
            AllSettings.Add(S3BucketNameSettingId, s3BucketNameSetting);
            AllAliases.Add(S3BucketNameSettingId, s3BucketNameSetting);
            
            SettingDefinition s3RegionNameSetting = new SettingDefinition(S3RegionNameSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", null, null, true, "The name of the AWS region the S3 bucket is located in.");
            AllSettings.Add(S3RegionNameSettingId, s3RegionNameSetting);
            AllAliases.Add(S3RegionNameSettingId, s3RegionNameSetting);
            
            // The "true" default means a missing object makes the upgrade fail unless this is
            // switched off, in which case only a warning is raised.
            SettingDefinition failOnMissingXapiStatementsSetting = new SettingDefinition(FailOnMissingXapiStatementsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "true", null, true, "If enabled (default), the upgrade will raise an error and fail in the event that the upgrade requests certain statements from the object store and doesn\'t find them. If disabled, there will simply be a warning instead.");
            AllSettings.Add(FailOnMissingXapiStatementsSettingId, failOnMissingXapiStatementsSetting);
            AllAliases.Add(FailOnMissingXapiStatementsSettingId, failOnMissingXapiStatementsSetting);
            
            // With the default "true", objects are moved; setting it to false switches to copying,
            // leaving the source objects in place.
            SettingDefinition cleanUpFileStoreSetting = new SettingDefinition(CleanUpFileStoreSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "true", null, true, "If enabled (default), the upgrade will move objects in the document store. If disabled, the upgrade will copy those objects instead.");
            AllSettings.Add(CleanUpFileStoreSettingId, cleanUpFileStoreSetting);
            AllAliases.Add(CleanUpFileStoreSettingId, cleanUpFileStoreSetting);
            
            // Defaults to "true", so sandbox-associated rows are skipped unless this is turned
            // off.
            SettingDefinition skipXapiSandboxesSetting = new SettingDefinition(SkipXapiSandboxesSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "true", null, true, "If enabled (default), the upgrade will ignore any rows associated with an xAPI sandbox. If disabled, the upgrade will copy sandboxed data.");
            AllSettings.Add(SkipXapiSandboxesSettingId, skipXapiSandboxesSetting);
            AllAliases.Add(SkipXapiSandboxesSettingId, skipXapiSandboxesSetting);
            
            // The default of "true" means obsolete tables are dropped unless this is disabled. The
            // escaped quotes in the description are plain apostrophes in the resulting string.
            SettingDefinition dropObsoleteTablesSetting = new SettingDefinition(DropObsoleteTablesSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "true", null, true, "If enabled (default), \'obsolete\' tables (tables that the upgrade tool recognizes as having belonged in a prior version of Enging but are no longer included in the current schema) will be dropped. If disabled, these tables will be left alone.");
            AllSettings.Add(DropObsoleteTablesSettingId, dropObsoleteTablesSetting);
            AllAliases.Add(DropObsoleteTablesSettingId, dropObsoleteTablesSetting);
        }
        /// <summary>
        /// Returns the stored path text unchanged. Its registered default is "", not null, so an
        /// unset value is expected to read back as an empty string, which the description treats as
        /// "use the built-in schema".
        /// </summary>
        public virtual string CustomTargetSchema
        {
            get
            {
                string customTargetSchemaSettingValue = InternalGetSettingById(CustomTargetSchemaSettingId, true);
                try
                {
                    return customTargetSchemaSettingValue;
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse CustomTargetSchema value: " + customTargetSchemaSettingValue, e);
                    throw new ConfigurationSettingException(CustomTargetSchemaSettingId, customTargetSchemaSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string customTargetSchemaSettingValue = SerializeObject(value);
                ValidateSetting(CustomTargetSchemaSettingId, customTargetSchemaSettingValue);
                writeableStore.Put(CustomTargetSchemaSettingId, customTargetSchemaSettingValue);
            }
        }
        /// <summary>
        /// A bool accessor whose registered default is "false", one of the two bool settings in
        /// this class part that default to off.
        /// </summary>
        public virtual bool DropExternalForeignKeys
        {
            get
            {
                string dropExternalForeignKeysSettingValue = InternalGetSettingById(DropExternalForeignKeysSettingId, true);
                try
                {
                    return bool.Parse(dropExternalForeignKeysSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse DropExternalForeignKeys value: " + dropExternalForeignKeysSettingValue, e);
                    throw new ConfigurationSettingException(DropExternalForeignKeysSettingId, dropExternalForeignKeysSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string dropExternalForeignKeysSettingValue = SerializeObject(value);
                ValidateSetting(DropExternalForeignKeysSettingId, dropExternalForeignKeysSettingValue);
                writeableStore.Put(DropExternalForeignKeysSettingId, dropExternalForeignKeysSettingValue);
            }
        }
        /// <summary>
        /// Splits the stored text with ParseDelimitedString; the setter joins with
        /// SerializeAsDelimitedString. These two are meant as a round trip, so a value written
        /// through the setter should read back as the same array.
        /// </summary>
        public virtual string[] ExternalPackageKeyColumns
        {
            get
            {
                string externalPackageKeyColumnsSettingValue = InternalGetSettingById(ExternalPackageKeyColumnsSettingId, true);
                try
                {
                    // The registered default is "", so an unset value is parsed from an empty
                    // string; the result for that case is whatever ParseDelimitedString returns
                    // for empty input.
                    return ParseDelimitedString(externalPackageKeyColumnsSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse ExternalPackageKeyColumns value: " + externalPackageKeyColumnsSettingValue, e);
                    throw new ConfigurationSettingException(ExternalPackageKeyColumnsSettingId, externalPackageKeyColumnsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                // The array is turned into one delimited string before validation, so
                // ValidateSetting checks the joined text against the "delimitedString" type, not
                // the individual elements.
                string externalPackageKeyColumnsSettingValue = SerializeAsDelimitedString(value);
                ValidateSetting(ExternalPackageKeyColumnsSettingId, externalPackageKeyColumnsSettingValue);
                writeableStore.Put(ExternalPackageKeyColumnsSettingId, externalPackageKeyColumnsSettingValue);
            }
        }
        /// <summary>
        /// Same delimited-array pattern as ExternalPackageKeyColumns, applied to the registration
        /// key columns.
        /// </summary>
        public virtual string[] ExternalRegistrationKeyColumns
        {
            get
            {
                string externalRegistrationKeyColumnsSettingValue = InternalGetSettingById(ExternalRegistrationKeyColumnsSettingId, true);
                try
                {
                    return ParseDelimitedString(externalRegistrationKeyColumnsSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse ExternalRegistrationKeyColumns value: " + externalRegistrationKeyColumnsSettingValue, e);
                    throw new ConfigurationSettingException(ExternalRegistrationKeyColumnsSettingId, externalRegistrationKeyColumnsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string externalRegistrationKeyColumnsSettingValue = SerializeAsDelimitedString(value);
                ValidateSetting(ExternalRegistrationKeyColumnsSettingId, externalRegistrationKeyColumnsSettingValue);
                writeableStore.Put(ExternalRegistrationKeyColumnsSettingId, externalRegistrationKeyColumnsSettingValue);
            }
        }
        /// <summary>
        /// Same delimited-array pattern; per the registered description, these columns are separate
        /// from the external key columns.
        /// </summary>
        public virtual string[] ExtraPackageColumns
        {
            get
            {
                string extraPackageColumnsSettingValue = InternalGetSettingById(ExtraPackageColumnsSettingId, true);
                try
                {
                    return ParseDelimitedString(extraPackageColumnsSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse ExtraPackageColumns value: " + extraPackageColumnsSettingValue, e);
                    throw new ConfigurationSettingException(ExtraPackageColumnsSettingId, extraPackageColumnsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string extraPackageColumnsSettingValue = SerializeAsDelimitedString(value);
                ValidateSetting(ExtraPackageColumnsSettingId, extraPackageColumnsSettingValue);
                writeableStore.Put(ExtraPackageColumnsSettingId, extraPackageColumnsSettingValue);
            }
        }
        /// <summary>
        /// The registration counterpart of ExtraPackageColumns, read and written through the same
        /// delimited-string helpers.
        /// </summary>
        public virtual string[] ExtraRegistrationColumns
        {
            get
            {
                string extraRegistrationColumnsSettingValue = InternalGetSettingById(ExtraRegistrationColumnsSettingId, true);
                try
                {
                    return ParseDelimitedString(extraRegistrationColumnsSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse ExtraRegistrationColumns value: " + extraRegistrationColumnsSettingValue, e);
                    throw new ConfigurationSettingException(ExtraRegistrationColumnsSettingId, extraRegistrationColumnsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string extraRegistrationColumnsSettingValue = SerializeAsDelimitedString(value);
                ValidateSetting(ExtraRegistrationColumnsSettingId, extraRegistrationColumnsSettingValue);
                writeableStore.Put(ExtraRegistrationColumnsSettingId, extraRegistrationColumnsSettingValue);
            }
        }
        /// <summary>
        /// A bool accessor with a default of "true", so schema validation errors on the package and
        /// registration tables stop the upgrade unless this is disabled.
        /// </summary>
        public virtual bool HaltOnSchemaValidationErrors
        {
            get
            {
                string haltOnSchemaValidationErrorsSettingValue = InternalGetSettingById(HaltOnSchemaValidationErrorsSettingId, true);
                try
                {
                    return bool.Parse(haltOnSchemaValidationErrorsSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse HaltOnSchemaValidationErrors value: " + haltOnSchemaValidationErrorsSettingValue, e);
                    throw new ConfigurationSettingException(HaltOnSchemaValidationErrorsSettingId, haltOnSchemaValidationErrorsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string haltOnSchemaValidationErrorsSettingValue = SerializeObject(value);
                ValidateSetting(HaltOnSchemaValidationErrorsSettingId, haltOnSchemaValidationErrorsSettingValue);
                writeableStore.Put(HaltOnSchemaValidationErrorsSettingId, haltOnSchemaValidationErrorsSettingValue);
            }
        }
        /// <summary>
        /// A bool accessor whose registered default is "false"; when true it asks for the
        /// API-related columns to be included.
        /// </summary>
        public virtual bool IncludeApiIntegration
        {
            get
            {
                string includeApiIntegrationSettingValue = InternalGetSettingById(IncludeApiIntegrationSettingId, true);
                try
                {
                    return bool.Parse(includeApiIntegrationSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse IncludeApiIntegration value: " + includeApiIntegrationSettingValue, e);
                    throw new ConfigurationSettingException(IncludeApiIntegrationSettingId, includeApiIntegrationSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string includeApiIntegrationSettingValue = SerializeObject(value);
                ValidateSetting(IncludeApiIntegrationSettingId, includeApiIntegrationSettingValue);
                writeableStore.Put(IncludeApiIntegrationSettingId, includeApiIntegrationSettingValue);
            }
        }
        /// <summary>
        /// A bool accessor with a default of "true"; setting it to false turns off part of the
        /// integration column validation.
        /// </summary>
        public virtual bool ValidateIntegrationColumns
        {
            get
            {
                string validateIntegrationColumnsSettingValue = InternalGetSettingById(ValidateIntegrationColumnsSettingId, true);
                try
                {
                    return bool.Parse(validateIntegrationColumnsSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse ValidateIntegrationColumns value: " + validateIntegrationColumnsSettingValue, e);
                    throw new ConfigurationSettingException(ValidateIntegrationColumnsSettingId, validateIntegrationColumnsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string validateIntegrationColumnsSettingValue = SerializeObject(value);
                ValidateSetting(ValidateIntegrationColumnsSettingId, validateIntegrationColumnsSettingValue);
                writeableStore.Put(ValidateIntegrationColumnsSettingId, validateIntegrationColumnsSettingValue);
            }
        }
        /// <summary>
        /// Returns the stored query text unchanged. The registered default is null, so nothing is
        /// supplied unless configured.
        /// </summary>
        public virtual string IntegrationToApiRegistrationIdQuery
        {
            get
            {
                string integrationToApiRegistrationIdQuerySettingValue = InternalGetSettingById(IntegrationToApiRegistrationIdQuerySettingId, true);
                try
                {
                    return integrationToApiRegistrationIdQuerySettingValue;
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse IntegrationToApiRegistrationIdQuery value: " + integrationToApiRegistrationIdQuerySettingValue, e);
                    throw new ConfigurationSettingException(IntegrationToApiRegistrationIdQuerySettingId, integrationToApiRegistrationIdQuerySettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string integrationToApiRegistrationIdQuerySettingValue = SerializeObject(value);
                ValidateSetting(IntegrationToApiRegistrationIdQuerySettingId, integrationToApiRegistrationIdQuerySettingValue);
                writeableStore.Put(IntegrationToApiRegistrationIdQuerySettingId, integrationToApiRegistrationIdQuerySettingValue);
            }
        }
        /// <summary>
        /// Same string pattern as IntegrationToApiRegistrationIdQuery, holding the query that
        /// yields package ids for the API.
        /// </summary>
        public virtual string IntegrationToApiCourseIdQuery
        {
            get
            {
                string integrationToApiCourseIdQuerySettingValue = InternalGetSettingById(IntegrationToApiCourseIdQuerySettingId, true);
                try
                {
                    return integrationToApiCourseIdQuerySettingValue;
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse IntegrationToApiCourseIdQuery value: " + integrationToApiCourseIdQuerySettingValue, e);
                    throw new ConfigurationSettingException(IntegrationToApiCourseIdQuerySettingId, integrationToApiCourseIdQuerySettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string integrationToApiCourseIdQuerySettingValue = SerializeObject(value);
                ValidateSetting(IntegrationToApiCourseIdQuerySettingId, integrationToApiCourseIdQuerySettingValue);
                writeableStore.Put(IntegrationToApiCourseIdQuerySettingId, integrationToApiCourseIdQuerySettingValue);
            }
        }
        /// <summary>
        /// Returns the learner query text unchanged; per its registered description, the query must
        /// yield learner_id, learner_first_name and learner_last_name for a registration row.
        /// </summary>
        public virtual string RegistrationToApiLearnerQuery
        {
            get
            {
                string registrationToApiLearnerQuerySettingValue = InternalGetSettingById(RegistrationToApiLearnerQuerySettingId, true);
                try
                {
                    return registrationToApiLearnerQuerySettingValue;
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse RegistrationToApiLearnerQuery value: " + registrationToApiLearnerQuerySettingValue, e);
                    throw new ConfigurationSettingException(RegistrationToApiLearnerQuerySettingId, registrationToApiLearnerQuerySettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string registrationToApiLearnerQuerySettingValue = SerializeObject(value);
                ValidateSetting(RegistrationToApiLearnerQuerySettingId, registrationToApiLearnerQuerySettingValue);
                writeableStore.Put(RegistrationToApiLearnerQuerySettingId, registrationToApiLearnerQuerySettingValue);
            }
        }
        /// <summary>
        /// Registers the schema and integration-migration settings. Each entry is added under its
        /// own id in both collections, and none has an alternate name. The three query settings
        /// have a null default, the column lists have an empty default, and the bool flags mix
        /// "true" and "false" defaults.
        /// </summary>
        private static void InitializeSchemaSettings()
        {
            // The empty default (not null) pairs with the "If given" wording of the description:
            // empty means use the built-in schema.
            SettingDefinition customTargetSchemaSetting = new SettingDefinition(CustomTargetSchemaSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", "", null, true, "If given, use the file given here as the XML schema definition instead of the one included in Engine.");
            AllSettings.Add(CustomTargetSchemaSettingId, customTargetSchemaSetting);
            AllAliases.Add(CustomTargetSchemaSettingId, customTargetSchemaSetting);
            
            // Defaults to "false", so the upgrade stops on foreign keys that involve an Engine
            // table and a customer table, unless this is turned on.
            SettingDefinition dropExternalForeignKeysSetting = new SettingDefinition(DropExternalForeignKeysSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "false", null, false, "If false (default), the upgrade will fail upon encountering foreign keys that involve an Engine table and a customer\'s table. If true, the upgrade will instead issue a warning and then drop those foreign keys. It will not add the foreign key back at the end of the upgrade.");
            AllSettings.Add(DropExternalForeignKeysSettingId, dropExternalForeignKeysSetting);
            AllAliases.Add(DropExternalForeignKeysSettingId, dropExternalForeignKeysSetting);
            
            // The "delimitedString" tag ties this setting to the ParseDelimitedString and
            // SerializeAsDelimitedString helpers used by the matching accessor. The empty default
            // means no explicit key columns.
            SettingDefinition externalPackageKeyColumnsSetting = new SettingDefinition(ExternalPackageKeyColumnsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "delimitedString", "", "", null, false, "Allows a customer to explicitly specify the definitions of external package key columns on ScormPackage. If used, the columns must match with the properties of the integration layer\'s implementation of ExternalPackageId.");
            AllSettings.Add(ExternalPackageKeyColumnsSettingId, externalPackageKeyColumnsSetting);
            AllAliases.Add(ExternalPackageKeyColumnsSettingId, externalPackageKeyColumnsSetting);
            
            SettingDefinition externalRegistrationKeyColumnsSetting = new SettingDefinition(ExternalRegistrationKeyColumnsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "delimitedString", "", "", null, false, "Allows a customer to explicitly specify the definitions of external registration key columns on ScormRegistration. If used, the columns must match with the properties of the integration layer\'s implementation of ExternalRegistrationId.");
            AllSettings.Add(ExternalRegistrationKeyColumnsSettingId, externalRegistrationKeyColumnsSetting);
            AllAliases.Add(ExternalRegistrationKeyColumnsSettingId, externalRegistrationKeyColumnsSetting);
            
            // Another delimitedString setting with an empty default; the two "extra columns"
            // settings differ only in which table they describe.
            SettingDefinition extraPackageColumnsSetting = new SettingDefinition(ExtraPackageColumnsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "delimitedString", "", "", null, false, "A comma-delimited list of column specifications for columns the customer added to ScormPackage, but are NOT part of the external key.");
            AllSettings.Add(ExtraPackageColumnsSettingId, extraPackageColumnsSetting);
            AllAliases.Add(ExtraPackageColumnsSettingId, extraPackageColumnsSetting);
            
            SettingDefinition extraRegistrationColumnsSetting = new SettingDefinition(ExtraRegistrationColumnsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "delimitedString", "", "", null, false, "A comma-delimited list of column specifications for columns the customer added to ScormRegistration, but are NOT part of the external key.");
            AllSettings.Add(ExtraRegistrationColumnsSettingId, extraRegistrationColumnsSetting);
            AllAliases.Add(ExtraRegistrationColumnsSettingId, extraRegistrationColumnsSetting);
            
            // Passes true for the ninth argument, like the other default-on safety flags in this
            // method, and defaults to "true".
            SettingDefinition haltOnSchemaValidationErrorsSetting = new SettingDefinition(HaltOnSchemaValidationErrorsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "true", null, true, "If true (default), the upgrade will raise an error and stop if it encounters schema validation errors for the package and registration tables (which contain customer-based keys). If disabled, such errors are ignored. Only disable this if instructed to by a TorsaNor support engineer.");
            AllSettings.Add(HaltOnSchemaValidationErrorsSettingId, haltOnSchemaValidationErrorsSetting);
            AllAliases.Add(HaltOnSchemaValidationErrorsSettingId, haltOnSchemaValidationErrorsSetting);
            
            // Defaults to "false" and passes false for the ninth argument, unlike most of the
            // default-true flags around it.
            SettingDefinition includeApiIntegrationSetting = new SettingDefinition(IncludeApiIntegrationSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "false", null, false, "This setting is often set automatically, but can sometimes be set manually. If given, tells the upgrade tool that it should include the Engine API-related columns.");
            AllSettings.Add(IncludeApiIntegrationSettingId, includeApiIntegrationSetting);
            AllAliases.Add(IncludeApiIntegrationSettingId, includeApiIntegrationSetting);
            
            // Defaults to "true"; setting it to false disables part of the integration column
            // validation.
            SettingDefinition validateIntegrationColumnsSetting = new SettingDefinition(ValidateIntegrationColumnsSettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "bool", "", "true", null, true, "This setting is mostly a safety precaution for some of the integration column validation. In the event that the upgrade tool is throwing an error about something it shouldn\'t, we can tell the customer to set this setting to false rather than make them wait for a new release.");
            AllSettings.Add(ValidateIntegrationColumnsSettingId, validateIntegrationColumnsSetting);
            AllAliases.Add(ValidateIntegrationColumnsSettingId, validateIntegrationColumnsSetting);
            
            // Null default with a "string" tag. The description states that the customer's
            // integration columns are passed to the query as parameters.
            SettingDefinition integrationToApiRegistrationIdQuerySetting = new SettingDefinition(IntegrationToApiRegistrationIdQuerySettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", null, null, false, "This setting must be provided for customers that are migrating from an integration layer to our API integration. This query returns a string that will be used as the registrations\' IDs when communicating with the API. The customer\'s current integration columns will be passed in as parameters.");
            AllSettings.Add(IntegrationToApiRegistrationIdQuerySettingId, integrationToApiRegistrationIdQuerySetting);
            AllAliases.Add(IntegrationToApiRegistrationIdQuerySettingId, integrationToApiRegistrationIdQuerySetting);
            
            SettingDefinition integrationToApiCourseIdQuerySetting = new SettingDefinition(IntegrationToApiCourseIdQuerySettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", null, null, false, "This setting must be provided for customers that are migrating from an integration layer to our API integration. This query returns a string that will be used as this packages\' IDs when communicating with the API. The customer\'s current integration columns will be passed in as parameters.");
            AllSettings.Add(IntegrationToApiCourseIdQuerySettingId, integrationToApiCourseIdQuerySetting);
            AllAliases.Add(IntegrationToApiCourseIdQuerySettingId, integrationToApiCourseIdQuerySetting);
            
            // The last registration in this method. The same null default applies, and the query
            // is expected to return one learner per registration row.
            SettingDefinition registrationToApiLearnerQuerySetting = new SettingDefinition(RegistrationToApiLearnerQuerySettingId, ConfigurationSettingsLevel.Upgrade, ConfigurationSettingPermission.Server, new LearningStandardValue[]{}, "string", "", null, null, false, "This setting must be provided for customers that are migrating from an integration layer to our API integration. Given a row from ScormRegistration (which will contain any integration layer-defined columns), the query must return a learner_id (which must be a unique varchar), learner_first_name, and learner_last_name for the learner associated with that registration.");
            AllSettings.Add(RegistrationToApiLearnerQuerySettingId, registrationToApiLearnerQuerySetting);
            AllAliases.Add(RegistrationToApiLearnerQuerySettingId, registrationToApiLearnerQuerySetting);
        }
        /// <summary>
        /// A bool accessor for a setting whose definition is not registered in this class part, so
        /// its default is not visible here. The bool.Parse and wrapping behaviour is the same as
        /// for the other bool properties.
        /// </summary>
        public virtual bool DropXapiTables
        {
            get
            {
                string dropXapiTablesSettingValue = InternalGetSettingById(DropXapiTablesSettingId, true);
                try
                {
                    return bool.Parse(dropXapiTablesSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse DropXapiTables value: " + dropXapiTablesSettingValue, e);
                    throw new ConfigurationSettingException(DropXapiTablesSettingId, dropXapiTablesSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string dropXapiTablesSettingValue = SerializeObject(value);
                ValidateSetting(DropXapiTablesSettingId, dropXapiTablesSettingValue);
                writeableStore.Put(DropXapiTablesSettingId, dropXapiTablesSettingValue);
            }
        }
        /// <summary>
        /// Same bool pattern as DropXapiTables; no default is registered in this class part, so an
        /// unset value succeeds only if InternalGetSettingById supplies parseable text.
        /// </summary>
        public virtual bool DropLaunchHistory
        {
            get
            {
                string dropLaunchHistorySettingValue = InternalGetSettingById(DropLaunchHistorySettingId, true);
                try
                {
                    return bool.Parse(dropLaunchHistorySettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse DropLaunchHistory value: " + dropLaunchHistorySettingValue, e);
                    throw new ConfigurationSettingException(DropLaunchHistorySettingId, dropLaunchHistorySettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string dropLaunchHistorySettingValue = SerializeObject(value);
                ValidateSetting(DropLaunchHistorySettingId, dropLaunchHistorySettingValue);
                writeableStore.Put(DropLaunchHistorySettingId, dropLaunchHistorySettingValue);
            }
        }
        /// <summary>
        /// Same bool pattern, again with no definition registered in this class part.
        /// </summary>
        public virtual bool SkipXapiFileStoreMigrations
        {
            get
            {
                string skipXapiFileStoreMigrationsSettingValue = InternalGetSettingById(SkipXapiFileStoreMigrationsSettingId, true);
                try
                {
                    return bool.Parse(skipXapiFileStoreMigrationsSettingValue);
                }
                catch
                (Exception e)
                {
                    // The name in this log text is spelled "SkipxAPIFileStoreMigrations", not as
                    // the property is spelled, so log searches must use that form.
                    Logger.Error("Could not parse SkipxAPIFileStoreMigrations value: " + skipXapiFileStoreMigrationsSettingValue, e);
                    throw new ConfigurationSettingException(SkipXapiFileStoreMigrationsSettingId, skipXapiFileStoreMigrationsSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                string skipXapiFileStoreMigrationsSettingValue = SerializeObject(value);
                ValidateSetting(SkipXapiFileStoreMigrationsSettingId, skipXapiFileStoreMigrationsSettingValue);
                writeableStore.Put(SkipXapiFileStoreMigrationsSettingId, skipXapiFileStoreMigrationsSettingValue);
            }
        }
        /// <summary>
        /// Returns the phase names as an array via ParseDelimitedString. Like the three properties
        /// above it, its definition is not registered in any of the three initializers here.
        /// </summary>
        public virtual string[] SkippedPhases
        {
            get
            {
                string skippedPhasesSettingValue = InternalGetSettingById(SkippedPhasesSettingId, true);
                try
                {
                    // A parse failure here surfaces as ConfigurationSettingException for
                    // SkippedPhasesSettingId, with the raw text both logged and attached.
                    return ParseDelimitedString(skippedPhasesSettingValue);
                }
                catch
                (Exception e)
                {
                    Logger.Error("Could not parse SkippedPhases value: " + skippedPhasesSettingValue, e);
                    throw new ConfigurationSettingException(SkippedPhasesSettingId, skippedPhasesSettingValue, "The value is not valid", e);
                }
            }
            set
            {
                // The setter joins the array before validation, as the other string-array
                // properties do, so the stored form matches what ParseDelimitedString reads back.
                string skippedPhasesSettingValue = SerializeAsDelimitedString(value);
                ValidateSetting(SkippedPhasesSettingId, skippedPhasesSettingValue);
                writeableStore.Put(SkippedPhasesSettingId, skippedPhasesSettingValue);
            }
        }
    }
}
