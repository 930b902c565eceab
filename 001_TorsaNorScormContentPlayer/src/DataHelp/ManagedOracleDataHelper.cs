/*
 * Adapts the DataHelper base to Oracle through the managed Oracle client, supplying connections,
 * commands that bind parameters by name, and typed parameters. It also rewrites SQL, values and
 * identity retrieval to suit Oracle. Paging wraps a query in a ROWNUM filter, and identity inserts
 * append RETURNING ... INTO :identity, which GetIdentityQueryResult reads back through a
 * return-value parameter of that name.
 */
using System;
using System.Data;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
	public class ManagedOracleDataHelper : DataHelper
	{
		public ManagedOracleDataHelper()
		{
			// Parameter names equal to "date" in any case get an underscore, so "Date" becomes
			// "Date_"; all other names pass through unchanged.
			ParamSanitizer = SanitizeParameterName;
		}

		protected override IDbConnection CreateConnection(string connectionString)
		{
			return new OracleConnection(connectionString);
		}

		protected override IDbCommand CreateCommand()
		{
			// Binding by name matches parameters to placeholders by name, not by order; fetch
			// sizes of -1 read LONG and LOB columns in full.
			return new OracleCommand {
				BindByName = true,
				InitialLONGFetchSize = -1,
				InitialLOBFetchSize = -1
			};
		}

		protected override IDbDataParameter CreateParameter(string paramName, SPParamType paramType)
		{
			return new OracleParameter(paramName, GetDbParamType(paramType));
		}

		private static string SanitizeParameterName(string paramName)
		{
			if (paramName.Equals("date", StringComparison.InvariantCultureIgnoreCase)) {
				return paramName + "_";
			}

			return paramName;
		}

		protected override char ParamSigil { get { return ':'; } }

		protected override string PreprocessSql(string sql, System.Collections.ArrayList parameters)
		{
			sql = base.PreprocessSql(sql, parameters);

			// PL/SQL blocks such as "BEGIN ... END" need a closing semicolon; the test ignores
			// case.
			if (sql.ToUpperInvariant().EndsWith("END")) {
				sql += ";";
			}

			return sql;
		}

		// When inserting or updating oracle db with empty strings, database doesn't set it to be empty strings and throw 'Cannot insert NULL' exception
		protected override object GetDatabaseValue(SPParamType paramType, object paramValue)
		{
			// Oracle stores an empty string as NULL, so empty string-typed values are sent as
			// DBNull.
			if (SPParam.IsStringType(paramType) && paramValue.ToString() == "") {
				paramValue = DBNull.Value;
			}


			// Guid values are sent as text, matching the Varchar2 type that GetDbParamType gives
			// GUID.
			if (paramValue is Guid) {
				// oracle does not support a guid type
				paramValue = paramValue.ToString();
			}

			return paramValue;
		}

		protected override string ModifySqlForPaging(string sql, int pageSize, int pageNum)
		{
			// Only the first page is supported; for example, pageSize 20 yields "SELECT * FROM
			// (sql) WHERE ROWNUM <= 20", while a size of zero or less returns the SQL unchanged.
			if (pageNum > 1) {
				throw new DataHelpException("Cannot efficiently return pages beyond 1");
			}

			if (pageSize <= 0) {
				return sql;
			}

			return "SELECT * FROM (" + sql + ") WHERE ROWNUM <= " + pageSize;
		}

		protected override string ModifyQueryForIdentity(string sql, string identityColumn)
		{
			// The ":identity" placeholder must match the parameter name used in
			// GetIdentityQueryResult.
			return sql + " RETURNING " + identityColumn + " INTO :identity";
		}


		private static OracleDbType GetDbParamType(SPParamType paramType)
		{
			// Every integer-like type maps to Decimal, and any unlisted type throws.
			switch (paramType) {
				case SPParamType.BIGINT:
				case SPParamType.BIT:
				case SPParamType.BYTE:
				case SPParamType.DECIMAL:
				case SPParamType.ENUM:
				case SPParamType.INT:
				case SPParamType.MEDIUM:
				case SPParamType.SHORT:
					return OracleDbType.Decimal;
				case SPParamType.DATETIME:
				case SPParamType.TIMESTAMP:
					return OracleDbType.Date;
				case SPParamType.BLOB:
					return OracleDbType.Blob;
				case SPParamType.BINARY:
					return OracleDbType.Raw;
				case SPParamType.CHAR:
					return OracleDbType.Char;
				case SPParamType.GUID:
					return OracleDbType.Varchar2;
				case SPParamType.NTEXT:
					return OracleDbType.NClob;
				case SPParamType.NVARCHAR:
					return OracleDbType.NVarchar2;
				case SPParamType.TEXT:
					return OracleDbType.Clob;
				case SPParamType.VARCHAR:
					return OracleDbType.Varchar2;
				default:
					throw new ArgumentException(string.Format("Cannot get OracleType for SPParamType {0}.", paramType));
			}
		}

		protected override object GetIdentityQueryResult(IDbCommand cmd)
		{
			var oraCmd = cmd as OracleCommand;
			if (oraCmd == null) {
				throw new InvalidOperationException("Tried to use non-oracle command for oracle identity query");
			}
			// The value returned by RETURNING ... INTO lands in this Int64 parameter and is read
			// back by its name after the command runs.
			var returnValue = new OracleParameter {
				ParameterName = ":identity",
				DbType = DbType.Int64,
				Direction = ParameterDirection.ReturnValue
			};

			oraCmd.Parameters.Add(returnValue);

			oraCmd.ExecuteNonQuery();

			return oraCmd.Parameters[":identity"].Value;
		}

		public override string QuoteColumn(string columnName)
		{
			// A name already in double quotes passes through as is; otherwise it is upper-cased
			// and quoted, so userId becomes "USERID".
			if (columnName.StartsWith("\"") && columnName.EndsWith("\"")) {
				return columnName;
			}
			return "\"" + columnName.ToUpperInvariant() + "\"";
		}

		public override string GetFromDualText()
		{
			return "FROM DUAL";
		}

		public override string GetSubqueryAs()
		{
			return "";
		}

		public override Dbms UnderlyingDbms
		{
			get { return Dbms.Oracle; }
		}
	}
}
