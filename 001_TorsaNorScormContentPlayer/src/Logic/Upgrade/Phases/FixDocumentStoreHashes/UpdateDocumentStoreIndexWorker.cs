/*
 * Rewrites each document's row in the documents table with its recalculated id and context hashes,
 * finding the row by tenant and old id hash. If the update raises DataHelpException and the
 * document id is "LMS", the row still holding the old hash is deleted instead and a warning is
 * logged. If that delete removes nothing, or the document id differs, the original exception is
 * rethrown and the batch stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.FixDocumentStoreHashes
{
    public class UpdateDocumentStoreIndexWorker : AbstractBatchWorker<IList<DocumentInfoPair>>
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(UpdateDocumentStoreIndexWorker));

        public UpdateDocumentStoreIndexWorker(DataHelperFactory dataHelperFactory)
        {
            if (dataHelperFactory == null) { throw new ArgumentNullException("dataHelperFactory"); }
            DataHelperFactory = dataHelperFactory;
        }

        public DataHelperFactory DataHelperFactory { get; private set; }

        public override WorkerType Type
        {
            get { return WorkerType.WritesToTarget; }
        }

        public override void ProcessBatch(Batch<IList<DocumentInfoPair>> batch)
        {
            foreach (var pair in batch.Payload)
            {
                // Just in case the incoming batch contains more than one entry with a particular
                // data helper, re-create for each pair.
                ProcessDocumentInfoPair(DataHelperFactory.CreateDataHelper(), pair);
            }
        }

        private static void ProcessDocumentInfoPair(IDataHelper dataHelper, DocumentInfoPair pair)
        {
            // The row is located by its old id hash. Once updated, it no longer matches, and the
            // update's affected-row count is not read here.
            var sqlText = String.Format(@"
                UPDATE
                    {0}
                SET
                    document_id_hash = @document_id_hash,
                    document_ctx_hash = @document_ctx_hash
                WHERE
                    engine_tenant_id = @engine_tenant_id AND
                    document_id_hash = @old_document_id_hash
            ", TinCanConstants.DOCUMENTS_TABLE);

            ArrayList parameters = new ArrayList();
            parameters.Add(new EngineSPParam("engine_tenant_id", pair.TenantId));

            var updatedIdHashParam = new EngineSPParam(
                "document_id_hash",
                pair.UpdatedEntry.IdHash);
            parameters.Add(updatedIdHashParam);
            parameters.Add(new EngineSPParam("document_ctx_hash", pair.UpdatedEntry.ContextHash));
            // The old hash is bound with the same parameter type as the new id hash, so both byte
            // arrays go to the database as the same kind of value.
            parameters.Add(new SPParam(
                "old_document_id_hash",
                pair.OriginalEntry.IdHash,
                updatedIdHashParam.ParamType));

            // Attempt to fix the doc store.
            try
            {
                dataHelper.ExecuteSQLNonQuery(sqlText, parameters);
            }
            // If inserting the new (properly digested) hashes causes a unique constraint violation, we'll catch it
            // and deal with the dupe in the best way we know how.
            catch (DataHelpException)
            {
                // This is highly conditional only because it's highly customized to the dupe we encountered at the
                // time.
                if (pair.DocumentId.Equals("LMS") ||
                    pair.DocumentId.Equals("LMS"))
                {
                    sqlText = String.Format(@"
                        DELETE FROM
                            {0}
                        WHERE
                            engine_tenant_id = @engine_tenant_id AND
                            document_id_hash = @document_id_hash
                    ", TinCanConstants.DOCUMENTS_TABLE);

                    // A fresh parameter list binds document_id_hash to the original hash, so the
                    // delete removes the row still keyed by the old hash. Any row already holding
                    // the recalculated hash is left in place.
                    parameters = new ArrayList();
                    parameters.Add(new EngineSPParam("engine_tenant_id", pair.TenantId));
                    parameters.Add(new SPParam(
                        "document_id_hash",
                        pair.OriginalEntry.IdHash,
                        updatedIdHashParam.ParamType));

                    int numRowsAffected = dataHelper.ExecuteSQLNonQuery(sqlText, parameters);

                    if (numRowsAffected == 0)
                    {
                        // A bare throw rethrows the caught DataHelpException with its original
                        // stack, so callers see the update failure and not the delete.
                        throw;
                    }
                    else
                    {
                        Logger.WarningFormat("Deleted {0} record where engine_tenant_id = {1} and document_id_hash = {2} to avoid unexpected duplicate constraint violation.",
                            TinCanConstants.DOCUMENTS_TABLE,
                            pair.TenantId,
                            pair.OriginalEntry.IdHash);
                    }
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
