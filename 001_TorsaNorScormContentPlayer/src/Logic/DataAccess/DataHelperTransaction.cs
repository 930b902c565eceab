using System;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess{
    /// <summary>
    /// Starts a transaction only when none is open. Inside an outer transaction, Commit and
    /// Rollback do nothing and the outer owner decides the outcome.
    /// </summary>
    public class DataHelperTransaction : IDisposable {
        private readonly bool nestedTransaction;

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DataHelperTransaction));

        /// <summary>Begins a new transaction at the most permissive level</summary>
        /// <param name="dataHelper">The data helper being used</param>
        /// <remarks>This may be the wrong isolation level for commands within the transaction</remarks>
        public DataHelperTransaction(IDataHelper dataHelper) : this(dataHelper, TransactionType.ReadCommitted) { }
        public DataHelperTransaction(IDataHelper dataHelper, TransactionType transactionType) {
            if (dataHelper == null) {
                throw new ArgumentNullException("dataHelper");
            }

            DataHelper = dataHelper;
            
            nestedTransaction = dataHelper.InsideTransaction;

            // Joining an outer transaction is allowed only if its isolation level is at least the
            // requested one. Otherwise this throws before anything else runs.
            if (nestedTransaction && !DataHelper.IsolationLevelMeetsOrExceeds(transactionType)) {
                throw new InvalidOperationException("Pre-existing isolation level " + DataHelper.TransactionType +
                                                    " does not meet minimum requirement " + transactionType);
            }

            if (!nestedTransaction) {
                DataHelper.BeginTransaction(transactionType);
            }
        }

        public IDataHelper DataHelper { get; private set; }

        public void Rollback() {
            if (!nestedTransaction) {
                DataHelper.Rollback();
            }
        }

        public void Commit() {
            if (!nestedTransaction) {
                DataHelper.Commit();
            }
        }

        /// <summary>
        /// Rolls back anything this instance began that was never committed. Nested instances never
        /// roll back the outer transaction.
        /// </summary>
        public void Dispose() {
            try {
                if (!nestedTransaction && DataHelper.InsideTransaction) {
                    Rollback();
                }
            }
            catch (Exception e) {
                try {
                    Logger.Error("Unhandled exception in Dispose()", e);
                }
                catch {
                    // There's nothing we can really do about failures to log within  
                    // Dispose - it's all IDisposable.Dispose, which is a void method 
                    // that shouldn't throw exceptions,  and even if we were to 
                    // rethrow an exception here, there's no guarantees that the 
                    // caller is catching it anyway.
                }
            }
        }
    }
}
