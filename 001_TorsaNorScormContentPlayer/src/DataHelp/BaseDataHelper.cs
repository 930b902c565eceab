using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Text.RegularExpressions;

using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
	public abstract class BaseDataHelper : IRetryableDataHelper
	{
		private string mConnectionString = "";
		private int _mCommandTimeoutSeconds;
		public const TransactionType DefaultTransactionType = TransactionType.ReadCommitted;

		/// <summary>
		/// Group 1 is greedy, so "${connectionStrings.a}x${connectionStrings.b}" yields the single
		/// name "a}x${connectionStrings.b".
		/// </summary>
		private Regex connectionStringExpression =
			new Regex(@"\$\{connectionStrings\.(.*)\}",
					  RegexOptions.IgnoreCase |
					  RegexOptions.CultureInvariant);


		///<summary>Performs the actual BeginTransaction call against the underlying database.</summary>
		///<param name="transactionType">the transaction type to begin with</param>
		protected abstract void DoBeginTransaction(TransactionType transactionType);

		protected BaseDataHelper() { }

		///<summary>
		///Constructor
		///</summary>
		///<param name="connectionString">the connection string to use</param>
		///<param name="timeoutSeconds">the amount of time in seconds to potentially wait on connections and commands</param>
		protected BaseDataHelper(string connectionString, int timeoutSeconds)
		{

			ConnectionString = connectionString;
			_mCommandTimeoutSeconds = timeoutSeconds;
		}

		///<summary>
		///Validates that this BaseDataHelper has been properly configured
		///</summary>
		///<exception cref="DataHelpException">if BaseDataHelper is invalidly configured</exception>
		protected void Validate()
		{
			// Only an empty string is rejected, which is also the value before any connection
			// string is set.
			if (ConnectionString.Length == 0) {
				throw new DataHelpException("Connection string not specified.");
			}
		}

		///<summary>
		///Gets or sets the connection string used to connect to the DB; will also interpret ${connectionStrings.name} 
		///strings anywhere in a set connection string.
		///</summary>
		///<exception cref="InvalidOperationException">if the value set does not exist in the ConnectionStrings section of the configuration file</exception>
		public virtual string ConnectionString
		{
			get
			{
				return mConnectionString;
			}
			set
			{
				string conStrValue = value;
				Match match = connectionStringExpression.Match(conStrValue);

				if (match.Success) {
					string connStrName = match.Groups[1].Value;
					// The name between the braces is looked up in the ConnectionStrings section of
					// the configuration file.
					ConnectionStringSettings css = ConfigurationManager.ConnectionStrings[connStrName];

					if (css == null) {
						throw new InvalidOperationException("\"" + connStrName + "\" not found in ConnectionStrings section.");
					}

					// Every match is replaced with the one value looked up above, so the token may
					// sit inside a longer string, as in "${connectionStrings.main};Pooling=false".
					conStrValue = connectionStringExpression.Replace(conStrValue, css.ConnectionString);
				}

				mConnectionString = conStrValue;
			}
		}

		///<summary>The amount of time in seconds to potentially wait on connections and commands</summary>
		///<exception cref="ArgumentException">if set to a value less than or equal to zero</exception>
		public int CommandTimeoutSeconds
		{
			get
			{
				return _mCommandTimeoutSeconds;
			}
			set
			{
				// Zero and negative values are rejected here, but the constructor stores its
				// timeout without this check.
				if (value > 0) {
					_mCommandTimeoutSeconds = value;
				}
				else {
					throw new ArgumentException("The DataHelper Command Timeout must be greater than zero.");
				}
			}
		}

		///<summary>Begins a transaction at the DataHelpers default transaction level (ReadCommitted).</summary>
		///<see cref="DefaultTransactionType"/>
		public void BeginTransaction()
		{
			BeginTransaction(DefaultTransactionType);
		}


		public TransactionType SubstituteIsolationLevel(TransactionType level)
		{

			// Oracle offers only ReadCommitted and Serializable, so the other isolation levels are
			// mapped up to the nearest of those two; other engines keep the level unchanged.
			if (UnderlyingDbms == Dbms.Oracle) {
				switch (level) {
					case TransactionType.NoTransactionNoConnection:
						return TransactionType.NoTransactionNoConnection;
					case TransactionType.NoTransactionSharedConnection:
						return TransactionType.NoTransactionSharedConnection;
					case TransactionType.ReadUncommitted:
						// according to oracle's documentation read_uncommitted should silently become read_committed
						return TransactionType.ReadCommitted;
					case TransactionType.ReadCommitted:
						return TransactionType.ReadCommitted;
					case TransactionType.RepeatableRead:
						// according to oracle's documentation repeatable_read should silently become serializable
						return TransactionType.Serializable;
					case TransactionType.Serializable:
						return TransactionType.Serializable;
					default:
						throw new ArgumentOutOfRangeException("level", level, null);
				}
			}
			return level;
		}

		///<summary>Begins a transaction with the specified transaction level.</summary>
		///<param name="transactionType">The isolation level the the transaction should use.</param>
		public void BeginTransaction(TransactionType transactionType)
		{
			// Nested transactions are not allowed; the current one must be committed or rolled
			// back first.
			if (InsideTransaction) {
				throw new InvalidOperationException("Cannot begin new transaction while already" +
													"inside a transaction");
			}
			// NoTransactionNoConnection is refused because it does not describe a transaction that
			// can be begun.
			if (transactionType == TransactionType.NoTransactionNoConnection) {
				throw new ArgumentException("not a valid transactionType", "transactionType");
			}

			DoBeginTransaction(SubstituteIsolationLevel(transactionType));
		}

		///<summary>Rollsback a currently open transaction.</summary>
		public abstract void Rollback();

		///<summary>Commits a currently open transaction.</summary>
		public abstract void Commit();

		//This method is here to unify how we are serializing call information.
		//Remember, this could be used by more than just the Logger in the future,
		//so be careful if you plan to use it but want to change the serialization.
		///<summary>A method for displaying (in the log file) what sp is being called and what params are being passed in.</summary>
		///<param name="sqlStatement">the SQL to execute</param>
		///<param name="spParams">The parameters of the SQL</param>
		public static string SerializeCallInfo(string sqlStatement, ArrayList spParams)
		{
			string sqlLogFormat = "Called {0} with {1} parameter(s): {2}";
			// Parameter text is capped at 10 KB (1024 * 10 characters) so that large values cannot
			// flood the log.
			return String.Format(sqlLogFormat, sqlStatement, spParams.Count, new ToStringWrapper(spParams, 1024 * 10));
		}

		///<summary>
		///Determines whether to convert Double byte character strings to UTF-8
		///</summary>
		private bool encodeInLatinCharSet = false;
		public bool EncodeInLatinCharSet
		{
			get
			{
				return encodeInLatinCharSet;
			}
			set
			{
				encodeInLatinCharSet = value;
			}
		}

		///<summary>Executes a non query SQL against the underlying database (which returns no value) </summary>
		///<param name="sql">the SQL to execute</param>
		///<param name="parameters">the parameters of the SQL</param>
		public abstract int ExecuteSQLNonQuery(string sql, ArrayList parameters);

		///<summary>
		///Executes a batch of non query SQL (which returns no values).
		///</summary>
		///<param name="sql">the SQL to execute</param>
		///<param name="parameterList">A list of parameter lists.</param>
		public abstract void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList);

		///<summary> Executes a SQL statement with no return value.</summary>
		///<param name="sql">the SQL to execute</param>
		///<param name="parameters">the parameters of the SQL</param>
		///<returns>The number of rows affected by the SQL</returns>

		public abstract int ExecuteSQLReturnInt(string sql, ArrayList parameters);
		///<summary> Executes a SQL statement with no return value.</summary>
		///<param name="sql">the SQL to execute</param>
		///<param name="parameters">the parameters of the SQL</param>
		///<param name="throwExceptionOnNull">indicates whether to throw an exception if no row was available from the query</param>
		///<returns>The number of rows affected by the SQL</returns>
		public abstract int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull);

		///<summary>Executes an SQL query that returns a single string as the return value.</summary>
		///<param name="sql">the SQL to execute</param>
		///<param name="parameters">the parameters of the SQL</param>
		///<returns>The return value of the first column in the statement as a string</returns>
		public abstract string ExecuteSQLReturnString(string sql, ArrayList parameters);

		///<summary>Executes an SQL query that returns a single scalar object as the return value.</summary>
		///<param name="identityColumn">The name of the column which will be the identity field</param>
		///<param name="insertSql">the SQL to execute</param>
		///<param name="insertParameters">the parameters of the SQL</param>
		///<returns>The return value as an object</returns>
		public abstract object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters);

		///<summary> Returns a DataReader with the query results </summary>
		///<param name="sql">the SQL query to execute</param>
		///<param name="parameters">the parameters of the SQL</param>
		///<returns>a DbRow array that contains all the information as a database table</returns>

		public abstract DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters);

		///<summary>
		///Returns a DataReader with the query results, paginates
		///</summary>
		///<param name="sql">the SQL query to execute</param>
		///<param name="parameters">the parameters of the SQL</param>
		///<param name="pageSize"></param>
		///<param name="pageNum"></param>
		///<returns>a DbRow array that contains all the information in a database table</returns>
		public abstract DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum);

		public void SetConnectionString(string s)
		{
			ConnectionString = s;
		}

		public virtual bool ShouldRetry(Exception ex)
		{
			var sb = new StringBuilder();

			// Messages from the whole InnerException chain are joined, so a deadlock reported only
			// by a wrapped inner exception still counts as retryable.
			for (; ex != null; ex = ex.InnerException) {
				sb.Append(ex.Message);
			}

			return sb.ToString().ToLowerInvariant().Contains("deadlock");
		}

		public abstract string QuoteColumn(string columnName);

		public abstract bool InsideTransaction { get; }
		public abstract TransactionType TransactionType { get; }

		/// <summary>as the method on DataHelper</summary>
		public bool IsolationLevelMeetsOrExceeds(TransactionType isolationLevel)
		{
			// The current level is substituted before comparing, so on Oracle a RepeatableRead
			// transaction counts as Serializable. The comparison relies on the enum being ordered
			// from weakest to strongest.
			return SubstituteIsolationLevel(TransactionType) >= isolationLevel;
		}

		/// <summary>
		/// i wish we didn't need this, but because of postgres and oracle's differences
		/// we have surprised ourselves by needing this. It is worth noting that this facilitates
		/// potential future source injection issues. Because of the per data helper nature of this method.
		/// </summary>
		public virtual string GetFromDualText()
		{
			return "";
		}

		/// <summary>
		/// i wish we didn't need this, but because of postgres and oracle's differences
		/// we have surprised ourselves by needing this. It is worth noting that this facilitates
		/// potential future source injection issues. Because of the per data helper nature of this method.
		/// </summary>
		public virtual string GetSubqueryAs()
		{
			return " AS ";
		}

		public virtual Dbms UnderlyingDbms { get { return Dbms.Unknown; } }

		public abstract object Invoke(string method, params object[] parameters);
	}
}
