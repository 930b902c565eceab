/*
 * Indexes the statement targeting records that CollectTargetingPairsWorker gathered. It walks each
 * tenant that has records and passes that tenant's list to a new TinCanTargetStatementIndexer. The
 * indexer writes through a data helper factory for the target statements table, which is taken
 * from the upgrade target when the worker is constructed.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.StatementTargeting {
    public class IndexTargetingPairsWorker : AbstractBatchWorker<TenantizedList<StatementTargetingInfo>> {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (IndexTargetingPairsWorker));

        private readonly DataHelperFactory dataHelperFactory;

        public IndexTargetingPairsWorker() {
            // The factory is fixed at construction and shared by every tenant's indexer.
            dataHelperFactory = UpgradeFacilities.Instance.Target.ForTable(TinCanConstants.TARGET_STATEMENTS_TABLE).DataHelperFactory;
        }
        
        public override WorkerType Type {
            // Marked SingleThreaded, unlike the in-memory collecting step that fills the payload.
            get { return WorkerType.SingleThreaded; }
        }

        public override void ProcessBatch(Batch<TenantizedList<StatementTargetingInfo>> batch) {
            foreach (int tenantId in batch.Payload.TenantIdsWithItems) {
                IList<StatementTargetingInfo> infos = batch.Payload.GetItems(tenantId);
                Logger.DebugFormat("Indexing {0} target statements for tenant with ID {1}", infos.Count, tenantId);
                
                // A new indexer per tenant keeps each tenant's relationships indexed under its own
                // tenant ID.
                TinCanTargetStatementIndexer indexer = new TinCanTargetStatementIndexer(dataHelperFactory, tenantId);
                indexer.IndexTinCanTargetRelationships(infos);
            }
        }
    }
}
