using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// Provides a mechanism to execute a set of upserts against a target DataHelper.
    /// 
    /// It is expected that the client does NOT execute any upserts themselves, but
    /// rather passes through the list of upserts to the execution strategy implementation.
    /// 
    /// Not all strategies are equal - the performance of each will be wildly different,
    /// ranging from fast (stored procedures) to slow (single upsert per roundtrip). Use
    /// the fastest one you can, given the DataHelper and database that is being used.
    /// </summary>
    public interface IUpsertExecutionStrategy
    {
        /// <summary>
        /// Receives the whole list at once, so the strategy alone decides how the upserts are
        /// grouped into round trips.
        /// </summary>
        void PerformUpserts(IDataHelper dataHelper, IList<UpsertOperation> upserts);
    }
}
