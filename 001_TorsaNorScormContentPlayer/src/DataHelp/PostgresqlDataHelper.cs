/*
 * Implements the PostgreSQL dialect of DataHelper. It supplies Npgsql connections, commands and
 * parameters, plus the PostgreSQL pieces of SQL: the parameter prefix, the paging suffix, identity
 * retrieval and identifier quoting. Engine parameter types are translated to NpgsqlDbType through
 * one switch, so any SPParamType used with this helper needs a case there.
 */
using System;
using System.Data;
using System.Resources;
using Npgsql;
using NpgsqlTypes;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// A DataHelper implementation for connecting to Postgresql
    /// </summary>
    public class PostgresqlDataHelper : DataHelper
    {
        /// <summary>
        /// Each call creates a new connection from the given string without opening it; opening and
        /// disposal are left to the caller.
        /// </summary>
        protected override IDbConnection CreateConnection(String connectionString)
        {
            return new NpgsqlConnection(connectionString);
        }

        protected override IDbCommand CreateCommand()
        {
            return new NpgsqlCommand();
        }

        /// <summary>
        /// The engine type is translated first, so an unsupported SPParamType throws
        /// ArgumentException before any parameter is built.
        /// </summary>
        protected override IDbDataParameter CreateParameter(String paramName, SPParamType paramType)
        {
            return new NpgsqlParameter(paramName, GetDbParamType(paramType));
        }

        protected override char ParamSigil
        {
            get { return ':'; }
        }

        /// <summary>
        /// Appends LIMIT and OFFSET to the query. A negative argument throws, and pageSize 0
        /// returns sql unchanged, but only for pageNum 0 or 1. pageNum 0 is treated as page 1.
        /// Example: pageSize 20 and pageNum 3 give start 40 and the suffix " LIMIT 20 OFFSET 40".
        /// </summary>
        protected override String ModifySqlForPaging(String sql, int pageSize, int pageNum)
        {
            if (pageNum < 0 || pageSize < 0)
            {
                throw new ArgumentException("Cannot use negative page size.");
            }

            if (pageNum > 1 && pageSize == 0)
            {
                throw new ArgumentException("Must have page size for pageNum > 1.");
            }

            if (pageSize == 0)
            {
                return sql;
            }

            if (pageNum == 0)
            {
                pageNum = 1;
            }

            int start = pageSize * (pageNum - 1); // 0 if pageNum = 1, pageSize * (pageNum - 1) otherwise

            return sql + " LIMIT " + pageSize + " OFFSET " + start;
        }

        /// <summary>
        /// Appends a PostgreSQL RETURNING clause so the statement itself returns identityColumn;
        /// sql must end where such a clause may follow.
        /// </summary>
        protected override string ModifyQueryForIdentity(string sql, string identityColumn)
        {
            return sql + " RETURNING " + identityColumn;
        }

        /// <summary>
        /// Several engine types share one PostgreSQL type: BIT, ENUM, MEDIUM and INT become
        /// Integer, BINARY and BLOB become Bytea, BYTE and SHORT become Smallint, and GUID travels
        /// as Varchar. Any value without a case throws ArgumentException naming it.
        /// </summary>
        private static NpgsqlDbType GetDbParamType(SPParamType paramType)
        {
            switch(paramType)
            {
                case SPParamType.BIGINT:
                    return NpgsqlDbType.Bigint;
                case SPParamType.BINARY:
                    return NpgsqlDbType.Bytea;
                case SPParamType.BIT:
                    return NpgsqlDbType.Integer;
                case SPParamType.BLOB:
                    return NpgsqlDbType.Bytea;
                case SPParamType.BYTE:
                    return NpgsqlDbType.Smallint;
                case SPParamType.CHAR:
                    return NpgsqlDbType.Char;
                case SPParamType.DATETIME:
                    return NpgsqlDbType.Timestamp;
                case SPParamType.DECIMAL:
                    return NpgsqlDbType.Numeric;
                case SPParamType.ENUM:
                    return NpgsqlDbType.Integer;
                case SPParamType.GUID:
                    return NpgsqlDbType.Varchar;
                case SPParamType.INT:
                    return NpgsqlDbType.Integer;
                case SPParamType.MEDIUM:
                    return NpgsqlDbType.Integer;
                case SPParamType.NTEXT:
                    return NpgsqlDbType.Text;
                case SPParamType.NVARCHAR:
                    return NpgsqlDbType.Varchar;
                case SPParamType.SHORT:
                    return NpgsqlDbType.Smallint;
                case SPParamType.TEXT:
                    return NpgsqlDbType.Text;
                case SPParamType.TIMESTAMP: // Note there is no such thing as d.GetTimeStamp() - According to http://msdn.microsoft.com/en-us/library/ms182776.aspx
                    return NpgsqlDbType.Timestamp;
                case SPParamType.VARCHAR:
                    return NpgsqlDbType.Varchar;
                default:
                    throw new ArgumentException(String.Format("Cannot get NpgsqlDbType for SPParamType {0}.", paramType));
            }
        }

        /// <summary>
        /// Wraps the name in double quotes, e.g. user_id becomes "user_id", so PostgreSQL matches
        /// the identifier with its exact case.
        /// </summary>
        public override string QuoteColumn(string columnName)
        {
            return "\"" + columnName + "\"";
        }

        public override Dbms UnderlyingDbms
        {
            get { return Dbms.PostgreSql; }
        }
    }
}
