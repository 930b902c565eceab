/*
 * Adapts the shared DataHelper base to MySQL by supplying MySQL connection, command and parameter
 * objects. It also translates the generic SPParamType values into MySqlDbType and rewrites SQL
 * text for paging and for fetching a newly inserted identity. The class keeps no state of its own,
 * so each override only builds or rewrites a value and hands it back to the base class.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.Engine.DBPlugin
{
    public class MySqlDataHelper : DataHelper
    {
        protected override IDbConnection CreateConnection(string connectionString)
        {
            return new MySqlConnection(connectionString);
        }

        protected override IDbCommand CreateCommand()
        {
            return new MySqlCommand();
        }

        protected override IDbDataParameter CreateParameter(string paramName, SPParamType paramType)
        {
            // The generic parameter type is mapped first, so an unsupported SPParamType throws
            // here before any parameter exists.
            return new MySqlParameter(paramName, GetDbParamType(paramType));
        }

        protected override char ParamSigil
        {
            get
            {
                return '?';
            }
        }

        /// <summary>
        /// A pageSize of 0 means no paging, and is allowed only for pageNum 0 or 1. A pageNum of 0
        /// is treated as page 1. For example, pageSize 20 and pageNum 3 give a skip of 20 × 2 = 40,
        /// which appends " LIMIT 40, 20".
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
            else
            {
                if (pageNum == 0)
                {
                    pageNum = 1;
                }

                int skip = pageSize * (pageNum - 1);

                return sql + " LIMIT " + skip + ", " + pageSize;
            }
        }

        protected override String ModifyQueryForIdentity(String sql, String identityColumn)
        {
            return sql + "; SELECT LAST_INSERT_ID();";
        }

        /// <summary>
        /// Any SPParamType without a case here throws ArgumentException rather than guessing a
        /// type.
        /// </summary>
        private static MySqlDbType GetDbParamType(SPParamType paramType)
        {
            switch (paramType)
            {
                case SPParamType.BIGINT:
                    return MySqlDbType.Int64;
                case SPParamType.BINARY:
                    return MySqlDbType.Binary;
                case SPParamType.BIT:
                    // Both BIT and BYTE map to a one-byte integer.
                    return MySqlDbType.Byte;
                case SPParamType.BLOB:
                    return MySqlDbType.LongBlob;
                case SPParamType.BYTE:
                    return MySqlDbType.Byte;
                case SPParamType.CHAR:
                    return MySqlDbType.String;
                case SPParamType.DATETIME:
                    return MySqlDbType.DateTime;
                case SPParamType.DECIMAL:
                    return MySqlDbType.Decimal;
                case SPParamType.ENUM:
                    return MySqlDbType.Int32;
                case SPParamType.GUID:
                    return MySqlDbType.VarChar;
                case SPParamType.INT:
                    return MySqlDbType.Int32;
                case SPParamType.MEDIUM:
                    return MySqlDbType.Int24;
                case SPParamType.NTEXT:
                    return MySqlDbType.VarString;
                case SPParamType.NVARCHAR:
                    return MySqlDbType.VarChar;
                case SPParamType.SHORT:
                    return MySqlDbType.Int16;
                case SPParamType.TEXT:
                    return MySqlDbType.VarString;
                case SPParamType.TIMESTAMP:
                    return MySqlDbType.Timestamp;
                case SPParamType.VARCHAR:
                    return MySqlDbType.VarChar;
                default:
                    throw new ArgumentException(String.Format("Cannot get MySqlDbType for SPParamType {0}.", paramType));
            }
        }
        /// <summary>
        /// A null name becomes an empty quoted name, and embedded backticks are doubled, so a`b
        /// becomes `a``b`.
        /// </summary>
        public override String QuoteColumn(String columnName)
        {
            return "`" + (columnName ?? String.Empty).Replace("`", "``") + "`";
        }

        public override Dbms UnderlyingDbms
        {
            get
            {
                return Dbms.MySql;
            }
        }
    }
}
