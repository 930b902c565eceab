/*
 * Scores every upsert as 1 and supplies maxRowCount as MaxScore to AbstractUpsertAccumulator, so
 * the limit is weighed in rows rather than parameters.
 */
using System;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class RowCountBatchTracker : AbstractUpsertAccumulator
    {

        private readonly int maxRowCount;

        public RowCountBatchTracker(int maxRowCount) 
        {
            // A limit of zero or less is rejected; UpsertExecutor adds this tracker only when
            // MaxRowsPerUpsert is not 0.
            if (maxRowCount <= 0) {
                throw new ArgumentOutOfRangeException("maxRowCount", maxRowCount, "maxRowCount must be > 0");
            }

            this.maxRowCount = maxRowCount;
        }

        protected override int MaxScore {
            get { return maxRowCount; }
        }

        protected override int ScoreUpsert(UpsertOperation upsert) 
        {
            return 1;
        }
    }
}
