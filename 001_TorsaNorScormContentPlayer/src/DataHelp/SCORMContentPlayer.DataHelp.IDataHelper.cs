using System;
using System.Collections;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
	/// <summary>
	/// Summary description for IDatHelper.
	/// </summary>
	public interface IDataHelper
	{
		int ExecuteSQLNonQuery( string sql, ArrayList parameters );
	    /// <summary>
	    /// Runs the same statement once for each parameter list in parameterList.
	    /// </summary>
	    void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList);
		int ExecuteSQLReturnInt( string sql, ArrayList parameters );
		int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull);
        string ExecuteSQLReturnString(string sql, ArrayList parameters);
        /// <summary>
        /// Returns the value generated for identityColumn by the insert, typed as object because
        /// its type depends on the column.
        /// </summary>
        object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters);
		DbRow [] ExecuteSQLReturnDbRows( string sql, ArrayList parameters );
		/// <summary>
		/// Paged overload; pageSize and pageNum choose which slice of the result set comes back.
		/// </summary>
		DbRow [] ExecuteSQLReturnDbRows( string sql, ArrayList parameters, int pageSize, int pageNum );

	    /// <summary>
	    /// Begins a transaction with the default transaction type, which is dependent on the underlying database.  
	    /// Specify a transaction type to get a more predictable result.
	    /// </summary>
	    void BeginTransaction();

	    /// <summary>
	    /// Specify the transaction type to be used when starting a transaction. The transaction 
	    /// </summary>
	    /// <param name="transactionType"></param>
	    void BeginTransaction(TransactionType transactionType);

		/// <summary>
		/// Rollback and Commit end the transaction opened by BeginTransaction.
		/// </summary>
		void Rollback();
		void Commit();

	    /// <summary>
	    /// Test to see whether this data helper is in the middle of a transaction.
	    /// </summary>
		bool InsideTransaction { get; }

	    /// <summary>
	    /// Obtains the current transaction type, which indicates the isolation level of the underlying connection.
	    /// If no isolation level has been specified, or if the current underlying database connection does not 
	    /// permit isolation levels, or if the transaction type was set to NoTransactionNoConnection, then
	    /// the nearest equivalent transaction type will be returned.  (e.g. it will never return NoTransactionNoConnection)
	    /// </summary>
		TransactionType TransactionType { get; }

        /// <summary>
        /// TransactionType numbers rise from 10 to 60 as isolation gets stronger, which gives
        /// "meets or exceeds" an order to compare against.
        /// </summary>
        bool IsolationLevelMeetsOrExceeds(TransactionType isolationLevel);

	    /// <summary>
	    /// Gets and sets the number of seconds to wait for the database to execute a command.  The underlying database
	    /// will be allowed to wait at most this long before raising an exception.  The maximum value for this configuration
	    /// varies depending on the underlying database engine.  Higher values will be treated as the maximum value by the
	    /// underlying engine.
	    /// 
	    /// Examples of maximum engine timeouts:
	    /// 
	    /// MsSQL: Maximum of 40 days
	    /// 
	    /// Oracle: Maximum of Int32.MaxValue seconds
	    /// 
	    /// MySql: Maximum of Int32.MaxValue seconds
	    /// 
	    /// 
	    /// Special value 0 will not set a timeout but rather wait indefinitely for the engine to respond.
	    /// 
	    /// If not set, the default timeout is 30 seconds, which may not be sufficient for long-running commands.
	    /// </summary>
        int CommandTimeoutSeconds { get; set; }

        /// <summary>
        /// Replaces the connection string; later commands run against the new target.
        /// </summary>
        void SetConnectionString(string s);

        // When set to true, a data helper implementation that supports this 
        // notion will prefer a Latin1 (ISO 8859-1) character set for indexing purposes, even if 
        // the underlying database is set up to support Unicode Chars.
        //
        // Some implementations (MySql) do not support unicode strings for indexes.
        // This mechanism provides a way for an implementation to encode Unicode 
        // strings into latin-1 if instructed, so that the application can still use
        // all Unicode characters even if the underlying database does not allow
        // them to be indexed.
        bool EncodeInLatinCharSet { get; set; }

        /// <summary>
        /// Returns the column name quoted in the syntax of the underlying engine, so reserved words
        /// can be used as column names.
        /// </summary>
        string QuoteColumn(string columnName);

        /// <summary>
        /// Engine-specific text placed before a subquery alias; use it instead of writing AS
        /// directly.
        /// </summary>
        string GetSubqueryAs();

        /// <summary>
        /// Lets callers branch on engine-specific SQL, in the same way GetFromDualText does.
        /// </summary>
        Dbms UnderlyingDbms {
            get;
        }

        /// <summary>
        /// This is a terrible hack to be able to transform simple select statements into the appropriate syntax for
        /// into the correct syntax for the underlying database engine.
        /// Whenever a basic select statement is encountered, call this particular function, and that statement is returned
        /// with the appropriate modifications.
        /// 
        /// example: select 1 from dual
        /// 
        /// yields:
        /// 
        /// select 1 from dual (Oracle)
        /// select 1 (MySql, MsSql)
        /// 
        /// </summary>
        /// <returns></returns>
        string GetFromDualText();
    }
}
