/*
 * Every public statement method funnels its call into Run as a lambda, so retry and backoff live
 * in one place. TryWrap is the only way in, since the constructor is private; helpers that cannot
 * classify failures come back unwrapped. The wrapper keeps one inner helper under two views: the
 * base class's Wrapped, which runs statements and reports transaction state, and retryable, which
 * judges failures. Run's loop state is local, so each call gets its own attempt count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Runs a statement again when it fails in a way the helper calls retryable (a deadlock), up to
    /// MaxAttempts times in all. Inside a transaction nothing is run again, since the transaction is lost: the
    /// failure comes out as a RetryableException for the caller to repeat the whole transaction, as it does
    /// when the attempts run out.
    /// </summary>
    public class RetryDataHelperWrapper : AbstractDataHelperWrapper
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(RetryDataHelperWrapper));
        /// <summary>
        /// Counts the first try, so 3 allows two reruns.
        /// </summary>
        private const int MaxAttempts = 3;

        private readonly IRetryableDataHelper retryable;

        /// <summary>Wraps helpers that can tell a retryable failure; others are returned as they are.</summary>
        public static IDataHelper TryWrap(IDataHelper wrapped)
        {
            var retryable = wrapped as IRetryableDataHelper;
            // Callers always get an IDataHelper back, wrapped or not.
            return retryable == null ? wrapped : new RetryDataHelperWrapper(retryable);
        }

        private RetryDataHelperWrapper(IRetryableDataHelper wrapped) : base(wrapped)
        {
            // The same object as Wrapped, kept under the interface that supplies ShouldRetry.
            retryable = wrapped;
        }

        private T Run<T>(Func<T> statement)
        {
            // The loop has no exit condition; it ends only by returning a result or throwing.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return statement();
                }
                catch (Exception ex)
                {
                    // A RetryableException from a deeper layer passes straight up without another
                    // round, and failures the helper rejects keep their original stack through the
                    // bare rethrow.
                    if (ex is RetryableException || !retryable.ShouldRetry(ex))
                    {
                        throw;
                    }
                    // Inside a transaction this fires on the first retryable failure; otherwise it
                    // fires on the third, when attempt equals MaxAttempts.
                    if (Wrapped.InsideTransaction || attempt >= MaxAttempts)
                    {
                        throw new RetryableException("Retryable database failure after " + attempt + " attempt(s).", ex);
                    }
                    Logger.WarningFormat("Retryable database failure, attempt {0} of {1}: {2}", attempt, MaxAttempts, ex.Message);
                    // The wait grows linearly: 100 ms after attempt 1 and 200 ms after attempt 2.
                    Thread.Sleep(100 * attempt);
                }
            }
        }

        public override void Commit()
        {
            // Commit returns nothing, so the lambda returns a dummy 0 to fit Func<T>, and the
            // result is discarded.
            Run(() => { Wrapped.Commit(); return 0; });
        }

        public override int ExecuteSQLNonQuery(string sql, ArrayList parameters)
        {
            return Run(() => Wrapped.ExecuteSQLNonQuery(sql, parameters));
        }

        public override void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList)
        {
            Run(() => { Wrapped.ExecuteSQLNonQueryBatch(sql, parameterList); return 0; });
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters)
        {
            return Run(() => Wrapped.ExecuteSQLReturnInt(sql, parameters));
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull)
        {
            return Run(() => Wrapped.ExecuteSQLReturnInt(sql, parameters, throwExceptionOnNull));
        }

        public override string ExecuteSQLReturnString(string sql, ArrayList parameters)
        {
            return Run(() => Wrapped.ExecuteSQLReturnString(sql, parameters));
        }

        public override object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters)
        {
            return Run(() => Wrapped.ExecuteSQLReturnIdentity(identityColumn, insertSql, insertParameters));
        }

        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters)
        {
            return Run(() => Wrapped.ExecuteSQLReturnDbRows(sql, parameters));
        }

        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum)
        {
            return Run(() => Wrapped.ExecuteSQLReturnDbRows(sql, parameters, pageSize, pageNum));
        }
    }
}
