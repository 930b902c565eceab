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
            return new MySqlParameter(paramName, GetDbParamType(paramType));
        }

        protected override char ParamSigil
        {
            get
            {
                // Parameter names use '?' as their prefix for this provider.
                return '?';
            }
        }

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

            // A zero page size means no paging, and the query comes back unchanged; pageNum is
            // then 0 or 1.
            if (pageSize == 0)
            {
                return sql;
            }
            else
            {
                // Page 0 is read as the first page, so a page size alone limits to the first rows.
                if (pageNum == 0)
                {
                    pageNum = 1;
                }

                // Page numbers are 1-based, so pageSize 20 and pageNum 3 skip 40 rows and give
                // "LIMIT 40, 20".
                int skip = pageSize * (pageNum - 1);

                return sql + " LIMIT " + skip + ", " + pageSize;
            }
        }

        protected override String ModifyQueryForIdentity(String sql, String identityColumn)
        {
            // The identity column is not used, because LAST_INSERT_ID() returns the id made by the
            // insert on this same connection, and the SELECT must run in the same batch.
            return sql + "; SELECT LAST_INSERT_ID();";
        }

        private static MySqlDbType GetDbParamType(SPParamType paramType)
        {
            switch (paramType)
            {
                case SPParamType.bigInt:
                    return MySqlDbType.Int64;
                case SPParamType.binary:
                    return MySqlDbType.Binary;
                case SPParamType.bit:
                    // Both bit and boolean map to a one-byte integer.
                    return MySqlDbType.Byte;
                case SPParamType.blob:
                    return MySqlDbType.LongBlob;
                case SPParamType.boolean:
                    return MySqlDbType.Byte;
                case SPParamType.char_:
                    return MySqlDbType.String;
                case SPParamType.dateTime:
                    return MySqlDbType.DateTime;
                case SPParamType.decimal_:
                    return MySqlDbType.Decimal;
                case SPParamType.int_:
                    return MySqlDbType.Int32;
                case SPParamType.longVarChar:
                    return MySqlDbType.VarChar;
                case SPParamType.integer:
                    return MySqlDbType.Int32;
                case SPParamType.mediumInt:
                    return MySqlDbType.Int24;
                case SPParamType.nText:
                    return MySqlDbType.VarString;
                case SPParamType.nVarChar:
                    return MySqlDbType.VarChar;
                case SPParamType.smallInt:
                    return MySqlDbType.Int16;
                case SPParamType.text:
                    return MySqlDbType.VarString;
                case SPParamType.timestamp:
                    return MySqlDbType.Timestamp;
                case SPParamType.varChar:
                    return MySqlDbType.VarChar;
                default:
                    // An SPParamType with no case here fails at parameter creation rather than at
                    // query time.
                    throw new ArgumentException(String.Format("Cannot get MySqlDbType for SPParamType {0}.", paramType));
            }
        }
        public override String QuoteColumn(String columnName)
        {
            // Backticks inside the name are doubled, so a name cannot close the quotes early; a
            // null name becomes an empty quoted name.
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
