/*
 * Reads each source statement row in a batch and turns it into a targeting record carrying the
 * statement ID, the target ID and whether the statement voids another. The record is added to the
 * payload under the row's tenant ID.
 */
using System;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.StatementTargeting {
    public class CollectTargetingPairsWorker : AbstractBatchWorker<TenantizedList<StatementTargetingInfo>> {

        public override WorkerType Type {
            get { return WorkerType.ProcessesDataInMemory; }
        }

        public override void ProcessBatch(Batch<TenantizedList<StatementTargetingInfo>> batch) {
            // The hash of the voided verb ID is computed once per batch; each row's verb bytes are
            // compared against it.
            byte[] voidedId = EncryptUtils.GetSha1Hash(ADLVerbs.Voided.Id);

            foreach (DbRow row in batch.SourceRows) {
                string statementId = EncryptUtils.ConvertDataToUuidString(row.GetBytes("statement_id"));
                string targetId = EncryptUtils.ConvertTargetIdToString(row.GetBytes("target_id"));
                bool voiding = CommonFunctions.ByteArraysEqual(row.GetBytes("verb"), voidedId);

                StatementTargetingInfo info = new StatementTargetingInfo(statementId, targetId);
                info.IsVoiding = voiding;
                int tenantId = row.GetInt("engine_tenant_id");
                // Records are grouped per tenant, so IndexTargetingPairsWorker can index each
                // tenant separately.
                batch.Payload.Add(tenantId, info);
            }
        }
    }
}
