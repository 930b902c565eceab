using System;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers {
    /// <summary>
    /// Records per-identifier batch keys and skipped-row counts and saves them at most about once
    /// per interval. Saving early on an identifier change keeps finished work from being lost.
    /// </summary>
    public class ProgressTrackerBatchCommitObserver : IBatchCommitObserver {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ProgressTrackerBatchCommitObserver));

        private readonly UpgradeProgress progress;
        private readonly int millisecondsBetweenSaves;

        private string currentProgressId;
        private int batchesSinceLastSave;
        private long timeOfLastSave;

        public ProgressTrackerBatchCommitObserver(UpgradeProgress progress, int secondsBetweenSaves) {
            if( progress == null ) {
                throw new ArgumentNullException("progress");
            }
            this.progress = progress;
            currentProgressId = null;
            if( secondsBetweenSaves < 0 ) {
                throw new ArgumentOutOfRangeException("secondsBetweenSaves", secondsBetweenSaves, "must be non-negative");
            }
            // An interval of zero seconds saves after every batch in which the clock has moved
            // past the last save.
            millisecondsBetweenSaves = secondsBetweenSaves * 1000;
            batchesSinceLastSave = 0;
            timeOfLastSave = DateUtil.MillisecondsSinceEpoch;
        }

        public void Notify(ProgressInfo batch) {
            // Locking on the shared progress object serialises observers and any other code that
            // locks it.
            lock( progress ) {
                if( !string.Equals( currentProgressId, batch.ProgressIdentifier, StringComparison.OrdinalIgnoreCase ) ) {
                    if( currentProgressId != null ) {
                        Logger.DebugFormat( "Receiving batches for new ID {0}; committing old ID {1}", batch.ProgressIdentifier, currentProgressId );
                        // The earlier identifier is saved before switching, because later saves
                        // only cover the identifier that is current then.
                        SaveProgressForCurrentProgressId();
                    }
                    currentProgressId = batch.ProgressIdentifier;
                }

                // Batches without next-key parameters leave the resume keys as they were, but
                // their skipped rows are still added.
                if( batch.NextBatchKeyParameters != null ) {
                    progress[batch.ProgressIdentifier].SetKeysFromParameters( batch.NextBatchKeyParameters );
                }
                progress[batch.ProgressIdentifier].SkippedRows += batch.SkippedRows;
                batchesSinceLastSave++;

                if( IsItTimeToSave ) {
                    SaveProgressForCurrentProgressId();
                }
            }
        }

        private bool IsItTimeToSave {
            get {
                // Worked example: with a last save at 1000 ms and a 5000 ms interval, the next
                // save comes only once the clock passes 6000 ms.
                return DateUtil.MillisecondsSinceEpoch > timeOfLastSave + millisecondsBetweenSaves;
            }
        }

        private void SaveProgressForCurrentProgressId() {
            if( currentProgressId != null && progress.ContainsKey( currentProgressId ) ) {
                Logger.DebugFormat( "Saving progress for {0} after {1} batches", currentProgressId, batchesSinceLastSave );
                progress.Save( currentProgressId );
            }
            // The counter and timer reset even when nothing was saved, so an unknown identifier
            // does not trigger a save on every batch.
            batchesSinceLastSave = 0;
            timeOfLastSave = DateUtil.MillisecondsSinceEpoch;
        }
    }
}
