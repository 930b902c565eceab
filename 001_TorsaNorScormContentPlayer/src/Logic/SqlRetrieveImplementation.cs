/*
 * Reads package, registration, token and session data for one engine tenant from the relational
 * store, covering SCORM, AICC, TinCan (xAPI) and cmi5 content. Each query is built from the
 * configured schema prefix, filtered on engine_tenant_id, and run through a data helper that the
 * ExternalConfiguration creates, with values passed as SPParam objects. Package reads gather a
 * ScormPackageData from a series of per-table queries and give it to PackageMapper. Registration
 * reads either rebuild a Registration from stored runtime XML or gather a ScormRegData for
 * RegistrationMapper, then attach TinCan/cmi5 data and a package loaded through the same
 * per-request cache. Registration summaries come from SQL over the root activity, refined by
 * global-objective lookups for SCORM 2004, and several xAPI id lookups are memoised in
 * RequestCache under string keys that some methods share.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using NodaTime;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Keeps no instance fields; the only state that outlives a call is what the methods put in
    /// RequestCache, so one instance can serve any tenant as long as the ExternalConfiguration
    /// passed in is the right one.
    /// </summary>
    public class SqlRetrieveImplementation: IRetrieveImplementation
    {
        /// <summary>
        /// One logger shared by all instances; it is used only to trace whether package properties
        /// were loaded fresh or reused.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SqlRetrieveImplementation));

        #region TagsLogic

        /*****************************************************\
         * Begin Methods For Dealing With Learner/Package/Registration Tags
         \*****************************************************/
        public ArrayList GetLearnerTags(string learnerId, ExternalConfiguration externalConfig)
        {
            // Tags are not stored by this implementation: a new empty ArrayList is built on every
            // call, whatever the learner id or configuration.
            return new ArrayList();
        }

        /// <summary>
        /// Same as learner tags: a new, empty ArrayList per call, with the package id and
        /// configuration ignored.
        /// </summary>
        public ArrayList GetPackageTags(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            return new ArrayList();
        }

        public RegistrationTags GetRegistrationTags(ExternalRegistrationId externalRegistrationId, ExternalConfiguration externalConfig)
        {
            // All three tag lists handed to RegistrationTags are separate new empty ArrayLists, so
            // a caller that adds to one does not change the others or later results.
            return new RegistrationTags(new ArrayList(), new ArrayList(), new ArrayList());
        }

        /*****************************************************\
          End Methods For Dealing With Learner/Package/Registration Tags
        \*****************************************************/
        #endregion

        #region Retrieve Package Logic

        public virtual Package GetPackageInfo(String scormPackageId, ExternalConfiguration config)
        {
            // Convenience overload: turns the internal package id into the integration's external
            // package id and always asks for metadata (includeMetaData = true).
            return GetPackageInfo(scormPackageId, Integration.Implementation.GetExternalPackageIdFromScormPackageId(scormPackageId, config), true, config);
        }

        /// <summary>
        /// Looks up where a package is imported from, and returns its package data
        /// </summary>
        /// <param name="pkg">The external id of the package.</param>
        public virtual Package GetPackageInfo(String scormPackageId, ExternalPackageId pkg, bool includeMetaData, ExternalConfiguration config)
        {
            // Wraps the ids in a PackageConfigurationScope. Because this is not a
            // RegistrationConfigurationScope, properties loaded through this path are marked as
            // not coming from a registration.
            return GetPackageInfo(scormPackageId, includeMetaData, new PackageConfigurationScope(scormPackageId, pkg, config));
        }

        /// <summary>
        /// Shared core for package loads. The raw table data is cached per request, but a fresh
        /// Package object graph is mapped on every call, and the properties may be reloaded when
        /// the scope calls for registration-level settings.
        /// </summary>
        private Package GetPackageInfo(string scormPackageId, bool includeMetaData, TenantConfigurationScope configScope)
        {
            // A RegistrationConfigurationScope means the caller is loading a package on behalf of
            // a full registration, so registration-scoped settings must be reflected in the
            // properties.
            bool isForFullRegistration = configScope is RegistrationConfigurationScope;
            ICache<string, object> cache = RequestCache.GetCache();
            // The key combines the package id with the metadata flag, so a load with metadata and
            // one without are cached apart. For id "p1" and false the key is
            // "PackageScormDataByscormPackageId_p1_False".
            string cacheKey = "PackageScormDataByscormPackageId_" + scormPackageId + "_" + includeMetaData;
            ExternalConfiguration externalConfiguration = configScope.ExternalConfig;
            // A cache miss returns null and triggers a full database read; the result is stored
            // under the same key so later calls in the request skip the queries.
            ScormPackageData packageData = (ScormPackageData)cache[cacheKey];
            if (packageData == null)
            {
                packageData = GetPackageScormData(scormPackageId, includeMetaData, configScope.ExternalConfig);
                cache[cacheKey] = packageData;
            }

            // Properties are (re)loaded when there are none yet, or when the cached ones came from
            // a package-only scope but this call is for a full registration. Registration-scoped
            // properties, once loaded, are kept even for later package-only calls.
            if (packageData.ScormPackage.Properties == null || (!packageData.ScormPackage.Properties.IsFromRegistration && isForFullRegistration))
            {
                Logger.Debug("Loading package properties for scope: " + configScope);
                // The new PackageProperties object is assigned onto the cached data object itself,
                // so later lookups in the same request see these properties and take the else
                // branch.
                packageData.ScormPackage.Properties = new PackageProperties(ConfigurationManager.GetArbitraryScopedSettings(configScope), isForFullRegistration);
            }
            else
            {
                Logger.Debug("Using previously loaded package properties, IsFromRegistration: " + packageData.ScormPackage.Properties.IsFromRegistration);
            }

            // The Latin-charset flag comes from the integration for this configuration and decides
            // how the mapper decodes stored text.
            PackageMapper packageMapper = new PackageMapper(Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfiguration));
            // The mapped Package is built from the (possibly cached) ScormPackageData each time
            // this method runs.
            Package package = packageMapper.MapPackageObjectGraphs(packageData);

            return package;
        }

        /// <summary>
        /// Reads every table a package needs, in a fixed order, and fills a ScormPackageData. The
        /// learning standard read from the first row decides which sequencing, shared-data and SSP
        /// tables are queried; every other structure still gets an empty array, so later code never
        /// meets a null collection.
        /// </summary>
        private ScormPackageData GetPackageScormData(String scormPackageId, bool includeMetadata, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            ScormPackageData packageData = new ScormPackageData();
            PackageMapper packageMapper = new PackageMapper(Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig));

            // The same two parameters (@scorm_package_id and @engine_tenant_id) serve every query
            // below; each SQL text uses only these names.
            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            string sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormPackage
                    WHERE scorm_package_id = @scorm_package_id
                      AND engine_tenant_id = @engine_tenant_id
            ";
            // The package row must exist for this tenant: an empty result would make rows[0]
            // throw, and any extra rows are ignored.
            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            // The ScormPackage must be mapped first, because its LearningStandard drives the
            // choice of the remaining queries.
            packageData.ScormPackage = packageMapper.MapToPackage(rows[0], externalConfig);

            // Determine what tables/data are absolutely necessary by looking at the scorm standard of th package
            bool is2004 = packageData.ScormPackage.LearningStandard.IsScorm2004();
            bool isScorm = packageData.ScormPackage.LearningStandard.IsScorm();

            sql = @"
                SELECT *
                  FROM " + schemaPrefix + @"ScormObjectIdentifiers i INNER JOIN " + schemaPrefix + @"ScormObject o
                        ON i.scorm_object_id = o.scorm_object_id AND i.engine_tenant_id = o.engine_tenant_id
                  WHERE o.scorm_package_id = @scorm_package_id
                    AND i.engine_tenant_id = @engine_tenant_id
            ";
            // Object identifiers are joined to objects of this package, so only learning objects
            // belonging to the package are returned.
            rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            // The object list has to be in packageData before the hierarchy step, since
            // ApplyLearningObjectHierarchy works on the packageData as a whole.
            packageData.ScormObject = packageMapper.MapToScormObject(rows, externalConfig);

            sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormObjectHierarchy h INNER JOIN " + schemaPrefix + @"ScormObject o
                        ON h.parent_scorm_object_id = o.scorm_object_id AND h.engine_tenant_id = o.engine_tenant_id
                    WHERE o.scorm_package_id = @scorm_package_id
                      AND h.engine_tenant_id = @engine_tenant_id
            ";
            rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            // Hierarchy rows are chosen through the parent object's package, so each parent/child
            // link under this package is fetched and applied to the mapped objects.
            packageMapper.ApplyLearningObjectHierarchy(packageData, rows);

            sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormObjectSeqData sd INNER JOIN " + schemaPrefix + @"ScormObject o
                        ON sd.scorm_object_id = o.scorm_object_id AND sd.engine_tenant_id = o.engine_tenant_id
                    WHERE o.scorm_package_id = @scorm_package_id
                      AND sd.engine_tenant_id = @engine_tenant_id
            ";
            rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            packageData.ScormObjectSeqData = packageMapper.MapToScormObjectSeqData(rows);

            // Only SCORM 2004 packages have these sequencing tables filled; the six queries below
            // each populate one array in packageData.
            if (is2004)
            {
                sql = @"
                    SELECT *
                        FROM " + schemaPrefix + @"ScormObjectSeqRule sr INNER JOIN " + schemaPrefix + @"ScormObject o
                            ON sr.scorm_object_id = o.scorm_object_id AND sr.engine_tenant_id = o.engine_tenant_id
                        WHERE o.scorm_package_id = @scorm_package_id
                          AND sr.engine_tenant_id = @engine_tenant_id
                ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSeqRule = packageMapper.MapToScormObjectSeqRule(rows);

                sql = @"
                    SELECT *
                        FROM " + schemaPrefix + @"ScormObjectSeqRuleCond src INNER JOIN " + schemaPrefix + @"ScormObject o
                            ON src.scorm_object_id = o.scorm_object_id AND src.engine_tenant_id = o.engine_tenant_id
                        WHERE o.scorm_package_id = @scorm_package_id
                          AND src.engine_tenant_id = @engine_tenant_id
                ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSeqRuleCond = packageMapper.MapToScormObjectSeqRuleCond(rows);

                sql = @"
                    SELECT *
                        FROM " + schemaPrefix + @"ScormObjectSeqObjective so INNER JOIN " + schemaPrefix + @"ScormObject o
                            ON so.scorm_object_id = o.scorm_object_id AND so.engine_tenant_id = o.engine_tenant_id
                        WHERE o.scorm_package_id = @scorm_package_id
                          AND so.engine_tenant_id = @engine_tenant_id
                        ORDER BY scorm_object_seq_objective_id
                ";
                // Objectives are ordered by their id, which gives the mapper a stable,
                // insertion-ordered list.
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSeqObjective = packageMapper.MapToScormObjectSeqObjective(rows);

                sql = @"
                    SELECT *
                        FROM " + schemaPrefix + @"ScormObjectSeqObjectiveMap som INNER JOIN " + schemaPrefix + @"ScormObject o
                            ON som.scorm_object_id = o.scorm_object_id AND som.engine_tenant_id = o.engine_tenant_id
                        WHERE o.scorm_package_id = @scorm_package_id
                          AND som.engine_tenant_id = @engine_tenant_id
                ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSeqObjectiveMap = packageMapper.MapToScormObjectSeqObjectiveMap(rows);

                sql = @"
                    SELECT *
                        FROM " + schemaPrefix + @"ScormObjectSeqRollupRule srr INNER JOIN " + schemaPrefix + @"ScormObject o
                            ON srr.scorm_object_id = o.scorm_object_id AND srr.engine_tenant_id = o.engine_tenant_id
                        WHERE o.scorm_package_id = @scorm_package_id
                          AND srr.engine_tenant_id = @engine_tenant_id
                ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSeqRollupRule = packageMapper.MapToScormObjectSeqRollupRule(rows);

                sql = @"
                    SELECT *
                        FROM " + schemaPrefix + @"ScormObjectSeqRollupRuleCond srrc INNER JOIN " + schemaPrefix + @"ScormObject o
                            ON srrc.scorm_object_id = o.scorm_object_id AND srrc.engine_tenant_id = o.engine_tenant_id
                        WHERE o.scorm_package_id = @scorm_package_id
                          AND srrc.engine_tenant_id = @engine_tenant_id
                ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSeqRollupRuleCond = packageMapper.MapToScormObjectSeqRollupRuleCond(rows);
            }
            else
            {
                // Need a default value for the non-returned structures.
                packageData.ScormObjectSeqRule = new SequencingRule[0];
                packageData.ScormObjectSeqRuleCond = new SequencingRuleCondition[0];
                packageData.ScormObjectSeqObjective = new SequencingObjective[0];
                packageData.ScormObjectSeqObjectiveMap = new SequencingObjectiveMap[0];
                packageData.ScormObjectSeqRollupRule = new SequencingRollupRule[0];
                packageData.ScormObjectSeqRollupRuleCond = new SequencingRollupRuleCondition[0];
            }

            // Metadata is optional and can be large; when not requested an empty MetaDataInstance
            // array keeps the field non-null.
            if (includeMetadata)
            {
                sql = @"
                SELECT * FROM " + schemaPrefix + @"ScormMetadata
                    WHERE scorm_package_id = @scorm_package_id
                      AND engine_tenant_id = @engine_tenant_id
                    ORDER BY scorm_object_id, metadata_index
                ";
                // Metadata rows are sorted by object and then by metadata_index, so the mapper
                // sees each object's entries together and in index order.
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormMetadata = packageMapper.MapToScormMetadata(rows);
            }
            else
            {
                packageData.ScormMetadata = new MetaDataInstance[0];
            }

            // SSP buckets and shared data maps apply only to SCORM-family standards; other
            // standards get empty arrays.
            if (isScorm)
            {
                // Only the bucket table's columns (b.*) are selected here, unlike the other joined
                // queries that return the joined ScormObject columns too.
                sql = @"
                SELECT b.*
                FROM " + schemaPrefix + @"ScormObjectSSPBucket b INNER JOIN " + schemaPrefix + @"ScormObject o
                        ON b.scorm_object_id = o.scorm_object_id AND b.engine_tenant_id = o.engine_tenant_id
                    WHERE o.scorm_package_id = @scorm_package_id
                      AND b.engine_tenant_id = @engine_tenant_id
                ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSSPBucket = packageMapper.MapToScormObjectSSPBucket(rows);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormObjectSharedDataMap sdm INNER JOIN " + schemaPrefix + @"ScormObject o
                        ON sdm.scorm_object_id = o.scorm_object_id AND sdm.engine_tenant_id = o.engine_tenant_id
                    WHERE o.scorm_package_id = @scorm_package_id
                      AND sdm.engine_tenant_id = @engine_tenant_id
                     ORDER BY scorm_obj_shared_data_map_id
                ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                packageData.ScormObjectSharedDataMap = packageMapper.MapToScormObjectSharedDataMap(rows);
            }
            else
            {
                packageData.ScormObjectSSPBucket = new SSPBucketDefinition[0];
                packageData.ScormObjectSharedDataMap = new SharedDataMap[0];
            }

            return packageData;
        }

        #endregion

        #region Retrieve Registration Logic

        /// <summary>
        /// Requires a TinCanRegistration and throws otherwise. Loads the single TinCanRegistration
        /// row for the registration, updates the object from it, and builds a summary
        /// (cmi5-specific when the package is cmi5) carrying the registration's timestamps.
        /// </summary>
        private Registration AddTinCanCmi5Info(Registration reg, string schemaPrefix, ArrayList spParams, IDataHelper dh, Package pkg)
        {
            if (!(reg is TinCanRegistration))
            {
                throw new ScormContentPlayerApplicationException("AddTinCanCmi5Info called with invalid registration");
            }

            // get activity id from tincan package table
            string sql = @"SELECT * FROM " + schemaPrefix + @"TinCanRegistration
                        WHERE scorm_registration_id=@scorm_registration_id
                          AND engine_tenant_id = @engine_tenant_id";
            // spParams must already hold @scorm_registration_id and @engine_tenant_id; the
            // caller's list is reused unchanged.
            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            // Exactly one TinCanRegistration row is required; zero or several raises an
            // application exception naming the count found.
            if (rows.Length != 1)
            {
                throw new ScormContentPlayerApplicationException("Found " + rows.Length + " but expected 1 and only 1 TinCanRegistration with scorm_registration_id = " + reg.Id);
            }

            var tcReg = (TinCanRegistration)reg;
            tcReg.UpdateWithTinCanRegistrationRow(rows[0]);

            RegistrationSummary summary;

            // A cmi5 package gets a Cmi5RegistrationSummary; other TinCan packages use the base
            // RegistrationSummary built from the same row.
            if (pkg.LearningStandard.IsCmi5())
            {
                summary = new Cmi5RegistrationSummary(rows[0]);
            }
            else
            {
                summary = new RegistrationSummary(rows[0]);
            }
            
            // Both Updated and LastAccessDateUTC come from the registration's update time, so a
            // summary's last access equals its last update.
            summary.Updated = reg.Update_dt_utc;
            summary.LastAccessDateUTC = new NullableDateTime(reg.Update_dt_utc);

            // Each date is copied only when the registration holds a non-null value, so unset
            // dates keep whatever the summary constructor filled in from the row.
            if (reg.CreatedUtc != null)
            {
                summary.CreationDateUTC = reg.CreatedUtc;
            }
            if (reg.CompletedUtc != null)
            {
                summary.CompletedDateUTC = reg.CompletedUtc;
            }
            if (reg.FirstAccessUtc != null)
            {
                summary.FirstAccessDateUTC = reg.FirstAccessUtc;
            }

            tcReg.SetRegistrationSummary(summary);

            return tcReg;
        }

        /// <summary>
        /// Loads a registration, querying its ScormRegistration row itself.
        /// </summary>
        public virtual Registration GetRegistrationInfo(string scormRegistrationId, ExternalConfiguration externalConfig)
        {
            return GetRegistrationInfo(scormRegistrationId, externalConfig, null);
        }

        /// <summary>
        /// Builds a full Registration. When the ScormRegistration row holds stored runtime XML, the
        /// registration is rebuilt from that XML; otherwise it is assembled from a dozen activity
        /// and runtime tables and mapped by RegistrationMapper. A caller that already holds the row
        /// can pass it to skip the first query.
        /// </summary>
        public Registration GetRegistrationInfo(string scormRegistrationId, ExternalConfiguration externalConfig, 
            RegistrationRow existingRegRow)
        {
            // A registration scope makes the package load below pick up registration-scoped
            // settings and mark the properties as coming from a registration.
            var configScope = new RegistrationConfigurationScope(
                    ExternalRegistrationId.LoadFromScormRegistrationId(scormRegistrationId, externalConfig),
                externalConfig);
            
            var dh = externalConfig.CreateDataHelper();
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // One Latin-charset flag is computed once and shared by both mappers so package and
            // registration text is decoded the same way.
            bool encodeAsLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);

            RegistrationMapper registrationMapper = new RegistrationMapper(encodeAsLatinCharSet);
            PackageMapper packageMapper = new PackageMapper(encodeAsLatinCharSet);

            // These two parameters are reused by every registration-scoped query below and by
            // AddTinCanCmi5Info.
            ArrayList spParams = new ArrayList();
            SPParam regIdParam = new EngineSPParam("@scorm_registration_id", scormRegistrationId);
            spParams.Add(regIdParam);
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            RegistrationRow regRow;
            // A supplied row is trusted as is; no query runs and no check is made that it matches
            // scormRegistrationId.
            if (existingRegRow != null)
            {
                regRow = existingRegRow;
            }
            else
            {
                string sql = @"
                    SELECT * FROM " + schemaPrefix + @"ScormRegistration
                    WHERE scorm_registration_id=@scorm_registration_id
                      AND engine_tenant_id = @engine_tenant_id
                ";    
                DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

                // Any count other than one aborts. The message concatenates the parameter object,
                // so its text depends on SPParam's string form.
                if (rows.Length != 1)
                {
                    throw new ScormContentPlayerApplicationException("Found " + rows.Length + " but expected 1 and only 1 ScormRegistration with scorm_registration_id = " + regIdParam);
                }

                regRow = new RegistrationRow(rows[0]);
            }

            string scormPackageId = regRow.ScormPackageId;
            // Metadata is never loaded for registrations; the registration scope makes the package
            // properties registration-level.
            Package package = GetPackageInfo(scormPackageId, false, configScope);

            string clobbedRuntimeData = regRow.ClobbedRuntimeData;
            // A non-null clobbed value means the whole runtime state is stored as one XML
            // document, so the many activity tables are not read.
            if (clobbedRuntimeData != null)
            {
                NullableDateTime createdDateUtc = regRow.CreatedUtc;
                NullableDateTime firstAccessDateUtc = regRow.FirstAccessUtc;
                NullableDateTime completedDateUtc = regRow.CompletedUtc;
                NullableDateTime updateDateUTC = regRow.UpdatedUtc;
                NullableDateTime updateDate = regRow.Updated;

                Registration reg;
                // TinCan packages need the TinCanRegistration subtype so AddTinCanCmi5Info can
                // cast it later; the constructor arguments are otherwise the same.
                if (package.LearningStandard.IsTinCan())
                {
                    reg = new TinCanRegistration(scormRegistrationId, package, true, true,
                        firstAccessDateUtc, completedDateUtc, createdDateUtc);
                }
                else
                {
                    reg = new Registration(scormRegistrationId, package, true, true,
                        firstAccessDateUtc, completedDateUtc, createdDateUtc);
                }

                // The XML is loaded through XmlSafety's untrusted loader before the registration
                // reads its state from it.
                XmlDocument doc = XmlSafety.LoadUntrustedXmlFromString(clobbedRuntimeData);
                reg.Update(doc);

                // The update timestamp is taken from the UTC column when present. Otherwise the
                // local column is converted to UTC, and if both are null the constructor's value is kept.
                if (updateDateUTC != null)
                {
                    reg.Update_dt_utc = updateDateUTC.Value;
                }
                else if (updateDate != null)
                {
                    reg.Update_dt_utc = updateDate.Value.ToUniversalTime();
                }

                // Only TinCan packages get the extra TinCan data here; the non-clob branch also
                // does this for cmi5 packages.
                if (package.LearningStandard.IsTinCan())
                {
                    reg = AddTinCanCmi5Info(reg, schemaPrefix, spParams, dh, package);
                }
                return reg;
            } // End if clobbedRuntimeData != null
            else
            {
                // No stored XML: the registration row and every related table are read one by one
                // into ScormRegData, and the mapper then builds the object graph from all of them
                // at once.
                ScormRegData regData = new ScormRegData();
                regData.ScormRegistration = registrationMapper.MapToScormRegistration(regRow.Row, package.LearningStandard);

                // The registration returned by MapToScormRegistration must be a TinCanRegistration
                // for these standards, otherwise AddTinCanCmi5Info throws.
                if (package.LearningStandard.IsTinCan() || package.LearningStandard.IsCmi5())
                {
                    regData.ScormRegistration = AddTinCanCmi5Info(regData.ScormRegistration, schemaPrefix, spParams, dh, package);
                }

                string sql = @"
                SELECT * FROM " + schemaPrefix + @"ScormRegistrationGlobalObj
                WHERE scorm_registration_id=@scorm_registration_id
                  AND engine_tenant_id = @engine_tenant_id
            ";
                // Global objective state for this registration; a registration with none gives an
                // empty row set.
                DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormRegistrationGlobalObj = registrationMapper.MapToScormRegistrationGlobalObj(rows);

                // Shared data rows are joined to their values with a comma join and WHERE
                // conditions, pairing each data row with its value on id and tenant.
                sql = @"
                SELECT d.*, v.data, v.scorm_shared_data_value_id
                FROM " + schemaPrefix + @"ScormRegistrationSharedData d, " + schemaPrefix + @"ScormRegistrationSharedDataVal v
                WHERE d.scorm_registration_id=@scorm_registration_id
                  AND d.scorm_shared_data_value_id = v.scorm_shared_data_value_id
                  AND d.engine_tenant_id = v.engine_tenant_id
                  AND d.engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormRegistrationSharedData = registrationMapper.MapToScormRegistrationSharedData(rows);


                // This query has its own parameter list and prefix variable; they hold the same
                // registration id, tenant id and schema prefix as the ones above.
                ArrayList spParams2 = new ArrayList();
                spParams2.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
                spParams2.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                string schemaPrefix2 = ConfigurationManager.GetBaseSettings().SchemaPrefix;

                // Each activity row also carries the item_identifier of its learning object,
                // joined through ScormObjectIdentifiers.
                sql = @"
                SELECT a.*, oi.item_identifier
                FROM " + schemaPrefix2 + @"ScormActivity a
                INNER JOIN " + schemaPrefix2 + @"ScormObjectIdentifiers oi
                    ON a.scorm_object_id = oi.scorm_object_id AND a.engine_tenant_id = oi.engine_tenant_id
                WHERE a.scorm_registration_id=@scorm_registration_id";

                sql += " AND a.engine_tenant_id = @engine_tenant_id";

                rows = dh.ExecuteSQLReturnDbRows(sql, spParams2);
                regData.ScormActivity = registrationMapper.MapToScormActivity(rows);

                // Objectives are ordered by id so each activity's objectives map back in a stable
                // order.
                sql = @"
                SELECT * FROM " + schemaPrefix + @"ScormActivityObjective ao
                INNER JOIN " + schemaPrefix + @"ScormActivity a
                    ON ao.scorm_activity_id = a.scorm_activity_id AND ao.engine_tenant_id = a.engine_tenant_id
                WHERE a.scorm_registration_id=@scorm_registration_id
                  AND ao.engine_tenant_id = @engine_tenant_id
                ORDER BY ao.scorm_activity_objective_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormActivityObjective = registrationMapper.MapToScormActivityObjective(rows);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormActivityRT rt INNER JOIN " + schemaPrefix + @"ScormActivity a
                        ON rt.scorm_activity_id = a.scorm_activity_id AND rt.engine_tenant_id = a.engine_tenant_id
                    WHERE a.scorm_registration_id=@scorm_registration_id
                      AND rt.engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormActivityRT = registrationMapper.MapToScormActivityRT(rows);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormActivityRTComment rtc INNER JOIN " + schemaPrefix + @"ScormActivity a
                        ON rtc.scorm_activity_id = a.scorm_activity_id AND rtc.engine_tenant_id = a.engine_tenant_id
                    WHERE a.scorm_registration_id=@scorm_registration_id
                      AND rtc.engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormActivityRTComment = registrationMapper.MapToScormActivityRTComment(rows);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormActivityRTObjective rto INNER JOIN " + schemaPrefix + @"ScormActivity a
                        ON rto.scorm_activity_id = a.scorm_activity_id AND rto.engine_tenant_id = a.engine_tenant_id
                    WHERE a.scorm_registration_id=@scorm_registration_id
                      AND rto.engine_tenant_id = @engine_tenant_id
                    ORDER BY rto.objective_index
            ";
                // Runtime objectives are ordered by objective_index, which keeps the index order
                // the content used.
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormActivityRTObjective = registrationMapper.MapToScormActivityRTObjective(rows);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormActivityRTInteraction rti INNER JOIN " + schemaPrefix + @"ScormActivity a
                        ON rti.scorm_activity_id = a.scorm_activity_id AND rti.engine_tenant_id = a.engine_tenant_id
                    WHERE a.scorm_registration_id=@scorm_registration_id
                      AND rti.engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormActivityRTInteraction = registrationMapper.MapToScormActivityRTInteraction(rows);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormActivityRTIntCorrectResp cr INNER JOIN " + schemaPrefix + @"ScormActivity a
                        ON cr.scorm_activity_id = a.scorm_activity_id AND cr.engine_tenant_id = a.engine_tenant_id
                    WHERE a.scorm_registration_id=@scorm_registration_id
                      AND cr.engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                // Correct responses, learner responses and interaction objectives are attached to
                // the interaction array mapped just above, so that array must exist before these
                // three steps run.
                registrationMapper.AddCorrectResponsesToScormActivityRTInteraction(rows, regData.ScormActivityRTInteraction);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormActivityRTIntLearnerResp lp INNER JOIN " + schemaPrefix + @"ScormActivity a
                        ON lp.scorm_activity_id = a.scorm_activity_id AND lp.engine_tenant_id = a.engine_tenant_id
                    WHERE a.scorm_registration_id=@scorm_registration_id
                      AND lp.engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                registrationMapper.AddLearnerResponsesToScormActivityRTInteraction(rows, regData.ScormActivityRTInteraction);

                sql = @"
                SELECT *
                    FROM " + schemaPrefix + @"ScormActivityRTIntObjective o INNER JOIN " + schemaPrefix + @"ScormActivity a
                        ON o.scorm_activity_id = a.scorm_activity_id AND o.engine_tenant_id = a.engine_tenant_id
                    WHERE a.scorm_registration_id=@scorm_registration_id
                      AND o.engine_tenant_id = @engine_tenant_id
            ";

                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                registrationMapper.AddObjectivesToScormActivityRTInteraction(rows, regData.ScormActivityRTInteraction);

                sql = @"
                SELECT * FROM " + schemaPrefix + @"ScormRegistrationSSPBucket
                WHERE scorm_registration_id=@scorm_registration_id
                  AND engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormRegistrationSSPBucket = registrationMapper.MapToScormRegistrationSSPBucket(rows);

                sql = @"
                SELECT * FROM " + schemaPrefix + @"ScormAiccSession
                WHERE scorm_registration_id=@scorm_registration_id
                  AND engine_tenant_id = @engine_tenant_id
            ";
                rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
                regData.ScormAiccSession = registrationMapper.MapToScormAiccSession(rows);

                // The mapper joins the package with all collected tables into the final
                // Registration.
                Registration reg = registrationMapper.MapRegistrationObjectGraphs(regData, package);

                return reg;
            } // End else for clobbedRuntimeData != null
        }

        /// <summary>
        /// Returns every package property preset for the tenant as mapped PackagePropertiesPreset
        /// objects; an empty table gives an empty list.
        /// </summary>
        public ArrayList GetAllPackagePropertyPresets(ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            string sql = @"
                SELECT *
                  FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormPackagePropertiesPresets
                WHERE engine_tenant_id = @engine_tenant_id
            ";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            ArrayList toReturn = new ArrayList();
            foreach (DbRow row in rows)
            {
                // A PackageMapper made with the parameterless constructor is created for each row.
                toReturn.Add((new PackageMapper()).MapToPackagePropertiesPreset(row, externalConfig));
            }
            return toReturn;
        }

        /// <summary>
        /// Loads one preset by id; exactly one matching row is required and any other count throws.
        /// </summary>
        public PackagePropertiesPreset GetPackagePropertyPreset(string presetId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            ArrayList spParams = new ArrayList();
            SPParam presetIdParam = new EngineSPParam("@preset_id", presetId);
            spParams.Add(presetIdParam);
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            string sql = @"
                SELECT *
                  FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormPackagePropertiesPresets
                  WHERE preset_id = @preset_id
                    AND engine_tenant_id = @engine_tenant_id
            ";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            if (rows.Length != 1)
            {
                throw new ScormContentPlayerApplicationException("Expected 1 and only 1 Preset with preset_id = " + presetIdParam);
            }

            return (new PackageMapper()).MapToPackagePropertiesPreset(rows[0], externalConfig);
        }

        /// <summary>
        /// Reads only the runtime_data column for one registration; exactly one ScormRegistration
        /// row must match or an exception is thrown.
        /// </summary>
        public virtual string GetClobbedRuntimeData(string registrationId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();


            ArrayList spParams = new ArrayList();
            SPParam regIdParam = new EngineSPParam("@scorm_registration_id", registrationId);
            spParams.Add(regIdParam);
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            string sql = @"
                SELECT runtime_data FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormRegistration
                WHERE scorm_registration_id=@scorm_registration_id
                  AND engine_tenant_id = @engine_tenant_id
            ";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            if (rows.Length != 1)
            {
                throw new ScormContentPlayerApplicationException("Found " + rows.Length + " but expected 1 and only 1 ScormRegistration with scorm_registration_id = " + regIdParam);
            }

            // The extraction of the value from the row is left to RegistrationRow.
            return RegistrationRow.GetClobbedRuntimeDataFromRow(rows[0]);
        }

        /// <summary>
        /// Builds a RegistrationSummary with completion, success, score, time tracked and access
        /// dates. Registrations with stored XML go through the full registration load; otherwise
        /// SQL over the root activity's primary objective supplies the figures, with
        /// TinCan-specific and SCORM 2004 global-objective adjustments layered on top.
        /// </summary>
        public virtual RegistrationSummary GetRegistrationSummary(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();            
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            string scormRegistrationId = externalRegId.GetScormRegistrationId(externalConfig);

            // This lookup throws when the registration row is missing, so a bad id fails here
            // before any summary query.
            string clobbedRuntimeData = GetClobbedRuntimeData(scormRegistrationId, externalConfig);
            if (clobbedRuntimeData != null)
            {
                // need to get the root activity's
                Registration reg = GetRegistrationInfo(scormRegistrationId, externalConfig);
                return reg.GetRegistrationSummary();
            }

            // This means there is no clobbed runtime data, so we can make a more efficient query to get the registration summary
            ArrayList spParams = new ArrayList();
            SPParam regIdParam = new EngineSPParam("@scorm_registration_id", scormRegistrationId);
            spParams.Add(regIdParam);
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            // TinCan summary data joined with the registration's date columns. For non-TinCan
            // registrations this returns no rows, and rows stays empty for the rest of the method.
            string sql = @"
                SELECT tcr.tincan_registration_id, tcr.completion, tcr.success, tcr.score_is_known, tcr.score, tcr.total_seconds_tracked, tcr.comp_of_failed_success, tcr.update_dt,
                    sr.create_dt_utc, sr.firstaccess_dt_utc, sr.completed_dt_utc
                FROM " + schemaPrefix + @"TinCanRegistration tcr
                INNER JOIN " + schemaPrefix + @"ScormRegistration sr
                    ON sr.engine_tenant_id = tcr.engine_tenant_id AND sr.scorm_registration_id = tcr.scorm_registration_id
                WHERE tcr.scorm_registration_id = @scorm_registration_id
                  AND tcr.engine_tenant_id = @engine_tenant_id";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            bool scoreIsKnownRegReport = false;
            double scoreRegReport = 0;

            // When TinCan data exists its score is kept for later, and the full registration is
            // loaded to inspect the root activity.
            if (rows.Length > 0)
            {
                scoreIsKnownRegReport = rows[0].GetBoolean("score_is_known");
                scoreRegReport = rows[0].GetDouble("score");

                Registration registration = GetRegistrationInfo(scormRegistrationId, externalConfig);

                // A TinCan registration whose root activity has no runtime data is summarised
                // directly from the TinCanRegistration row, with only Updated set from the
                // registration.
                if (registration.Package.LearningStandard.IsTinCan() && registration.GetRootActivity().RunTime == null)
                {
                    return new RegistrationSummary(rows[0]) { Updated = registration.Update_dt_utc };
                }
            }               

            // Selects the root activity (no parent in ScormObjectHierarchy, found through the LEFT
            // JOIN and IS NULL) and its primary objective. The duration columns are divided by 100
            // to give the figures labelled as seconds; a stored 6000 gives 60.
            sql = string.Format(@"
                SELECT
                    ao.objective_progress_status        AS is_success_known,
                    ao.objective_satisfied_status       AS is_passed,
                    a.attempt_progress_status           AS is_completion_known,
                    a.attempt_completion_status         AS is_complete,
                    a.activity_exp_dur_tracked/100      AS seconds_tracked_by_scormengine,
                    a.activity_exp_dur_reported/100     AS seconds_reported_by_sco,
                    ao.objective_measure_status         AS is_score_known,
                    ao.objective_normalized_measure     AS measure,
                    p.learning_standard_id              AS learning_standard_id,
                    a.scorm_object_id                   AS root_object_id,
                    p.scorm_package_id                  AS scorm_package_id,
                    r.update_dt_utc                     AS update_dt_utc,
                    r.update_dt                         AS update_dt,
                    r.create_dt_utc                     as create_dt_utc,
                    r.firstaccess_dt_utc                as firstaccess_dt_utc,
                    r.completed_dt_utc                  as completed_dt_utc
                FROM
                    {0}ScormRegistration r
                INNER JOIN
                    {0}ScormPackage p ON
                        r.scorm_package_id = p.scorm_package_id AND
                        r.engine_tenant_id = p.engine_tenant_id
                INNER JOIN
                    {0}ScormActivity a ON
                        r.scorm_registration_id = a.scorm_registration_id AND
                        r.engine_tenant_id = a.engine_tenant_id
                LEFT JOIN
                    {0}ScormObjectHierarchy oh ON
                        oh.child_scorm_object_id = a.scorm_object_id AND
                        oh.engine_tenant_id = a.engine_tenant_id
                INNER JOIN
                    {0}ScormActivityObjective ao ON
                        a.scorm_activity_id = ao.scorm_activity_id AND
                        a.engine_tenant_id = ao.engine_tenant_id
                WHERE
                    ao.primary_objective = 1 AND
                    oh.parent_scorm_object_id IS NULL AND
                    r.scorm_registration_id = @scorm_registration_id AND
                    r.engine_tenant_id = @engine_tenant_id
            ", schemaPrefix);

            DbRow[] summaryRows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            // The inner joins drop the registration if package, activity or primary objective rows
            // are missing, so zero rows reports that the id or a joined row is absent in this
            // tenant.
            if (summaryRows.Length == 0)
            {
                throw new ArgumentException(String.Format("scormRegistrationId ({0}) (or a required JOINed row) does not exist in the specified tenant ({1})", regIdParam, externalConfig.EngineTenantName, "scormRegistrationId"));
            }            

            // Only the first row is read; the root activity is expected to have one primary
            // objective.
            bool isCompletionKnown = summaryRows[0].GetBoolean("is_completion_known");
            bool isComplete = summaryRows[0].GetBoolean("is_complete");
            bool isSuccessKnown = summaryRows[0].GetBoolean("is_success_known");
            bool isPassed = summaryRows[0].GetBoolean("is_passed");

            bool isScoreKnown = summaryRows[0].GetBoolean("is_score_known");
            double measure = summaryRows[0].GetDouble("measure");
            string rootId = summaryRows[0].GetString("root_object_id");
            LearningStandard standard = new LearningStandard(summaryRows[0].GetInt("learning_standard_id"));
            string scormPackageId = summaryRows[0].GetString("scorm_package_id");
            // GetNullableDateTime returns NullConstants.NullDateTime for a null column, which is
            // the value the checks below compare against.
            DateTime lastModifiedRegUtc = summaryRows[0].GetNullableDateTime("update_dt_utc");
            DateTime createdDateUtc = summaryRows[0].GetNullableDateTime("create_dt_utc");
            DateTime firstAccessUtc = summaryRows[0].GetNullableDateTime("firstaccess_dt_utc");
            DateTime completedDateUtc = summaryRows[0].GetNullableDateTime("completed_dt_utc");

            // When the UTC update column is empty, the local update_dt column is converted to UTC
            // instead.
            if (lastModifiedRegUtc.Equals(NullConstants.NullDateTime))
            {
                lastModifiedRegUtc = summaryRows[0].GetDateTime("update_dt").ToUniversalTime();
            }

            // Null duration columns leave the totals at zero rather than failing.
            long seconds = 0;
            if (!summaryRows[0].IsNull("seconds_tracked_by_scormengine"))
            {
                seconds = summaryRows[0].GetLong("seconds_tracked_by_scormengine");
            }
            long reported_seconds = 0;
            if (!summaryRows[0].IsNull("seconds_reported_by_sco"))
            {
                reported_seconds = summaryRows[0].GetLong("seconds_reported_by_sco");
            }

            // If the root activity has no positive time of either kind, the runtime totals of all
            // activities in the registration are summed instead. With two activities tracking 3000
            // and 4500, the tracked total becomes 7500/100 = 75.
            if (seconds <= 0 && reported_seconds <= 0)
            {
                sql = string.Format(@"
                    SELECT
                        SUM(total_time_tracked)/100 AS seconds_tracked_by_scormengine,
                        SUM(total_time)/100         AS seconds_reported_by_sco
                    FROM
                        {0}ScormActivityRT rt
                    INNER JOIN
                        {0}ScormActivity a ON
                            rt.scorm_activity_id = a.scorm_activity_id AND
                            rt.engine_tenant_id = a.engine_tenant_id
                    WHERE
                        a.scorm_registration_id = @scorm_registration_id AND
                        rt.engine_tenant_id = @engine_tenant_id
                ", schemaPrefix);

                DbRow[] activityTimes = dh.ExecuteSQLReturnDbRows(sql, spParams);
                seconds = 0;
                if (!activityTimes[0].IsNull("seconds_tracked_by_scormengine"))
                {
                    seconds = activityTimes[0].GetLong("seconds_tracked_by_scormengine");
                }

                reported_seconds = 0;
                if (!activityTimes[0].IsNull("seconds_reported_by_sco"))
                {
                    reported_seconds = activityTimes[0].GetLong("seconds_reported_by_sco");
                }
            }

            // The completion status to apply when success is failed comes from the registration's
            // settings and is stored on the summary unchanged.
            RegistrationSummary regSum = new RegistrationSummary();
            CompletionStatusValue statOfFailedSuccess = externalRegId.GetSettings(externalConfig).PlayerCompletionStatOfFailedSuccessStat;
            CompletionStatus compStatOfFailedSuccess = new CompletionStatus(statOfFailedSuccess);

            // A non-null creation date means the registration row carries all four dates; when it
            // is null the dates are rebuilt from launch history.
            if (createdDateUtc != NullConstants.NullDateTime)
            {
                regSum.CompletedDateUTC = NullableDateTime.Build(completedDateUtc);
                regSum.FirstAccessDateUTC = NullableDateTime.Build(firstAccessUtc);
                regSum.LastAccessDateUTC = NullableDateTime.Build(lastModifiedRegUtc);
                regSum.CreationDateUTC = NullableDateTime.Build(createdDateUtc);
            }
            else
            {
                PopulateRegistrationAccessTimesFromLaunchHistory(regSum, dh, externalConfig, scormRegistrationId);
            }

            // Updated always holds the (possibly converted) last-modified UTC time, whichever date
            // source was used.
            regSum.Updated = lastModifiedRegUtc;

            // Completion is COMPLETE or INCOMPLETE only when progress is known; otherwise it is
            // UNKNOWN whatever is_complete holds.
            if (isCompletionKnown)
            {
                if (isComplete)
                {
                    regSum.CompletionStatus = Completion.COMPLETE;
                }
                else
                {
                    regSum.CompletionStatus = Completion.INCOMPLETE;
                }
            }
            else
            {
                regSum.CompletionStatus = Completion.UNKNOWN;
            }

            // Success follows the same pattern: PASSED or FAILED when progress is known, UNKNOWN
            // otherwise.
            if (isSuccessKnown)
            {
                if (isPassed)
                {
                    regSum.SuccessStatus = Success.PASSED;
                }
                else
                {
                    regSum.SuccessStatus = Success.FAILED;
                }
            }
            else
            {
                regSum.SuccessStatus = Success.UNKNOWN;
            }

            // the execution engine may be more accurate when tracking time used than the sco.
            if (seconds > 0)
            {
                // Engine-tracked time wins whenever it is positive; the content-reported time is
                // used only when tracked time is zero or less.
                regSum.TotalSecondsTracked = seconds;
            }
            else
            {
                regSum.TotalSecondsTracked = reported_seconds;
            }

            // Starts from the root objective's measure status; the SCORM 2004 and TinCan branches
            // below may change it.
            regSum.ScoreIsKnown = isScoreKnown;

            //two case in which we need the summary data in the child activities. This is because, in these cases we cannot determine overall status from
            //the root activity objectives.
            if (standard.Is20043rdOrGreater())
            {
                //in this case the state of the registration (passed/failed/unknown) is dependant upon the global rollup activity.
                Success successStatus = GetGlobalObjectiveSuccessStatus(rootId, scormRegistrationId, dh, externalConfig);
                // For 3rd edition and later, a known global success status replaces the root
                // status, and a known global measure replaces the root measure and marks the score
                // known.
                var scoreStatus = GetGlobalObjectiveScore(rootId, scormRegistrationId, dh, externalConfig);
                if (successStatus != Success.UNKNOWN)
                {
                    regSum.SuccessStatus = successStatus;
                }

                // double.MinValue is the sentinel GetGlobalObjectiveScore returns when no global
                // measure is available.
                if (scoreStatus.normalizedMeasure != double.MinValue)
                {
                    regSum.ScoreIsKnown = true;
                    measure = scoreStatus.normalizedMeasure;
                }

                // When the objective is satisfied by measure, success is decided by comparing the
                // global measure with its minimum: 0.8 against a minimum of 0.7 gives PASSED, 0.6
                // gives FAILED, and an unknown score gives UNKNOWN.
                if (scoreStatus.satisfiedByMeasure)
                {
                    if (regSum.ScoreIsKnown)
                    {
                        if (scoreStatus.normalizedMeasure >= scoreStatus.minNormalizedMeasure)
                        {
                            regSum.SuccessStatus = Success.PASSED;
                        }
                        else
                        {
                            regSum.SuccessStatus = Success.FAILED;
                        }
                    }
                    else
                    {
                        regSum.SuccessStatus = Success.UNKNOWN;
                    }
                }

            }
            else if (standard.Value == LearningStandardValue.SCORM_2004_2ND_EDITION)
            {
                //on a 2nd edition, the state of the registration is the of it's root activity, unless that's unknown, in which case we have to go to the roll up activity as with 3rd+ edition
                if (regSum.SuccessStatus == Success.UNKNOWN)
                {
                    // For 2nd edition, the root's success status is kept unless it is UNKNOWN;
                    // only then is the global objective consulted.
                    regSum.SuccessStatus = GetGlobalObjectiveSuccessStatus(rootId, scormRegistrationId, dh, externalConfig);
                }

                // The global measure is used only when the root score is unknown; a known root
                // score keeps its measure.
                var scoreStatus = GetGlobalObjectiveScore(rootId, scormRegistrationId, dh, externalConfig);
                if (!regSum.ScoreIsKnown)
                {
                    measure = scoreStatus.normalizedMeasure;
                    if (measure != double.MinValue)
                    {
                        regSum.ScoreIsKnown = true;
                    }
                }

                // The threshold here compares measure, which may be the root's own value, with the
                // global objective's minimum, unlike the 3rd edition branch that compares the
                // global value.
                if (scoreStatus.satisfiedByMeasure)
                {
                    if (regSum.ScoreIsKnown)
                    {
                        if (measure >= scoreStatus.minNormalizedMeasure)
                        {
                            regSum.SuccessStatus = Success.PASSED;
                        }
                        else
                        {
                            regSum.SuccessStatus = Success.FAILED;
                        }
                    }
                    else
                    {
                        regSum.SuccessStatus = Success.UNKNOWN;
                    }
                }
            }
                
            if(rows.Length > 0)
            {
                // The xAPI registration id is present only for TinCan-backed registrations,
                // converted from stored bytes to a UUID string.
                regSum.XAPIRegistrationId = EncryptUtils.ConvertDataToUuidString(rows[0].GetBytes("tincan_registration_id"));
            }
            regSum.CompletionStatOfFailedSuccessStat = compStatOfFailedSuccess;
            
            // For TinCan, when the root activity has no known score but the TinCan row does, that
            // row's score is used as is; otherwise the normalised measure is scaled by 100, so
            // 0.85 becomes 85.
            if(standard.IsTinCan() && (!isScoreKnown && scoreIsKnownRegReport))
            {
                regSum.Score = scoreRegReport;
                regSum.ScoreIsKnown = true;
            }
            else
            {
                regSum.Score = measure * 100;
            }

            return regSum;
        }

        /// <summary>
        /// Fills first access, last access and completion dates from ScormLaunchHistory when the
        /// registration row lacks them. Each value is read with GetTrueNullableDateTime, so a
        /// column with no matching history gives an empty date rather than a sentinel.
        /// </summary>
        private void PopulateRegistrationAccessTimesFromLaunchHistory(RegistrationSummary rs, IDataHelper dh, ExternalConfiguration externalConfig, 
            string scormRegistrationId)
        {
            // first access and completed times should be as early as possible, so getting the very first launch and
            // the very first non-null exit time is the way to go.  Last access time is the most recent exit time.
            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            // The earliest launch and the latest exit over all launches of this registration;
            // aggregate queries return one row even when no history exists.
            string sql = @"
                SELECT  min(launch_time_utc) as first_access_time_utc, max(exit_time_utc) as last_access_time_utc
                FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormLaunchHistory
                WHERE scorm_registration_id = @scorm_registration_id AND
                engine_tenant_id = @engine_tenant_id
            ";
            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length != 0)
            {
                rs.FirstAccessDateUTC = rows[0].GetTrueNullableDateTime("first_access_time_utc");
                rs.LastAccessDateUTC = rows[0].GetTrueNullableDateTime("last_access_time_utc");
            }

            sql = @"
                SELECT  min(exit_time_utc) as complete_time_utc
                FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormLaunchHistory
                WHERE scorm_registration_id = @scorm_registration_id AND
                completion = @completion AND
                engine_tenant_id = @engine_tenant_id
            ";
            // The @completion parameter is added only after the first query has run, so the first
            // query's list holds just the two ids.
            spParams.Add(new EngineSPParam("@completion", "complete"));
            rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            if (rows.Length != 0)
            {
                rs.CompletedDateUTC = rows[0].GetTrueNullableDateTime("complete_time_utc");
            }
        }

        /// <summary>
        /// Looks up the satisfied status of the global objective that the root's primary objective
        /// reads through its objective map. Only maps with read_satisfied_status set and global
        /// rows with known progress count; the first row decides.
        /// </summary>
        private Success GetGlobalObjectiveSuccessStatus(string rootObjectId, string scormRegistrationId, IDataHelper dh, ExternalConfiguration externalConfig)
        {
            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // Joins the registration's global objectives to objective maps by target id, then to
            // the root object's primary sequencing objective, so unrelated global objectives are
            // excluded.
            var sql = string.Format(@"
                SELECT
                    g.objective_satisfied_status AS satisfied_status
                FROM
                    {0}ScormRegistrationGlobalObj g
                INNER JOIN
                    {0}ScormObjectSeqObjectiveMap m ON
                        m.target_objective_id = g.objective_identifier AND
                        m.engine_tenant_id = g.engine_tenant_id
                INNER JOIN
                    {0}ScormObjectSeqObjective o ON
                        m.scorm_object_id = o.scorm_object_id AND
                        m.scorm_object_seq_objective_id = o.scorm_object_seq_objective_id AND
                        m.engine_tenant_id = o.engine_tenant_id
                WHERE
                    o.scorm_object_id = @scorm_object_id AND
                    o.primary_objective = 1 AND
                    m.read_satisfied_status = 1 AND
                    g.scorm_registration_id = @scorm_registration_id AND
                    g.objective_progress_status = 1 AND
                    g.engine_tenant_id = @engine_tenant_id
            ", schemaPrefix);

            var spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@scorm_object_id", rootObjectId));
            spParams.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            //we haven't run globally yet so the status is unknown
            if (rows.Length == 0 || rows[0].IsNull("satisfied_status"))
            {
                // No row, or a null status, means the global objective has not been written yet,
                // so the result is UNKNOWN rather than FAILED.
                return Success.UNKNOWN;
            }

            var satisfied = rows[0].GetBoolean("satisfied_status");

            if (satisfied)
            {
                return Success.PASSED;
            }
            else
            {
                return Success.FAILED;
            }
        }

        /// <summary>
        /// Returns the global objective measure read by the root's primary objective, with that
        /// objective's satisfied-by-measure flag and minimum measure. When nothing is found the
        /// measure is double.MinValue, the minimum is 0 and satisfied-by-measure is false.
        /// </summary>
        private GlobalObjectiveMeasureInfo GetGlobalObjectiveScore(string rootObjectId, string scormRegistrationId, IDataHelper dh, ExternalConfiguration externalConfig)
        {
            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // Same join as the success lookup, but limited to maps that read the normalised
            // measure and to global rows whose measure status is set.
            var sql = string.Format(@"
                SELECT
                    g.objective_normalized_measure  AS global_obj_measure,
                    o.satisfied_by_measure          AS satisfied_by_measure,
                    o.min_normalized_measure        AS min_normalized_measure
                FROM
                    {0}ScormRegistrationGlobalObj g
                INNER JOIN
                    {0}ScormObjectSeqObjectiveMap m ON
                        m.target_objective_id = g.objective_identifier AND
                        m.engine_tenant_id = g.engine_tenant_id
                INNER JOIN {0}ScormObjectSeqObjective o ON
                        m.scorm_object_id = o.scorm_object_id AND
                        m.scorm_object_seq_objective_id = o.scorm_object_seq_objective_id AND
                        m.engine_tenant_id = o.engine_tenant_id
                WHERE
                    o.scorm_object_id = @scorm_object_id AND
                    o.primary_objective = 1 AND
                    m.read_normalized_measure = 1 AND
                    g.scorm_registration_id = @scorm_registration_id AND
                    g.objective_measure_status = 1 AND
                    g.engine_tenant_id = @engine_tenant_id
            ", schemaPrefix);

            GlobalObjectiveMeasureInfo measureInfo = new GlobalObjectiveMeasureInfo();
            var spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@scorm_object_id", rootObjectId));
            spParams.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            //we haven't run globally yet so set as false
            if (rows.Length == 0 || rows[0].IsNull("global_obj_measure"))
            {
                // The sentinel values ensure callers neither mark the score known nor apply the
                // measure threshold.
                measureInfo.normalizedMeasure = double.MinValue;
                measureInfo.minNormalizedMeasure = 0;
                measureInfo.satisfiedByMeasure = false;
            }
            else
            {
                measureInfo.normalizedMeasure = rows[0].GetDouble("global_obj_measure");
                measureInfo.minNormalizedMeasure = rows[0].GetDouble("min_normalized_measure");
                measureInfo.satisfiedByMeasure = rows[0].GetBoolean("satisfied_by_measure");
            }

            return measureInfo;
        }

        /// <summary>
        /// Plain value holder for one global objective measure lookup; double.MinValue in
        /// normalizedMeasure means no measure was found.
        /// </summary>
        private struct GlobalObjectiveMeasureInfo
        {
            public double normalizedMeasure;
            public bool satisfiedByMeasure;
            public double minNormalizedMeasure;
        }


        /// <summary>
        /// Finds one AICC session by id, returning null when none exists and throwing when more
        /// than one matches.
        /// </summary>
        public virtual AiccSession GetAiccSession(string aiccSessionId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();
            
            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            // Ids longer than 36 characters (the length of a hyphenated GUID string) or containing
            // "~" are matched against the legacy column as plain text; others are bound as a GUID
            // against aicc_session_id.
            bool sessionIdIsLegacyEncoded = aiccSessionId.Length > 36 || aiccSessionId.Contains("~");
            string paramName;
            SPParam pSpParam;
            if (sessionIdIsLegacyEncoded)
            {
                paramName = "legacy_aicc_session_id";
                pSpParam = new EngineSPParam("@" + paramName, aiccSessionId);
            }
            else
            {
                paramName = "aicc_session_id";
                // The GUID parameter is made with CreateNameConflictSPParam and SPParamType.GUID
                // rather than EngineSPParam.
                pSpParam = SPParam.CreateNameConflictSPParam("@" + paramName, aiccSessionId, SPParamType.GUID);
            }

            spParams.Add(pSpParam);

            // The column name placed into the SQL is one of the two fixed names chosen above,
            // never the caller's input.
            string sql = @"
                SELECT *
                  FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormAiccSession
                  WHERE " + paramName + " = @" + paramName + @"
                    AND engine_tenant_id = @engine_tenant_id
            ";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            if (rows.Length == 0)
            {
                return null;
            }
            
            if (rows.Length > 1)
            {
                throw new ScormContentPlayerApplicationException("Expected 1 AiccSession with " + pSpParam + 
                    " but found " + rows.Length + ".");
            }

            // The mapper returns an array; with exactly one row its first element is the session.
            return (new RegistrationMapper()).MapToScormAiccSession(rows)[0];
        }

        #endregion Retrieve Registration Logic

        #region TinCan/XAPI related logic

        /*****************************************************\
         * Begin Methods For Dealing With TinCan (AKA XAPI) IDs
        \*****************************************************/

        private static string GetTcRegCacheKey(string scormRegistrationId)
        {
            // Key for caching a scorm registration id's TinCan registration id; "r1" gives
            // "r1_tcreg".
            return scormRegistrationId + "_tcreg";
        }

        private static string GetTcRegToExtRegCacheKey(string tinCanRegId)
        {
            // Key for the reverse mapping from a TinCan registration id to its external
            // registration id; "t1" gives "t1_extReg".
            return tinCanRegId + "_extReg";
        }

        /// <summary>
        /// Resolves the scorm registration id, looks up the TinCan id, and records the reverse
        /// mapping so a later GetExtRegistrationIdFromTinCanRegId in the same request needs no
        /// query.
        /// </summary>
        public string GetTinCanRegistrationId(ExternalRegistrationId externalRegistration, ExternalConfiguration externalConfig)
        {         
            string scormRegistrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalRegistration, externalConfig);

            string tinCanRegId = GetTinCanRegistrationId(scormRegistrationId, externalConfig);

            // Add this entry to the cache, but it does not need to be flushed because the MappingExemption never changes caches
            var cacheInstance = RequestCache.GetCache();
            // The reverse entry is written only when absent, so an existing mapping is never
            // replaced.
            string tcRegToExtRegCacheKey = GetTcRegToExtRegCacheKey(tinCanRegId);
            if (cacheInstance[tcRegToExtRegCacheKey] == null)
            {
                cacheInstance[tcRegToExtRegCacheKey] = new CacheEntry<ExternalRegistrationId>(externalRegistration);
            }

            return tinCanRegId;
        }

        /// <summary>
        /// Returns the TinCan registration id as a UUID string, or null when the registration has
        /// no TinCan row. Found ids are cached per request; a null result is not cached, so it is
        /// looked up again next time.
        /// </summary>
        public string GetTinCanRegistrationId(string scormRegistrationId, ExternalConfiguration externalConfig)
        {            
            var cacheInstance = RequestCache.GetCache();
            string tcRegCacheKey = GetTcRegCacheKey(scormRegistrationId);
            // The cache stores the plain string under the "_tcreg" key, and
            // GetExtRegistrationIdFromTinCanRegId can fill the same key.
            string toReturn = (string)cacheInstance[tcRegCacheKey];

            if (toReturn == null)
            {
                IDataHelper dh = externalConfig.CreateDataHelper();

                ArrayList spParams = new ArrayList();
                SPParam regIdParam = new EngineSPParam("@scorm_registration_id", scormRegistrationId);
                spParams.Add(regIdParam);
                spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                string sql = @"
                SELECT tincan_registration_id FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"TinCanRegistration
                WHERE scorm_registration_id = @scorm_registration_id
                  AND engine_tenant_id = @engine_tenant_id
            ";

                DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

                // No TinCan row returns null straight away, before anything is cached.
                if (rows.Length == 0)
                {
                    return null;
                }

                if (rows.Length > 1)
                {
                    throw new ScormContentPlayerApplicationException("Multiple tin can registrations found for " + regIdParam);
                }

                // The binary column is converted to a UUID string, which is the form cached and
                // returned.
                toReturn = EncryptUtils.ConvertDataToUuidString(rows[0].GetBytes("tincan_registration_id"));
                cacheInstance[tcRegCacheKey] = toReturn;
            }

            return toReturn;
        }

        /// <summary>
        /// Maps a TinCan registration id back to the integration's external registration id, using
        /// the per-request cache first. Both found and not-found results are cached.
        /// </summary>
        public ExternalRegistrationId GetExtRegistrationIdFromTinCanRegId(
            string tinCanRegId, ExternalConfiguration externalConfig)
        {
            var cacheInstance = RequestCache.GetCache();

            string tcRegToExtRegCacheKey = GetTcRegToExtRegCacheKey(tinCanRegId);
            // Entries are wrapped in CacheEntry so a looked-up-but-missing result (Entry null) can
            // be told apart from no cache entry at all.
            var cacheEntry = (CacheEntry<ExternalRegistrationId>)cacheInstance[tcRegToExtRegCacheKey];
            ExternalRegistrationId toReturn = null;

            if (cacheEntry != null)
            {
                toReturn = cacheEntry.Entry;
            }
            else
            {
                IDataHelper dh = externalConfig.CreateDataHelper();

                string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
                // The integration's external id object supplies its own column list, prefixed with
                // the "sr" alias, so the query returns exactly the columns ParseFromDictionary
                // needs.
                string regIdColumnList = Integration.Implementation.GetExternalRegistrationIdObject().BuildColumnNames("sr");

                string sql = string.Format(@"
                SELECT " + regIdColumnList + ", sr.scorm_registration_id" + @"
                FROM
                    {0}ScormRegistration sr
                INNER JOIN {0}TinCanRegistration tcr ON
                        tcr.scorm_registration_id = sr.scorm_registration_id AND
                        tcr.engine_tenant_id = sr.engine_tenant_id
                WHERE
                    tcr.tincan_registration_id = @tincan_registration_id AND
                    sr.engine_tenant_id = @engine_tenant_id
                ", schemaPrefix);

                ArrayList spParams = new ArrayList();
                SPParam tcRegIdParam = new EngineSPParam("@tincan_registration_id", tinCanRegId);
                spParams.Add(tcRegIdParam);
                spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

                // More than one scorm registration for the same TinCan id in a tenant is an error;
                // zero leaves toReturn null.
                if (rows.Length > 1)
                {
                    throw new ScormContentPlayerApplicationException("Multiple Scorm Registrations found for " + tcRegIdParam);
                }

                if (rows.Length == 1)
                {
                    ExternalRegistrationId erId = Integration.Implementation.GetExternalRegistrationIdObject();
                    IDictionary<string, object> rowDictionary = rows[0].ToIDictionary();
                    // The external id parses itself from the row's column dictionary; the
                    // scorm_registration_id column is selected too, so the inverse cache entry can
                    // be filled.
                    erId.ParseFromDictionary(rowDictionary, true);
                    toReturn = erId;

                    // Add the inverse cache entries, because they are nice
                    cacheInstance[GetTcRegCacheKey(rows[0].GetString("scorm_registration_id"))] = tinCanRegId;
                }

                // Stored even when toReturn is null, so repeated lookups for an unknown TinCan id
                // in the same request skip the query.
                cacheInstance[tcRegToExtRegCacheKey] = new CacheEntry<ExternalRegistrationId>(toReturn);
            }

            return toReturn;
        }

        public string GetTinCanActivityId(string scormPackageId, ExternalConfiguration externalConfig)
        {
            var cacheInstance = RequestCache.GetCache();
            // Key built as package id plus "tcActivityId", so "p1" gives "p1tcActivityId"; a
            // missing activity returns null and is not cached.
            string tcActivityCacheKey = scormPackageId + "tcActivityId";
            string toReturn = (string)cacheInstance[tcActivityCacheKey];

            if (toReturn == null)
            {
                IDataHelper dh = externalConfig.CreateDataHelper();

                ArrayList spParams = new ArrayList();
                SPParam regIdParam = new EngineSPParam("@scorm_package_id", scormPackageId);
                spParams.Add(regIdParam);
                spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                string sql = @"
                SELECT tincan_activity_id FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"TinCanPackage
                WHERE scorm_package_id = @scorm_package_id
                  AND engine_tenant_id = @engine_tenant_id
            ";

                DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

                if (rows.Length == 0)
                {
                    return null;
                }

                if (rows.Length > 1)
                {
                    throw new ScormContentPlayerApplicationException("Multiple tin can activities found for " + regIdParam);
                }

                toReturn = rows[0].GetString("tincan_activity_id");
                cacheInstance[tcActivityCacheKey] = toReturn;
            }

            return toReturn;
        }

        /// <summary>
        /// Reads one token row by hex id from the named table and returns null when no row exists
        /// or its expiry is before the current UTC time. Only the first row is used if several
        /// match.
        /// </summary>
        private DbRow TinCanGetToken(string tableName, string tokenId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            ArrayList spParams = new ArrayList();
            // The hex token id is turned into bytes and bound as BINARY. This parameter name has
            // no "@" prefix while the SQL uses @token_id; the data helper's SPParam handling
            // decides how they match.
            spParams.Add(new SPParam("token_id", EncryptUtils.ConvertHexStringToData(tokenId), SPParamType.BINARY));
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            // The table name is appended directly to the schema prefix; the two callers pass fixed
            // table names.
            string sql = @"
                SELECT * FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + tableName + @"
                WHERE token_id = @token_id
                  AND engine_tenant_id = @engine_tenant_id
            ";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            if (rows.Length == 0)
            {
                return null;
            }

            DbRow row = rows[0];
            // Expiry is compared with DateTime.UtcNow, so the stored expiry is read as UTC; a
            // token expiring exactly now is still returned.
            if (row.GetDateTime("expiry").CompareTo(DateTime.UtcNow) < 0)
            {
                return null;
            }

            return row;
        }

        /// <summary>
        /// Builds a LaunchToken from a live token row, parsing the stored external registration id
        /// and configuration from their Latin-charset encoding. When the configured update life is
        /// positive, the stored expiry is pushed forward.
        /// </summary>
        public LaunchToken TinCanGetLaunchToken(string tokenId, ExternalConfiguration externalConfig)
        {
            DbRow row = TinCanGetToken("TinCanLaunchToken", tokenId, externalConfig);
            if (row == null)
            {
                return null;
            }

            LaunchToken toReturn = new LaunchToken();
            toReturn.TokenId = tokenId;
            // The returned Expiry is the value read before any extension below.
            toReturn.Expiry = row.GetDateTime("expiry");

            ExternalRegistrationId erId = Integration.Implementation.GetExternalRegistrationIdObject();
            erId.ParseFromString(CommonFunctions.DecodeFromLatinCharSet(row.GetString("external_registration_id")), true, false);
            toReturn.ExternalRegistrationId = erId;
            ExternalConfiguration extConfig = Integration.Implementation.GetExternalConfigurationObject();
            // A null external_configuration column falls back to an empty string before parsing.
            extConfig.ParseFromString(
                CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("external_configuration", "")), true, false);
            toReturn.ExternalConfiguration = extConfig;
            
            // Used to unexpire launch tokens after reasonable intervals, implementation in this loop always has to ensure
            // expiration date is updated atomically only if expiration date is earlier than update date
            if (externalConfig.Settings.XapiLaunchTokenUpdateLifeInSeconds > 0)
            {
                // The extension sets expiry to now plus the configured seconds, with a life of 600
                // giving ten minutes from now. The WHERE clause allows the update only when the
                // stored expiry is earlier, so a later expiry is never shortened.
                IDataHelper dh = externalConfig.CreateDataHelper();

                ArrayList spParams = new ArrayList();
                spParams.Add(
                    new EngineSPParam("@token_id", EncryptUtils.ConvertHexStringToData(tokenId)));
                spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
                // update_dt is written with local DateTime.Now while expiry uses UTC.
                spParams.Add(new EngineSPParam("@update_dt", DateTime.Now));
                spParams.Add(new EngineSPParam("@expiry",
                    DateTime.UtcNow.AddSeconds(externalConfig.Settings.XapiLaunchTokenUpdateLifeInSeconds)));

                string sql = @"
                UPDATE " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"TinCanLaunchToken
                SET expiry = @expiry, update_dt = @update_dt
                WHERE token_id = @token_id
                  AND engine_tenant_id = @engine_tenant_id
                  AND expiry < @expiry
                ";

                dh.ExecuteSQLNonQuery(sql, spParams);
            }

            return toReturn;
        }

        /// <summary>
        /// Builds a ContentToken from a live token row. For preview tokens external_id is parsed as
        /// a package id and the registration id is left as an empty object; otherwise external_id
        /// is parsed as a registration id.
        /// </summary>
        public ContentToken TinCanGetContentToken(string tokenId, ExternalConfiguration externalConfig)
        {
            DbRow row = TinCanGetToken("TinCanContentToken", tokenId, externalConfig);
            if (row == null)
            {
                return null;
            }

            ContentToken toReturn = new ContentToken();
            toReturn.TokenId = tokenId;
            toReturn.Expiry = row.GetDateTime("expiry");
            toReturn.PreviewToken = row.GetBoolean("preview_token");

            if (toReturn.PreviewToken)
            {
                ExternalPackageId pkgId = Integration.Implementation.GetExternalPackageIdObject();
                pkgId.ParseFromString(CommonFunctions.DecodeFromLatinCharSet(row.GetString("external_id")), true, false);
                toReturn.ExternalPackageId = pkgId;
                toReturn.ExternalRegistrationId = Integration.Implementation.GetExternalRegistrationIdObject();
            }
            else
            {
                ExternalRegistrationId regId = Integration.Implementation.GetExternalRegistrationIdObject();
                regId.ParseFromString(CommonFunctions.DecodeFromLatinCharSet(row.GetString("external_id")), true, false);
                toReturn.ExternalRegistrationId = regId;
            }

            ExternalConfiguration extConfig = Integration.Implementation.GetExternalConfigurationObject();
            // Unlike the launch token, no fallback string is supplied for a null
            // external_configuration here.
            extConfig.ParseFromString(
                CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("external_configuration")), true, false);
            toReturn.ExternalConfiguration = extConfig;

            return toReturn;
        }

        /// <summary>
        /// Returns up to count external registration ids whose converted_to_tincan flag is 0 and
        /// whose package is neither TinCan nor cmi5.
        /// </summary>
        public List<ExternalRegistrationId> GetUnconvertedScormRegistrationRows(int count, ExternalConfiguration externalConfig)
        {
            IDataHelper dh = externalConfig.CreateDataHelper();
            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            string regIdColumnList = Integration.Implementation.GetExternalRegistrationIdObject().BuildColumnNames("r");
            // The two excluded standards are placed into the SQL as the integer values of their
            // enum members.
            string xapiStanardId = ((int)LearningStandardValue.TINCAN).ToString();
            string cmi5StanardId = ((int)LearningStandardValue.CMI5).ToString();

            string sql = string.Format(@"
                SELECT
                    {1}
                FROM
                    {0}ScormRegistration r
                INNER JOIN
                    {0}ScormPackage p ON
                        p.scorm_package_id = r.scorm_package_id AND
                        p.engine_tenant_id = r.engine_tenant_id
                WHERE
                    r.converted_to_tincan = 0 AND
                    p.learning_standard_id <> {2} AND
                    p.learning_standard_id <> {3} AND
                    r.engine_tenant_id = @engine_tenant_id
            ",
            schemaPrefix, regIdColumnList, xapiStanardId, cmi5StanardId);

            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            // count and 1 are handed to the data helper with the query; an empty result gives an
            // empty list.
            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams, count, 1);

            List<ExternalRegistrationId> toReturn = new List<ExternalRegistrationId>();
            foreach (DbRow row in rows)
            {
                ExternalRegistrationId toAdd = Integration.Implementation.GetExternalRegistrationIdObject();
                toAdd.ParseFromDictionary((row.ToIDictionary()), true);
                toReturn.Add(toAdd);
            }
            return toReturn;
        }

        /// <summary>
        /// Asks for a single unconverted row and reports whether any exists.
        /// </summary>
        public bool ScormRegsNeedConversion(ExternalConfiguration externalConfig)
        {
            return (GetUnconvertedScormRegistrationRows(1, externalConfig)).Count > 0;
        }

        /// <summary>
        /// Returns those input statements that are voided. Ids targeted by voiding statements
        /// within the input are collected first; the remaining statement ids are then checked
        /// against the stored target-statements table, and the input is filtered by the combined id
        /// set.
        /// </summary>
        public IList<Statement> FilterVoidedStatements(ExternalConfiguration externalConfig,
            IList<Statement> potentiallyVoidedStatements)
        {
            IList<string> voidedStatementIds = new List<string>();

            // parse into statement target info
            foreach (Statement statement in potentiallyVoidedStatements)
            {
                // Statements that yield no targeting info are skipped; each targeted id is added
                // once.
                StatementTargetingInfo info = StatementTargetingInfo.LoadFromStatement(statement);
                if (info != null && info.IsVoiding && !voidedStatementIds.Contains(info.TargetedStatementId))
                {
                    voidedStatementIds.Add(info.TargetedStatementId);
                }
            }

            string tableName = ConfigurationManager.GetBaseSettings().SchemaPrefix +
                               TinCanConstants.TARGET_STATEMENTS_TABLE;

            ArrayList sqlParams = new ArrayList();

            StringBuilder sqlIdInClause = new StringBuilder();

            const string querySql = @"
                SELECT target_id
                FROM {0}
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    target_id IN ({1}) AND
                    is_voiding = @p_true
            ";

            // Only statements not already known to be voided from the input are sent to the
            // database.
            List<string> uncheckedStatementIds = new List<string>();
            foreach (Statement potentiallyVoidedStatement in potentiallyVoidedStatements)
            {
                if (!voidedStatementIds.Contains(potentiallyVoidedStatement.Id))
                {
                    uncheckedStatementIds.Add(potentiallyVoidedStatement.Id);
                }
            }

            if (uncheckedStatementIds.Count > 0)
            {
                // One numbered parameter per id builds the IN list: three ids give
                // "@id_0,@id_1,@id_2", and each value is bound as BINARY.
                for (int i = 0; i < uncheckedStatementIds.Count; i++)
                {
                    string sqlIdParam = "@id_" + i;
                    sqlIdInClause.Append((i == 0 ? "" : ",") + sqlIdParam);
                    sqlParams.Add(new SPParam(sqlIdParam, uncheckedStatementIds[i], SPParamType.BINARY));
                }

                var dh = externalConfig.CreateDataHelper();

                // This tenant parameter is named without "@", and @p_true binds a BIT true so only
                // voiding rows are matched.
                sqlParams.Add(new EngineSPParam("engine_tenant_id", externalConfig.EngineTenant.Id));
                sqlParams.Add(new SPParam("@p_true", true, SPParamType.BIT));
                
                // The table name and the generated parameter list are placed into the constant SQL
                // with string.Format.
                DbRow[] rows = dh.ExecuteSQLReturnDbRows(string.Format(querySql, tableName, sqlIdInClause),
                    sqlParams);
                foreach (DbRow row in rows)
                {
                    voidedStatementIds.Add(row.GetUuidString("target_id"));
                }
            }

            IList<Statement> toReturn = new List<Statement>();

            // go through again applying our voided statement id list
            if (voidedStatementIds.Count > 0)
            {
                // Input order is kept, and a statement appears once per occurrence in the input;
                // no voided ids gives an empty list.
                foreach (Statement statement in potentiallyVoidedStatements)
                {
                    if (voidedStatementIds.Contains(statement.Id))
                    {
                        toReturn.Add(statement);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Returns the external package ids of every package in the tenant whose TinCan activity id
        /// matches; several packages can share one activity id.
        /// </summary>
        public IList<ExternalPackageId> GetExternalPackageIdsFromTinCanActivityId(
            string activityId, ExternalConfiguration externalConfig)
        {
            DataHelperFactory dataHelperFactory = externalConfig.DataHelperFactory;

            // Determine columns to select
            ExternalPackageId erId = Integration.Implementation.GetExternalPackageIdObject();
            // The "scorm" alias matches the package table alias in the SQL below, so the id
            // object's own columns are selected.
            string columns = erId.BuildColumnNames("scorm");

            // build SQL
            string sql = string.Format(@"
                SELECT
                    {0}
                FROM
                    {1}ScormPackage scorm
                INNER JOIN
                    {1}TinCanPackage xapi ON
                        scorm.scorm_package_id = xapi.scorm_package_id AND
                        scorm.engine_tenant_id = xapi.engine_tenant_id
                WHERE
                    xapi.tincan_activity_id = @tincan_activity_id AND
                    xapi.engine_tenant_id = @engine_tenant_id
            ", columns, dataHelperFactory.SchemaPrefix);

            // build sql params
            ArrayList sqlParams = new ArrayList();
            sqlParams.Add(new EngineSPParam("@tincan_activity_id", activityId));
            sqlParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            // execute sql
            DbRow[] rows = dataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, sqlParams);

            // parse into ExternalPackageIds
            List<ExternalPackageId> toReturn = new List<ExternalPackageId>(rows.Length);
            // A new id object is created for each row so the list entries are independent.
            foreach (DbRow row in rows)
            {
                erId = Integration.Implementation.GetExternalPackageIdObject();
                erId.ParseFromDictionary(row.ToIDictionary());
                toReturn.Add(erId);
            }
            return toReturn;
        }

        /// <summary>
        /// Returns the item identifier of the root learning object of a cmi5 package, or null when
        /// the package is missing, is not cmi5, or has no root object.
        /// </summary>
        public string GetCmi5ActivityId(string scormPackageId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            ArrayList spParams = new ArrayList();
            SPParam pkgIdParam = new EngineSPParam("@scorm_package_id", scormPackageId);
            spParams.Add(pkgIdParam);
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            spParams.Add(new EngineSPParam("@learning_standard_id", LearningStandardValue.CMI5));

            // The LEFT JOIN with h.parent_scorm_object_id IS NULL keeps only objects with no
            // parent, which is the root; two roots raise an exception.
            string sql = string.Format(@"
                SELECT
                    item_identifier
                FROM
                    {0}ScormObjectIdentifiers i
                INNER JOIN {0}ScormObject o ON
                    i.scorm_object_id = o.scorm_object_id AND
                    i.engine_tenant_id = o.engine_tenant_id
                LEFT JOIN {0}ScormObjectHierarchy h ON
                    o.scorm_object_id = h.child_scorm_object_id AND
                    o.engine_tenant_id = h.engine_tenant_id
                INNER JOIN {0}ScormPackage p ON
                    o.scorm_package_id = p.scorm_package_id AND
                    o.engine_tenant_id = p.engine_tenant_id
                WHERE
                    p.engine_tenant_id = @engine_tenant_id AND
                    p.scorm_package_id = @scorm_package_id AND
                    p.learning_standard_id = @learning_standard_id AND
                    h.parent_scorm_object_id IS NULL
            ", ConfigurationManager.GetBaseSettings().SchemaPrefix);

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length == 0)
            {
                return null;
            }

            if (rows.Length > 1)
            {
                throw new ScormContentPlayerApplicationException(
                    "Multiple item identifiers found for " + pkgIdParam);
            }

            return rows[0].GetString("item_identifier");
        }

        /// <summary>
        /// Looks up one cmi5 session by its id; null when absent, exception when several match. No
        /// external registration id is passed to Session.
        /// </summary>
        public Session GetCmi5Session(string sessionId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            spParams.Add(new EngineSPParam("@cmi5_session_id", sessionId));
            string sql = string.Format(@"
                SELECT {0}
                  FROM {1}Cmi5Session
                  WHERE cmi5_session_id = @cmi5_session_id
                    AND engine_tenant_id = @engine_tenant_id
            ", Cmi5SessionColumns(), schemaPrefix);

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length == 0)
            {
                return null;
            }

            if (rows.Length > 1)
            {
                throw new ScormContentPlayerApplicationException(
                    "Expected 1 Cmi5Session with cmi5_session_id = " + sessionId + " but found " + rows.Length + ".");
            }

            DbRow row = rows[0];

            return new Session(row, null, externalConfig);
        }

        /// <summary>
        /// Finds the cmi5 session tied to a launch token and builds it with the token's external
        /// registration id.
        /// </summary>
        public Session GetCmi5Session(LaunchToken launchToken, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            spParams.Add(new EngineSPParam("@launch_token_id", launchToken.TokenId));
            string sql = string.Format(@"
                SELECT {0}
                  FROM {1}Cmi5Session
                  WHERE launch_token_id = @launch_token_id
                    AND engine_tenant_id = @engine_tenant_id
            ", Cmi5SessionColumns(), schemaPrefix);

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length == 0)
            {
                return null;
            }

            if (rows.Length > 1)
            {
                throw new ScormContentPlayerApplicationException(
                    "Expected 1 Cmi5Session with launch_token_id = " + launchToken.TokenId + " but found " + rows.Length + ".");
            }

            DbRow row = rows[0];

            return new Session(row, launchToken.ExternalRegistrationId, externalConfig);
        }

        /// <summary>
        /// Finds the single cmi5 session of a registration, converting the external id to the scorm
        /// registration id for the query.
        /// </summary>
        public Session GetCmi5Session(ExternalRegistrationId externalRegistrationid, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            string registrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalRegistrationid, externalConfig);

            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            spParams.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            string sql = string.Format(@"
                SELECT {0}
                  FROM {1}Cmi5Session
                  WHERE scorm_registration_id = @scorm_registration_id
                    AND engine_tenant_id = @engine_tenant_id
            ", Cmi5SessionColumns(), schemaPrefix);

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length == 0)
            {
                return null;
            }

            if (rows.Length > 1)
            {
                throw new ScormContentPlayerApplicationException(
                    "Expected 1 Cmi5Session with cmi5 registration id = " + registrationId + " but found " + rows.Length + ".");
            }

            DbRow row = rows[0];

            return new Session(row, externalRegistrationid, externalConfig);
        }

        /// <summary>
        /// Fixed column list shared by the three GetCmi5Session queries; the last name has no
        /// trailing comma so the list fits directly after SELECT.
        /// </summary>
        private string Cmi5SessionColumns()
        {
            string columns = "";
            columns += "cmi5_session_id,";
            columns += "scorm_registration_id,";
            columns += "scorm_object_id,";
            columns += "create_time,";
            columns += "last_request_time,";
            columns += "launch_mode,";
            columns += "launch_token_id,";
            columns += "launch_token_fetched,";
            columns += "is_launched,";
            columns += "is_initialized,";
            columns += "is_terminated,";
            columns += "is_failed,";
            columns += "time_reported,";
            columns += "launch_history_id";
            return columns;
        }

        /// <summary>
        /// Loads the per-registration settings of one cmi5 AU, returning null when no row exists
        /// and throwing for several.
        /// </summary>
        public Cmi5RegistrationToAu GetCmi5RegistrationToAu(ExternalRegistrationId reg, string scormObjectId, ExternalConfiguration externalConfig)
        {
            ArrayList spParams = new ArrayList();

            var dh = externalConfig.CreateDataHelper();

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            String registrationId = reg.GetScormRegistrationId(externalConfig);

            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            spParams.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            spParams.Add(new EngineSPParam("@scorm_object_id", scormObjectId));
            string sql = @"
                SELECT
                    launch_parameters,
                    move_on,
                    mastery_score,
                    is_satisfied
                  FROM " + schemaPrefix + @"Cmi5RegistrationToAu
                  WHERE scorm_registration_id = @scorm_registration_id
                    AND scorm_object_id = @scorm_object_id
                    AND engine_tenant_id = @engine_tenant_id
            ";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length == 0)
            {
                return null;
            }
            if (rows.Length > 1)
            {
                throw new ScormContentPlayerApplicationException(
                    "Expected 1 Cmi5RegistrationToAu with scorm_registration_id = " + registrationId + " and scorm_object_id = " + scormObjectId + " but found " + rows.Length + ".");
            }
            DbRow row = rows[0];

            // move_on is read with GetString, while launch parameters and mastery score use the
            // nullable readers.
            return new Cmi5RegistrationToAu(reg, scormObjectId, externalConfig)
            {
                LaunchParameters = row.GetNullableString("launch_parameters"),
                MoveOn = new MoveOn(row.GetString("move_on")),
                MasteryScore = row.GetNullableDouble("mastery_score"),
                Satisfied = row.GetBoolean("is_satisfied"),
            };
        }

        /// <summary>
        /// Loads the launch data of one cmi5 AU; a caller may pass its own data helper, otherwise
        /// one is created from the configuration.
        /// </summary>
        public LaunchData GetCmi5AuLaunchData(string scormObjectId, ExternalConfiguration externalConfig, IDataHelper dh)
        {
            if (dh == null)
            {
                dh = externalConfig.CreateDataHelper();
            }

            string schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            spParams.Add(new EngineSPParam("@scorm_object_id", scormObjectId));

            string sql = @"
                SELECT
                    scorm_object_id,
                    launch_method,
                    launch_parameters,
                    move_on,
                    mastery_score,
                    entitlement_key
                  FROM " + schemaPrefix + @"Cmi5AuLaunchData
                  WHERE scorm_object_id = @scorm_object_id
                    AND engine_tenant_id = @engine_tenant_id
            ";

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);
            if (rows.Length == 0)
            {
                return null;
            }
            if (rows.Length > 1)
            {
                throw new ScormContentPlayerApplicationException(
                    "Expected 1 Cmi5AuLaunchData with scorm_object_id = " + scormObjectId + " but found " + rows.Length + ".");
            }
            DbRow row = rows[0];

            LaunchData data = new LaunchData(row.GetString("scorm_object_id"), externalConfig)
            {
                LaunchMethod = new LaunchMethod(row.GetString("launch_method")),
                LaunchParameters = row.GetNullableString("launch_parameters"),
                MoveOn = new MoveOn(row.GetString("move_on")),
            };

            // GetNullableDouble gives double.MinValue for a null column, in which case
            // MasteryScore is left unset.
            double score = row.GetNullableDouble("mastery_score");
            if (score != double.MinValue)
            {
                data.MasteryScore = new NullableDouble(score);
            }

            // The entitlement key is built from the nullable column with null as its second
            // argument.
            data.EntitlementKey = new EntitlementKey(row.GetNullableString("entitlement_key"), null);

            return data;
        }

        /// <summary>
        /// Maps each SCO-type object of the package to a small dictionary holding its launch
        /// method, keyed by item identifier.
        /// </summary>
        public Dictionary<string, object> GetAllCmi5AuLaunchData(string pkgId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();

            ArrayList spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@scorm_package_id", pkgId));
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            // Only objects of the SCO type are included, and the LEFT JOIN keeps SCOs that have no
            // Cmi5AuLaunchData row.
            spParams.Add(new EngineSPParam("@scorm_object_type_id", ScormTypeValue.SCO));
            string sql = string.Format(@"
                SELECT
                    item_identifier,
                    launch_method
                FROM
                    {0}ScormObjectIdentifiers i
                INNER JOIN {0}ScormObject o ON
                    i.scorm_object_id = o.scorm_object_id AND
                    i.engine_tenant_id = o.engine_tenant_id
                INNER JOIN {0}ScormPackage p ON
                    o.scorm_package_id = p.scorm_package_id AND
                    o.engine_tenant_id = p.engine_tenant_id
                LEFT JOIN {0}Cmi5AuLaunchData cld ON
                    cld.scorm_object_id = i.scorm_object_id AND
                    cld.engine_tenant_id = i.engine_tenant_id 
                WHERE
                    p.engine_tenant_id = @engine_tenant_id AND
                    p.scorm_package_id = @scorm_package_id AND
                    o.scorm_object_type_id = @scorm_object_type_id
            ", ConfigurationManager.GetBaseSettings().SchemaPrefix);

            DbRow[] rows = dh.ExecuteSQLReturnDbRows(sql, spParams);

            Dictionary<string, object> toReturn = new Dictionary<string, object>();
            // Dictionary.Add throws if two rows share an item identifier.
            foreach (DbRow row in rows)
            {
                Dictionary<string, object> sco = new Dictionary<string, object>();
                sco.Add("launchMethod", row.GetString("launch_method"));
                toReturn.Add(row.GetString("item_identifier"), sco);
            }
            return toReturn;
        }

        #endregion
    }
}
