/*
 * Splits a sequence of upserts into consecutive batches in their given order, asking the tracker
 * whether each upsert may join the current batch. A refusal closes the current batch, resets the
 * tracker and retries with a fresh batch. An upsert that is refused even by an empty batch throws
 * InvalidOperationException. Every input lands in exactly one batch, and no batch is empty.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class UpsertBatcher
    {
        public UpsertBatcher(IUpsertBatchTracker batchTracker)
        {
            if (batchTracker == null)
            {
                throw new ArgumentNullException("batchTracker");
            }

            BatchTracker = batchTracker;
        }

        public IUpsertBatchTracker BatchTracker { get; private set; }

        public IList<IList<UpsertOperation>> Batch(IEnumerable<UpsertOperation> upserts)
        {
            var allBatches = new List<IList<UpsertOperation>>();
            var currentBatch = new List<UpsertOperation>();
            BatchTracker.Reset();

            foreach (var upsert in upserts)
            {
                if (!BatchTracker.ShouldAddToBatch(upsert))
                {
                    if (currentBatch.Count == 0)
                    {
                        throw new InvalidOperationException("Attempted to add upsert to empty batch and failed");
                    }

                    allBatches.Add(currentBatch);
                    currentBatch = new List<UpsertOperation>();
                    BatchTracker.Reset();

                    if (!BatchTracker.ShouldAddToBatch(upsert))
                    {
                        throw new InvalidOperationException("Attempted to add upsert to empty batch and failed");
                    }
                }

                currentBatch.Add(upsert);
                // Track follows the add so the tracker's state matches the batch's contents before
                // the next check.
                BatchTracker.Track(upsert);
            }

            // Resetting at the end leaves the tracker clean for the next call.
            BatchTracker.Reset();
            if (currentBatch.Count != 0)
            {
                allBatches.Add(currentBatch);
            }

            return allBatches;
        }
    }
}
