/*
 * Runs a batch through a list of upsert strategies in order, stopping at the first one that
 * finishes without throwing. Each failure is logged at debug level and remembered. If every
 * strategy throws, the last exception is rethrown, and an empty list raises
 * InvalidOperationException instead. UpsertExecutor uses it to try a plain insert before the
 * DBMS-specific upsert when configured to.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    public class FallbackUpsertExecutionStrategy : IUpsertExecutionStrategy
    {

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(FallbackUpsertExecutionStrategy));

        private readonly IList<IUpsertExecutionStrategy> implementations;

        public FallbackUpsertExecutionStrategy(IEnumerable<IUpsertExecutionStrategy> underlyingStrategies)
        {
            if (underlyingStrategies == null)
            {
                throw new ArgumentNullException("underlyingStrategies");
            }

            // The strategies are copied at construction, which fixes the order in which they are
            // tried.
            implementations = new List<IUpsertExecutionStrategy>(underlyingStrategies);
        }

        public void PerformUpserts(IDataHelper dataHelper, IList<UpsertOperation> upserts)
        {
            Exception lastException = null;

            foreach (var impl in implementations)
            {
                try
                {
                    impl.PerformUpserts(dataHelper, upserts);
                    return;
                }
                catch (Exception e)
                {
                    Logger.Debug("Caught exception during upsert: ", e);
                    lastException = e;
                }
            }

            if (lastException == null)
            {
                throw new InvalidOperationException("FallbackUpsertExecutionStrategy had no registered implementations");
            }
            throw lastException;
        }
    }
}
