/*
 * Deferred batched phase over the xAPI documents table that relocates stored document content and
 * reindexes it. Each batch gets a fresh empty list of DocumentInfoPair, which the steps share. The
 * steps are listed in this order: one prepares the document info, one moves object-store entries
 * in the streaming file store, and one updates the document store index through the target
 * tenant's data helpers. The phase only applies when xAPI documents or statements exist, and it
 * records progress under one fixed id whatever table name is passed.
 */
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.FixDocumentStoreHashes {
    public class FixDocumentStorePhase : BatchedUpgradePhase<IList<DocumentInfoPair>> {
        public override string Name {
            get { return "Reassign Document Store Hashes"; }
        }

        protected override string GenerateProgressId(string tableName) {
            return "TinCanDocument2015";
        }

        protected override IList<DocumentInfoPair> CreatePayload(string table) {
            return new List<DocumentInfoPair>();
        }

        public override string[] TablesToBatch() {
            return new string[] {TinCanConstants.DOCUMENTS_TABLE};
        }

        protected override bool Deferred {
            get { return true; }
        }

        public override bool CheckPreconditions() {
            return XApiFileStoreHelper.HasXApiDocumentsOrStatements();
        }

        protected override IList<AbstractBatchWorker<IList<DocumentInfoPair>>> CreateProcessingSteps() {
            IList<AbstractBatchWorker<IList<DocumentInfoPair>>> steps = new List<AbstractBatchWorker<IList<DocumentInfoPair>>>();
            steps.Add(new PrepareDocumentInfoWorker());
            steps.Add(new MoveObjectStoreEntryWorker(UpgradeFacilities.Instance.StreamingFileStore));
            steps.Add(new UpdateDocumentStoreIndexWorker(UpgradeFacilities.Instance.Target.Tenant.DataHelperFactory));
            return steps;
        }
    }
}
