/*
 * Combines several batch trackers into one. Reset and Track are passed to every tracker in order,
 * and an upsert joins the batch only if every tracker accepts it, stopping at the first refusal.
 * With no trackers, every upsert is accepted.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class CompositeUpsertBatchTracker : IUpsertBatchTracker
    {

        private readonly IList<IUpsertBatchTracker> batchTrackers;

        public CompositeUpsertBatchTracker(IEnumerable<IUpsertBatchTracker> trackers)
        {
            if (trackers == null)
            {
                throw new ArgumentNullException("trackers");
            }

            // The trackers are copied into a private list and reset once, so later changes to the
            // caller's collection have no effect here.
            batchTrackers = new List<IUpsertBatchTracker>(trackers);
            Reset();
        }

        public void Reset()
        {
            foreach (var tracker in batchTrackers)
            {
                tracker.Reset();
            }
        }

        public void Track(UpsertOperation upsert)
        {
            foreach (var tracker in batchTrackers)
            {
                tracker.Track(upsert);
            }
        }

        public bool ShouldAddToBatch(UpsertOperation upsert)
        {
            foreach (var tracker in batchTrackers)
            {
                if (!tracker.ShouldAddToBatch(upsert))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
