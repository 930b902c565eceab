/*
 * Reports rather than resolves duplicates: when a batch's payload lists any, it stops the upgrade
 * with their count and table, reading only the source database.
 */
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    /// <summary>
    /// The ERROR mode: any duplicate external key stops the upgrade.
    /// </summary>
    public class DeduplicationErrorWorker : AbstractBatchWorker<DeduplicationPayload>
    {
        public override WorkerType Type
        {
            get { return WorkerType.ReadsFromSourceDatabase; }
        }

        public override void ProcessBatch(Batch<DeduplicationPayload> batch)
        {
            if (batch.Payload.Duplicates.Count > 0)
            {
                // Only the count reaches the message; the duplicate rows themselves are neither
                // listed nor changed.
                UpgradeFacilities.Instance.StopForError(
                    "Found {0} duplicate external keys in {1}. Set DeduplicateExternalKeysMode to DELETE, REASSIGN or SQL to resolve them.",
                    batch.Payload.Duplicates.Count, batch.TableName);
            }
        }
    }
}
