/*
 * Resolves which tenant each row of a multi-tenant source database belongs to during an upgrade,
 * and records which app IDs and surrogate keys are to be skipped. App IDs are lowercased and
 * turned into tenant IDs through a tenant repository on the target system database, which creates
 * tenants on first use. SCORM package, object, registration, activity and global objective scope
 * IDs are looked up in the source tenant database by chained queries that all end at the package
 * map. The package map's computation runs the configured mapping query to get an app ID and then
 * calls back into this helper. Skipped app IDs resolve to IgnoredTenantId instead of a tenant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{

    public class MultiTenantTenancyHelper : ITenancyHelper
    {
        /// <summary>
        /// Tenant ID returned for skipped app IDs, and for surrogate keys that were marked as
        /// skipped while SkipXapiSandboxes is on.
        /// </summary>
        public const int IgnoredTenantId = -1;

        /// <summary>
        /// Lowercased app IDs to skip; filled by RegisterSkippedAppId and
        /// RegisterAppIdSurrogateKey, and checked before any tenant is looked up or created.
        /// </summary>
        private readonly ICollection<string> _skippedAppIds = new HashSet<string>();
        /// <summary>
        /// Surrogate keys marked as skipped; stored exactly as given, so matching is
        /// case-sensitive, unlike app IDs.
        /// </summary>
        private readonly ICollection<string> _skippedSurrogateKeys = new HashSet<string>();
        /// <summary>
        /// Tenant ID for each registered surrogate key, or IgnoredTenantId for skipped ones; each
        /// key can be added only once, because Dictionary.Add throws on a duplicate.
        /// </summary>
        private readonly IDictionary<string, int> _surrogateAppIdKeysToTenantIds = new Dictionary<string, int>();

        /// <summary>
        /// Package ID to tenant ID; the other four maps all reach their tenant through this one,
        /// either directly or by way of _objectIds.
        /// </summary>
        private readonly ComputedMap<string, NullableInteger> _packageIds;
        private readonly ComputedMap<string, NullableInteger> _objectIds;
        private readonly ComputedMap<string, NullableInteger> _registrationIds;
        /// <summary>
        /// Activity ID to tenant ID, resolved through the activity's object and then through that
        /// object's package.
        /// </summary>
        private readonly ComputedMap<string, NullableInteger> _activityIds;
        private readonly ComputedMap<string, NullableInteger> _globalObjectiveScopes;


        public MultiTenantTenancyHelper(DataHelperFactory targetSystemFactory,
                                        DataHelperFactory sourceTenantFactory,
                                        SchemaInfo sourceSchema, string packageMappingQuery,
                                        int cacheSize)
        {
            // Tenants live in the target system database, while every SCORM ID lookup below
            // queries the source tenant database.
            Tenants = new CachedTenantRepository(new SqlTenantRepository(targetSystemFactory), 0);

            // _packageIds must be built first, and _objectIds before _activityIds, because the
            // later computations take these map references at construction; moving a map lower
            // would hand a null map to the computation that depends on it. The package computation
            // also gets this helper, so every app ID it finds passes through
            // GetTenantIdFromTenantName and its skip rules.
            _packageIds = new ComputedMap<string, NullableInteger>(
                new PackageIdToTenantIdComputation(sourceTenantFactory, sourceSchema, packageMappingQuery, this),
                new SizeTriggeredResetCache<string, NullableInteger>(cacheSize));
            _objectIds = new ComputedMap<string, NullableInteger>(
                new ObjectIdToTenantIdComputation(sourceTenantFactory, sourceSchema, _packageIds),
                new SizeTriggeredResetCache<string, NullableInteger>(cacheSize));
            _registrationIds = new ComputedMap<string, NullableInteger>(
                new RegistrationIdToTenantIdComputation(sourceTenantFactory, sourceSchema, _packageIds),
                new SizeTriggeredResetCache<string, NullableInteger>(cacheSize));
            _activityIds = new ComputedMap<string, NullableInteger>(
                new ActivityIdToTenantIdComputation(sourceTenantFactory, sourceSchema, _objectIds),
                new SizeTriggeredResetCache<string, NullableInteger>(cacheSize));
            _globalObjectiveScopes = new ComputedMap<string, NullableInteger>(
                new GlobalObjectiveScopeToTenantIdComputation(sourceTenantFactory, sourceSchema, _packageIds),
                new SizeTriggeredResetCache<string, NullableInteger>(cacheSize));
        }

        /// <summary>
        /// Throws for null or empty input and lowercases with the invariant culture, so for example
        /// Acme and ACME name the same tenant and the same skip entry.
        /// </summary>
        private string NormalizeAppId(string appId)
        {
            if (String.IsNullOrEmpty(appId))
            {
                throw new ArgumentNullException("appId");
            }
            return appId.ToLowerInvariant();
        }


        #region ITenancyHelper Members

        public ITenantRepository Tenants { get; private set; }


        public int DefaultTenantId
        {
            get { return 0; }
        }

        public string DefaultTenantName
        {
            get { return ConfigurationManager.GetUpgradeSettings().ZeroTenantOverride; }
        }

        /// <summary>
        /// The value is normalized as an app ID, so later checks match it in any letter case.
        /// </summary>
        public void RegisterSkippedAppId(string tenantName)
        {
            _skippedAppIds.Add(NormalizeAppId(tenantName));
        }

        /// <summary>
        /// Only marks the key; RegisterAppIdSurrogateKey consults this set, so a key has to be
        /// marked here before it is registered there for the skip to apply.
        /// </summary>
        public void RegisterSkippedAppIdSurrogateKey(string surrogateAppIdKey)
        {
            _skippedSurrogateKeys.Add(surrogateAppIdKey);
        }

        /// <summary>
        /// Maps a surrogate key to a tenant ID for later GetTenantIdFrom2014SurrogateKey calls. A
        /// key counts as skipped only when it was marked earlier and the SkipXapiSandboxes setting
        /// is on; in that case its app ID is also skipped and the key maps to IgnoredTenantId.
        /// Otherwise the tenant is fetched or created.
        /// </summary>
        public void RegisterAppIdSurrogateKey(string surrogateAppIdKey, string appId)
        {
            appId = NormalizeAppId(appId);
            if (_skippedSurrogateKeys.Contains(surrogateAppIdKey) && ConfigurationManager.GetUpgradeSettings().SkipXapiSandboxes)
            {
                _skippedAppIds.Add(appId);
                _surrogateAppIdKeysToTenantIds.Add(surrogateAppIdKey, IgnoredTenantId);
                return;
            }
            // A marked key with SkipXapiSandboxes off still reaches this line and gets a real
            // tenant, while IsSurrogateAppIdKeySkipped keeps reporting it as skipped.
            Tenant tenant = Tenants.GetOrCreate(appId);
            _surrogateAppIdKeysToTenantIds.Add(surrogateAppIdKey, tenant.Id);
        }

        /// <summary>
        /// Normalizes first, so null or empty input throws ArgumentNullException rather than
        /// returning false.
        /// </summary>
        public bool IsAppIdSkipped(string appId)
        {
            return _skippedAppIds.Contains(NormalizeAppId(appId));
        }

        public bool IsSurrogateAppIdKeySkipped(string surrogateAppIdKey)
        {
            return _skippedSurrogateKeys.Contains(surrogateAppIdKey);
        }

        /// <summary>
        /// Skipped names return IgnoredTenantId without touching the repository; any other name is
        /// read with UnconditionalGet and created through GetOrCreate only when that read returns
        /// null.
        /// </summary>
        public int GetTenantIdFromTenantName(string tenantName)
        {
            tenantName = NormalizeAppId(tenantName);
            if (_skippedAppIds.Contains(tenantName))
            {
                return IgnoredTenantId;
            }

            Tenant tenant = Tenants.UnconditionalGet(tenantName);
            if (null == tenant)
            {
                tenant = Tenants.GetOrCreate(tenantName);
            }
            return tenant.Id;
        }

        /// <summary>
        /// Only keys already passed to RegisterAppIdSurrogateKey resolve; any other key throws
        /// ArgumentException, so registration has to happen before rows that use the key are
        /// processed.
        /// </summary>
        public int GetTenantIdFrom2014SurrogateKey(string surrogateAppIdKey)
        {
            if (!_surrogateAppIdKeysToTenantIds.ContainsKey(surrogateAppIdKey))
            {
                throw new ArgumentException("Unhanded surrogate app ID key: " + surrogateAppIdKey, "surrogateAppIdKey");
            }
            return _surrogateAppIdKeysToTenantIds[surrogateAppIdKey];
        }

        #endregion


        /// <summary>
        /// Each of these lookups returns the integer held by the map entry; when the source row or
        /// its link is missing, the computation built that entry from -2 instead of throwing.
        /// </summary>
        public int GetTenantIdFromScormPackageId(string scormPackageId)
        {
            return _packageIds[scormPackageId].Value;
        }

        public int GetTenantIdFromScormRegistrationId(string scormRegistrationId)
        {
            // Registration lookups query ScormRegistration for the package ID and then go through
            // _packageIds.
            return _registrationIds[scormRegistrationId].Value;
        }

        public int GetTenantIdFromScormActivityId(string scormActivityId)
        {
            // Activity lookups chain three steps: activity to object, object to package, package
            // to tenant.
            return _activityIds[scormActivityId].Value;
        }

        public int GetTenantIdFromScormObjectId(string scormObjectId)
        {
            return _objectIds[scormObjectId].Value;
        }

        public int GetTenantIdFromGlobalObjectiveScope(string globalObjectiveScope)
        {
            return _globalObjectiveScopes[globalObjectiveScope].Value;
        }



        /// <summary>
        /// Same repository instance as Tenants, exposed under a second name.
        /// </summary>
        public ITenantRepository TenantRepository
        {
            get { return Tenants; }
        }

        /// <summary>
        /// Runs the query and returns column 0 of the first row as a string, or null when no row
        /// comes back; callers treat null and empty alike.
        /// </summary>
        private static string ReturnStringNullIfMissing(IDataHelper dh, string sql, ArrayList spParams)
        {
            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams, 1, 1);
            if (0 == rows.Length)
            {
                return null;
            }
            return rows[0].GetString(0);
        }

        /// <summary>
        /// Computes a package's tenant by running the configured mapping query against the source
        /// tenant database and resolving the app ID it returns.
        /// </summary>
        private class PackageIdToTenantIdComputation : IComputation<string, NullableInteger>
        {
            private readonly DataHelperFactory _dataHelperFactory;
            private readonly SPParamType _packageIdType;
            private readonly string _mappingQuery;
            private readonly MultiTenantTenancyHelper _tenants;

            public PackageIdToTenantIdComputation(DataHelperFactory factory, SchemaInfo actualSchema,
                                                  string mappingQuery, MultiTenantTenancyHelper tenants)
            {
                _dataHelperFactory = factory;
                // The parameter type comes from the actual source schema, so the bound value
                // matches the column's real type.
                _packageIdType = actualSchema.GetTable("ScormPackage").GetColumn("scorm_package_id").TypeDefinition.ParamType;
                // Replaces the SCHEMA_PREFIX. placeholder once, at construction, with the source
                // factory's prefix; for example, with a prefix of dbo. the text
                // SCHEMA_PREFIX.ScormPackage becomes dbo.ScormPackage.
                _mappingQuery = mappingQuery.Replace("SCHEMA_PREFIX.", factory.SchemaPrefix);
                _tenants = tenants;
            }

            public NullableInteger Execute(string key)
            {
                ArrayList sqlParameters = new ArrayList();
                // The package ID is bound only when the query names @scorm_package_id; a query
                // without it runs with no parameters, and every package gets whatever app ID its
                // first row yields.
                if (_mappingQuery.Contains("@scorm_package_id"))
                {
                    sqlParameters.Add(new SPParam("scorm_package_id", key, _packageIdType));
                }
                // A new data helper is created from the factory on each call.
                string appId = ReturnStringNullIfMissing(_dataHelperFactory.CreateDataHelper(), _mappingQuery, sqlParameters);
                if (!String.IsNullOrEmpty(appId))
                {
                    // Goes through the helper, so a skipped app ID yields IgnoredTenantId and an
                    // unknown one creates a tenant.
                    return new NullableInteger(_tenants.GetTenantIdFromTenantName(appId));
                }
                // No row, or an empty app ID, gives -2.
                return new NullableInteger(-2);
            }
        }

        /// <summary>
        /// Finds the registration's package ID in ScormRegistration and returns the package map's
        /// entry for it, so registrations share the package results.
        /// </summary>
        private class RegistrationIdToTenantIdComputation : IComputation<string, NullableInteger>
        {
            private readonly DataHelperFactory _dataHelperFactory;
            private readonly SPParamType _registrationIdType;
            private readonly ComputedMap<string, NullableInteger> _packages;

            public RegistrationIdToTenantIdComputation(DataHelperFactory factory, SchemaInfo actualSchema,
                                                       ComputedMap<string, NullableInteger> packages)
            {
                _dataHelperFactory = factory;
                _registrationIdType = actualSchema.GetTable("ScormRegistration").GetColumn("scorm_registration_id").
                                                   TypeDefinition.ParamType;
                _packages = packages;
            }

            public NullableInteger Execute(string key)
            {
                // Only the schema prefix is formatted into the SQL text; the key itself is bound
                // as a typed parameter.
                string sql = String.Format(@"
                    SELECT
                        scorm_package_id
                    FROM
                        {0}ScormRegistration
                    WHERE
                        scorm_registration_id = @scorm_registration_id
                ", _dataHelperFactory.SchemaPrefix);

                ArrayList sqlParameters = new ArrayList();
                sqlParameters.Add(new SPParam("scorm_registration_id", key, _registrationIdType));

                string packageId = ReturnStringNullIfMissing(_dataHelperFactory.CreateDataHelper(), sql, sqlParameters);
                if (!String.IsNullOrEmpty(packageId))
                {
                    return _packages[packageId];
                }
                return new NullableInteger(-2);
            }
        }

        /// <summary>
        /// Finds the activity's object ID in ScormActivity and returns the object map's entry,
        /// which in turn resolves through the package map.
        /// </summary>
        private class ActivityIdToTenantIdComputation : IComputation<string, NullableInteger>
        {
            private readonly DataHelperFactory _dataHelperFactory;
            private readonly SPParamType _activityIdType;
            private readonly ComputedMap<string, NullableInteger> _objects;

            public ActivityIdToTenantIdComputation(DataHelperFactory factory, SchemaInfo actualSchema,
                                                   ComputedMap<string, NullableInteger> objects)
            {
                _dataHelperFactory = factory;
                _activityIdType = actualSchema.GetTable("ScormActivity").GetColumn("scorm_activity_id").
                                                TypeDefinition.ParamType;
                _objects = objects;
            }

            public NullableInteger Execute(string key)
            {
                string sql = String.Format(@"
                    SELECT
                        scorm_object_id
                    FROM
                        {0}ScormActivity
                    WHERE
                        scorm_activity_id = @scorm_activity_id
                ", _dataHelperFactory.SchemaPrefix);

                ArrayList sqlParameters = new ArrayList();
                sqlParameters.Add(new SPParam("scorm_activity_id", key, _activityIdType));

                string objectId = ReturnStringNullIfMissing(_dataHelperFactory.CreateDataHelper(), sql, sqlParameters);
                if (!String.IsNullOrEmpty(objectId))
                {
                    return _objects[objectId];
                }
                return new NullableInteger(-2);
            }
        }

        /// <summary>
        /// Finds the object's package ID in ScormObject and returns the package map's entry for it.
        /// </summary>
        private class ObjectIdToTenantIdComputation : IComputation<string, NullableInteger>
        {
            private readonly DataHelperFactory _dataHelperFactory;
            private readonly SPParamType _objectIdType;
            private readonly ComputedMap<string, NullableInteger> _packages;

            public ObjectIdToTenantIdComputation(DataHelperFactory factory, SchemaInfo actualSchema,
                                                 ComputedMap<string, NullableInteger> packages)
            {
                _dataHelperFactory = factory;
                _objectIdType = actualSchema.GetTable("ScormObject").GetColumn("scorm_object_id").
                                             TypeDefinition.ParamType;
                _packages = packages;
            }

            public NullableInteger Execute(string key)
            {
                string sql = String.Format(@"
                    SELECT
                        scorm_package_id
                    FROM
                        {0}ScormObject
                    WHERE
                        scorm_object_id = @scorm_object_id
                ", _dataHelperFactory.SchemaPrefix);

                ArrayList sqlParameters = new ArrayList();
                sqlParameters.Add(new SPParam("scorm_object_id", key, _objectIdType));

                string packageId = ReturnStringNullIfMissing(_dataHelperFactory.CreateDataHelper(), sql, sqlParameters);
                if (!String.IsNullOrEmpty(packageId))
                {
                    return _packages[packageId];
                }
                return new NullableInteger(-2);
            }
        }

        /// <summary>
        /// Finds a package through ScormRegistration.global_objective_scope; when several
        /// registrations share a scope, the first row returned decides the package.
        /// </summary>
        private class GlobalObjectiveScopeToTenantIdComputation : IComputation<string, NullableInteger>
        {
            private readonly DataHelperFactory _dataHelperFactory;
            private readonly SPParamType _gosType;
            private readonly ComputedMap<string, NullableInteger> _packages;

            public GlobalObjectiveScopeToTenantIdComputation(DataHelperFactory factory, SchemaInfo actualSchema,
                                                             ComputedMap<string, NullableInteger> packages)
            {
                _dataHelperFactory = factory;
                // The parameter type comes from the global_objective_scope column of
                // ScormRegistration, the same table the query reads.
                _gosType = actualSchema.GetTable("ScormRegistration").GetColumn("global_objective_scope").TypeDefinition.ParamType;
                _packages = packages;
            }

            public NullableInteger Execute(string key)
            {
                string sql = String.Format(@"
                    SELECT
                        scorm_package_id
                    FROM
                        {0}ScormRegistration
                    WHERE
                        global_objective_scope = @global_objective_scope
                ", _dataHelperFactory.SchemaPrefix);

                ArrayList sqlParameters = new ArrayList();
                sqlParameters.Add(new SPParam("global_objective_scope", key, _gosType));

                string packageId = ReturnStringNullIfMissing(_dataHelperFactory.CreateDataHelper(), sql, sqlParameters);
                if (!String.IsNullOrEmpty(packageId))
                {
                    return _packages[packageId];
                }
                return new NullableInteger(-2);
            }
        }

    }
}
