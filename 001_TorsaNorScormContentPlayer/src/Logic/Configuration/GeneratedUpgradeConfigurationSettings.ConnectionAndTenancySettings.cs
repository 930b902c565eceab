/*
 * Defines typed accessors for upgrade configuration settings and registers a definition for each
 * setting in two shared static dictionaries. The static constructor creates a logger, a
 * case-insensitive alias map and a settings map, then runs a chain of Initialize methods that fill
 * those maps; the connection-information and tenancy groups are defined here. Each instance
 * property reads raw text through the base class's InternalGetSettingById and converts it with a
 * parser suited to its type. A conversion failure is logged and rethrown as
 * ConfigurationSettingException. Each setter serializes the value, validates it and then writes it
 * to the writeable store given to the constructor. HasDefinition and GetDefinition look up ids and
 * aliases in the alias map.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    using log4net;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A collection of static and instance methods for working with settings related to upgrade.
    /// </summary>
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// Determines whether there is a definition for the given setting key or not.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool HasDefinition( string id )
        {
            // Checks AllAliases rather than AllSettings, so a registered alias such as
            // "InstallSystemTables" counts as well as a canonical id. That map was built with
            // OrdinalIgnoreCase, so "installsystemtables" also returns true. A null id makes
            // Dictionary.ContainsKey throw ArgumentNullException instead of returning false.
            return AllAliases.ContainsKey( id );
        }

        /// <summary>
        /// Returns the definition for the given setting key, or null
        /// if the key is not found.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static SettingDefinition GetDefinition( string id )
        {
            // Canonical ids and aliases resolve through the same case-insensitive map, so
            // "SourceSystemConnectionString" and SourceSystemDatabaseConnectionStringSettingId
            // return the same SettingDefinition object. The ContainsKey test turns an unknown id
            // into a null result instead of the KeyNotFoundException the indexer alone would
            // raise. A null id still throws, from ContainsKey.
            if ( AllAliases.ContainsKey( id ) )
            {
                return AllAliases[ id ];
            }
            return null;
        }

        /// <summary>
        /// Static constructor.
        /// </summary>
        static GeneratedUpgradeConfigurationSettings()
        {
            // The logger is static and shared by every instance. Each property getter uses it to
            // record a stored value it could not convert, just before throwing.
            Logger = Logging.LoggingFacade.GetLogger( typeof( GeneratedUpgradeConfigurationSettings ) );
            // Keys here are compared ignoring case, so two ids or aliases that differ only in
            // letter case count as one key. An Add of such a pair from any Initialize method
            // throws.
            AllAliases = new Dictionary<string, SettingDefinition>( StringComparer.OrdinalIgnoreCase );
            // Uses the default case-sensitive comparer and is keyed only by canonical ids, one
            // entry per definition, while AllAliases also holds alias names. Both maps must exist
            // before the Initialize calls below, because those calls add to them.
            AllSettings = new Dictionary<string, SettingDefinition>();

            // Initialize setting definitions.
            InitializeUpgradeConnectionInformationSettings();
            // Runs as part of type initialization, before any static or instance member of the
            // class can be used. Each group registers with Dictionary.Add, so an id registered by
            // two groups throws ArgumentException here. A failed static constructor then surfaces
            // as TypeInitializationException on every later use of the class. Alias entries are
            // written with the indexer instead, so an alias set by a later group silently replaces
            // one set earlier.
            InitializeUpgradeTenancySettings();
            InitializeUpgradePerformanceSettings();
            InitializeUpgradeCloudSettings();
            InitializeSchemaSettings();
            InitializeMigrationSettings();
            InitializeDeduplicationSettings();
            InitializeDebugSettings();
            InitializeIntegrationLayerSettings();
            InitializeXapiSettings();
            InitializeLrsSettings();
            InitializeLrsAuthSettings();
            InitializeApiSettings();
            InitializeCORSSettings();
            InitializeApiRollupSettings();
            InitializeDatabaseSettings();
            InitializeUpsertSettings();
            InitializeJdbcSettings();
            InitializeTenancySettings();
            InitializeProxiedRequestsSettings();
            InitializeEncryptionSettings();
            InitializeExternalIdSerializationSettings();
            InitializeMiscSettings();
            InitializeConfigurationCacheSettings();
            InitializeOfflineSettings();
            InitializeConcurrentLaunchSettings();
            InitializeLaunchHistoryExpirationSettings();
            InitializexApiStatementPipeSettings();
            InitializeDeliverCustomizationSettings();
            InitializePlayerSettings();
            InitializePlayerNavigationSettings();
            InitializePlayerLaunchBehaviorSettings();
            InitializePlayerRudimentarySequencingSettings();
            InitializePlayerRudimentaryRollupSettings();
            InitializePlayerCompatibilitySettings();
            InitializePlayerDebugSettings();
            InitializePlayerCommunicationSettings();
            InitializeDispatchSettings();
            InitializeContentConnectorsSettings();
            InitializeMediaContentSettings();
            InitializeLTISettings();
            InitializeContentVaultSettings();
            // This is the last group called. Only after it returns do HasDefinition and
            // GetDefinition see the settings of every group listed above.
            InitializeExperimentalSettings();
        }

        /// <summary>
        /// Instance constructor.
        /// </summary>
        /// <param name="store"></param>
        /// <param name="level"></param>
        public GeneratedUpgradeConfigurationSettings( IWriteableKeyValueStore store, ConfigurationSettingsLevel level )
            : base( store, level )
        {
            // Kept in a field of this partial class so every setter can write through
            // IWriteableKeyValueStore.Put. The same store, with the level, is also handed to the
            // base constructor.
            writeableStore = store;
        }

        // -- Settings  -------------------

        /// <summary>
        /// Instance getter and setter for the SourceDataPersistenceEngine setting.
        /// </summary>
        public virtual string SourceDataPersistenceEngine
        {
            get
            {
                // Reads the raw stored text through the base class. The string settings in this
                // class return that text unchanged, so an unset or empty value reaches the caller
                // as whatever InternalGetSettingById yields, with no conversion here.
                String serialized = InternalGetSettingById( SourceDataPersistenceEngineSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse SourceDataPersistenceEngine value: " + serialized, e );
                    throw new ConfigurationSettingException( SourceDataPersistenceEngineSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                // Every setter in this class follows the same order: serialize the new value,
                // validate the serialized text against this setting id, then Put it. If
                // ValidateSetting throws, Put is never reached and the stored value stays as it
                // was.
                String serialized = SerializeObject( value );
                ValidateSetting( SourceDataPersistenceEngineSettingId, serialized );
                writeableStore.Put( SourceDataPersistenceEngineSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the SourceSystemDatabaseConnectionString setting.
        /// </summary>
        public virtual string SourceSystemDatabaseConnectionString
        {
            get
            {
                // Its definition also answers to the alias "SourceSystemConnectionString" through
                // GetDefinition and HasDefinition. This property, however, always reads by the
                // canonical id.
                String serialized = InternalGetSettingById( SourceSystemDatabaseConnectionStringSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse SourceSystemDatabaseConnectionString value: " + serialized, e );
                    throw new ConfigurationSettingException( SourceSystemDatabaseConnectionStringSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( SourceSystemDatabaseConnectionStringSettingId, serialized );
                writeableStore.Put( SourceSystemDatabaseConnectionStringSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the SourceTenantDatabaseConnectionString setting.
        /// </summary>
        public virtual string SourceTenantDatabaseConnectionString
        {
            get
            {
                // Its definition is also reachable by the alias "SourceTenantConnectionString" in
                // AllAliases. The read here uses the canonical id only.
                String serialized = InternalGetSettingById( SourceTenantDatabaseConnectionStringSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse SourceTenantDatabaseConnectionString value: " + serialized, e );
                    throw new ConfigurationSettingException( SourceTenantDatabaseConnectionStringSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( SourceTenantDatabaseConnectionStringSettingId, serialized );
                writeableStore.Put( SourceTenantDatabaseConnectionStringSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the SourceDatabaseSchema setting.
        /// </summary>
        public virtual string SourceDatabaseSchema
        {
            get
            {
                // Passes false as the second argument to InternalGetSettingById, while the other
                // connection settings in this group pass true.
                String serialized = InternalGetSettingById( SourceDatabaseSchemaSettingId, false );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse SourceDatabaseSchema value: " + serialized, e );
                    throw new ConfigurationSettingException( SourceDatabaseSchemaSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( SourceDatabaseSchemaSettingId, serialized );
                writeableStore.Put( SourceDatabaseSchemaSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the SourceDataHelperAssemblyName setting.
        /// </summary>
        public virtual string SourceDataHelperAssemblyName
        {
            get
            {
                // The helper assembly name and the helper class name are stored under separate
                // ids, and each is read on its own.
                String serialized = InternalGetSettingById( SourceDataHelperAssemblyNameSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse SourceDataHelperAssemblyName value: " + serialized, e );
                    throw new ConfigurationSettingException( SourceDataHelperAssemblyNameSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( SourceDataHelperAssemblyNameSettingId, serialized );
                writeableStore.Put( SourceDataHelperAssemblyNameSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the SourceDataHelperClassName setting.
        /// </summary>
        public virtual string SourceDataHelperClassName
        {
            get
            {
                String serialized = InternalGetSettingById( SourceDataHelperClassNameSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse SourceDataHelperClassName value: " + serialized, e );
                    throw new ConfigurationSettingException( SourceDataHelperClassNameSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( SourceDataHelperClassNameSettingId, serialized );
                writeableStore.Put( SourceDataHelperClassNameSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the TargetDataPersistenceEngine setting.
        /// </summary>
        public virtual string TargetDataPersistenceEngine
        {
            get
            {
                // The target-side getters mirror the source-side ones setting for setting. Each
                // reads its own Target setting id rather than the Source one.
                String serialized = InternalGetSettingById( TargetDataPersistenceEngineSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TargetDataPersistenceEngine value: " + serialized, e );
                    throw new ConfigurationSettingException( TargetDataPersistenceEngineSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( TargetDataPersistenceEngineSettingId, serialized );
                writeableStore.Put( TargetDataPersistenceEngineSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the TargetSystemDatabaseConnectionString setting.
        /// </summary>
        public virtual string TargetSystemDatabaseConnectionString
        {
            get
            {
                // Its definition is also registered under the alias
                // "TargetSystemConnectionString".
                String serialized = InternalGetSettingById( TargetSystemDatabaseConnectionStringSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TargetSystemDatabaseConnectionString value: " + serialized, e );
                    throw new ConfigurationSettingException( TargetSystemDatabaseConnectionStringSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( TargetSystemDatabaseConnectionStringSettingId, serialized );
                writeableStore.Put( TargetSystemDatabaseConnectionStringSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the TargetTenantDatabaseConnectionString setting.
        /// </summary>
        public virtual string TargetTenantDatabaseConnectionString
        {
            get
            {
                // Its definition is also registered under the alias
                // "TargetTenantConnectionString".
                String serialized = InternalGetSettingById( TargetTenantDatabaseConnectionStringSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TargetTenantDatabaseConnectionString value: " + serialized, e );
                    throw new ConfigurationSettingException( TargetTenantDatabaseConnectionStringSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( TargetTenantDatabaseConnectionStringSettingId, serialized );
                writeableStore.Put( TargetTenantDatabaseConnectionStringSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the TargetDatabaseSchema setting.
        /// </summary>
        public virtual string TargetDatabaseSchema
        {
            get
            {
                // As with SourceDatabaseSchema, passes false here, where the other target
                // connection settings pass true.
                String serialized = InternalGetSettingById( TargetDatabaseSchemaSettingId, false );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TargetDatabaseSchema value: " + serialized, e );
                    throw new ConfigurationSettingException( TargetDatabaseSchemaSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( TargetDatabaseSchemaSettingId, serialized );
                writeableStore.Put( TargetDatabaseSchemaSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the TargetDataHelperAssemblyName setting.
        /// </summary>
        public virtual string TargetDataHelperAssemblyName
        {
            get
            {
                // Only the name is returned; this getter loads nothing.
                String serialized = InternalGetSettingById( TargetDataHelperAssemblyNameSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TargetDataHelperAssemblyName value: " + serialized, e );
                    throw new ConfigurationSettingException( TargetDataHelperAssemblyNameSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( TargetDataHelperAssemblyNameSettingId, serialized );
                writeableStore.Put( TargetDataHelperAssemblyNameSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the TargetDataHelperClassName setting.
        /// </summary>
        public virtual string TargetDataHelperClassName
        {
            get
            {
                // Only the name is returned; resolving or creating the class is not done in this
                // getter.
                String serialized = InternalGetSettingById( TargetDataHelperClassNameSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TargetDataHelperClassName value: " + serialized, e );
                    throw new ConfigurationSettingException( TargetDataHelperClassNameSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( TargetDataHelperClassNameSettingId, serialized );
                writeableStore.Put( TargetDataHelperClassNameSettingId, serialized );
            }
        }

        /// <summary>
        /// Registers twelve definitions, six for the source side and six for the target side. All
        /// of them use the Upgrade level, Server permission, an empty LearningStandardValue array
        /// and the type name "string". Each is added to AllSettings and AllAliases under its id,
        /// and four of them also add an alias. It is called once, from the static constructor.
        /// </summary>
        private static void InitializeUpgradeConnectionInformationSettings()
        {
            // The sixth argument is empty here and no alias entry follows. Where that argument
            // holds a name, as for the connection strings below, the same name is added to
            // AllAliases right after the definition.
            SettingDefinition sourceDataPersistenceEngine = new SettingDefinition(
                SourceDataPersistenceEngineSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "A string (`sqlserver`, `mysql`, `postgresql`, or `oracle`) corresponding to the DBMS flavor in use for the source database." );
            // Add throws if the id is already present, so running this method again on the
            // populated maps would fail at its first definition.
            AllSettings.Add( SourceDataPersistenceEngineSettingId, sourceDataPersistenceEngine );
            AllAliases.Add( SourceDataPersistenceEngineSettingId, sourceDataPersistenceEngine );
            
            SettingDefinition sourceSystemDatabaseConnectionString = new SettingDefinition(
                SourceSystemDatabaseConnectionStringSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "SourceSystemConnectionString",
                null,
                null,
                false,
                "The connection string to use when connecting to the system schema on the source database." );
            AllSettings.Add( SourceSystemDatabaseConnectionStringSettingId, sourceSystemDatabaseConnectionString );
            AllAliases.Add( SourceSystemDatabaseConnectionStringSettingId, sourceSystemDatabaseConnectionString );
            // Written with the indexer rather than Add. If the alias already matches an existing
            // key, ignoring case, that entry is replaced instead of throwing. After this line, a
            // lookup of "sourcesystemconnectionstring" returns the same object that is stored
            // under the canonical id.
            AllAliases["SourceSystemConnectionString"] = sourceSystemDatabaseConnectionString;
            
            SettingDefinition sourceTenantDatabaseConnectionString = new SettingDefinition(
                SourceTenantDatabaseConnectionStringSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "SourceTenantConnectionString",
                null,
                null,
                false,
                "The connection string to use when connecting to the tenant schema on the source database." );
            AllSettings.Add( SourceTenantDatabaseConnectionStringSettingId, sourceTenantDatabaseConnectionString );
            AllAliases.Add( SourceTenantDatabaseConnectionStringSettingId, sourceTenantDatabaseConnectionString );
            // Same alias pattern: the sixth constructor argument and this indexer entry use the
            // same name.
            AllAliases["SourceTenantConnectionString"] = sourceTenantDatabaseConnectionString;
            
            SettingDefinition sourceDatabaseSchema = new SettingDefinition(
                SourceDatabaseSchemaSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "The DBMS-level schema to use when connecting to the source database. At this moment, it is not possible to specify different tenant and system DBMS schemas." );
            AllSettings.Add( SourceDatabaseSchemaSettingId, sourceDatabaseSchema );
            AllAliases.Add( SourceDatabaseSchemaSettingId, sourceDatabaseSchema );
            
            SettingDefinition sourceDataHelperAssemblyName = new SettingDefinition(
                SourceDataHelperAssemblyNameSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "The assembly containing the custom data helper class for the Engine instance. Used only in .NET." );
            // The source and target helper assembly definitions have identical description text;
            // only their ids tell them apart.
            AllSettings.Add( SourceDataHelperAssemblyNameSettingId, sourceDataHelperAssemblyName );
            AllAliases.Add( SourceDataHelperAssemblyNameSettingId, sourceDataHelperAssemblyName );
            
            SettingDefinition sourceDataHelperClassName = new SettingDefinition(
                SourceDataHelperClassNameSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "The fully-qualified name of the class to be used as the Data Helper for the source database." );
            AllSettings.Add( SourceDataHelperClassNameSettingId, sourceDataHelperClassName );
            AllAliases.Add( SourceDataHelperClassNameSettingId, sourceDataHelperClassName );
            
            SettingDefinition targetDataPersistenceEngine = new SettingDefinition(
                TargetDataPersistenceEngineSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "A string (`sqlserver`, `mysql`, `postgresql`, or `oracle`) corresponding to the DBMS flavor in use for the target database." );
            // The target half repeats the source half field for field. The only differences are
            // the ids, the alias names and the descriptions.
            AllSettings.Add( TargetDataPersistenceEngineSettingId, targetDataPersistenceEngine );
            AllAliases.Add( TargetDataPersistenceEngineSettingId, targetDataPersistenceEngine );
            
            SettingDefinition targetSystemDatabaseConnectionString = new SettingDefinition(
                TargetSystemDatabaseConnectionStringSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "TargetSystemConnectionString",
                null,
                null,
                false,
                "The connection string to use when connecting to the system schema on the target database." );
            AllSettings.Add( TargetSystemDatabaseConnectionStringSettingId, targetSystemDatabaseConnectionString );
            AllAliases.Add( TargetSystemDatabaseConnectionStringSettingId, targetSystemDatabaseConnectionString );
            // Indexer write, so this alias overwrites any existing key that matches it ignoring
            // case.
            AllAliases["TargetSystemConnectionString"] = targetSystemDatabaseConnectionString;
            
            SettingDefinition targetTenantDatabaseConnectionString = new SettingDefinition(
                TargetTenantDatabaseConnectionStringSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "TargetTenantConnectionString",
                null,
                null,
                false,
                "The connection string to use when connecting to the tenant schema on the target database." );
            AllSettings.Add( TargetTenantDatabaseConnectionStringSettingId, targetTenantDatabaseConnectionString );
            AllAliases.Add( TargetTenantDatabaseConnectionStringSettingId, targetTenantDatabaseConnectionString );
            // Last alias of this group. With it, AllAliases holds the twelve ids plus four alias
            // names.
            AllAliases["TargetTenantConnectionString"] = targetTenantDatabaseConnectionString;
            
            SettingDefinition targetDatabaseSchema = new SettingDefinition(
                TargetDatabaseSchemaSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "The DBMS-level schema to use when connecting to the target database. At this moment, it is not possible to specify different tenant and system DBMS schemas." );
            AllSettings.Add( TargetDatabaseSchemaSettingId, targetDatabaseSchema );
            AllAliases.Add( TargetDatabaseSchemaSettingId, targetDatabaseSchema );
            
            SettingDefinition targetDataHelperAssemblyName = new SettingDefinition(
                TargetDataHelperAssemblyNameSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "The assembly containing the custom data helper class for the Engine instance. Used only in .NET." );
            AllSettings.Add( TargetDataHelperAssemblyNameSettingId, targetDataHelperAssemblyName );
            AllAliases.Add( TargetDataHelperAssemblyNameSettingId, targetDataHelperAssemblyName );
            
            SettingDefinition targetDataHelperClassName = new SettingDefinition(
                TargetDataHelperClassNameSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                null,
                null,
                false,
                "The fully-qualified name of the class to be used as the Data Helper for the target database." );
            AllSettings.Add( TargetDataHelperClassNameSettingId, targetDataHelperClassName );
            AllAliases.Add( TargetDataHelperClassNameSettingId, targetDataHelperClassName );
                    }
        /// <summary>
        /// Instance getter and setter for the TargetTenant setting.
        /// </summary>
        public virtual string TargetTenant
        {
            get
            {
                // The definition for this setting passes an empty string, not null, as its seventh
                // constructor argument. What an unset value reads as is decided by
                // InternalGetSettingById in the base class.
                String serialized = InternalGetSettingById( TargetTenantSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TargetTenant value: " + serialized, e );
                    throw new ConfigurationSettingException( TargetTenantSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                // A null or empty tenant goes through SerializeObject and ValidateSetting like any
                // other value; this setter makes no special case for blank input.
                String serialized = SerializeObject( value );
                ValidateSetting( TargetTenantSettingId, serialized );
                writeableStore.Put( TargetTenantSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the PackageToTenantQuery setting.
        /// </summary>
        public virtual string PackageToTenantQuery
        {
            get
            {
                // Returned as raw text. This getter does no substitution of placeholders or
                // parameters in the query.
                String serialized = InternalGetSettingById( PackageToTenantQuerySettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse PackageToTenantQuery value: " + serialized, e );
                    throw new ConfigurationSettingException( PackageToTenantQuerySettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( PackageToTenantQuerySettingId, serialized );
                writeableStore.Put( PackageToTenantQuerySettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the TenantIdCacheSize setting.
        /// </summary>
        public virtual int TenantIdCacheSize
        {
            get
            {
                String serialized = InternalGetSettingById( TenantIdCacheSizeSettingId, true );
                try
                {
                    // Conversion and any range check happen inside ParsePositiveInteger. Any
                    // exception it throws is logged together with the raw text, then rethrown as
                    // ConfigurationSettingException. That exception carries the setting id, the
                    // raw text and the original exception as its inner exception, so callers catch
                    // one exception type for any stored value that cannot be converted.
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse TenantIdCacheSize value: " + serialized, e );
                    throw new ConfigurationSettingException( TenantIdCacheSizeSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                // ValidateSetting receives the serialized text, not the int itself.
                String serialized = SerializeObject( value );
                ValidateSetting( TenantIdCacheSizeSettingId, serialized );
                writeableStore.Put( TenantIdCacheSizeSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the ZeroTenantOverride setting.
        /// </summary>
        public virtual string ZeroTenantOverride
        {
            get
            {
                String serialized = InternalGetSettingById( ZeroTenantOverrideSettingId, true );
                try
                {
                    return serialized;
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse ZeroTenantOverride value: " + serialized, e );
                    throw new ConfigurationSettingException( ZeroTenantOverrideSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( ZeroTenantOverrideSettingId, serialized );
                writeableStore.Put( ZeroTenantOverrideSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the UpgradeSystemTables setting.
        /// </summary>
        public virtual bool UpgradeSystemTables
        {
            get
            {
                String serialized = InternalGetSettingById( UpgradeSystemTablesSettingId, true );
                try
                {
                    // bool.Parse accepts "true" or "false" in any letter case, with surrounding
                    // whitespace allowed. It throws FormatException for forms such as "1" or
                    // "yes", and ArgumentNullException for null. Either exception is logged and
                    // wrapped as ConfigurationSettingException.
                    return bool.Parse( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse UpgradeSystemTables value: " + serialized, e );
                    throw new ConfigurationSettingException( UpgradeSystemTablesSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( UpgradeSystemTablesSettingId, serialized );
                // Its definition also answers to the alias "InstallSystemTables", so a lookup by
                // that older name reaches the same definition.
                writeableStore.Put( UpgradeSystemTablesSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the UpgradeTenantTables setting.
        /// </summary>
        public virtual bool UpgradeTenantTables
        {
            get
            {
                String serialized = InternalGetSettingById( UpgradeTenantTablesSettingId, true );
                try
                {
                    // Uses the same bool.Parse rules as UpgradeSystemTables. The alias
                    // "InstallTenantTables" resolves to this definition.
                    return bool.Parse( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse UpgradeTenantTables value: " + serialized, e );
                    throw new ConfigurationSettingException( UpgradeTenantTablesSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( UpgradeTenantTablesSettingId, serialized );
                writeableStore.Put( UpgradeTenantTablesSettingId, serialized );
            }
        }

        /// <summary>
        /// Registers six tenancy definitions, all with the Upgrade level and Server permission.
        /// Unlike the connection group, each passes a non-null seventh argument. The type name
        /// follows the property type: "positiveInt" for TenantIdCacheSize, "bool" for the two table
        /// flags and "string" for the rest. Only the two table flags add aliases.
        /// </summary>
        private static void InitializeUpgradeTenancySettings()
        {
            SettingDefinition targetTenant = new SettingDefinition(
                TargetTenantSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                "",
                null,
                false,
                "If given, use this tenant's ID anytime we need to determine the value of an engine_tenant_id column. For single-tenant single-database customers (most customers), the recommended value of this setting is 'default'. For multi-tenant multi-database customers, this should be the name of the tenant associated with the database you are currently upgrading. For multi-tenant single-database customers, this setting should be omitted or left blank." );
            AllSettings.Add( TargetTenantSettingId, targetTenant );
            AllAliases.Add( TargetTenantSettingId, targetTenant );
            
            // The seventh argument holds query text containing a SCHEMA_PREFIX token and an
            // @scorm_package_id parameter. Nothing in this class replaces either of them.
            SettingDefinition packageToTenantQuery = new SettingDefinition(
                PackageToTenantQuerySettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                "SELECT app_id FROM SCHEMA_PREFIX.ScormPackage WHERE scorm_package_id = @scorm_package_id",
                null,
                false,
                "For multi-tenant upgrades, this setting allows the user to specify a query that takes a scorm_package_id as input and returns the name of the associated tenant as output. This setting is required for multi-tenant upgrades." );
            AllSettings.Add( PackageToTenantQuerySettingId, packageToTenantQuery );
            AllAliases.Add( PackageToTenantQuerySettingId, packageToTenantQuery );
            
            // Declared with the type name "positiveInt", which matches the getter's use of
            // ParsePositiveInteger. The seventh argument, "1000000", is a plain decimal integer.
            SettingDefinition tenantIdCacheSize = new SettingDefinition(
                TenantIdCacheSizeSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "positiveInt",
                "",
                "1000000",
                null,
                false,
                "For multi-tenant upgrades, this setting affects the size of the cache used to map various kinds of internal Engine database IDs to tenants. Keep in mind that there are four such caches that will use this setting!" );
            AllSettings.Add( TenantIdCacheSizeSettingId, tenantIdCacheSize );
            AllAliases.Add( TenantIdCacheSizeSettingId, tenantIdCacheSize );
            
            // The seventh argument here is "default". The getter returns stored text as-is and
            // applies no fallback of its own.
            SettingDefinition zeroTenantOverride = new SettingDefinition(
                ZeroTenantOverrideSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "string",
                "",
                "default",
                null,
                false,
                "This setting allows the user to specify what name the 'zero' tenant has. This will go on to determine what the default value of their external configuration's tenant name parameter will be post-upgrade." );
            AllSettings.Add( ZeroTenantOverrideSettingId, zeroTenantOverride );
            AllAliases.Add( ZeroTenantOverrideSettingId, zeroTenantOverride );
            
            // The sixth argument and the indexer entry below both use "InstallSystemTables", so
            // configuration keyed by that name resolves here through GetDefinition or
            // HasDefinition.
            SettingDefinition upgradeSystemTables = new SettingDefinition(
                UpgradeSystemTablesSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "bool",
                "InstallSystemTables",
                "true",
                null,
                false,
                "This setting can be disabled in order to skip upgrading the system tables. A system connection string will still need to be provided when upgrading tenant tables." );
            AllSettings.Add( UpgradeSystemTablesSettingId, upgradeSystemTables );
            AllAliases.Add( UpgradeSystemTablesSettingId, upgradeSystemTables );
            // Indexer assignment: if this alias already exists under any casing, it is overwritten
            // rather than throwing.
            AllAliases["InstallSystemTables"] = upgradeSystemTables;
            
            SettingDefinition upgradeTenantTables = new SettingDefinition(
                UpgradeTenantTablesSettingId,
                ConfigurationSettingsLevel.Upgrade,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]{ },
                "bool",
                "InstallTenantTables",
                "true",
                null,
                false,
                "This setting can be disabled in order to skip upgrading the tenant tables. A system connection string will still need to be provided when upgrading tenant tables." );
            AllSettings.Add( UpgradeTenantTablesSettingId, upgradeTenantTables );
            AllAliases.Add( UpgradeTenantTablesSettingId, upgradeTenantTables );
            // Final entry of the tenancy group. Both table flags can now be found under their old
            // "Install" names.
            AllAliases["InstallTenantTables"] = upgradeTenantTables;
                    }
        /// <summary>
        /// Instance getter and setter for the BatchSize setting.
        /// </summary>
        public virtual int BatchSize
        {
            get
            {
                String serialized = InternalGetSettingById( BatchSizeSettingId, true );
                try
                {
                    // Like the other count settings that follow, this is read through
                    // ParsePositiveInteger and exposed as an int. There is no fallback value if
                    // parsing fails.
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse BatchSize value: " + serialized, e );
                    throw new ConfigurationSettingException( BatchSizeSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( BatchSizeSettingId, serialized );
                writeableStore.Put( BatchSizeSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the BatchSizeOverrides setting.
        /// </summary>
        public virtual IDictionary<string,int> BatchSizeOverrides
        {
            get
            {
                String serialized = InternalGetSettingById( BatchSizeOverridesSettingId, true );
                try
                {
                    // ParseStringPositiveIntMapping builds a string-to-int map from the stored
                    // text. If it throws on any part of that text, no map is returned at all; the
                    // getter logs the text and throws ConfigurationSettingException.
                    return ParseStringPositiveIntMapping( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse BatchSizeOverrides value: " + serialized, e );
                    throw new ConfigurationSettingException( BatchSizeOverridesSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                // The two dictionary settings serialize with SerializeAsDelimitedString instead of
                // SerializeObject. The getter parses with ParseStringPositiveIntMapping, so the
                // text written here has to be in a form that parser accepts for a stored map to
                // read back.
                String serialized = SerializeAsDelimitedString( value );
                ValidateSetting( BatchSizeOverridesSettingId, serialized );
                writeableStore.Put( BatchSizeOverridesSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the MaxProcessingQueueSize setting.
        /// </summary>
        public virtual int MaxProcessingQueueSize
        {
            get
            {
                String serialized = InternalGetSettingById( MaxProcessingQueueSizeSettingId, true );
                try
                {
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse MaxProcessingQueueSize value: " + serialized, e );
                    throw new ConfigurationSettingException( MaxProcessingQueueSizeSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( MaxProcessingQueueSizeSettingId, serialized );
                writeableStore.Put( MaxProcessingQueueSizeSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the ThreadCountOverrides setting.
        /// </summary>
        public virtual IDictionary<string,int> ThreadCountOverrides
        {
            get
            {
                String serialized = InternalGetSettingById( ThreadCountOverridesSettingId, true );
                try
                {
                    // Shares its parse and serialize helpers with BatchSizeOverrides, so a format
                    // change in either helper affects both settings.
                    return ParseStringPositiveIntMapping( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse ThreadCountOverrides value: " + serialized, e );
                    throw new ConfigurationSettingException( ThreadCountOverridesSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeAsDelimitedString( value );
                ValidateSetting( ThreadCountOverridesSettingId, serialized );
                writeableStore.Put( ThreadCountOverridesSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the ThreadCountMultiplier setting.
        /// </summary>
        public virtual int ThreadCountMultiplier
        {
            get
            {
                String serialized = InternalGetSettingById( ThreadCountMultiplierSettingId, true );
                try
                {
                    // Read as a single positive integer. This getter does not combine it with
                    // ThreadCountOverrides or with the thread-count settings below.
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse ThreadCountMultiplier value: " + serialized, e );
                    throw new ConfigurationSettingException( ThreadCountMultiplierSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( ThreadCountMultiplierSettingId, serialized );
                writeableStore.Put( ThreadCountMultiplierSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the DatabaseReadThreads setting.
        /// </summary>
        public virtual int DatabaseReadThreads
        {
            get
            {
                String serialized = InternalGetSettingById( DatabaseReadThreadsSettingId, true );
                try
                {
                    // Each of the four thread counts reads its own id and is parsed on its own;
                    // none is derived from another in this class.
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse DatabaseReadThreads value: " + serialized, e );
                    throw new ConfigurationSettingException( DatabaseReadThreadsSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( DatabaseReadThreadsSettingId, serialized );
                writeableStore.Put( DatabaseReadThreadsSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the ProcessingThreads setting.
        /// </summary>
        public virtual int ProcessingThreads
        {
            get
            {
                String serialized = InternalGetSettingById( ProcessingThreadsSettingId, true );
                try
                {
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse ProcessingThreads value: " + serialized, e );
                    throw new ConfigurationSettingException( ProcessingThreadsSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( ProcessingThreadsSettingId, serialized );
                writeableStore.Put( ProcessingThreadsSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the DatabaseWriteThreads setting.
        /// </summary>
        public virtual int DatabaseWriteThreads
        {
            get
            {
                String serialized = InternalGetSettingById( DatabaseWriteThreadsSettingId, true );
                try
                {
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse DatabaseWriteThreads value: " + serialized, e );
                    throw new ConfigurationSettingException( DatabaseWriteThreadsSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( DatabaseWriteThreadsSettingId, serialized );
                writeableStore.Put( DatabaseWriteThreadsSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the FilesystemThreads setting.
        /// </summary>
        public virtual int FilesystemThreads
        {
            get
            {
                String serialized = InternalGetSettingById( FilesystemThreadsSettingId, true );
                try
                {
                    return ParsePositiveInteger( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse FilesystemThreads value: " + serialized, e );
                    throw new ConfigurationSettingException( FilesystemThreadsSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( FilesystemThreadsSettingId, serialized );
                writeableStore.Put( FilesystemThreadsSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the OnlineIndexingSupported setting.
        /// </summary>
        public virtual bool OnlineIndexingSupported
        {
            get
            {
                String serialized = InternalGetSettingById( OnlineIndexingSupportedSettingId, true );
                try
                {
                    // Uses the same bool.Parse rules as the table flags: only "true" or "false"
                    // text, in any casing.
                    return bool.Parse( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse OnlineIndexingSupported value: " + serialized, e );
                    throw new ConfigurationSettingException( OnlineIndexingSupportedSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                String serialized = SerializeObject( value );
                ValidateSetting( OnlineIndexingSupportedSettingId, serialized );
                writeableStore.Put( OnlineIndexingSupportedSettingId, serialized );
            }
        }

        /// <summary>
        /// Instance getter and setter for the RowCopyStartAfter setting.
        /// </summary>
        public virtual NullableDateTime RowCopyStartAfter
        {
            get
            {
                String serialized = InternalGetSettingById( RowCopyStartAfterSettingId, true );
                try
                {
                    // ParseNullableDateTime builds the NullableDateTime, and the text formats it
                    // accepts are set inside it. Any exception it throws is logged and wrapped in
                    // the same way as in the other getters.
                    return ParseNullableDateTime( serialized );
                }
                catch ( Exception e )
                {
                    Logger.Error( "Could not parse RowCopyStartAfter value: " + serialized, e );
                    throw new ConfigurationSettingException( RowCopyStartAfterSettingId, serialized, "The value is not valid", e );
                }
            }
            set
            {
                // The NullableDateTime goes through the general SerializeObject, like the scalar
                // settings, rather than through a date-specific serializer.
                String serialized = SerializeObject( value );
                ValidateSetting( RowCopyStartAfterSettingId, serialized );
                writeableStore.Put( RowCopyStartAfterSettingId, serialized );
            }
        }
    }
}
