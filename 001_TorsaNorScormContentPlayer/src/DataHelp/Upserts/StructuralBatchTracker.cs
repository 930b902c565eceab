namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// Keeps only congruent rows in one batch, since the strategies build SQL from the batch's
    /// first row.
    /// </summary>
    public class StructuralBatchTracker : IUpsertBatchTracker
    {

        /// The only reason we need this is so that we can test for congruence -
        ///  otherwise we would just check whether the List of the current batch
        ///  is empty.
        private UpsertOperation lastUpsert;

        public void Reset()
        {
            lastUpsert = null;
        }

        public void Track(UpsertOperation upsert)
        {
            lastUpsert = upsert;
        }

        public bool ShouldAddToBatch(UpsertOperation upsert)
        {
            if (lastUpsert == null)
            {
                return true;
            }

            // The null check here is always false, because the earlier return already handled
            // null.
            return lastUpsert == null || lastUpsert.StructurallyCongruent(upsert);
        }
    }
}
