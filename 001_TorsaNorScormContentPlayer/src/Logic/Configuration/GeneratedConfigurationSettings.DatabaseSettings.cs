/*
 * Defines the database settings of GeneratedConfigurationSettings: typed getters that read a
 * setting's raw text through InternalGetSettingById and convert it, and two static initializers
 * that register a SettingDefinition for each setting in the shared AllSettings and AllAliases
 * collections. Each getter here converts with the parser that matches its definition's type
 * string: Boolean.Parse for "bool", ParsePositiveInteger for "positiveInt",
 * ParseNonNegativeInteger for "nonNegativeInt", Int32.Parse for "int", ParseTableMapping for
 * "tableMapping" and ParseNullableBoolean for "nullableBool". A conversion exception is logged
 * with the raw text and rethrown as ConfigurationSettingException carrying the setting id. The
 * initializers register each definition under its own id and then under every legacy key named in
 * its alias argument, so old configuration names reach the same definition.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {
        #region Generic Settings Code

        /// <summary>
        /// Returns the setting's text unchanged. Its definition in InitializeDatabaseSettings has
        /// type "string" and a null default. The second argument, true, is what the getters in this
        /// first group pass, while the JDBC and pooling getters further down pass false.
        /// </summary>
        public virtual String DataHelperAssemblyName
        {
            get {
                // The try/catch uses the same template as the parsing getters. No conversion
                // happens here, so the result is exactly the text InternalGetSettingById produced.
                string returnValue = InternalGetSettingById(DataHelperAssemblyNameSettingId, true);
                try {
                    return returnValue;
                } catch (Exception e) {
                    // Logs the raw text before wrapping, so the rejected value shows up in the log
                    // even if a caller catches the ConfigurationSettingException and carries on.
                    Logger.Error("Could not parse DataHelperAssemblyName value: " + returnValue, e);
                    // Keeps the original exception as the inner exception and attaches the setting
                    // id and raw value, so whoever catches this can tell which key held which bad
                    // text.
                    throw new ConfigurationSettingException(DataHelperAssemblyNameSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Returns the data helper class name as raw text. It pairs with DataHelperAssemblyName,
        /// and both are registered below with a null default and no legacy alias.
        /// </summary>
        public virtual String DataHelperClassName
        {
            get {
                string returnValue = InternalGetSettingById(DataHelperClassNameSettingId, true);
                try {
                    return returnValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse DataHelperClassName value: " + returnValue, e);
                    throw new ConfigurationSettingException(DataHelperClassNameSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Returns raw text. Configuration can also supply it under the legacy spelling
        /// DataPersistanceAssemblyName, which InitializeDatabaseSettings maps to the same
        /// definition.
        /// </summary>
        public virtual String DataPersistenceAssemblyName
        {
            get {
                string returnValue = InternalGetSettingById(DataPersistenceAssemblyNameSettingId, true);
                try {
                    return returnValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse DataPersistenceAssemblyName value: " + returnValue, e);
                    throw new ConfigurationSettingException(DataPersistenceAssemblyNameSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Returns raw text. Unlike the assembly name, its definition defaults to an empty string
        /// rather than null, and it also answers to the legacy key DataPersistancePersistClassName.
        /// </summary>
        public virtual String DataPersistencePersistClassName
        {
            get {
                string returnValue = InternalGetSettingById(DataPersistencePersistClassNameSettingId, true);
                try {
                    return returnValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse DataPersistencePersistClassName value: " + returnValue, e);
                    throw new ConfigurationSettingException(DataPersistencePersistClassNameSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Returns raw text for the Retrieve layer class. Its definition mirrors the Persist one:
        /// empty-string default and legacy key DataPersistanceRetrieveClassName.
        /// </summary>
        public virtual String DataPersistenceRetrieveClassName
        {
            get {
                string returnValue = InternalGetSettingById(DataPersistenceRetrieveClassNameSettingId, true);
                try {
                    return returnValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse DataPersistenceRetrieveClassName value: " + returnValue, e);
                    throw new ConfigurationSettingException(DataPersistenceRetrieveClassNameSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Converts with ParsePositiveInteger to match the definition's "positiveInt" type. The
        /// default is "2500000" characters, and the legacy key DBMaxStringLength maps here. Any
        /// exception the parser raises is logged and rethrown below with this setting's id.
        /// </summary>
        public virtual int MaxPersistableStringLength
        {
            get {
                string returnValue = InternalGetSettingById(MaxPersistableStringLengthSettingId, true);
                try {
                    return ParsePositiveInteger(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse MaxPersistableStringLength value: " + returnValue, e);
                    throw new ConfigurationSettingException(MaxPersistableStringLengthSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Converts with ParsePositiveInteger like MaxPersistableStringLength. The registered
        /// default is "2", which the definition's description gives as a length in bytes of the
        /// tenancy field.
        /// </summary>
        public virtual int TenantIdLength
        {
            get {
                string returnValue = InternalGetSettingById(TenantIdLengthSettingId, true);
                try {
                    return ParsePositiveInteger(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse TenantIdLength value: " + returnValue, e);
                    throw new ConfigurationSettingException(TenantIdLengthSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Boolean.Parse accepts only True or False, in any letter case and with surrounding white
        /// space. For example, "yes" or "1" throws FormatException and null throws
        /// ArgumentNullException, and both are wrapped below. The registered default is "false".
        /// </summary>
        public virtual bool UseGuidAsObjectId
        {
            get {
                string returnValue = InternalGetSettingById(UseGuidAsObjectIdSettingId, true);
                try {
                    return Boolean.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse UseGuidAsObjectId value: " + returnValue, e);
                    throw new ConfigurationSettingException(UseGuidAsObjectIdSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// ParseTableMapping builds a TableMapping from the raw text each time the property is
        /// read. Callers that read it repeatedly parse it repeatedly. The definition's default is
        /// an empty string.
        /// </summary>
        public virtual TableMapping TableNameMapping
        {
            get {
                string returnValue = InternalGetSettingById(TableNameMappingSettingId, true);
                try {
                    return ParseTableMapping(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse TableNameMapping value: " + returnValue, e);
                    throw new ConfigurationSettingException(TableNameMappingSettingId, returnValue, "The value is not valid", e);
                }
            }
        }
        /// <summary>
        /// Parsed with Boolean.Parse against a registered default of "true". Changing the value
        /// switches between storing runtime data in one large column and normalizing it, according
        /// to the definition's description.
        /// </summary>
        public virtual bool StoreRuntimeDataAsLob
        {
            get {
                string returnValue = InternalGetSettingById(StoreRuntimeDataAsLobSettingId, true);
                try {
                    return Boolean.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse StoreRuntimeDataAsLob value: " + returnValue, e);
                    throw new ConfigurationSettingException(StoreRuntimeDataAsLobSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Parsed with Boolean.Parse and defaults to "true". The definition's description says
        /// false falls back to trying an insert and then updating on conflict.
        /// </summary>
        public virtual bool UseNativePostgreSqlUpserts
        {
            get {
                string returnValue = InternalGetSettingById(UseNativePostgreSqlUpsertsSettingId, true);
                try {
                    return Boolean.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse UseNativePostgreSqlUpserts value: " + returnValue, e);
                    throw new ConfigurationSettingException(UseNativePostgreSqlUpsertsSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Uses plain Int32.Parse, matching its "int" type. Unlike the positiveInt and
        /// nonNegativeInt getters, a negative text such as "-100" parses to -100 here. Per the
        /// description, "0" turns the startup clock-drift check off. Text beyond 2147483647 throws
        /// OverflowException, which is wrapped below.
        /// </summary>
        public virtual int ServerTimeSynchronizationThreshold
        {
            get {
                string returnValue = InternalGetSettingById(ServerTimeSynchronizationThresholdSettingId, true);
                try {
                    return Int32.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse ServerTimeSynchronizationThreshold value: " + returnValue, e);
                    throw new ConfigurationSettingException(ServerTimeSynchronizationThresholdSettingId, returnValue, "The value is not valid", e);

                }
            }
        }

        /// <summary>
        /// Builds one SettingDefinition per database setting and registers it under its id in
        /// AllSettings and AllAliases. Because the method is static, those collections are static
        /// and shared by every settings instance. The constructor arguments always come in the same
        /// order: id, level, permission, an empty LearningStandardValue array, type string,
        /// comma-separated alias list, default text, another setting id or null, a flag, and help
        /// text.
        /// </summary>
        private static void InitializeDatabaseSettings()
        {
            // The local named databaseSchemaSettingDefinition holds the SystemDatabaseEnabled
            // flag, with default "true". The DatabaseSchema definition is the similarly named
            // databaseSchemaSettingsDefinition further down, so check the id argument rather than
            // the variable name when editing.
            var databaseSchemaSettingDefinition = new SettingDefinition(
                    SystemDatabaseEnabledSettingId,
                    ConfigurationSettingsLevel.Base,
                    ConfigurationSettingPermission.Server,
                    new LearningStandardValue[] {},
                    "bool",
                    "",
                    "true",
                    null,
                false,
                "Should the system database be used? Note: if disabled, features that use system wide queues such as PENS and xAPI pipes will not work. Multiple tenants per DB are not supported without a system database. This setting must be set as desired upon initial installation of Engine, changing it on a existing system is likely to result in data loss."                );
            // Every definition in this file goes into AllAliases under its own id as well as into
            // AllSettings, so AllAliases holds the canonical ids alongside the legacy names. Each
            // id is added through Add, so if these collections reject duplicate keys, an id
            // registered twice fails at its Add line.
            AllSettings.Add(SystemDatabaseEnabledSettingId, databaseSchemaSettingDefinition);
            AllAliases.Add(SystemDatabaseEnabledSettingId, databaseSchemaSettingDefinition);

            // The default is null, and the slot after it names SystemDatabaseEnabledSettingId
            // instead of leaving it null. This is one of three definitions here that fill that
            // slot, alongside the tenant connection string.
            var databaseperTenantSchemaSettingDefinition = new SettingDefinition(
                    UseSystemDatabaseForTenantSettingsSettingId,
                    ConfigurationSettingsLevel.Base,
                    ConfigurationSettingPermission.Server,
                    new LearningStandardValue[] {},
                    "bool",
                    "",
                    null,
                    SystemDatabaseEnabledSettingId,
                false,
                "Should the system database be used to store tenant settings (other than the connection string)? Note: if disabled, setting tenant settings other than connection string will fail until a valid connection string is configured for the tenant."                );
            AllSettings.Add(UseSystemDatabaseForTenantSettingsSettingId, databaseperTenantSchemaSettingDefinition);
            AllAliases.Add(UseSystemDatabaseForTenantSettingsSettingId, databaseperTenantSchemaSettingDefinition);

            // Typed "secretString". The alias list holds the single old key
            // DatabaseConnectionString, which the indexer line after the two Add calls registers.
            var systemConnectionStringSettingDefinition = new SettingDefinition(
                    SystemDatabaseConnectionStringSettingId,
                    ConfigurationSettingsLevel.Base,
                    ConfigurationSettingPermission.Server,
                    new LearningStandardValue[] {},
                    "secretString",
                    "DatabaseConnectionString",
                    null,
                    null,
                false,
                "The connection string to use when connecting to the system schema"                );
            AllSettings.Add(SystemDatabaseConnectionStringSettingId, systemConnectionStringSettingDefinition);
            AllAliases.Add(SystemDatabaseConnectionStringSettingId, systemConnectionStringSettingDefinition);
            // Legacy keys go in through indexer assignment rather than Add. Every definition in
            // this method with a non-empty alias list follows this pattern, one line per listed
            // name.
            AllAliases["DatabaseConnectionString"] = systemConnectionStringSettingDefinition;

            // Plain "string" with an empty-string default and no linked setting id. It is Base
            // level like the system settings even though, per its description, it also governs the
            // tenant connection.
            var databaseSchemaSettingsDefinition = new SettingDefinition(
                    DatabaseSchemaSettingId,
                    ConfigurationSettingsLevel.Base,
                    ConfigurationSettingPermission.Server,
                    new LearningStandardValue[] { },
                    "string",
                    "",
                    "",
                    null,
                false,
                "The DBMS-level schema to use when connecting to the database. At this moment, it is not possible to specify different tenant and system DBMS schemas."                );
            AllSettings.Add(DatabaseSchemaSettingId, databaseSchemaSettingsDefinition);
            AllAliases.Add(DatabaseSchemaSettingId, databaseSchemaSettingsDefinition);

            // The first Tenant-level definition in this method. Its default is null, with
            // SystemDatabaseConnectionStringSettingId in the following slot. Its description asks
            // setups with several tenant databases to set it to NOT_CONFIGURED in their
            // configuration file.
            var tenantConnectionStringSettingDefinition = new SettingDefinition(
                    TenantDatabaseConnectionStringSettingId,
                    ConfigurationSettingsLevel.Tenant,
                    ConfigurationSettingPermission.Server,
                    new LearningStandardValue[] {},
                    "secretString",
                    "",
                    null,
                    SystemDatabaseConnectionStringSettingId,
                false,
                "The connection string to use when connecting to the tenant schema. For customers using multiple tenant DBs, this should be set to NOT_CONFIGURED in your configuration file."                );
            AllSettings.Add(TenantDatabaseConnectionStringSettingId, tenantConnectionStringSettingDefinition);
            AllAliases.Add(TenantDatabaseConnectionStringSettingId, tenantConnectionStringSettingDefinition);
            
            // Also Tenant level and a "secretString". It defaults to an empty string with no
            // linked setting id, unlike the primary tenant connection string just above.
            var tenantReplicaConnectionStringSettingDefinition = new SettingDefinition(
                    TenantDatabaseReadReplicaConnectionStringSettingId,
                    ConfigurationSettingsLevel.Tenant,
                    ConfigurationSettingPermission.Server,
                    new LearningStandardValue[] {},
                    "secretString",
                    "",
                    "",
                    null,
                false,
                "The connection string to use when connecting to the read replica for a tenant schema."                );
            AllSettings.Add(TenantDatabaseReadReplicaConnectionStringSettingId, tenantReplicaConnectionStringSettingDefinition);
            AllAliases.Add(TenantDatabaseReadReplicaConnectionStringSettingId, tenantReplicaConnectionStringSettingDefinition);

            // A Tenant-level "positiveInt" in milliseconds with default "2000". Its description
            // ties it to the X-Experience-API-Consistent-Through value.
            var replicaLagSettingDefinition = new SettingDefinition(
                    ReadReplicaMaximumExpectedLagMSSettingId,
                    ConfigurationSettingsLevel.Tenant,
                    ConfigurationSettingPermission.Server,
                    new LearningStandardValue[] {},
                    "positiveInt",
                    "",
                    "2000",
                    null,
                false,
                "The expected maximum expected amount of lag time before the read replica reflects updates. Used to set X-Experience-API-Consistent-Through, and may be used in a future version of Engine to determine what other reads may be safely serviced via the replica."                );
            AllSettings.Add(ReadReplicaMaximumExpectedLagMSSettingId, replicaLagSettingDefinition);
            AllAliases.Add(ReadReplicaMaximumExpectedLagMSSettingId, replicaLagSettingDefinition);
        
            // Typed as free "string", so nothing in this definition restricts it to the four DBMS
            // names its description lists. The misspelled legacy key DataPersistanceEngine is
            // mapped to it just after the Add calls.
            SettingDefinition dataPersistenceEngine = new SettingDefinition(
                	DataPersistenceEngineSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"string",
                	"DataPersistanceEngine",
                	null,
                    null,
                false,
                "A string (`sqlserver`, `mysql`, `postgresql`, or `oracle`) corresponding to the DBMS flavor in use."                );
            AllSettings.Add(DataPersistenceEngineSettingId, dataPersistenceEngine);
            AllAliases.Add(DataPersistenceEngineSettingId, dataPersistenceEngine);
            AllAliases["DataPersistanceEngine"] = dataPersistenceEngine;
            // The alias text lists three legacy keys separated by commas, and each one gets its
            // own indexer line below. The default is "60" seconds as a "nonNegativeInt", so "0"
            // passes the type check.
            SettingDefinition databaseTimeoutSeconds = new SettingDefinition(
                	DatabaseTimeoutSecondsSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"nonNegativeInt",
                	"DatabaseTimeout,CommandTimeout,CommandTimeoutSeconds",
                	"60",
                	null,
                false,
                "The timeout (in seconds) to set on database operations. This setting applies only to .NET."                );
            AllSettings.Add(DatabaseTimeoutSecondsSettingId, databaseTimeoutSeconds);
            AllAliases.Add(DatabaseTimeoutSecondsSettingId, databaseTimeoutSeconds);
            // These three lines match the alias text above name for name. Adding a name in one
            // place and not the other leaves the constructor's alias list and AllAliases out of
            // step.
            AllAliases["DatabaseTimeout"] = databaseTimeoutSeconds;
            AllAliases["CommandTimeout"] = databaseTimeoutSeconds;
            AllAliases["CommandTimeoutSeconds"] = databaseTimeoutSeconds;
            // A "nonNegativeInt" with default "3", so a configured "0" is accepted by its type.
            // The older key DBRetryCount maps to the same definition.
            SettingDefinition databaseRetryCount = new SettingDefinition(
                	DatabaseRetryCountSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"nonNegativeInt",
                	"DBRetryCount",
                	"3",
                	null,
                false,
                "The number of retries we should attempt an database action when contending for shared locks."                );
            AllSettings.Add(DatabaseRetryCountSettingId, databaseRetryCount);
            AllAliases.Add(DatabaseRetryCountSettingId, databaseRetryCount);
            AllAliases["DBRetryCount"] = databaseRetryCount;
            // The flag argument is true for this definition and for the data helper class name,
            // the three data persistence definitions, UseGuidAsObjectId, TableNameMapping,
            // ServerTimeSynchronizationThreshold and UpsertSizeOverheadPercent. It is false for
            // every other definition in this file.
            SettingDefinition dataHelperAssemblyName = new SettingDefinition(
                	DataHelperAssemblyNameSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"string",
                	"",
                	null,
                	null,
                    true,
                "The assembly containing the custom data helper class for the Engine instance. Used only in .NET."                );
            AllSettings.Add(DataHelperAssemblyNameSettingId, dataHelperAssemblyName);
            AllAliases.Add(DataHelperAssemblyNameSettingId, dataHelperAssemblyName);
            // Same shape as the assembly name definition above: "string", null default, no
            // aliases, flag true. The DataHelperClassName getter returns its text unchanged.
            SettingDefinition dataHelperClassName = new SettingDefinition(
                	DataHelperClassNameSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"string",
                	"",
                	null,
                	null,
                    true,
                "The fully-qualified name of the class to be used as the Data Helper for the Engine instance."                );
            AllSettings.Add(DataHelperClassNameSettingId, dataHelperClassName);
            AllAliases.Add(DataHelperClassNameSettingId, dataHelperClassName);
            // Like the data helper assembly, but with a legacy alias DataPersistanceAssemblyName,
            // spelled with an "a", which is registered two lines after the Add calls.
            SettingDefinition dataPersistenceAssemblyName = new SettingDefinition(
                	DataPersistenceAssemblyNameSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"string",
                	"DataPersistanceAssemblyName",
                	null,
                	null,
                    true,
                "The assembly containing the plugin retrieve and persist layers, if required."                );
            AllSettings.Add(DataPersistenceAssemblyNameSettingId, dataPersistenceAssemblyName);
            AllAliases.Add(DataPersistenceAssemblyNameSettingId, dataPersistenceAssemblyName);
            AllAliases["DataPersistanceAssemblyName"] = dataPersistenceAssemblyName;
            // Defaults to an empty string instead of null, unlike the assembly name definition.
            // Both the corrected and the legacy spelling of the key reach it.
            SettingDefinition dataPersistencePersistClassName = new SettingDefinition(
                	DataPersistencePersistClassNameSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"string",
                	"DataPersistancePersistClassName",
                	"",
                	null,
                    true,
                "The name of the class to use for the Persist layer, if required."                );
            AllSettings.Add(DataPersistencePersistClassNameSettingId, dataPersistencePersistClassName);
            AllAliases.Add(DataPersistencePersistClassNameSettingId, dataPersistencePersistClassName);
            AllAliases["DataPersistancePersistClassName"] = dataPersistencePersistClassName;
            // Mirrors the Persist class definition: empty-string default, flag true, and the
            // legacy spelling DataPersistanceRetrieveClassName as its only alias.
            SettingDefinition dataPersistenceRetrieveClassName = new SettingDefinition(
                	DataPersistenceRetrieveClassNameSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"string",
                	"DataPersistanceRetrieveClassName",
                	"",
                	null,
                    true,
                "The name of the class to use for the Retrieve layer, if required."                );
            AllSettings.Add(DataPersistenceRetrieveClassNameSettingId, dataPersistenceRetrieveClassName);
            AllAliases.Add(DataPersistenceRetrieveClassNameSettingId, dataPersistenceRetrieveClassName);
            AllAliases["DataPersistanceRetrieveClassName"] = dataPersistenceRetrieveClassName;
            // A "positiveInt" default of "2500000". This matches the ParsePositiveInteger call in
            // the MaxPersistableStringLength getter, so "0" is outside its declared type. The
            // legacy key DBMaxStringLength is registered below.
            SettingDefinition maxPersistableStringLength = new SettingDefinition(
                	MaxPersistableStringLengthSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"positiveInt",
                	"DBMaxStringLength",
                	"2500000",
                	null,
                false,
                "The maximum string length (in characters) to allow through to the database."                );
            AllSettings.Add(MaxPersistableStringLengthSettingId, maxPersistableStringLength);
            AllAliases.Add(MaxPersistableStringLengthSettingId, maxPersistableStringLength);
            AllAliases["DBMaxStringLength"] = maxPersistableStringLength;
            // A "positiveInt" default of "2" with no aliases. The TenantIdLength getter reads it
            // with ParsePositiveInteger.
            SettingDefinition tenantIdLength = new SettingDefinition(
                	TenantIdLengthSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"positiveInt",
                	"",
                	"2",
                	null,
                false,
                "The length, in bytes, of the tenancy field in the database"                );
            AllSettings.Add(TenantIdLengthSettingId, tenantIdLength);
            AllAliases.Add(TenantIdLengthSettingId, tenantIdLength);
            // A "bool" default of "false". The UseGuidAsObjectId getter parses it with
            // Boolean.Parse, so only True or False text, in any case, is readable.
            SettingDefinition useGuidAsObjectId = new SettingDefinition(
                	UseGuidAsObjectIdSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"bool",
                	"",
                	"false",
                	null,
                    true,
                "If true, GUIDs should be used for IDs on tenant tables"                );
            AllSettings.Add(UseGuidAsObjectIdSettingId, useGuidAsObjectId);
            AllAliases.Add(UseGuidAsObjectIdSettingId, useGuidAsObjectId);
            // The only "tableMapping" type in this file, matching the ParseTableMapping call in
            // the TableNameMapping getter. It defaults to an empty string.
            SettingDefinition tableNameMapping = new SettingDefinition(
                	TableNameMappingSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"tableMapping",
                	"",
                	"",
                	null,
                    true,
                "A mapping of default Engine table names to custom table names, for customers who have changed the names of Engine's tables."                );
            AllSettings.Add(TableNameMappingSettingId, tableNameMapping);
            AllAliases.Add(TableNameMappingSettingId, tableNameMapping);
            // Here the alias argument is the setting id itself rather than a legacy name. Default
            // "true", type "bool".
            SettingDefinition storeRuntimeDataAsLob = new SettingDefinition(
                	StoreRuntimeDataAsLobSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"bool",
                	StoreRuntimeDataAsLobSettingId,
                	"true",
                	null,
                false,
                "Determines whether runtime data received from player should be stored in a lob column or normalized."                );
            AllSettings.Add(StoreRuntimeDataAsLobSettingId, storeRuntimeDataAsLob);
            AllAliases.Add(StoreRuntimeDataAsLobSettingId, storeRuntimeDataAsLob);
            // Because the alias equals the id, this indexer line points the id key, already added
            // just above, at the same definition again.
            AllAliases[StoreRuntimeDataAsLobSettingId] = storeRuntimeDataAsLob;
            // Same pattern as StoreRuntimeDataAsLob: "bool" with default "true", and the id itself
            // passed as the alias argument.
            SettingDefinition useNativePostgreSqlUpserts = new SettingDefinition(
                	UseNativePostgreSqlUpsertsSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"bool",
                	UseNativePostgreSqlUpsertsSettingId,
                	"true",
                	null,
                false,
                "By default, Engine will use the INSERT / ON CONFLICT upserts for PostgreSQL databases instead of first trying to insert and then updating if there's a conflict. Must be using PostgreSQL 9.5+ to use this setting. To disable the behavior for older versions of PostgreSQL, set this value to false."                );
            AllSettings.Add(UseNativePostgreSqlUpsertsSettingId, useNativePostgreSqlUpserts);
            AllAliases.Add(UseNativePostgreSqlUpsertsSettingId, useNativePostgreSqlUpserts);
            // Reassigns the id key that the Add call above already inserted, to the same
            // definition object.
            AllAliases[UseNativePostgreSqlUpsertsSettingId] = useNativePostgreSqlUpserts;
            // Typed "int" rather than "positiveInt" or "nonNegativeInt", so negatives pass the
            // type and the getter reads it with Int32.Parse. Default "500" milliseconds; "0"
            // disables the check per the description.
            SettingDefinition serverTimeSynchronizationThreshold = new SettingDefinition(
                	ServerTimeSynchronizationThresholdSettingId,
                	ConfigurationSettingsLevel.Base,
                	ConfigurationSettingPermission.Server,
                	new LearningStandardValue[] {},
                	"int",
                	"",
                	"500",
                	null,
                    true,
                "The amount of time, in milliseconds, that marks the tolerance allowed for clock drift between the app server and the database server. This is checked at startup, and an error is logged if the two time values differ by more than this setting. To disable this check, set the value to 0."                );
            AllSettings.Add(ServerTimeSynchronizationThresholdSettingId, serverTimeSynchronizationThreshold);
            AllAliases.Add(ServerTimeSynchronizationThresholdSettingId, serverTimeSynchronizationThreshold);
        }
        /// <summary>
        /// ParseNonNegativeInteger matches the "nonNegativeInt" type. According to the definition's
        /// description, "0" means no row limit, while the default "1" allows a single row per
        /// upsert statement.
        /// </summary>
        public virtual int MaxRowsPerDatabaseUpsert
        {
            get {
                string returnValue = InternalGetSettingById(MaxRowsPerDatabaseUpsertSettingId, true);
                try {
                    return ParseNonNegativeInteger(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse MaxRowsPerDatabaseUpsert value: " + returnValue, e);
                    throw new ConfigurationSettingException(MaxRowsPerDatabaseUpsertSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Parsed as a non-negative integer with default "0", which the description defines as no
        /// size limit. A positive value caps each upsert statement in bytes.
        /// </summary>
        public virtual int MaxUpsertSizeInBytes
        {
            get {
                string returnValue = InternalGetSettingById(MaxUpsertSizeInBytesSettingId, true);
                try {
                    return ParseNonNegativeInteger(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse MaxUpsertSizeInBytes value: " + returnValue, e);
                    throw new ConfigurationSettingException(MaxUpsertSizeInBytesSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// A percentage taken off MaxUpsertSizeInBytes before comparing parameter sizes, per the
        /// definition's description. For example, with a 1000000-byte limit and the default 3,
        /// parameter sizes are compared against 970000.
        /// </summary>
        public virtual int UpsertSizeOverheadPercent
        {
            get {
                string returnValue = InternalGetSettingById(UpsertSizeOverheadPercentSettingId, true);
                try {
                    return ParseNonNegativeInteger(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse UpsertSizeOverheadPercent value: " + returnValue, e);
                    throw new ConfigurationSettingException(UpsertSizeOverheadPercentSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Parsed as a non-negative integer. The default "2100" comes from the definition, and "0"
        /// means no parameter limit per its description.
        /// </summary>
        public virtual int MaxParametersPerDatabaseUpsert
        {
            get {
                string returnValue = InternalGetSettingById(MaxParametersPerDatabaseUpsertSettingId, true);
                try {
                    return ParseNonNegativeInteger(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse MaxParametersPerDatabaseUpsert value: " + returnValue, e);
                    throw new ConfigurationSettingException(MaxParametersPerDatabaseUpsertSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Returns a NullableBoolean through ParseNullableBoolean, matching the "nullableBool"
        /// type. The registered default is the four-letter text "null", not a null reference, so
        /// the parser receives that text when nothing else is configured.
        /// </summary>
        public virtual NullableBoolean AttemptInsertBeforeUpsert
        {
            get {
                string returnValue = InternalGetSettingById(AttemptInsertBeforeUpsertSettingId, true);
                try {
                    return ParseNullableBoolean(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse AttemptInsertBeforeUpsert value: " + returnValue, e);
                    throw new ConfigurationSettingException(AttemptInsertBeforeUpsertSettingId, returnValue, "The value is not valid", e);

                }
            }
        }

        /// <summary>
        /// Registers the five upsert tuning definitions at ConfigurationSettingsLevel.System,
        /// unlike the Base and Tenant levels used in InitializeDatabaseSettings. None has an alias
        /// list, so each goes into AllAliases only under its own id.
        /// </summary>
        private static void InitializeUpsertSettings()
        {
            // Default "1" for a "nonNegativeInt". The MaxRowsPerDatabaseUpsert getter reads it
            // with ParseNonNegativeInteger, so "0", meaning no limit, is valid.
            var maxRowsPerDatabaseUpsertDbSetting = new SettingDefinition(
                MaxRowsPerDatabaseUpsertSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]
                {},
                "nonNegativeInt",
                "",
                "1",
                null,
                false,
                "The maximum number of rows we should send in a single datbase upsert (merge) statement. Set to 0 for no limit."
                );
            AllSettings.Add(MaxRowsPerDatabaseUpsertSettingId, maxRowsPerDatabaseUpsertDbSetting);
            AllAliases.Add(MaxRowsPerDatabaseUpsertSettingId, maxRowsPerDatabaseUpsertDbSetting);

            // Default "0", meaning no byte limit, per the description. UpsertSizeOverheadPercent
            // only matters once this is positive.
            var maxUpsertSizeInBytesSetting = new SettingDefinition(
                MaxUpsertSizeInBytesSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]
                {},
                "nonNegativeInt",
                "",
                "0",
                null,
                false,
                "The maximum size of each upsert (merge) statement in bytes. Set to 0 for no size limit. This setting is usually only necessary for MySQL customers with a very small max_allowed_packet value."
                );
            AllSettings.Add(MaxUpsertSizeInBytesSettingId, maxUpsertSizeInBytesSetting);
            AllAliases.Add(MaxUpsertSizeInBytesSettingId, maxUpsertSizeInBytesSetting);

            // Default "3", with the flag set to true, the only upsert definition in this method
            // with that flag set. Its value is a whole percentage applied to MaxUpsertSizeInBytes.
            var upsertSizeOverheadPercentSetting = new SettingDefinition(
                UpsertSizeOverheadPercentSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[]
                {},
                "nonNegativeInt",
                "",
                "3",
                null,
                true,
                "When calculating how large an upsert will be, we only calculate the sum of the sizes of the parameters. To account for boilerplate SQL, we shave this percentage off of the value of MaxUpsertSizeInBytes and compare the sum of the parameter sizes to this new, smaller value."
                );
            AllSettings.Add(UpsertSizeOverheadPercentSettingId, upsertSizeOverheadPercentSetting);
            AllAliases.Add(UpsertSizeOverheadPercentSettingId, upsertSizeOverheadPercentSetting);

            // Default "2100" parameters, with "0" meaning no limit. The description ties the
            // default to a SqlServer limit.
            SettingDefinition maxParametersPerUpsertSetting = new SettingDefinition(
                MaxParametersPerDatabaseUpsertSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[] { },
                "nonNegativeInt",
                "",
                "2100",
                null,
                false,
                "The maximum number of parameters to include in a single database upsert/merge statement. Set to 0 for no limit. The default of 2100 is based on limits inherent to SqlServer."
                );
            AllSettings.Add(MaxParametersPerDatabaseUpsertSettingId, maxParametersPerUpsertSetting);
            AllAliases.Add(MaxParametersPerDatabaseUpsertSettingId, maxParametersPerUpsertSetting);

            // Its type "nullableBool" pairs with ParseNullableBoolean in the getter above. The
            // default is the text "null", and the description warns the setting is not supported
            // with PostgreSQL.
            SettingDefinition attemptInsertBeforeUpsertSetting = new SettingDefinition(
                AttemptInsertBeforeUpsertSettingId,                
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server,
                new LearningStandardValue[] { },
                "nullableBool",
                "",
                "null",
                null,
                false,
                "If true, attempt to use inserts before upserts. This can result in a signficant performance gain in systems where inserts would generally be expected to succeed, such as the Engine upgrade tool. The use of this setting is not supported with PostgreSQL and can result in errors."
                );
            AllSettings.Add(AttemptInsertBeforeUpsertSettingId, attemptInsertBeforeUpsertSetting);
            AllAliases.Add(AttemptInsertBeforeUpsertSettingId, attemptInsertBeforeUpsertSetting);

        }
        /// <summary>
        /// Returns raw text. This getter and every getter below it pass false as the second
        /// argument to InternalGetSettingById, unlike the getters above InitializeDatabaseSettings
        /// and the upsert getters, which pass true.
        /// </summary>
        public virtual String DatabaseJdbcClass
        {
            get {
                string returnValue = InternalGetSettingById(DatabaseJdbcClassSettingId, false);
                try {
                    return returnValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabaseJdbcClass value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabaseJdbcClassSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Returns the raw user name text with no conversion. Failures are reported under
        /// DatabaseUserNameSettingId.
        /// </summary>
        public virtual String DatabaseUserName
        {
            get {
                string returnValue = InternalGetSettingById(DatabaseUserNameSettingId, false);
                try {
                    return returnValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabaseUserName value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabaseUserNameSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Returned as raw text like the other JDBC string settings, passing false to
        /// InternalGetSettingById.
        /// </summary>
        public virtual String DatabasePassword
        {
            get {
                string returnValue = InternalGetSettingById(DatabasePasswordSettingId, false);
                try {
                    return returnValue;
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabasePassword value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabasePasswordSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Parsed with Boolean.Parse, so "True" or "false" in any case is accepted, while "on" or
        /// "1" throws FormatException, which is wrapped below.
        /// </summary>
        public virtual bool DatabaseUsePooling
        {
            get {
                string returnValue = InternalGetSettingById(DatabaseUsePoolingSettingId, false);
                try {
                    return Boolean.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabaseUsePooling value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabaseUsePoolingSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Plain Int32.Parse with no sign check, so "-1" is returned as -1, while non-numeric text
        /// or text outside the int range is wrapped as a ConfigurationSettingException.
        /// </summary>
        public virtual int DatabasePoolingMaxActive
        {
            get {
                string returnValue = InternalGetSettingById(DatabasePoolingMaxActiveSettingId, false);
                try {
                    return Int32.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabasePoolingMaxActive value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabasePoolingMaxActiveSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Parsed the same way as DatabasePoolingMaxActive: any int, including negatives, is
        /// returned as is.
        /// </summary>
        public virtual int DatabasePoolingMaxIdle
        {
            get {
                string returnValue = InternalGetSettingById(DatabasePoolingMaxIdleSettingId, false);
                try {
                    return Int32.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabasePoolingMaxIdle value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabasePoolingMaxIdleSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Int64.Parse gives a long, so millisecond values beyond the int range, up to
        /// 9223372036854775807, parse without overflow. For example, "1800000" returns 1800000.
        /// </summary>
        public virtual long DatabasePoolingMinEvictableIdleTimeMillis
        {
            get {
                string returnValue = InternalGetSettingById(DatabasePoolingMinEvictableIdleTimeMillisSettingId, false);
                try {
                    return Int64.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabasePoolingMinEvictableIdleTimeMillis value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabasePoolingMinEvictableIdleTimeMillisSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Parsed with Int64.Parse like the evictable-idle time above, with the same range and the
        /// same wrapping of format or overflow errors.
        /// </summary>
        public virtual long DatabasePoolingTimeBetweenEvictionRunsMillis
        {
            get {
                string returnValue = InternalGetSettingById(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, false);
                try {
                    return Int64.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabasePoolingTimeBetweenEvictionRunsMillis value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Uses ParseNonNegativeInteger, the same parser as the upsert limits, rather than the
        /// unchecked Int32.Parse used by the pooling counts.
        /// </summary>
        public virtual int OracleBytesPerCharacter
        {
            get {
                string returnValue = InternalGetSettingById(OracleBytesPerCharacterSettingId, false);
                try {
                    return ParseNonNegativeInteger(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse OracleBytesPerCharacter value: " + returnValue, e);
                    throw new ConfigurationSettingException(OracleBytesPerCharacterSettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// Parsed with Boolean.Parse, with the same accepted text and exceptions as
        /// DatabaseUsePooling.
        /// </summary>
        public virtual bool DatabaseUseReadOnly
        {
            get {
                string returnValue = InternalGetSettingById(DatabaseUseReadOnlySettingId, false);
                try {
                    return Boolean.Parse(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse DatabaseUseReadOnly value: " + returnValue, e);
                    throw new ConfigurationSettingException(DatabaseUseReadOnlySettingId, returnValue, "The value is not valid", e);

                }
            }
        }
        /// <summary>
        /// The only getter here that returns what ParseImplementation makes of the raw text rather
        /// than the text itself. Any exception from that call is logged and rethrown with
        /// JdbcConnectionProviderSettingId.
        /// </summary>
        public virtual String JdbcConnectionProvider
        {
            get {
                string returnValue = InternalGetSettingById(JdbcConnectionProviderSettingId, false);
                try {
                    return ParseImplementation(returnValue);
                } catch (Exception e) {
                    Logger.Error("Could not parse JdbcConnectionProvider value: " + returnValue, e);
                    throw new ConfigurationSettingException(JdbcConnectionProviderSettingId, returnValue, "The value is not valid", e);

                }
            }
        }

        #endregion
    }
}
