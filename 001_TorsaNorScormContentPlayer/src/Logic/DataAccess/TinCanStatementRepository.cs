using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
    /// <summary>
    /// Provides data services to the Engine, related to TinCan Statements.
    /// </summary>
    public class TinCanStatementRepository {
        /// <summary>
        /// Every query below is scoped to this tenant id, which is taken once from the
        /// configuration at construction.
        /// </summary>
        private ExternalConfiguration extCfg;
        private TCAPIContext context;
        private int tenant;
        private String homepageUrl;
        private DataHelperFactory factory;
        private ComponentImplementation components;
        private static readonly ILogger logger = LoggingFacade.GetLogger(typeof(TinCanStatementRepository));

        public TinCanStatementRepository(ExternalConfiguration cfg) {
            this.extCfg = cfg;
            this.context = Integration.Implementation.TinCanBuildContext(cfg, true);
            TinCanFacilities facilities = TCAPI.CreateTinCanFacilities(cfg);
            this.components = new ComponentImplementation(facilities, cfg);
            this.tenant = cfg.EngineTenant.Id;
            this.homepageUrl = cfg.Settings.SystemHomepageUrl;
            this.factory = cfg.DataHelperFactory;
        }

        /// <summary>
        /// Fetches a set of tin can Statement id strings that can are related to the requested agent, or match
        /// the requested agents as part of the actor of the statement.
        /// </summary>
        /// <param name="agent">The tincan agent to find related statements as well as statements with the agent as an actor.</param>
        /// <returns>A List of string uuids corresponding to statement ids.</returns>
        public List<String> GetStatementIdsForActor(Actor agent)
        {
            String agentId = agent.GetInternalId();
            // Matches only rows whose related agent id is this agent's internal id. Duplicates
            // returned by the query are kept.
            SimpleQueryHelper helper = SimpleQueryHelper.GetTenantQueryHelper(factory, "TinCanRelatedAgent", tenant);
            DbRow[] rows = helper.Query(new EngineSPParam("@related_agent_id", agentId), "statement_id");
            List<String> statementIds = new List<string>();
            for (int i = 0; i < rows.Length; i++)
            {
                statementIds.Add(rows[i].GetUuidString("statement_id"));
            }

            return statementIds;
        }

        /// <summary>
        /// Fetches a set of tin can Statement id strings that can are related to the scorm registration id, or match
        /// the scorm registration id in the context of the statement.
        /// </summary>
        /// <param name="scormReg">The scorm registration guid string to find related statements as well as statements with the guid as context registration.</param>
        /// <returns>A List of string uuids corresponding to statement ids.</returns>
        public List<String> GetStatementIdsForRegistration(String scormReg)
        {
            // Collects ids from two sources: statements whose context registration matches, then
            // statements mapped to the SCORM registration. The second source is de-duplicated
            // against the first.
            List<String> statementIds = new List<string>();
            StatementQueryObject obj = StatementQueryObject.Create(TinCanVersionHelper.GetLatestVersion());
            // The index stores the xAPI registration id rather than the SCORM one, so the id is
            // translated before querying.
            String ctx_reg = Retrieve.Implementation.GetTinCanRegistrationId(scormReg, extCfg);
            SimpleQueryHelper helper = SimpleQueryHelper.GetTenantQueryHelper(factory, "TinCanStatementIndex", tenant);
            DbRow[] ctxRows = helper.Query(new EngineSPParam("@ctx_registration", ctx_reg), "statement_id");
            for (int i = 0; i < ctxRows.Length; i++)
            {
                statementIds.Add(ctxRows[i].GetUuidString("statement_id"));
            }

            SimpleQueryHelper regStatementHelper = SimpleQueryHelper.GetTenantQueryHelper(factory, "ScormRegistrationStatementMap", tenant);
            DbRow[] regStatementRows = regStatementHelper.Query(new EngineSPParam("@scorm_registration_id", scormReg), "statement_id");
            foreach(DbRow regStatementRow in regStatementRows)
            {
                String statement_id = regStatementRow.GetUuidString("statement_id");
                // List.Contains is a linear scan, so this merge costs time proportional to the
                // product of the two result sizes.
                if (!statementIds.Contains(statement_id))
                    statementIds.Add(statement_id);
            }
            return statementIds;
        }

        /// <summary>
        /// Retrieves a set of statements corresponding to the id list given. These statements are meant
        /// for reindexing the TinCanTargetStatements when the targeted statement or targeting statements
        /// are deleted.
        /// </summary>
        /// <param name="statementIds">the set of ids of statements (to be) deleted.</param>
        /// <returns>the set of statements that are impacted when deleting or voiding those statementIDs</returns>
        /// <exception cref="MiscUtils.EngineDataException">If there are any problem with the engine datasource.</exception>
        public Statement[] GetStatementsToReindex(List<String> statementIds)
        {
            if (statementIds.Count < 1)
                return new Statement[0];
            // Collects the neighbours of the given statements in the target table, excluding the
            // statements themselves, since those are about to be removed.
            List<String> reindexingIds = new List<String>();

            ArrayList parameters = new ArrayList();
            StringBuilder idList = new StringBuilder();
            // Builds one named parameter per id, e.g. "@id_0,@id_1,@id_2" for three ids. The same
            // list fills both IN clauses through {0}. An empty input has already returned above.
            for (int i = 0; i < statementIds.Count; ++i)
            {
                String idParam = "@id_" + i;
                idList.Append((i == 0 ? "" : ",") + idParam);
                parameters.Add(new SPParam(idParam, statementIds[i], SPParamType.BINARY));
            }
            parameters.Add(new EngineSPParam("engine_tenant_id", this.tenant));
            String sql2 = @"
                SELECT
                    target_id,
                    targeting_id
                FROM
                    TinCanTargetStatement
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    (target_id in ({0}) OR targeting_id in ({0}))";
            DbRow[] rows = this.factory.CreateDataHelper().ExecuteSQLReturnDbRows(String.Format(sql2, idList), parameters);
            foreach(DbRow row in rows)
            {
                String target_id = row.GetUuidString("target_id");
                String targeting_id = row.GetUuidString("targeting_id");
                // A link's far end may point back into the deleted set; those ids are skipped, and
                // each id is added only once.
                if (!reindexingIds.Contains(target_id) && !statementIds.Contains(target_id))
                    reindexingIds.Add(target_id);
                if (!reindexingIds.Contains(targeting_id) && !statementIds.Contains(targeting_id))
                    reindexingIds.Add(targeting_id);
            }
            // Returns early so that storage is not asked for an empty id set.
            if (reindexingIds.Count < 1)
                return new Statement[0];
            String[] trueIds = CollectionUtils.ToArray<String>(reindexingIds, typeof(System.String));
            return this.components.StatementStorage.GetStatements(trueIds);
        }

        public void ReindexTargetingStatements(Statement[] statementsToReindex)
        {
            TinCanTargetStatementIndexer indexer = new TinCanTargetStatementIndexer(this.extCfg);
            indexer.IndexTinCanTargetingStatements(statementsToReindex);
        }


        /// <summary>
        /// Retrieves the set of voiding statements that refer to the statements given as a param
        /// </summary>
        /// <param name="statementsIdsToBeDeleted">The id's of statements to check for voiding statements for.</param>
        /// <returns>The set of voiding statements that target the statements given.</returns>
        public Statement[] GetVoidingStatements(List<String> statementsIdsToBeDeleted)
        {
            SimpleQueryHelper helper = SimpleQueryHelper.GetTenantQueryHelper(factory, "TinCanTargetStatement", tenant);
            // Reads every voiding link for the tenant and then filters in memory by the given ids.
            DbRow[] rows = helper.Query(new EngineSPParam("@is_voiding", true), "targeting_id");
            List<String> voidingIds = new List<String>();

            foreach (DbRow row in rows)
            {
                String id_string = row.GetUuidString("targeting_id");
                // Keeps the targeting id, meaning the voiding statement itself, only when that
                // voiding statement is among those being deleted.
                if (statementsIdsToBeDeleted.Contains(id_string))
                {
                    voidingIds.Add(id_string);
                }
            }

            String[] ids = CollectionUtils.ToArray<String>(voidingIds, typeof(System.String));
            return this.components.StatementStorage.GetStatements(ids);
        }

        /// <summary>
        /// Creates and stores new voiding statements based on the set of statements given.
        /// </summary>
        /// <param name="voidingStatements">The set of voiding statements used to model the new voiding statements</param>
        public void ReissueVoidingStatements(Statement[] voidingStatements)
        {
            // Does nothing for an empty input, so no empty store call is made.
            if (voidingStatements.Length < 1)
                return;
            // The statements passed in are modified in place; the returned array holds the same
            // instances.
            Statement[] enforceable = new Statement[voidingStatements.Length];
            for (int i = 0; i < voidingStatements.Length; i++)
            {
                Statement vs = voidingStatements[i];
                // Replaces the actor with a fixed placeholder account under the system homepage,
                // so the reissued voids carry no learner identity.
                Actor a = new Actor();
                AgentAccount aa = new AgentAccount(this.homepageUrl, "PIIRedactedSystem");
                a.Name = "PIIRedactedData";
                a.Account = aa;
                vs.Actor = a;
                // A new id is required because the original id belongs to a statement that has
                // just been removed.
                vs.Id = Guid.NewGuid().ToString();
                enforceable[i] = vs;
            }
            context.TinCanImplementation.StoreStatements(context, enforceable);
        }

    }
}
