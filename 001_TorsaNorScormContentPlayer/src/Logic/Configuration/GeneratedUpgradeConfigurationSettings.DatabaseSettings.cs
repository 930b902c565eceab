/*
 * Registers the definitions of database and upsert settings and exposes typed read/write accessors
 * for a group of database settings on this partial configuration class. InitializeDatabaseSettings
 * and InitializeUpsertSettings each build SettingDefinition objects and file every one under its
 * id in the shared static tables AllSettings and AllAliases; extra names go only into AllAliases
 * and point at the same definition object. The accessors read a raw string through
 * InternalGetSettingById, convert it with a parser chosen per type, and log then wrap any failure
 * in ConfigurationSettingException. Setters go the other way: SerializeObject, then
 * ValidateSetting, then writeableStore.Put.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings 
	{
        /// <summary>
        /// Fills the shared static tables with the database connection, persistence plugin and
        /// storage definitions. Every block follows one pattern: build a definition, Add it to
        /// AllSettings and AllAliases under its id, and then index any legacy names into AllAliases
        /// only. Because the tables are static, running this populates them for the whole class,
        /// not for one instance.
        /// </summary>
        static void InitializeDatabaseSettings()
        {
            // One local is reused for every block. Each Add stores the reference held at that
            // moment, so giving def a new object afterwards leaves earlier entries unchanged.
            SettingDefinition def = null;

            // The arguments are, in order: the id, the level, the permission, an empty
            // LearningStandardValue array, the value type name, a comma-separated alias list, the
            // default value as a string, another setting id or null, a flag, and the description.
            // Defaults are always strings here, so "true" is text until something parses it.
            def = new SettingDefinition(
                SystemDatabaseEnabledSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "bool", "", "true", null, false,
				"Should the system database be used? Note: if disabled, features that use system wide queues such as PENS and xAPI pipes will not work. Multiple tenants per DB are not supported without a system database. This setting must be set as desired upon initial installation of Engine, changing it on a existing system is likely to result in data loss."
			);
            // The canonical id is added to both tables, so a lookup by id succeeds whether the
            // caller goes through AllSettings or AllAliases.
            AllSettings.Add(SystemDatabaseEnabledSettingId, def);
            AllAliases.Add(SystemDatabaseEnabledSettingId, def);

            // This block passes a null default and names SystemDatabaseEnabledSettingId in the
            // slot after it, where the block above had the reverse. The tenant connection string
            // below pairs a null default with a setting id in the same way.
            def = new SettingDefinition(
                UseSystemDatabaseForTenantSettingsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "bool", "", null, SystemDatabaseEnabledSettingId, false,
				"Should the system database be used to store tenant settings (other than the connection string)? Note: if disabled, setting tenant settings other than connection string will fail until a valid connection string is configured for the tenant."
			);
            AllSettings.Add(UseSystemDatabaseForTenantSettingsSettingId, def);
            AllAliases.Add(UseSystemDatabaseForTenantSettingsSettingId, def);

            // The alias argument names "DatabaseConnectionString", and the same name is indexed
            // separately below. The two are kept in step by hand, so renaming one without the
            // other leaves them out of agreement. The type is "secretString", not "string".
            def = new SettingDefinition(
                SystemDatabaseConnectionStringSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "secretString",
                "DatabaseConnectionString", null, null, false,
				"The connection string to use when connecting to the system schema"
			);
            AllSettings.Add(SystemDatabaseConnectionStringSettingId, def);
            AllAliases.Add(SystemDatabaseConnectionStringSettingId, def);
            // The extra name is set through the indexer rather than Add, so it resolves to this
            // same definition object.
            AllAliases["DatabaseConnectionString"] = def;

            // Defaults to an empty string rather than null, unlike the connection string above.
            def = new SettingDefinition(
                DatabaseSchemaSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string", "", "", null, false,
				"The DBMS-level schema to use when connecting to the database. At this moment, it is not possible to specify different tenant and system DBMS schemas."
			);
            AllSettings.Add(DatabaseSchemaSettingId, def);
            AllAliases.Add(DatabaseSchemaSettingId, def);

            // The only connection-string definition at Tenant level. Like the tenant-settings
            // flag, it has a null default and names the system connection string setting in the
            // slot after it.
            def = new SettingDefinition(
                TenantDatabaseConnectionStringSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "secretString", "", null,
                SystemDatabaseConnectionStringSettingId, false,
				"The connection string to use when connecting to the tenant schema. For customers using multiple tenant DBs, this should be set to NOT_CONFIGURED in your configuration file."
			);
            AllSettings.Add(TenantDatabaseConnectionStringSettingId, def);
            AllAliases.Add(TenantDatabaseConnectionStringSettingId, def);

            // The read replica string defaults to "" and names no other setting, while the tenant
            // connection string above defaults to null and names the system connection string.
            def = new SettingDefinition(
                TenantDatabaseReadReplicaConnectionStringSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "secretString", "", "",
				null, false,
				"The connection string to use when connecting to the read replica for a tenant schema."
			);
            AllSettings.Add(TenantDatabaseReadReplicaConnectionStringSettingId, def);
            AllAliases.Add(TenantDatabaseReadReplicaConnectionStringSettingId, def);

            // Declared "positiveInt" with a default of "2000" milliseconds, so the type name
            // admits no zero here, unlike the "nonNegativeInt" settings.
            def = new SettingDefinition(
                ReadReplicaMaximumExpectedLagMSSettingId,
                ConfigurationSettingsLevel.Tenant,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "positiveInt", "", "2000", null, false,
				"The expected maximum expected amount of lag time before the read replica reflects updates. Used to set X-Experience-API-Consistent-Through, and may be used in a future version of Engine to determine what other reads may be safely serviced via the replica."
			);
            AllSettings.Add(ReadReplicaMaximumExpectedLagMSSettingId, def);
            AllAliases.Add(ReadReplicaMaximumExpectedLagMSSettingId, def);

            // The alias argument is spelled "DataPersistanceEngine", which differs from the id
            // constant's name. That exact spelling is indexed below, so lookups under either name
            // reach this definition.
            def = new SettingDefinition(
                DataPersistenceEngineSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string",
				"DataPersistanceEngine", null, null, false,
				"A string (`sqlserver`, `mysql`, `postgresql`, or `oracle`) corresponding to the DBMS flavor in use."
			);
            AllSettings.Add(DataPersistenceEngineSettingId, def);
            AllAliases.Add(DataPersistenceEngineSettingId, def);
            AllAliases["DataPersistanceEngine"] = def;

            // The alias argument holds three comma-separated names, and each gets its own indexer
            // line below. For example, a configuration key "CommandTimeout" with the value "30"
            // resolves to this definition, and so does "DatabaseTimeout". The default is "60"
            // seconds.
            def = new SettingDefinition(
                DatabaseTimeoutSecondsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "nonNegativeInt",
				"DatabaseTimeout,CommandTimeout,CommandTimeoutSeconds", "60", null, false,
				"The timeout (in seconds) to set on database operations. This setting applies only to .NET."
			);
            AllSettings.Add(DatabaseTimeoutSecondsSettingId, def);
            AllAliases.Add(DatabaseTimeoutSecondsSettingId, def);
            // This method indexes only the names written out on these lines. A name added to the
            // alias string above without a matching line here is not registered by this method.
            AllAliases["DatabaseTimeout"] = def;
            AllAliases["CommandTimeout"] = def;
            AllAliases["CommandTimeoutSeconds"] = def;

            // Reachable also as "DBRetryCount". Its type is "nonNegativeInt", so the type name
            // admits 0, and the default is "3".
            def = new SettingDefinition(
                DatabaseRetryCountSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "nonNegativeInt",
				"DBRetryCount", "3", null, false,
				"The number of retries we should attempt an database action when contending for shared locks."
			);
            AllSettings.Add(DatabaseRetryCountSettingId, def);
            AllAliases.Add(DatabaseRetryCountSettingId, def);
            AllAliases["DBRetryCount"] = def;

            // The first definition in this method with the flag set to true. It has a null default
            // and no alias.
            def = new SettingDefinition(
                DataHelperAssemblyNameSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string", "", null, null, true,
				"The assembly containing the custom data helper class for the Engine instance. Used only in .NET."
			);
            AllSettings.Add(DataHelperAssemblyNameSettingId, def);
            AllAliases.Add(DataHelperAssemblyNameSettingId, def);

            // Pairs with the assembly name above; both default to null and both carry the true
            // flag.
            def = new SettingDefinition(
                DataHelperClassNameSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string", "", null, null, true,
				"The fully-qualified name of the class to be used as the Data Helper for the Engine instance."
			);
            AllSettings.Add(DataHelperClassNameSettingId, def);
            AllAliases.Add(DataHelperClassNameSettingId, def);

            // The plugin assembly name defaults to null, while the persist and retrieve class
            // names that follow default to "". The alias spelling "DataPersistanceAssemblyName" is
            // indexed below.
            def = new SettingDefinition(
                DataPersistenceAssemblyNameSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string",
				"DataPersistanceAssemblyName", null, null, true,
				"The assembly containing the plugin retrieve and persist layers, if required."
			);
            AllSettings.Add(DataPersistenceAssemblyNameSettingId, def);
            AllAliases.Add(DataPersistenceAssemblyNameSettingId, def);
            AllAliases["DataPersistanceAssemblyName"] = def;

            // Reachable also as "DataPersistancePersistClassName", registered below.
            def = new SettingDefinition(
                DataPersistencePersistClassNameSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string",
				"DataPersistancePersistClassName", "", null, true,
				"The name of the class to use for the Persist layer, if required."
			);
            AllSettings.Add(DataPersistencePersistClassNameSettingId, def);
            AllAliases.Add(DataPersistencePersistClassNameSettingId, def);
            AllAliases["DataPersistancePersistClassName"] = def;

            // Reachable also as "DataPersistanceRetrieveClassName", registered below.
            def = new SettingDefinition(
                DataPersistenceRetrieveClassNameSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "string",
				"DataPersistanceRetrieveClassName", "", null, true,
				"The name of the class to use for the Retrieve layer, if required."
			);
            AllSettings.Add(DataPersistenceRetrieveClassNameSettingId, def);
            AllAliases.Add(DataPersistenceRetrieveClassNameSettingId, def);
            AllAliases["DataPersistanceRetrieveClassName"] = def;

            // The default is "2500000" characters, and the setting is also reachable as
            // "DBMaxStringLength".
            def = new SettingDefinition(
                MaxPersistableStringLengthSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "positiveInt",
				"DBMaxStringLength", "2500000", null, false,
				"The maximum string length (in characters) to allow through to the database."
			);
            AllSettings.Add(MaxPersistableStringLengthSettingId, def);
            AllAliases.Add(MaxPersistableStringLengthSettingId, def);
            AllAliases["DBMaxStringLength"] = def;

            // The default of "2" is a byte length; it has no alias.
            def = new SettingDefinition(
                TenantIdLengthSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "positiveInt",
				"", "2", null, false,
				"The length, in bytes, of the tenancy field in the database"
			);
            AllSettings.Add(TenantIdLengthSettingId, def);
            AllAliases.Add(TenantIdLengthSettingId, def);

            // The default is the string "false", and the flag is true.
            def = new SettingDefinition(
                UseGuidAsObjectIdSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "bool",
				"", "false", null, true,
				"If true, GUIDs should be used for IDs on tenant tables"
			);
            AllSettings.Add(UseGuidAsObjectIdSettingId, def);
            AllAliases.Add(UseGuidAsObjectIdSettingId, def);

            // Uses its own value type name, "tableMapping", with an empty-string default.
            def = new SettingDefinition(
                TableNameMappingSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "tableMapping",
				"", "", null, true,
				"A mapping of default Engine table names to custom table names, for customers who have changed the names of Engine's tables."
			);
            AllSettings.Add(TableNameMappingSettingId, def);
            AllAliases.Add(TableNameMappingSettingId, def);

            // Here the alias argument is the id constant itself rather than a separate legacy
            // name.
            def = new SettingDefinition(
                StoreRuntimeDataAsLobSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "bool",
				StoreRuntimeDataAsLobSettingId, "true", null, false,
				"Determines whether runtime data received from player should be stored in a lob column or normalized."
			);
            AllSettings.Add(StoreRuntimeDataAsLobSettingId, def);
            AllAliases.Add(StoreRuntimeDataAsLobSettingId, def);
            AllAliases[StoreRuntimeDataAsLobSettingId] = def;

            // Like the block above, the alias argument is the id constant itself. The default is
            // "true".
            def = new SettingDefinition(
                UseNativePostgreSqlUpsertsSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "bool",
				UseNativePostgreSqlUpsertsSettingId, "true", null, false,
				"By default, Engine will use the INSERT / ON CONFLICT upserts for PostgreSQL databases instead of first trying to insert and then updating if there's a conflict. Must be using PostgreSQL 9.5+ to use this setting. To disable the behavior for older versions of PostgreSQL, set this value to false."
			);
            AllSettings.Add(UseNativePostgreSqlUpsertsSettingId, def);
            AllAliases.Add(UseNativePostgreSqlUpsertsSettingId, def);
            AllAliases[UseNativePostgreSqlUpsertsSettingId] = def;

            // Declared "int" rather than one of the non-negative types used elsewhere, with a
            // default of "500" milliseconds. Its description treats 0 as turning the check off.
            def = new SettingDefinition(
                ServerTimeSynchronizationThresholdSettingId,
                ConfigurationSettingsLevel.Base,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "int", "", "500", null, true,
				"The amount of time, in milliseconds, that marks the tolerance allowed for clock drift between the app server and the database server. This is checked at startup, and an error is logged if the two time values differ by more than this setting. To disable this check, set the value to 0.");
            AllSettings.Add(ServerTimeSynchronizationThresholdSettingId, def);
            AllAliases.Add(ServerTimeSynchronizationThresholdSettingId, def);
        }

        /// <summary>
        /// Upsert row limit, read from the definition registered in InitializeUpsertSettings under
        /// the same id. Every typed accessor from here on shares one shape: fetch the raw string,
        /// parse it, and on any exception log it and rethrow as ConfigurationSettingException.
        /// </summary>
        public virtual int MaxRowsPerDatabaseUpsert
        {
            get
            {
                // The upsert accessors pass true as the second argument, while the accessors from
                // DatabaseJdbcClass onward pass false.
                string value = InternalGetSettingById(MaxRowsPerDatabaseUpsertSettingId, true);
                try
                {
                    // The raw default "1" from InitializeUpsertSettings would come back as 1 here
                    // if nothing overrides it.
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse MaxRowsPerDatabaseUpsert value: " + value, e);
                    // The wrapper carries the id, the raw string and the original exception, so
                    // callers handle one exception type whatever the parser threw.
                    throw new ConfigurationSettingException(
                        MaxRowsPerDatabaseUpsertSettingId, value,
                        "The value is not valid",
                        e);
                }
            }
            // Writes serialize the value first and validate the serialized string against the id
            // before storing it. If ValidateSetting throws, Put is never reached and the store
            // keeps its previous value.
            set
            {
                string settingString = SerializeObject(value);
                ValidateSetting(MaxRowsPerDatabaseUpsertSettingId, settingString);
                writeableStore.Put(MaxRowsPerDatabaseUpsertSettingId, settingString);
            }
        }

        /// <summary>
        /// The registered default is "0", which its description defines as no size limit. The read
        /// and write paths match MaxRowsPerDatabaseUpsert.
        /// </summary>
        public virtual int MaxUpsertSizeInBytes
        {
            get
            {
                string value = InternalGetSettingById(MaxUpsertSizeInBytesSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse MaxUpsertSizeInBytes value: " + value, e);
                    throw new ConfigurationSettingException(
                        MaxUpsertSizeInBytesSettingId, value,
                        "The value is not valid",
                        e);
                }
            }
            set
            {
                string settingString = SerializeObject(value);
                ValidateSetting(MaxUpsertSizeInBytesSettingId, settingString);
                writeableStore.Put(MaxUpsertSizeInBytesSettingId, settingString);
            }
        }

        /// <summary>
        /// A percentage taken off MaxUpsertSizeInBytes. For example, with MaxUpsertSizeInBytes at
        /// 1000000 and the default 3, the description says parameter sizes are compared against
        /// 970000.
        /// </summary>
        public virtual int UpsertSizeOverheadPercent
        {
            get
            {
                string value = InternalGetSettingById(UpsertSizeOverheadPercentSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse UpsertSizeOverheadPercent value: " + value, e);
                    throw new ConfigurationSettingException(
                        UpsertSizeOverheadPercentSettingId, value,
                        "The value is not valid",
                        e);
                }
            }
            set
            {
                string settingString = SerializeObject(value);
                ValidateSetting(UpsertSizeOverheadPercentSettingId, settingString);
                writeableStore.Put(UpsertSizeOverheadPercentSettingId, settingString);
            }
        }

        /// <summary>
        /// The registered default is "2100". As with the other upsert limits, the description
        /// treats 0 as no limit.
        /// </summary>
        public virtual int MaxParametersPerDatabaseUpsert
        {
            get
            {
                string value = InternalGetSettingById(MaxParametersPerDatabaseUpsertSettingId, true);
                try
                {
                    return ParseNonNegativeInteger(value);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse MaxParametersPerDatabaseUpsert value: " + value, e);
                    throw new ConfigurationSettingException(
                        MaxParametersPerDatabaseUpsertSettingId, value,
                        "The value is not valid",
                        e);
                }
            }
            set
            {
                string settingString = SerializeObject(value);
                ValidateSetting(MaxParametersPerDatabaseUpsertSettingId, settingString);
                writeableStore.Put(MaxParametersPerDatabaseUpsertSettingId, settingString);
            }
        }

        /// <summary>
        /// Returns NullableBoolean rather than bool, because the definition's type is
        /// "nullableBool" with the string "null" as its default. That third state must pass through
        /// ParseNullableBoolean without being forced to true or false.
        /// </summary>
        public virtual NullableBoolean AttemptInsertBeforeUpsert
        {
            get
            {
                string value = InternalGetSettingById(AttemptInsertBeforeUpsertSettingId, true);
                try
                {
                    return ParseNullableBoolean(value);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse AttemptInsertBeforeUpsert value: " + value, e);
                    throw new ConfigurationSettingException(
                        AttemptInsertBeforeUpsertSettingId, value,
                        "The value is not valid",
                        e);
                }
            }
            set
            {
                string settingString = SerializeObject(value);
                ValidateSetting(AttemptInsertBeforeUpsertSettingId, settingString);
                writeableStore.Put(AttemptInsertBeforeUpsertSettingId, settingString);
            }
        }

        /// <summary>
        /// Registers the upsert tuning definitions. Unlike most of the database definitions, these
        /// are at System level. Registration here is by id only; none of these gets a legacy alias.
        /// </summary>
        static void InitializeUpsertSettings()
        {
            SettingDefinition def = null;

            // The default "1" means one row per upsert statement until it is raised; 0 lifts the
            // limit.
            def = new SettingDefinition(
                MaxRowsPerDatabaseUpsertSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "nonNegativeInt",
				"", "1", null, false,
				"The maximum number of rows we should send in a single datbase upsert (merge) statement. Set to 0 for no limit."
			);
            AllSettings.Add(MaxRowsPerDatabaseUpsertSettingId, def);
            AllAliases.Add(MaxRowsPerDatabaseUpsertSettingId, def);

            def = new SettingDefinition(
                MaxUpsertSizeInBytesSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "nonNegativeInt",
				"", "0", null, false,
				"The maximum size of each upsert (merge) statement in bytes. Set to 0 for no size limit. This setting is usually only necessary for MySQL customers with a very small max_allowed_packet value."
			);
            AllSettings.Add(MaxUpsertSizeInBytesSettingId, def);
            AllAliases.Add(MaxUpsertSizeInBytesSettingId, def);

            // Carries the true flag, unlike the other upsert definitions. With the default of 3, a
            // 1000000-byte limit becomes 970000 for the parameter-size comparison.
            def = new SettingDefinition(
                UpsertSizeOverheadPercentSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "nonNegativeInt",
				"", "3", null, true,
				"When calculating how large an upsert will be, we only calculate the sum of the sizes of the parameters. To account for boilerplate SQL, we shave this percentage off of the value of MaxUpsertSizeInBytes and compare the sum of the parameter sizes to this new, smaller value."
			);
            AllSettings.Add(UpsertSizeOverheadPercentSettingId, def);
            AllAliases.Add(UpsertSizeOverheadPercentSettingId, def);

            // The default "2100" is stored as a string and reaches callers as 2100 through
            // MaxParametersPerDatabaseUpsert.
            def = new SettingDefinition(
                MaxParametersPerDatabaseUpsertSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "nonNegativeInt",
				"", "2100", null, false,
				"The maximum number of parameters to include in a single database upsert/merge statement. Set to 0 for no limit. The default of 2100 is based on limits inherent to SqlServer."
			);
            AllSettings.Add(MaxParametersPerDatabaseUpsertSettingId, def);
            AllAliases.Add(MaxParametersPerDatabaseUpsertSettingId, def);

            // The default is the four-character string "null", not a null reference, so it flows
            // into ParseNullableBoolean like any other value.
            def = new SettingDefinition(
                AttemptInsertBeforeUpsertSettingId,
                ConfigurationSettingsLevel.System,
                ConfigurationSettingPermission.Server, new LearningStandardValue[0], "nullableBool",
				"", "null", null, false,
				"If true, attempt to use inserts before upserts. This can result in a signficant performance gain in systems where inserts would generally be expected to succeed, such as the Engine upgrade tool. The use of this setting is not supported with PostgreSQL and can result in errors."
			);
            AllSettings.Add(AttemptInsertBeforeUpsertSettingId, def);
            AllAliases.Add(AttemptInsertBeforeUpsertSettingId, def);
		}

		/// <summary>
		/// Returns the raw stored string with no parsing. It reads with false as the second
		/// argument, like the accessors that follow.
		/// </summary>
		public virtual string DatabaseJdbcClass
		{
			get
			{
				string value = InternalGetSettingById(DatabaseJdbcClassSettingId, false);
				try
				{
					return value;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabaseJdbcClass value: " + value, e);
					throw new ConfigurationSettingException(
						DatabaseJdbcClassSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabaseJdbcClassSettingId, settingString);
				writeableStore.Put(DatabaseJdbcClassSettingId, settingString);
			}
		}

		/// <summary>
		/// Same raw-string read path as DatabaseJdbcClass. The setter still serializes and
		/// validates before storing.
		/// </summary>
		public virtual string DatabaseUserName
		{
			get
			{
				string value = InternalGetSettingById(DatabaseUserNameSettingId, false);
				try
				{
					return value;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabaseUserName value: " + value, e);
					throw new ConfigurationSettingException(
						DatabaseUserNameSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabaseUserNameSettingId, settingString);
				writeableStore.Put(DatabaseUserNameSettingId, settingString);
			}
		}

		/// <summary>
		/// Same raw-string path as the user name. The value passes through this accessor as a plain
		/// string.
		/// </summary>
		public virtual string DatabasePassword
		{
			get
			{
				string value = InternalGetSettingById(DatabasePasswordSettingId, false);
				try
				{
					return value;
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabasePassword value: " + value, e);
					throw new ConfigurationSettingException(
						DatabasePasswordSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabasePasswordSettingId, settingString);
				writeableStore.Put(DatabasePasswordSettingId, settingString);
			}
		}

		/// <summary>
		/// bool.Parse ignores case and surrounding whitespace, so "True" and " false " both parse.
		/// "1", "yes", "" or a null value throw, and that exception is logged and wrapped.
		/// </summary>
		public virtual bool DatabaseUsePooling
		{
			get
			{
				string value = InternalGetSettingById(DatabaseUsePoolingSettingId, false);
				try
				{
					return bool.Parse(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabaseUsePooling value: " + value, e);
					throw new ConfigurationSettingException(
						DatabaseUsePoolingSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabaseUsePoolingSettingId, settingString);
				writeableStore.Put(DatabaseUsePoolingSettingId, settingString);
			}
		}

		/// <summary>
		/// int.Parse accepts negatives, so "-1" returns -1 here, unlike the accessors that use
		/// ParseNonNegativeInteger. "2147483648" overflows int, and null throws
		/// ArgumentNullException; both are wrapped.
		/// </summary>
		public virtual int DatabasePoolingMaxActive
		{
			get
			{
				string value = InternalGetSettingById(DatabasePoolingMaxActiveSettingId, false);
				try
				{
					return int.Parse(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabasePoolingMaxActive value: " + value, e);
					throw new ConfigurationSettingException(
						DatabasePoolingMaxActiveSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabasePoolingMaxActiveSettingId, settingString);
				writeableStore.Put(DatabasePoolingMaxActiveSettingId, settingString);
			}
		}

		/// <summary>
		/// Parsed exactly like DatabasePoolingMaxActive: signed int, with overflow or a null value
		/// wrapped.
		/// </summary>
		public virtual int DatabasePoolingMaxIdle
		{
			get
			{
				string value = InternalGetSettingById(DatabasePoolingMaxIdleSettingId, false);
				try
				{
					return int.Parse(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabasePoolingMaxIdle value: " + value, e);
					throw new ConfigurationSettingException(
						DatabasePoolingMaxIdleSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabasePoolingMaxIdleSettingId, settingString);
				writeableStore.Put(DatabasePoolingMaxIdleSettingId, settingString);
			}
		}

		/// <summary>
		/// Parsed as long, so a millisecond value such as "1800000" or anything up to long's range
		/// fits. Out-of-range or non-numeric text is wrapped.
		/// </summary>
		public virtual long DatabasePoolingMinEvictableIdleTimeMillis
		{
			get
			{
				string value = InternalGetSettingById(DatabasePoolingMinEvictableIdleTimeMillisSettingId, false);
				try
				{
					return long.Parse(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabasePoolingMinEvictableIdleTimeMillis value: " + value, e);
					throw new ConfigurationSettingException(
						DatabasePoolingMinEvictableIdleTimeMillisSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabasePoolingMinEvictableIdleTimeMillisSettingId, settingString);
				writeableStore.Put(DatabasePoolingMinEvictableIdleTimeMillisSettingId, settingString);
			}
		}

		/// <summary>
		/// Parsed as long, like the idle-time setting above.
		/// </summary>
		public virtual long DatabasePoolingTimeBetweenEvictionRunsMillis
		{
			get
			{
				string value = InternalGetSettingById(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, false);
				try
				{
					return long.Parse(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabasePoolingTimeBetweenEvictionRunsMillis value: " + value, e);
					throw new ConfigurationSettingException(
						DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, settingString);
				writeableStore.Put(DatabasePoolingTimeBetweenEvictionRunsMillisSettingId, settingString);
			}
		}

		/// <summary>
		/// Uses ParseNonNegativeInteger like the upsert accessors, but reads with false as the
		/// second argument.
		/// </summary>
		public virtual int OracleBytesPerCharacter
		{
			get
			{
				string value = InternalGetSettingById(OracleBytesPerCharacterSettingId, false);
				try
				{
					return ParseNonNegativeInteger(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse OracleBytesPerCharacter value: " + value, e);
					throw new ConfigurationSettingException(
						OracleBytesPerCharacterSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(OracleBytesPerCharacterSettingId, settingString);
				writeableStore.Put(OracleBytesPerCharacterSettingId, settingString);
			}
		}

		/// <summary>
		/// Same bool.Parse rules as DatabaseUsePooling.
		/// </summary>
		public virtual bool DatabaseUseReadOnly
		{
			get
			{
				string value = InternalGetSettingById(DatabaseUseReadOnlySettingId, false);
				try
				{
					return bool.Parse(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse DatabaseUseReadOnly value: " + value, e);
					throw new ConfigurationSettingException(
						DatabaseUseReadOnlySettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(DatabaseUseReadOnlySettingId, settingString);
				writeableStore.Put(DatabaseUseReadOnlySettingId, settingString);
			}
		}

		/// <summary>
		/// Unlike the other string accessors, the raw value goes through ParseImplementation. A
		/// failure there is logged and wrapped like the numeric parses.
		/// </summary>
		public virtual string JdbcConnectionProvider
		{
			get
			{
				string value = InternalGetSettingById(JdbcConnectionProviderSettingId, false);
				try
				{
					return ParseImplementation(value);
				}
				catch (Exception e)
				{
					Logger.Error("Could not parse JdbcConnectionProvider value: " + value, e);
					throw new ConfigurationSettingException(
						JdbcConnectionProviderSettingId, value,
						"The value is not valid",
						e);
				}
			}
			set
			{
				string settingString = SerializeObject(value);
				ValidateSetting(JdbcConnectionProviderSettingId, settingString);
				writeableStore.Put(JdbcConnectionProviderSettingId, settingString);
			}
		}
	}
}
