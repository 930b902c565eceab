/*
 * Runs a deferred batch pass over the xAPI statements table. It reads only rows that have a
 * non-null target_id and a target_type equal to StatementRef.OBJECT_TYPE. Each batch fills a
 * TenantizedList of StatementTargetingInfo. CollectTargetingPairsWorker runs first and
 * IndexTargetingPairsWorker second. All progress is kept under one fixed id.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.StatementTargeting
{
    public class StatementTargetingPhase : BatchedUpgradePhase<TenantizedList<StatementTargetingInfo>>
    {
        public override string Name
        {
            get
            {
                return "Statement Target Indexing";
            }
        }

        protected override bool Deferred
        {
            get { return true; }
        }

        protected override string GenerateProgressId(string tableName)
        {
            // The id is fixed and ignores the table name. That works because TablesToBatch returns
            // only the statements table.
            return "tincantargeting";
        }

        protected override TenantizedList<StatementTargetingInfo> CreatePayload(string table)
        {
            return new TenantizedList<StatementTargetingInfo>();
        }

        public override string[] TablesToBatch()
        {
            return new string[] { TinCanConstants.STATEMENTS_TABLE };
        }

        protected override RowFetcher CreateRowFetcher(string tableName)
        {
            var retVal = (KeyOrderedRowFetcher)base.CreateRowFetcher(tableName);
            // Both conditions are added, so a row must meet each of them to be fetched.
            retVal.AddWhereCondition("target_id IS NOT NULL");
            retVal.AddWhereCondition("target_type = @target_type", new EngineSPParam("target_type", StatementRef.OBJECT_TYPE));
            return retVal;
        }

        protected override IList<AbstractBatchWorker<TenantizedList<StatementTargetingInfo>>> CreateProcessingSteps()
        {
            IList<AbstractBatchWorker<TenantizedList<StatementTargetingInfo>>> processingSteps = new List<AbstractBatchWorker<TenantizedList<StatementTargetingInfo>>>();
            processingSteps.Add(new CollectTargetingPairsWorker());
            // Runs after collection in the same batch, so it works on the pairs just gathered.
            processingSteps.Add(new IndexTargetingPairsWorker());
            return processingSteps;
        }
    }
}
