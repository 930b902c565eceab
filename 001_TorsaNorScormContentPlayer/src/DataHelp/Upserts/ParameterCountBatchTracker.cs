/*
 * Scores each upsert by its parameter count and supplies maxParams as MaxScore to
 * AbstractUpsertAccumulator.
 */
using System;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class ParameterCountBatchTracker : AbstractUpsertAccumulator
    {

        private readonly int maxParams;

        public ParameterCountBatchTracker(int maxParams) 
        {
            // Zero or negative limits are rejected; UpsertExecutor skips this tracker when its
            // limit is 0.
            if(maxParams <= 0) {
                throw new ArgumentOutOfRangeException("maxParams", maxParams, "maxParams must be positive integer");
            }

            this.maxParams = maxParams;
        }

        protected override int MaxScore {
            get { return maxParams; }
        }

        protected override int ScoreUpsert(UpsertOperation upsert) 
        {
            return upsert.Parameters.Count;
        }
    }
}
