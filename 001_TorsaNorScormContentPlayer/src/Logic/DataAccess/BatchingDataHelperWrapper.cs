/*
 * Holds back every non-query statement issued inside a transaction and sends them to the wrapped
 * helper only at Commit. Reads and identity inserts go straight through. The statements list also
 * marks whether a transaction is open: BeginTransaction creates it, ExecuteSQLNonQuery appends to
 * it, and Commit or Rollback sets it back to null. Calls must therefore run in the order Begin,
 * then non-queries, then Commit or Rollback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
    /// <summary>
    /// <see cref="IDataHelper"/> wrapper that batches all statements executed in a transaction.
    /// </summary>
    public class BatchingDataHelperWrapper : AbstractDataHelperWrapper {
        /// <summary>
        /// Null whenever no batch is open. Its order is the order in which statements run at
        /// Commit.
        /// </summary>
        private IList<SqlStatementWithParams> statements;

        public BatchingDataHelperWrapper(IDataHelper wrapped) : base(wrapped) {}

        /// <summary>
        /// Nothing reaches the database here, so the row count is unknown and -1 is returned.
        /// </summary>
        public override int ExecuteSQLNonQuery(string sql, ArrayList parameters)
        {
            if (statements == null) {
                throw new InvalidOperationException("No transaction (statement batch) to add statements to.");
            }
            statements.Add(new SqlStatementWithParams(sql, parameters));
            return -1;
        }

        /// <summary>
        /// Each parameter set is queued as its own statement, to run at Commit.
        /// </summary>
        public override void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList)
        {
            // Three parameter sets give three queued entries that share the same SQL. An empty
            // list queues nothing, so it does not throw even when no batch is open.
            foreach (ArrayList parameters in parameterList) {
                ExecuteSQLNonQuery(sql, parameters);
            }
        }

        // Reads, and inserts whose identity is needed at once, are not queued: they run straight away.

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters)
        {
            // These run at once on the wrapped helper, so statements still queued in this batch
            // have not run when they execute.
            return Wrapped.ExecuteSQLReturnInt(sql, parameters);
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull)
        {
            return Wrapped.ExecuteSQLReturnInt(sql, parameters, throwExceptionOnNull);
        }

        public override string ExecuteSQLReturnString(string sql, ArrayList parameters)
        {
            return Wrapped.ExecuteSQLReturnString(sql, parameters);
        }

        public override object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters)
        {
            return Wrapped.ExecuteSQLReturnIdentity(identityColumn, insertSql, insertParameters);
        }

        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters)
        {
            return Wrapped.ExecuteSQLReturnDbRows(sql, parameters);
        }

        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum)
        {
            return Wrapped.ExecuteSQLReturnDbRows(sql, parameters, pageSize, pageNum);
        }

        public override void Commit()
        {
            if (statements == null) {
                throw new InvalidOperationException("No transaction (statement batch) to commit.");
            }

            // Statements are replayed one at a time, in the order they were queued, before
            // base.Commit is called.
            foreach (var statement in this.statements) {
                Wrapped.ExecuteSQLNonQuery(statement.SqlStatement, statement.SpParams);
            }

            base.Commit();

            // Clearing the list closes the batch, so a later BeginTransaction can open a new one.
            statements = null;
        }

        public override void Rollback()
        {
            // Queued statements are dropped without ever being sent to the wrapped helper.
            statements = null;
            base.Rollback();
        }

        public override void BeginTransaction(TransactionType transactionType)
        {
            // A second BeginTransaction before Commit or Rollback throws rather than replacing the
            // open batch.
            if (statements == null) {
                statements = new List<SqlStatementWithParams>();
            }
            else {
                throw new InvalidOperationException("A transaction (statement batch) has already been started.");
            }
            base.BeginTransaction(transactionType);
        }

        private class SqlStatementWithParams
        {
            public SqlStatementWithParams(string sqlStatement, ArrayList spParams)
            {
                SqlStatement = sqlStatement;
                SpParams = spParams;
            }

            public string SqlStatement { get; private set; }
            public ArrayList SpParams { get; private set; }
        }
    }
}
