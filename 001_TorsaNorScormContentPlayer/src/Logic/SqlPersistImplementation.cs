/*
 * Persists SCORM, AICC, xAPI and cmi5 content to a relational database. It stores an imported
 * package's learning-object tree with its sequencing, metadata and shared-data definitions. It
 * creates registrations with their activities, objectives and buckets, applies runtime XML sent
 * back by the player, and deletes packages, registrations or a whole tenant's data. Statements are
 * mostly assembled by BuildInsertString and BuildUpdateString from lists of SPParam objects, whose
 * base names become columns and whose prefixed names become placeholders, and each runs through an
 * IDataHelper created from the ExternalConfiguration. Multi-step writes share one helper inside a
 * DataHelperTransaction and commit at the end, while system-database settings are cleared
 * afterwards, outside that transaction. Global objective values are copied between registrations
 * that share a global objective scope when their package marks objectives as global to the system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Web;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Database-backed persistence for packages, registrations and runtime data. The protected Add*
    /// helpers take the caller's IDataHelper, so they join whatever transaction the caller opened,
    /// while most public entry points create their own helper from the ExternalConfiguration and
    /// decide the transaction boundaries themselves.
    /// </summary>
    public class SqlPersistImplementation : PersistImplementation, IPersistImplementation
    {
        /// <summary>
        /// Shared by all instances; used for metadata insert failures and for cmi5 session save
        /// decisions.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (SqlPersistImplementation));

        /// <summary>
        /// UpdateRunTimeData appends the registration id to this prefix to name its DbLock, so each
        /// registration gets its own lock; registration 42 gives the name updateRunTimeData42.
        /// </summary>
        public static readonly string RUNTIME_DATA_LOCK_PREFIX = "updateRunTimeData";

        /// <summary>
        /// Reads UseGuidAsObjectId from base settings once, when the instance is built. Methods
        /// that use the property do not see a later settings change, while AddScormMetadata reads
        /// the setting afresh on every call.
        /// </summary>
        public SqlPersistImplementation()
        {
            UseGuidAsObjectId = ConfigurationManager.GetBaseSettings().UseGuidAsObjectId;
        }

        /// <summary>
        /// When true, new package, learning object, activity, registration, shared-data value and
        /// preset ids are GUID strings generated here and written explicitly. When false, the id
        /// column is left out of the INSERT and ExecuteSQLReturnIdentity reads back the value the
        /// database assigned.
        /// </summary>
        private bool UseGuidAsObjectId { get; set; }

        /// <summary>
        /// Picks the DELETE form for the delete methods. MySQL gets multi-table DELETE ... INNER
        /// JOIN statements, and every other DBMS gets DELETE ... WHERE key IN (subquery); both
        /// forms select the same rows for a given tenant and key.
        /// </summary>
        private static bool UseJoinsOnDelete(IDataHelper dh)
        {
            return dh.UnderlyingDbms.Equals(Dbms.MySql);
        }

        #region Delete Entities

        /// <summary>
        /// Used to delete a specific package.  We must delete registrations
        /// that reference that package in order to delete a package.  All
        /// references will also be deleted.
        /// 
        /// Warning - this will delete *ALL* registrations that reference
        /// this package from Engine, indiscriminately.  If you are integrating
        /// with this API, you need to ensure that calling the method that uses
        /// this method will not delete registrations from external systems that
        /// depend on Engine.
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="externalConfig"></param>
        public void DeleteScormPackage(String packageId, ExternalConfiguration externalConfig)
        {
            // One helper serves every statement below, so all of them run inside the single
            // DataHelperTransaction opened further down.
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            // Kept in a local because both the transaction body and the system-database cleanup
            // after the commit need it.
            int tenantId = externalConfig.EngineTenant.Id;

            // Every statement built in this method references both placeholders, so this one list
            // is passed to each ExecuteSQLNonQuery call unchanged.
            ArrayList idParams = new ArrayList();
            idParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            idParams.Add(new EngineSPParam("@scorm_package_id", packageId));

            // Tables keyed by scorm_activity_id. Leaf tables come before the rows they hang off:
            // interaction responses and objectives precede ScormActivityRTInteraction, and every
            // runtime table precedes ScormActivityRT. All of them must go before ScormActivity and
            // ScormRegistration, because their DELETEs locate rows by joining through those two
            // tables.
            string[] scormActivityIdChildTables = new[]
                                                      {
                                                          "ScormActivityRTComment",
                                                          "ScormActivityRTObjective",
                                                          "ScormActivityRTIntCorrectResp",
                                                          "ScormActivityRTIntObjective",
                                                          "ScormActivityRTIntLearnerResp",
                                                          "ScormActivityRTInteraction",
                                                          "ScormActivityRT",
                                                          "ScormActivityObjective",
                                                      };

            // Tables keyed by scorm_registration_id, deleted after the activity-keyed ones.
            // ScormActivity is among them, but ScormRegistration is not, since each of these
            // DELETEs still finds its rows through ScormRegistration.scorm_package_id.
            string[] scormRegIdChildTables = new[]
                                                 {
                                                     "ScormActivity",
                                                     "ScormRegistrationGlobalObj",
                                                     "ScormRegistrationSSPBucket",
                                                     "ScormLaunchHistory",
                                                     "ScormRegistrationSharedData",
                                                     "ScormRegistrationSharedDataVal",
                                                     "ScormAiccSession",
                                                     "Cmi5Session",
                                                     "Cmi5RegistrationToAu",
                                                     "TinCanRegistration"
                                                 };

            // Tables keyed by a learning-object id, found through ScormObject.scorm_package_id.
            // ScormObject itself is removed later with the package-keyed tables. Rule conditions,
            // objective maps and rollup conditions come before their parent rule or objective
            // rows.
            string[] scormObjectIdChildTables = new[]
                                                    {
                                                        "ScormObjectSeqObjectiveMap",
                                                        "ScormObjectSeqObjective",
                                                        "ScormObjectSeqRollupRuleCond",
                                                        "ScormObjectSeqRollupRule",
                                                        "ScormObjectSeqRuleCond",
                                                        "ScormObjectSeqRule",
                                                        "ScormObjectSeqData",
                                                        "ScormObjectSSPBucket",
                                                        "ScormObjectHierarchy",
                                                        "ScormObjectIdentifiers",
                                                        "ScormObjectSharedDataMap",
                                                        "Cmi5ObjectiveMap",
                                                        "Cmi5AuLaunchData",
                                                    };

            // Tables carrying scorm_package_id directly. ScormRegistration and ScormObject can
            // only be removed here, once everything reached through them is gone, and ScormPackage
            // is last because every other listed row refers to it.
            string[] packageIdChildTables = new[]
                                                {
                                                    "ScormRegistration",
                                                    "ScormMetadata",
                                                    "ScormObject",
                                                    "ScormPackageProperties",
                                                    "TinCanPackage",
                                                    "ScormPackage",
                                                };

            var useJoins = UseJoinsOnDelete(dataHelper);

            // Commit is the final statement of this block, so nothing is committed if any DELETE,
            // the dispatch cleanup or the configuration clear throws.
            using (var t = new DataHelperTransaction(dataHelper))
            {
                string sql;

                // Delete tables with a scorm_activity_id field.
                foreach (String t2 in scormActivityIdChildTables)
                {
                    // For t2 = ScormActivityRT with an empty schema prefix, the join form removes
                    // each ScormActivityRT row whose activity belongs to a registration of
                    // @scorm_package_id within the tenant. The subquery form in the else branch
                    // selects the same activity ids.
                    if (useJoins)
                    {
                        sql = String.Format(@"
                            DELETE
                                to_delete
                            FROM
                                {0}{1} to_delete
                            INNER JOIN {0}ScormActivity activity ON
                                activity.engine_tenant_id = to_delete.engine_tenant_id AND
                                activity.scorm_activity_id = to_delete.scorm_activity_id
                            INNER JOIN {0}ScormRegistration reg ON
                                reg.engine_tenant_id = to_delete.engine_tenant_id AND
                                reg.scorm_registration_id = activity.scorm_registration_id
                            WHERE
                                reg.scorm_package_id = @scorm_package_id AND
                                to_delete.engine_tenant_id = @engine_tenant_id
                        ", schemaPrefix, t2);
                    }
                    else
                    {
                        sql = String.Format(@"
                            DELETE FROM
                                {0}{1}
                            WHERE
                                scorm_activity_id IN (
                                    SELECT
                                        a.scorm_activity_id
                                    FROM
                                        {0}ScormActivity a
                                    INNER JOIN {0}ScormRegistration b ON
                                        a.engine_tenant_id = b.engine_tenant_id AND
                                        a.scorm_registration_id = b.scorm_registration_id
                                    WHERE
                                        b.scorm_package_id = @scorm_package_id AND
                                        a.engine_tenant_id = @engine_tenant_id
                                ) AND
                                engine_tenant_id = @engine_tenant_id
                        ", schemaPrefix, t2);
                    }
                    // Runs once per table in list order; the row count returned here is not used.
                    dataHelper.ExecuteSQLNonQuery(sql, idParams);
                }

                // Delete tables with a scorm_registration_id field.
                foreach (String t1 in scormRegIdChildTables)
                {
                    // The join matches on the registration id and tenant, then filters by the
                    // package held on ScormRegistration. ScormRegistration therefore has to stay
                    // in place until the package-keyed loop.
                    if (useJoins)
                    {
                        sql = String.Format(@"
                            DELETE
                                to_delete
                            FROM
                                {0}{1} to_delete
                            INNER JOIN {0}ScormRegistration reg ON
                                reg.engine_tenant_id = to_delete.engine_tenant_id AND
                                reg.scorm_registration_id = to_delete.scorm_registration_id
                            WHERE
                                reg.scorm_package_id = @scorm_package_id AND
                                to_delete.engine_tenant_id = @engine_tenant_id
                        ", schemaPrefix, t1);
                    }
                    else
                    {
                        sql = String.Format(@"
                            DELETE FROM
                                {0}{1}
                            WHERE
                                scorm_registration_id IN (
                                    SELECT
                                        scorm_registration_id
                                    FROM
                                        {0}ScormRegistration
                                    WHERE
                                        engine_tenant_id = @engine_tenant_id AND
                                        scorm_package_id = @scorm_package_id
                                ) AND
                                engine_tenant_id = @engine_tenant_id
                        ", schemaPrefix, t1);
                    }
                    // After this loop no activity or registration child row of the package
                    // remains, which frees ScormRegistration for the final loop.
                    dataHelper.ExecuteSQLNonQuery(sql, idParams);
                }

                // Delete tables with a scorm_object_id field.
                foreach (String t3 in scormObjectIdChildTables)
                {
                    // ScormObjectHierarchy rows are matched on parent_scorm_object_id instead of
                    // scorm_object_id. Because every object of the package is removed, matching on
                    // the parent reaches each link inside the package tree.
                    var column = t3 == "ScormObjectHierarchy" ? "parent_scorm_object_id" : "scorm_object_id";
                    
                    // Both forms scope by the package through ScormObject, which still exists at
                    // this point.
                    if (useJoins)
                    {
                        sql = String.Format(@"
                            DELETE
                                to_delete
                            FROM
                                {0}{1} to_delete
                            INNER JOIN {0}ScormObject obj ON
                                obj.engine_tenant_id = to_delete.engine_tenant_id AND
                                obj.scorm_object_id = to_delete.{2}
                            WHERE
                                obj.scorm_package_id = @scorm_package_id AND
                                to_delete.engine_tenant_id = @engine_tenant_id
                        ", schemaPrefix, t3, column);
                    }
                    else
                    {
                        sql = String.Format(@"
                            DELETE FROM
                                {0}{1}
                            WHERE
                                {2} IN (
                                    SELECT
                                        scorm_object_id
                                    FROM
                                        {0}ScormObject
                                    WHERE
                                        scorm_package_id = @scorm_package_id AND
                                        engine_tenant_id = @engine_tenant_id
                                ) AND
                                engine_tenant_id = @engine_tenant_id
                        ", schemaPrefix, t3, column);
                    }
                    // Object-keyed rows are gone once this loop ends, so ScormObject can be
                    // deleted with the package-keyed tables.
                    dataHelper.ExecuteSQLNonQuery(sql, idParams);
                }

                // Dispatch rows are cleared through DispatchManager on the same helper, before
                // ScormPackage is deleted, so this work is part of the same transaction.
                DispatchManager.Implementation.DeleteDispatchesForPackage(dataHelper, externalConfig.EngineTenant.Id, packageId);

                // Delete tables with a scorm_package_id field.
                foreach (String t4 in packageIdChildTables)
                {
                    // Plain key match; no join is needed because these tables carry
                    // scorm_package_id themselves.
                    sql = String.Format(@"
                        DELETE FROM
                            {0}{1}
                        WHERE
                            scorm_package_id = @scorm_package_id AND
                            engine_tenant_id = @engine_tenant_id
                    ", schemaPrefix, t4);
                    dataHelper.ExecuteSQLNonQuery(sql, idParams);
                }

                // Package-level configuration in the tenant database is cleared on the same
                // helper, before Commit, so it is removed together with the rows.
                var tcRepository = SqlConfigurationRepository.TenantDatabaseConfigurationRepository(dataHelper, externalConfig.DataHelperFactory);
                
                tcRepository.ClearScope(tenantId, packageId, ConfigurationLevel.Package);
                // Everything above commits together; the system-database work below happens only
                // after a successful commit.
                t.Commit();
            }

            // This runs outside the transaction. With the system database enabled, PEN commands
            // and package-level system configuration are dropped there; otherwise
            // PensManagerImplementation disassociates the package instead.
            if (SystemDataAccess.Enabled)
            {
                // Remove any PENs associated with the package.
                SystemDataAccess.PensCommands.DissociateCommands(externalConfig.EngineTenant.Id, packageId);
                var scRepository = SqlConfigurationRepository.SystemDatabaseConfigurationRepository();
                scRepository.ClearScope(tenantId, packageId, ConfigurationLevel.Package);
            }
            else
            {
                PensManagerImplementation.DisassociatePackage(externalConfig, packageId);
            }
        }

        #endregion

        #region Update Package Properties

        public void UpdateScormPackageProperties(String scormPackageId, PackageProperties packageProperties, String updateBy,
                                                 ExternalConfiguration externalConfig)
        {
            // Creates a new helper, so this update runs by itself, outside any caller's
            // transaction.
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            // Only paramList is bound when the statement runs. It must therefore carry
            // @scorm_package_id and @engine_tenant_id itself, because the WHERE clause built from
            // filterParamList refers to them, and BuildUpdateString keeps those two names out of
            // the SET list.
            ArrayList paramList = GetParamsForPackageProperties(externalConfig.EngineTenant.Id, scormPackageId, packageProperties, updateBy);
            ArrayList filterParamList = new ArrayList();
            filterParamList.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
            filterParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            String insert = BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormPackageProperties", paramList,
                                              filterParamList);
            dataHelper.ExecuteSQLNonQuery(insert, paramList);
        }


        /// <summary>
        /// Inserts the properties row for a newly created package. AddPackage calls it inside its
        /// transaction after package.Id has been assigned.
        /// </summary>
        protected void AddScormPackageProperties(int tenantId, Package package, String updateBy, IDataHelper dh)
        {
            // Receives the same parameter builder as UpdateScormPackageProperties, so the insert
            // and later updates write the same set of columns.
            ArrayList paramList = GetParamsForPackageProperties(tenantId, package.Id, package.Properties, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormPackageProperties", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        #endregion

        #region Update Package

        /// <summary>
        /// This takes a package object that has been retrieved and modified 
        /// and updates the database with it's latest property values.
        /// </summary>
        /// <param name="package"></param>
        /// <param name="updateBy"></param>
        /// <param name="externalConfig"></param>
        public void UpdateScormPackage(Package package, String updateBy, ExternalConfiguration externalConfig)
        {
            // Standalone update on a fresh helper; only learning_standard_id and the two audit
            // columns change.
            IDataHelper dh = externalConfig.CreateDataHelper();

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@learning_standard_id", package.LearningStandard.Value));
            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            // The package id and tenant appear here as well as in the filter list. The filter list
            // removes them from SET and forms the WHERE clause, and their presence here binds
            // those placeholders, since only paramList reaches ExecuteSQLNonQuery.
            paramList.Add(new EngineSPParam("@scorm_package_id", package.Id));
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            ArrayList filterParamList = new ArrayList();
            filterParamList.Add(new EngineSPParam("@scorm_package_id", package.Id));
            filterParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            String insert = BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormPackage", paramList, filterParamList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        #endregion

        #region AddScormMetadata

        /// <summary>
        /// Writes the metdata information to the SCORM_METADATA table.
        /// </summary>
        /// <returns></returns>
        protected virtual void AddScormMetadata(int tenantId, MetaDataInstance md, String scormPackageId, String scormObjectId,
                                                String scormFileHref, int index, String updateBy, IDataHelper dh)
        {
            // Text fields are built with the helper's Latin-encoding flag, so the flag must
            // already be set on dh by the caller.
            ArrayList paramList = GetParamsForScormMetadata(tenantId, md, scormPackageId, scormObjectId, scormFileHref, index, updateBy,
                                                            dh.EncodeInLatinCharSet);
            // Unlike the other inserts, this reads the setting from base settings at call time
            // instead of the cached UseGuidAsObjectId. With identity ids the metadata id column is
            // left out and assigned by the database.
            if (ConfigurationManager.GetBaseSettings().UseGuidAsObjectId)
            {
                paramList.Add(new EngineSPParam("@scorm_metadata_id", Guid.NewGuid().ToString()));
            }
            // Insert failures do not propagate. They are logged and recorded on the
            // MetaDataInstance through SetPersistFailure, so a package import that calls this
            // keeps going with its remaining objects.
            try
            {
                String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormMetadata", paramList);
                dh.ExecuteSQLNonQuery(insert, paramList);
            }
            catch (Exception ex)
            {
                String logErrorStr =
                    Integration.Implementation.GetString("Failed to store Metadata for packageId: {0}, scormObjectId: {1}", scormPackageId,
                                          scormObjectId);
                // The message kept on the instance carries the database exception text, while the
                // logged message names the package and object instead.
                String persistErrorStr = Integration.Implementation.GetString("Failed to store Metadata.  The specific error was: {0}", ex.Message);

                Logger.Error(logErrorStr, ex);

                md.SetPersistFailure(persistErrorStr);
            }
        }

        #endregion

        #region AddLearningObject

        /// <summary>
        /// Write the learningObject information to the SCORM_OBJECT table.
        /// </summary>
        /// <returns></returns>
        protected virtual string AddLearningObject(int tenantId, String packageId, LearningObject lo, String updateBy, IDataHelper dh)
        {
            // Recursive and depth first. This object's row, identifiers, sequencing and
            // initialized metadata are written first. Each child subtree is then written
            // completely before its hierarchy link, followed by file metadata, SSP bucket
            // definitions and shared-data maps. The new id is returned so the parent can link to
            // it.
            ArrayList paramList = GetParamsForLearningObject(tenantId, packageId, lo, updateBy, dh.EncodeInLatinCharSet);

            // Generate our own GUID in the case where the database is generating IDs.
            String scormObjectId = Guid.NewGuid().ToString();
            // The GUID is created on every call but only written when UseGuidAsObjectId is set;
            // otherwise ExecuteSQLReturnIdentity below supplies the id.
            if (UseGuidAsObjectId)
            {
                paramList.Add(new EngineSPParam("@scorm_object_id", scormObjectId));
            }

            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            String insertString = BuildInsertString(schemaPrefix + "ScormObject", paramList);

            // insertedId becomes the parent key of every later row for this object, whether it is
            // the GUID or the identity value converted to a string.
            string insertedId;
            if (UseGuidAsObjectId)
            {
                dh.ExecuteSQLNonQuery(insertString, paramList);

                insertedId = scormObjectId;
            }
            else
            {
                // The identity column name tells the helper which generated value to return from
                // the insert.
                insertedId = dh.ExecuteSQLReturnIdentity("scorm_object_id", insertString, paramList).ToString();
            }

            // Write Identifier data
            ArrayList identifierParamsList = GetParamsForLearningObjectIdentifier(tenantId, insertedId, lo, updateBy, dh.EncodeInLatinCharSet);
            String insertIdString = BuildInsertString(schemaPrefix + "ScormObjectIdentifiers", identifierParamsList);
            // Identifier rows need the inserted id, so they cannot be written before the
            // ScormObject insert.
            dh.ExecuteSQLNonQuery(insertIdString, identifierParamsList);

            //also save the learning object's sequencing data, if relevant
            if (lo.SequencingData != null)
            {
                // Objects without sequencing data get no rows in any ScormObjectSeq* table.
                AddSequencingData(tenantId, insertedId, lo.SequencingData, updateBy, dh);
            }

            //add metadata for this particular Learning Object. Note: may be no metadata for some learning objects
            int curIndex = 0;
            // Only initialized metadata instances are stored and counted, so indexes stay
            // contiguous: instances [initialized, uninitialized, initialized] get indexes 0 and 1.
            foreach (MetaDataInstance md in lo.MetaData.AllMetaData)
            {
                if (md.HasBeenInitialized)
                {
                    AddScormMetadata(tenantId, md, packageId, insertedId, null, curIndex, updateBy, dh);
                    curIndex++;
                }
            }

            // Child ordinals start at 1 and follow the Children order, which is how
            // ScormObjectHierarchy records sibling order; three children get ordinals 1, 2 and 3.
            int myOrdinal = 1;
            foreach (LearningObject child in lo.Children)
            {
                // The child subtree is written completely first, because the hierarchy row needs
                // the child's id as well as this object's id.
                String childId = AddLearningObject(tenantId, packageId, child, updateBy, dh);
                AddScormHierarchy(tenantId, insertedId, childId, myOrdinal, updateBy, dh);
                myOrdinal++;
            }

            foreach (ScormFile myFile in lo.Files)
            {
                // The index restarts at 0 for each file and, unlike object metadata, counts every
                // instance without checking HasBeenInitialized. Two files with two instances each
                // give 0, 1, 0, 1, with the file href telling them apart.
                curIndex = 0;
                foreach (MetaDataInstance md in myFile.MetaData.AllMetaData)
                {
                    AddScormMetadata(tenantId, md, packageId, insertedId, myFile.Href, curIndex, updateBy, dh);
                    ++curIndex;
                }
            }

            // Bucket definitions are indexed from 0, while the shared-data maps below are numbered
            // from 1.
            int bucketIndex = 0;
            foreach (SSPBucketDefinition bucket in lo.SSPBuckets)
            {
                AddSSPBucketDefinition(tenantId, insertedId, bucketIndex, bucket, updateBy, dh);
                ++bucketIndex;
            }

            myOrdinal = 1;
            foreach (SharedDataMap map in lo.SharedDataMaps)
            {
                // Map rows are keyed by the object id and a running ordinal, so their order
                // follows SharedDataMaps.
                AddSharedDataMap(tenantId, insertedId, myOrdinal, map, updateBy, dh);
                ++myOrdinal;
            }

            // DatabaseIdentifier is set before the cmi5 objective map is written, because
            // AddCmi5ObjectiveMap reads the id from this same object.
            lo.DatabaseIdentifier = insertedId;

            var objHolder = lo as ICmi5ObjectiveHolder;
            
            // Only objects implementing ICmi5ObjectiveHolder with at least one objective wrapper
            // get Cmi5ObjectiveMap rows.
            if (objHolder != null && objHolder.ObjectiveWrappers.Count > 0)
            {
                AddCmi5ObjectiveMap(tenantId, objHolder, updateBy, dh);
            }

            // The caller, either AddPackage for the root or this method for a child, decides what
            // to do with the id; a child's id goes into its hierarchy row.
            return insertedId;
        }

        #endregion

        #region AddSSPBucket

        protected virtual void AddSSPBucket(int tenantId, String registrationId, int index, SSPBucket sspBucket, String updateBy,
                                            IDataHelper dh)
        {
            // Registration-level bucket row, written once per bucket when the registration is
            // created; later changes arrive through UpdateSSPBucket.
            ArrayList paramList = GetParamsForSSPBucket(tenantId, registrationId, index, sspBucket, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistrationSSPBucket", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        protected virtual void AddSSPBucketDefinition(int tenantId, String scormObjectId, int index, SSPBucketDefinition sspBucket, String updateBy, IDataHelper dh)
        {
            // Package-level bucket definition attached to a learning object; AddLearningObject
            // numbers these from 0 per object.
            ArrayList paramList = GetParamsForSSPBucketDefinition(tenantId, scormObjectId, index, sspBucket, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSSPBucket", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        #endregion

        #region ScormHierarchy

        /// <summary>
        /// Creates a SCORM_HIERARCHY row, indicating the relationship between
        /// a parent and its direct child.
        /// </summary>
        /// <param name="parentScormObjectId"></param>
        /// <param name="childScormObjectId"></param>
        /// <param name="ordinal"></param>
        /// <param name="updateBy"></param>
        /// <param name="dh"></param>
        protected virtual void AddScormHierarchy(int tenantId, String parentScormObjectId, String childScormObjectId, int ordinal, String updateBy,
                                                 IDataHelper dh)
        {
            // AddLearningObject calls this only after the child subtree has been inserted, so both
            // ids exist. The ordinal is the child's 1-based position among its siblings.
            ArrayList paramList = GetParamsForScormHierarchy(tenantId, parentScormObjectId, childScormObjectId, ordinal, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectHierarchy", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        #endregion

        #region SequencingData

        /// <summary>
        /// Adds a full set of sequencing information to the database, including
        /// the SequencingData object, as well as sequencing rules and objectives.
        /// </summary>
        /// <param name="scormObjectId"></param>
        /// <param name="sequencingData"></param>
        protected void AddSequencingData(int tenantId, String scormObjectId, SequencingData sequencingData, String updateBy, IDataHelper dh)
        {
            // The ScormObjectSeqData row goes in first; rules, objectives and rollup rules are
            // then numbered per object, with the numbering reset between groups as traced below.
            ArrayList sdParams = GetParamsForSequencingData(tenantId, scormObjectId, sequencingData, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSeqData", sdParams);
            dh.ExecuteSQLNonQuery(insert, sdParams);

            // Pre, post and exit rules share one running id. Two pre rules, one post rule and one
            // exit rule get ids 1, 2, 3 and 4, so the object plus the rule id identifies a rule,
            // and the context value records its group.
            int curId = 1;

            foreach (SequencingRule rule in sequencingData.PreConditionSequencingRules)
            {
                AddSequencingRule(tenantId, scormObjectId, curId, rule, SequencingRuleContextValue.PRE, updateBy, dh);
                curId++;
            }

            foreach (SequencingRule rule in sequencingData.PostConditionSequencingRules)
            {
                AddSequencingRule(tenantId, scormObjectId, curId, rule, SequencingRuleContextValue.POST, updateBy, dh);
                curId++;
            }

            foreach (SequencingRule rule in sequencingData.ExitSequencingRules)
            {
                AddSequencingRule(tenantId, scormObjectId, curId, rule, SequencingRuleContextValue.EXIT, updateBy, dh);
                curId++;
            }

            // Objective ids restart at 1. A primary objective, when present, takes 1 and the
            // others follow: a primary plus two more give 1, 2 and 3, while without a primary the
            // first listed objective gets 1.
            curId = 1;

            if (sequencingData.PrimaryObjective != null)
            {
                AddSequencingObjective(tenantId, scormObjectId, curId, true, sequencingData.PrimaryObjective, updateBy, dh);
                curId++;
            }

            foreach (SequencingObjective objective in sequencingData.Objectives)
            {
                AddSequencingObjective(tenantId, scormObjectId, curId, false, objective, updateBy, dh);
                curId++;
            }

            // Rollup rules have their own numbering starting at 1.
            curId = 1;

            foreach (SequencingRollupRule rule in sequencingData.RollupRules)
            {
                AddSequencingRollupRule(tenantId, scormObjectId, curId, rule, updateBy, dh);
                curId++;
            }
        }

        protected virtual void AddSequencingRule(int tenantId, String scormObjectId, int ruleId, SequencingRule rule,
                                                 SequencingRuleContextValue ruleType, String updateBy, IDataHelper dh)
        {
            // The rule row is inserted before its conditions. Condition ids restart at 1 for each
            // rule and are stored together with the rule id.
            ArrayList paramList = GetParamsForSequencingRule(tenantId, scormObjectId, ruleId, rule, ruleType, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSeqRule", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);

            int curId = 1;
            foreach (SequencingRuleCondition condition in rule.RuleConditions)
            {
                AddSequencingRuleCondition(tenantId, scormObjectId, ruleId, curId, condition, updateBy, dh);
                curId++;
            }
        }

        protected virtual void AddSequencingRuleCondition(int tenantId, String scormObjectId, int ruleId, int conditionId,
                                                          SequencingRuleCondition condition, String updateBy, IDataHelper dh)
        {
            // Leaf insert keyed by object, rule id and condition id; nothing further hangs off it.
            ArrayList paramList = GetParamsForSequencingRuleCondition(tenantId, scormObjectId, ruleId, conditionId, condition, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSeqRuleCond", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        protected virtual void AddSequencingObjective(int tenantId, String scormObjectId, int objectiveId, bool primary,
                                                      SequencingObjective objective, String updateBy, IDataHelper dh)
        {
            // The objective row is inserted first, then its maps, numbered from 1 under the same
            // objective id.
            ArrayList paramList = GetParamsForSequencingObjective(tenantId, scormObjectId, objectiveId, primary, objective, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSeqObjective", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);

            int curId = 1;

            foreach (SequencingObjectiveMap map in objective.Maps)
            {
                AddSequencingObjectiveMap(tenantId, scormObjectId, objectiveId, curId, map, updateBy, dh);
                curId++;
            }
        }

        protected virtual void AddSequencingObjectiveMap(int tenantId, String scormObjectId, int objectiveId, int mapId, SequencingObjectiveMap map
            , String updateBy, IDataHelper dh)
        {
            // Leaf insert keyed by object, objective id and map id.
            ArrayList paramList = GetParamsForSequencingObjectiveMap(tenantId, scormObjectId, objectiveId, mapId, map, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSeqObjectiveMap", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        protected virtual void AddSequencingRollupRule(int tenantId, String scormObjectId, int ruleId, SequencingRollupRule rule, String updateBy,
                                                       IDataHelper dh)
        {
            // The rollup rule row is inserted first, then its conditions, numbered from 1 per
            // rule.
            ArrayList paramList = GetParamsForSequencingRollupRule(tenantId, scormObjectId, ruleId, rule, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSeqRollupRule", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);

            int curId = 1;

            foreach (SequencingRollupRuleCondition cond in rule.Conditions)
            {
                AddSequencingRollupRuleCondition(tenantId, scormObjectId, ruleId, curId, cond, updateBy, dh);
                curId++;
            }
        }

        protected virtual void AddSequencingRollupRuleCondition(int tenantId, String scormObjectId, int ruleId, int conditionId,
                                                                SequencingRollupRuleCondition condition, String updateBy, IDataHelper dh)
        {
            // Leaf insert keyed by object, rollup rule id and condition id.
            ArrayList paramList = GetParamsForSequencingRollupRuleCondition(tenantId, scormObjectId, ruleId, conditionId, condition, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSeqRollupRuleCond", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

		#endregion

		#region SharedDataMaps

		private void AddSharedDataMap(int tenantId, String scormObjectId, int index, SharedDataMap map, String updateBy, IDataHelper dh)
		{
            // Shared-data map row for a learning object; AddLearningObject passes ordinals
            // starting at 1.
            ArrayList paramList = GetParamsForSharedDataMap(tenantId, scormObjectId, index, map, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormObjectSharedDataMap", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
		}

		#endregion

		#region CreateRegistrationInfo

		public void UpdateRegistrationClobData(Registration reg, String updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper)
		{
		    String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
		    // Overwrites the whole runtime_data column with a clob generated from the in-memory
		    // registration, so every runtime change held by reg is stored at once. Both update_dt
		    // (local time) and update_dt_utc are refreshed.
		    string updateSql = string.Format(@"
                    UPDATE
                        {0}ScormRegistration
                    SET
                        runtime_data=@runtime_data,
                        update_by=@update_by,
                        update_dt=@update_dt,
                        update_dt_utc=@update_dt_utc
                    WHERE
                        scorm_registration_id=@scorm_registration_id AND
                        engine_tenant_id=@engine_tenant_id",
                schemaPrefix);
            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@scorm_registration_id", reg.Id));
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            paramList.Add(new EngineSPParam("@runtime_data", reg.GenerateRuntimeClob()));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            paramList.Add(new EngineSPParam("@update_dt_utc", DateTime.UtcNow));
            paramList.Add(new EngineSPParam("@update_by", updateBy));
		    dataHelper.ExecuteSQLNonQuery(updateSql, paramList);
		}

		/// <summary>
		/// Writes the child rows of a registration that AddScormRegistration has just created, on
		/// the caller's helper. Clobbed registrations keep their activity tree in runtime_data and
		/// skip most row inserts. xAPI and cmi5 registrations still get their association rows.
		/// </summary>
		public void AddRegistrationDetailsWithDefaults(Registration newRegistration, String updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper)
		{
			// Non-null for xAPI registrations, including cmi5 ones; it decides whether the clob
			// branch returns early.
			var tcRegistration = newRegistration as TinCanRegistration;

			// if the registration is clobbed, update the associated registration and be done.
			if (newRegistration.IsClobbed)
			{
				// In clob mode the activity tree lives in runtime_data, so writing the clob stands
				// in for the per-activity rows.
				UpdateRegistrationClobData(newRegistration, updateBy, externalConfig, dataHelper);

                LearningStandard standard = newRegistration.Package.LearningStandard;
				// Still handle AICC sessions since the session is not part of the clob.
                if (standard.IsAICC())
                {
                    // AICC sessions live in their own table even in clob mode. Each is stamped
                    // with this registration's id before it is inserted.
                    foreach (Activity activity in newRegistration.Activities)
                    {
                        if (activity.AiccSession != null)
                        {
                            activity.AiccSession.ScormRegistrationId = newRegistration.Id;
                            CreateAiccSession(externalConfig.EngineTenant.Id, activity.AiccSession, updateBy, dataHelper);
                        }
                    }
                }

                if (tcRegistration == null)
                {
                    // This condition is checked again before saving the individual rows as
                    // we want to save tin can registration association even if clobbed.
                    return;
                }
			}

			// The Latin-encoding flag is set on the shared helper here, after the clob branch, and
			// governs every insert that follows.
			dataHelper.EncodeInLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);

			// xAPI and cmi5 registrations get their association rows even when clobbed. A clobbed
			// one returns after them, so no activity, objective, shared-data or bucket rows are
			// written for it.
			if (tcRegistration != null)
			{
				AddTinCanRegistrationAssociation(tcRegistration, updateBy, externalConfig, dataHelper);
				
				var cmi5Registration = newRegistration as Cmi5Registration;
				
				if (cmi5Registration != null)
				{
				    // cmi5 registrations additionally get one Cmi5RegistrationToAu row per
				    // SCO-type learning object.
				    AddCmi5RegistrationAssociation(cmi5Registration, updateBy, externalConfig, dataHelper);
				}
                if (tcRegistration.IsClobbed)
                {
                    return;
                }
            }

            // Non-clob path: each activity is inserted with its AICC session, objectives and
            // runtime record, and AddActivity stores the resulting id on the activity.
            foreach (Activity activity in newRegistration.Activities)
			{
                // add the activity and return its database ID
                AddActivity(externalConfig.EngineTenant.Id, newRegistration, activity, updateBy, dataHelper);
			}

			// Global objective rows are numbered from 0. AddGlobalObjective passes this index as
			// registrationObjectiveId, the same slot UpdateGlobalObjective later fills from
			// globalObjective.Index.
			int registrationObjectiveIndex = 0;
			foreach (GlobalObjective objective in newRegistration.GlobalObjectives)
			{
				AddGlobalObjective(externalConfig.EngineTenant.Id, newRegistration.Id, registrationObjectiveIndex, objective, updateBy, dataHelper);
				registrationObjectiveIndex++;
			}

			// Shared data is numbered from 0. Each item may reuse an existing value row; see
			// AddSharedData.
			int sharedDataIndex = 0;
			foreach (SharedData sharedData in newRegistration.SharedData)
			{
				// The package's SharedDataGlobalToSystem flag and the registration's scope decide
				// whether the value row is shared across registrations.
				AddSharedData(externalConfig.EngineTenant.Id, newRegistration.Id, sharedDataIndex, sharedData, newRegistration.Package.SharedDataGlobalToSystem, newRegistration.GlobalObjectiveScope, updateBy, dataHelper);
				++sharedDataIndex;
			}

            // Runs after the new global objective rows exist, because it overwrites them with
            // values already held by other registrations in the same scope.
            if (newRegistration.Package.LearningStandard.IsScorm2004())
            {
                // Update global objective state based on other global objectives...
                // As specified in 2nd edition of Sequencing, Section 6.1.1
                UpdateGlobalObjectiveStateFromOtherObjectives(externalConfig, newRegistration.Id, updateBy, dataHelper);
            }

			// SSP buckets are written last, indexed from 0 in list order.
			int bucketIndex = 0;
			foreach (SSPBucket bucket in newRegistration.SSPBuckets)
			{
				AddSSPBucket(externalConfig.EngineTenant.Id, newRegistration.Id, bucketIndex, bucket, updateBy, dataHelper);
				++bucketIndex;
			}

		    // Optional: when the ConvertTinCanFromScormRealtime setting parses as true (default
		    // "False"), the new registration is flagged converted_to_tincan right away.
		    if (CommonFunctions.ConvertStringToBoolean(Integration.Implementation.GetConfigurationSetting("ConvertTinCanFromScormRealtime", "False")))
            {
                TinCanRegistrationConverted(externalConfig.EngineTenant.Id, newRegistration.Id, dataHelper);
            }
		}

		
		public String AddTinCanRegistrationAssociation(TinCanRegistration registration, String updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper)
		{
			// A missing xAPI registration id is replaced with a new GUID before the insert, and
			// the id is returned so callers learn it.
			if (registration.TinCanRegistrationId == null)
			{
				registration.TinCanRegistrationId = Guid.NewGuid().ToString();
			}
			RegistrationSummary regInfo = registration.GetRegistrationSummary();
			ArrayList paramList = new ArrayList();
			// Columns come from the registration, its summary and the audit fields, all in one
			// flat list, so a column name supplied twice would appear twice in the INSERT.
			paramList.AddRange(registration.GetSPParams());
			paramList.AddRange(regInfo.GetSPParams());
			paramList.Add(new EngineSPParam("@update_by", updateBy));
			paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
			paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
			if (regInfo is Cmi5RegistrationSummary)
            {
                paramList.Add(new EngineSPParam("@cmi5_course_satisfied", false)); // hard coded to false upon initialization
            }
			// Any insert failure is reported as an ArgumentException whose message assumes a
			// duplicate id. The id in the message passes through LogRedactor, and the original
			// exception is kept as the inner exception.
			try
			{
				String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "TinCanRegistration", paramList);
				dataHelper.ExecuteSQLNonQuery(insert, paramList);
			}
			catch (Exception e)
			{
				throw new ArgumentException(
					String.Format("Error persisting the xAPI registration association, {0} is most likely a duplicate.",
                                  LogRedactor.Redact(registration.TinCanRegistrationId, "@tincan_registration_id")),
                    "registration.TinCanRegistrationId (xApiRegistrationid)", e);
			}


			return registration.TinCanRegistrationId;
		}

		/// <summary>
		/// Adds one Cmi5RegistrationToAu row for each SCO-type learning object in the package,
		/// using the launch data stored for that object; other object types get no row.
		/// </summary>
		private void AddCmi5RegistrationAssociation(Cmi5Registration registration, String updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper)
		{
		    String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
		    
            foreach (LearningObject lo in registration.Package.AllLearningObjects.Values)
            {
                if (lo.Type.Value.Equals(ScormTypeValue.SCO))
                {
                    // Launch data is read through Retrieve with the caller's helper, keyed by the
                    // object's DatabaseIdentifier, so the package's launch data rows must already
                    // exist.
                    LaunchData ld = Retrieve.Implementation.GetCmi5AuLaunchData(lo.DatabaseIdentifier, externalConfig, dataHelper);
                    ArrayList paramList = GetParamsForCmi5Au(externalConfig.EngineTenant.Id, ld, updateBy);
                    // Defaults to false; only the move-on check below can set it.
                    bool isSatisfied = false;

                    // this method is only called by AddRegistrationDetailsWithDefaults,
                    // which is called when first creating the registration; for this reason
                    // I'm only going to set satisfied for 0 move on courses. This matches the behavior
                    // in CreateRegAuInfo in Package.cs, but the check should also be here for full parity.
                    if (ld.MoveOn.Value.Equals(MoveOnValue.NOT_APPLICABLE))
                    {
                        // So at creation an AU whose MoveOn is NOT_APPLICABLE starts satisfied,
                        // and every other AU starts unsatisfied.
                        isSatisfied = true;
                    }

                    paramList.Add(new EngineSPParam("@scorm_registration_id", registration.Id));
                    paramList.Add(new EngineSPParam("@is_satisfied", isSatisfied));

                    // The row combines the launch data columns, the registration id and the
                    // satisfied flag.
                    dataHelper.ExecuteSQLNonQuery(BuildInsertString(schemaPrefix + "Cmi5RegistrationToAu", paramList), paramList);
                }
		    }
		}

		/// <summary>
		/// Take a RegistrationSummary Object, and store all its detail in
		/// the database.
		/// </summary>
		/// <param name="scormRegId"></param>
		/// <param name="registrationSummary"></param>
        /// <param name="externalConfig"></param>
		/// <param name="updateBy"></param>
		public void SaveTinCanRegistrationSummary(String scormRegId, RegistrationSummary registrationSummary,
                                                  ExternalConfiguration externalConfig, String updateBy)
		{
			// Convenience overload: passing null makes the date update below fall back to the
			// current UTC time.
			SaveTinCanRegistrationSummary(scormRegId, registrationSummary, externalConfig, updateBy, null);
		}

        /// <summary>
        /// Take a RegistrationSummary Object, and store all its detail in
        /// the database.
        /// </summary>
        /// <param name="scormRegId"></param>
        /// <param name="registrationSummary"></param>
        /// <param name="externalConfig"></param>
        /// <param name="updateBy"></param>
        /// <param name="firstAccessOrCompletionDateUtc"></param>
        public void SaveTinCanRegistrationSummary(String scormRegId, RegistrationSummary registrationSummary,
                                                  ExternalConfiguration externalConfig, String updateBy,
                                                  NullableDateTime firstAccessOrCompletionDateUtc)
        {
            // Uses its own helper, and the two statements below are not wrapped in a
            // DataHelperTransaction.
            IDataHelper dh = externalConfig.CreateDataHelper();

            // filterParamList drives the WHERE clause, while paramList holds only the SET values.
            // Both lists are therefore concatenated into queryArgList so every placeholder of the
            // statement is bound.
            ArrayList filterParamList = new ArrayList();
            filterParamList.Add(new EngineSPParam("@scorm_registration_id", scormRegId));
            filterParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            ArrayList paramList = new ArrayList();
            paramList.AddRange(registrationSummary.GetUpdatedSPParams());
            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));

            Cmi5RegistrationSummary cmi5Summary = registrationSummary as Cmi5RegistrationSummary;
            if (cmi5Summary != null)
            {
                // cmi5 summaries also store whether the course is satisfied, read from the
                // summary's nullable value.
                paramList.Add(new EngineSPParam("@cmi5_course_satisfied", cmi5Summary.CourseSatisfied.Value));
            }

            ArrayList queryArgList = new ArrayList();
            queryArgList.AddRange(paramList);
            queryArgList.AddRange(filterParamList);

            String insert = BuildUpdateString("TinCanRegistration", paramList, filterParamList);
            dh.ExecuteSQLNonQuery(insert, queryArgList);

            // The second statement sets first-access and completion dates on ScormRegistration
            // through COALESCE(column, @value), so a date already stored stays. A first access
            // recorded earlier is kept, and a completion date is written only the first time the
            // summary reports COMPLETE.
            ArrayList dateUpdateParamList = new ArrayList();
            dateUpdateParamList.AddRange(filterParamList);
            IList<String> coalesceColumnList = new List<String>(new[] { "completed_dt_utc", "firstaccess_dt_utc" });
            DateTime updateDate = DateTime.UtcNow;

            // A caller-supplied date is used for both columns; otherwise both get the current UTC
            // time.
            if (firstAccessOrCompletionDateUtc != null)
            {
                updateDate = firstAccessOrCompletionDateUtc.Value;
            }

            // Completion is stamped only for Completion.COMPLETE. The filter params at the front
            // of this list are kept out of SET by BuildUpdateString, so only the date columns are
            // assigned.
            if (registrationSummary.CompletionStatus == Completion.COMPLETE)
            {
                dateUpdateParamList.Add(new EngineSPParam("@completed_dt_utc", updateDate));
            }

            dateUpdateParamList.Add(new EngineSPParam("@firstaccess_dt_utc", updateDate));

            dh.ExecuteSQLNonQuery(BuildCoalescedUpdateString("ScormRegistration",
                                                             dateUpdateParamList,
                                                             coalesceColumnList,
                                                             filterParamList),
                                  dateUpdateParamList);
        }

		#endregion

		#region SharedData
		/// <summary>
		/// Stores one shared-data item of a registration as two rows. The value row in
		/// ScormRegistrationSharedDataVal is found or created, and a mapping row in
		/// ScormRegistrationSharedData points to it.
		/// </summary>
		private void AddSharedData(int tenantId, String scormRegistrationId, int index, SharedData sharedData, bool isSharedDataGlobalToSystem, string globalScope, String updateBy, IDataHelper dh)
		{
			ArrayList queryArgs = new ArrayList();
			string dataValueSql = String.Format(@"
                SELECT
                    scorm_shared_data_value_id
                FROM
                    {0}ScormRegistrationSharedDataVal
                WHERE
                    shared_data_id = @shared_data_id AND
                    engine_tenant_id = @engine_tenant_id", ConfigurationManager.GetBaseSettings().SchemaPrefix);

			queryArgs.Add(new EngineSPParam("@shared_data_id", sharedData.SharedDataId));
			queryArgs.Add(new EngineSPParam("@engine_tenant_id", tenantId));
			// Value rows are keyed in two ways. When shared data is global to the system, they are
			// keyed by global_objective_scope with a null registration id, so every registration
			// in the same scope finds the same row. Otherwise they are keyed by this registration
			// id with a null scope.
			if (isSharedDataGlobalToSystem)
			{
				// The scope is Latin-encoded when the helper is, matching how AddScormRegistration
				// stores global_objective_scope, so the comparison is made against the stored
				// form.
				queryArgs.Add(new EngineSPParam("@global_objective_scope", dh.EncodeInLatinCharSet ? CommonFunctions.EncodeToLatinCharSet(globalScope) : globalScope));
				dataValueSql += @" AND
                    scorm_registration_id IS NULL AND
                    global_objective_scope = @global_objective_scope
                ";
			}
			else
			{
				// The registration id parameter is typed with the schema's id column type so it
				// compares correctly with either GUID or identity ids.
				queryArgs.Add(new NullableSPParam("@scorm_registration_id", scormRegistrationId, SchemaInfo.Current.IdColumnType));
				dataValueSql += @" AND
                    scorm_registration_id = @scorm_registration_id AND
                    global_objective_scope IS NULL
                ";
			}

			
			string dataValueId = null;
			// An existing value row is reused, and its current data is left untouched. Only when
			// none matches is a new one inserted; a second registration in scope S gets the value
			// id the first one created.
			DbRow[] rows = dh.ExecuteSQLReturnDbRows(dataValueSql, queryArgs);
			if (rows.Length > 0)
			{
				// When several rows match, the first one returned is used.
				dataValueId = rows[0].GetString(0);
			}
			else
			{
				ArrayList paramList = new ArrayList();
				
				if (UseGuidAsObjectId)
				{
					dataValueId = Guid.NewGuid().ToString();

					paramList.Add(new EngineSPParam("@scorm_shared_data_value_id", dataValueId));
				}

				// The lookup parameters double as insert columns: shared_data_id, engine_tenant_id
				// and either global_objective_scope or scorm_registration_id. With identity ids
				// the value id is read back from the insert.
				paramList.AddRange(queryArgs);

				paramList.Add(new EngineSPParam("@update_by", updateBy));
				paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
				
				String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistrationSharedDataVal", paramList);
				if (UseGuidAsObjectId)
				{
					dh.ExecuteSQLNonQuery(insert, paramList);
				}
				else
				{
					dataValueId = dh.ExecuteSQLReturnIdentity("scorm_shared_data_value_id", insert, paramList).ToString();
				}
			}

			// The mapping row links this registration, its index and the shared-data id to the
			// value row chosen above.
			ArrayList insertParamList = GetParamsForSharedData(tenantId, scormRegistrationId, index, sharedData, dataValueId, updateBy);
			dh.ExecuteSQLNonQuery(BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistrationSharedData", insertParamList), insertParamList);
		}
		#endregion
		
		#region DeleteScormRegistration_AND_DeleteRegistrationData

		/// <summary>
		/// This method should remove the registration and all references
		/// to that registration from the database. It is done this way as a
		/// database performance optimization since there can be a lot of volume
		/// in the related tables.
		/// </summary>
		/// <param name="registrationId"> The registration Id to remove from the database</param>
		/// <param name="dataHelper"> The data helper that will be used for database access</param>
		/// <param name="tenantId"> The engine tenant id, set to null to ignore</param>
		/// <returns></returns>
		private static int DeleteScormRegistration(IDataHelper dataHelper, String schemaPrefix, String registrationId, NullableInteger tenantId)
		{
			// With tenantId null, every statement below omits the tenant condition, so rows for
			// the registration id are removed regardless of tenant. With a tenant, both joins and
			// WHERE clauses are limited to it.
			var idParams = new ArrayList();

			idParams.Add(new EngineSPParam("@scorm_registration_id", registrationId));
			if (tenantId != null)
			{
				idParams.Add(new EngineSPParam("@engine_tenant_id", tenantId.Value));
			}
			// Same activity-keyed tables as package deletion, children before parents. They are
			// deleted while ScormActivity still identifies the registration's activities.
			String[] scormActivityIdChildTables = new String[] {
				"ScormActivityRTComment", "ScormActivityRTObjective", 
				"ScormActivityRTIntCorrectResp", "ScormActivityRTIntObjective", "ScormActivityRTIntLearnerResp",
				"ScormActivityRTInteraction", "ScormActivityRT", "ScormActivityObjective"
			};
			// Registration-keyed tables end with ScormRegistration itself, after every row that
			// refers to it. ScormActivity comes first because the activity-keyed rows are already
			// gone by then.
			String[] scormRegIdChildTables = new String[] {
				"ScormActivity", "ScormRegistrationGlobalObj",
				"ScormRegistrationSSPBucket", "ScormLaunchHistory", "ScormRegistrationSharedData", "ScormRegistrationSharedDataVal", "ScormAiccSession",
                "Cmi5Session", "Cmi5RegistrationToAu",
                "TinCanRegistration", "ScormRegistrationStatementMap", "ScormRegistration"
			};

			var useJoins = UseJoinsOnDelete(dataHelper);

			// Only the activity-keyed deletions add to this count; rows removed by the second loop
			// are not counted.
			int deleteCount = 0;
			using (var t = new DataHelperTransaction(dataHelper))
			{
				// Delete tables keyed off ScormActivityId
				foreach (String t2 in scormActivityIdChildTables)
				{
					string sql;
					if (useJoins)
					{
						sql = String.Format(@"
                            DELETE
                                to_delete
                            FROM
                                {0}{1} to_delete
                            INNER JOIN {0}ScormActivity activity ON
                                activity.scorm_activity_id = to_delete.scorm_activity_id", schemaPrefix, t2);
						// The tenant condition is added to the join and to the WHERE clause
						// separately. With a tenant the text reads: join ON
						// activity.scorm_activity_id = to_delete.scorm_activity_id AND
						// activity.engine_tenant_id = to_delete.engine_tenant_id, then WHERE
						// activity.scorm_registration_id = @scorm_registration_id AND
						// to_delete.engine_tenant_id = @engine_tenant_id.
						if (tenantId != null)
						{
							sql += @" AND
                                activity.engine_tenant_id = to_delete.engine_tenant_id";
						}
                        sql += @"
                            WHERE
                                activity.scorm_registration_id = @scorm_registration_id";
						if (tenantId != null)
						{
							sql += @" AND
                                to_delete.engine_tenant_id = @engine_tenant_id";
						}
					}
					else
					{
						sql = String.Format(@"
                            DELETE FROM
                                {0}{1}
                            WHERE
                                scorm_activity_id IN (
                                    SELECT
                                        scorm_activity_id
                                    FROM
                                        {0}ScormActivity
                                    WHERE
                                        scorm_registration_id = @scorm_registration_id", schemaPrefix, t2);
						// The inner tenant filter goes inside the subquery, before it is closed
						// below.
						if (tenantId != null)
						{
							sql += @" AND
                                        engine_tenant_id = @engine_tenant_id";
						}
						sql += @"
                                )";
						// The outer tenant filter applies to the table being deleted from, after
						// the subquery's closing parenthesis.
						if (tenantId != null)
						{
                            sql += @" AND
                            engine_tenant_id = @engine_tenant_id";
						}
					}
					deleteCount += dataHelper.ExecuteSQLNonQuery(sql, idParams);
				}

				//Delete all tables containing IDs for StudentData
				foreach (String t1 in scormRegIdChildTables)
				{
					// A plain key match is enough here, since each of these tables carries
					// scorm_registration_id.
					string sql = String.Format(@"
                        DELETE FROM
                            {0}{1}
                        WHERE
                            scorm_registration_id = @scorm_registration_id", schemaPrefix, t1);
					if (tenantId != null)
					{
                        sql += @" AND
                            engine_tenant_id = @engine_tenant_id";
					}
					dataHelper.ExecuteSQLNonQuery(sql, idParams);
				}

				// All deletes commit together, inside whatever outer transaction the caller may
				// hold on this helper.
				t.Commit();
			}

			return deleteCount;
		}

		/// <summary>
		/// Public entry point. Dispatch links, tenant-level registration configuration and all
		/// registration rows are deleted in one transaction on one helper, always limited to the
		/// configured tenant. System-database configuration is cleared after the commit.
		/// </summary>
		public void DeleteScormRegistration(String registrationId, ExternalConfiguration externalConfig)
		{
			IDataHelper dh = externalConfig.CreateDataHelper();
			String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            int tenantId = externalConfig.EngineTenant.Id;

            using (var t = new DataHelperTransaction(dh))
            {
                DispatchManager.Implementation.DeleteDispatchRegistration(dh, tenantId, registrationId);
                var tcRepository = SqlConfigurationRepository.TenantDatabaseConfigurationRepository(dh, externalConfig.DataHelperFactory);
                tcRepository.ClearScope(tenantId, registrationId, ConfigurationLevel.Registration);
                // The tenant is passed wrapped, so the static overload adds tenant conditions to
                // every statement.
                DeleteScormRegistration(dh, schemaPrefix, registrationId, new NullableInteger(tenantId));
                t.Commit();
            }

		    // Runs outside the transaction, only when a system database is in use.
		    if (SystemDataAccess.Enabled)
		    {
                var scRepository = SqlConfigurationRepository.SystemDatabaseConfigurationRepository();
                scRepository.ClearScope(tenantId, registrationId, ConfigurationLevel.Registration);
		    }
		}

        /// <summary>
        /// Used to delete all tables in a set, but only if that tenant id matches the one given.
        /// </summary>
        /// <param name="tables"></param>
        /// <param name="tenantId"></param>
        /// <param name="dataHelper"></param>
        private void DeleteFromTables(IList<string> tables, int tenantId, IDataHelper dataHelper)
        {
            // Runs one DELETE per table in the order given, so callers must pass children before
            // parents. Every row of the tenant is removed from each table.
            ArrayList argsList = new ArrayList();
            argsList.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            
            foreach (string tableName in tables)
            {
                dataHelper.ExecuteSQLNonQuery(
                    string.Format(@"
                    DELETE FROM {0}{1} WHERE engine_tenant_id = @engine_tenant_id
                ", ConfigurationManager.GetBaseSettings().SchemaPrefix, tableName),
                    argsList);
            }
        }

        /// <summary>
        /// Note:  it is a design decision to only instantiate a data
        /// helper once for all delete methods, in order that a future
        /// version may use a pool of connections and the work done
        /// in a dataHelper worker class may use transaction logic while
        /// minimizing the need to manage connections.
        /// </summary>
        /// <param name="externalConfig"></param>
        public void DeleteAllRegistrationData(ExternalConfiguration externalConfig)
        {
            // GetTableAndChildren with ChildrenFirst yields ScormRegistration and the tables that
            // depend on it, ordered so dependents are emptied before the rows they reference. All
            // of it runs in one transaction.
            IList<string> tables = SchemaInfo.Current.GetTableAndChildren("ScormRegistration", SchemaOrdering.ChildrenFirst);
            IDataHelper dh = externalConfig.CreateDataHelper();
            using (var t = new DataHelperTransaction(dh))
            {
                DeleteFromTables(tables, externalConfig.EngineTenant.Id, dh);
                t.Commit();
            }
        }

        /// <summary>
        /// Note:  it is a design decision to only instantiate a data
        /// helper once for all delete methods, in order that a future
        /// version may use a pool of connections and the work done
        /// in a dataHelper worker class may use transaction logic while
        /// minimizing the need to manage connections.
        /// </summary>
        public void DeleteAllData(ExternalConfiguration externalConfig)
        {
            // Defaults to clearing both the tenant tables and the system-side data.
            DeleteAllData(externalConfig, false);
        }

        /// <summary>
        /// Note:  it is a design decision to only instantiate a data
        /// helper once for all delete methods, in order that a future
        /// version may use a pool of connections and the work done
        /// in a dataHelper worker class may use transaction logic while
        /// minimizing the need to manage connections.
        /// </summary>
        public void DeleteAllData(ExternalConfiguration externalConfig, bool systemSchemaOnly)
        {
            // systemSchemaOnly only applies when a system database exists; otherwise the call is
            // rejected before anything is deleted.
            if (systemSchemaOnly && !SystemDataAccess.Enabled)
            {
                throw new ArgumentException(
                    "Using the 'systemSchemaOnly' option is invalid when SystemDatabaseEnabled is false.");
            }

            if (!systemSchemaOnly)
            {
                // Every tenant table, child first, is cleared on a fresh helper without a
                // DataHelperTransaction around the statements.
                IList<string> tables = SchemaInfo.Current.GetOrderedTables("tenant", SchemaOrdering.ChildrenFirst);
                IDataHelper dh = externalConfig.CreateDataHelper();
                DeleteFromTables(tables, externalConfig.EngineTenant.Id, dh);

            }

            // Remove any PENs associated with the tenant
            SystemDataAccess.PensCommands.DissociateCommands(externalConfig.EngineTenant.Id);
            
            // xAPI document and attachment stores are cleared only for a full delete, while
            // statement pipes are deleted in both modes. A failure in any of these is ignored
            // unless xAPI is enabled in system settings, in which case it is rethrown.
            try
            {
                if (!systemSchemaOnly)
                {
                    var facilities = TCAPI.CreateTinCanFacilities(externalConfig);
                    facilities.LargeDocumentStore.Clear();
                    facilities.LargeAttachmentStore.Clear();
                }

                var sfAsyncProcessor = StatementForwardAsyncProcessor.Instance;
                sfAsyncProcessor.DeleteStatementPipes(externalConfig);
            }
            catch (Exception)
            {
                if (ConfigurationManager.GetSystemSettings().XapiEnabled)
                {
                    // would rather just delete the binary files, but its not configured
                    // to do so, so if there was a failure, throw it again
                    throw;
                }
            }

            // Last, the whole tenant's configuration is cleared in the system database when one is
            // in use.
            if (SystemDataAccess.Enabled)
            {
                var scRepository = SqlConfigurationRepository.SystemDatabaseConfigurationRepository();
                scRepository.ClearTenant(externalConfig.EngineTenant.Id);
            }

        }

		#endregion
		#region ResetGlobalDataForRegistration
		/// <summary>
		/// In order to reset global state data, we must set the state 
		/// of Global Objectives, as well as objectives that have been
		/// rolled up from global objectives.  This method will be called 
		/// by DataManager.ResetGlobalData, which iterates over all 
		/// registrations
		/// </summary>
		/// <param name="reg">The registration whose global objectives must be reset</param>
		public void ResetGlobalDataForRegistration(Registration reg, ExternalConfiguration externalConfig, String updateBy)
		{		    
			// The reset runs in one transaction. Each global objective gets the default status and
			// measure values of a newly constructed GlobalObjective and is written back. The reset
			// state is then pushed to other registrations in the same scope, and each shared data
			// item's Data is replaced by a fresh SharedData's default.
			IDataHelper dataHelper = externalConfig.CreateDataHelper();
			dataHelper.EncodeInLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);
            using (var t = new DataHelperTransaction(dataHelper))
            {
                // Constructed only as a source of default values; it is never stored.
                var newObjective = new GlobalObjective();

                foreach (GlobalObjective objective in reg.GlobalObjectives)
                {
                    objective.ProgressMeasureStatus = newObjective.ProgressMeasureStatus;
                    objective.ProgressStatus = newObjective.ProgressStatus;
                    objective.SatisfiedStatus = newObjective.SatisfiedStatus;
                    objective.MeasureStatus = newObjective.MeasureStatus;
                    objective.NormalizedMeasure = newObjective.NormalizedMeasure;
                    // Each row is located by registration id, objective index and tenant, so the
                    // objective objects must carry those from retrieval.
                    UpdateGlobalObjective(externalConfig.EngineTenant.Id, objective, updateBy, dataHelper);
                }

                // Now that we have set the objective values correctly, set any rolled-
                // up objectives that are dependent on the modified objectives...
                UpdateGlobalObjectiveStateToOtherObjectives(externalConfig.EngineTenant.Id, reg.Id, updateBy, dataHelper);

                // Shared data is reset through the value row its SharedDataValId names. For
                // system-global shared data, that row is shared across the scope, so the value
                // other registrations see is reset too.
                var newData = new SharedData();
                foreach (SharedData data in reg.SharedData)
                {
                    data.Data = newData.Data;

                    UpdateSharedData(externalConfig.EngineTenant.Id, data, updateBy, dataHelper);
                }
                t.Commit();
            }
		}

		/// <summary>
		/// Update the state of global objectives from other objectives.
		/// As specified in SN Book 2.6.1, 6.1.4, after a new objective has
		/// been added, the state of each global objective must be rolled up.
		/// </summary>
		/// <exception cref="TorsaNor.ScormContentPlayer.DataHelp.DataHelpException"></exception>
		protected void UpdateGlobalObjectiveStateFromOtherObjectives(ExternalConfiguration cfg, string registrationId, String updateBy, IDataHelper dh)
		{
            // Pulls global objective values into a newly created registration from the other
            // registrations sharing its global_objective_scope. It is called by
            // AddRegistrationDetailsWithDefaults for SCORM 2004 packages.
            ArrayList queryArgs = new ArrayList();
            queryArgs.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            queryArgs.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));
            
            String schema = ConfigurationManager.GetBaseSettings().SchemaPrefix;
			string regInfoSql = string.Format(@"
                SELECT
                    objectives_global_to_system,
                    global_objective_scope
                FROM
                    {0}ScormRegistration r
                INNER JOIN {0}ScormPackage p ON
                    r.engine_tenant_id = p.engine_tenant_id AND
                    r.scorm_package_id = p.scorm_package_id
                WHERE
                    r.engine_tenant_id = @engine_tenant_id AND
                    r.scorm_registration_id = @scorm_registration_id
            ", schema);

            // Reads whether the package marks objectives as global and the registration's stored
            // scope, joining registration to package by tenant and package id.
            DbRow[] registrationData = dh.ExecuteSQLReturnDbRows(regInfoSql, queryArgs);

            // A missing registration is an error, not an empty result, since the caller has just
            // inserted it.
            if (registrationData.Length == 0)
            {
                throw new DataHelpException("Cannot update global objectives for registration that doesn't exist");
            }

            // If the global objectives are not distributed...just finish here
            if (!registrationData[0].GetBoolean("objectives_global_to_system"))
            {
                return;
            }

		    // The scope is used exactly as stored, with no further encoding, because it comes
		    // straight from the column.
		    string globalObjectiveScope = registrationData[0].GetString("global_objective_scope");

			// 2. Get all copies of data in the Registration Data Key Value pair from all
			// database rows that belong to the system...
            ArrayList objectiveArgs = new ArrayList();
            objectiveArgs.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));
            objectiveArgs.Add(new EngineSPParam("@global_objective_scope", globalObjectiveScope));
            // The new registration is excluded through an SPParam typed with the schema's id
            // column type, matching GUID or identity ids.
            objectiveArgs.Add(new SPParam("@new_scorm_registration_id", registrationId, SchemaInfo.Current.IdColumnType));
		    // Column order in this SELECT must match the positional reads in the loop below, from
		    // curIndex 0 for objective_progress_status to 11 for objective_identifier.
		    string getCopiesSql = string.Format(@"
                    SELECT DISTINCT
                        a.objective_progress_status,
                        a.objective_satisfied_status,
                        a.objective_measure_status,
                        a.objective_normalized_measure,
                        a.score_raw,
                        a.score_min,
                        a.score_max,
                        a.completion_status,
                        a.completion_status_value,
                        a.progress_measure_status,
                        a.progress_measure,
                        a.objective_identifier
                    FROM {0}ScormRegistrationGlobalObj a
                    INNER JOIN {0}ScormRegistration b ON
                        a.engine_tenant_id = b.engine_tenant_id AND
                        a.scorm_registration_id = b.scorm_registration_id
                    INNER JOIN {0}ScormPackage c ON
                        a.engine_tenant_id = c.engine_tenant_id AND
                        b.scorm_package_id = c.scorm_package_id
                    WHERE
                        a.engine_tenant_id = @engine_tenant_id AND
                        b.global_objective_scope = @global_objective_scope AND
                        c.objectives_global_to_system != 0 AND
                        a.scorm_registration_id != @new_scorm_registration_id
            ", schema);

		    // The copies are read on a second helper inside a read-uncommitted transaction, so
		    // rows written by other sessions' uncommitted transactions are visible to this read as
		    // well.
		    IDataHelper dh2 = cfg.DataHelperFactory.CreateDataHelper();
		    DbRow[] copiedObjectiveResults;
            using(new DataHelperTransaction(dh2, TransactionType.ReadUncommitted))
            {
                copiedObjectiveResults = dh2.ExecuteSQLReturnDbRows(getCopiesSql, objectiveArgs);
            }
		    dh2 = null;

			// 3. Use the copied data to update all global objective values associated with
			// the new registration ID.
            string updateSql = null;
            // updateParamList is rebuilt for each copied row, while updateSql is built once and
            // reused.
            ArrayList updateParamList;
            int curIndex;
		    // Each distinct row updates this registration's row with the same
		    // objective_identifier. DISTINCT keeps differing value sets for one identifier as
		    // separate rows, each overwriting the previous, so the last row returned decides the
		    // stored values.
		    foreach (DbRow copiedObjective in copiedObjectiveResults)
		    {
                updateParamList = new ArrayList();
                curIndex = 0;
                updateParamList.Add(new EngineSPParam("@objective_progress_status", copiedObjective.GetBoolean(curIndex++)));
                updateParamList.Add(new EngineSPParam("@objective_satisfied_status", copiedObjective.GetBoolean(curIndex++)));
                updateParamList.Add(new EngineSPParam("@objective_measure_status", copiedObjective.GetBoolean(curIndex++)));
                updateParamList.Add(new EngineSPParam("@objective_normalized_measure", copiedObjective.GetDouble(curIndex++)));
                updateParamList.Add(new EngineSPParam("@score_raw", copiedObjective.GetNullableDouble(curIndex++)));
                updateParamList.Add(new EngineSPParam("@score_min", copiedObjective.GetNullableDouble(curIndex++)));
                updateParamList.Add(new EngineSPParam("@score_max", copiedObjective.GetNullableDouble(curIndex++)));
                // completion_status is created through CreateNameConflictSPParam with type BIT,
                // the same way UpdateGlobalObjectiveStateToOtherObjectives binds it.
                updateParamList.Add(SPParam.CreateNameConflictSPParam("@completion_status", copiedObjective.GetBoolean(curIndex++), SPParamType.BIT));
                updateParamList.Add(new EngineSPParam("@completion_status_value", copiedObjective.GetBoolean(curIndex++)));
                updateParamList.Add(new EngineSPParam("@progress_measure_status", copiedObjective.GetBoolean(curIndex++)));
                updateParamList.Add(new EngineSPParam("@progress_measure", copiedObjective.GetNullableDouble(curIndex++)));
                updateParamList.Add(new EngineSPParam("@objective_identifier", copiedObjective.GetString(curIndex++)));
                updateParamList.Add(new EngineSPParam("@scorm_registration_id", registrationId));
                updateParamList.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));

                // The UPDATE text is built from the first row. The where list only names the WHERE
                // columns and keeps them out of SET; its empty identifier value is never bound,
                // because updateParamList, which carries all three key values, is what runs.
                if (String.IsNullOrEmpty(updateSql))
                {
                    ArrayList whereParamList = new ArrayList();
                    whereParamList.Add(new EngineSPParam("@objective_identifier", ""));
                    whereParamList.Add(new EngineSPParam("@scorm_registration_id", registrationId));
                    whereParamList.Add(new EngineSPParam("@engine_tenant_id", cfg.EngineTenant.Id));
                    updateSql = BuildUpdateString(schema + "ScormRegistrationGlobalObj", updateParamList, whereParamList);
                }

                // Uses the caller's helper dh, so the writes belong to the caller's transaction,
                // unlike the read above.
                dh.ExecuteSQLNonQuery(updateSql, updateParamList);
		    }
		}

		#endregion

		#region Add_GlobalObjective_Activity_And_SharedData
		/// <summary>
		/// Adds a row to the RegistrationGlobalObjective table, indicating
		/// a relationship between a particular registration, its global
		/// objective, and the data associated with that objective (stored
		/// in metadata under the specified schema.
		/// </summary>
		/// <param name="registrationId"></param>
		/// <param name="registrationObjectiveId"></param>
        /// <param name="globalObjective"></param>
		/// <param name="dh"></param>
		protected virtual void AddGlobalObjective(int tenantId, String registrationId, int registrationObjectiveId, GlobalObjective globalObjective, String updateBy, IDataHelper dh)
		{
            // Inserts one row per global objective; registrationObjectiveId is the 0-based index
            // that later updates use to find the row.
            ArrayList queryArgs = GetParamsForGlobalObjective(tenantId, registrationId, registrationObjectiveId, globalObjective, updateBy);
		    String query = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistrationGlobalObj", queryArgs);
            dh.ExecuteSQLNonQuery(query, queryArgs);
		}

		/// <summary>
		/// Add data to the Activity table.
		/// </summary>
        /// <param name="registration"></param>
        /// <param name="activity"></param>
        /// <param name="dh"></param>
		/// <returns></returns>
		protected virtual String AddActivity(int tenantId, Registration registration, Activity activity, String updateBy, IDataHelper dh)
		{
		    // AICC sessions are stored before the activity row and are linked to the registration
		    // by id, not to the activity.
		    if (activity.AiccSession != null)
            {
                activity.AiccSession.ScormRegistrationId = registration.Id;
                CreateAiccSession(tenantId, activity.AiccSession, updateBy, dh);
            }

            // The GUID is generated on every call but used only in GUID mode; otherwise the
            // identity value returned by the insert becomes the id.
            String activityId = Guid.NewGuid().ToString();

		    ArrayList paramList = GetParamsForActivity(tenantId, registration.Id, activity, updateBy);
            if (UseGuidAsObjectId)
            {
                paramList.Add(new EngineSPParam("@scorm_activity_id", activityId));
            }

		    String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivity", paramList);

			String insertedId;
            if (UseGuidAsObjectId)
            {
                dh.ExecuteSQLNonQuery(insert, paramList);

                insertedId = activityId;
            }
            else
            {
                insertedId = dh.ExecuteSQLReturnIdentity("scorm_activity_id", insert, paramList).ToString();
            }

            // add equivalent ScormActivityObjective records
		    int ordinal = 0;
		    // Activity objectives are numbered from 0 in list order, under the activity id just
		    // obtained.
		    foreach (ActivityObjective objective in activity.ActivityObjectives)
		    {
                AddActivityObjective(tenantId, insertedId, ordinal, objective, updateBy, dh);
		        ordinal++;
		    }

            // Create the RunTime record
            if (activity.RunTime != null)
            {
                // Activities without runtime data get no ScormActivityRT row, and UpdateActivityRT
                // later finds nothing to update for them.
                AddActivityRunTime(tenantId, insertedId, activity.RunTime, updateBy, dh);
            }
            // The id is written back to the in-memory activity as well as returned, so later
            // updates through the same object can address its row.
            activity.DatabaseIdentifier = insertedId;
            return insertedId;
        }

        /// <summary>
        /// Adds an objective for a specific activity.
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="ordinal"></param>
        /// <param name="activityObjective"></param>
        /// <param name="dh"></param>
        protected virtual void AddActivityObjective(int tenantId, String activityId, int ordinal, ActivityObjective activityObjective, String updateBy, IDataHelper dh)
        {
            // Leaf insert keyed by activity id and ordinal.
            ArrayList paramList = GetParamsForActivityObjective(tenantId, activityId, ordinal, activityObjective, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityObjective", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }
        
        /// <summary>
        /// Write the RunTime information assoiciated with the activity
        /// to the ScormActivityRT table, as well as some sub-objects.
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="activityRunTime"></param>
        /// <param name="dh"></param>
        public virtual void AddActivityRunTime(int tenantId, String activityId, ActivityRunTime activityRunTime, String updateBy, IDataHelper dh)
        {
            // The runtime record row is inserted before its objectives, which are numbered from 0
            // and keyed by the activity id.
            ArrayList paramList = GetParamsForActivityRunTime(tenantId, activityId, activityRunTime, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRT", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);

            int idx = 0;
            foreach (ActivityRunTimeObjective objective in activityRunTime.Objectives)
            {
                AddActivityRunTimeObjective(tenantId, activityId, objective, idx, updateBy, dh);
                idx++;
            }
        }

        /// <summary>
        /// Write the information associated with an activity's objective
        /// to the ScormActivityRTObjective table.
        /// </summary>
        /// <param name="activityId"></param>
        /// <param name="objective"></param>
        /// <param name="ordinal"></param>
        /// <param name="dh"></param>
        protected virtual void AddActivityRunTimeObjective(int tenantId, String activityId, ActivityRunTimeObjective objective, int ordinal, String updateBy, IDataHelper dh)
        {
            // Leaf insert into ScormActivityRTObjective; the ordinal comes from
            // AddActivityRunTime.
            ArrayList paramList = GetParamsForActivityRunTimeObjective(tenantId, activityId, objective, ordinal, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRTObjective", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

		/// <summary>
		/// Moves an existing registration onto another package version by repointing
		/// ScormRegistration.scorm_package_id and each activity's scorm_object_id; runtime rows are
		/// left as they are.
		/// </summary>
		public void UpdateScormPackageOfScormRegistration(String scormRegistrationId, String newScormPackageId, ExternalConfiguration externalConfig)
		{
			Registration	oldReg;
			Package			oldPackage;
			Package			newPackage;
			Hashtable		idMap			= new Hashtable();

			// Both objects are loaded through Retrieve before any write, so the validation below
			// works on stored data.
			oldReg		= Retrieve.Implementation.GetRegistrationInfo(scormRegistrationId, externalConfig);
			oldPackage	= oldReg.Package;
			newPackage	= Retrieve.Implementation.GetPackageInfo(newScormPackageId, externalConfig);

			// Both versions must have the same number of top-level learning objects, and every old
			// item identifier must appear in the new package. Otherwise
			// ScormContentPlayerApplicationException is thrown before any write.
			if (oldPackage.LearningObjects.Length != newPackage.LearningObjects.Length)
			{
				throw new ScormContentPlayerApplicationException("Unable to update registration with new package version because the new package version has a different number of learning objects than the original package.");
			}

			// idMap maps each old object's DatabaseIdentifier to the new object with the same
			// ItemIdentifier; old item intro at id 10 and new intro at id 57 give the entry 10 to
			// 57.
			foreach (LearningObject oLo in oldPackage.AllLearningObjects.Values)
			{
				var	found	= false;

				foreach (LearningObject nLo in newPackage.AllLearningObjects.Values)
				{
					if (oLo.ItemIdentifier == nLo.ItemIdentifier)
					{
						found   = true;
						String id = oLo.DatabaseIdentifier;
						idMap.Add(id, nLo.DatabaseIdentifier);
						break;
					}
				}

				if (!found)
				{
					throw new ScormContentPlayerApplicationException("Unable to update registration with new package version because the old package version has at least one Item Identifier that is not in the new package manifest.");
				}
			}

            IDataHelper dh = externalConfig.CreateDataHelper();
            // The registration and all activities are updated on one helper, and Commit follows
            // only after every activity has been repointed.
            using (var t = new DataHelperTransaction(dh))
            {
                ArrayList updateParamList = new ArrayList();
                updateParamList.Add(new EngineSPParam("@scorm_package_id", newPackage.Id));
                updateParamList.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
                updateParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                ArrayList filterParamList = new ArrayList();
                filterParamList.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
                filterParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                // The registration update binds its key through updateParamList, which also
                // carries the package id being set.
                String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

                // update the registration
                dh.ExecuteSQLNonQuery(BuildUpdateString(schemaPrefix + "ScormRegistration", updateParamList, filterParamList), updateParamList);

                foreach (Activity a in oldReg.Activities)
                {
                    // Every activity's learning object has an entry, because the loop above found
                    // a match for each old object or threw.
                    String newObjectId = idMap[a.ScormObject.DatabaseIdentifier].ToString();

                    // update the activity
                    updateParamList = new ArrayList();
                    // Only scorm_object_id changes on the activity; its id and tenant are listed
                    // again so the WHERE placeholders are bound.
                    updateParamList.Add(new EngineSPParam("@scorm_object_id", newObjectId));
                    updateParamList.Add(new EngineSPParam("@scorm_activity_id", a.DatabaseIdentifier));
                    updateParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                    filterParamList = new ArrayList();
                    filterParamList.Add(new EngineSPParam("@scorm_activity_id", a.DatabaseIdentifier));
                    filterParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                    dh.ExecuteSQLNonQuery(BuildUpdateString(schemaPrefix + "ScormActivity", updateParamList, filterParamList), updateParamList);
                }

                t.Commit();
            }
		}		

		#endregion
		#region UpdateRunTime/SSP

		#region UpdateRuntimeData
		/// <summary>
		/// Note:  it is a design decision to only instantiate a data
		/// helper once for all delete methods, in order that a future
		/// version may use a pool of connections and the work done
		/// in a dataHelper worker class may use transaction logic while
		/// minimizing the need to manage connections.
		/// </summary>
		public void UpdateRunTimeData(XmlDocument runtimeXmlDoc, String updateBy, ExternalConfiguration externalConfig)
		{
			// Applies a RunTimeData XML document from the player to a registration; the root
			// element's RegistrationId attribute names the registration.
			var registrationId = XmlFunctions.GetStringAttribute((XmlElement)runtimeXmlDoc.DocumentElement, "RegistrationId");
			var clobData	= Retrieve.Implementation.GetClobbedRuntimeData(registrationId, externalConfig);

			// if there's any data, we're dealing with a clob registration
			if (clobData != null)
			{
				// Non-null clob data means the registration keeps its runtime state in
				// runtime_data. The whole update then goes through UpdateRuntimeDataAsClob, and
				// none of the row updates below run.
				UpdateRuntimeDataAsClob(runtimeXmlDoc, updateBy, externalConfig);
                return;
			}

			IDataHelper dh				= externalConfig.CreateDataHelper();
            // Statements of the first transaction go through BatchingDataHelperWrapper over dh,
            // whose Latin-encoding flag is set explicitly. The SSP bucket transaction later uses
            // dh directly.
            IDataHelper batchingDh      = new BatchingDataHelperWrapper(dh);
            batchingDh.EncodeInLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);

            ISystemSettings settings = ConfigurationManager.GetSystemSettings();
            // The root activity id and the registration parameters are computed before the lock is
            // taken; the root id decides whether the registration counts as complete.
            String rootActivityId = GetRootActivityId(dh, externalConfig, registrationId);
            ArrayList regParams = GetCommonRegistrationUpdateParams(registrationId, runtimeXmlDoc, updateBy, externalConfig, rootActivityId);
            
            ArrayList regWhereParams = new ArrayList();
            regWhereParams.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            regWhereParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            XmlNodeList sharedDataSet;
            
            //Change in locking mechanism: updating runtime data will be the only call that 
            //can obtain a lock, but its retrieve calls will still check.
            using (DbLock dbLock = new DbLock(RUNTIME_DATA_LOCK_PREFIX + registrationId, settings.UpdateRunTimeDataLockExpireSeconds, settings.UpdateRunTimeDataLockWaitSeconds, externalConfig))
            {
                // Since we've already separated the database type, we'll use the same transaction and
                // data helper across database types...

                // first, we need to start a transaction, and ensure referential integrity
                using (var t = new DataHelperTransaction(batchingDh))
                {
                    // The registration row is updated first: suspended activity, update dates, and
                    // first-access and completion dates through COALESCE, so dates already stored
                    // are kept.
                    var coalesceColumns = new List<string>(new[] { "completed_dt_utc", "firstaccess_dt_utc" });
                    batchingDh.ExecuteSQLNonQuery(BuildCoalescedUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistration", regParams, coalesceColumns, regWhereParams), regParams);
                    // 1. Update the ScormActivity and associated SSPDatum tables.
                    XmlNodeList activityList = runtimeXmlDoc.SelectNodes("//Activity");

                    // Each Activity element updates its ScormActivity row, its objectives and its
                    // runtime record.
                    foreach (XmlElement actElem in activityList)
                    {
                        UpdateActivity(externalConfig.EngineTenant.Id, actElem, updateBy, batchingDh);
                    }

                    // Bare ActivityRunTime elements are applied only when the document has no
                    // Activity elements at all.
                    if (activityList.Count == 0)
                    {
                        //For LMS passthrough support, update ScormActivityRT Only!
                        foreach (XmlElement actElem in runtimeXmlDoc.SelectNodes("//ActivityRunTime"))
                        {
                            UpdateActivityRT(externalConfig.EngineTenant.Id, actElem, updateBy, batchingDh);
                        }
                    }

                    // 2. update GlobalObjecitve table(s) and mapping table(s)
                    sharedDataSet = runtimeXmlDoc.SelectNodes("//GlobalObjective");

                    // sharedDataSet holds the GlobalObjective elements despite its name. Its count
                    // is reused after the transactions to decide whether propagation runs.
                    if (sharedDataSet.Count > 0)
                    {
                        foreach (XmlElement globObjElem in sharedDataSet)
                        {
                            UpdateGlobalObjective(externalConfig.EngineTenant.Id, globObjElem, updateBy, batchingDh);
                        }
                    }

                    // 3. update shared data table(s) and mapping table(s)
                    XmlNodeList sharedDataList = runtimeXmlDoc.SelectNodes("//SharedData");

                    // Each SharedData element updates the value row named by its SharedDataValId.
                    foreach (XmlElement dataElem in sharedDataList)
                    {
                        UpdateSharedData(externalConfig.EngineTenant.Id, dataElem, updateBy, batchingDh);
                    }

                    // This commit covers the registration row, activities, global objectives and
                    // shared data together.
                    t.Commit();
                }

                // now that the complex insertions are done, do the simple, less critical ones
                using (var t = new DataHelperTransaction(dh))
                {
                    // This second transaction runs on dh directly, so buckets commit separately
                    // from the first transaction.
                    XmlNodeList bucketList;

                    // insert the ScormRegistrationSSPBucket table
                    bucketList = runtimeXmlDoc.SelectNodes("//SSPBucket");
                    // The highest bucket index is read once before the loop, so each incoming
                    // bucket is compared with the state before this call; see UpdateSSPBucket.
                    int maxBucketId = FindMaxSSPBucketId(externalConfig.EngineTenant.Id, registrationId, dh);
                    foreach (XmlElement bucketElem in bucketList)
                    {
                        UpdateSSPBucket(externalConfig.EngineTenant.Id, bucketElem, registrationId, maxBucketId, updateBy, dh);
                    }

                    t.Commit();
                }

                // Now that we have set the objective values correctly, set any rolled-
                // up objectives that are dependent on the modified objectives...
                if (sharedDataSet.Count > 0)
                {
                    // Propagation to other registrations in the same scope happens only when the
                    // document carried global objectives. It still runs under the lock, but after
                    // both commits and outside any DataHelperTransaction opened here.
                    UpdateGlobalObjectiveStateToOtherObjectives(externalConfig.EngineTenant.Id, registrationId, updateBy, dh);
                }
            }
		}

        /// <summary>
        /// Builds the SET values shared by the row path and the clob path. Registration id and
        /// tenant are included so the WHERE placeholders are bound.
        /// </summary>
        private ArrayList GetCommonRegistrationUpdateParams(String registrationId, XmlDocument runtimeXmlDoc, String updateBy, ExternalConfiguration externalConfig, String rootActivityId)
        {
            // generic params
            String suspendedActivityId = XmlFunctions.GetStringAttribute(runtimeXmlDoc.DocumentElement, "SuspendedActivityId");
            

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@suspended_activity_id", suspendedActivityId));
            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            // LastAccessDate and FirstAccessDate attributes, when they parse as ISO 8601, override
            // the current UTC time. Both callers coalesce firstaccess_dt_utc, so it only fills an
            // empty column.
            paramList.Add(GetDateParameterFromAttributeOrDefault(runtimeXmlDoc.DocumentElement, "LastAccessDate", "@update_dt_utc", DateTime.UtcNow));
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            paramList.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            paramList.Add(GetDateParameterFromAttributeOrDefault(runtimeXmlDoc.DocumentElement, "FirstAccessDate", "@firstaccess_dt_utc", DateTime.UtcNow));
            
            NullableDateTime completedDate =
                NullableDateTime.FromIso8601String(XmlFunctions.GetStringAttribute(runtimeXmlDoc.DocumentElement,
                                                                                   "CompletedDate"));

            // An explicit CompletedDate attribute wins. Otherwise the current UTC time is used,
            // but only when the root activity is complete. Failing both, the parameter is omitted
            // and the column is not touched.
            if (completedDate != null)
            {
                paramList.Add(new EngineSPParam("@completed_dt_utc", completedDate.Value));
            }
            else if (IsRegistrationComplete(runtimeXmlDoc, rootActivityId))
            {
                paramList.Add(new EngineSPParam("@completed_dt_utc", DateTime.UtcNow));
            }

            return paramList;
        }

        /// <summary>
        /// Returns a parameter holding the attribute's ISO 8601 date, or defaultDt when
        /// NullableDateTime.FromIso8601String yields null for the attribute's value.
        /// </summary>
        private EngineSPParam GetDateParameterFromAttributeOrDefault(XmlElement element, String name, String parameterName,
            DateTime defaultDt)
        {
            NullableDateTime dt = NullableDateTime.FromIso8601String(XmlFunctions.GetStringAttribute(element, name));
            if (dt != null)
            {
                EngineSPParam param = new EngineSPParam(parameterName, dt.Value);
                return param;
            }

            return new EngineSPParam(parameterName, defaultDt);
        }

        /// <summary>
        /// Clob path of UpdateRunTimeData: loads the full registration, applies the XML in memory
        /// and writes the regenerated clob together with the common registration parameters in a
        /// single coalesced UPDATE. It takes no DbLock and opens no transaction.
        /// </summary>
        private void UpdateRuntimeDataAsClob(XmlDocument runtimeXmlDoc, String updateBy, ExternalConfiguration externalConfig)
        {
            runtimeXmlDoc.SelectNodes("//SharedData");
            IDataHelper dh = externalConfig.CreateDataHelper();
            String registrationId = XmlFunctions.GetStringAttribute(runtimeXmlDoc.DocumentElement, "RegistrationId");
            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            
            Registration reg = Retrieve.Implementation.GetRegistrationInfo(registrationId, externalConfig);
            // The XML is merged into the loaded registration, so the clob written below reflects
            // both the stored state and this document.
            reg.Update(runtimeXmlDoc);

            // The root activity is taken from the in-memory registration here, instead of from the
            // database query used on the row path.
            var root = reg.GetRootActivity();
            ArrayList paramList = GetCommonRegistrationUpdateParams(registrationId, runtimeXmlDoc, updateBy, externalConfig, root.DatabaseIdentifier);
            // runtime_data is added to the common parameters, so the clob and the registration
            // dates are written in one statement.
            paramList.Add(new EngineSPParam("@runtime_data", reg.GenerateRuntimeClob()));

            ArrayList filterParams = new ArrayList();
            filterParams.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            filterParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            var coalesce = new List<string>(new[] { "completed_dt_utc", "firstaccess_dt_utc" });
            string update = BuildCoalescedUpdateString(schemaPrefix + "ScormRegistration", paramList, coalesce, filterParams);

            dh.EncodeInLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);

            dh.ExecuteSQLNonQuery(update, paramList);
        }

        /// <summary>
        /// Gets the first activity that doesn't have a parent.
        /// </summary>
        /// <param name="dh"></param>
        /// <param name="config"></param>
        /// <param name="scormRegistrationId"></param>
        /// <returns></returns>
        private string GetRootActivityId(IDataHelper dh, ExternalConfiguration config, String scormRegistrationId)
        {
            // The root is the registration's activity whose learning object never appears as a
            // child in ScormObjectHierarchy; ExecuteSQLReturnString returns its id as a string.
            ArrayList queryArgs = new ArrayList();
            queryArgs.Add(new EngineSPParam("@engine_tenant_id", config.EngineTenant.Id));
            queryArgs.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));

            String query = @"SELECT a.scorm_activity_id FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormActivity a
                            WHERE a.engine_tenant_id = @engine_tenant_id AND
                                a.scorm_registration_id = @scorm_registration_id AND
                                NOT EXISTS
                                (
                                    SELECT oh.child_scorm_object_id FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormObjectHierarchy oh
                                    WHERE 
                                        oh.engine_tenant_id = @engine_tenant_id AND
                                        oh.child_scorm_object_id = a.scorm_object_id
                                )";

            return dh.ExecuteSQLReturnString(query, queryArgs);
        }

        /// <summary>
        /// Determines if the given package/registration is complete based on the runtime data.
        /// To determine completion, we need to determine the root activity, then determine if its complete.
        /// </summary>
        /// <param name="runtimeXmlDoc"></param>
        /// <returns></returns>
        private bool IsRegistrationComplete(XmlDocument runtimeXmlDoc, string rootActivityId)
        {
            // Looks for an Activity element directly under the RunTimeData root whose dbid equals
            // the root id; if there is none, the registration is treated as not complete.
            var rootElem = (XmlElement) runtimeXmlDoc.SelectSingleNode("/RunTimeData/Activity[@dbid='" + rootActivityId + "']");
            if (rootElem == null)
            {
                return false;
            }

            // if the progress and completion status are completed, we can return
            // true to indicate that the registration is complete.
            int progressStatus = XmlFunctions.GetIntAttribute(rootElem, "AttemptProgressStatus");
            // AttemptProgressStatus and AttemptCompletionStatus must both be 1; progress 1 with
            // completion 0 gives false.
            int completionStatus = XmlFunctions.GetIntAttribute(rootElem, "AttemptCompletionStatus");
            return progressStatus == 1 &&
                   completionStatus == 1;
        }

		#endregion
		#region AddScormRegistration
		/// <summary>
		/// Adds a scorm registration
		/// </summary>
		/// <param name="externalRegistrationId"> </param>
		/// <param name="packageId"> The packageId associated with the registration
		/// you want to add</param>
		/// <param name="updateBy"></param>
		/// <param name="dataHelper"> </param>
		/// <returns>the id of the new registration</returns>
		public String AddScormRegistration(ExternalRegistrationId externalRegistrationId, String packageId, Boolean forCredit, String updateBy, ExternalConfiguration externalConfig, IDataHelper dataHelper)
		{
			// Inserts the ScormRegistration row and returns its id, either a new GUID or the
			// identity value. Child rows are added separately by
			// AddRegistrationDetailsWithDefaults.
			String newRegistrationId;
            bool encoding = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);

			// generate a new registration ID.
			String myRegId = Guid.NewGuid().ToString();

			ArrayList paramList = new ArrayList();
			paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
			if (UseGuidAsObjectId)
			{
				paramList.Add(new EngineSPParam("@scorm_registration_id", myRegId));
			}
			paramList.Add(new EngineSPParam("@scorm_package_id", packageId));
			
			// The global objective scope is derived from the external registration id and
			// Latin-encoded when persistence requires it. AddSharedData and the global objective
			// queries match on this stored value.
			var scope = Integration.Implementation.GetGlobalObjectiveScopeFromExternalRegId(externalRegistrationId, externalConfig);
			paramList.Add(new EngineSPParam("@global_objective_scope", encoding ? CommonFunctions.EncodeToLatinCharSet(scope) : scope));

			// External-id parameters come from the external id itself; BuildColumnNames and
			// BuildRowValues below must name the same columns and placeholders.
			paramList.AddRange((ArrayList)externalRegistrationId.BuildSPParams());
			paramList.Add(new EngineSPParam("@update_by", updateBy));
			paramList.Add(new EngineSPParam("@suspended_activity_id", null));
			paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
			paramList.Add(new EngineSPParam("@update_dt_utc", DateTime.UtcNow));
			paramList.Add(new EngineSPParam("@create_dt_utc", DateTime.UtcNow));
			paramList.Add(new EngineSPParam("@created_for_credit", forCredit));

			// The INSERT is assembled by hand because the external-id columns and placeholders
			// come from BuildColumnNames and BuildRowValues. The column and value lists must stay
			// in the same order, and the id column appears in both only in GUID mode.
			String insert = @"
                INSERT INTO " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormRegistration
                ( ";
			
			if (UseGuidAsObjectId)
			{
				insert += @"scorm_registration_id,
                  ";
			}
			        
			insert += @"scorm_package_id,
                    global_objective_scope, " + externalRegistrationId.BuildColumnNames() + @",
                    update_by,
                    suspended_activity_id,
                    update_dt,
                    update_dt_utc,
                    engine_tenant_id,
                    create_dt_utc,
                    created_for_credit
                )
                VALUES
                (
                  ";

			if (UseGuidAsObjectId)
			{
				insert += "@scorm_registration_id, ";
			}

			insert +=  @"@scorm_package_id, @global_objective_scope, " + externalRegistrationId.BuildRowValues() + @", @update_by, @suspended_activity_id, @update_dt, @update_dt_utc, @engine_tenant_id, @create_dt_utc, @created_for_credit)";

			// Same id rule as the other inserts: in GUID mode the generated id is returned,
			// otherwise the identity value read back from scorm_registration_id.
			if(UseGuidAsObjectId)
			{
				dataHelper.ExecuteSQLNonQuery(insert, paramList);
				newRegistrationId = myRegId.ToString();
			}
			else 
			{
				newRegistrationId = dataHelper.ExecuteSQLReturnIdentity("scorm_registration_id", insert, paramList).ToString();
			}

			return newRegistrationId;
		}
		#endregion
		#region UpdateSharedData

        /// <summary>
        /// Updates the value row named by SharedDataValId with the element's Data attribute. Since
        /// the value row may be shared across a scope, the change is visible to every registration
        /// mapped to it.
        /// </summary>
        protected void UpdateSharedData(int tenantId, XmlElement elSharedData, String updateBy,
										IDataHelper dh)
		{
			string svId = XmlFunctions.GetStringAttribute(elSharedData, "SharedDataValId");
			var data = XmlFunctions.GetStringAttribute(elSharedData, "Data");

			ArrayList valueParamList = new ArrayList();

			// Data is Latin-encoded according to the helper's flag, which UpdateRunTimeData sets
			// before calling.
			valueParamList.Add(new EngineSPParam("@data", dh.EncodeInLatinCharSet ? CommonFunctions.EncodeToLatinCharSet(data) : data));
			valueParamList.Add(new EngineSPParam("@update_by", updateBy));
			valueParamList.Add(new EngineSPParam("@update_dt", DateTime.Now));
			valueParamList.Add(new EngineSPParam("@scorm_shared_data_value_id", svId));
			valueParamList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

			ArrayList valueWhereParams = new ArrayList();

			valueWhereParams.Add(new EngineSPParam("@scorm_shared_data_value_id", svId));
			valueWhereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));

			dh.ExecuteSQLNonQuery(BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistrationSharedDataVal", valueParamList, valueWhereParams), valueParamList);
		}
        /// <summary>
        /// The same update driven by an in-memory SharedData; ResetGlobalDataForRegistration uses
        /// it with the default data value.
        /// </summary>
        protected void UpdateSharedData(int tenantId, SharedData sd, String updateBy, IDataHelper dh)
        {
            ArrayList sdParamList = new ArrayList();

            sdParamList.Add(new EngineSPParam("@data", dh.EncodeInLatinCharSet ? CommonFunctions.EncodeToLatinCharSet(sd.Data.InnerString) : sd.Data.InnerString));
            sdParamList.Add(new EngineSPParam("@update_by", updateBy));
            sdParamList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            sdParamList.Add(new EngineSPParam("@scorm_shared_data_value_id", sd.SharedDataValId));
            sdParamList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            ArrayList sdWhereParams = new ArrayList();

            sdWhereParams.Add(new EngineSPParam("@scorm_shared_data_value_id", sd.SharedDataValId));
            sdWhereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            dh.ExecuteSQLNonQuery(BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistrationSharedDataVal", sdParamList, sdWhereParams), sdParamList);
        }
		#endregion
		#region UpdateGlobalObjectiveStateToOtherObjectives
		/// <summary>
		/// Propagate changes in the state of this global objective to other 
		/// local objectives if they happen to have rolled up from this 
		/// globoal objective.
		/// </summary>
		/// <exception cref="DataHelpException"></exception>
		protected void UpdateGlobalObjectiveStateToOtherObjectives(int tenantId, String registrationId, String updateBy, IDataHelper dh)
		{
            // Pushes this registration's global objective values to every other registration that
            // shares its scope and whose package marks objectives as global. It is used after
            // runtime updates and resets.
            ArrayList queryArgs = new ArrayList();
            queryArgs.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            queryArgs.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            String schema = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            // 1. Get this registration's Global Objective dateBlock and globalObjectiveScope
		    string regInfoSql = string.Format(@"
                SELECT
                    objectives_global_to_system,
                    global_objective_scope
                FROM
                    {0}ScormRegistration r
                INNER JOIN {0}ScormPackage p ON
                    r.engine_tenant_id = p.engine_tenant_id AND
                    r.scorm_package_id = p.scorm_package_id
                WHERE
                    r.engine_tenant_id = @engine_tenant_id AND
                    r.scorm_registration_id = @scorm_registration_id
            ", schema);
            DbRow[] registrationData = dh.ExecuteSQLReturnDbRows(regInfoSql, queryArgs);

            // A missing registration raises DataHelpException; a package with non-global
            // objectives returns without writing.
            if (registrationData.Length == 0)
            {
                throw new DataHelpException("Cannot update global objectives for registration that doesn't exist");
            }

            // If the global objectives are not distributed...just finish here
            if (!registrationData[0].GetBoolean("objectives_global_to_system"))
            {
                return;
            }

            string globalObjectiveScope = registrationData[0].GetString("global_objective_scope");

			// 2. Get this registration's global objective data...
		    string getThisRegistrationDataSql = string.Format(@"
                SELECT DISTINCT
                    objective_progress_status,
                    objective_satisfied_status,
                    objective_measure_status,
                    objective_normalized_measure,
                    score_raw,
                    score_min,
                    score_max,
                    completion_status,
                    completion_status_value,
                    progress_measure_status,
                    progress_measure,
                    objective_identifier
                FROM
                    {0}ScormRegistrationGlobalObj
                WHERE
                    scorm_registration_id = @scorm_registration_id AND
                    engine_tenant_id = @engine_tenant_id
            ", schema);
		    // Values are read from this registration's stored rows, so callers must write its
		    // objectives first, as UpdateRunTimeData and ResetGlobalDataForRegistration do.
		    DbRow[] registrationGlobalObjectiveData = dh.ExecuteSQLReturnDbRows(getThisRegistrationDataSql, queryArgs);

            ArrayList getCopiesArgs = new ArrayList();
            getCopiesArgs.Add(new EngineSPParam("@global_objective_scope", globalObjectiveScope));
            getCopiesArgs.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            getCopiesArgs.Add(new EngineSPParam("@engine_tenant_id", tenantId));

			// 3. Get all copies of data in the Registration Data Key Value pair from all
			// database rows that belong to the system...
			//
			// all registration information that has:
			//    1. the same tenant ID
			//    2. the same global objective scope
			//    3. a different registration ID
			string getCopiesSql = string.Format(@"
                SELECT
                    a.scorm_registration_id
                FROM
                    {0}ScormRegistration a
                INNER JOIN {0}ScormPackage b ON
                    a.engine_tenant_id = b.engine_tenant_id AND
                    a.scorm_package_id = b.scorm_package_id
                WHERE
                    a.engine_tenant_id = @engine_tenant_id AND
                    a.global_objective_scope = @global_objective_scope AND
                    b.objectives_global_to_system != 0 AND
                    a.scorm_registration_id != @scorm_registration_id
            ", schema);
		    // Only registration ids are fetched; the update below targets all of them at once
		    // through an IN list.
		    DbRow[] copiedRegistrationResults = dh.ExecuteSQLReturnDbRows(getCopiesSql, getCopiesArgs);

			int copiedObjectiveCount = copiedRegistrationResults.Length;

			
			// 4. Use the original registration data that was copied to update all 
			// global objective values associated with the copied registration(s).
			if (copiedObjectiveCount > 0)
			{
				string copiedRegistrationIds = "";

			    // Ids are joined with commas and quoted in GUID mode: identity ids 12 and 15 give
			    // 12,15, while GUID ids each appear in single quotes. The Substring call drops the
			    // final trailing comma.
			    string quote = UseGuidAsObjectId ? "'" : "";
				for (int i = 0; i < copiedObjectiveCount; i++)
				{
					copiedRegistrationIds += quote + copiedRegistrationResults[i].GetString(0) + quote + ",";
				}

				// chop off the last ", "
                copiedRegistrationIds = copiedRegistrationIds.Substring(0, copiedRegistrationIds.Length - 1);

			    // The IN list is inserted into the SQL text itself, while all values and the
			    // tenant are bound as parameters.
			    string updateStatement = string.Format(@"
                    UPDATE
                        {0}ScormRegistrationGlobalObj
                    SET
                        objective_progress_status = @objective_progress_status,
                        objective_satisfied_status = @objective_satisfied_status,
                        objective_measure_status = @objective_measure_status,
                        objective_normalized_measure = @objective_normalized_measure,
                        score_raw = @score_raw,
                        score_min = @score_min,
                        score_max = @score_max,
                        completion_status = @completion_status,
                        completion_status_value = @completion_status_value,
                        progress_measure_status = @progress_measure_status,
                        progress_measure = @progress_measure
                    WHERE
                        engine_tenant_id = @engine_tenant_id AND
                        objective_identifier = @objective_identifier AND
                        scorm_registration_id IN ({1})
                ", schema, copiedRegistrationIds);

				// One UPDATE runs per objective of this registration, matching on
				// objective_identifier in every copied registration; an identifier absent
				// elsewhere updates nothing.
				for (int i = 0; i < registrationGlobalObjectiveData.Length; i++)
				{
					ArrayList updateArgs = new ArrayList();
                    int curIndex = 0;

                    // Only the values of this registration's row are bound; the target
                    // registrations come from the IN list, not from a parameter.
                    updateArgs.Add(new EngineSPParam("@engine_tenant_id", tenantId));
                    updateArgs.Add(new EngineSPParam("@objective_progress_status", registrationGlobalObjectiveData[i].GetBoolean(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@objective_satisfied_status", registrationGlobalObjectiveData[i].GetBoolean(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@objective_measure_status", registrationGlobalObjectiveData[i].GetBoolean(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@objective_normalized_measure", registrationGlobalObjectiveData[i].GetDouble(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@score_raw", registrationGlobalObjectiveData[i].GetNullableDouble(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@score_min", registrationGlobalObjectiveData[i].GetNullableDouble(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@score_max", registrationGlobalObjectiveData[i].GetNullableDouble(curIndex++)));
                    updateArgs.Add(SPParam.CreateNameConflictSPParam("@completion_status", registrationGlobalObjectiveData[i].GetBoolean(curIndex++), SPParamType.BIT));
                    updateArgs.Add(new EngineSPParam("@completion_status_value", registrationGlobalObjectiveData[i].GetBoolean(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@progress_measure_status", registrationGlobalObjectiveData[i].GetBoolean(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@progress_measure", registrationGlobalObjectiveData[i].GetNullableDouble(curIndex++)));
                    updateArgs.Add(new EngineSPParam("@objective_identifier", registrationGlobalObjectiveData[i].GetString(curIndex++)));

					dh.ExecuteSQLNonQuery(updateStatement, updateArgs);
				}
			}
		}

		#endregion
		#region UpdateActivity
		/// <summary>
		/// Updates the data needed for an activity for a particular registration
		/// in the ScormActivity table.
		/// </summary>
        /// <param name="data"></param>
		/// <param name="dh"></param>
		protected void UpdateActivity(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
		{
            // Reads every tracked attribute of an Activity element and rewrites its ScormActivity
            // row by dbid, then its objectives and runtime record.
            String id = XmlFunctions.GetStringAttribute(data, "dbid");
            int activityProgressStatus = XmlFunctions.GetIntAttribute(data, "ActivityProgressStatus");
            int activityAttemptCount = XmlFunctions.GetIntAttribute(data, "ActivityAttemptCount");
            int attemptProgressStatus = XmlFunctions.GetIntAttribute(data, "AttemptProgressStatus");
            int attemptCompletionAmountStatus = XmlFunctions.GetIntAttribute(data, "AttemptCompletionAmountStatus");
            Double attemptCompletionAmount = XmlFunctions.GetDoubleAttribute(data, "AttemptCompletionAmount");
            int attemptCompletionStatus = XmlFunctions.GetIntAttribute(data, "AttemptCompletionStatus");
            int active = XmlFunctions.GetIntAttribute(data, "Active");
            int suspended = XmlFunctions.GetIntAttribute(data, "Suspended");
            int included = XmlFunctions.GetIntAttribute(data, "Included");
            int ordinal = XmlFunctions.GetIntAttribute(data, "Ordinal");
            int selectedChildren = XmlFunctions.GetIntAttribute(data, "SelectedChildren");
            int randomizedChildren = XmlFunctions.GetIntAttribute(data, "RandomizedChildren");
            int prevAttemptProgressStatus = XmlFunctions.GetIntAttribute(data, "PrevAttemptProgressStatus");
            int prevAttemptCompletionStatus = XmlFunctions.GetIntAttribute(data, "PrevAttemptCompletionStatus");
            int attemptedDuringThisAttempt = XmlFunctions.GetIntAttribute(data, "AttemptedDuringThisAttempt");
            DateTime firstCompletionTimestampUtc = XmlFunctions.GetDateTimeAttribute(data, "FirstCompletionTimestampUtc");
            DateTime activityStartTimestampUtc = XmlFunctions.GetDateTimeAttribute(data, "ActivityStartTimestampUtc");
            DateTime attemptStartTimestampUtc = XmlFunctions.GetDateTimeAttribute(data, "AttemptStartTimestampUtc");
            long activityAbsoluteDuration = XmlFunctions.GetLongAttribute(data, "ActivityAbsoluteDuration");
            long attemptAbsoluteDuration = XmlFunctions.GetLongAttribute(data, "AttemptAbsoluteDuration");
            long activityExperiencedDurationTracked = XmlFunctions.GetLongAttribute(data, "ActivityExperiencedDurationTracked");
            long attemptExperiencedDurationTracked = XmlFunctions.GetLongAttribute(data, "AttemptExperiencedDurationTracked");
            long activityExperiencedDurationReported = XmlFunctions.GetLongAttribute(data, "ActivityExperiencedDurationReported");
            long attemptExperiencedDurationReported = XmlFunctions.GetLongAttribute(data, "AttemptExperiencedDurationReported");
            long mostRecentLti13Timestamp = XmlFunctions.GetLongAttribute(data, "MostRecentLti13Timestamp");

            ArrayList paramList = new ArrayList();

            paramList.Add(new EngineSPParam("@activity_progress_status", activityProgressStatus));
            paramList.Add(new EngineSPParam("@activity_attempt_count", activityAttemptCount));
            paramList.Add(new EngineSPParam("@attempt_progress_status", attemptProgressStatus));
            paramList.Add(new EngineSPParam("@attempt_completion_amount_stat", attemptCompletionAmountStatus));
            paramList.Add(new EngineSPParam("@attempt_completion_amount", attemptCompletionAmount));
            paramList.Add(new EngineSPParam("@attempt_completion_status", attemptCompletionStatus));
            paramList.Add(new EngineSPParam("@active", active));
            paramList.Add(new EngineSPParam("@suspended", suspended));
            paramList.Add(new EngineSPParam("@included", included));
            paramList.Add(new EngineSPParam("@ordinal", ordinal));
            paramList.Add(new EngineSPParam("@selected_children", selectedChildren));
            paramList.Add(new EngineSPParam("@randomized_children", randomizedChildren));
            paramList.Add(new EngineSPParam("@prev_attempt_progress_status", prevAttemptProgressStatus));
            paramList.Add(new EngineSPParam("@prev_attempt_completion_status", prevAttemptCompletionStatus));
            paramList.Add(new EngineSPParam("@attempted_during_this_attempt", attemptedDuringThisAttempt));
            paramList.Add(new EngineSPParam("@first_completion_timestamp_utc", firstCompletionTimestampUtc));
            paramList.Add(new EngineSPParam("@activity_start_timestamp_utc", activityStartTimestampUtc));
            paramList.Add(new EngineSPParam("@attempt_start_timestamp_utc", attemptStartTimestampUtc));
            
            // All six duration columns depend on ActivityAbsoluteDuration alone. If that value
            // reads as long.MinValue, none of them is set and the stored durations stay as they
            // are, even when other duration attributes are present.
            if (activityAbsoluteDuration != long.MinValue)
            {
                paramList.Add(new EngineSPParam("@activity_absolute_dur", activityAbsoluteDuration));
                paramList.Add(new EngineSPParam("@attempt_absolute_dur", attemptAbsoluteDuration));
                paramList.Add(new EngineSPParam("@activity_exp_dur_tracked", activityExperiencedDurationTracked));
                paramList.Add(new EngineSPParam("@attempt_exp_dur_tracked", attemptExperiencedDurationTracked));
                paramList.Add(new EngineSPParam("@activity_exp_dur_reported", activityExperiencedDurationReported));
                paramList.Add(new EngineSPParam("@attempt_exp_dur_reported", attemptExperiencedDurationReported));
            }
            // The attribute is written only once an LTI 1.3 score has been accepted; until then the column keeps -1.
            if (mostRecentLti13Timestamp != long.MinValue)
            {
                paramList.Add(new EngineSPParam("@most_recent_lti13_timestamp", mostRecentLti13Timestamp));
            }

            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            // Id and tenant are in the SET list too, so the WHERE placeholders are bound;
            // BuildUpdateString excludes them from the assignments.
            paramList.Add(new EngineSPParam("@scorm_activity_id", id));
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            ArrayList whereParams = new ArrayList();
            whereParams.Add(new EngineSPParam("@scorm_activity_id", id));
            whereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            dh.ExecuteSQLNonQuery(BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivity", paramList, whereParams), paramList);

            // Update the Objectives
            XmlNodeList objectivesList = data.SelectNodes("ActivityObjective");
            // Child ActivityObjective elements are updated in place, row by row.
            foreach (XmlElement objectiveElem in objectivesList)
            {
                UpdateActivityObjective(tenantId, objectiveElem, updateBy, dh);
            }

            // Update the RunTime data
            XmlElement rtElem = (XmlElement)data.SelectSingleNode("ActivityRunTime");
            // The runtime record is rewritten only when an ActivityRunTime child exists, and its
            // child tables are rebuilt as part of that update.
            if (rtElem != null)
            {
                UpdateActivityRT(tenantId, rtElem, updateBy, dh);
            }
        }
		#endregion
		#region UpdateGlobalObjective

		protected void UpdateGlobalObjective(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
		{
            // Parses the GlobalObjective element into a GlobalObjective and updates its row
            // through the overload below.
            GlobalObjective globalObjective = new GlobalObjective(data);
            UpdateGlobalObjective(tenantId, globalObjective, updateBy, dh);
		}

        protected void UpdateGlobalObjective(int tenantId, GlobalObjective globalObjective, String updateBy, IDataHelper dh)
        {
            // The row is found by registration id, objective index and tenant; the index passed to
            // GetParamsForGlobalObjective is the same value that identifies the row.
            ArrayList paramList = GetParamsForGlobalObjective(tenantId, globalObjective.ScormRegistrationId, globalObjective.Index, globalObjective, updateBy);

            ArrayList whereParamList = new ArrayList();
            whereParamList.Add(new EngineSPParam("@scorm_registration_id", globalObjective.ScormRegistrationId));
            whereParamList.Add(new EngineSPParam("@scorm_registration_obj_id", globalObjective.Index));
            whereParamList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            dh.ExecuteSQLNonQuery(BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistrationGlobalObj", paramList, whereParamList), paramList);
        }
		#endregion
		#region UpdateSSPBucket
		/// <summary>
		/// Find the largest bucket index in ScormRegistrationSSPBucket
		/// that is associated with this registration ID.
		/// </summary>
		/// <param name="registrationId"></param>
		/// <param name="dataHelper"></param>
		/// <returns></returns>
		/// <exception cref="DataHelpException"></exception>
		/// <exception cref="ScormContentPlayerApplicationException"></exception>
		protected int FindMaxSSPBucketId(int tenantId, String registrationId, IDataHelper dataHelper)
		{
            // Bucket indexes are scoped per registration and tenant.
            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@scorm_registration_id", registrationId));
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            DbRow[] findRows;
			String findMaxNumberSql = @"
                SELECT MAX(bucket_index)
                    FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormRegistrationSSPBucket
                    WHERE scorm_registration_id = @scorm_registration_id AND engine_tenant_id = @engine_tenant_id";

            // MAX over no rows still returns one row holding NULL, so findRows[0] exists even when
            // the registration has no buckets.
            findRows = dataHelper.ExecuteSQLReturnDbRows(findMaxNumberSql, paramList);
            
            // we should guarantee the results are in order, and that the
            // row we care about is index 0
            int maxId = findRows[0].GetNullableInt(0);

            
            // we want to return 0 when the value is null, which happens when
            // there are no records
            if (maxId == int.MinValue)
            {
                // GetNullableInt reports NULL as int.MinValue, which is turned into 0 here, giving
                // the same result as a registration whose highest bucket index is 0.
                maxId = 0;
            }
            return maxId;
		}

		
		/// <summary>
		/// Update ScormRegistrationSSPBucket information
		/// </summary>
		/// <param name="registrationId"></param>
		/// <param name="intMaxSSPBucketId"></param>
        /// <param name="data"></param>
		/// <param name="dh"></param>
		/// <exception cref="DataHelpException"></exception>
		protected void UpdateSSPBucket(int tenantId, XmlElement data, String registrationId, int intMaxSSPBucketId, String updateBy, IDataHelper dh)
		{
		    // An index above the pre-call maximum inserts a full row; any other index updates only
		    // allocation_success and data, leaving the definition columns as stored. With a
		    // maximum of 2, index 3 inserts and index 2 updates.
		    int bucketIdx = XmlFunctions.GetIntAttribute(data, "BucketIndex");
            String bucketId = XmlFunctions.GetStringAttribute(data, "BucketIdentifier");
            String bucketType = XmlFunctions.GetStringAttribute(data, "BucketType");
            int persistence = XmlFunctions.GetIntAttribute(data, "Persistence");
            long sizeMin = XmlFunctions.GetLongAttribute(data, "SizeMin");
            long sizeReq = XmlFunctions.GetLongAttribute(data, "SizeRequested");
            int reducible = XmlFunctions.GetIntAttribute(data, "Reducible");
            int allocSuccess = XmlFunctions.GetIntAttribute(data, "AllocationSuccess");
            String sspData = XmlFunctions.GetStringAttribute(data, "Data");
            String localActivityId = XmlFunctions.GetStringAttribute(data, "LocalActivityId");
            
			ArrayList paramList = new ArrayList();
			String updateOrInsert;
            String schema = ConfigurationManager.GetBaseSettings().SchemaPrefix;

			if (bucketIdx > intMaxSSPBucketId)
			{
				// create a new row
				paramList.Add(new EngineSPParam("@scorm_registration_id", registrationId));
				// The insert writes the whole definition taken from the element attributes,
				// including sizes, persistence and the local activity.
				paramList.Add(new EngineSPParam("@bucket_index", bucketIdx));
				paramList.Add(new EngineSPParam("@bucket_identifier", bucketId));
				paramList.Add(new EngineSPParam("@bucket_type", bucketType));
				paramList.Add(new EngineSPParam("@persistence", persistence));
				paramList.Add(new EngineSPParam("@size_min", sizeMin));
				paramList.Add(new EngineSPParam("@size_requested", sizeReq));
				paramList.Add(new EngineSPParam("@reducible", reducible));
				paramList.Add(new EngineSPParam("@local_activity_id", localActivityId));
				paramList.Add(new EngineSPParam("@allocation_success", allocSuccess));
				paramList.Add(new EngineSPParam("@data", dh.EncodeInLatinCharSet ? CommonFunctions.EncodeToLatinCharSet(sspData) : sspData));
				paramList.Add(new EngineSPParam("@update_by", updateBy));
				paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
				paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

				updateOrInsert = BuildInsertString(schema + "ScormRegistrationSSPBucket", paramList);
			}
			else 
			{
				// update the row that existed
				paramList.Add(new EngineSPParam("@allocation_success", allocSuccess));
				// Data is Latin-encoded according to the helper's flag in both branches.
				paramList.Add(new EngineSPParam("@data", dh.EncodeInLatinCharSet ? CommonFunctions.EncodeToLatinCharSet(sspData) : sspData));
				paramList.Add(new EngineSPParam("@update_by", updateBy));
				paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
				paramList.Add(new EngineSPParam("@scorm_registration_id", registrationId));
				paramList.Add(new EngineSPParam("@bucket_index", bucketIdx));
				paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

                ArrayList whereParams = new ArrayList();
                whereParams.Add(new EngineSPParam("@scorm_registration_id", registrationId));
                whereParams.Add(new EngineSPParam("@bucket_index", bucketIdx));
                whereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));

                updateOrInsert = BuildUpdateString(schema + "ScormRegistrationSSPBucket", paramList, whereParams);
			}

			// Whichever statement was chosen, paramList binds all its placeholders, because the
			// update branch lists the key values among the SET parameters.
			dh.ExecuteSQLNonQuery(updateOrInsert, paramList);
		}
        #endregion

        #region ActivityObjective

        protected void UpdateActivityObjective(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            // The row is addressed by activity id, objective id and tenant; every objective
            // column, including previous and first-success values, is overwritten from the
            // element.
            String actId = XmlFunctions.GetStringAttribute(data, "ActivityId");
            int actObjId = XmlFunctions.GetIntAttribute(data, "ActivityObjectiveId");
            String identifier = XmlFunctions.GetStringAttribute(data, "Identifier");
            int progressStatus = XmlFunctions.GetIntAttribute(data, "ProgressStatus");
            int satisfiedStatus = XmlFunctions.GetIntAttribute(data, "SatisfiedStatus");
            int measureStatus = XmlFunctions.GetIntAttribute(data, "MeasureStatus");
            Double normalizedMeasure = XmlFunctions.GetDoubleAttribute(data, "NormalizedMeasure");
            
            int primaryObjective = XmlFunctions.GetIntAttribute(data, "Primary");
            int prevProgressStatus = XmlFunctions.GetIntAttribute(data, "PrevProgressStatus");
            int prevSatisfiedStatus = XmlFunctions.GetIntAttribute(data, "PrevSatisfiedStatus");
            int prevMeasureStatus = XmlFunctions.GetIntAttribute(data, "PrevMeasureStatus");
            Double prevNormalizedMeasure = XmlFunctions.GetDoubleAttribute(data, "PrevNormalizedMeasure");
            
            DateTime firstSuccessTimestampUtc = XmlFunctions.GetDateTimeAttribute(data, "FirstSuccessTimestampUtc");
            Double firstNormalizedMeasure = XmlFunctions.GetDoubleAttribute(data, "FirstNormalizedMeasure");
            
            Double scoreRaw = XmlFunctions.GetDoubleAttribute(data, "ScoreRaw");
            Double scoreMax = XmlFunctions.GetDoubleAttribute(data, "ScoreMax");
            Double scoreMin = XmlFunctions.GetDoubleAttribute(data, "ScoreMin");
            int completionStatus = XmlFunctions.GetIntAttribute(data, "CompletionStatus");
            int completionStatusValue = XmlFunctions.GetIntAttribute(data, "CompletionStatusValue");
            Double progressMeasure = XmlFunctions.GetDoubleAttribute(data, "ProgressMeasure");

            ArrayList paramList = new ArrayList();
            
            paramList.Add(new EngineSPParam("@objective_identifier", identifier));
            paramList.Add(new EngineSPParam("@objective_progress_status", progressStatus));
            paramList.Add(new EngineSPParam("@objective_satisfied_status", satisfiedStatus));
            paramList.Add(new EngineSPParam("@objective_measure_status", measureStatus));
            paramList.Add(new EngineSPParam("@objective_normalized_measure", normalizedMeasure));
            paramList.Add(new EngineSPParam("@primary_objective", primaryObjective));
            paramList.Add(new EngineSPParam("@prev_obj_progress_status", prevProgressStatus));
            paramList.Add(new EngineSPParam("@prev_obj_satisfied_status", prevSatisfiedStatus));
            paramList.Add(new EngineSPParam("@prev_obj_measure_status", prevMeasureStatus));
            paramList.Add(new EngineSPParam("@prev_obj_normalized_measure", prevNormalizedMeasure));
            paramList.Add(new EngineSPParam("@first_success_timestamp_utc", firstSuccessTimestampUtc));
            paramList.Add(new EngineSPParam("@first_obj_normalized_measure", firstNormalizedMeasure));
            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            // completion_status is bound with type BIT here, while UpdateActivityRT binds its own
            // completion_status as INT.
            paramList.Add(SPParam.CreateNameConflictSPParam("@completion_status", completionStatus, SPParamType.BIT));
            paramList.Add(new EngineSPParam("@completion_status_value", completionStatusValue));
            paramList.Add(new EngineSPParam("@score_raw", scoreRaw));
            paramList.Add(new EngineSPParam("@score_max", scoreMax));
            paramList.Add(new EngineSPParam("@score_min", scoreMin));
            paramList.Add(new EngineSPParam("@progress_measure", progressMeasure));
            paramList.Add(new EngineSPParam("@scorm_activity_id", actId));
            paramList.Add(new EngineSPParam("@scorm_activity_objective_id", actObjId));
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            ArrayList whereParams = new ArrayList();

            whereParams.Add(new EngineSPParam("@scorm_activity_id", actId));
            whereParams.Add(new EngineSPParam("@scorm_activity_objective_id", actObjId));
            whereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            dh.ExecuteSQLNonQuery(BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityObjective", paramList, whereParams), paramList);
        }
        #endregion
        #region ActivityRT
        protected virtual void UpdateActivityRT(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            // Reads the runtime attributes of an ActivityRunTime element.
            String actId = XmlFunctions.GetStringAttribute(data, "ActivityId");
            int completionStatus = XmlFunctions.GetIntAttribute(data, "CompletionStatus");
            int credit = XmlFunctions.GetIntAttribute(data, "Credit");
            int entry = XmlFunctions.GetIntAttribute(data, "Entry");
            int exitMode = XmlFunctions.GetIntAttribute(data, "Exit");
            String location = XmlFunctions.GetStringAttribute(data, "Location");
            int lessonMode = XmlFunctions.GetIntAttribute(data, "Mode");
            Double progressMeasure = XmlFunctions.GetDoubleAttribute(data, "ProgressMeasure");
            Double scoreRaw = XmlFunctions.GetDoubleAttribute(data, "ScoreRaw");
            Double scoreMax = XmlFunctions.GetDoubleAttribute(data, "ScoreMax");
            Double scoreMin = XmlFunctions.GetDoubleAttribute(data, "ScoreMin");
            Double scoreScaled = XmlFunctions.GetDoubleAttribute(data, "ScoreScaled");
            int successStatus = XmlFunctions.GetIntAttribute(data, "SuccessStatus");
            String suspendData = XmlFunctions.GetStringAttribute(data, "SuspendData");
            long totalTime = XmlFunctions.GetLongAttribute(data, "TotalTime");
            long totalTimeTracked = XmlFunctions.GetLongAttribute(data, "TotalTimeTracked");
            Double audioLevel = XmlFunctions.GetDoubleAttribute(data, "AudioLevel");
            String languagePref = XmlFunctions.GetStringAttribute(data, "LanguagePreference");
            Double speed = XmlFunctions.GetDoubleAttribute(data, "DeliverySpeed");
            int audioCaptioning = XmlFunctions.GetIntAttribute(data, "AudioCaptioning");

            // The _null flags are 1 when the value read is null and 0 otherwise;
            // suspend_data_overflow_null mirrors suspend_data_null.
            int locationNull;
            if (location != null)
            {
                locationNull = 0;
            }
            else
            {
                locationNull = 1;
            }

            int suspendDataNull;
            if (suspendData != null)
            {
                suspendDataNull = 0;
            }
            else
            {
                suspendDataNull = 1;
            }

            int suspendDataOverflowNull = suspendDataNull;

            // The encoding flag is read once and applied to location and suspend data.
            bool encodoing = dh.EncodeInLatinCharSet;

            ArrayList paramList = new ArrayList();

            paramList.Add(SPParam.CreateNameConflictSPParam("@completion_status", completionStatus, SPParamType.INT));
            paramList.Add(new EngineSPParam("@credit", credit));
            paramList.Add(new EngineSPParam("@entry", entry));
            paramList.Add(new EngineSPParam("@exit_mode", exitMode));
            // location goes in as a nullable NTEXT parameter, so a null location is stored as NULL
            // alongside location_null = 1.
            paramList.Add(new NullableSPParam("@location", encodoing ? CommonFunctions.EncodeToLatinCharSet(location) : location, SPParamType.NTEXT));
            paramList.Add(new EngineSPParam("@location_null", locationNull));
            paramList.Add(new EngineSPParam("@lesson_mode", lessonMode));
            paramList.Add(new EngineSPParam("@progress_measure", progressMeasure));
            paramList.Add(new EngineSPParam("@score_raw", scoreRaw));
            paramList.Add(new EngineSPParam("@score_max", scoreMax));
            paramList.Add(new EngineSPParam("@score_min", scoreMin));
            paramList.Add(new EngineSPParam("@score_scaled", scoreScaled));
            paramList.Add(new EngineSPParam("@success_status", successStatus));
            paramList.Add(new EngineSPParam("@suspend_data", encodoing ? CommonFunctions.EncodeToLatinCharSet(suspendData) : suspendData));
            paramList.Add(new EngineSPParam("@suspend_data_null", suspendDataNull));

            // This parameter is going to be removed in the next rev of the schema.
            // For now, just pass it along as null.
            paramList.Add(new EngineSPParam("@suspend_data_overflow", null));
            paramList.Add(new EngineSPParam("@suspend_data_overflow_null", suspendDataOverflowNull));

            paramList.Add(new EngineSPParam("@total_time", totalTime));
            paramList.Add(new EngineSPParam("@total_time_tracked", totalTimeTracked));
            paramList.Add(new EngineSPParam("@audio_level", audioLevel));
            paramList.Add(new EngineSPParam("@language_preference", languagePref));
            paramList.Add(new EngineSPParam("@delivery_speed", speed));
            paramList.Add(new EngineSPParam("@audio_captioning", audioCaptioning));
            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            paramList.Add(new EngineSPParam("@scorm_activity_id", actId));
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            String schema = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            ArrayList whereParams = new ArrayList();

            whereParams.Add(new EngineSPParam("@scorm_activity_id", actId));
            whereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            // The runtime row is updated first. The child tables are then emptied and rebuilt from
            // the element, so the stored comments, objectives and interactions match what the
            // document carries; an element with no children leaves none.
            dh.ExecuteSQLNonQuery(BuildUpdateString(schema + "ScormActivityRT", paramList, whereParams), paramList);

            // update the child items
            whereParams = new ArrayList();

            // A fresh where list is built because the previous one was consumed by the update.
            whereParams.Add(new EngineSPParam("@scorm_activity_id", actId));
            whereParams.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            // Interaction children (correct responses, objectives and learner responses) are
            // deleted before ScormActivityRTInteraction itself.
            dh.ExecuteSQLNonQuery(@"DELETE FROM " + schema + @"ScormActivityRTComment WHERE scorm_activity_id = @scorm_activity_id AND engine_tenant_id = @engine_tenant_id", whereParams);
            dh.ExecuteSQLNonQuery(@"DELETE FROM " + schema + @"ScormActivityRTObjective WHERE scorm_activity_id = @scorm_activity_id AND engine_tenant_id = @engine_tenant_id", whereParams);
            dh.ExecuteSQLNonQuery(@"DELETE FROM " + schema + @"ScormActivityRTIntCorrectResp WHERE scorm_activity_id = @scorm_activity_id AND engine_tenant_id = @engine_tenant_id", whereParams);
            dh.ExecuteSQLNonQuery(@"DELETE FROM " + schema + @"ScormActivityRTIntObjective WHERE scorm_activity_id = @scorm_activity_id AND engine_tenant_id = @engine_tenant_id", whereParams);
            dh.ExecuteSQLNonQuery(@"DELETE FROM " + schema + @"ScormActivityRTIntLearnerResp WHERE scorm_activity_id = @scorm_activity_id AND engine_tenant_id = @engine_tenant_id", whereParams);
            dh.ExecuteSQLNonQuery(@"DELETE FROM " + schema + @"ScormActivityRTInteraction WHERE scorm_activity_id = @scorm_activity_id AND engine_tenant_id = @engine_tenant_id", whereParams);

            // Children are reinserted from the XML elements, each element carrying its own
            // activity id and keys.
            foreach (XmlElement elem in data.SelectNodes("ActivityRunTimeComment"))
            {
                AddActivityRunTimeComment(tenantId, elem, updateBy, dh);
            }

            foreach (XmlElement elem in data.SelectNodes("ActivityRunTimeObjective"))
            {
                AddActivityRunTimeObjective(tenantId, elem, updateBy, dh);
            }

            foreach (XmlElement elem in data.SelectNodes("ActivityRunTimeInteraction"))
            {
                AddActivityRunTimeInteraction(tenantId, elem, updateBy, dh);
            }
        }

        /// <summary>
        /// XML-driven overload; all columns, including keys, come from the element.
        /// </summary>
        protected void AddActivityRunTimeObjective(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            ArrayList paramList = GetParamsForActivityRunTimeObjective(tenantId, data, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRTObjective", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        protected virtual void AddActivityRunTimeComment(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            ArrayList paramList = GetParamsForActivityRunTimeComment(tenantId, data, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRTComment", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        protected void AddActivityRunTimeInteraction(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            // The interaction row goes first, then its single learner-response row taken from the
            // same element, then each CorrectResponse and Objective child.
            ArrayList paramList = GetParamsForActivityRunTimeInteraction(tenantId, data, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRTInteraction", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);

            AddActivityRunTimeInteractionLearnerResp(tenantId, data, updateBy, dh);

            foreach (XmlElement elem in data.SelectNodes("CorrectResponse"))
            {
                AddActivityRunTimeInteractionCorrectResponse(tenantId, elem, updateBy, dh);
            }

            foreach (XmlElement elem in data.SelectNodes("Objective"))
            {
                AddActivityRunTimeInteractionObjective(tenantId, elem, updateBy, dh);
            }
        }


        protected void AddActivityRunTimeInteractionCorrectResponse(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            ArrayList paramList = GetParamsForActivityRunTimeInteractionCorrectResponse(tenantId, data, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRTIntCorrectResp", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        protected void AddActivityRunTimeInteractionObjective(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            ArrayList paramList = GetParamsForActivityRunTimeInteractionObjective(tenantId, data, updateBy);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRTIntObjective", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }

        protected void AddActivityRunTimeInteractionLearnerResp(int tenantId, XmlElement data, String updateBy, IDataHelper dh)
        {
            ArrayList paramList = GetParamsForActivityRunTimeInteractionLearnerResp(tenantId, data, updateBy, dh.EncodeInLatinCharSet);
            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivityRTIntLearnerResp", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);
        }
        #endregion

        #endregion

        public void CreatePackagePropertyPreset(PackagePropertiesPreset preset, String updateBy, ExternalConfiguration externalConfig)
        {
            // Inserts a preset on a fresh helper. The preset id is a GUID in GUID mode and
            // database-generated otherwise, and update_by is explicitly typed NVARCHAR.
            IDataHelper dh = externalConfig.CreateDataHelper();

            ArrayList paramList = GetParamsForPackagePropertyPreset(externalConfig.EngineTenant.Id, preset);
            if (UseGuidAsObjectId)
            {
                paramList.Add(new EngineSPParam("@preset_id", Guid.NewGuid().ToString()));
            }
            paramList.Add(new SPParam("@update_by", updateBy, SPParamType.NVARCHAR));

            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormPackagePropertiesPresets", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);	
        }

        public void DeletePackagePropertyPreset(String presetId, ExternalConfiguration externalConfig)
        {
            // Deletes only a preset belonging to the configured tenant; an unknown id deletes
            // nothing.
            IDataHelper dh = externalConfig.CreateDataHelper();

            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@preset_id", presetId));
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            String delete = @"
                DELETE FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix + @"ScormPackagePropertiesPresets
                WHERE preset_id = @preset_id AND engine_tenant_id = @engine_tenant_id";

            dh.ExecuteSQLNonQuery(delete, paramList);
        }

        #region AddPackage

        public String AddPackage(ExternalPackageId externalId, Package package, String updateBy, ExternalConfiguration externalConfig)
        {
            // Imports a parsed package in one transaction on one helper and returns the new
            // package id.
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            // Set before any insert, so every row of the package, including metadata and
            // identifiers, uses the same encoding.
            dataHelper.EncodeInLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);

            using (var t = new DataHelperTransaction(dataHelper))
            {
                package.Id = CreateScormPackage(externalConfig.EngineTenant.Id, package, externalId, updateBy, dataHelper);

                // package.Id has been assigned by this point, so every later row can reference it.
                AddScormPackageProperties(externalConfig.EngineTenant.Id, package, updateBy, dataHelper);
                // xAPI packages also get a TinCanPackage row linking the package to the activity
                // id from TinCanUtils.
                if (package.LearningStandard.IsTinCan())
                {
                    ArrayList paramList = new ArrayList();
                    paramList.Add(new EngineSPParam("@scorm_package_id", package.Id));
                    paramList.Add(new EngineSPParam("@tincan_activity_id", TinCanUtils.GetActivityId(package)));
                    paramList.Add(new EngineSPParam("@update_by", updateBy));
                    paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
                    paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
                    dataHelper.ExecuteSQLNonQuery(BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "TinCanPackage", paramList), paramList);
                }
                // Only LearningObjects[0] is passed; AddLearningObject recurses into its children,
                // so the whole tree below that root is stored.
                AddLearningObject(externalConfig.EngineTenant.Id, package.Id, package.LearningObjects[0], updateBy, dataHelper);

                // Package-level metadata is stored with no object id or file href and is indexed
                // over initialized instances only.
                int index = 0;
                foreach (MetaDataInstance md in package.MetaData.AllMetaData)
                {
                    if (md.HasBeenInitialized)
                    {
                        AddScormMetadata(externalConfig.EngineTenant.Id, md, package.Id, null, null, index, updateBy, dataHelper);
                        index++;
                    }
                }
             
                // Package, properties, learning objects and metadata commit together.
                t.Commit();
            }

            return package.Id;
        }

        /// <summary>
        /// Insert a row into the Scorm Package Table with info provided
        /// by the Package object.
        /// </summary>
        /// <returns></returns>
        protected virtual String CreateScormPackage(int tenantId, Package package, ExternalPackageId externalId, String updateBy, IDataHelper dh)
        {
            // Inserts the ScormPackage row. External ids must be versioned, or ArgumentException
            // is thrown before anything is written.
            String scormPackageId = null;

			if(!externalId.IsVersionInitialized)
 			{
 				throw new ArgumentException("Cannot create package with unversioned external identifier.");
 			}

            ArrayList paramList = new ArrayList();

            // Generate our own GUID in the case where the database is generating IDs.
            if (UseGuidAsObjectId)
            {
                // In GUID mode the id is known before the insert; otherwise it is read back from
                // the identity column below.
                scormPackageId = Guid.NewGuid().ToString();
                paramList.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
            }

            paramList.Add(new EngineSPParam("@objectives_global_to_system", package.ObjectivesGlobalToSystem));
            paramList.Add(new EngineSPParam("@content_connector_id", package.ConnectorId));
            paramList.Add(new EngineSPParam("@connector_content_id", package.ConnectorContentId));
            paramList.Add(new EngineSPParam("@learning_standard_id", package.LearningStandard.Value));
            paramList.AddRange((ArrayList)externalId.BuildSPParams());
            paramList.Add(new EngineSPParam("@web_path", package.WebPath));
            paramList.Add(new EngineSPParam("@shared_data_global_to_system", package.SharedDataGlobalToSystem));
            // Titles come from the root learning object; invariant_title is its lowercase form
            // under the invariant culture, so "Safety Basics" is stored as "safety basics".
            paramList.Add(new EngineSPParam("@display_title", package.LearningObjects[0].Title));
            paramList.Add(new EngineSPParam("@invariant_title", package.LearningObjects[0].Title.ToLowerInvariant()));
            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            String insert = BuildInsertString(schemaPrefix + "ScormPackage", paramList);

            if (UseGuidAsObjectId)
            {
                dh.ExecuteSQLNonQuery(insert, paramList);
            }
            else
            {
                scormPackageId = dh.ExecuteSQLReturnIdentity("scorm_package_id", insert, paramList).ToString();
            }

            
            return scormPackageId;
        }

        #endregion

        public void AddScormMetadata(MetaDataInstance md, String scormPackageId, String scormObjectId, String scormFileHref, int index, String updateBy, ExternalConfiguration externalConfig)
        {
            // Standalone metadata insert on a new helper, outside any transaction. The overload
            // logs failures and records them on md instead of throwing.
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            dataHelper.EncodeInLatinCharSet = Integration.Implementation.IsPersistenceEncodedInLatinCharSet(externalConfig);
            AddScormMetadata(externalConfig.EngineTenant.Id, md, scormPackageId, scormObjectId, scormFileHref, index, updateBy, dataHelper);
        }

        #region Create/Update AICC Session
        protected virtual String CreateAiccSession(int tenantId, AiccSession aiccSession, string updateBy, IDataHelper dh)
		    {
            // Inserts the session row and returns the session's own id, which the caller has
            // already set on the object.
            ArrayList paramList = GetParamsForAiccSession(tenantId, aiccSession, updateBy);

            String insert = BuildInsertString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormAiccSession", paramList);
            dh.ExecuteSQLNonQuery(insert, paramList);

			return aiccSession.AiccSessionId;
        }

        public String CreateAiccSessionForExistingActivity(AiccSession aiccSession, Registration reg, Activity activity, string updateBy, ExternalConfiguration externalConfig)
        {
            IDataHelper dataHelper = externalConfig.CreateDataHelper();

            // Existence is checked through Retrieve before inserting, so repeating the call for
            // the same session id does not add a second row.
            using (var t = new DataHelperTransaction(dataHelper))
            {
                // Don't duplicate if the aicc session already exists
                if (Retrieve.Implementation.GetAiccSession(aiccSession.AiccSessionId, externalConfig) == null)
                {
                    CreateAiccSession(externalConfig.EngineTenant.Id, aiccSession, updateBy, dataHelper);
                }

                if (reg.IsClobbed)
                {
                    // For Aicc, clobbed registrations store only a serialized aicc session
                    // in the clob. Because of that we need store the identifier only as well, 
                    // and not the whole aiccSession object.
                    activity.AiccSessionId = aiccSession.AiccSessionId;

                    activity.AiccSession = aiccSession;

                    // Clob mode: the session is attached to the activity in memory and the whole
                    // clob is rewritten, since activity rows are not used for clobbed
                    // registrations.
                    UpdateRegistrationClobData(reg, updateBy, externalConfig, dataHelper);
                }
                else
                {
                    // Update the activity with the new aicc session id

                    ArrayList updateParamList = new ArrayList();

                    // Row mode: only aicc_session_id and the audit fields change, with the id
                    // bound as VARCHAR through CreateNameConflictSPParam.
                    updateParamList.Add(SPParam.CreateNameConflictSPParam("@aicc_session_id", aiccSession.AiccSessionId, SPParamType.VARCHAR));
                    updateParamList.Add(new EngineSPParam("@update_by", updateBy));
                    updateParamList.Add(new EngineSPParam("@update_dt", DateTime.Now));
                    updateParamList.Add(new EngineSPParam("@scorm_activity_id", activity.DatabaseIdentifier));
                    updateParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                    ArrayList whereParamList = new ArrayList();

                    whereParamList.Add(new EngineSPParam("@scorm_activity_id", activity.DatabaseIdentifier));
                    whereParamList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
                    
                    dataHelper.ExecuteSQLNonQuery(BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormActivity", updateParamList, whereParamList), updateParamList);
                }

                // The session insert and the activity link commit together.
                t.Commit();
            }
            
            return aiccSession.AiccSessionId;
        }

        public void UpdateAiccSession(AiccSession aiccSession, string updateBy, ExternalConfiguration externalConfig)
        {
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            
            ArrayList paramList = new ArrayList();

            // Original note: Save these in encoded format, because apparently the recommended
            // assumption by AICC is that these be in a certain encoding... "Latin characters only"
            paramList.Add(new EngineSPParam("@external_configuration", CommonFunctions.EncodeToLatinCharSet(aiccSession.SerExternalConfiguration)));
            // These serialized values are Latin-encoded whatever the helper's flag says. The row
            // is found by the session id, typed GUID, and the tenant.
            paramList.Add(new EngineSPParam("@external_registration_id", CommonFunctions.EncodeToLatinCharSet(aiccSession.SerExternalRegistrationId)));
            paramList.Add(new EngineSPParam("@is_tracking", aiccSession.IsTracking));
            paramList.Add(new EngineSPParam("@launch_history_id", aiccSession.LaunchHistoryId));
            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            paramList.Add(SPParam.CreateNameConflictSPParam("@aicc_session_id", aiccSession.AiccSessionId, SPParamType.GUID));
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            ArrayList whereParams = new ArrayList();

            whereParams.Add(SPParam.CreateNameConflictSPParam("@aicc_session_id", aiccSession.AiccSessionId, SPParamType.GUID));
            whereParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            dataHelper.ExecuteSQLNonQuery(BuildUpdateString(ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormAiccSession", paramList, whereParams), paramList);
        }
        #endregion

        #region TinCan

        public String TinCanCreateLaunchToken(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig)
        {
            // Stores a launch token holding the serialized external registration id and
            // configuration, both Latin-encoded. It expires XapiLaunchTokenLifeInSeconds after
            // now, in UTC.
            var dataHelper = externalConfig.CreateDataHelper();
            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            var paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            var tokenId = Guid.NewGuid().ToString();
            // The stored token_id is the ConvertHexStringToData form of the GUID string, while the
            // caller receives the string form.
            paramList.Add(new EngineSPParam("@token_id", EncryptUtils.ConvertHexStringToData(tokenId)));
            paramList.Add(new EngineSPParam("@external_registration_id",
                                            CommonFunctions.EncodeToLatinCharSet(
                                                externalRegId.PersistToString(false))));
            paramList.Add(new EngineSPParam("@external_configuration",
                                            CommonFunctions.EncodeToLatinCharSet(
                                                externalConfig.PersistToString(false))));
            // A lifetime setting of 3600 gives an expiry one hour after the current UTC time.
            var expiry = DateTime.UtcNow.AddSeconds(externalConfig.Settings.XapiLaunchTokenLifeInSeconds);
            paramList.Add(new EngineSPParam("@expiry", expiry));
            paramList.Add(new EngineSPParam("@update_by", "TinCanCreateLaunchToken()"));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));

            String insert = BuildInsertString(schemaPrefix + "TinCanLaunchToken", paramList);
            dataHelper.ExecuteSQLNonQuery(insert, paramList);
            return tokenId;
        }

        public String TinCanCreateContentToken(ExternalId externalId, ExternalConfiguration externalConfig)
        {
            var dataHelper = externalConfig.CreateDataHelper();
            var schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            var paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            var tokenId = Guid.NewGuid().ToString();
            paramList.Add(new EngineSPParam("@token_id", EncryptUtils.ConvertHexStringToData(tokenId)));
            paramList.Add(
                new EngineSPParam("@external_id", CommonFunctions.EncodeToLatinCharSet(externalId.PersistToString(false)))
                );
            paramList.Add(
                new EngineSPParam("@external_configuration",
                                  CommonFunctions.EncodeToLatinCharSet(externalConfig.PersistToString(false))));

            var expiry = DateTime.UtcNow;

            // The lifetime defaults to 28800 seconds, that is 8 hours, when
            // TinCanContentTokenLifeInSeconds is empty; a non-numeric value makes int.Parse throw
            // FormatException before any insert.
            var contentTokenLifeInSeconds = Integration.Implementation.GetConfigurationSetting("TinCanContentTokenLifeInSeconds", "");
            var contentTokenLifeInSecondsInt = 28800;
            if (!string.IsNullOrEmpty(contentTokenLifeInSeconds))
            {
                contentTokenLifeInSecondsInt = int.Parse(contentTokenLifeInSeconds);
            }

            expiry = expiry.AddSeconds(contentTokenLifeInSecondsInt);

            paramList.Add(new EngineSPParam("@expiry", expiry));
            paramList.Add(new EngineSPParam("@update_by", "TinCanCreateContentToken()"));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            // preview_token is true exactly when externalId is an ExternalPackageId.
            paramList.Add(new EngineSPParam("@preview_token", externalId is ExternalPackageId));

            var insert = BuildInsertString(schemaPrefix + "TinCanContentToken", paramList);
            dataHelper.ExecuteSQLNonQuery(insert, paramList);
            return tokenId;
        }

        public void TinCanRegistrationConverted(ExternalRegistrationId registrationId, ExternalConfiguration externalConfig)
        {
            var dh = externalConfig.CreateDataHelper();
            // Resolves the engine registration id from the external id, then sets the flag on a
            // fresh helper.
            var scormRegistrationId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(registrationId, externalConfig);

            TinCanRegistrationConverted(externalConfig.EngineTenant.Id, scormRegistrationId, dh);
        }

        private void TinCanRegistrationConverted(int tenantId, string scormRegistrationId, IDataHelper dataHelper)
        {
            var paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@scorm_registration_id", scormRegistrationId));
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));

            // Sets converted_to_tincan = 1 for the registration; running it again leaves the same
            // value.
            string updateSql = string.Format(@"
                UPDATE
                    {0}ScormRegistration
                SET
                    converted_to_tincan = 1
                WHERE
                    scorm_registration_id = @scorm_registration_id AND
                    engine_tenant_id = @engine_tenant_id
            ", ConfigurationManager.GetBaseSettings().SchemaPrefix);

            dataHelper.ExecuteSQLNonQuery(updateSql, paramList);
        }

        #endregion

        private void AddCmi5ObjectiveMap(int tenantId, ICmi5ObjectiveHolder objectiveHolder, String updateBy, IDataHelper dh)
        {
        String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            // The holder must be a LearningObject whose DatabaseIdentifier is already set, as
            // AddLearningObject arranges, or the cast throws. Each wrapper's objective must also
            // carry its DatabaseIdentifier, and each wrapper gives one map row.
            LearningObject learningObject = (LearningObject)objectiveHolder;

		// save ObjectiveIdReference element
        foreach (var objectiveWrapper in objectiveHolder.ObjectiveWrappers)
        {
            ArrayList paramList = new ArrayList();

            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            paramList.Add(new EngineSPParam("@engine_tenant_id", tenantId));
            paramList.Add(new EngineSPParam("@scorm_object_id", learningObject.DatabaseIdentifier));
            paramList.Add(new EngineSPParam("@scorm_object_objective_id", objectiveWrapper.__Objective.DatabaseIdentifier));

            dh.ExecuteSQLNonQuery(BuildInsertString(schemaPrefix + "Cmi5ObjectiveMap", paramList), paramList);
        }
        }

        public void CreateCmi5AuLaunchData(LaunchData ld, String updateBy, ExternalConfiguration externalConfig)
        {
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // The launch method is stored as its ToString text. entitlement_key is added only when
            // an entitlement key exists; otherwise the column is left out of the insert.
            ArrayList paramList = GetParamsForCmi5Au(externalConfig.EngineTenant.Id, ld, updateBy);
            paramList.Add(new EngineSPParam("launch_method", ld.LaunchMethod.ToString()));

            if (ld.EntitlementKey != null)
            {
                paramList.Add(new EngineSPParam("@entitlement_key", ld.EntitlementKey.CourseStructure));
            }

            dataHelper.ExecuteSQLNonQuery(BuildInsertString(schemaPrefix + "Cmi5AuLaunchData", paramList), paramList);
        }

        public void UpdateCmi5RegistrationToAu(Cmi5RegistrationToAu cmi5RegistrationToAu, String updateBy, ExternalConfiguration externalConfig)
        {
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // Only is_satisfied and the audit fields change. The key params are appended to
            // paramList so the WHERE placeholders are bound, while BuildUpdateString keeps them
            // out of SET.
            ArrayList paramList = new ArrayList();

            paramList.Add(new EngineSPParam("@update_by", updateBy));
            paramList.Add(new EngineSPParam("@update_dt", DateTime.Now));
            paramList.Add(new EngineSPParam("@is_satisfied", cmi5RegistrationToAu.Satisfied));

            ArrayList whereParams = new ArrayList();

            // The registration id is resolved from the external id through the configuration
            // before the update.
            whereParams.Add(new EngineSPParam("@scorm_registration_id", cmi5RegistrationToAu.RegistrationId.GetScormRegistrationId(externalConfig)));
            whereParams.Add(new EngineSPParam("@scorm_object_id", cmi5RegistrationToAu.LearningObject.DatabaseIdentifier));
            whereParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            paramList.AddRange(whereParams);

            dataHelper.ExecuteSQLNonQuery(BuildUpdateString(schemaPrefix + "Cmi5RegistrationToAu", paramList, whereParams), paramList);
        }

        public void StoreCmi5Session(Session session, String updateBy, ExternalConfiguration externalConfig)
        {
            // we have to capture this before the params are generated, because
            // additional checks are done which update it
            bool isNew = session.IsNew;
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            // GetParamsAndUpdateDbStateSnapshot returns only what should be written and records
            // the new state; an empty list means nothing changed and no statement is sent.
            ArrayList spParams = session.GetParamsAndUpdateDbStateSnapshot(updateBy);

            if (spParams.Count == 0)
            {
                Logger.Debug(updateBy + " not updating cmi5 session as it hasn't changed.");
                return;
            }

            // Whether to INSERT or UPDATE depends on the isNew value captured before the snapshot
            // call, not on the session's state afterwards.
            if (isNew)
            {
                Logger.Debug(updateBy + " saving new cmi5 session.");
                dataHelper.ExecuteSQLNonQuery(BuildInsertString(schemaPrefix + "Cmi5Session", spParams), spParams);
            }
            else
            {
                // The update SQL is built before keyParams are appended, so the key columns appear
                // only in WHERE; appending them afterwards binds those placeholders.
                ArrayList keyParams = session.GetKeyParams();

                Logger.Debug(updateBy + " updating modified cmi5 session.");

                string sql = BuildUpdateString(schemaPrefix + "Cmi5Session", spParams, keyParams);
                spParams.AddRange(keyParams);

                dataHelper.ExecuteSQLNonQuery(sql, spParams);
            }
        }

        public void DeleteCmi5Session(Session session, ExternalConfiguration externalConfig)
        {
            IDataHelper dataHelper = externalConfig.CreateDataHelper();
            String schemaPrefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;

            // Deletion is by session id within the tenant; an unknown id removes nothing.
            ArrayList paramList = new ArrayList();
            paramList.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            paramList.Add(new EngineSPParam("@cmi5_session_id", session.Id));

            String delete = @"
                DELETE FROM " + schemaPrefix + @"Cmi5Session
                WHERE cmi5_session_id = @cmi5_session_id AND engine_tenant_id = @engine_tenant_id";

            dataHelper.ExecuteSQLNonQuery(delete, paramList);
        }

#region Utility Methods

        protected virtual string BuildInsertString(string tableName, ArrayList spParams)
        {
            // The column list uses base names and the value list uses prefixed names, in the same
            // order. Params with base names a and b and prefixed names @a and @b on table T give
            // INSERT INTO T (a,b) VALUES (@a,@b).
            StringBuilder sb = new StringBuilder();

            sb.Append("INSERT INTO " + tableName + " (");
            bool first = true;
            foreach (SPParam sp in spParams)
            {
                if (!first)
                {
                    sb.Append(",");
                }
                first = false;
                sb.Append(sp.ParamBaseName);
            }

            sb.Append(") VALUES (");
            first = true;

            foreach (SPParam sp in spParams)
            {
                if (!first)
                {
                    sb.Append(",");
                }
                first = false;
                sb.Append(sp.ParamPrefixedName);
            }
            sb.Append(")");

            return sb.ToString();
        }

        public virtual string BuildUpdateString(string tableName, ArrayList spParams, ArrayList filterParams)
        {
            // Public form: filter columns are excluded from SET and no column is coalesced.
            // Callers must still bind the filter placeholders, either by keeping them in spParams
            // or by passing both lists when executing.
            return BuildUpdateString(tableName, spParams, GetParamsAsList(filterParams),
                                                  new List<string>(), filterParams);
        }

        private IList<string> GetParamsAsList(ArrayList spParams)
        {
            // Collects base names, which BuildUpdateString compares against each SET candidate.
            IList<string> paramList = new List<string>();
            foreach (SPParam param in spParams)
            {
                paramList.Add(param.ParamBaseName);
            }
            return paramList;
        }

        private String BuildCoalescedUpdateString(string tableName, ArrayList spParams,
                                                          IList<String> coalesceParams, ArrayList filterParams)
        {
            // Coalesced columns keep a stored non-null value: SET col = COALESCE(col, @col) writes
            // @col only where col is NULL.
            return BuildUpdateString(tableName, spParams, GetParamsAsList(filterParams),
                                                  coalesceParams, filterParams);
        }

        private string BuildUpdateString(string tableName, ArrayList spParams, IList<string> exParams,
                                                IList<string> coalesceParams, ArrayList filterParams)
        {
            // Each spParam whose base name is not in exParams becomes one assignment, coalesced
            // when listed; filters are joined with AND. Params a, b and id with filter id give
            // UPDATE T SET a = @a, b = @b WHERE id = @id. Every caller here passes at least one
            // filter, because none would leave a bare WHERE.
            StringBuilder sb = new StringBuilder();

            sb.Append(@"
                UPDATE
                    " + tableName + @"
                SET");

            bool first = true;
            foreach (SPParam sp in spParams)
            {
                // Names are compared exactly as strings, so a filter excluded from SET must share
                // its base name with the matching spParam.
                if (!exParams.Contains(sp.ParamBaseName))
                {
                    if (!first)
                    {
                        sb.Append(",");
                    }
                    first = false;
                    sb.Append(@"
                    ");
                    sb.Append(sp.ParamBaseName);
                    sb.Append(" = ");
                    // Only columns named in coalesceParams get the COALESCE form; every other
                    // column is assigned directly.
                    if (coalesceParams.Contains(sp.ParamBaseName))
                    {
                        sb.AppendFormat("COALESCE({0}, {1})", sp.ParamBaseName, sp.ParamPrefixedName);
                    }
                    else
                    {
                        sb.Append(sp.ParamPrefixedName);
                    }
                }
            }

            sb.Append(@"
                WHERE");
            first = true;
            foreach (SPParam filterParam in filterParams)
            {
                if (!first)
                {
                    sb.Append(" AND");
                }
                first = false;

                sb.Append(@"
                    ");
                sb.Append(filterParam.ParamBaseName);
                sb.Append(" = ");
                sb.Append(filterParam.ParamPrefixedName);
            }

            return sb.ToString();
        }

        #endregion

        #region Unsupported
        /// <summary>
        /// Tag storage is not provided by this implementation; each of the three tag methods throws
        /// NotSupportedException.
        /// </summary>
        public void SavePackageTags(ArrayList tags, ExternalPackageId externaPackageId, ExternalConfiguration externalConfig, String updateBy)
        {
            throw new NotSupportedException();
        }

        public void SaveLearnerTags(ArrayList tags, String learnerId, ExternalConfiguration externalConfig, String updateBy)
        {
            throw new NotSupportedException();
        }

        public void SaveRegistrationTags(RegistrationTags tags, ExternalRegistrationId externaRegistrationId, ExternalConfiguration externalConfig, String updateBy)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
