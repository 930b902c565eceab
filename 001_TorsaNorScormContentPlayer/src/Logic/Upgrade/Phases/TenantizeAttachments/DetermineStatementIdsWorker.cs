/*
 * Collects each source row's statement ID, converted from bytes to a UUID string, into the payload
 * under the row's engine tenant ID, in memory.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.TenantizeAttachments {
    public class DetermineStatementIdsWorker : AbstractBatchWorker<TenantizeAttachmentsPayload> {
        public override WorkerType Type {
            get { return WorkerType.ProcessesDataInMemory; }
        }

        public override void ProcessBatch(Batch<TenantizeAttachmentsPayload> batch) {
            foreach (var row in batch.SourceRows) {
                var statementId = EncryptUtils.ConvertDataToUuidString(row.GetBytes("statement_id"));
                var tenantId = row.GetInt("engine_tenant_id");

                // Entries are grouped by tenant, so later steps can handle each tenant's statement
                // IDs together.
                batch.Payload.StatementIdsByTenantId.Add(tenantId, statementId);
            }
        }
    }
}
