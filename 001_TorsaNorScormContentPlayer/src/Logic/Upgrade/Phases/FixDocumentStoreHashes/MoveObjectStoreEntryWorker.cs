/*
 * Relocates each document's stored content from the key derived from its old id hash to the key
 * derived from its recalculated hash. Pairs are handled in payload order, so an exception from the
 * file store stops the rest of the batch. Content found in the file store is moved or copied
 * depending on a setting captured at construction. Otherwise the move is attempted on the tenant's
 * object store for the pair's xAPI version, and a failed move is only logged.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.FixDocumentStoreHashes
{
    public class MoveObjectStoreEntryWorker : AbstractBatchWorker<IList<DocumentInfoPair>>
    {
        private readonly ITinCanFacilitiesFactory tinCanFacilitiesFactory;

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(MoveObjectStoreEntryWorker));

        public MoveObjectStoreEntryWorker(IStreamingFileStore fileStore)
        {
            if (fileStore == null) { throw new ArgumentNullException("fileStore"); }

            FileStore = fileStore;
            // Captured once per worker, so every pair this worker handles follows the same choice.
            // A copy leaves the original key in place, while a move removes it.
            CleanUpFileStore = ConfigurationManager.GetUpgradeSettings().CleanUpFileStore;
            // One factory serves the whole worker; a separate store is created per pair because
            // tenant and xAPI version can differ between pairs.
            tinCanFacilitiesFactory = new DefaultTinCanFacilitiesFactory();
        }

        public IStreamingFileStore FileStore { get; private set; }
        public bool CleanUpFileStore { get; private set; }

        public override WorkerType Type
        {
            get { return WorkerType.WritesToTarget; }
        }

        public override void ProcessBatch(Batch<IList<DocumentInfoPair>> batch)
        {
            foreach (var pair in batch.Payload)
            {
                ProcessDocumentInfoPair(pair);
            }
        }

        private void ProcessDocumentInfoPair(DocumentInfoPair pair)
        {
            string origKey = pair.OriginalEntry.ObjectStoreKey;
            string newKey = pair.UpdatedEntry.ObjectStoreKey;

            if (FileStore.Exists(origKey))
            {
                if (CleanUpFileStore)
                {
                    Logger.DebugFormat("Moving document in file store from {0} to {1}", origKey, newKey);
                    FileStore.Move(origKey, newKey);
                }
                else
                {
                    Logger.DebugFormat("Copying document in file store from {0} to {1}", origKey, newKey);
                    FileStore.Copy(origKey, newKey);
                }
            }
            else
            {
                // Get the raw object store object (i.e., non-transactional), enough to move the file, minimum.
                IObjectStore objectStore = CreateObjectStore(pair);

                // A false result is logged as a warning and not thrown, so the remaining pairs in
                // the batch are still processed.
                if (!objectStore.move(origKey, newKey))
                {
                    Logger.WarningFormat("Failed to move object with key {0} to {1}", origKey, newKey);
                }
            }
        }

        private IMultiCapableObjectStore CreateObjectStore(DocumentInfoPair infoPair)
        {
            return (tinCanFacilitiesFactory.CreateObjectStore(infoPair.XapiVersion, ExternalConfiguration.Create(infoPair.TenantId)));
        }
    }
}
