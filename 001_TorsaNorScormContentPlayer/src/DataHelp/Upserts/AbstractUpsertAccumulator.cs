/*
 * Keeps a running score of upserts to cap batch size; subclasses give per-upsert scores and the
 * cap, callers check ShouldAddToBatch, Track accepted upserts, and Reset between batches.
 */
namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts {
    public abstract class AbstractUpsertAccumulator : IUpsertBatchTracker {
        protected abstract int MaxScore { get; }

        protected abstract int ScoreUpsert(UpsertOperation upsert);

        protected AbstractUpsertAccumulator() {
            Reset();
        }

        public int CurrentScore { get; private set; }

        public void Reset() {
            CurrentScore = 0;
        }

        public void Track(UpsertOperation upsert) {
            CurrentScore += ScoreUpsert(upsert);
        }

        public bool ShouldAddToBatch(UpsertOperation upsert) {
            // Reaching MaxScore exactly still fits: at score 8 with cap 10, an upsert scoring 2 is
            // accepted, one scoring 3 is not.
            return ( CurrentScore + ScoreUpsert( upsert ) ) <= MaxScore;
        }

    }
}
