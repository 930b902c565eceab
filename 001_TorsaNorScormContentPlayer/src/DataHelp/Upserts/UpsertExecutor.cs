using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts.Sequences;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// Sorts, batches and runs upserts, each batch in one transaction per DoExecute, choosing SQL
    /// by DBMS and settings.
    /// </summary>
    public class UpsertExecutor
    {

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(UpsertExecutor));

        public IDataHelper DataHelper { get; private set; }

        /// Reads the batching limits from the system settings obtained
        ///  through the ConfigurationManager.
        public UpsertExecutor(IDataHelper dataHelper) {
            if (dataHelper == null) {
                throw new ArgumentNullException("dataHelper");
            }
            this.DataHelper = dataHelper;
            UpsertTransactionType = TransactionType.ReadCommitted;

            ISystemSettings settings = ConfigurationManager.GetSystemSettings();
            // A null setting counts as false.
            AttemptInsertBeforeUpsert = settings.AttemptInsertBeforeUpsert != null
                                        && settings.AttemptInsertBeforeUpsert.Value;
            MaxRowsPerUpsert = settings.MaxRowsPerDatabaseUpsert;
            MaxParameterCount = settings.MaxParametersPerDatabaseUpsert;
            // subtract a percentage to allow room for the overhead involved in the upsert
            //  so we can remain under the size that the storage engine's batch size
            //  limits us to
            int overhead = (int)Math.Round(settings.UpsertSizeOverheadPercent * .01 
                                           * settings.MaxUpsertSizeInBytes);
            MaxUpsertSizeInBytes = settings.MaxUpsertSizeInBytes - overhead;

            // Only SQL Server toggles IDENTITY_INSERT.
            ToggleSqlServerIdentityInsert = dataHelper.UnderlyingDbms == Dbms.SqlServer;
            SequenceSafetyChecker = null;
            // This has a private setter and is always false here, so LOB flagging and the LOB
            // tracker stay off.
            ApplyOracleJdbcLobBindings = false;
        }


        /// <summary>
        /// </summary>
        /// <param name="dhf">
        ///  The constructor stores away the value of
        ///  <code>dhf.CreateDataHelper()</code> into its underlying field.  This
        ///  is intended to allow you to use convenient <code>dhFactory</code>
        ///  references (where applicable in the varied (and legacy) namespaces in
        ///  www_lib).
        /// </param>
        /// <seealso cref="UpsertExecutor(IDataHelper)"/>
        public UpsertExecutor(DataHelperFactory dhf) : this(dhf.CreateDataHelper()) 
        {
        }

        /// <seealso cref="TransactionType"/>
        public TransactionType UpsertTransactionType { get; set; }

        /// <seealso cref="ISystemSettings.MaxRowsPerDatabaseUpsert"/>
        /// <seealso cref="ConfigurationManager.GetSystemSettings"/>
        public int MaxRowsPerUpsert { get; set; }

        /// <seealso cref="ISystemSettings.MaxParametersPerDatabaseUpsert"/>
        /// <seealso cref="ConfigurationManager.GetSystemSettings"/>
        public int MaxParameterCount { get; set; }

        public bool AttemptInsertBeforeUpsert { get; set; }

        /// Allows batching to not exceed the specified number of bytes in a
        ///  given batch.
        public int MaxUpsertSizeInBytes { get; set; }

        public bool ApplyOracleJdbcLobBindings { get; private set; }

        /// Transaction level matters a lot due to the effect on logging/the dedicated
        ///  log (redo) files/DBMS storage size. In addition, when large LOB
        ///  (and other <see cref="SPParamType"/>) values are used, calling code will
        ///  likely have to submit them in multiple remote calls. On Oracle, when using the
        ///  type of native LOB to execute large writes, it's not uncommon to
        ///  receive an error which can only be resolved by increasing the size of
        ///  the database's redo log files, because a DBMS needs to be able to
        ///  transact on all of those operations at once, and all of the operations
        ///  carried out as part of a given LOB write need to be in the same transaction.
        /// 
        /// So, work with your DBA to decide if you want to separate LOB and non-LOB
        ///  write operations into separate transactions, and set this property if so.
        public bool ProcessLobsInSeparateTransaction { get; set; }

        /// Whether to call <code>SET IDENTITY_INSERT</code>.
        /// <remarks>Available for overriding in order to facilitate unit testing</remarks>
        public bool ToggleSqlServerIdentityInsert { get; private set; }

        /// Set to non-null value to enable sequence safety checking in <see cref="UpsertExecutor"/>.
        /// <see cref="SequenceManager.IsTableSafeToUpsert(string)"/>
        public SequenceManager SequenceSafetyChecker { get; set; }

        /// <seealso cref="Execute(System.Collections.Generic.IList{UpsertOperation})"/>
        public void Execute(UpsertOperation upsertOp)
        {
            var ops = new List<UpsertOperation>();
            ops.Add(upsertOp);
            Execute(ops);
        }

        /// Note that <see cref="MySqlUpsertExecutionStrategy"/> and
        ///  <see cref="PostgresqlUpsertExecutionStrategy"/> require unique
        ///  key sets in order to work properly. If multiple operations are performed
        ///  with the same key set, we will accumulate parameters until we reach the
        ///  limit associated with the DBMS-specific limit.
        /// 
        /// Also note that <see cref="MySqlUpsertExecutionStrategy"/> (will batch together
        ///  as many statements as possible without regard for parameter count, since MySQL
        ///  can efficiently do this), whereas other implementations have a limit (in this
        ///  case, we look at <see cref="ConfigurationManager.GetSystemSettings">system setting</see>
        ///  <see cref="ISystemSettings.MaxParametersPerDatabaseUpsert"/>.
        public void Execute(IList<UpsertOperation> upserts)
        {

            if (ApplyOracleJdbcLobBindings)
            {
                LobUtil.FlagLongCoercibleParameters(upserts);
            }

            if (!ProcessLobsInSeparateTransaction)
            {
                DoExecute(upserts);
                return;
            }

            // When LOBs are processed separately, the two groups commit in separate transactions.
            // A failure in the non-LOB group leaves the LOB rows committed.
            var nonLobOperations = new List<UpsertOperation>();
            var lobOperations = new List<UpsertOperation>();

            foreach (var upsert in upserts)
            {
                var collection = upsert.HasLobParameter ? lobOperations : nonLobOperations;
                collection.Add(upsert);
            }

            // LOBs first
            DoExecute(lobOperations);

            DoExecute(nonLobOperations);
        }

        private IList<IList<UpsertOperation>> Batch(IList<UpsertOperation> upserts)
        {
            // Copy into a new list so that sorting leaves the caller's list untouched.
            var list = new List<UpsertOperation>(upserts);

            // The Batcher implementations rely on the consistent order of
            //  adjacent entries in the list, so establish an order first.
            UpsertSorter.Sort(list);

            // A new tracker set is built on each call, because trackers keep state.
            var batchTrackers = GetTrackers();

            var batcher = new UpsertBatcher(new CompositeUpsertBatchTracker(batchTrackers));

            var batches = batcher.Batch(list);

            if (batches.Count == 0)
            {
                throw new InvalidOperationException("upsert batcher returned nothing.");
            }

            int size = 0;

            foreach (var batch in batches)
            {
                if (batch.Count == 0)
                {
                    throw new InvalidOperationException("upsert batcher created empty batch");
                }

                size += batch.Count;

                if (ApplyOracleJdbcLobBindings)
                {
                    // The flags are spread within one batch only, matching the binding, which is
                    // done per batch.
                    LobUtil.FlagLobsConsistently(batch);
                }
            }

            // This confirms the batcher neither dropped nor duplicated rows.
            if (size != upserts.Count)
            {
                throw new InvalidOperationException("upsert batcher omitted upserts");
            }

            return batches;
        }

        private IUpsertExecutionStrategy GetExecutionStrategy()
        {
            var strategies = new List<IUpsertExecutionStrategy>();

            // When an insert is tried first, a batch that has any existing key falls back to the
            // full upsert for the whole batch.
            if (AttemptInsertBeforeUpsert)
            {
                strategies.Add(new InsertOnlyUpsertExecutionStrategy());
            }

            strategies.Add(GetImplementation(this.DataHelper));

            return new FallbackUpsertExecutionStrategy(strategies);
        }

        private void DoExecute(IList<UpsertOperation> upserts)
        {
            // An empty list is not an error. It makes no transaction and no database call.
            if (upserts.Count == 0)
            {
                // fail fast - this short-circuits fallback strats, transaction setup, etc
                return;
            }

            var batches = Batch(upserts);
            var strategy = GetExecutionStrategy();

            var txnType = UpsertTransactionType;
            // Use strongest transaction possible, unless we KNOW we
            //  can get away with a simpler transaction - a single statement
            if (txnType == TransactionType.ReadCommitted
                && upserts.Count == 1
                && this.DataHelper.UnderlyingDbms != Dbms.Oracle
                &&
                (!ToggleSqlServerIdentityInsert || !upserts[0].CoversAutoIncrementColumn)
                ) {
                txnType = TransactionType.NoTransactionSharedConnection;
            }

            using (var tx = new DataHelperTransaction(this.DataHelper, txnType))
            {

                // NOTE: performance intelligence - we could figure out what tables we're going
                //  to be working with before this and turn the identity setting off for the ones
                //  that aren't going to actually ever get an identity field value passed.
                UpsertOperation lastUpsert = null;
                foreach (var operations in batches)
                {
                    var currentUpsert = operations[0];
                    bool currentUsesAutoInc = currentUpsert.CoversAutoIncrementColumn;
                    bool dbmsHasSequences = !SequenceManager.DbmsHasNoSequences(this.DataHelper.UnderlyingDbms);
                    bool tableIsSafeForIdentSeq = SequenceSafetyChecker != null &&
                                                  SequenceSafetyChecker.IsTableSafeToUpsert(currentUpsert.Table);
                    if (currentUsesAutoInc)
                    {
                        // On a DBMS with sequences, writing explicit identity values is allowed
                        // only if the checker approves the table. With no checker set, this always
                        // throws.
                        if (dbmsHasSequences && !tableIsSafeForIdentSeq)
                        {
                            throw new InvalidOperationException(
                                "Cannot perform upserts on table with identity column: "
                                + currentUpsert.Table);
                        }
                    }
                    bool lastNotStructurallyCongruent = lastUpsert == null 
                                                        || !lastUpsert.StructurallyCongruent(currentUpsert);
                    // IDENTITY_INSERT is set again only when the batch shape changes. Since
                    // sorting groups congruent rows together, the setting changes as rarely as
                    // possible.
                    if (lastNotStructurallyCongruent && ToggleSqlServerIdentityInsert)
                    {
                        // SQL Server allows IDENTITY_INSERT on one table at a time, so the
                        // previous table is turned off before the next one is turned on.
                        if (lastUpsert != null && lastUpsert.CoversAutoIncrementColumn)
                        {
                            SetSqlServerIdentityInsert(tx.DataHelper, lastUpsert.Table, false);
                        }

                        if (currentUpsert.CoversAutoIncrementColumn)
                        {
                            SetSqlServerIdentityInsert(tx.DataHelper, currentUpsert.Table, true);
                        }
                    }
                    lastUpsert = currentUpsert;

                    Logger.DebugFormat("Upserting {0} rows in {1}", operations.Count, operations[0].Table);
                    // The strategy runs on this.DataHelper rather than tx.DataHelper, so it
                    // depends on the two sharing a connection.
                    strategy.PerformUpserts(this.DataHelper, operations);
                }

                // note - for some reason, we need to turn off identity insert in a different statement. 
                //  need to run the query for enabling in its own statement before performing the insert
                //  that we want to use the value in.
                if (ToggleSqlServerIdentityInsert)
                {
                    // Turns IDENTITY_INSERT off for the last table so the session is not left with
                    // it on.
                    if (lastUpsert != null && lastUpsert.CoversAutoIncrementColumn)
                    {
                        SetSqlServerIdentityInsert(tx.DataHelper, lastUpsert.Table, false);
                    }
                }

                // If an exception happens before this commit, the using block disposes the
                // transaction without committing.
                tx.Commit();
            }

        }

        private static void SetSqlServerIdentityInsert(IDataHelper dataHelper, string tableName, bool isEnabled)
        {
            var parsedIsEnabled = isEnabled ? "ON" : "OFF";
            // The table name is put directly into the SQL without quoting.
            string disableIdentitySql = string.Format(@"{0}
                SET IDENTITY_INSERT {1} {2}
            ", "-- TenantSafetyChecker:NoValidation", tableName, parsedIsEnabled);
            dataHelper.ExecuteSQLNonQuery(disableIdentitySql, new ArrayList());
        }

        private ICollection<IUpsertBatchTracker> GetTrackers()
        {
            var coll = new List<IUpsertBatchTracker>();
            coll.Add(new StructuralBatchTracker());

            // A value of 0 disables this limit. A negative value makes the tracker constructor
            // throw.
            if (MaxRowsPerUpsert != 0)
            {
                coll.Add(new RowCountBatchTracker(MaxRowsPerUpsert));
            }

            if (MaxParameterCount != 0)
            {
                coll.Add(new ParameterCountBatchTracker(MaxParameterCount));
            }

            if (ApplyOracleJdbcLobBindings)
            {
                coll.Add(new OracleJdbcLobBatchTracker());
            }

            // Unlike the other limits, this one is skipped when the value is 0 or negative, as
            // happens when the overhead is 100% or more.
            if (MaxUpsertSizeInBytes > 0)
            {
                coll.Add(new SizeInBytesTracker(MaxUpsertSizeInBytes));
            }

            return coll;
        }

        private IUpsertExecutionStrategy GetImplementation(IDataHelper dataHelper)
        {
            switch (dataHelper.UnderlyingDbms)
            {
                case (Dbms.MySql):
                    return new MySqlUpsertExecutionStrategy();
                case (Dbms.PostgreSql):
                    // The setting is read again on each call, not from the constructor.
                    if (ConfigurationManager.GetSystemSettings().UseNativePostgreSqlUpserts)
                    {
                        return new PostgresqlUpsertExecutionStrategy();
                    }
                    return new LegacyPostgresqlUpsertExecutionStrategy();
                case (Dbms.SqlServer):
                case (Dbms.Oracle):
                    return new AnsiUpsertExecutionStrategy();
                default:
                    // Any DBMS not listed has no upsert implementation.
                    throw new NotImplementedException();
            }
        }

        #region Convenience Static Methods

        public static void Execute(DataHelperFactory dhf, UpsertOperation upsert)
        {
            new UpsertExecutor(dhf).Execute(upsert);
        }

        public static void Execute(DataHelperFactory dhf, IList<UpsertOperation> upserts)
        {
            new UpsertExecutor(dhf).Execute(upserts);
        }

        public static void Execute(IDataHelper dh, UpsertOperation upsert)
        {
            new UpsertExecutor(dh).Execute(upsert);
        }

        public static void Execute(IDataHelper dh, IList<UpsertOperation> upserts)
        {
            new UpsertExecutor(dh).Execute(upserts);
        }

        #endregion
    }
}
