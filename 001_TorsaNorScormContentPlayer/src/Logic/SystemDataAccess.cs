using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic {
    /// <summary>
    /// Holds lazily created, process-wide repositories over the system database; getters and
    /// setters share one lock.
    /// </summary>
    public static class SystemDataAccess {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SystemDataAccess));
        private static readonly object InitializationLock = new object();

        private static ITenantRepository _tenants;
        private static PensCommandRepository _pensCommands;
        private static SqlXApiPipeRepository _xApiPipeRepository;
        private static IConfigurationStorage _configurationStorage;

        /// <summary>
        /// For testing purposes
        /// </summary>
        public static void ClearAll(){
            _tenants = null;
            _pensCommands = null;
            _xApiPipeRepository = null;
            _configurationStorage = null;
        }

        /// <summary>
        /// Creates a DataHelperFactory for the System DataHelp.  Accessing the system data help will
        /// get a connection that doesn't do any tenant checks when running queries.  This is intended
        /// for internal applications that manage the system database, and allow for managment of
        /// tenants themselves.  They will still need to do tenant checks outside of the this.
        /// 
        /// Note: this code should generally not be called directly, and is mostly here to support
        ///       the ScormEngineService.
        /// </summary>
        /// <returns></returns>
        public static DataHelperFactory CreateSystemDataHelperFactory() {
            // Settings are read before the Enabled check, so a missing configuration fails here
            // first.
            IBaseSettings settings = __BaseConfigurationManager.BaseSettings;
            if (!Enabled) {
                throw new InvalidOperationException("System data access is not enabled.");
            }
            var factory = new DataHelperFactory(settings.DataPersistenceEngine,
                                                settings.SystemDatabaseConnectionString, settings.SchemaPrefix) {
                                                    UseTenancyWrapper = false
                                                };
            return factory;
        }

        /// <summary>
        /// Gets whether system data access is enabled.  If it isn't, many of the methods in this class
        /// will throw exceptions
        /// </summary>
        public static bool Enabled {
            get {
                return __BaseConfigurationManager.BaseSettings.SystemDatabaseEnabled;
            }
        }

        /// <summary>
        /// Creates a DataHelp suitable for performing system-level queries and doesn't do any tenancy checks.
        /// </summary>
        public static IDataHelper CreateSystemDataHelper() {
            DataHelperFactory factory = CreateSystemDataHelperFactory();
            // Already false from the factory; set again so this helper never gets the tenancy
            // wrapper.
            factory.UseTenancyWrapper = false;
            return factory.CreateDataHelper();
        }

        public static ITenantRepository Tenants {
            get {
                // Double-checked locking: the unlocked test skips the lock once built, and the
                // second test stops two threads both building.
                if (_tenants == null) {
                    lock (InitializationLock) {
                        if (_tenants == null) {
                            ITenantRepository rep;
                            // With the system database off, a null repository is used so callers
                            // still get a working, cached instance.
                            if (Enabled) {
                                rep = new SqlTenantRepository(CreateSystemDataHelperFactory());
                            } else {
                                rep = new NullTenantRepository();
                            }
                            _tenants = new CachedTenantRepository(rep,
                                                                  ConfigurationManager.GetBaseSettings()
                                                                                      .X_TenantCacheLifetimeMS);
                        }
                    }
                }
                return _tenants;
            }
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                lock (InitializationLock) {
                    _tenants = value;
                }
                Logger.Debug("Set new Tenant Repository");
            }
        }

        public static PensCommandRepository PensCommands {
            get {
                if (_pensCommands == null) {
                    lock (InitializationLock) {
                        if (_pensCommands == null) {
                            // No Enabled fallback here, so with the system database off this
                            // getter throws.
                            _pensCommands = new PensCommandRepository(CreateSystemDataHelperFactory());
                        }
                    }
                }
                return _pensCommands;
            }
            set {
                if (value == null) {
                    throw new ArgumentException("value");
                }
                lock (InitializationLock) {
                    _pensCommands = value;
                }
                Logger.Debug("Set new PensCommand Repository");
            }
        }

        public static SqlXApiPipeRepository XApiPipeRepository {
            get {
                if (_xApiPipeRepository == null) {
                    lock (InitializationLock) {
                        if (_xApiPipeRepository == null) {
                            ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();

                            // Built with a null first argument and the statement pipe lock timeout
                            // from system settings.
                            _xApiPipeRepository = new SqlXApiPipeRepository(null,
                                                                            systemSettings.XapiStatementPipeLockTimeSeconds);
                        }
                    }
                }
                return _xApiPipeRepository;
            }
            set {
                if (value == null) {
                    throw new ArgumentException("value");
                }
                lock (InitializationLock) {
                    _xApiPipeRepository = value;
                }
                Logger.Debug("Set new ForwardingPairRepositoryRepository");
            }
        }

        public static IExpirableObjectStore SystemObjectStore
        {
            get { return ExpirableObjectStoreFactory.GetSystemObjectStore(); }
        }

        /// <summary>
        /// Builds a new uncached store on every call; Configuration wraps one of these in a cache.
        /// </summary>
        public static IConfigurationStorage NoCacheConfiguration {
            get {
                IConfigurationStorage rep = new SqlConfigurationStorage();

                if (ConfigurationManager.GetSpecialSettings().EncryptConfigurationSettings) {
                    //Wrap the config storage in an encrypting config storage if enabled.
                    StringEncryption encryptor = BaseConfigurationSettings.ConfigurationEncryptor;
                    // Keys in this list are left unencrypted by the wrapping store.
                    string[] exceptionKeys = ConfigurationManager.GetSpecialSettings().
                        ConfigurationEncryptionExceptions;
                    rep = new EncryptedConfigurationStorage(rep, encryptor, exceptionKeys);
                }

                return rep;
            }
        }

        public static IConfigurationStorage Configuration {
            get {
                if (_configurationStorage == null) {
                    lock (InitializationLock) {
                        if (_configurationStorage == null) {
                            _configurationStorage = CachedConfigurationStorage.Create(NoCacheConfiguration);
                        }
                    }
                }
                return _configurationStorage;
            }
            set {
                if (value == null) {
                    throw new ArgumentException("value");
                }
                lock (InitializationLock) {
                    _configurationStorage = value;
                }
                Logger.Debug("Set new Configuration Storage");
            }
        }

        /// <summary>
        /// Deletes all data from all the tables. This is normally only called during test setup routines.
        /// </summary>
        public static void DeleteAllData() {
            // Guard so this wipe runs only where settings allow it.
            if (!ConfigurationManager.GetBaseSettings().X_AllowDeleteAllData) {
                throw new InvalidOperationException(
                    "Cannot call DeleteAllData unless system explicitly configured to allow it.");
            }
            // Deactivated tenants are included so their data is wiped too.
            var queryObject = new TenantQueryObject();
            queryObject.IncludeDeactivated = true;
            foreach (Tenant tenant in Tenants.GetAll(queryObject)) {
                // A fresh external configuration per tenant, pointed at that tenant by name before
                // its data is deleted.
                ExternalConfiguration externalConfig = Integration.Implementation.GetExternalConfigurationObject();
                externalConfig.EngineTenantName = tenant.Name;
                Persist.Implementation.DeleteAllData(externalConfig);
            }
            PensCommands.DeleteAll();
            SystemObjectStore.clear();
            Configuration.Clear();
            // Clear these only after previously cleared objects... 
            // If we clear them earlier, that could trigger creation of new tenants 
            Tenants.DeleteAll();
            {
                //Clear out all the system tables
                if (Enabled) {
                    // Children first, so rows that reference parent tables go before the parents
                    // and foreign keys hold.
                    IList<string> tables = SchemaInfo.Current.GetOrderedTables("system",
                                                                               SchemaOrdering.ChildrenFirst);
                    foreach (string table in tables) {
                        // ignore Update table, looks like there is some perisistent 
                        //  data in there.  
                        if (!table.Equals("ScormEngineDbUpdates", StringComparison.OrdinalIgnoreCase)) {
                            SimpleQueryHelper queryHelper = SimpleQueryHelper.GetSystemQueryHelper(
                                CreateSystemDataHelper(),
                                table);
                            queryHelper.DeleteAll();
                        }
                    }
                }
            }
            // The default tenant must exist again before the tenant tables can be cleared through
            // its configuration.
            Tenants.GetOrCreate(ExternalConfiguration.DEFAULT__ENGINE_TENANT_NAME);
            {
                //Clear out all the tenant tables.  This work has to be done after recreating
                // the DEFAULT tenant.
                ExternalConfiguration externalConfig = Integration.Implementation.GetExternalConfigurationObject();
                DataHelperFactory factory = externalConfig.DataHelperFactory;
                // Tenancy wrapper off so the deletes hit all rows, not only those of the default
                // tenant.
                factory.UseTenancyWrapper = false;
                {
                    IList<string> tables = SchemaInfo.Current.GetOrderedTables("tenant",
                                                                               SchemaOrdering.ChildrenFirst);
                    foreach (string table in tables) {
                        // ignore Update table, looks like there is some perisistent 
                        //  data in there.  
                        if (!table.Equals("ScormEngineDbUpdates", StringComparison.OrdinalIgnoreCase)) {
                            SimpleQueryHelper queryHelper = SimpleQueryHelper.GetSystemQueryHelper(factory,
                                                                                                   table);
                            queryHelper.DeleteAll();
                        }
                    }
                }
            }
        }
    }
}
