namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// Provides a mechanism to track which upserts should get batched together. This is necessary in cases
    /// where the same upsert recers to the same entity but specifies different columns to remain unchanged
    /// because the behavior of a batch is undefined if it contains two upserts which refer to the same
    /// entity.
    /// </summary>
    public interface IUpsertBatchTracker
    {
        /// <summary>
        /// Reset starts a fresh batch. ShouldAddToBatch refuses an upsert whose entity is already
        /// tracked in it.
        /// </summary>
        void Reset();
        void Track(UpsertOperation upsert);
        bool ShouldAddToBatch(UpsertOperation upsert);
    }
}
