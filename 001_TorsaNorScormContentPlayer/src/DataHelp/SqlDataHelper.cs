using System;
using System.Text.RegularExpressions;
using System.Data.SqlClient;
using System.Data;
using System.Collections;


namespace TorsaNor.ScormContentPlayer.DataHelp
{
	/////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Provides tools for working with a SqlServer database.
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////
	public class SqlDataHelper : DataHelper
	{
        /// <summary>
        /// Matches SELECT at the very start, optionally after the LOCK_TIMEOUT prefix that
        /// PreprocessSql adds. Group 1 captures that prefix so paging can keep it in front.
        /// Group 2 captures an optional DISTINCT so TOP can follow it.
        /// </summary>
        private static readonly Regex StartingSelectRegex = new Regex (@"^(SET LOCK_TIMEOUT [0-9]*;\s*)?SELECT(\s+DISTINCT\b)?", RegexOptions.IgnoreCase);


        protected override IDbConnection CreateConnection(string connectionString)
        {
            return new SqlConnection(connectionString);
        }

        protected override IDbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        protected override IDbDataParameter CreateParameter(string paramName, SPParamType paramType)
        {
            return new SqlParameter(paramName, GetDbParamType (paramType));
        }

        protected override char ParamSigil
        {
            get { return '@'; }
        }

        protected override string PreprocessSql(string sql, ArrayList parameters)
        {
            // We'll add a LOCK_TIMEOUT to any queries against CentralLock.
            // We'll add 1 second lock timeout, just to avoid a 30 second timeout if part of a deadlock.
            // Then, we'll set it back to the default (wait forever) after.
            if (sql.Contains("CentralLock")) {
                // For example, "SELECT x FROM CentralLock" becomes "SET LOCK_TIMEOUT 1000; SELECT
                // x FROM CentralLock; SET LOCK_TIMEOUT -1;". The name check is case-sensitive and
                // matches anywhere in the text.
                return string.Format("SET LOCK_TIMEOUT 1000; {0}; SET LOCK_TIMEOUT -1;",
                                     base.PreprocessSql(sql, parameters));
            }
            return base.PreprocessSql(sql, parameters) + ';';
        }

        protected override object GetDatabaseValue(SPParamType paramType, object paramValue)
        {
            // BIT values must arrive boxed as int: 1 becomes true and any other int becomes false.
            // A boxed bool or long fails the cast.
            if ((paramType == SPParamType.BIT) && (paramValue != null) && (paramValue != DBNull.Value)) {
                return ((int) paramValue == 1);
            }
            // Non-Guid values such as strings go through the Guid constructor, which throws
            // FormatException on malformed text. Null and DBNull pass through unchanged.
            if ((paramType == SPParamType.GUID) && (paramValue != null) && !(paramValue is Guid) && (paramValue != DBNull.Value)) {
                return new Guid(paramValue.ToString());
            }
            return paramValue;
        }


        /// <summary>
        /// Only the first page is supported, and the page check comes first, so page 2 throws even
        /// with pageSize 0. For example, pageSize 10 turns "SELECT a FROM t" into "SELECT TOP 10 a
        /// FROM t".
        /// </summary>
        protected override string ModifySqlForPaging (string sql, int pageSize, int pageNum) 
        {
            if (pageNum > 1) 
            {
                throw new DataHelpException("Cannot efficiently return pages beyond 1");
            }
            if (pageSize <= 0) 
            {
                return sql;
            }

            string trimmedSql = sql.Trim ();
            // The pattern is anchored, so a query starting with a comment or a WITH clause is
            // rejected here.
            if (! StartingSelectRegex.IsMatch(trimmedSql)) 
            {
                throw new DataHelpException("Paged queries must start with SELECT. Offending query: " + trimmedSql);
            }

                                                        // Putting SET LOCK_TIMEOUT at the front shouldn't matter, but let's handle it appropriately.
            return StartingSelectRegex.Replace(trimmedSql, "$1SELECT$2 TOP " + pageSize, 1);
        }

        private bool WillSqlAlterData (string sql)
        {
            return sql.Contains("DELETE ") || sql.Contains("UPDATE ") || sql.Contains("INSERT ") || sql.Contains("MERGE ");
        }

        protected override string ModifyQueryForIdentity (string sql, string identityColumn)
        {
            // SCOPE_IDENTITY returns the identity made in the current scope, so identities created
            // by triggers are not returned. This form does not use identityColumn.
            return sql + " SELECT SCOPE_IDENTITY();";
        }

        /////////////////////////////////////////////////////////////////////////////////////////
        /// <summary> 
        /// Get the type of the SqlParameter matching up the given type from the SPParam enum.
        /// <param name="paramType">type from the enum SPParam</param>
        /// <returns> SqlDbType the SqlParam type of the given SPParam Type</returns>
        /// </summary>
        /////////////////////////////////////////////////////////////////////////////////////////
        private static SqlDbType GetDbParamType( SPParamType paramType )
        {
            // Several types share one SQL type: TEXT, NTEXT and NVARCHAR all become NVarChar, and
            // ENUM and MEDIUM become Int. An unmapped type throws ArgumentException.
            switch (paramType) 
            {
                case SPParamType.BIGINT: return SqlDbType.BigInt;
                case SPParamType.BIT: return SqlDbType.Bit;
                case SPParamType.BLOB: return SqlDbType.VarBinary;
                case SPParamType.BYTE: return SqlDbType.TinyInt;
                case SPParamType.BINARY: return SqlDbType.Binary ;
                case SPParamType.CHAR: return SqlDbType.Char ;
                case SPParamType.DATETIME: return SqlDbType.DateTime;
                case SPParamType.DECIMAL: return SqlDbType.Decimal ;
                case SPParamType.ENUM: return SqlDbType.Int;
                case SPParamType.GUID: return SqlDbType.UniqueIdentifier;
                case SPParamType.INT: return SqlDbType.Int ;
                case SPParamType.MEDIUM: return SqlDbType.Int;
                case SPParamType.NTEXT: return SqlDbType.NVarChar;
                case SPParamType.NVARCHAR: return SqlDbType.NVarChar;
                case SPParamType.SHORT: return SqlDbType.SmallInt;
                case SPParamType.TEXT: return SqlDbType.NVarChar;
                case SPParamType.TIMESTAMP: return SqlDbType.DateTime;
                case SPParamType.VARCHAR:  return SqlDbType.VarChar;
                default:
                    throw new ArgumentException(String.Format("Cannot get SqlDbType for SPParamType {0}.", paramType));
            }
        }
        
        public override string QuoteColumn(string columnName)
        {
            // Square brackets let reserved words and names with spaces be used as columns.
            return '[' + columnName + ']';
        }

        public override Dbms UnderlyingDbms { 
            get 
            {
                return Dbms.SqlServer;
            }
        }

	}
}
