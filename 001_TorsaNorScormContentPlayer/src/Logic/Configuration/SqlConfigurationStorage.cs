using System;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Reads and writes configuration settings in SQL, choosing between the system database and a
    /// tenant's own database per scope and per write.
    /// </summary>
    public class SqlConfigurationStorage : IConfigurationStorage
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SqlConfigurationStorage));

        ///<summary>
        /// Simple thread-safe flag. If true, then we're currently somewhere on the stack following
        /// a call to get the tenant connection string. This is used to prevent reentrancy that
        /// can result from a badly-overridden GetTenantConnectionString method.
        ///</summary>
        private static volatile NullableBoolean CurrentlyGettingTenantConnectionString = new NullableBoolean(false);

        /// <summary>
        /// Returns null when no usable tenant connection string can be found, so callers can fall
        /// back to an empty store instead of querying.
        /// </summary>
        private static string GetConnectionString(TenantConfigurationScope tenantScope)
        {
            string connString;
            // A tenant-level scope cannot read its own connection string from the tenant database
            // it is trying to locate, so it is read from a copy of the scope marked to skip the
            // tenant database.
            if (tenantScope.SettingsLevel == ConfigurationSettingsLevel.Tenant)
            {
                connString = ConfigurationManager.GetArbitraryScopedSettings(
                    new TenantConfigurationScope(tenantScope.ExternalConfig){ DoNotUseTenantDB = true}).TenantDatabaseConnectionString;
            }
            else
            {
                connString = ConfigurationManager.GetTenantSettings(tenantScope).TenantDatabaseConnectionString;
            }

            // Only falls back to the integration when configuration gave no value; a configured
            // string never triggers the integration call.
            if (! BaseConfigurationSettings.IsSettingValueConfigured(connString) )
            {
                // The lock serialises all threads on one shared flag, so a second thread waiting
                // here sees the flag already cleared by the finally block.
                lock (CurrentlyGettingTenantConnectionString)
                {
                    // A true flag means this call came back in from inside the integration call
                    // below; it is logged and the unconfigured value is kept, which ends the
                    // recursion.
                    if(CurrentlyGettingTenantConnectionString.Value)
                    {
                        // Reentrancy!
                        Logger.Warning("Attempt to get tenant connection string called back in to SqlConfigurationStorage.GetScopedSettings(). " +
                                        "Most likely, the GetConnectionString implementation has not been overridden to one that avoids using " +
                                        "'ExternalConfiguration.Settings'.");
                    }
                    else
                    {
                        CurrentlyGettingTenantConnectionString.Value = true;
                        try
                        {
                            connString = Integration.Implementation.GetConnectionString(tenantScope.ExternalConfig);
                        }
                        finally
                        {
                            // Cleared in finally so an exception from the integration does not
                            // leave every later lookup treated as reentrant.
                            CurrentlyGettingTenantConnectionString.Value = false;
                        }
                    }
                }
            }

            // Engine treats "DEFAULT_CONNECTION_STRING" symbolically - so the integration should never have to handle that
            // case directly.
            if (! BaseConfigurationSettings.IsSettingValueConfigured(connString) )
            {
                // Unconfigured values, including the symbolic default marker, become null so
                // callers need only one null check.
                return null;
            }

            return connString;
        }

        /// <returns>
        /// Keyvalue store that corresponds to the pertinent database for the given <paramref name="scope"/>. The
        /// returned keyvalue store is guaranteed not-null, but may be empty and any particular given setting id may
        /// not be present in the store.
        /// </returns>
        public IEnumerableKeyValueStore GetScopedSettings(ConfigurationScope scope)
        {
            Logger.Debug("SqlConfigurationStorage loading settings for: " + scope);
            var tenantScope = scope as TenantConfigurationScope;

            // If the app admin has chosen to use the system database for settings of all type (so enabled false
            // in web.config), then always use the TenantSystem level to obtain those settings and pull the rest from
            // the base settings. If global settings are being stored in the system database in engine this can cause
            // the tenant settings levels (which contain defaults also in the base settings) to default to the
            // SupplementalStore. The way to avoid this is to load all system settings and use those.
            if (ConfigurationManager.GetBaseSettings().UseSystemDatabaseForTenantSettings || tenantScope == null || tenantScope.DoNotUseTenantDB)
            {
                // Without the system database an empty store named after the scope source is
                // returned, keeping the non-null guarantee.
                return SystemDataAccess.Enabled ? SqlConfigurationRepository.SystemDatabaseConfigurationRepository().ReadSettings(scope) : (IEnumerableKeyValueStore)new SimpleKeyValueStore(scope.Source);
            }

            // This might be inefficient. We're essentially doing all retrieval of settings 2x (once into the normal
            // storage where we find nothing, and again here where we actually find it).
            var connString = GetConnectionString(tenantScope);
            // if using the "DefaultConnectionString", we're always going to get nothing back, and can therefore
            // short-circuit and just return the empty KVS (which itself will be chained to the DefaultConfigStore)
            if (connString == null)
            {
                // An empty store is returned rather than null, honouring the non-null contract
                // documented above.
                return new SimpleKeyValueStore(scope.Source);
            }

            var factory = GetTenantDataHelperFactory(connString);
            var returnstore = new SqlConfigurationRepository(factory, true).ReadSettings(scope);

            // For consistent handling, if scoping to a *tenant* then load the db connect string from the system
            // database.
            if (tenantScope.SettingsLevel == ConfigurationSettingsLevel.Tenant)
            {
                // Adds the connection string actually used, so a tenant-level read reports the
                // value resolved above even when it came from the integration.
                returnstore.Add("TenantDatabaseConnectionString", connString);
            }

            return returnstore;
        }

        /// <summary>
        /// Checks the given collection for a
        /// ConnectionStringValue id. Throws an exception if if finds one and yet the
        /// collection contains other settings. That constaint is made to ensure ease of
        /// use for settings storage code by ensuring that only either
        /// 1) the tenant connection string entry, or 2) all other entries can be passed to a single
        /// call to WriteSettings().
        /// </summary>
        private static bool IsSettingTenantConnectionString(ICollection<KeyValuePair<string, string>> settings)
        {
            // Matching is case-insensitive and every entry is checked, so a differently cased key
            // still counts.
            var connectionString = false;
            foreach (KeyValuePair<string, string> kvp in settings)
            {
                // Necessary because dictionary is case insensitive
                if (String.Equals(kvp.Key, "TenantDatabaseConnectionString", StringComparison.OrdinalIgnoreCase))
                {
                    connectionString = true;
                }
            }
            // A single-entry collection holding only the connection string is allowed; any extra
            // entry alongside it throws.
            if (connectionString && settings.Count > 1)
            {
                throw new ArgumentException("When using the tenant database for tenant settings, and setting TenantDatabaseConnectionStringSettingId, "+
                          "no other settings may be updated in the same request.", nameof(settings));
            }

            return connectionString;
        }

        /// <returns>
        /// A SqlConfigStorage corresponding to the database in which the given settings should be stored, i.e.,
        /// the system database if <see cref="settings"/> says to do so, tenant database otherwise.
        /// </returns>
        private SqlConfigurationRepository GetStorageForScope(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings)
        {
            // According to current logic, if the tenant db connection string is set, all updates must be done in a single
            // request.
            var isTenantConnectionString = IsSettingTenantConnectionString(settings);

            // Setting used to see if there is only one database and the block of code could be simplified.
            bool useSystemDbForTenantSettings = !ConfigurationManager.GetBaseSettings().UseSystemDatabaseForTenantSettings;

            // store in the tenant database only if we are dealing with a tenant-level config AND system db is enabled
            // (the latter check is so this method would work in single-db environments... although currently that doesn't suffice,
            // because the sql storage KVS does not get included in the configuration chain in a single-db environment)
            var useTenantDb = scope is TenantConfigurationScope && useSystemDbForTenantSettings && ! isTenantConnectionString;

            DataHelperFactory factory;
            if(useTenantDb)
            {
                factory = GetTenantDataHelperFactory(ConfigurationManager.GetTenantSettings(((TenantConfigurationScope)scope)).TenantDatabaseConnectionString);
            }
            else
            {
                if(! SystemDataAccess.Enabled)
                {
                    // Writes that belong in the system database fail loudly here instead of being
                    // lost silently.
                    throw new InvalidOperationException(
                        "System Database is disabled. Consider setting UseSystemDatabaseForTenantSettings to 'false'.");
                }
                factory = SystemDataAccess.CreateSystemDataHelperFactory();
            }

            // The system branch builds a factory that is not passed on; only the tenant branch
            // uses the factory built above.
            return useTenantDb
                ? SqlConfigurationRepository.TenantDatabaseConfigurationRepository(factory)
                : SqlConfigurationRepository.SystemDatabaseConfigurationRepository();
        }

        /// <exception cref="ArgumentException">
        /// Thrown if <paramref name="settings"/> mixes TenantDatabaseConnectionStringSettingId with
        /// other settings.
        /// </exception>
        public void WriteSettings(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings)
        {
            SqlConfigurationRepository repo = GetStorageForScope(scope, settings);
            repo.WriteSettings(scope, settings);
        }

        public bool DeleteSetting(ConfigurationScope scope, string settingId)
        {
            // The empty value only serves the routing check; it decides which database receives
            // the delete.
            var settings = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>(settingId, "") };
            SqlConfigurationRepository repo = GetStorageForScope(scope, settings);
            
            // Checking for aliases and deleting as well.
            var returnVal = false;
            // Every alias of the setting is deleted as well, so a value stored under an old id
            // does not reappear.
            foreach (string id in GeneratedConfigurationSettings.GetDefinition(settingId).IdsWithAliases)
            {
                bool ret = repo.DeleteSetting(scope, id);
                // The repository call is made before the OR, so every alias is deleted even after
                // one has already reported success.
                returnVal = returnVal || ret;
            }
            return returnVal;
        }

        private DataHelperFactory GetTenantDataHelperFactory(string tenantConnectionString)
        {
            return new DataHelperFactory(ConfigurationManager.GetBaseSettings().DataPersistenceEngine, tenantConnectionString, ConfigurationManager.GetBaseSettings().SchemaPrefix);
        }

        /// <summary>
        /// Clears the whole system store, then only each tenant's rows in the tenant databases,
        /// which may be shared between tenants.
        /// </summary>
        public void Clear()
        {
            if (SystemDataAccess.Enabled)
            {
                SqlConfigurationRepository systemDb = SqlConfigurationRepository.SystemDatabaseConfigurationRepository();
                systemDb.ClearAll();
            }

            foreach (ExternalConfiguration c in ExternalConfiguration.CreateAll())
            {
                var tenantDb = SqlConfigurationRepository.TenantDatabaseConfigurationRepository(c.DataHelperFactory);
                tenantDb.ClearTenant(c.EngineTenant.Id);
            }
        }
    }
}
