/*
 * Recalculates the id and context hashes for each documents-table row and compares them with the
 * stored values. A DocumentInfoPair is queued only when they differ. Rows whose hashes already
 * match are dropped, so the payload can be shorter than the batch or empty, and later steps only
 * see documents that need fixing.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.FixDocumentStoreHashes
{
    public class PrepareDocumentInfoWorker : AbstractBatchWorker<IList<DocumentInfoPair>>
    {
        public override WorkerType Type
        {
            get { return WorkerType.ProcessesDataInMemory; }
        }

        public override void ProcessBatch(Batch<IList<DocumentInfoPair>> batch)
        {
            foreach (DbRow row in batch.SourceRows)
            {
                DocumentInfoPair pair = ProcessRow(row);
                if (pair != null)
                {
                    batch.Payload.Add(pair);
                }
            }
        }

        private DocumentInfoPair ProcessRow(DbRow row)
        {
            byte[] recalculatedContextHash = DocumentStorage.RecalculateDocumentContextHash(row);
            byte[] recalculatedIdHash = DocumentStorage.RecalculateDocumentIdHash(row);

            byte[] currentContextHash = row.GetBytes("document_ctx_hash");
            byte[] currentIdHash = row.GetBytes("document_id_hash");

            // Both hashes must match for a row to be skipped; a difference in the context hash
            // alone still yields a pair.
            if (CommonFunctions.ByteArraysEqual(currentContextHash, recalculatedContextHash) &&
                CommonFunctions.ByteArraysEqual(currentIdHash, recalculatedIdHash))
            {
                return null;
            }

            // A null hash and the recalculated id hash, passed to GetObjectStoreKey, give the old
            // and new keys that the move step relocates content between.
            var origKey = DocumentStorage.GetObjectStoreKey(row, null);
            var updatedKey = DocumentStorage.GetObjectStoreKey(row, recalculatedIdHash);
            var tenantId = row.GetInt("engine_tenant_id");
            var tinCanVersion = DocumentStorage.GetTinCanVersionFromTinCanDocumentRow(row);
            var documentId = row.GetString("document_id");

            // DocumentInfo throws on a null or empty hash or key, so a row lacking one ends the
            // batch with an exception instead of being skipped.
            DocumentInfo original = new DocumentInfo(currentIdHash, currentContextHash, origKey);
            DocumentInfo updated = new DocumentInfo(recalculatedIdHash, recalculatedContextHash, updatedKey);

            return new DocumentInfoPair(tenantId, tinCanVersion, documentId, original, updated);
        }
    }
}
