/*
 * Wraps ADO.NET connection, command and transaction handling so callers can run SQL text with
 * SPParam lists and get back row counts, ints, strings, DbRow arrays or identity values. Every
 * query goes through Execute: the SQL is trimmed and its parameter names are rewritten to the
 * provider's sigil, optionally changed again for paging or identity, then run on a command bound
 * to the open transaction, the shared connection, or a fresh connection. Two fields hold the
 * per-instance state: a shared connection or an open transaction, set by DoBeginTransaction and
 * cleared by Commit or Rollback. Subclasses supply connections, commands, parameters, the sigil
 * and the SQL rewrites for paging and identity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.DataHelp {
    
    /// <summary>
    ///   This class provides an encapsulation layer between ADO.NET and the rest of the app. Programmers should be able to use instances of this class for
    ///   connecting to databases and making stored procedure calls without having to use any detailed ADO.NET knowledge.
    /// </summary>
    public abstract class DataHelper : BaseDataHelper {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (DataHelper));
        /// <summary>
        /// Connection held open across calls when DoBeginTransaction is asked for
        /// NoTransactionSharedConnection; commands run on it without any transaction. Null
        /// otherwise.
        /// </summary>
        private IDbConnection sharedConnection;
        /// <summary>
        /// Open transaction whose Connection every command uses while it is set; null when not in
        /// transactional mode.
        /// </summary>
        private IDbTransaction transaction;

        protected DataHelper() { }

        protected DataHelper(string connectionString, int timeoutSeconds) : base(connectionString, timeoutSeconds) { }

        /// <summary>
        /// A function to sanitize parameter names. Allows the DataHelper to grab use parameter names with characters
        /// that wouldn't otherwise work in the SQL statement, e.g. dashes
        /// </summary>
        protected Func<string, string> ParamSanitizer { get; set; }

        /// <summary>
        /// Trims whitespace and trailing semicolons. Then, when a sanitizer is set or the sigil is
        /// not '@', replaces every occurrence of each parameter's prefixed name with the sigil
        /// followed by its sanitized base name, so the text matches the parameter names that
        /// AddParametersToCommand creates.
        /// </summary>
        protected virtual string PreprocessSql(string sql, ArrayList parameters) {
            //Go ahead and trim end semi-colons, since they can mess things up for some DBMSs
            sql = sql.Trim().TrimEnd(';');

            // With '@' as the sigil and no sanitizer, parameter names are left exactly as written.
            if (ParamSanitizer != null || ParamSigil != '@') {
                //Sort the parameters so that replacements proceed from most- to least-prefixed param name
                //This prevents "@name" from interfering with "@name2", for example
                var parameterNames = from SPParam p in
                                         parameters orderby p.ParamBaseName.Length descending
                                     select p;

                var sanitizeParamName = ParamSanitizer ?? ((s) => s); //identity function by default

                foreach (SPParam p in parameterNames) {
                    var sanitizedParameterName = sanitizeParamName(p.ParamBaseName);
                    sql = sql.Replace(p.ParamPrefixedName, ParamSigil + sanitizedParameterName);
                }
            }

            return sql;
        }

        /// <summary>
        /// Hook for converting a value before it is assigned to a provider parameter; the base
        /// version ignores the type and returns the value unchanged.
        /// </summary>
        protected virtual object GetDatabaseValue(SPParamType paramType,
                                                  object paramValue) {
            return paramValue;
        }

        /// <summary>
        /// A shared connection counts as being inside a transaction, so Commit, Rollback and
        /// CloseConnectionForCommand treat both modes alike.
        /// </summary>
        public override bool InsideTransaction { get { return (transaction != null || sharedConnection != null); } }

        /// <summary>
        /// Checked in order: an open transaction reports its isolation level, then the
        /// shared-connection mode, otherwise no connection.
        /// </summary>
        public override TransactionType TransactionType {
            get {
                if (transaction != null) {
                    return GetTransactionType(transaction.IsolationLevel);
                }
                if (sharedConnection != null) {
                    return TransactionType.NoTransactionSharedConnection;
                }
                return TransactionType.NoTransactionNoConnection;
            }
        }

        /// <summary>
        /// Always opens a new connection. Shared-connection mode keeps it as is; any other type
        /// starts a transaction at the mapped isolation level. If starting fails, including
        /// GetIsolationLevel throwing for NoTransactionNoConnection, the connection is closed and
        /// disposed, both fields are cleared and the exception is rethrown.
        /// </summary>
        protected sealed override void DoBeginTransaction(TransactionType isolationLevel) {
            IDbConnection newConnection = CreateConnection(ConnectionString);
            newConnection.Open();
            try {
                if (isolationLevel == TransactionType.NoTransactionSharedConnection) {
                    sharedConnection = newConnection;
                }
                else {
                    transaction = newConnection.BeginTransaction(GetIsolationLevel(isolationLevel));
                }
            }
            catch (Exception ex) {
                Logger.Debug("Encountered error while initializing transaction:", ex);
                newConnection.Close();
                newConnection.Dispose();
                sharedConnection = null;
                transaction = null;
                throw;
            }
        }

        /// <summary>
        /// Only the four transactional types map to an ADO.NET level; the non-transactional types
        /// throw.
        /// </summary>
        private static IsolationLevel GetIsolationLevel(TransactionType transactionType) {
            switch (transactionType) {
            case TransactionType.ReadUncommitted:
                return IsolationLevel.ReadUncommitted;
            case TransactionType.ReadCommitted:
                return IsolationLevel.ReadCommitted;
            case TransactionType.RepeatableRead:
                return IsolationLevel.RepeatableRead;
            case TransactionType.Serializable:
                return IsolationLevel.Serializable;
            default:
                throw new ArgumentOutOfRangeException("transactionType",
                    transactionType, "TransactionType was non-transactional");
            }
        }

        /// <summary>
        /// Inverse of GetIsolationLevel; any other level, such as Snapshot, throws, which makes the
        /// TransactionType getter throw too.
        /// </summary>
        private static TransactionType GetTransactionType(IsolationLevel isolationLevel) {
            switch (isolationLevel) {
            case IsolationLevel.ReadUncommitted:
                return TransactionType.ReadUncommitted;
            case IsolationLevel.ReadCommitted:
                return TransactionType.ReadCommitted;
            case IsolationLevel.RepeatableRead:
                return TransactionType.RepeatableRead;
            case IsolationLevel.Serializable:
                return TransactionType.Serializable;
            default:
                throw new ArgumentOutOfRangeException("isolationLevel",
                    isolationLevel, "unsupported isolation level");
            }
        }

        /// <summary>
        /// Closes the shared connection if present, then runs the given commit or rollback on the
        /// transaction. The transaction's connection is captured before the closer runs so it can
        /// still be closed afterwards.
        /// </summary>
        private void DisposeTransaction(Action<IDbTransaction> transactionCloser) {
            if (sharedConnection != null) {
                sharedConnection.Close();
                sharedConnection.Dispose();
                sharedConnection = null;
            }
            if (transaction != null) {
                IDbConnection transactionConnection = transaction.Connection;

                try {
                    transactionCloser(transaction);
                }
                catch {
                    // On failure the transaction is disposed and its connection closed even if
                    // disposal throws, then the original exception is rethrown. The transaction
                    // field stays set here; Rollback's catch block depends on that, and callers
                    // clear it in their finally.
                    try {
                        transaction.Dispose();
                    }
                    finally {
                        transactionConnection.Close();
                        transactionConnection.Dispose();
                    }
                    throw;
                }

                transaction.Dispose();
                transaction = null;

                transactionConnection.Close();
                transactionConnection.Dispose();
            }
        }

        /// <summary>
        /// Throws when in neither mode. Both fields are cleared in the finally even if the commit
        /// fails, so the helper always returns to no-connection mode.
        /// </summary>
        public sealed override void Commit() {
            if (!InsideTransaction) {
                throw new InvalidOperationException(
                    "Cannot commit because not inside a transaction");
            }
            try {
                // In shared-connection mode there is nothing to commit; only the connection is
                // closed.
                DisposeTransaction(t => t.Commit());
            }
            finally {
                transaction = null;
                sharedConnection = null;
            }
        }

        /// <summary>
        /// Outside a transaction this only logs a warning and returns, so it can be called from
        /// error paths without checking state first.
        /// </summary>
        public sealed override void Rollback() {
            if (!InsideTransaction) {
                Logger.Warning("DataHelper.Rollback(): Cannot rollback because not inside transaction.");
                return;
            }
            try {
                DisposeTransaction(t => t.Rollback());
            }
            catch (Exception ex) {
                //We need to swallow this exception because rollback is often called as an operation in response a different error
                //We don't want to deflect from the original error with this new one
                Logger.Warning("Error in DataHelper.Rollback, not re-thrown since there should be " +
                               "another more important error logged/thrown.", ex);

                // none of the normal ways to clean up the pool worked, so try something that
                // can be a good deal more destructive. Only do this in the case that db is sql
                // server and the exception thrown was that the transaction was modified
                if (transaction != null
                    && this.UnderlyingDbms == Dbms.SqlServer
                    && ex.ToString().Contains("This SqlTransaction has completed; it is no longer usable.")) {
                    // successful open is required to clear the pool - so try and connect through
                    // and existing connection if possible, otherwise try and open a new one
                    var c = transaction.Connection as System.Data.SqlClient.SqlConnection;
                    // The cast yields null when the connection is not a SqlConnection or is no
                    // longer attached; then every pool is cleared rather than just this
                    // connection's.
                    if (c == null) {
                        System.Data.SqlClient.SqlConnection.ClearAllPools();
                        Logger.Info("Cleared all connection pools.", ex);
                    }
                    else {
                        System.Data.SqlClient.SqlConnection.ClearPool(c);
                        Logger.Info("Cleared this connection pool", ex);
                    }
                }
            }
            finally {
                // Cleared whatever happened, so a failed rollback never leaves the helper bound to
                // a dead transaction.
                sharedConnection = null;
                transaction = null;
            }
        }

        /// <summary>
        /// Calls Validate first. The command is bound to the transaction's connection and
        /// transaction, else to the shared connection, else to a newly opened connection that the
        /// caller must release through CloseConnectionForCommand. On any error during setup the
        /// command is disposed before rethrowing.
        /// </summary>
        private IDbCommand CreateCommand(string statement) {
            Validate();

            var command = CreateCommand();
            try {
                command.CommandText = statement;
                command.CommandType = CommandType.Text;
                command.CommandTimeout = CommandTimeoutSeconds;

                if (transaction != null) {
                    command.Connection = transaction.Connection;
                    command.Transaction = transaction;
                }
                else if (sharedConnection != null) {
                    command.Connection = sharedConnection;
                }
                else {
                    command.Connection = CreateConnection(ConnectionString);
                    command.Connection.Open();
                }
            }
            catch (Exception) {
                command.Dispose();
                throw;
            }

            return command;
        }

        /// <summary>
        /// Uses the same sanitizer as PreprocessSql, so each created parameter's name matches the
        /// rewritten SQL text. Each value passes through GetDatabaseValue before it is assigned.
        /// </summary>
        private void AddParametersToCommand(IDbCommand command, ArrayList parameters) {
            var sanitizeParamName = ParamSanitizer ?? ((s) => s); //identity function by default

            foreach (SPParam param in parameters) {
                var sanitizedParamName = sanitizeParamName(param.ParamBaseName);
                var paramType = param.ParamType;
                var paramValue = param.ParamValue;
                var dbParam = CreateParameter(sanitizedParamName, param.ParamType);
                dbParam.Value = GetDatabaseValue(paramType, paramValue);
                command.Parameters.Add(dbParam);
            }
        }

        /// <summary>
        /// Outside transactional mode the connection was opened by CreateCommand for this one call
        /// and is closed here; inside it, the connection belongs to the transaction or shared state
        /// and is closed by DisposeTransaction.
        /// </summary>
        protected void CloseConnectionForCommand(IDbCommand command) {
            //Close connection only if not inside transaction and acquired connection through command
            if (command != null && !InsideTransaction) {
                command.Connection.Close();
                command.Connection.Dispose();
            }
        }

        /// <summary>
        /// Overload of Execute() that doesn't support modification of SQL
        /// </summary>
        private object Execute(string sql, ArrayList parameters, Func<IDbCommand, object> result) {
            return Execute(sql, parameters, result, null);
        }

        /// <summary>
        /// Order matters: PreprocessSql runs before modifySql, so paging and identity rewrites see
        /// sigil-form names. The callback must finish all reading before it returns, because the
        /// finally closes a per-call connection. DataException and DbException are wrapped in
        /// DataHelpException with the serialized SQL and parameters; other exceptions propagate
        /// unwrapped.
        /// </summary>
        private object Execute(string sql,
                               ArrayList parameters,
                               Func<IDbCommand, object> result,
                               Func<string, string> modifySql) {
            sql = PreprocessSql(sql, parameters);
            if (modifySql != null) {
                sql = modifySql(sql);
            }

            using (IDbCommand command = CreateCommand(sql)) {
                try {
                    AddParametersToCommand(command, parameters);

                    return result(command);
                }
                catch (DataException ex) // IDbCommand.ExecuteNonQuery
                {
                    throw new DataHelpException(SerializeCallInfo(sql, parameters), ex);
                }
                catch (DbException ex) // IDbCommand.ExecuteScalar
                {
                    throw new DataHelpException(SerializeCallInfo(sql, parameters), ex);
                }
                finally {
                    CloseConnectionForCommand(command);
                }
            }
        }

        /// <summary>
        /// Returns the provider's affected-row count from ExecuteNonQuery.
        /// </summary>
        public sealed override int ExecuteSQLNonQuery(string sql, ArrayList parameters) {
            return (int)Execute(sql, parameters, c => c.ExecuteNonQuery());
        }

        /// <summary>
        /// Each parameter set is a separate call; outside a transaction each opens and closes its
        /// own connection, and an empty list runs nothing.
        /// </summary>
        public sealed override void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList) {
            //Not a real "batch" but conveniently passes the same parameterList for each execution of the SQL
            foreach (var parameters in parameterList) {
                ExecuteSQLNonQuery(sql, parameters);
            }
        }

        public sealed override int ExecuteSQLReturnInt(string sql, ArrayList parameters) {
            return ExecuteSQLReturnInt(sql, parameters, true);
        }

        /// <summary>
        /// A null scalar (no rows) always throws. DBNull either throws or returns int.MinValue.
        /// Bools become 0 or 1. The value's string is then parsed with NumberStyles.Integer using
        /// the current culture: a long 42 gives "42", then 42.0, then 42, while a decimal 5.0 gives
        /// "5.0" and throws. A value outside the Int32 range makes Convert.ToInt32 throw
        /// OverflowException, which is not wrapped.
        /// </summary>
        public sealed override int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull) {
            object value = Execute(sql, parameters, c => c.ExecuteScalar());

            if (value == null) {
                throw new DataHelpException("ExecuteReturnInt() returned no rows");
            }

            if (value == DBNull.Value) {
                if (throwExceptionOnNull) {
                    throw new DataHelpException("ExecuteReturnInt() returned DBNull");
                }
                return int.MinValue;
            }

            //Handle value being a bool since Convert.ToInt32 doesn't like converting bools to ints from objects
            if (value is bool) {
                value = Convert.ToInt32(value);
            }

            double doubleValue;

            if (!double.TryParse(value.ToString(), System.Globalization.NumberStyles.Integer, null, out doubleValue)) {
                throw new DataHelpException("ExecuteReturnInt() not return a valid integer, return value = '" + LogRedactor.Redact(value) + "'");
            }

            return Convert.ToInt32(doubleValue);
        }

        /// <summary>
        /// No rows throws; DBNull gives null; any other value is returned through its ToString.
        /// </summary>
        public sealed override string ExecuteSQLReturnString(string sql, ArrayList parameters) {
            object value = Execute(sql, parameters, c => c.ExecuteScalar());

            if (value == null) {
                throw new DataHelpException("ExecuteSQLReturnString() returned no rows.");
            }

            if (value == DBNull.Value) {
                return null;
            }

            return value.ToString();
        }

        public sealed override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters) {
            return ExecuteSQLReturnDbRows(sql, parameters, 0, 0);
        }

        /// <summary>
        /// The reader is fully consumed inside the callback, because Execute closes a per-call
        /// connection as soon as the callback returns. DBNull becomes null and Guid becomes its
        /// string form. The captured sql is the caller's text, not the preprocessed or paged
        /// version. pageSize and pageNum go to ModifySqlForPaging unchanged; the two-argument
        /// overload passes 0 for both.
        /// </summary>
        public sealed override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum) {
            Func<IDbCommand, object> executor = cmd => {
                ArrayList dbRowsAsArrayList = new ArrayList();

                using (IDataReader dr = cmd.ExecuteReader()) {
                    while (dr.Read()) {
                        IList<string> columnNames = new List<string>();
                        IList<object> columnValues = new List<object>();
                        for (int i = 0; i < dr.FieldCount; ++i) {
                            columnNames.Add(dr.GetName(i));

                            object val = dr[i] == DBNull.Value ? null : dr.GetValue(i);
                            if (val is Guid) {
                                val = val.ToString();
                            }
                            columnValues.Add(val);
                        }

                        dbRowsAsArrayList.Add(new DbRow(columnNames, columnValues, sql));
                    }
                }

                return dbRowsAsArrayList;
            };

            var dbRows = (ArrayList)Execute(sql, parameters, executor, s => this.ModifySqlForPaging(s, pageSize, pageNum));

            // No rows yields an empty DbRow array, not null.
            return dbRows.ToArray(typeof(DbRow)) as DbRow[];
        }

        /// <summary>
        /// The subclass rewrites the insert so that it also yields the new identity, which
        /// GetIdentityQueryResult then reads. The raw object is returned without conversion.
        /// </summary>
        public sealed override object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters) {
            return Execute(insertSql, insertParameters, this.GetIdentityQueryResult, s => this.ModifyQueryForIdentity(s, identityColumn));
        }

        /// <summary>
        /// By default the identity is the first column of the first row; subclasses can override
        /// this when their rewritten SQL returns it differently.
        /// </summary>
        protected virtual object GetIdentityQueryResult(IDbCommand cmd) {
            return cmd.ExecuteScalar();
        }

        /// <summary>
        /// Calls the named method on this instance through ReflectionUtils.
        /// </summary>
        public override object Invoke(string method, params object[] parameters) {
            return ReflectionUtils.Invoke(null, this, method, parameters);
        }

        protected abstract IDbConnection CreateConnection(string connectionString);
        protected abstract IDbCommand CreateCommand();

        protected abstract IDbDataParameter CreateParameter(string paramName, SPParamType paramType);

        /// <summary>
        /// Character placed before parameter names in the SQL text by PreprocessSql.
        /// </summary>
        protected abstract char ParamSigil { get; }

        protected abstract string ModifyQueryForIdentity(string sql, string identityColumn);

        /// <summary>
        /// Receives the preprocessed SQL and must return SQL limited to the requested page.
        /// </summary>
        protected abstract string ModifySqlForPaging(string sql, int pageSize, int pageNum);
    }
}
