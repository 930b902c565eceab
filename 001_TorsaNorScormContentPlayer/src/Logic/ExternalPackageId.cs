/*
 * Identifies a SCORM package by external key fields plus a version number, and memoizes values
 * derived from it. Each lookup checks a cache first and fetches on a miss: the package id, the
 * learning standard scope and the package settings sit in per-instance ExternalIdCache holders,
 * and the learning standard sits in a plain field. Misses are filled through the integration, the
 * configuration manager, or SQL against the ScormPackage and ScormObject tables of the tenant
 * named by the passed ExternalConfiguration. A VersionId of -1 means the latest version, and
 * cloning produces copies with that sentinel restored or replaced by the highest stored version.
 */
using System;
using System.Data;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;

using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public abstract class ExternalPackageId : ExternalId
    {
        /// <summary>
        /// Sentinel for no chosen version; IsVersionInitialized compares against it, and the
        /// database lookup of the learning standard then switches to the highest version.
        /// </summary>
        public const int DEFAULT_LOWPRI__VERSION_ID = -1;

        /// <summary>
        /// Per-instance caches, each created in the constructor with this object; callers read them
        /// with GetValue and treat null as not loaded.
        /// </summary>
        private readonly ExternalIdCache<string> scormPackageIdCache;

        private readonly ExternalIdCache<LearningStandardConfigurationScope> learningStandardScopeCache;

        private readonly ExternalIdCache<IPackageSettings> settingsCache;

        /// <summary>
        /// Creates an external package id based on a given input string.
        /// </summary>
        /// <param name="input">The input string</param>
        /// <param name="nullIfEmpty">Return null if it is empty</param>
        /// <returns>Returns the external package Id</returns>
        public new static ExternalPackageId Create(string input, bool nullIfEmpty)
        {
            // Delegates to the base factory with this abstract type as the requested type and
            // casts the result to ExternalPackageId.
            return (ExternalPackageId) Create(typeof(ExternalPackageId), input, nullIfEmpty);
        }

        public int VersionId = DEFAULT_LOWPRI__VERSION_ID;

        /// <summary>
        /// Starts as UNKNOWN so the first GetLearningStandard call goes to the database; after that
        /// the stored standard is reused.
        /// </summary>
        private Logic.LearningStandard _learningStandardCache = new LearningStandard(LearningStandardValue.UNKNOWN);

        /// <summary>
        /// Used to tell whether or not a user is looking for the most current content,
        /// or a defined version.
        /// </summary>
        public bool IsVersionInitialized
        {
            get { return VersionId != DEFAULT_LOWPRI__VERSION_ID; }
        }

        public ExternalPackageId()
        {
            scormPackageIdCache = new ExternalIdCache<string>(this);
            learningStandardScopeCache = new ExternalIdCache<LearningStandardConfigurationScope>(this);
            settingsCache = new ExternalIdCache<IPackageSettings>(this);
        }

        public ExternalPackageId CreateVersionlessCopy()
        {
            // The copy comes from Clone and only VersionId is reset, so a version-specific id
            // becomes one that means the latest version.
            ExternalPackageId ret = (ExternalPackageId) this.Clone();
            ret.VersionId = DEFAULT_LOWPRI__VERSION_ID;

            return ret;
        }
        
        public ExternalPackageId CreateMaxVersionCopy( ExternalConfiguration externalConfig ) 
        {
            ExternalPackageId ret = (ExternalPackageId) this.Clone();
            // The engine manager resolves the highest version from this instance's key fields and
            // the tenant configuration.
            ret.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(this, externalConfig);

            return ret;
        }

        /// <summary>
        /// Store the scorm package id on the external package id object.
        /// </summary>
        /// <param name="packageId">The package id from the registration</param>
        public void CacheScormPackageId(string packageId)
        {
            scormPackageIdCache.CacheValue(packageId);
        }

        /// <summary>
        /// Retrieve the current cached ScormPackageId if any
        /// </summary>
        public string GetCachedScormPackageId()
        {
            return scormPackageIdCache.GetValue();
        }

        /// <summary>
        /// Retrieve the corresponding ScormPackageId.  If not available
        /// in the cache, it will be looked up through the integration.
        /// </summary>
        /// <param name="externalConfig">Tenant-specific configuration.</param>
        /// <returns>The package id</returns>
        public string GetScormPackageId(ExternalConfiguration externalConfig)
        {
            // An empty string counts as a miss just like null and falls through to the
            // integration; the looked-up value is returned without being stored in the cache here.
            string packageId = GetCachedScormPackageId();
            if (!String.IsNullOrEmpty(packageId))
            {
                return packageId;
            }

            return Integration.Implementation.GetScormPackageIdFromExternalPackageId(this, externalConfig);
        }

        /// <summary>
        /// Get or set the cached scorm package id
        /// </summary>
        [Obsolete("If you just want to retrieve the value of this package's ScormPackageId, use GetScormPackageId. If you want to retrieve a possibly null ScormPackageId from the cache, use GetCachedScormPackageId. If you are trying to cache an ID, use CacheScormPackageId.")]
        public string ScormPackageId
        {
            get
            {
                return GetCachedScormPackageId();
            }
            set
            {
                CacheScormPackageId(value);
            }
        }

        public LearningStandardConfigurationScope GetLearningStandardScope(ExternalConfiguration cfg)
        {
            // The first check runs without the lock so a cached scope returns quickly; the second
            // check inside the lock keeps two threads from both running the queries and caching
            // separate scopes.
            var learningStandardScope = learningStandardScopeCache.GetValue();
            if (learningStandardScope != null)
            {
                return learningStandardScope;
            }

            lock (learningStandardScopeCache)
            {
                learningStandardScope = learningStandardScopeCache.GetValue();
                if (learningStandardScope != null)
                {
                    return learningStandardScope;
                }

                var factory = cfg.DataHelperFactory;
                // {0} is filled with the schema prefix; tenant and package ids are bound as
                // parameters, and the package id comes from the integration rather than from the
                // package-id cache.
                string s = "SELECT learning_standard_id FROM {0}ScormPackage where scorm_package_id = @scorm_package_id and engine_tenant_id = @engine_tenant_id";

                ArrayList headerSqlParams = new ArrayList();
                headerSqlParams.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));
                headerSqlParams.Add(new EngineSPParam("@scorm_package_id",
                                                      Integration.Implementation.GetScormPackageIdFromExternalPackageId(this, cfg)));

                // The integer learning_standard_id is wrapped in a LearningStandard so its Value
                // can be passed to the scope.
                LearningStandard learningStandardPlaceholder = new LearningStandard(factory.CreateDataHelper().
                    ExecuteSQLReturnInt(String.Format(s, factory.SchemaPrefix), headerSqlParams));

                s = "SELECT COUNT(*) FROM {0}ScormObject where scorm_package_id = @scorm_package_id and engine_tenant_id = @engine_tenant_id";
                // A package with at most two ScormObject rows counts as simple: a count of 2 gives
                // true, 3 gives false. The same parameter list serves both queries.
                bool isSimpleCourse =
                    factory.CreateDataHelper().ExecuteSQLReturnInt(
                        String.Format(s, factory.SchemaPrefix), headerSqlParams) <= 2;
                var newValue = new LearningStandardConfigurationScope(learningStandardPlaceholder.Value,isSimpleCourse,cfg);
                learningStandardScopeCache.CacheValue(newValue);
                return newValue;
            }
        }
        
        public void CacheLearningStandardScope(LearningStandardConfigurationScope scope)
        {
            learningStandardScopeCache.CacheValue(scope);
        }
        
        public IPackageSettings GetSettings(ExternalConfiguration externalConfig)
        {
            // A null from GetValue means not loaded; settings are then built from a scope of this
            // package and the given configuration and stored for later calls.
            IPackageSettings cachedValue = settingsCache.GetValue();
            if (cachedValue != null)
            {
                return cachedValue;
            }

            IPackageSettings newValue = ConfigurationManager.GetPackageSettings(new PackageConfigurationScope(this, externalConfig));
            settingsCache.CacheValue(newValue);
            return newValue;
        }

        public LearningStandard GetLearningStandard(ExternalConfiguration externalConfig)
        {
            // Fetches only while the field still holds UNKNOWN; afterwards the stored standard is
            // returned whichever externalConfig is passed.
            if (this._learningStandardCache.Value == LearningStandardValue.UNKNOWN)
                _learningStandardCache = GetLearningStandardFromDb(externalConfig);
            
            return _learningStandardCache;
        }

        private LearningStandard GetLearningStandardFromDb(ExternalConfiguration externalConfig)
        {
            ExternalPackageId extIdInfo = this;

            //ExternalPackageID may not be initialized toward the max version.  In this case populate the package id object
            //to pick the latest version of the package
            if (!IsVersionInitialized)
            {
                // With no chosen version, a copy pinned to the highest stored version supplies the
                // where clause and parameters, so the query targets the latest version.
                extIdInfo = CreateMaxVersionCopy(externalConfig);
            }


            DataHelperFactory factory = externalConfig.DataHelperFactory;

            // The key conditions from BuildWhereClause use the sp alias and must line up with the
            // parameters from BuildSPParams on the same object.
            string GET_PACK_LEARNING_STANDARD =
                @" SELECT learning_standard_id
                            FROM {0}ScormPackage sp
                            WHERE sp.engine_tenant_id = @engine_tenant_id AND " +
                extIdInfo.BuildWhereClause("sp");

            ArrayList parameters = extIdInfo.BuildSPParams();
            // The tenant parameter is appended after the key parameters, matching the
            // engine_tenant_id condition written into the query text.
            parameters.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            int learningStandardId = factory.CreateDataHelper().ExecuteSQLReturnInt(
                String.Format(GET_PACK_LEARNING_STANDARD, factory.SchemaPrefix), parameters);

            return new LearningStandard(learningStandardId);
        }
    }
}
