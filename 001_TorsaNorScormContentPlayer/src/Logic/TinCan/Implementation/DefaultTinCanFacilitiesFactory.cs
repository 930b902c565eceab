/*
 * Builds the storage, JSON and data-access pieces a TinCan service uses for one tenant
 * configuration. Object stores are SQL tables tied to the engine tenant id and wrapped with
 * EngineObjectKeyHelper for key casing. Large document and attachment stores are file stores under
 * a per-tenant directory with a lower-casing wrapper. The cache is a NullCache, which
 * TinCanComponent.CacheAvailable reports as no cache. Each Create call builds new objects, so
 * stores from separate calls are separate instances over the same table.
 */
using System.Collections.Generic;
using Logger = TorsaNor.ScormContentPlayer.Logic.Logging.LoggingFacade;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Json;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.DataHelp;
using System;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
    public class DefaultTinCanFacilitiesFactory : ITinCanFacilitiesFactory {
        #region Logger
        private static readonly Logging.ILogger Logger = Logging.LoggingFacade.GetLogger(typeof(DefaultTinCanFacilitiesFactory));
        #endregion
        #region Object Store
        public JsonConverter CreateJsonConverter(TinCanVersion version, ExternalConfiguration config) {
            // Unknown versions are handled like 0.9 and get the non-strict 0.9 converter; every
            // other version gets an xAPI converter built from the version and the configured
            // settings.
            if (version == TinCanVersion.UNKNOWN || version == TinCanVersion.V0_9) {
                return TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Json.TinCanJsonConverter.NonStrictInstance;
            }
            
            JsonConverterXapiOptions options = new JsonConverterXapiOptions(version, config.Settings);
            return TorsaNor.ScormContentPlayer.Logic.TinCan.Json.TinCanJsonConverter.GetInstanceForVersion(options);
        }

        private TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage.KeyHelperObjectStore CreateObjectStore(ExternalConfiguration config)
        {
            DataHelperFactory df = config.DataHelperFactory;
            IList<SPParam> parameters = new List<SPParam>();
            
            // The tenant id is handed to the SQL store as the @engine_tenant_id parameter, which
            // ties this store to one engine tenant.
            parameters.Add(new EngineSPParam("@engine_tenant_id", config.EngineTenant.Id));

            SqlObjectStore sqlObjectStore = new SqlObjectStore(
                df,
                TinCanConstants.TINCAN_OBJECT_STORE_TABLE,
                parameters);

            // EngineObjectKeyHelper supplies lower-cased keys and, for some keys ending in a SHA-1
            // hash, an upper-case alternative.
            return new KeyHelperObjectStore(new EngineObjectKeyHelper(), sqlObjectStore);
        }

        /// <summary>
        /// Returns a fresh store on each call; the expirable and base object stores below are built
        /// the same way.
        /// </summary>
        public IMultiCapableObjectStore CreateObjectStore(TinCanVersion version, ExternalConfiguration config)
        {
            return CreateObjectStore(config);
        }

        public ObjectKeyMapper CreateObjectKeyMapper(TinCanVersion version, ExternalConfiguration config)
        {
            return new ObjectKeyMapper(TinCanVersionHelper.GetVersionFamily(version));
        }

        public TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage.ICache CreateCache(TinCanVersion version, ExternalConfiguration config)
        {
            return new NullCache();
        }

        public IExpirableObjectStore CreateExpirableObjectStore(TinCanVersion version, ExternalConfiguration config)
        {
            return CreateObjectStore(config);
        }

        public IMultiCapableObjectStore CreateBaseObjectStore(TinCanVersion version, ExternalConfiguration config)
        {
            return CreateObjectStore(config);
        }

        #endregion
        #region Document and Attachment Stores
        public IStreamingFileStore CreateLargeDocumentStore(TinCanVersion version, ExternalConfiguration config)
        {
            // An explicitly provided xAPILargeDocumentsPath wins; otherwise documents use the
            // general TinCan files path, the same fallback the attachment store uses.
            string path = config.Settings.IsSettingProvided("xAPILargeDocumentsPath") ?
                config.Settings.XapiLargeDocumentsPath :
                Integration.Implementation.GetTinCanFilesPath(config);

            return
                new ToLowerFileStoreWrapper(
                    ConfigurableImplementations.CreateFileStore(
                    path,
                    "xAPILargeDocumentsPath",
                    TenantDirectoryForConfig(config)));
        }
        public IStreamingFileStore CreateLargeAttachmentStore(TinCanVersion version, ExternalConfiguration config)
        {
            string path = config.Settings.IsSettingProvided("xAPILargeAttachmentsPath") ?
                config.Settings.XapiLargeAttachmentsPath :
                Integration.Implementation.GetTinCanFilesPath(config);

            return
                new ToLowerFileStoreWrapper(
                    ConfigurableImplementations.CreateFileStore(
                    path,
                    "xAPILargeAttachmentsPath",
                    TenantDirectoryForConfig(config)));
        }

        /// <summary>
        /// Picks the per-tenant subdirectory name: with SystemDataAccess enabled, a tenant with Id
        /// 5 gets "tenant5"; otherwise the tenant's Name is appended to "tenant".
        /// </summary>
        private static string TenantDirectoryForConfig(ExternalConfiguration cfg) {
            return SystemDataAccess.Enabled
                ? "tenant" + cfg.EngineTenant.Id
                : "tenant" + cfg.EngineTenant.Name;
        }
        #endregion

        #region Data Helper
        public ISimpleDataHelper CreateSimpleDataHelper(TinCanVersion version, ExternalConfiguration config)
        {
            // Each data helper carries the relational map built below, which describes child
            // tables of the statements table.
            return new SqlSimpleDataHelper(config.DataHelperFactory, config) {
                RelationInfo = GetRelationalInfo()
            };
        }

        /// <summary>
        /// Maps four column names to the child tables that hold them, each linked back to the
        /// statements table on statement_id; for example, agent_id maps to TinCanAgent.
        /// </summary>
        public static IDictionary<string, SqlSimpleDataHelper.RelationalInfo> GetRelationalInfo() {
            IDictionary<string, SqlSimpleDataHelper.RelationalInfo> info = new Dictionary<string, SqlSimpleDataHelper.RelationalInfo>();

            //statement_id pk
            string parentTable = TinCanConstants.STATEMENTS_TABLE;
            var parentColumns = new[] { "statement_id" };

            info["agent_id"] = 
                new SqlSimpleDataHelper.RelationalInfo(parentTable, parentColumns, "TinCanAgent", parentColumns);

            info["related_agent_id"] = 
                new SqlSimpleDataHelper.RelationalInfo(parentTable, parentColumns, "TinCanRelatedAgent", parentColumns);

            info["ctx_activity_id_sha1"] = 
                new SqlSimpleDataHelper.RelationalInfo(parentTable, parentColumns, "TinCanContextActivity", parentColumns);

            info["related_actid_sha1"] = 
                new SqlSimpleDataHelper.RelationalInfo(parentTable, parentColumns, "TinCanRelatedActivity", parentColumns);

            return info;
        }
        #endregion
    }
}
