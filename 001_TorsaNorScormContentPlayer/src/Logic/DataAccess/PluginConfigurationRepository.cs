using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
    /// <summary>
    /// Repository class for accessing Plugin Configuration-related database data
    /// </summary>
    public class PluginConfigurationRepository : SystemTenantRepository {
        /// <summary>
        /// Column names shared by every insert, update, query and delete below; they are passed as
        /// parameter names to the query helper, so renaming one changes the SQL it targets.
        /// </summary>
        private const string pluginIdColumn = "plugin_id";
        private const string classColumn = "plugin_class";
        private const string enabledColumn = "plugin_enabled";
        private const string internalConfigColumn = "plugin_internal_config";
        private const string userConfigColumn = "plugin_user_config";
        private static readonly ILogger logger = LoggingFacade.GetLogger(typeof(PluginConfigurationRepository));

        /// <summary>
        /// Returns the full table name taking into account any database
        /// object prefixes that exist
        /// </summary>
        private string PluginConfigurationTableName {
            get {
                return TablePrefix + "PluginConfiguration";
            }
        }

        /// <summary>
        /// Constructs a new PluginConfigurationRepository using the provided tenant configuration,
        /// or the a tenantless configuration if none is provided. Schema information is shared for all tenants.
        /// </summary>
        /// <param name="config">The tenant configuration for accessing the database.</param>
        public PluginConfigurationRepository(ExternalConfiguration config) : base(config) { }

        /// <summary>
        /// Registers a new plugin configuration with the engine.
        /// </summary>
        /// <param name="config">A PluginConfiguration object containing the full set of
        /// information for the plugin to be configured</param>
        public void CreatePluginConfiguration(PluginConfiguration config) {
            IList<SPParam> parms = new List<SPParam>();
            parms.Add(new EngineSPParam(pluginIdColumn, config.ConfigurationId));

            // Both config blobs are stored encrypted; a null value stays null rather than being
            // encrypted, so LoadConfigurationFromRow decrypts it back to null.
            parms.Add(new EngineSPParam(userConfigColumn, Encrypt(config.UserPluginConfigurationData)));
            parms.Add(new EngineSPParam(internalConfigColumn, Encrypt(config.InternalPluginConfigurationData)));

            parms.Add(new EngineSPParam(enabledColumn, config.Enabled));

            parms.Add(new EngineSPParam(classColumn, config.PluginClass));

            // get tenant and former-tenant ids
            AddTenant(parms);


            // insert into the right table depending on system/tenant context
            GetQueryHelper(PluginConfigurationTableName).Insert(parms);
        }

        /// <summary>
        /// Applies only the non-null fields of the update, so a null in PluginUpdate means "leave
        /// unchanged" and there is no way to set a column to null through this method.
        /// </summary>
        public void UpdatePlugin(string id,PluginUpdate update) {
            if (string.IsNullOrEmpty(id)) {
                throw new ArgumentException("id is required");
            }
            if (update == null) {
                throw new ArgumentException("update is required");
            }

            IList<SPParam> parms = new List<SPParam>();
            parms.Add(new EngineSPParam(pluginIdColumn, id));

            // get tenant and former-tenant ids
            AddTenant(parms);

            // build updates
            IList<SPParam> updates = new List<SPParam>();
            if (update.Configuration != null) {
                updates.Add(new EngineSPParam(userConfigColumn, Encrypt(update.Configuration)));
            }
            if (update.InternalConfiguration != null) {
                updates.Add(new EngineSPParam(internalConfigColumn, Encrypt(update.InternalConfiguration)));

            }
            if (update.Enabled!= null) {
                updates.Add(new EngineSPParam(enabledColumn, update.Enabled.Value));

            }
            // Rejects an update with nothing set, because an update with an empty SET list would
            // fail or do nothing.
            if (updates.Count == 0) {
                throw new ArgumentException("PluginUpdate did not include any values to update");
            }

            // update the right table depending on system/tenant context
            int rowsChanged = GetQueryHelper(PluginConfigurationTableName).Update(parms, updates);
            // Exactly one row must change: zero throws NotFoundException, more than one throws
            // InvalidOperationException.
            CheckRowCount(rowsChanged, id, true);
        }

        /// <summary>
        /// Same lookup as GetPluginConfiguration but returns disabled plugins instead of throwing.
        /// </summary>
        public PluginConfiguration UnconditionalGet(string id, bool useNotFoundException, bool fallbackToSystem) {
            return GetPluginConfiguration(id, useNotFoundException, fallbackToSystem, false);
        }

        /// <summary>
        /// Provides the configuration with the Guid matching the provided ID.
        /// </summary>
        /// <param name="id">The ID of the PluginConfiguration to retrieve</param>
        /// <param name="useNotFoundException">Whether to throw a
        ///     NotFoundException (true) or an ArgumentException (false).
        /// </param>
        /// <param name="fallbackToSystem">If set to true, and the <see cref="ExternalConfiguration"/>
        /// provided in the constructor is not null, the database's tenant and former tenant plugin shards will
        /// be queried first, falling back to the system plugin shard if the plugin is not found there.</param>
        /// <returns>The specified PluginConfiguration</returns>
        public PluginConfiguration GetPluginConfiguration(string id, bool useNotFoundException, bool fallbackToSystem) {
            return GetPluginConfiguration(id, useNotFoundException, fallbackToSystem, true);
        }

        /// <summary>
        /// Provides the configuration with the Guid matching the provided ID.
        /// </summary>
        /// <param name="id">The ID of the PluginConfiguration to retrieve</param>
        /// <param name="useNotFoundException">Whether to throw a
        ///     NotFoundException (true) or an ArgumentException (false).
        /// </param>
        /// <param name="fallbackToSystem">If set to true, and the <see cref="ExternalConfiguration"/>
        /// provided in the constructor is not null, the database's tenant and former tenant plugin shards will
        /// be queried first - if no plugin with the specified id is found in those tables, will also query the
        /// system table for that plugin ID.
        /// 
        /// If set to false, and the <see cref="ExternalConfiguration"/> is not null, the database's tenant
        /// and former tenant plugin shards will be queried. If the <see cref="ExternalConfiguration"/> is null,
        /// only the system plugin configuration table will be queried. In either case, if the plugin is not
        /// found in the correct table(s), an exception, specified by the useNotFoundException parameter, will
        /// be thrown.</param>
        /// <param name="throwIfDisabled">Whether or not to throw an error if retrieving
        /// a plugin that is disabled.</param>
        /// <returns>The specified PluginConfiguration</returns>
        private PluginConfiguration GetPluginConfiguration(string id, bool useNotFoundException, bool fallbackToSystem, bool throwIfDisabled) {
            IList<SPParam> parms = new List<SPParam>();
            parms.Add(new EngineSPParam(pluginIdColumn, id));

            // get tenant and former-tenant ids
            AddTenant(parms);

            // retrieve plugin configuration row(s)
            string[] columns = {
                                   pluginIdColumn,
                                   userConfigColumn,
                                   internalConfigColumn,
                                   classColumn,
                                   enabledColumn
                               };

            DbRow[] configRows = GetQueryHelper(PluginConfigurationTableName).Query(parms, columns);

            // Only a tenant-scoped repository falls back; a system repository (null config) never
            // recurses, and the recursive call passes fallbackToSystem false so it goes at most
            // one level.
            if (config != null) {
                if (fallbackToSystem && configRows.Length == 0) {
                    // The fallback is taken only when the tenant query found no rows; a tenant row
                    // that is disabled still throws rather than falling back to the system row.
                    return new PluginConfigurationRepository(null).GetPluginConfiguration(id, useNotFoundException, false, throwIfDisabled);
                }
            }

            DbRow pluginConfigRow = GetPluginConfigurationRow(configRows, id, useNotFoundException);
            // The enabled check runs after the row-count check, so a missing or duplicate id
            // reports that error first.
            if (throwIfDisabled && !pluginConfigRow.GetBoolean(enabledColumn)) {
                throw new ArgumentException(id + " is disabled.");
            }
            return LoadConfigurationFromRow(pluginConfigRow);
        }

        /// <summary>
        /// Returns a list of PluginConfiguration registered with the engine
        /// </summary>
        /// <param name="type">Only the plugins associated with this Type will be returned.</param>
        /// <returns>List of PluginConfiguration</returns>
        public IList<PluginConfiguration> GetPluginConfigurationList(Type type) {
            return GetPluginConfigurationList(type, false);
        }

        /// <summary>
        /// Returns a list of PluginConfiguration registered with the engine
        /// </summary>
        /// <returns>List of PluginConfiguration</returns>
        public IList<PluginConfiguration> GetPluginConfigurationList(Type type, bool includeDisabled) {
            IList<PluginConfiguration> retValues = new List<PluginConfiguration>();

            // create where parameters
            IList<SPParam> parms = new List<SPParam>();

            // Without this filter disabled rows are returned too; the type filter below is applied
            // in memory after the query.
            if (!includeDisabled) {
                parms.Add(new EngineSPParam(enabledColumn, true));
            }

            // add tenant query params
            AddTenant(parms);

            // execute select
            string[] columns = {
                                   pluginIdColumn,
                                   userConfigColumn,
                                   internalConfigColumn,
                                   classColumn,
                                   enabledColumn
                               };

            DbRow[] rows = GetQueryHelper(PluginConfigurationTableName).Query(parms, columns);

            foreach (DbRow row in rows) {
                // Rows whose class is not known to EnginePluginManager are skipped silently rather
                // than failing the whole list.
                EnginePlugin enginePlugin = EnginePluginManager.GetPlugin(row.GetString(classColumn));
                if (enginePlugin != null) {
                    // A null type means no type filter, so every known plugin is returned.
                    if (type == null || enginePlugin.Implements(type, true)) {
                        retValues.Add(LoadConfigurationFromRow(row));
                    }
                }
            }

            return retValues;
        }

        private PluginConfiguration LoadConfigurationFromRow(DbRow row) {
            return new PluginConfiguration(
                row.GetUuidString(pluginIdColumn),
                row.GetString(classColumn),
                Decrypt(row.GetNullableString(userConfigColumn)),
                Decrypt(row.GetNullableString(internalConfigColumn)),
                config,
                row.GetBoolean(enabledColumn));
        }

        private string Decrypt(string possiblyNullString) {
            // Null passes through unchanged so nullable config columns round-trip as null.
            return possiblyNullString == null ? null : StringEncryption.Instance.Decrypt(possiblyNullString);
        }

        private string Encrypt(string possiblyNullString) {
            return possiblyNullString == null ? null : StringEncryption.Instance.Encrypt(possiblyNullString);
        }

        /// <summary>
        /// Removes a PluginConfiguration from being managed by the engine
        /// </summary>
        /// <param name="id">The ID of the plugin to be removed.</param>
        public void DeletePluginConfiguration(string id) {
            // create where parameters
            IList<SPParam> parms = new List<SPParam>();
            parms.Add(new EngineSPParam(pluginIdColumn, id));

            AddTenant(parms);

            // delete from the right table depending on system/tenant context
            int rowsDeleted = GetQueryHelper(PluginConfigurationTableName).Delete(parms);

            // Deleting must remove exactly one row; zero or several rows throw as in UpdatePlugin.
            CheckRowCount(rowsDeleted, id, true);
        }

        public bool GetPluginConfigurationEnabled(string id) {
            IList<SPParam> parms = new List<SPParam>();
            parms.Add(new EngineSPParam(pluginIdColumn, id));

            AddTenant(parms);

            // retrieve plugin configuration row(s)
            String[] columns = { enabledColumn };

            DbRow[] configRows = GetQueryHelper(PluginConfigurationTableName).Query(parms, columns);

            // Passes true so a missing id throws NotFoundException rather than ArgumentException.
            return GetPluginConfigurationRow(configRows, id, true).GetBoolean(enabledColumn);
        }

        public void SetPluginConfigurationEnabled(string id, bool enabled) {
            // create where parameters
            IList<SPParam> parms = new List<SPParam>();
            parms.Add(new EngineSPParam(pluginIdColumn, id));

            AddTenant(parms);

            // update both rows
            IList<SPParam> updates = new List<SPParam>();
            updates.Add(new EngineSPParam(enabledColumn, enabled));

            int rowsChanged = GetQueryHelper(PluginConfigurationTableName).Update(parms, updates);

            CheckRowCount(rowsChanged, id, true);
        }

        public IExpirableObjectStore GetPluginObjectStore(string id) {
            IList<SPParam> parms = new List<SPParam>();

            // get tenant and former-tenant ids
            string objectType;
            // The object store is keyed by tenant id only when this repository is tenant-scoped;
            // otherwise the system store is used with just the plugin id.
            if (config != null) {
                parms.Add(new EngineSPParam("@engine_tenant_id", config.EngineTenant.Id));
                objectType = "TenantPluginObjStore";
            } else {
                objectType = "SystemPluginObjStore";
            }

            parms.Add(new EngineSPParam(pluginIdColumn, id));
            return new SqlObjectStore(dataHelperFactory, objectType, parms);
        }

        /// <summary>
        /// Shared guard for reads and writes: 0 rows throws NotFoundException or ArgumentException
        /// by the flag, more than 1 throws InvalidOperationException, so callers may assume exactly
        /// one row.
        /// </summary>
        private void CheckRowCount(int count, string id, bool useNotFoundException) {
            if (count == 0) {
                String errMsg = id + " is not recognized as a plugin ID";
                if (useNotFoundException) {
                    throw new NotFoundException(errMsg);
                } else {
                    throw new ArgumentException(errMsg);
                }
            } else if (count > 1) {
                throw new InvalidOperationException(String.Format("Expected 1 {0} row for {1}, found {2}.", PluginConfigurationTableName, id, count));
            }
        }

        private DbRow GetPluginConfigurationRow(DbRow[] rows, string id, bool useNotFoundException) {
            CheckRowCount(rows.Length, id, useNotFoundException);
            // Safe index because CheckRowCount has just ensured exactly one row.
            return rows[0];
        }

        /// <summary>
        /// Possibly-null PluginUpdate configuration settings, for use in <see cref="PluginConfigurationRepository.UpdatePlugin"/>
        /// </summary>
        public class PluginUpdate {
            public PluginUpdate() { }

            /// <summary>
            /// For <see cref="InternalConfiguration"/> or <see cref="Configuration"/>
            /// </summary>
            /// <param name="updateInternalConfiguration">If true, update the <see cref="InternalConfiguration"/> of the plugin,
            /// otherwise update the <see cref="Configuration"/></param>
            public PluginUpdate(String configuration, bool updateInternalConfiguration) {
                if (updateInternalConfiguration) {
                    InternalConfiguration = configuration;
                }
                else {
                    this.Configuration = configuration;
                }
            }

            public String Configuration { get; set; }
            public String InternalConfiguration { get; set; }
            /// <summary>
            /// Nullable so that an unset value means "leave enabled flag unchanged" in
            /// UpdatePlugin.
            /// </summary>
            public bool? Enabled { get; set; }
        }
    }
}
