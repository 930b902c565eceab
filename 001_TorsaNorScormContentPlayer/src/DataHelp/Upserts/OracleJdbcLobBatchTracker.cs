using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// Splits batches so that rows with LOB parameters and rows without them never share a batch.
    /// </summary>
    public class OracleJdbcLobBatchTracker : IUpsertBatchTracker
    {

        /// we want every upsert in a batch to be consistent about
        ///  whether it has a LOB upsert or not, because DataHelperUtilities
        ///  will make the type of all of its corresponding <see cref="IDbDataParameter">IDbDataParameter's</see>
        ///  the same on Oracle/JDBC based on whether any of a given parameter's
        ///  values could be too large to fit inside a NUMBER.
        private NullableBoolean isLobBatch;

        public void Reset()
        {
            isLobBatch = null;
        }

        public void Track(UpsertOperation upsert)
        {
            // Only the most recent row is kept. Earlier rows in the batch must have agreed with
            // it, or they would not have been added.
            isLobBatch = new NullableBoolean(upsert.HasLobParameter);
        }

        public bool ShouldAddToBatch(UpsertOperation upsert)
        {
            // An empty batch, with the flag null, accepts any row.
            return isLobBatch == null
                   || isLobBatch.Value == upsert.HasLobParameter;
        }
    }
}
