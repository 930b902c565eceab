/*
 * Base class for upgrade workers that turn a batch into upsert operations and write them to the
 * target database. PreprocessTable checks the declared writable tables and disables their
 * sequences. ProcessBatch then writes each batch, retrying once if the first attempt throws.
 * PostprocessTable re-enables the sequences afterward. A subclass supplies two things: the upserts
 * built from a batch, and the tables it may write. Every upsert is checked against that declared
 * list before anything runs.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts.Sequences;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching {
    public abstract class WritingBatchWorker<T> : AbstractBatchWorker<T> {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (WritingBatchWorker<T>));

        /// <summary>
        /// There are two managers, one on the target's system side and one on its tenant side;
        /// GetSequenceManager picks one per table. In deferred mode, both are built with the
        /// deferred flag.
        /// </summary>
        private readonly SequenceManager tenantSequenceManager;
        private readonly SequenceManager systemSequenceManager;
        protected abstract IList<UpsertOperation> GetUpsertsFromBatch(Batch<T> batch);
        protected abstract IList<string> GetWritableTables(string sourceTable);

        protected WritingBatchWorker(UpgradeEnvironment targetEnvironment, bool deferred) {
            if (targetEnvironment == null) {
                throw new ArgumentNullException("targetEnvironment");
            }

            IsDeferredProcessing = deferred;
            Target = targetEnvironment;
            
            tenantSequenceManager = new SequenceManager(Target.Tenant.DataHelperFactoryWithMappings, IsDeferredProcessing);
            systemSequenceManager = new SequenceManager(Target.System.DataHelperFactoryWithMappings, IsDeferredProcessing);
        }

        public override WorkerType Type {
            get { return WorkerType.WritesToTarget; }
        }

        public bool IsDeferredProcessing {
            get; private set;
        }

        public UpgradeEnvironment Target {
            get; private set;
        }

        /// <summary>
        /// Picks the manager from the schema's IsSystemTable flag. A system table gets the manager
        /// built on Target.System; any other table gets the tenant one.
        /// </summary>
        private SequenceManager GetSequenceManager(string tableName) {
            return SchemaInfo.Current.GetTable(tableName).IsSystemTable ? systemSequenceManager : tenantSequenceManager;
        }
        
        /// <summary>
        /// Retries exactly once. If the second WriteBatch call also throws, the exception is not
        /// caught here and reaches the caller.
        /// </summary>
        public override void ProcessBatch(Batch<T> batch) {
            try {
                WriteBatch(batch);
            }
            catch (Exception ex) {
                Logger.Warning("Exception writing batch for table " + batch.TableName + ", will retry.", ex);
                WriteBatch(batch);
            }
        }

        private void WriteBatch(Batch<T> batch) {
            Logger.DebugFormat("Writing batch for table {0} (deferred: {1})", batch.TableName, IsDeferredProcessing);
            IList<UpsertOperation> upserts = GetUpsertsFromBatch(batch);
            // A subclass may produce no upserts for a batch; in that case nothing is validated,
            // opened or written.
            if (upserts.Count == 0) {
                return;
            }

            // Validation runs before any connection is opened, so one undeclared table aborts the
            // whole batch with nothing written.
            ValidateUpserts(upserts, batch.TableName);

            // The first upsert's table picks the data helper, the sequence checker and the
            // insert-first decision for the whole batch. This relies on every upsert going to a
            // table of the same kind. ValidateWritableTables enforces that rule on the declared
            // list in PreprocessTable.
            IDataHelper dataHelper =
                Target.ForTable(upserts[0].Table).CreateDataHelperWithMappedTableNames();
            
            // The transaction type may appear odd here, but a few things are happening. If the type is a separate transaction the entire batch's transaction status is pretty much ignored
            // as nothing is getting operated on it. Whereas if you close/kill the connection you're in the statement to rollback the transaction will fail because it no longer exists. Ugly.
            // Currently keeping type to NTSCS, which means the same connection will be used, from the given data helper, and the transaction is ignored for the internal queries
            using (DataHelperTransaction transaction = new DataHelperTransaction(dataHelper, TransactionType.NoTransactionSharedConnection)) {
                UpsertExecutor executor = new UpsertExecutor(dataHelper);
                executor.ProcessLobsInSeparateTransaction = true;
                executor.UpsertTransactionType = TransactionType.NoTransactionSharedConnection;
                executor.SequenceSafetyChecker = GetSequenceManager(upserts[0].Table);
                // Treats a table as fully copied in two cases: it is listed in AllRowCopyTables,
                // or it does not exist in the source.
                bool copyAllRows = UpgradeFacilities.Instance.AllRowCopyTables.Contains(upserts[0].Table) || !UpgradeFacilities.Instance.Source.ForTable(upserts[0].Table).HasTable(upserts[0].Table);
                // An unset AttemptInsertBeforeUpsert setting counts as true; only an explicit
                // false turns it off here.
                bool attemptInsertBeforeUpsertLocalConfig = ConfigurationManager.GetSystemSettings().AttemptInsertBeforeUpsert == null || ConfigurationManager.GetSystemSettings().AttemptInsertBeforeUpsert.Value;
                // Insert-first needs all three conditions. For example, a table in
                // AllRowCopyTables on SQL Server with the setting unset gets true, while the same
                // table on PostgreSQL gets false.
                executor.AttemptInsertBeforeUpsert = attemptInsertBeforeUpsertLocalConfig
                                                     && copyAllRows && dataHelper.UnderlyingDbms != Dbms.PostgreSql; 
                executor.Execute(upserts);
                
                // Commit is reached only if Execute returns without throwing.
                transaction.Commit();
            }
        }

        /// <summary>
        /// The declared tables go into a case-insensitive set, so an upsert for "scormapilearner"
        /// passes when "ScormApiLearner" is declared.
        /// </summary>
        private void ValidateUpserts(IList<UpsertOperation> upserts, string sourceTable) {
            ICollection<string> writableTables = new HashSet<string>(GetWritableTables(sourceTable), StringComparer.OrdinalIgnoreCase);

            foreach (UpsertOperation upsert in upserts) {
                if (!writableTables.Contains(upsert.Table)) {
                    throw new InvalidOperationException("Attempted to write for undeclared table " + upsert.Table);
                }
            }
        }

        /// <summary>
        /// Requires at least one declared table, with all of them on the same side. For example,
        /// declaring a system table first and a tenant table second throws and names both tables.
        /// </summary>
        private void ValidateWritableTables(IList<string> tables) {
            if (tables.Count == 0) {
                throw new InvalidOperationException("No tables declared for writing for " + GetType());
            }
            
            bool firstTableIsSystem = SchemaInfo.Current.GetTable(tables[0]).IsSystemTable;
            for (int i = 1; i < tables.Count; i++) {
                if (SchemaInfo.Current.GetTable(tables[i]).IsSystemTable != firstTableIsSystem) {
                    throw new InvalidOperationException(
                        "Worker " + GetType().Name + " mixes system and tenant tables: " + tables[0] + ", " + tables[i]);
                }
            }
        }

        /// <summary>
        /// Must run before any batch of the table is written. It validates the declared tables
        /// first, so a worker that mixes system and tenant tables fails before any sequence is
        /// disabled.
        /// </summary>
        public override void PreprocessTable(string tableName) {
            IList<string> writableTables = GetWritableTables(tableName);
            ValidateWritableTables(writableTables);
            
            foreach (string table in writableTables) {
                GetSequenceManager(table).DisableSequence(table);
            }
        }

        /// <summary>
        /// Re-enables the same tables that PreprocessTable disabled, using the same
        /// GetWritableTables result for the source table.
        /// </summary>
        public override void PostprocessTable(string tableName) {
            foreach (string table in GetWritableTables(tableName)) {
                GetSequenceManager(table).EnableSequence(table);
            }
        }
    }
}
