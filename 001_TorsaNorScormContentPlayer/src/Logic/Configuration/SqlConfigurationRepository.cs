/*
 * Stores configuration settings as rows in either a tenant or a system properties table and reads
 * them back per scope. WriteSettings splits its input. Settings on the fixed long-setting list
 * have their values put in an object store under a composite key, and their table row gets a
 * placeholder naming that key. All rows are written as upserts built by GetSettingUpsert.
 * ReadSettings pairs the rows with the same object store in a LongSettingKeyValueStore. ClearScope
 * and DeleteSetting remove matching object-store entries after deleting rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class SqlConfigurationRepository
    {
        private readonly DataHelperFactory dataHelperFactory;
        private DataHelp.IDataHelper DataHelper { get; set; }
        private readonly bool useTenantDB;
        private string TableName{ get; set; }
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SqlConfigurationRepository));

        /// <summary>
        /// Fixed list of settings whose values live in the object store rather than the table;
        /// lookups ignore case, so "contentlangtourl" also counts as long.
        /// </summary>
        private static readonly IDictionary<string, bool> longSettingIds = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        static SqlConfigurationRepository()
        {
            longSettingIds.Add("ContentLangToUrl", true);
            longSettingIds.Add("AudioVideoPlayerQualitySourceList", true);
            longSettingIds.Add("xAPIRewriteStatementModifier", true);
            longSettingIds.Add("RemoteDeliverPageUrlMap", true);
        }

        /// <summary>
        /// Asks the factory for one data helper for property queries and keeps the factory itself
        /// for opening tenant object stores.
        /// </summary>
        public SqlConfigurationRepository(DataHelperFactory dataHelperFactory, bool useTenantDB)
            : this(dataHelperFactory.CreateDataHelper(), dataHelperFactory, useTenantDB)
        {
        }

        private SqlConfigurationRepository(DataHelp.IDataHelper dataHelperForPropertyQueries, DataHelperFactory dataHelperFactoryForObjectStore, bool useTenantDB)
        {
            if(dataHelperForPropertyQueries == null || dataHelperFactoryForObjectStore == null)
            {
                throw new ArgumentNullException("Both a valid dataHelper and dataHelperFactory are required to initialize the repository.");
            }
            DataHelper = dataHelperForPropertyQueries;
            dataHelperFactory = dataHelperFactoryForObjectStore;
            // The flag picks TenantProperties or SystemProperties for every query and upsert, and
            // also selects the tenant or system object store in GetObjectStore.
            TableName = useTenantDB ? "TenantProperties" : "SystemProperties";
            this.useTenantDB = useTenantDB;
        }

        public static SqlConfigurationRepository TenantDatabaseConfigurationRepository(DataHelperFactory dataHelperFactory)
        {
            return new SqlConfigurationRepository(dataHelperFactory, true);
        }

        public static SqlConfigurationRepository TenantDatabaseConfigurationRepository(DataHelp.IDataHelper dataHelper, DataHelperFactory dataHelperFactoryForObjectStore)
        {
            return new SqlConfigurationRepository(dataHelper, dataHelperFactoryForObjectStore, true);
        }

        public static SqlConfigurationRepository SystemDatabaseConfigurationRepository()
        {
            return new SqlConfigurationRepository(SystemDataAccess.CreateSystemDataHelperFactory(), false);
        }

        /// <summary>
        /// Non-tenant scopes get tenant id -127, the same value GetRowsForScope filters on, so rows
        /// written and read for those scopes line up.
        /// </summary>
        private static int GetTenantId(ConfigurationScope scope)
        {
            TenantConfigurationScope tenantScope = scope as TenantConfigurationScope;
            return tenantScope != null ? tenantScope.TenantId : -127;
        }

        private void WriteNormalSettings(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings)
        {
            int tenantId = GetTenantId(scope);
            IList<UpsertOperation> upsertOps = new List<UpsertOperation>();
            foreach(KeyValuePair<string, string> setting in settings)
            {
                // The final false marks an internal call so long-setting names pass; for those,
                // the value here is already the placeholder text.
                upsertOps.Add(GetSettingUpsert(TableName, tenantId, scope.Level, scope.Scope, setting.Key, setting.Value, false));
            }
            UpsertExecutor.Execute(DataHelper, upsertOps);
        }

        public void WriteSettings(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings)
        {
            ICollection<KeyValuePair<string, string>> normalSettings = new List<KeyValuePair<string, string>>();
            IDictionary<string, object> longSettings = new Dictionary<string, object>();

            foreach ( KeyValuePair<string, string> setting in settings )
            {
                string value = setting.Value;
                string settingKey = setting.Key;

                // A long setting with a non-null value goes to the object store, and its table row
                // gets a placeholder instead. A null long value is written to the table as null.
                // Example: ContentLangToUrl at tenant 5, Package scope "12" is stored under
                // "LongConfigurationSetting|5|12|Package|ContentLangToUrl".
                if(value != null && IsLongSetting(settingKey))
                {
                    string objectStoreKey = GetLongSettingObjStoreKey(scope, settingKey);
                    longSettings.Add(objectStoreKey, value);
                    value = "Actual value in object store, key: '" + objectStoreKey + "'";
                }
                
                KeyValuePair<string, string> settingToInsert = new KeyValuePair<string, string>(settingKey, value);
                normalSettings.Add(settingToInsert);
            }
            
            WriteNormalSettings(scope, normalSettings);
            // Table rows are upserted first, then all long values are written in one setMulti
            // call, and the object store is opened only when there is at least one.
            if(longSettings.Count > 0)
            {
                IMultiCapableObjectStore objectStore = GetObjectStore(scope);
                objectStore.setMulti(longSettings);
            }
        }

        /// <summary>
        /// Public entry for building a single upsert; it refuses long-setting names, which must go
        /// through WriteSettings so their values reach the object store.
        /// </summary>
        public static UpsertOperation GetSettingUpsert(string tableName, int tenantId, ConfigurationLevel level, string scope, string name, string value)
        {
            return GetSettingUpsert(tableName, tenantId, level, scope, name, value, true);
        }

        private static UpsertOperation GetSettingUpsert(string tableName, int tenantId, ConfigurationLevel level, string scope, string name, string value, bool externalCaller)
        {
            if(externalCaller && IsLongSetting(name))
            {
                throw new InvalidOperationException("SqlConfigurationRepository.GetSettingUpsert should only be called internally for long settings");
            }
            
            // The name must resolve to a definition whose Id matches ignoring case, or
            // ArgumentException is thrown. Names are stored lower-cased and a null scope as "0",
            // and DeleteSetting matches rows with the same normalisation.
            SettingDefinition definition = GeneratedConfigurationSettings.GetDefinition(name);
            if (definition == null || !string.Equals(definition.Id, name, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException(name + " is not a valid configuration setting ID");
            }
            
            IList<SPParam> colValueList = new List<SPParam>();
            colValueList.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            colValueList.Add(new EngineSPParam("@property_level", level));
            colValueList.Add(new EngineSPParam("@property_scope", scope ?? "0"));
            colValueList.Add(new EngineSPParam("@property_name", name.ToLowerInvariant()));
            colValueList.Add(new EngineSPParam("@property_value", value));
            colValueList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            
            return new UpsertOperation(tableName, colValueList);
        }

        /// <summary>
        /// Filters on level, on scope id only when one is set, and on tenant id, using -127 for
        /// non-tenant scopes. The table name is concatenated, but it is only ever one of the two
        /// fixed names set in the constructor.
        /// </summary>
        private DbRow[] GetRowsForScope(ConfigurationScope scope)
        {
            //Include "add with(nolock)" to bypass locking for the table
            StringBuilder query = new StringBuilder(
            @"
                SELECT
                    property_name,
                    property_value
                FROM
                    " +TableName + (DataHelper.UnderlyingDbms == Dbms.SqlServer ? " WITH(NOLOCK)" : "") + @"
                WHERE
                    property_level = @property_level");

            ArrayList args = new ArrayList();
            args.Add(new EngineSPParam("@property_level", scope.Level));
            if (scope.Scope != null)
            {
                args.Add(new EngineSPParam("@property_scope", scope.Scope));
                query.Append(@" AND
                    property_scope = @property_scope");
            }



            TenantConfigurationScope tenantScope = scope as TenantConfigurationScope;
            int tenantId = tenantScope != null ? tenantScope.TenantId : -127;
            args.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            query.Append(@" AND
                    engine_tenant_id = @engine_tenant_id");

            // Only logs; the query still runs on the caller's transaction.
            if(DataHelper.InsideTransaction)
            {
                Logger.Debug("Getting configuration settings within a transaction may cause undesired locking");
            }

            // read settings using read uncommitted transaction level, to agree with other reads that use 
            // our WITH (NOLOCK) mapping on SQL Server

            if (DataHelper.UnderlyingDbms == Dbms.MySql || DataHelper.UnderlyingDbms == Dbms.Oracle)
            {
                // The using block disposes the read-uncommitted transaction after the rows are
                // returned; other databases query the helper directly.
                using (var dht = new DataHelperTransaction(DataHelper, TransactionType.ReadUncommitted))
                {
                    return dht.DataHelper.ExecuteSQLReturnDbRows(query.ToString(), args);
                }
            }
            else
            {
                return DataHelper.ExecuteSQLReturnDbRows(query.ToString(), args);
            }
        }

        /// <summary>
        /// Rows are added as stored, so names come back lower-cased and long settings hold their
        /// placeholder text; the store also receives the scope and its object store.
        /// </summary>
        public SimpleKeyValueStore ReadSettings(ConfigurationScope scope)
        {
            SimpleKeyValueStore settings = new LongSettingKeyValueStore(scope, GetObjectStore(scope));
            foreach (DbRow row in GetRowsForScope(scope))
            {
                string propertyName = row.GetString("property_name");
                string propertyValue = row.GetString("property_value");
                settings.Add(propertyName, propertyValue);
            }
            return settings;
        }

        public void ClearScope(ConfigurationScope scope)
        {
            ClearScope(GetTenantId(scope), scope.Scope, scope.Level);
        }

        /// <summary>
        /// Deletes every row at this level for the tenant, limited to one scope id unless scopeId
        /// is null. It then removes the object-store keys of every long setting for the same
        /// tenant, scope and level.
        /// </summary>
        public void ClearScope(int tenantId, string scopeId, ConfigurationLevel level)
        {
            IList<SPParam> searchCriteria = new List<SPParam>();
            searchCriteria.Add(new EngineSPParam("property_level", level));
            if (scopeId != null)
            {
                searchCriteria.Add(new EngineSPParam("property_scope", scopeId));
            }
            SimpleQueryHelper queryHelper = SimpleQueryHelper.GetTenantQueryHelper(DataHelper, TableName, tenantId);
            queryHelper.Delete(searchCriteria);
            ClearLongSettings(tenantId, scopeId, level, null);
        }

        /// <summary>
        /// Returns true only when at least one row was deleted; only then, and only for a long
        /// setting, is its object-store entry removed too.
        /// </summary>
        public bool DeleteSetting(ConfigurationScope scope, string settingId)
        {
            int tenantId = GetTenantId(scope);
            IList<SPParam> searchCriteria = new List<SPParam>();
            searchCriteria.Add(new EngineSPParam("engine_tenant_id", tenantId));
            searchCriteria.Add(new EngineSPParam("property_level", scope.Level));
            searchCriteria.Add(new EngineSPParam("property_scope", scope.Scope ?? "0"));
            searchCriteria.Add(new EngineSPParam("property_name", settingId.ToLowerInvariant()));
            SimpleQueryHelper queryHelper = SimpleQueryHelper.GetSystemQueryHelper(DataHelper, TableName);
            bool success = queryHelper.Delete(searchCriteria) > 0;
            if (success)
            {
                ClearLongSettings(tenantId, scope.Scope, scope.Level, settingId);
            }
            return success;
        }

        /// <summary>
        /// Removes every row of the table; object-store entries are left as they are.
        /// </summary>
        public void ClearAll()
        {
            SimpleQueryHelper queryHelper = SimpleQueryHelper.GetRawQueryHelper(DataHelper, TableName);
            queryHelper.DeleteAll();
        }

        public void ClearTenant(int tenantId)
        {
            SimpleQueryHelper queryHelper = SimpleQueryHelper.GetTenantQueryHelper(DataHelper, TableName,tenantId);
            queryHelper.DeleteAll();
        }
        
        /// <summary>
        /// With a settingId, returns early unless it is a long setting, and otherwise deletes just
        /// its key. With null, deletes the keys of all long settings for that tenant, scope and
        /// level in one deleteMulti call, whether or not they were ever written.
        /// </summary>
        private void ClearLongSettings(int tenantId, string scopeId, ConfigurationLevel level, string settingId)
        {
            if (settingId != null && !IsLongSetting(settingId))
            {
                return;
            }
            List<string> objectStoreKeysToDelete = new List<string>();
            foreach (string settingKey in longSettingIds.Keys)
            {
                if (settingId == null || settingKey.Equals(settingId, StringComparison.OrdinalIgnoreCase))
                {
                    string objectStoreKey = GetLongSettingObjStoreKey(tenantId, scopeId, level, settingKey);
                    objectStoreKeysToDelete.Add(objectStoreKey);
                }
            }
            IMultiCapableObjectStore objectStore = GetObjectStore(tenantId);
            string[] objectStoreKeys = CollectionUtils.ToArray<string>(objectStoreKeysToDelete, typeof(string));
            objectStore.deleteMulti(objectStoreKeys);
        }
        
        /// <summary>
        /// In tenant mode the scope must be a TenantConfigurationScope or the cast throws; the id
        /// is taken from its external config, not from TenantId.
        /// </summary>
        private IMultiCapableObjectStore GetObjectStore(ConfigurationScope scope)
        {
            int? tenantIdOrNull = null;
            if(useTenantDB)
            {
                tenantIdOrNull = ((TenantConfigurationScope) scope).ExternalConfig.EngineTenant.Id;
            }
            return GetObjectStore(tenantIdOrNull);
        }
        
        private IMultiCapableObjectStore GetObjectStore(int? tenantId)
        {
            // given the above logic, if it is a tenant status or configuration,
            // we should still be using the tenant DB here
            IObjectStore objectStoreToUse;
            if(useTenantDB)
            {
                // The int? is cast to int, so a null id in tenant mode throws; in system mode the
                // id is ignored.
                objectStoreToUse = ExpirableObjectStoreFactory.GetScormObjectStore(dataHelperFactory, (int) tenantId);
            }
            else
            {
                objectStoreToUse = ExpirableObjectStoreFactory.GetSystemObjectStore(false);
            }
            // The cast supplies the setMulti and deleteMulti calls used by the writers and
            // deleters above.
            return (IMultiCapableObjectStore) objectStoreToUse;
        }
        
        public static bool IsLongSetting(string settingId)
        {
            return longSettingIds.ContainsKey(settingId);
        }

        public static string GetLongSettingObjStoreKey(ConfigurationScope scope, string key)
        {
            int tenantId = GetTenantId(scope);
            return GetLongSettingObjStoreKey(tenantId, scope.Scope, scope.Level, key);
        }
        
        private static string GetLongSettingObjStoreKey(int tenantId, string scopeId, ConfigurationLevel level, string key)
        {
            // Joins tenant id, scope id, level name and setting id with '|'; a null scope id
            // becomes an empty segment, and the setting id keeps the caller's casing.
            return "LongConfigurationSetting|" + tenantId + "|" + scopeId + "|" + level + "|" + key;
        }
    }
}
