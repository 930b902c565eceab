/*
 * Wraps another ITCAPIStorage and times every call made through it. Each public method reads the
 * start time in milliseconds, hands the call and its arguments unchanged to the wrapped storage,
 * and returns its result. In a finally block it then passes the start time and its own name to
 * LogTime, which reads the clock again and writes the difference to the shared debug logger.
 * Because the log is written in finally, a call that throws is still timed, and the exception
 * still reaches the caller. The decorator keeps no state other than the wrapped storage, so calls
 * need no particular order.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Implementation
{
    /// <summary>
    /// Passes every 0.9 storage call to the wrapped storage and logs (at debug level) how long it
    /// took, as the 1.0 TimingDecorator does.
    /// </summary>
    public class TimingDecorator : ITCAPIStorage
    {
        /// <summary>
        /// Static, so every decorator instance writes to this one logger.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TimingDecorator));

        /// <summary>
        /// Set once in the constructor and never replaced. Every call goes through it.
        /// </summary>
        private readonly ITCAPIStorage _wrapped;

        /// <summary>
        /// The argument is not checked here. A null wrapped storage shows up only as a
        /// NullReferenceException on the first call, which is still timed and logged.
        /// </summary>
        public TimingDecorator(ITCAPIStorage wrapped)
        {
            _wrapped = wrapped;
        }

        /// <summary>
        /// Returns the decorator rather than the wrapped storage, so callers that ask for the
        /// storage facilities keep getting timed calls.
        /// </summary>
        public ITCAPIStorage GetStorageFacilities()
        {
            return this;
        }

        public ContinueInformation GetContinueInformation(string continueToken)
        {
            // The start is taken before the try, so a failure while reading the clock is not
            // logged as a call.
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            // The pattern used by every method: try returns or delegates, and finally logs. The
            // log therefore happens after the wrapped call finishes, whether it returns normally
            // or throws.
            try
            {
                return _wrapped.GetContinueInformation(continueToken);
            }
            finally
            {
                // For a call that throws, this line runs before the exception leaves the method,
                // so the logged time includes the failed work.
                LogTime(startTime, "GetContinueInformation");
            }
        }

        public void SaveContinueInformation(ContinueInformation continueInfo)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.SaveContinueInformation(continueInfo);
            }
            finally
            {
                LogTime(startTime, "SaveContinueInformation");
            }
        }

        /// <summary>
        /// All three GetStatements overloads log under the same name, "GetStatements", so log lines
        /// do not show which overload ran.
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject, string lastStatementIdReturned)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetStatements(ctx, queryObject, lastStatementIdReturned);
            }
            finally
            {
                LogTime(startTime, "GetStatements");
            }
        }

        public string[] GetExistingStatementIds(string[] statementIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetExistingStatementIds(statementIds);
            }
            finally
            {
                LogTime(startTime, "GetExistingStatementIds");
            }
        }

        public void VoidStatements(TCAPIContext ctx, string[] statementIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.VoidStatements(ctx, statementIds);
            }
            finally
            {
                LogTime(startTime, "VoidStatements");
            }
        }

        public string[] StoreStatements(TCAPIContext ctx, Statement[] statements)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.StoreStatements(ctx, statements);
            }
            finally
            {
                LogTime(startTime, "StoreStatements");
            }
        }

        /// <summary>
        /// Fetches by statement ids. It is logged with the same label as the query overloads.
        /// </summary>
        public Statement[] GetStatements(TCAPIContext ctx, string[] statementIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetStatements(ctx, statementIds);
            }
            finally
            {
                LogTime(startTime, "GetStatements");
            }
        }

        /// <summary>
        /// The query overload without a last-returned id. It is also logged as "GetStatements".
        /// </summary>
        public StatementsResult GetStatements(TCAPIContext ctx, StatementQueryObject queryObject)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetStatements(ctx, queryObject);
            }
            finally
            {
                LogTime(startTime, "GetStatements");
            }
        }

        public Document GetDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetDocument(ctx, documentContext, documentId);
            }
            finally
            {
                LogTime(startTime, "GetDocument");
            }
        }

        /// <summary>
        /// The only document method that takes no context; the arguments pass through unchanged.
        /// </summary>
        public string[] GetDocumentIds(DocumentContext documentContext, NullableDateTime since)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetDocumentIds(documentContext, since);
            }
            finally
            {
                LogTime(startTime, "GetDocumentIds");
            }
        }

        /// <summary>
        /// Void calls are timed the same way; only the return is missing.
        /// </summary>
        public void SaveDocument(TCAPIContext ctx, Document document, string updateTag, bool mustNotExist)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.SaveDocument(ctx, document, updateTag, mustNotExist);
            }
            finally
            {
                LogTime(startTime, "SaveDocument");
            }
        }

        public void DeleteDocument(TCAPIContext ctx, DocumentContext documentContext, string documentId)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.DeleteDocument(ctx, documentContext, documentId);
            }
            finally
            {
                LogTime(startTime, "DeleteDocument");
            }
        }

        public void DeleteDocuments(TCAPIContext ctx, DocumentContext documentContext)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.DeleteDocuments(ctx, documentContext);
            }
            finally
            {
                LogTime(startTime, "DeleteDocuments");
            }
        }

        public TinCanActivity GetActivity(string activityId)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActivity(activityId);
            }
            finally
            {
                LogTime(startTime, "GetActivity");
            }
        }

        public IDictionary<string, TinCanActivity> GetActivities(ICollection<string> activityIds)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActivities(activityIds);
            }
            finally
            {
                LogTime(startTime, "GetActivities");
            }
        }

        public Actor GetActor(Actor actor)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                return _wrapped.GetActor(actor);
            }
            finally
            {
                LogTime(startTime, "GetActor");
            }
        }

        /// <summary>
        /// Last delegating method; it follows the same start, delegate and log-in-finally pattern
        /// as the rest.
        /// </summary>
        public void StoreActivities(TCAPIContext ctx, TinCanActivity[] activities)
        {
            long startTime = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            try
            {
                _wrapped.StoreActivities(ctx, activities);
            }
            finally
            {
                LogTime(startTime, "StoreActivities");
            }
        }

        /// <summary>
        /// Shared by every method. The message is just the method name, and the "0.9" prefix in the
        /// log text marks the entry as coming from this decorator.
        /// </summary>
        private void LogTime(long started, string message)
        {
            // Elapsed time is the difference of two wall-clock readings in milliseconds since the
            // epoch. For example, a start of 1000 and an end of 1042 logs "0.9 GetDocument
            // executed in 42ms".
            long ended = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            // DebugFormat builds the message only for debug logging, so the timing costs two clock
            // reads per call even when nothing is written.
            Logger.DebugFormat("0.9 {0} executed in {1}ms", message, ended - started);
        }
    }
}
