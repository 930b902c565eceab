/*
 * Keeps, for one tenant, a table of targeting relationships between statements: which statement id
 * targets which, with a voiding flag and a rescanned flag. Incoming relationships are grown to a
 * fixed point by repeatedly loading stored rows that mention any id seen so far. After that,
 * indirect relationships are derived by following chains of targeting statements. Every
 * relationship not already stored in exactly the same form is upserted, through a supplied batcher
 * or without one. The rescan path repeats this until a pass upserts nothing, then marks every
 * relationship not yet rescanned as rescanned in one batch.
 */
namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using DataHelp;
    using Logging;
    using TinCan;
    using TinCan.Implementation;
    using Util;

    public class TinCanTargetStatementIndexer
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TinCanTargetStatementIndexer));
        private readonly DataHelperFactory _dataHelperFactory;
        /// <summary>
        /// Built in the constructor from the same factory and tenant, and used for writes and
        /// batching. Reads in GetRowsWithIds go through a fresh data helper from the factory
        /// instead.
        /// </summary>
        private readonly ISimpleDataHelper _simpleDataHelper;
        private readonly int _tenantId;

        public TinCanTargetStatementIndexer(DataHelperFactory dataHelperFactory, int tenantId)
        {
            _dataHelperFactory = dataHelperFactory;
            _tenantId = tenantId;
            _simpleDataHelper = new SqlSimpleDataHelper(_dataHelperFactory,_tenantId);
        }

        public TinCanTargetStatementIndexer(ExternalConfiguration externalConfig) : 
            this(externalConfig.DataHelperFactory, externalConfig.EngineTenant.Id)
        { }

        public TinCanTargetStatementIndexer(TCAPIContext context) : this(context.ExternalConfiguration) { }

        public bool IndexTinCanTargetingStatements(Statement[] potentiallyTargetingStatements)
        {
            return IndexTinCanTargetingStatements(potentiallyTargetingStatements, null);
        }

        public bool IndexTinCanTargetingStatements(Statement[] potentiallyTargetingStatements, ISimpleDataBatcher batch)
        {
            // Statements for which LoadFromStatement returns null are skipped. If none remain,
            // false is returned without touching the database.
            if (potentiallyTargetingStatements == null) { throw new ArgumentNullException("potentiallyTargetingStatements"); }
            StatementTargetingCollection newRelationships = new StatementTargetingCollection();
            foreach (Statement s in potentiallyTargetingStatements)
            {
                StatementTargetingInfo targeting = StatementTargetingInfo.LoadFromStatement(s);
                if (targeting != null)
                {
                    newRelationships.Add(targeting);
                }
            }
            if (newRelationships.Count == 0) { return false; }
            return AddNewTargetingInfo(newRelationships, batch);
        }

        public bool IndexTinCanTargetRelationships(
            ICollection<StatementTargetingInfo> targetingInfos)
        {
            StatementTargetingCollection stc = new StatementTargetingCollection();
            if(targetingInfos != null) { stc.AddAll(targetingInfos); }
            bool retVal = false;
            // Repeats until a pass upserts nothing. stc keeps growing across passes, and retVal
            // records whether any pass added something.
            while(AddNewTargetingInfo(stc, null)) { retVal = true; }

            // This batch holds only the rescanned-flag updates, and it is completed at the end in
            // one call.
            ISimpleDataBatcher batch = _simpleDataHelper.GetDataBatcher();

            // Mark relationships that have not been rescanned yet as rescanned
            foreach (StatementTargetingInfo targeting in stc)
            {
                // The flag is set on the object before the upsert, so the written row carries
                // rescanned = true.
                if (!targeting.HasBeenRescanned)
                {
                    targeting.HasBeenRescanned = true;
                    UpsertTargetingEntry(targeting, batch);
                }
            }


            _simpleDataHelper.CompleteBatchTransactions(batch);


            return retVal;
        }

        public bool RescanIndexEntries()
        {
            // Starting from an empty set leaves the lookup with no ids, so only rows whose
            // rescanned column is false are loaded and processed.
            return IndexTinCanTargetRelationships(new HashSet<StatementTargetingInfo>());
        }


        #region non-interface methods

        private bool AddNewTargetingInfo(
            StatementTargetingCollection targetingInfos, ISimpleDataBatcher batch)
        {
            // Queue up statements that we have targeted, but not tried to build from
            // Also, add them all to list of statements we have tried
            ICollection<string> queuedStatementIdsToTryBuildingFrom = new HashSet<string>();

            // Collects rows as they come from the database, so that relationships already stored
            // in identical form are not written again.
            StatementTargetingCollection entriesFromDb = new StatementTargetingCollection();

            // Each pass queries only ids not tried before and stops once a pass finds no
            // relationship new to targetInfos, so the loop ends when the reachable ids run out.
            while (BuildTinCanTargetingList(targetingInfos, entriesFromDb, queuedStatementIdsToTryBuildingFrom)) { }

            // Runs after all reachable stored rows are loaded, so chains through those rows are
            // included.
            BuildIndirectTinCanStatementTargetingRelationships(targetingInfos);

            bool addedRelationship = false;
            foreach (StatementTargetingInfo stc in targetingInfos)
            {
                // New input relationships, derived indirect ones, and in-memory entries whose
                // stored copy is not an exact match are all upserted, and any of them makes the
                // method return true.
                if (!entriesFromDb.ContainsExact(stc))
                {
                    UpsertTargetingEntry(stc, batch);
                    addedRelationship = true;
                }
            }
            return addedRelationship;
        }

        private void UpsertTargetingEntry(StatementTargetingInfo targetingInfo, ISimpleDataBatcher batcher)
        {
            IList<SPParam> parameters = new List<SPParam>();
            // Statement ids are held as hex strings and converted to bytes for the binary id
            // columns.
            parameters.Add(new EngineSPParam("target_id", EncryptUtils.ConvertHexStringToData(targetingInfo.TargetedStatementId)));
            parameters.Add(new EngineSPParam("targeting_id", EncryptUtils.ConvertHexStringToData(targetingInfo.TargetingStatementId)));
            parameters.Add(new EngineSPParam("is_voiding", targetingInfo.IsVoiding));
            parameters.Add(new EngineSPParam("rescanned", targetingInfo.HasBeenRescanned));

            TinCanUtils.PutTable(_simpleDataHelper, TinCanConstants.TARGET_STATEMENTS_TABLE, parameters, batcher);
        }


        private bool BuildTinCanTargetingList(
            StatementTargetingCollection targetList, StatementTargetingCollection entriesFromDb,
            ICollection<string> triedIds)
        {
            // Collects both ends of every relationship whose id has not yet been queried.
            ICollection<string> untriedIds = new HashSet<string>();
            foreach (StatementTargetingInfo stc in targetList)
            {
                if (!triedIds.Contains(stc.TargetingStatementId))
                {
                    untriedIds.Add(stc.TargetingStatementId);
                }
                if (!triedIds.Contains(stc.TargetedStatementId))
                {
                    untriedIds.Add(stc.TargetedStatementId);
                }
            }
            IList<ICollection<string>> untriedIdLists = new List<ICollection<string>>();
            // The first chunk is added even when empty, so with no untried ids one query still
            // runs and returns only rows not yet rescanned.
            ICollection<string> collection = new List<string>();
            untriedIdLists.Add(collection);

            // Chunk query into statement queries of size 1,000 ids or less to keep query size relatively bounded
            foreach (string id in untriedIds)
            {
                // For example, 2500 ids are split into chunks of 1000, 1000 and 500.
                if (collection.Count >= 1000)
                {
                    collection = new List<string>();
                    untriedIdLists.Add(collection);
                }
                collection.Add(id);
            }
            bool addedRelationship = false;
            foreach (ICollection<string> idList in untriedIdLists)
            {
                foreach (StatementTargetingInfo stc in GetRowsWithIds(idList))
                {
                    // Add it to list of known relationships
                    if (!entriesFromDb.ContainsRelationship(stc))
                    {
                        entriesFromDb.Add(stc);
                    }

                    // Add it to the list of statements to put back in the database
                    if (!targetList.ContainsRelationship(stc))
                    {
                        addedRelationship = true;
                        targetList.Add(stc);
                    }
                    else if (!targetList.ContainsExact(stc))
                    {
                        Logger.WarningFormat("Found existing database entry {0} while trying to index new targeting relationship {1}", stc, targetList.Get(stc));
                    }
                }
                // Ids are marked as tried only after their chunk is queried, so later passes skip
                // them.
                foreach (string id in idList)
                {
                    triedIds.Add(id);
                }
            }

            return addedRelationship;
        }

        private IList<StatementTargetingInfo> GetRowsWithIds(ICollection<string> ids)
        {
            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("@engine_tenant_id", _tenantId));
            parameters.Add(new SPParam("param_false", false, SPParamType.BIT));

            StringBuilder targetIdString = new StringBuilder();
            int idx = 0;
            foreach (string id in ids)
            {
                string paramName = "@id_" + idx;
                if (idx != 0)
                {
                    targetIdString.Append(",");
                }
                targetIdString.Append(paramName);

                parameters.Add(new SPParam(paramName, id, SPParamType.BINARY));
                idx++;
            }

            string inStatement1 = "";
            if (ids.Count > 0)
            {
                // With two ids this yields "target_id IN (@id_0,@id_1) OR targeting_id IN
                // (@id_0,@id_1) OR ", so a row matches when either end is in the chunk or the row
                // is not yet rescanned. With no ids, only the rescanned test remains.
                inStatement1 = string.Format("target_id IN ({0}) OR targeting_id IN ({0}) OR ", targetIdString);
            }

            // The OR conditions are grouped in parentheses, so the tenant filter joined by AND
            // applies to every alternative.
            string sql = string.Format(@"
                SELECT
                    target_id,
                    targeting_id,
                    is_voiding,
                    rescanned
                FROM
                    {0}{1}
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    (
                        {2}
                        rescanned = @param_false
                    )
            ", _dataHelperFactory.SchemaPrefix, TinCanConstants.TARGET_STATEMENTS_TABLE, inStatement1);
            DbRow[] dbrows =  _dataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parameters);

            IList<StatementTargetingInfo> retVal = new List<StatementTargetingInfo>();

            foreach (DbRow row in dbrows)
            {
                retVal.Add(new StatementTargetingInfo(row));
            }
            return retVal;
        }

        private static void BuildIndirectTinCanStatementTargetingRelationships(StatementTargetingCollection targetList)
        {
            // Maps each targeted statement id to the relationships that target it, so that
            // statements targeting a given statement can be found directly.
            IDictionary<string, List<StatementTargetingInfo>> indirectTargeters = new Dictionary<string, List<StatementTargetingInfo>>();
            foreach (StatementTargetingInfo sourceStmt in targetList)
            {
                string targetedStmtId = sourceStmt.TargetedStatementId;
                if (!indirectTargeters.ContainsKey(targetedStmtId))
                {
                    indirectTargeters.Add(targetedStmtId, new List<StatementTargetingInfo>());
                }
                indirectTargeters[targetedStmtId].Add(sourceStmt);
            }
            StatementTargetingCollection allRelationships = new StatementTargetingCollection();
            allRelationships.AddAll(targetList);
            // Walks a copy, so that relationships added to targetList inside the loop do not
            // change the set being walked.
            foreach (StatementTargetingInfo relationship in allRelationships)
            {
                // Perform BFS from the found relationships
                IList<StatementTargetingInfo> foundUpstream = new List<StatementTargetingInfo>();
                Queue<StatementTargetingInfo> toVisitQueue = new Queue<StatementTargetingInfo>();

                foundUpstream.Add(relationship);
                toVisitQueue.Enqueue(relationship);

                while (toVisitQueue.Count > 0)
                {
                    StatementTargetingInfo nextSourceToFullyProcess = toVisitQueue.Dequeue();

                    // Looks up relationships that target the current relationship's targeting
                    // statement. If A→B and C→A exist, walking from A→B finds C→A and adds C→B. If
                    // D→C also exists, the next step adds D→B.
                    string targetedStmtId = nextSourceToFullyProcess.TargetingStatementId;

                    if (indirectTargeters.ContainsKey(targetedStmtId))
                    {
                        foreach (StatementTargetingInfo s in indirectTargeters[targetedStmtId])
                        {
                            // foundUpstream keeps each chain walk from revisiting a relationship,
                            // which stops cycles.
                            if (!foundUpstream.Contains(s))
                            {
                                foundUpstream.Add(s);
                                toVisitQueue.Enqueue(s);

                                // A derived relationship is added only when no relationship
                                // between the same two ids is present already.
                                StatementTargetingInfo newOne = new StatementTargetingInfo(s.TargetingStatementId, relationship.TargetedStatementId);
                                if (!targetList.ContainsRelationship(newOne))
                                {
                                    targetList.Add(newOne);
                                }
                            }

                        }
                    }
                }
            }
        }
        #endregion
    }
}
