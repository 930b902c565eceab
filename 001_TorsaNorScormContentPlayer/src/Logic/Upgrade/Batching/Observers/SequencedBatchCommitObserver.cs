using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers {
    /// <summary>
    /// Batches can finish out of order. This observer holds them per identifier and forwards them
    /// to the inner observers strictly by Sequence, starting from 0.
    /// </summary>
    public class SequencedBatchCommitObserver : ICompositeBatchObserver {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SequencedBatchCommitObserver));

        private readonly ICollection<IBatchCommitObserver> innerObservers = new List<IBatchCommitObserver>();

        private readonly IDictionary<string, IDictionary<int, ProgressInfo>> backlog = new ConcurrentDictionary<string, IDictionary<int, ProgressInfo>>();

        private readonly IDictionary<string, int> nextBatchToNotify = new ConcurrentDictionary<string, int>();

        public void RegisterObserver(IBatchCommitObserver observer) {
            if (observer == null) {
                throw new ArgumentNullException("observer");
            }
            innerObservers.Add(observer);
        }

        public void DeregisterObserver(IBatchCommitObserver observer) {
            if( observer == null ) {
                throw new ArgumentNullException( "observer" );
            }
            innerObservers.Remove(observer);
        }

        private void EnqueueBatch( ProgressInfo batch ) {
            if( !backlog.ContainsKey( batch.ProgressIdentifier ) ) {
                // The double-checked lock makes the two dictionaries for a new identifier be
                // created once. The cursor is added first, so it exists once the backlog entry is
                // visible.
                lock( backlog ) {
                    if( !backlog.ContainsKey( batch.ProgressIdentifier ) ) {
                        nextBatchToNotify.Add( batch.ProgressIdentifier, 0 );
                        backlog.Add( batch.ProgressIdentifier, new ConcurrentDictionary<int, ProgressInfo>() );
                    }
                }
            }
            // A sequence already forwarded is logged and dropped. A duplicate of a sequence still
            // waiting in the backlog makes Add throw.
            if( batch.Sequence >= nextBatchToNotify[batch.ProgressIdentifier] ) {
                backlog[batch.ProgressIdentifier].Add( batch.Sequence, batch );
            } else {
                Logger.WarningFormat( "Dropping notification for batch {0}({1})", batch.ProgressIdentifier, batch.Sequence );
            }
        }

        private void NotifyAllQueuedBatches( string progressIdentifier ) {
            IDictionary<int, ProgressInfo> batchesForThisIdentifier = backlog[progressIdentifier];

            int nextSequence = nextBatchToNotify[progressIdentifier];
            // Drains consecutive sequences. Worked example: with 0 forwarded and 2, 3 and 1
            // queued, the arrival of 1 forwards 1, 2 and 3, then stops at the gap at 4.
            while( batchesForThisIdentifier.ContainsKey( nextSequence ) ) {

                lock( batchesForThisIdentifier ) {
                    // The check is repeated under the lock because another thread may already have
                    // taken and forwarded this sequence.
                    if( batchesForThisIdentifier.ContainsKey( nextSequence ) ) {
                        var batch = batchesForThisIdentifier[nextSequence];
                        batchesForThisIdentifier.Remove( nextSequence );

                        // The cursor advances before the inner observers run, so a batch that
                        // makes an observer throw is not forwarded again.
                        nextBatchToNotify[progressIdentifier]++;

                        Logger.DebugFormat( "Sending notification that batch {0}({1}) completed.", progressIdentifier, batch.Sequence );

                        foreach( var inner in innerObservers ) {
                            inner.Notify( batch );
                        }
                    }
                }

                nextSequence = nextBatchToNotify[progressIdentifier];
            }
        }

        public void Notify(ProgressInfo batch) {
            EnqueueBatch(batch);

            Logger.DebugFormat( "Received notification that batch {0} of {1} completed. (Looking for batch: {2})", batch.Sequence, batch.ProgressIdentifier, nextBatchToNotify[batch.ProgressIdentifier] );

            NotifyAllQueuedBatches(batch.ProgressIdentifier);
        }
    }
}
