/*
 * Identifies a learner's registration by external key fields plus an instance number, and links it
 * to its package, its SCORM and Tin Can registration ids, its settings, cosmetics, learner and
 * learning standard. Each Get method checks a per-instance cache first and on a miss asks the
 * integration, the engine manager, the configuration manager or the database. BuildFromDictionary
 * and LoadFromScormRegistrationId turn a ScormRegistration row into an instance with its ids
 * already cached. CacheScormRegistrationId also registers the instance in the request cache, so a
 * later load of the same SCORM id within the request reuses it. An InstanceId of -1 means the
 * latest instance.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.DataHelp;


namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// The integration supplies the concrete type through GetExternalRegistrationIdObject; derived
    /// types can add key fields and cache extra row values.
    /// </summary>
    public abstract class ExternalRegistrationId : ExternalId
    {
        /// <summary>
        /// Column read from a registration row to find the owning package; it may be absent from
        /// the dictionary.
        /// </summary>
        private const string scormPackageIdColumn = "scorm_package_id";

        /// <summary>
        /// Sentinel for no chosen instance; IsInstanceInitialized tests for it, and the
        /// learning-standard lookup then switches to the highest instance.
        /// </summary>
        public const int DEFAULT_LOWPRI__INSTANCE_ID = -1;

        /// <summary>
        /// Per-instance caches created in the constructor with this object; a null from GetValue is
        /// treated as not loaded.
        /// </summary>
        private readonly ExternalIdCache<ExternalPackageId> externalPackageCache;

        private readonly ExternalIdCache<string> scormRegistrationIdCache;

        private readonly ExternalIdCache<string> tinCanRegistrationIdCache;

        private readonly ExternalIdCache<IRegistrationSettings> settingsCache;

        private readonly ExternalIdCache<Cosmetics> cosmeticsCache;

        /// <summary>
        /// A plain field rather than an ExternalIdCache; null means not loaded, and
        /// CacheLearnerInformation can set it directly.
        /// </summary>
        private Learner _learnerCache;

        /// <summary>
        /// Create an external registration id based on a given string
        /// </summary>
        /// <param name="input">The string with the id</param>
        /// <param name="nullIfEmpty">Return null for an empty string</param>
        /// <returns>Return the external registration id</returns>
        public new static ExternalRegistrationId Create(string input, bool nullIfEmpty)
        {
            // Goes through the base factory with this abstract type and casts the result to
            // ExternalRegistrationId.
            return (ExternalRegistrationId) Create(typeof(ExternalRegistrationId), input, nullIfEmpty);
        }

        /// <summary>
        /// Tells if the instance id is set to a specific instance or if it is for the latest
        /// </summary>
        public bool IsInstanceInitialized
        {
            get { return InstanceId != DEFAULT_LOWPRI__INSTANCE_ID; }
        }
        
        public int InstanceId = DEFAULT_LOWPRI__INSTANCE_ID;
        
        /// <summary>
        /// UNKNOWN acts as not loaded, so GetLearningStandard queries once and then reuses the
        /// stored value.
        /// </summary>
        private Logic.LearningStandard _learningStandardCache = new LearningStandard(LearningStandardValue.UNKNOWN);

        public ExternalRegistrationId()
        {
            externalPackageCache = new ExternalIdCache<ExternalPackageId>(this);
            scormRegistrationIdCache = new ExternalIdCache<string>(this);
            tinCanRegistrationIdCache = new ExternalIdCache<string>(this);
            settingsCache = new ExternalIdCache<IRegistrationSettings>(this);
            cosmeticsCache = new ExternalIdCache<Cosmetics>(this);
        }
        
        /// <summary>
        /// Derived types may use this to properly initialize values cached in this instance.
        /// </summary>
        public virtual void CachedBasedOnAdditionalDictionaryFields(ExternalConfiguration config, IDictionary<string, object> dict)
        {
        }

        public static ExternalRegistrationId BuildFromDictionary(ExternalConfiguration config, IDictionary<string, object> dict)
        {
            // The integration decides the concrete type; ParseFromDictionary then reads the row
            // into it, with true as its second argument.
            ExternalRegistrationId regId = Integration.Implementation.GetExternalRegistrationIdObject();
            regId.ParseFromDictionary(dict, true);

            // Indexed without a ContainsKey check, so the row must carry scorm_registration_id;
            // the package id column is optional.
            string scormRegId = CommonFunctions.ConvertToString(dict["scorm_registration_id"]);
            string packageId = CommonFunctions.ConvertToString(dict.ContainsKey(scormPackageIdColumn) ? dict[scormPackageIdColumn] : null);
            // Null and empty both skip package caching, and GetExternalPackageId then falls back
            // to the integration lookup.
            if (packageId != null && packageId != string.Empty)
            {
                // by caching it here, GetExternalPackageId below will be a cache hit
                regId.CacheExternalPackageId(Integration.Implementation.GetExternalPackageIdFromScormPackageId(packageId, config));
            }
            // Caching the SCORM id also registers this object in the request cache under that id,
            // which LoadFromScormRegistrationId checks first.
            regId.CacheScormRegistrationId(scormRegId);
            // Runs after the base ids are cached, giving derived types a hook for extra columns
            // such as api_learner_id.
            regId.CachedBasedOnAdditionalDictionaryFields(config, dict);
            return regId;
        }

        /// <summary>
        /// Remove the instanceID.
        /// </summary>
        public ExternalRegistrationId CreateInstancelessCopy()
        {
            // The copy comes from Clone with InstanceId reset to -1, so it refers to the latest
            // instance rather than a fixed one.
            ExternalRegistrationId ret = (ExternalRegistrationId) this.Clone();
            ret.InstanceId = DEFAULT_LOWPRI__INSTANCE_ID;

            return ret;
        }

        public ExternalRegistrationId CreateMaxInstanceCopy(ExternalConfiguration externalConfig) 
        {
            ExternalRegistrationId ret = (ExternalRegistrationId) this.Clone();
            // The engine manager supplies the highest instance for this registration in the given
            // tenant.
            ret.InstanceId = ScormEngineManager.Implementation.GetMaxInstanceId(this, externalConfig);

            return ret;
        }

        /// <summary>
        /// Store the external packageId on the external registration id object
        /// </summary>
        /// <param name="packageId"></param>
        public void CacheExternalPackageId(ExternalPackageId packageId)
        {
            externalPackageCache.CacheValue(packageId);
        }

        /// <summary>
        /// Retrieve the current cached external packageId if any
        /// </summary>
        public ExternalPackageId GetCachedExternalPackageId()
        {
            return externalPackageCache.GetValue();
        }

        /// <summary>
        /// Retrieve the corresponding external packageId.  If not available
        /// in the cache, look it up through the integration.
        /// </summary>
        /// <param name="externalConfig"></param>
        public ExternalPackageId GetExternalPackageId(ExternalConfiguration externalConfig)
        {
            // A cached package id is returned as is, including one preloaded by
            // BuildFromDictionary.
            ExternalPackageId extRegId = GetCachedExternalPackageId();
            if (extRegId != null)
            {
                return extRegId;
            }

            // On a miss the integration resolves the package, with true as its third argument, and
            // the result is cached for later calls.
            ExternalPackageId packageId =
                Integration.Implementation.GetExternalPackageIdFromExternalRegId(this, externalConfig, true);
            CacheExternalPackageId(packageId);
            return packageId;
        }

        /// <summary>
        /// Get a SCORM Package from database
        /// </summary>
        /// <param name="cfg">External Configuration Settings</param>
        /// <returns>Object containing SCORM Package information</returns>
        public Package GetPackage(ExternalConfiguration cfg)
        {
            return GetPackage(cfg, true);
        }

        /// <summary>
        /// Get a SCORM Package from database, optionally including the metadata.
        /// </summary>
        /// <param name="cfg">External Configuration Settings</param>
        /// <param name="includeMetadata">Whether to include Metadata in the returned Package</param>
        /// <returns>Object containing SCORM Package information</returns>
        public Package GetPackage(ExternalConfiguration cfg, bool includeMetadata)
        {
            // Resolves the external package first, then its SCORM package id, and passes both to
            // the SQL retrieve implementation; the cast throws InvalidCastException if
            // Retrieve.Implementation is another type.
            var externalPackageId = GetExternalPackageId(cfg);
            string packageId = Integration.Implementation.GetScormPackageIdFromExternalPackageId(externalPackageId, cfg);
            return ((SqlRetrieveImplementation) Retrieve.Implementation).GetPackageInfo(packageId, externalPackageId, includeMetadata, cfg);
        }

        public Cosmetics GetCosmeticInfo(Registration regInfo, ExternalConfiguration cfg)
        {
            // Cosmetics are fetched once per instance; later calls return the cached value even if
            // regInfo or cfg differ.
            Cosmetics ret = cosmeticsCache.GetValue();
            if (ret == null)
            {
                ret = Integration.Implementation.GetCosmeticInfo(this, regInfo, cfg);
                cosmeticsCache.CacheValue(ret);
            }
            return ret;
        }

        [Obsolete("If you just want to retrieve the value of this registration's ExternalPackageId, use GetExternalPackageId. If you want to retrieve a possibly null ExternalPackageId from the cache, use GetCachedExternalPackageId. If you are trying to cache an ID, use CacheExternalPackageId.")]
        public ExternalPackageId ExternalPackageId
        {
            get
            {
                return GetCachedExternalPackageId();
            }
            set
            {
                CacheExternalPackageId(value);
            }
        }

        /// <summary>
        /// Store the scorm registration id on the external registration id object
        /// </summary>
        /// <param name="scormRegistrationId">The scorm registration id</param>
        public void CacheScormRegistrationId(string scormRegistrationId)
        {
            // Stores the id in the instance cache, then points the request-cache key for that id
            // at this object, replacing any earlier entry for the same id.
            scormRegistrationIdCache.CacheValue(scormRegistrationId);
            RequestCache.GetCache()[GetScormRegistrationIdCacheKey(scormRegistrationId)] = this;
        }

        /// <summary>
        /// Retrieve the current cached scorm registration id if any
        /// </summary>
        public string GetCachedScormRegistrationId()
        {
            return scormRegistrationIdCache.GetValue();
        }

        /// <summary>
        /// Retrieve the corresponding SCORM registration Id.  If not available
        /// in the cache, look it up through the integration.
        /// </summary>
        /// <param name="externalConfig">Tenant-specific configuration.</param>
        /// <returns>The scorm registration id</returns>
        public string GetScormRegistrationId(ExternalConfiguration externalConfig)
        {
            // Empty counts as a miss; the integration result is returned without being stored
            // here, so each repeat call looks it up again.
            string registrationId = GetCachedScormRegistrationId();
            if (!string.IsNullOrEmpty(registrationId))
            {
                return registrationId;
            }

            return Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(this, externalConfig);
        }

        public void CacheTinCanRegistrationId(string tinCanRegistrationId)
        {
            tinCanRegistrationIdCache.CacheValue(tinCanRegistrationId);
        }

        public string GetCachedTinCanRegistrationId()
        {
            return tinCanRegistrationIdCache.GetValue();
        }

        public string GetTinCanRegistrationId(ExternalConfiguration externalConfig)
        {
            // Same pattern for the Tin Can id, except the lookup goes to the engine manager with
            // false as its last argument.
            string regId = GetCachedTinCanRegistrationId();
            if (!string.IsNullOrEmpty(regId))
            {
                return regId;
            }

            return ScormEngineManager.Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(this, externalConfig, false);
        }

        [Obsolete("If you just want to retrieve the value of this registration's ScormRegistrationId, use GetScormRegistrationId. If you want to retrieve a possibly null ScormRegistrationId from the cache, use GetCachedScormRegistrationId. If you are trying to cache an ID, use CacheScormRegistrationId.")]
        public string ScormRegistrationId
        {
            get
            {
                return GetCachedScormRegistrationId();
            }
            set
            {
                CacheScormRegistrationId(value);
            }
        }

        public IRegistrationSettings GetSettings(ExternalConfiguration externalConfig)
        {
            // Settings are built once from a scope of this registration and the given
            // configuration, then reused.
            IRegistrationSettings cachedValue = settingsCache.GetValue();
            if (cachedValue != null)
            {
                return cachedValue;
            }

            IRegistrationSettings newValue =
                ConfigurationManager.GetRegistrationSettings(
                    new RegistrationConfigurationScope(this, externalConfig));
            settingsCache.CacheValue(newValue);
            return newValue;
        }

        public Learner GetLearnerInformation(ExternalConfiguration externalConfig)
        {
            // The learner is fetched from the integration on first use; a null result leaves the
            // field null, so the next call fetches again.
            if (this._learnerCache == null)
                _learnerCache = Integration.Implementation.GetLearnerInformation(this, externalConfig);

            return _learnerCache;
        }

        /// <summary>
        /// Lets a caller that already holds the learner skip the integration lookup.
        /// </summary>
        public void CacheLearnerInformation(Learner learner)
        {
            _learnerCache = learner;
        }

        public LearningStandard GetLearningStandard(ExternalConfiguration externalConfig)
        {
            if (this._learningStandardCache.Value == LearningStandardValue.UNKNOWN)
                _learningStandardCache = GetLearningStandardFromDb(externalConfig);

            return _learningStandardCache;
        }

        public static ExternalRegistrationId LoadFromScormRegistrationId(string scormRegistrationId, ExternalConfiguration externalConfig)
        {
            ICache<string, object> cache = RequestCache.GetCache();
            // A hit is the object registered by CacheScormRegistrationId earlier in the same
            // request; the cast expects that key to hold only ExternalRegistrationId values.
            ExternalRegistrationId cachedValue = (ExternalRegistrationId)cache[GetScormRegistrationIdCacheKey(scormRegistrationId)];
            if (cachedValue != null)
            {
                return cachedValue;
            }

            IDataHelper helper = externalConfig.CreateDataHelper();
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // Key column names come from a fresh integration-provided object with the sr alias,
            // and are selected alongside the two SCORM id columns that BuildFromDictionary reads.
            String returnColumns = Integration.Implementation.GetExternalRegistrationIdObject().BuildColumnNames("sr");

            // Only {0} is a format slot, filled with the schema prefix; tenant and registration
            // ids are bound as parameters.
            String GET_REG_INFO_STMT =
                string.Format(@"
                SELECT sr.scorm_registration_id, sr.scorm_package_id, " + returnColumns + "\r\n" +
                                "FROM {0}ScormRegistration sr\r\n" +
                                "WHERE sr.engine_tenant_id = @engine_tenant_id AND\r\n" +
                                "      sr.scorm_registration_id = @scorm_registration_id\r\n" +
                                "                ", schemaPrefix);

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
            parameters.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            DbRow[] rows = helper.ExecuteSQLReturnDbRows(GET_REG_INFO_STMT, parameters);
            // No matching row in this tenant throws ArgumentException naming scormRegistrationId;
            // with several rows, only the first is used.
            if (rows.Length == 0)
            {
                throw new ArgumentException(
                    String.Format("SCORM Registration ID {0} not found for tenant {1}", scormRegistrationId,
                                  externalConfig.EngineTenant.Name),"scormRegistrationId");
            }
            // BuildFromDictionary caches the SCORM id, so the new object lands in the request
            // cache and a repeat call in the same request returns it.
            return BuildFromDictionary(externalConfig, rows[0].ToIDictionary());
        }

        private LearningStandard GetLearningStandardFromDb(ExternalConfiguration externalConfig)
        {
            ExternalRegistrationId extregid = this;

            //ExternalRegistrationID may not be initialized toward the max instance.  In this case populate the registration id object
            //to pick the latest instance of the registration
            if (!IsInstanceInitialized)
            {
                // With no chosen instance, a copy pinned to the highest instance supplies the
                // where clause and parameters.
                extregid = CreateMaxInstanceCopy(externalConfig);
            }

            IDataHelper helper = externalConfig.CreateDataHelper();

            // Table names here carry the schema prefix, like the other queries in this class.
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            // Joins registration to package on tenant and package id so the standard comes from
            // the package row; the key conditions use the sr alias.
            string GET_PACK_LEARNING_STANDARD =
                @" SELECT learning_standard_id
                            FROM " + schemaPrefix + @"ScormRegistration sr
                                INNER JOIN " + schemaPrefix + @"ScormPackage sp ON sr.engine_tenant_id = sp.engine_tenant_id AND sr.scorm_package_id = sp.scorm_package_id
                            WHERE sr.engine_tenant_id = @engine_tenant_id AND " +
                extregid.BuildWhereClause("sr");

            // Parameters from BuildSPParams match the where clause built from the same object; the
            // tenant id is appended after them.
            ArrayList parameters = extregid.BuildSPParams();

            parameters.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            int learningStandardId = helper.ExecuteSQLReturnInt(GET_PACK_LEARNING_STANDARD, parameters);


            return new LearningStandard(learningStandardId);
        }

        private static string GetScormRegistrationIdCacheKey(string scormRegistrationId)
        {
            // For example, an id of abc gives ScormRegistrationId_ExternalRegCache|abc, and a null
            // id gives a key ending in the bar.
            return "ScormRegistrationId_ExternalRegCache|" + scormRegistrationId;
        }
    }
}
