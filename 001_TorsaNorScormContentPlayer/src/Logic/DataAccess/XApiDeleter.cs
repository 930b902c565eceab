/*
 * Deletes a learner's xAPI (TinCan) data: the statements related to the actor, their rows in
 * several tenant-scoped index tables, the stored statement objects and the actor's stored
 * documents. Before anything is removed, DeleteAndAddressStatements collects the voiding
 * statements that target the ids and the surviving statements linked to them. After removal it
 * re-indexes those survivors and reissues the voiding statements under new ids. All database
 * access is scoped to the tenant id from the configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Utility object that deletes tincan statements from an account.
    /// </summary>
    public class XApiDeleter
    {
        private static readonly ILogger logger = LoggingFacade.GetLogger(typeof(XApiDeleter));
        private IExpirableObjectStore objStore;

        private int tenant;
        private ExternalConfiguration extCfg;
        private DataHelperFactory factory;
        private TinCanStatementRepository statementRepo;
        private ObjectKeyMapper keyMap;
        private ComponentImplementation components;
        private DefaultTinCanFacilitiesFactory facilitiesFactory;
        /// <summary>
        /// Document stores for the latest xAPI version and for 0.9; RemoveDocumentsFromObjectStore
        /// sends each document key to one of them according to its version column.
        /// </summary>
        private IMultiCapableObjectStore docStore;
        private IMultiCapableObjectStore docStoreV09;

        public XApiDeleter(ExternalConfiguration cfg)
        {
            objStore = ExpirableObjectStoreFactory.GetTinCanObjectStore(cfg);
            tenant = cfg.EngineTenant.Id;
            this.extCfg = cfg;
            this.factory = cfg.DataHelperFactory;
            this.statementRepo = new TinCanStatementRepository(cfg);
            this.keyMap = new ObjectKeyMapper();
            facilitiesFactory = new DefaultTinCanFacilitiesFactory();
            this.docStore = facilitiesFactory.CreateObjectStore(TinCanVersionHelper.GetLatestVersion(), cfg);
            this.docStoreV09 = facilitiesFactory.CreateObjectStore(TinCanVersion.V0_9, cfg);

            TinCanFacilities facilities = TCAPI.CreateTinCanFacilities(cfg);
            this.components = new ComponentImplementation(facilities, cfg);
        }

        /// <summary>
        /// Statement ids are looked up by the actor's internal id. An actor with no statements
        /// still has its documents deleted, because DeleteAndAddressStatements returns quietly on
        /// an empty list.
        /// </summary>
        public void DeleteLearnerData(Actor agent)
        {
            List<String> statementIds = statementRepo.GetStatementIdsForActor(agent);
            DeleteAndAddressStatements(statementIds);
            DeleteDocuments(agent);
        }
        
        //Deletes the given tin can statements, and then reissues voiding statements for those deleted
        //and re-indexes the statements targeted by those deleted statements.
        public void DeleteAndAddressStatements(List<String> statementIds)
        {
            // An empty list returns before any query, which also keeps the generated IN lists from
            // being empty.
            if (statementIds.Count < 1)
                return;
            // Both lookups must run before deletion, because they read TinCanTargetStatement links
            // and stored statements that the removal steps destroy.
            Statement[] voidingStatements = statementRepo.GetVoidingStatements(statementIds);
            Statement[] statementsToReindex = statementRepo.GetStatementsToReindex(statementIds);

            RemoveStatementsFromDatabaseTables(statementIds);
            RemoveStatementsFromObjectStore(statementIds);

            // Re-indexing and reissuing use the statements loaded before deletion; the reissued
            // voiding statements get new ids and a replacement actor.
            statementRepo.ReindexTargetingStatements(statementsToReindex);
            statementRepo.ReissueVoidingStatements(voidingStatements);
        }

        private void RemoveStatementsFromDatabaseTables(List<String> statementIds)
        {
            // Each of these tables gets one DELETE for the tenant's statement ids; the link table
            // TinCanTargetStatement is handled separately by PruneTargetingTable.
            String[] tableToRemoveFrom = {    "TinCanRelatedActivity",
                                        "TinCanRelatedAgent",
                                        "TinCanAgent",
                                        "TinCanStatementIndex"
                                    };

            ArrayList parameters = new ArrayList();
            StringBuilder idList = new StringBuilder();
            // One named parameter per id, e.g. "@id_0,@id_1" for two ids; the same parameters and
            // id text are reused for every table's DELETE.
            for (int i = 0; i < statementIds.Count; ++i)
            {
                String idParam = "@id_" + i;
                idList.Append((i == 0 ? "" : ",") + idParam);
                parameters.Add(new SPParam(idParam, statementIds[i], SPParamType.BINARY));
            }
            parameters.Add(new EngineSPParam("engine_tenant_id", this.tenant));
            foreach (String tableName in tableToRemoveFrom)
            {
                String sql = @"
                    DELETE FROM
                        " + tableName + @"
                    WHERE
                        engine_tenant_id = @engine_tenant_id AND
                        statement_id in ({0})";
                this.factory.CreateDataHelper().ExecuteSQLNonQuery(String.Format(sql, idList), parameters);
            }

            PruneTargetingTable(statementIds);
        }

        private void DeleteDocuments(Actor actor)
        {
            String actorId = actor.GetInternalId();
            // Document rows are read first because their columns build the object-store keys; the
            // rows are deleted only after the stored documents are removed.
            SimpleQueryHelper helper = SimpleQueryHelper.GetTenantQueryHelper(factory, "TinCanDocuments", tenant);
            DbRow[] rows = helper.Query(new EngineSPParam("@actor_id", actorId), "activity_id", "actor_id", "document_id", "document_id_hash", "version");
            RemoveDocumentsFromObjectStore(rows);
            helper.Delete(new EngineSPParam("@actor_id", actorId));
        }

        private void RemoveDocumentsFromObjectStore(DbRow[] rows)
        {
            if(rows.Length < 1)
                return;

            List<String> v1os = new List<String>();
            List<String> v09os = new List<String>();

            foreach(DbRow row in rows)
            {
                // Version 0 marks a 0.9 document and any other version goes to the latest-version
                // store. Example: rows with versions 0, 1 and 0 give two keys for the 0.9 store
                // and one for the other.
                String key = DocumentStorage.GetObjectStoreKey(row, null);
                if (row.GetInt("version") == 0)
                    v09os.Add(key);
                else
                    v1os.Add(key);
            }
            String[] v1keys = CollectionUtils.ToArray<String>(v1os, typeof(System.String));
            String[] v09keys = CollectionUtils.ToArray<String>(v09os, typeof(System.String));
            this.docStore.deleteMulti(v1keys);
            this.docStoreV09.deleteMulti(v09keys);
        }

        private void RemoveStatementsFromObjectStore(List<String> statementIds)
        {
            foreach (String statementId in statementIds)
            {
                // The statement's key is looked up to get its stored file path, and that path is
                // what is then deleted.
                String docKey = this.keyMap.StatementObjectKey(statementId);
                String filepath = (String)objStore.get(docKey);
                objStore.delete(filepath);
            }
        }

        /// <summary>
        /// Loads every link row of the tenant once and scans it in memory for each deleted id. Rows
        /// where the id is the targeting statement are deleted. For each statement that targeted
        /// the id, a link from that statement to each of the id's own targets is deleted too.
        /// Example: if A targets B and B targets C, deleting B removes B→C and any A→C row.
        /// </summary>
        private void PruneTargetingTable(List<String> statementIds)
        {
            SimpleQueryHelper helper = SimpleQueryHelper.GetTenantQueryHelper(factory, "TinCanTargetStatement", tenant);
            
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("engine_tenant_id", this.tenant));
            String sql = @"
                    SELECT trgSt.targeting_id, trgSt.target_id FROM
                        TinCanTargetStatement trgSt
                    WHERE
                        engine_tenant_id = @engine_tenant_id";
            DbRow[] rows = this.factory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parameters);

            // No link rows for the tenant means there is nothing to prune.
            if (rows.Length < 1)
                return;

            foreach (String statementId in statementIds)
            {
                // Find all the statements this statement targeted
                List<String> targets = new List<String>();
                foreach(DbRow row in rows)
                {
                    if (row.GetUuidString("targeting_id").Equals(statementId))
                        targets.Add(row.GetUuidString("target_id"));
                }

                // Get rid of rows that relate to this targeting statement
                List<SPParam> pks = new List<SPParam>();
                pks.Add(new EngineSPParam("@targeting_id", statementId));
                helper.Delete(pks);

                // Get rid of rows that show this as a target.
                foreach(DbRow row in rows)
                {
                    if(row.GetUuidString("target_id").Equals(statementId))
                    {
                        String targetingId = row.GetUuidString("targeting_id");
                        foreach(String target in targets)
                        {
                            pks = new List<SPParam>();
                            pks.Add(new EngineSPParam("@targeting_id", targetingId));
                            pks.Add(new EngineSPParam("@target_id", target));
                            helper.Delete(pks);
                        }
                        
                    }
                }
            }
        }
    }
}
