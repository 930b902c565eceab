/*
 * Runs the discovery queries against MySQL's information_schema, filtering on SchemaExpression and
 * binding names as VARCHAR. GetColumns fetches one row per column in ordinal order, and
 * GetColumnFromDbRow turns each into a ColumnInfo from its data type, character set, extra flags
 * and default. Where one MySQL type can stand for several engine types, the column's entry in
 * HintSchemas picks among them. Indices and foreign keys come back one row per column and are
 * grouped by name in the order the query returns them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery
{
    /// <summary>
    /// Reads a MySQL (or MariaDB) schema from information_schema: the database named by the schema prefix, or
    /// the connection's own database. Column types are mapped back to the engine's types the way
    /// MySqlDdlGenerator writes them, with the hint schemas breaking ties.
    /// </summary>
    public class MySqlSchemaDiscovererImplementation : InformationSchemaDiscovererImplementation
    {
        /// <summary>
        /// Used only to warn about column types the switch below does not know.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(MySqlSchemaDiscovererImplementation));

        public MySqlSchemaDiscovererImplementation(DataHelperFactory factory)
            : base(factory) {}

        protected override string SchemaExpression
        {
            // Without a schema prefix the filter is DATABASE(), the connection's current database;
            // with the prefix "engine." Schema yields engine and the SQL gets the literal
            // 'engine'.
            get { return string.IsNullOrEmpty(Schema) ? "DATABASE()" : QuoteString(Schema); }
        }

        protected override SPParamType NameType
        {
            get { return SPParamType.VARCHAR; }
        }

        public override IList<ColumnInfo> GetColumns(string tableName, HintSchemas hints)
        {
            // Every column is aliased to a lower-case name so the DbRow lookups below find it
            // whatever case the server reports.
            DbRow[] rows = Rows(string.Format(@"
                SELECT column_name AS column_name, column_default AS column_default, is_nullable AS is_nullable,
                       data_type AS data_type, character_maximum_length AS character_maximum_length,
                       numeric_precision AS numeric_precision, numeric_scale AS numeric_scale,
                       character_set_name AS character_set_name, extra AS extra
                FROM information_schema.columns
                WHERE table_schema = {0} AND table_name = @table_name
                ORDER BY ordinal_position", SchemaExpression), NameParam("table_name", tableName));

            IList<ColumnInfo> columns = new List<ColumnInfo>();
            foreach (DbRow row in rows)
            {
                columns.Add(GetColumnFromDbRow(tableName, row, hints));
            }
            return columns;
        }

        private ColumnInfo GetColumnFromDbRow(string tableName, DbRow row, HintSchemas hintSchemas)
        {
            string name = row.GetString("column_name");
            // Lower-cased so the switch matches however the server spells the type.
            string dataType = row.GetString("data_type").ToLowerInvariant();
            // A null extra reads as empty, so only columns whose extra text mentions
            // auto_increment are flagged.
            bool autoIncrement = row.GetNullableString("extra", "").ToLowerInvariant().Contains("auto_increment");
            // StartsWith("utf8") catches utf8 and utf8mb4 alike; non-text columns have no
            // character set and read as not utf8.
            bool utf8 = row.GetNullableString("character_set_name", "").ToLowerInvariant().StartsWith("utf8");
            // The hints for this table and column settle the ambiguous cases below.
            HintSchemas.TypeHints hints = hintSchemas.GetTypeHints(tableName, name);

            TypeDefinition typeDef;
            switch (dataType)
            {
                case "bigint":
                    typeDef = new TypeDefinition(SPParamType.BIGINT);
                    break;
                case "tinyint":
                    // A tinyint can hold BIT or BYTE values; the first hint matching either
                    // decides, and with no matching hint it is BYTE.
                    typeDef = hints.GetFirstMatching(new[] { SPParamType.BIT, SPParamType.BYTE }) ?? new TypeDefinition(SPParamType.BYTE);
                    break;
                case "smallint":
                    typeDef = new TypeDefinition(SPParamType.SHORT);
                    break;
                case "mediumint":
                    typeDef = new TypeDefinition(SPParamType.MEDIUM);
                    break;
                case "int":
                    // An int can back an ENUM or a plain INT; without a matching hint it is INT.
                    typeDef = hints.GetFirstMatching(new[] { SPParamType.ENUM, SPParamType.INT }) ?? new TypeDefinition(SPParamType.INT);
                    break;
                case "decimal":
                    // The int.MinValue checks below treat it as the marker for a null column, so a
                    // decimal with no precision or scale becomes (10, 0).
                    int precision = row.GetNullableInt("numeric_precision");
                    int scale = row.GetNullableInt("numeric_scale");
                    typeDef = new TypeDefinition(precision == int.MinValue ? 10 : precision, scale == int.MinValue ? 0 : scale);
                    break;
                case "binary":
                case "varbinary":
                    typeDef = new TypeDefinition(SPParamType.BINARY, row.GetInt("character_maximum_length"));
                    break;
                case "blob":
                case "mediumblob":
                case "longblob":
                    // All three blob sizes map to the one BLOB type, so their size difference is
                    // not kept.
                    typeDef = new TypeDefinition(SPParamType.BLOB);
                    break;
                case "char":
                    typeDef = new TypeDefinition(SPParamType.CHAR, row.GetInt("character_maximum_length"));
                    break;
                case "varchar":
                    int length = row.GetInt("character_maximum_length");
                    TypeDefinition varHint = hints.GetFirstMatching(new[] { SPParamType.GUID });
                    // Only a 36-character, non-utf8 varchar with a GUID hint is read as GUID;
                    // varchar(36) in utf8mb4 stays NVARCHAR(36), and without the hint any
                    // varchar(36) stays a string.
                    if (varHint != null && length == 36 && !utf8)
                    {
                        typeDef = new TypeDefinition(SPParamType.GUID);
                    }
                    else
                    {
                        // The character set picks the type: a utf8 varchar(100) becomes
                        // NVARCHAR(100), a latin1 one VARCHAR(100).
                        typeDef = new TypeDefinition(utf8 ? SPParamType.NVARCHAR : SPParamType.VARCHAR, length);
                    }
                    break;
                case "text":
                case "mediumtext":
                case "longtext":
                    // As with varchar, the utf8 flag decides between NTEXT and TEXT for every text
                    // size.
                    typeDef = new TypeDefinition(utf8 ? SPParamType.NTEXT : SPParamType.TEXT);
                    break;
                case "datetime":
                    typeDef = new TypeDefinition(SPParamType.DATETIME);
                    break;
                case "timestamp":
                    typeDef = new TypeDefinition(SPParamType.TIMESTAMP);
                    break;
                default:
                    // Any other type, such as double, is logged and passed to TypeDefinition by
                    // its name.
                    Logger.WarningFormat("Encountered unrecognized column type {0}", dataType);
                    typeDef = new TypeDefinition(dataType);
                    break;
            }

            // information_schema reports YES or NO; anything other than YES counts as not null.
            bool nullable = row.GetString("is_nullable").ToUpperInvariant() == "YES";
            return new ColumnInfo(name, typeDef, nullable, ParseDefaultValue(row.GetNullableString("column_default")), autoIncrement);
        }

        private string ParseDefaultValue(string defaultValue)
        {
            // A missing default and a literal NULL default both come back as null.
            if (defaultValue == null || defaultValue.ToUpperInvariant() == "NULL")
            {
                return null;
            }
            defaultValue = StripOuterParenthesesAndWhitespace(defaultValue);
            string upper = defaultValue.ToUpperInvariant();
            // StartsWith also catches forms with a precision, so CURRENT_TIMESTAMP(3) gives "now"
            // as well.
            if (upper.StartsWith("CURRENT_TIMESTAMP") || upper == "NOW()")
            {
                return "now";
            }
            // MariaDB reports string defaults quoted, MySQL unquoted.
            if (defaultValue.Length >= 2 && defaultValue.StartsWith("'") && defaultValue.EndsWith("'"))
            {
                // Outer quotes go and doubled quotes collapse: 'it''s' becomes it's.
                defaultValue = defaultValue.Substring(1, defaultValue.Length - 2).Replace("''", "'");
            }
            return defaultValue;
        }

        public override IndexInfo GetPrimaryKey(string tableName)
        {
            DbRow[] rows = Rows(string.Format(@"
                SELECT column_name AS column_name FROM information_schema.statistics
                WHERE table_schema = {0} AND table_name = @table_name AND index_name = 'PRIMARY'
                ORDER BY seq_in_index", SchemaExpression), NameParam("table_name", tableName));
            // A table without a primary key yields no rows and so null.
            if (rows.Length == 0)
            {
                return null;
            }
            // MySQL names every primary key PRIMARY; the engine's own name for it is used instead.
            return new IndexInfo(TableInfo.DefaultPrimaryKeyName(tableName), true, DbRowsToStrings(rows, "column_name"));
        }

        public override IList<IndexInfo> GetIndices(string tableName)
        {
            // Rows are sorted by index name and then by position within the index, so each index's
            // columns stay together and in key order.
            DbRow[] rows = Rows(string.Format(@"
                SELECT index_name AS index_name, column_name AS column_name, non_unique AS non_unique
                FROM information_schema.statistics
                WHERE table_schema = {0} AND table_name = @table_name AND index_name <> 'PRIMARY'
                ORDER BY index_name, seq_in_index", SchemaExpression), NameParam("table_name", tableName));

            // byName groups the rows per index while order keeps the names in first-seen order,
            // which a Dictionary alone does not promise.
            var byName = new Dictionary<string, List<DbRow>>();
            var order = new List<string>();
            foreach (DbRow row in rows)
            {
                string indexName = row.GetString("index_name");
                if (!byName.ContainsKey(indexName))
                {
                    byName.Add(indexName, new List<DbRow>());
                    order.Add(indexName);
                }
                byName[indexName].Add(row);
            }

            IList<IndexInfo> indices = new List<IndexInfo>();
            foreach (string indexName in order)
            {
                List<DbRow> indexRows = byName[indexName];
                // non_unique is the same on every row of an index, so the first row decides; 0
                // means unique.
                bool unique = indexRows[0].GetInt("non_unique") == 0;
                indices.Add(new IndexInfo(indexName, unique, DbRowsToStrings(indexRows.ToArray(), "column_name")));
            }
            return indices;
        }

        public override IList<ForeignKeyInfo> GetForeignKeys()
        {
            // key_column_usage rows with a referenced table are foreign key columns;
            // ordinal_position keeps each key's column pairs in declared order.
            DbRow[] rows = Rows(string.Format(@"
                SELECT constraint_name AS constraint_name, table_name AS table_name, column_name AS column_name,
                       referenced_table_name AS referenced_table_name, referenced_column_name AS referenced_column_name
                FROM information_schema.key_column_usage
                WHERE table_schema = {0} AND referenced_table_name IS NOT NULL
                ORDER BY constraint_name, ordinal_position", SchemaExpression));

            var byName = new Dictionary<string, List<DbRow>>();
            var order = new List<string>();
            foreach (DbRow row in rows)
            {
                string fkName = row.GetString("constraint_name");
                if (!byName.ContainsKey(fkName))
                {
                    byName.Add(fkName, new List<DbRow>());
                    order.Add(fkName);
                }
                byName[fkName].Add(row);
            }

            IList<ForeignKeyInfo> fks = new List<ForeignKeyInfo>();
            foreach (string fkName in order)
            {
                DbRow[] cols = byName[fkName].ToArray();
                // Table names come from the first row, and the two column lists pair up by
                // position.
                fks.Add(new ForeignKeyInfo(fkName, cols[0].GetString("table_name"), DbRowsToStrings(cols, "column_name"),
                    cols[0].GetString("referenced_table_name"), DbRowsToStrings(cols, "referenced_column_name")));
            }
            return fks;
        }
    }
}
