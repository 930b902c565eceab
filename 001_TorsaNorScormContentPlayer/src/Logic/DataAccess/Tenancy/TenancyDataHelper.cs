/*
 * Passes every SQL call through to another data helper, but first hands the statement text to a
 * TenantSafetyChecker. If the checker throws, the statement never reaches the wrapped helper.
 * TryWrap decides whether wrapping happens at all. Each Execute override calls Checked on the SQL
 * first, then forwards the unchanged text and parameters.
 */
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy
{
    /// <summary>
    /// Checks every statement with the TenantSafetyChecker before it runs, so that no query reaches another
    /// tenant's rows. Only wraps when tenancy is on.
    /// </summary>
    public class TenancyDataHelper : AbstractDataHelperWrapper
    {
        private readonly TenantSafetyChecker checker;

        public static IDataHelper TryWrap(IDataHelper wrapped, TenantSafetyChecker checker)
        {
            // The tenancy setting is read at each TryWrap call, so a helper wrapped while tenancy
            // was off stays unwrapped. A null checker also leaves the helper as it is.
            if (checker == null || !ConfigurationManager.GetSystemSettingsAtBaseLevel().TenancyEnabled)
            {
                return wrapped;
            }
            return new TenancyDataHelper(wrapped, checker);
        }

        private TenancyDataHelper(IDataHelper wrapped, TenantSafetyChecker checker) : base(wrapped)
        {
            this.checker = checker;
        }

        /// <summary>
        /// Validation comes before the statement is handed on, so whatever ValidateSql throws
        /// propagates to the caller before the wrapped helper is called.
        /// </summary>
        private string Checked(string sql)
        {
            checker.ValidateSql(sql);
            return sql;
        }

        public override int ExecuteSQLNonQuery(string sql, ArrayList parameters)
        {
            return Wrapped.ExecuteSQLNonQuery(Checked(sql), parameters);
        }

        public override void ExecuteSQLNonQueryBatch(string sql, IList<ArrayList> parameterList)
        {
            // One check covers the whole batch, because the SQL text is shared by every parameter
            // set in parameterList.
            Wrapped.ExecuteSQLNonQueryBatch(Checked(sql), parameterList);
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters)
        {
            return Wrapped.ExecuteSQLReturnInt(Checked(sql), parameters);
        }

        public override int ExecuteSQLReturnInt(string sql, ArrayList parameters, bool throwExceptionOnNull)
        {
            return Wrapped.ExecuteSQLReturnInt(Checked(sql), parameters, throwExceptionOnNull);
        }

        public override string ExecuteSQLReturnString(string sql, ArrayList parameters)
        {
            return Wrapped.ExecuteSQLReturnString(Checked(sql), parameters);
        }

        public override object ExecuteSQLReturnIdentity(string identityColumn, string insertSql, ArrayList insertParameters)
        {
            // Only the insert text is checked; identityColumn is passed through as given.
            return Wrapped.ExecuteSQLReturnIdentity(identityColumn, Checked(insertSql), insertParameters);
        }

        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters)
        {
            return Wrapped.ExecuteSQLReturnDbRows(Checked(sql), parameters);
        }

        public override DbRow[] ExecuteSQLReturnDbRows(string sql, ArrayList parameters, int pageSize, int pageNum)
        {
            return Wrapped.ExecuteSQLReturnDbRows(Checked(sql), parameters, pageSize, pageNum);
        }
    }
}
