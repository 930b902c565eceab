/*
 * Base for decorators over an IDataHelper. Transaction control, connection settings and
 * SQL-dialect helpers pass straight through to the wrapped helper via virtual members, so a
 * subclass may override any of them to add work around the call. Every statement-execution method
 * is abstract, so each subclass must decide how SQL is run, for instance by delegating to Wrapped
 * itself. The wrapper keeps no state besides the wrapped reference.
 */
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    public abstract class AbstractDataHelperWrapper : IDataHelper
    {
        protected AbstractDataHelperWrapper(IDataHelper wrapped)
        {
            // Set once here; the private setter keeps the wrapped helper fixed for the wrapper's
            // lifetime.
            Wrapped = wrapped;
        }

        public IDataHelper Wrapped { get; private set; }

        /// <summary>
        /// Not virtual; it always routes through the virtual overload with ReadCommitted, so
        /// overriding that overload covers both ways of starting a transaction.
        /// </summary>
        public void BeginTransaction()
        {
            BeginTransaction(TransactionType.ReadCommitted);
        }

        public virtual void BeginTransaction(TransactionType transactionType)
        {
            Wrapped.BeginTransaction(transactionType);
        }

        public virtual void Rollback()
        {
            Wrapped.Rollback();
        }

        public virtual void Commit()
        {
            Wrapped.Commit();
        }

        public virtual bool InsideTransaction
        {
            get { return Wrapped.InsideTransaction; }
        }

        public virtual TransactionType TransactionType
        {
            get { return Wrapped.TransactionType; }
        }

        public virtual bool IsolationLevelMeetsOrExceeds(TransactionType isolationLevel)
        {
            return Wrapped.IsolationLevelMeetsOrExceeds(isolationLevel);
        }

        /// <summary>
        /// Both getter and setter act on the wrapped helper, so the timeout lives there and not in
        /// the wrapper.
        /// </summary>
        public virtual int CommandTimeoutSeconds
        {
            get { return Wrapped.CommandTimeoutSeconds; }
            set { Wrapped.CommandTimeoutSeconds = value; }
        }

        public virtual void SetConnectionString(string s)
        {
            Wrapped.SetConnectionString(s);
        }

        public virtual bool EncodeInLatinCharSet
        {
            get { return Wrapped.EncodeInLatinCharSet; }
            // As with the timeout, the flag is stored on the wrapped helper.
            set { Wrapped.EncodeInLatinCharSet = value; }
        }

        public virtual string QuoteColumn(string columnName)
        {
            return Wrapped.QuoteColumn(columnName);
        }

        public virtual string GetSubqueryAs()
        {
            return Wrapped.GetSubqueryAs();
        }

        public virtual Dbms UnderlyingDbms
        {
            get { return Wrapped.UnderlyingDbms; }
        }

        public virtual string GetFromDualText()
        {
            return Wrapped.GetFromDualText();
        }

        /// <summary>
        /// These execution methods have no forwarding default; a concrete wrapper must supply each
        /// overload, including the paged row query.
        /// </summary>
        public abstract int ExecuteSQLNonQuery(string sql, ArrayList parameters);
        public abstract void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList);
        public abstract int ExecuteSQLReturnInt(string sql, ArrayList parameters);
        public abstract int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull);
        public abstract string ExecuteSQLReturnString(string sql, ArrayList parameters);
        public abstract object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters);
        public abstract DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters);
        public abstract DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum);
    }
}
