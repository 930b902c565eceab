using System;
using System.Linq;
using System.Xml.Schema;
using System.Net;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// A class that provides simple access to the application's configuration.
    /// </summary>
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// Registers every rollup postback setting twice, once in AllSettings and once in
        /// AllAliases, both under its own id. Lookups by id and by alias then return the same
        /// definition object. Each id may be added only once per map, so this should run only once.
        /// </summary>
        static void InitializeApiRollupSettings()
        {
            //----------------------------
            // ApiRollupRegistrationPostBackUrl
            //----------------------------
            var s1 = new SettingDefinition(
                ApiRollupRegistrationPostBackUrlSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "string",
                "",
                "",
                null,
                false,
                "Specifies a URL to which to post activity and status data within an interval in which dirty data is available or as soon as possible when the course is completed. You can use the value 'noop' to disable postbacks configured at a lower level (e.g., disable postbacks for a single tenant when a postback url has been configured at the system level)."
            );
            // A setting must be in both maps. If it is only in AllSettings, it cannot be found by
            // alias.
            AllSettings.Add(ApiRollupRegistrationPostBackUrlSettingId, s1);
            AllAliases.Add(ApiRollupRegistrationPostBackUrlSettingId, s1);

            //----------------------------
            // ApiRollupRegistrationSynchronous
            //----------------------------
            var s2 = new SettingDefinition(
                ApiRollupRegistrationSynchronousSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "bool",
                "",
                "true",
                null,
                false,
                "The initial attempt to post registration data will occur synchronously as the course is being completed."
            );
            AllSettings.Add(ApiRollupRegistrationSynchronousSettingId, s2);
            AllAliases.Add(ApiRollupRegistrationSynchronousSettingId, s2);

            //----------------------------
            // ApiRollupRegistrationAuthType
            //----------------------------
            var s3 = new SettingDefinition(
                ApiRollupRegistrationAuthTypeSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "string",
                "",
                "httpbasic",
                null,
                false,
                "Indicates how to authorize against the given postbackurl, can be 'form' or 'httpbasic'. If form authentication, the username and password for authentication are submitted as form fields 'username' and 'password', and the registration data as the form field 'data'. If httpbasic authentication is used, the username and password are placed in the standard Authorization HTTP header, and the registration data is the body of the message. This field is set to 'httpbasic' by default."
            );
            AllSettings.Add(ApiRollupRegistrationAuthTypeSettingId, s3);
            AllAliases.Add(ApiRollupRegistrationAuthTypeSettingId, s3);

            //----------------------------
            // ApiRollupRegistrationAuthUser
            //----------------------------
            var s4 = new SettingDefinition(
                ApiRollupRegistrationAuthUserSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "string",
                "",
                "",
                null,
                false,
                "User name to use when posting registration data."
            );
            AllSettings.Add(ApiRollupRegistrationAuthUserSettingId, s4);
            AllAliases.Add(ApiRollupRegistrationAuthUserSettingId, s4);

            //----------------------------
            // ApiRollupRegistrationAuthPassword
            //----------------------------
            var s5 = new SettingDefinition(
                ApiRollupRegistrationAuthPasswordSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "secretString",
                "",
                "",
                null,
                false,
                "Password to use when posting registration data."
            );
            AllSettings.Add(ApiRollupRegistrationAuthPasswordSettingId, s5);
            AllAliases.Add(ApiRollupRegistrationAuthPasswordSettingId, s5);

            //----------------------------
            // ApiRollupRegistrationFormat
            //----------------------------
            var s6 = new SettingDefinition(
                ApiRollupRegistrationFormatSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "string",
                "",
                "activity",
                null,
                false,
                "Level of detail in the information that provided when posting registration data. It may be one of three values: 'course' (course summary), 'activity' (activity summary, or 'full' (full detail), and is set to 'activity' by default. The information will be posted as JSON, using the schemas for the registration /progress or /progress/detail resources depending on the format selected, with an additional wrapper specifying the registration ID."
            );
            AllSettings.Add(ApiRollupRegistrationFormatSettingId, s6);
            AllAliases.Add(ApiRollupRegistrationFormatSettingId, s6);

            //----------------------------
            // ApiPostbackTimeoutSeconds
            //----------------------------
            var s7 = new SettingDefinition(
                ApiPostbackTimeoutSecondsSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "int",
                "ApiRollupRegistrationTimeoutSeconds",
                "10",
                null,
                false,
                "Timeout in seconds for API rollup registration postback."
            );
            // The timeout and data model version are Tenant-level, while the other rollup settings
            // are Registration-level. Keep the level consistent with how each value is looked up
            // when moving a setting between groups.
            AllSettings.Add(ApiPostbackTimeoutSecondsSettingId, s7);
            AllAliases.Add(ApiPostbackTimeoutSecondsSettingId, s7);
            // This uses the indexer, not Add, so it also maps the older name
            // "ApiRollupRegistrationTimeoutSeconds" (the alias given in the definition) to the
            // same definition as the id. Writing it again replaces the entry rather than failing,
            // so lookups by either name reach s7.
            AllAliases["ApiRollupRegistrationTimeoutSeconds"] = s7;

            //----------------------------
            // ApiPostbackDataModelVersion
            //----------------------------
            var s8 = new SettingDefinition(
                ApiPostbackDataModelVersionSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "Enum.ApiVersion",
                "",
                "v2",
                null,
                false,
                "The API version that will be used to determine the contents and format of API postbacks."
            );
            AllSettings.Add(ApiPostbackDataModelVersionSettingId, s8);
            AllAliases.Add(ApiPostbackDataModelVersionSettingId, s8);

            //----------------------------
            // ApiRollupRegistrationDuringSession
            //----------------------------
            var s9 = new SettingDefinition(
                ApiRollupRegistrationDuringSessionSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new LearningStandardValue[] { },
                "bool",
                "",
                "true",
                null,
                false,
                "Should rollup registration postbacks be sent during a learning session, instead of waiting for the learner to exit?."
            );
            AllSettings.Add(ApiRollupRegistrationDuringSessionSettingId, s9);
            AllAliases.Add(ApiRollupRegistrationDuringSessionSettingId, s9);
        }


        //
        // Main setting accessors
        //

        /// <summary>
        /// Should pooled database connections be used for tenant/system configuration information?
        /// Type: boolean
        /// </summary>
        public virtual bool SystemDatabaseEnabled
        {
            // Every getter follows the same pattern: read the raw string, convert it inline, and
            // on any failure log the raw value and rethrow it as ConfigurationSettingException,
            // keeping the original as the inner exception. Callers therefore only need to catch
            // that one type.
            get
            {
                string s = InternalGetSettingById(SystemDatabaseEnabledSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return Boolean.Parse(s);
                }
                catch(Exception e)
                {
                    // The raw value is written into the log message, so whatever is stored for
                    // this id shows up in the logs when parsing fails.
                    Logger.Error("Could not parse SystemDatabaseEnabled value: " + s, e);
                    throw new ConfigurationSettingException(SystemDatabaseEnabledSettingId, s, "The value is not valid", e);
                }
            }

            // Every setter follows the same order: serialize, validate, then write. Validation
            // comes before Put, so a value that fails validation never reaches the writable store.
            set
            {
                // The value is serialized to the same string form the getter parses, so what is
                // written here reads back through Boolean.Parse.
                string s = SerializeObject(value);
                ValidateSetting(SystemDatabaseEnabledSettingId, s);
                writeableStore.Put(SystemDatabaseEnabledSettingId, s);
            }
        }

        /// <summary>
        /// Is a system database in use, and are tenant-level settings stored in that database?
        /// Type: boolean
        /// </summary>
        public virtual bool UseSystemDatabaseForTenantSettings
        {
            get
            {
                string s = InternalGetSettingById(UseSystemDatabaseForTenantSettingsSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return Boolean.Parse(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse UseSystemDatabaseForTenantSettings value: " + s, e);
                    throw new ConfigurationSettingException(UseSystemDatabaseForTenantSettingsSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(UseSystemDatabaseForTenantSettingsSettingId, s);
                writeableStore.Put(UseSystemDatabaseForTenantSettingsSettingId, s);
            }
        }

        /// <summary>
        /// Database connection string for the system configuration database.
        /// Type: string
        /// </summary>
        public virtual string SystemDatabaseConnectionString
        {
            get
            {
                string s = InternalGetSettingById(SystemDatabaseConnectionStringSettingId, true);
            
                try
                {
                    // A string setting is returned as read, with no conversion. An empty or null
                    // stored value reaches the caller unchanged.
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse SystemDatabaseConnectionString value: " + s, e);
                    throw new ConfigurationSettingException(SystemDatabaseConnectionStringSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(SystemDatabaseConnectionStringSettingId, s);
                writeableStore.Put(SystemDatabaseConnectionStringSettingId, s);
            }
        }

        /// <summary>
        /// Database schema name, for systems using database schemas. Don't include the '.' character in the value. Note this just adds a prefix, if DB procedures are used, they still need to be properly created in the schema specified. Alternatively you may choose to specify "Database" in your connection string.
        /// Type: string
        /// </summary>
        public virtual string DatabaseSchema
        {
            get
            {
                string s = InternalGetSettingById(DatabaseSchemaSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DatabaseSchema value: " + s, e);
                    throw new ConfigurationSettingException(DatabaseSchemaSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DatabaseSchemaSettingId, s);
                writeableStore.Put(DatabaseSchemaSettingId, s);
            }
        }

        /// <summary>
        /// Database connection string for the primary tenant database.
        /// Type: string
        /// </summary>
        public virtual string TenantDatabaseConnectionString
        {
            get
            {
                string s = InternalGetSettingById(TenantDatabaseConnectionStringSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse TenantDatabaseConnectionString value: " + s, e);
                    throw new ConfigurationSettingException(TenantDatabaseConnectionStringSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(TenantDatabaseConnectionStringSettingId, s);
                writeableStore.Put(TenantDatabaseConnectionStringSettingId, s);
            }
        }

        /// <summary>
        /// Optional database connection string for a read replica. This database will executed read only queries (leaderboards, some reports, etc)this database is under less load, the rest of the application will perform better.
        /// Type: string
        /// </summary>
        public virtual string TenantDatabaseReadReplicaConnectionString
        {
            get
            {
                string s = InternalGetSettingById(TenantDatabaseReadReplicaConnectionStringSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse TenantDatabaseReadReplicaConnectionString value: " + s, e);
                    throw new ConfigurationSettingException(TenantDatabaseReadReplicaConnectionStringSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(TenantDatabaseReadReplicaConnectionStringSettingId, s);
                writeableStore.Put(TenantDatabaseReadReplicaConnectionStringSettingId, s);
            }
        }

        /// <summary>
        /// Maximum allowable lag in MS for a read replica before falling back to the master database
        /// Type: int
        /// </summary>
        public virtual int ReadReplicaMaximumExpectedLagMS
        {
            get
            {
                string s = InternalGetSettingById(ReadReplicaMaximumExpectedLagMSSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return ParsePositiveInteger(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse ReadReplicaMaximumExpectedLagMS value: " + s, e);
                    throw new ConfigurationSettingException(ReadReplicaMaximumExpectedLagMSSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(ReadReplicaMaximumExpectedLagMSSettingId, s);
                writeableStore.Put(ReadReplicaMaximumExpectedLagMSSettingId, s);
            }
        }

        /// <summary>
        /// The method to use for data persistence.
        /// Type: string
        /// </summary>
        public virtual string DataPersistenceEngine
        {
            get
            {
                string s = InternalGetSettingById(DataPersistenceEngineSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DataPersistenceEngine value: " + s, e);
                    throw new ConfigurationSettingException(DataPersistenceEngineSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DataPersistenceEngineSettingId, s);
                writeableStore.Put(DataPersistenceEngineSettingId, s);
            }
        }

        /// <summary>
        /// Database timeout in seconds
        /// Type: int
        /// </summary>
        public virtual int DatabaseTimeoutSeconds
        {
            get
            {
                string s = InternalGetSettingById(DatabaseTimeoutSecondsSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return ParseNonNegativeInteger(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DatabaseTimeoutSeconds value: " + s, e);
                    throw new ConfigurationSettingException(DatabaseTimeoutSecondsSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DatabaseTimeoutSecondsSettingId, s);
                writeableStore.Put(DatabaseTimeoutSecondsSettingId, s);
            }
        }

        /// <summary>
        /// The number of times to retry a database operation that fails due to an error that indicates that a retry would be appropriate, such as a deadlock or connection error.
        /// Type: int
        /// </summary>
        public virtual int DatabaseRetryCount
        {
            get
            {
                string s = InternalGetSettingById(DatabaseRetryCountSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return ParseNonNegativeInteger(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DatabaseRetryCount value: " + s, e);
                    throw new ConfigurationSettingException(DatabaseRetryCountSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DatabaseRetryCountSettingId, s);
                writeableStore.Put(DatabaseRetryCountSettingId, s);
            }
        }

        /// <summary>
        /// The assembly of the platform specific data helper class
        /// Type: string
        /// </summary>
        public virtual string DataHelperAssemblyName
        {
            get
            {
                string s = InternalGetSettingById(DataHelperAssemblyNameSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DataHelperAssemblyName value: " + s, e);
                    throw new ConfigurationSettingException(DataHelperAssemblyNameSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DataHelperAssemblyNameSettingId, s);
                writeableStore.Put(DataHelperAssemblyNameSettingId, s);
            }
        }

        /// <summary>
        /// The fully-qualified class name of the platform specific data helper class.
        /// Type: string
        /// </summary>
        public virtual string DataHelperClassName
        {
            get
            {
                string s = InternalGetSettingById(DataHelperClassNameSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DataHelperClassName value: " + s, e);
                    throw new ConfigurationSettingException(DataHelperClassNameSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DataHelperClassNameSettingId, s);
                writeableStore.Put(DataHelperClassNameSettingId, s);
            }
        }

        /// <summary>
        /// The assembly of the data persistence classes
        /// Type: string
        /// </summary>
        public virtual string DataPersistenceAssemblyName
        {
            get
            {
                string s = InternalGetSettingById(DataPersistenceAssemblyNameSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DataPersistenceAssemblyName value: " + s, e);
                    throw new ConfigurationSettingException(DataPersistenceAssemblyNameSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DataPersistenceAssemblyNameSettingId, s);
                writeableStore.Put(DataPersistenceAssemblyNameSettingId, s);
            }
        }

        /// <summary>
        /// The fully-qualified class name of the class for persisting data to the data storage used.
        /// Type: string
        /// </summary>
        public virtual string DataPersistencePersistClassName
        {
            get
            {
                string s = InternalGetSettingById(DataPersistencePersistClassNameSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DataPersistencePersistClassName value: " + s, e);
                    throw new ConfigurationSettingException(DataPersistencePersistClassNameSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DataPersistencePersistClassNameSettingId, s);
                writeableStore.Put(DataPersistencePersistClassNameSettingId, s);
            }
        }

        /// <summary>
        /// The fully-qualified class name of the class for retrieving data from the data storage used.
        /// Type: string
        /// </summary>
        public virtual string DataPersistenceRetrieveClassName
        {
            get
            {
                string s = InternalGetSettingById(DataPersistenceRetrieveClassNameSettingId, true);
            
                try
                {
                    return s;
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse DataPersistenceRetrieveClassName value: " + s, e);
                    throw new ConfigurationSettingException(DataPersistenceRetrieveClassNameSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(DataPersistenceRetrieveClassNameSettingId, s);
                writeableStore.Put(DataPersistenceRetrieveClassNameSettingId, s);
            }
        }

        /// <summary>
        /// Longest allowable string length that can be persisted. Any entries longer than this will cause an exception to be thrown. This is used to help detect infinite loops. It's optional, if not specified it will use the default value. Examples: 100 is one hundred, 5000000 is 5 million
        /// Type: int
        /// </summary>
        public virtual int MaxPersistableStringLength
        {
            get
            {
                string s = InternalGetSettingById(MaxPersistableStringLengthSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return ParsePositiveInteger(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse MaxPersistableStringLength value: " + s, e);
                    throw new ConfigurationSettingException(MaxPersistableStringLengthSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(MaxPersistableStringLengthSettingId, s);
                writeableStore.Put(MaxPersistableStringLengthSettingId, s);
            }
        }

        /// <summary>
        /// SqlServer and Oracle have a character limit for tenant IDs. This defines how long the ID can be. PLEASE NOTE: while this may define EXACTLY how long a tenant id can be, default tenants have an ID length of 20. If the TenantIdLength is larger than 20, you will not be able to create users for the default tenant. In most cases the default length is sufficient.
        /// Type: int
        /// </summary>
        public virtual int TenantIdLength
        {
            get
            {
                string s = InternalGetSettingById(TenantIdLengthSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return ParsePositiveInteger(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse TenantIdLength value: " + s, e);
                    throw new ConfigurationSettingException(TenantIdLengthSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(TenantIdLengthSettingId, s);
                writeableStore.Put(TenantIdLengthSettingId, s);
            }
        }

        /// <summary>
        /// Some DBs do not have GUID as a primary key type, when this is false we're using a char type
        /// Type: boolean
        /// </summary>
        public virtual bool UseGuidAsObjectId
        {
            get
            {
                string s = InternalGetSettingById(UseGuidAsObjectIdSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return Boolean.Parse(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse UseGuidAsObjectId value: " + s, e);
                    throw new ConfigurationSettingException(UseGuidAsObjectIdSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(UseGuidAsObjectIdSettingId, s);
                writeableStore.Put(UseGuidAsObjectIdSettingId, s);
            }
        }

        /// <summary>
        /// Specify table name mappings. This setting can be used to have tables whose DB tables have different names than the internal name in the code. For example aicc_node would be mapped to the value "aicc_node=mycourse_node" if your database tables have "mycourse" in their name instead of "aicc_courseid". Separate each entry with a semicolon and a space e.g. put "; " between each mapping. In normal cases you will not need this entry, so it will probably not be needed.
        /// Type: TableMapping
        /// </summary>
        public virtual TableMapping TableNameMapping
        {
            get
            {
                string s = InternalGetSettingById(TableNameMappingSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return ParseTableMapping(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse TableNameMapping value: " + s, e);
                    throw new ConfigurationSettingException(TableNameMappingSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                // This uses SerializeTableMapping instead of SerializeObject so that the stored
                // text has the same layout that ParseTableMapping reads back.
                string s = SerializeTableMapping(value);
                ValidateSetting(TableNameMappingSettingId, s);
                writeableStore.Put(TableNameMappingSettingId, s);
            }
        }

        /// <summary>
        /// True if LOBs should be used (slower, but handles very large data), or false if a plain text type (that cannot store very large data) should be used.
        /// Type: boolean
        /// </summary>
        public virtual bool StoreRuntimeDataAsLob
        {
            get
            {
                string s = InternalGetSettingById(StoreRuntimeDataAsLobSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return Boolean.Parse(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse StoreRuntimeDataAsLob value: " + s, e);
                    throw new ConfigurationSettingException(StoreRuntimeDataAsLobSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(StoreRuntimeDataAsLobSettingId, s);
                writeableStore.Put(StoreRuntimeDataAsLobSettingId, s);
            }
        }

        /// <summary>
        /// Use native postgres upsert statements.
        /// Type: boolean
        /// </summary>
        public virtual bool UseNativePostgreSqlUpserts
        {
            get
            {
                string s = InternalGetSettingById(UseNativePostgreSqlUpsertsSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return Boolean.Parse(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse UseNativePostgreSqlUpserts value: " + s, e);
                    throw new ConfigurationSettingException(UseNativePostgreSqlUpsertsSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(UseNativePostgreSqlUpsertsSettingId, s);
                writeableStore.Put(UseNativePostgreSqlUpsertsSettingId, s);
            }
        }

        /// <summary>
        /// Find the threshold (in the format HH:mm:ss:fffffff) used to re-synchronize the app server with the database server (default is every 2 hours on the hour).
        /// Type: int
        /// </summary>
        public virtual int ServerTimeSynchronizationThreshold
        {
            get
            {
                string s = InternalGetSettingById(ServerTimeSynchronizationThresholdSettingId, true);
            
                try
                {
                    // Could call ConvertObject, but recreating the code here results in faster execution
                    return int.Parse(s);
                }
                catch(Exception e)
                {
                    Logger.Error("Could not parse ServerTimeSynchronizationThreshold value: " + s, e);
                    throw new ConfigurationSettingException(ServerTimeSynchronizationThresholdSettingId, s, "The value is not valid", e);
                }
            }

            set
            {
                string s = SerializeObject(value);
                ValidateSetting(ServerTimeSynchronizationThresholdSettingId, s);
                writeableStore.Put(ServerTimeSynchronizationThresholdSettingId, s);
            }
        }
    }
}
