/*
 * Passes each overridden SQL-executing call through to the wrapped data helper after rewriting the
 * SQL text with every registered query modifier in turn. Modifiers run in the order they were
 * added, each receiving the previous one's output. Parameters, page settings and identity column
 * names pass through unchanged. With no modifiers the SQL is forwarded as is.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess
{
    /// <summary>
    /// Wraps a simple data helper implementation that allows for "modification" of queries
    /// to support things like retrieving records with NOLOCK hints or other read-uncommitted
    /// related functionality.
    /// </summary>
    public class QueryModifierDataHelperWrapper : AbstractDataHelperWrapper
    {

        /// <summary>
        /// Order matters because later modifiers see the SQL already rewritten by earlier ones.
        /// </summary>
        private readonly IList<IQueryModifier> _modifications = new List<IQueryModifier>();

        public QueryModifierDataHelperWrapper(IDataHelper wrapped) : base(wrapped) 
        {
        }

        /// <summary>
        /// Null is rejected here so ModifyQuery can call each entry without checks.
        /// </summary>
        public void AddModification(IQueryModifier modification)
        {
            if (modification == null)
            {
                throw new ArgumentNullException("modification");
            }
            _modifications.Add(modification);
        }

        public int ModificationCount
        {
            get
            {
                return _modifications.Count;
            }
        }

        /// <summary>
        /// For modifiers A then B, the result is B.ModifyQuery(A.ModifyQuery(sql)).
        /// </summary>
        private string ModifyQuery(string sql)
        {
            foreach (IQueryModifier modification in _modifications)
            {
                sql = modification.ModifyQuery(sql);
            }

            return sql;
        }

        public override int ExecuteSQLNonQuery(string sql, ArrayList parameters)
        {
            sql = ModifyQuery(sql);
            return Wrapped.ExecuteSQLNonQuery(sql, parameters);
        }

        /// <summary>
        /// The batch statement is rewritten once, not once per parameter set.
        /// </summary>
        public override void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList)
        {
            sql = ModifyQuery(sql);
            Wrapped.ExecuteSQLNonQueryBatch(sql, parameterList);
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters)
        {
            sql = ModifyQuery(sql);
            return Wrapped.ExecuteSQLReturnInt(sql, parameters);
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull)
        {
            sql = ModifyQuery(sql);
            return Wrapped.ExecuteSQLReturnInt(sql, parameters, throwExceptionOnNull);
        }

        public override string ExecuteSQLReturnString(string sql, ArrayList parameters)
        {
            sql = ModifyQuery(sql);
            return Wrapped.ExecuteSQLReturnString(sql, parameters);
        }

        /// <summary>
        /// Only the insert statement is rewritten; the identity column name is passed unchanged.
        /// </summary>
        public override object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters)
        {
            insertSql = ModifyQuery(insertSql);
            return Wrapped.ExecuteSQLReturnIdentity(identityColumn, insertSql, insertParameters);
        }

        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters)
        {
            sql = ModifyQuery(sql);
            return Wrapped.ExecuteSQLReturnDbRows(sql, parameters);
        }

        /// <summary>
        /// Paging arguments are forwarded unchanged; only the SQL text is rewritten.
        /// </summary>
        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum)
        {
            sql = ModifyQuery(sql);
            return Wrapped.ExecuteSQLReturnDbRows(sql, parameters, pageSize, pageNum);
        }
		
    }
}
