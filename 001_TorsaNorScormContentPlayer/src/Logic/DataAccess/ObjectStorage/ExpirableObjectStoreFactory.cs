/*
 * Builds the SQL-backed expirable object stores. It keeps one process-wide system store, created
 * either lazily or by an explicit Initialize call, and it builds a fresh per-tenant store for
 * SCORM or TinCan data on each request. The system store is guarded by a single lock and is set up
 * at most once: a second Initialize throws. Each public getter returns a SqlObjectStore wrapped in
 * a KeyHelperObjectStore with an EngineObjectKeyHelper. Tenant stores also pass the tenant id as
 * an extra stored-procedure parameter.
 */
using System;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage {
    public class ExpirableObjectStoreFactory {
        private static IExpirableObjectStore _instance;
        /// <summary>
        /// Returned only when the caller accepts a non-durable store and this field is non-null.
        /// Initialize resets it to null.
        /// </summary>
        private static IExpirableObjectStore _instanceNonDurable;
        private static readonly object InitializationLock = new object();
        
        public static bool IsInitialized {
            get { return _instance != null; }
        }

        public static void Initialize(DataHelperFactory dataHelperFactory, string tableName) {
            if (dataHelperFactory == null) {
                throw new ArgumentNullException("dataHelperFactory");
            }
            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentException("tableName must be non-null, non-empty", "tableName");
            }
            lock (InitializationLock) {
                if (IsInitialized) {
                    // Throwing on a repeat call keeps a single system store for the process.
                    // Callers that race to create it lazily depend on GetSystemObjectStore
                    // rechecking inside the lock, so they never reach this throw.
                    throw new InvalidOperationException("ExpirableObjectStoreFactory.Initialize called, but already initialized!");
                }
                IExpirableObjectStore result = new SqlObjectStore(dataHelperFactory, tableName);
                result = new KeyHelperObjectStore(new EngineObjectKeyHelper(), result);
                _instanceNonDurable = null;
                // Assigned last, after the wrapping, so IsInitialized becomes true only once a
                // complete store exists.
                _instance = result;
            }
        }

        /// <summary> Sets up the object store properly if it does not exist already
        /// </summary>
        public static IExpirableObjectStore GetSystemObjectStore() {
            return GetSystemObjectStore(false);
        }

        /// <summary> Sets up the object store properly if it does not exist already
        /// </summary>
        public static IExpirableObjectStore GetSystemObjectStore(bool isNonDurableStoreOk) {
            // Double-checked locking: the outer test skips the lock once the store is initialized.
            // The inner test stops a second thread from calling Initialize and hitting its
            // already-initialized exception. Initialize takes the same lock again, which a C# lock
            // allows on the thread that already holds it.
            if (!IsInitialized) {
                lock(InitializationLock) {
                    if (!IsInitialized) {
                        //If the expirable object store has not be initialized yet initialize it
                        Initialize(SystemDataAccess.CreateSystemDataHelperFactory(), "SystemObjectStore");
                    }
                }
            }

            // Falls back to the durable store whenever no non-durable store is set.
            if (isNonDurableStoreOk && _instanceNonDurable != null) {
                return _instanceNonDurable;
            }
            return _instance;
        }

        /// <summary>
        /// The two GetScormObjectStore overloads return the same kind of tenant store. This one
        /// reads the data helper factory and tenant id from the external configuration; the other
        /// takes them directly.
        /// </summary>
        public static IExpirableObjectStore GetScormObjectStore(ExternalConfiguration externalConfig) {
            return new KeyHelperObjectStore(new EngineObjectKeyHelper(), GetTenantObjectStore("ScormObjectStore", externalConfig.DataHelperFactory, externalConfig.EngineTenant.Id));
        }

        public static IExpirableObjectStore GetScormObjectStore(DataHelperFactory dhf, int tenantId) {
            return new KeyHelperObjectStore(new EngineObjectKeyHelper(), GetTenantObjectStore("ScormObjectStore", dhf, tenantId));
        }

        public static IExpirableObjectStore GetTinCanObjectStore(ExternalConfiguration externalConfig) {
            return new KeyHelperObjectStore(new EngineObjectKeyHelper(),
                                            GetTenantObjectStore(TinCanConstants.TINCAN_OBJECT_STORE_TABLE, externalConfig.DataHelperFactory, externalConfig.EngineTenant.Id));
        }

        private static IExpirableObjectStore GetTenantObjectStore(string tableName, DataHelperFactory dhf, int tenantId) {
            System.Collections.Generic.IList<SPParam> subSpParams = new System.Collections.Generic.List<SPParam>();
            subSpParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            return new SqlObjectStore(dhf, tableName, subSpParams);
        }
    }
}
