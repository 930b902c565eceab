/*
 * Runs the discovery queries against SQL Server, using INFORMATION_SCHEMA for columns and primary
 * keys and the sys catalog views for indices and foreign keys, with names bound as NVARCHAR.
 * GetColumns fetches one row per column in ordinal order, and GetColumnFromDbRow maps each to a
 * ColumnInfo from its data type, maximum length, identity flag and default. Where one SQL Server
 * type can stand for several engine types, the column's entry in HintSchemas picks among them.
 * Indices and foreign keys come back one row per column and are grouped by name in query order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery
{
    /// <summary>
    /// Reads a SQL Server schema from INFORMATION_SCHEMA and the sys catalog views: the schema named by the
    /// schema prefix, or the connection's default schema. Column types are mapped back to the engine's types the
    /// way SqlServerDdlGenerator writes them, with the hint schemas breaking ties. (No SQL Server runs on this
    /// machine, so this has not been tried against one.)
    /// </summary>
    public class SqlServerSchemaDiscovererImplementation : InformationSchemaDiscovererImplementation
    {
        /// <summary>
        /// Used only to warn about column types the switch below does not know.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(SqlServerSchemaDiscovererImplementation));

        public SqlServerSchemaDiscovererImplementation(DataHelperFactory factory)
            : base(factory) {}

        protected override string SchemaExpression
        {
            // Without a schema prefix the filter is SCHEMA_NAME(), the caller's default schema;
            // otherwise it is the quoted schema name.
            get { return string.IsNullOrEmpty(Schema) ? "SCHEMA_NAME()" : QuoteString(Schema); }
        }

        protected override SPParamType NameType
        {
            // NVARCHAR matches the Unicode name columns of the catalog views.
            get { return SPParamType.NVARCHAR; }
        }

        public override IList<ColumnInfo> GetColumns(string tableName, HintSchemas hints)
        {
            // COLUMNPROPERTY with IsIdentity needs the object id, built here from the column's own
            // schema and table name.
            DbRow[] rows = Rows(string.Format(@"
                SELECT c.COLUMN_NAME AS column_name, c.COLUMN_DEFAULT AS column_default, c.IS_NULLABLE AS is_nullable,
                       c.DATA_TYPE AS data_type, c.CHARACTER_MAXIMUM_LENGTH AS character_maximum_length,
                       c.NUMERIC_PRECISION AS numeric_precision, c.NUMERIC_SCALE AS numeric_scale,
                       COLUMNPROPERTY(OBJECT_ID(c.TABLE_SCHEMA + '.' + c.TABLE_NAME), c.COLUMN_NAME, 'IsIdentity') AS is_identity
                FROM INFORMATION_SCHEMA.COLUMNS c
                WHERE c.TABLE_SCHEMA = {0} AND c.TABLE_NAME = @table_name
                ORDER BY c.ORDINAL_POSITION", SchemaExpression), NameParam("table_name", tableName));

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
            string dataType = row.GetString("data_type").ToLowerInvariant();
            // COLUMNPROPERTY gives 1 for an identity column, 0 otherwise and NULL when the table
            // can't be resolved; the IsNull check turns NULL into false.
            bool autoIncrement = !row.IsNull("is_identity") && row.GetInt("is_identity") == 1;
            // Read once up front for the character and binary cases below.
            int maxLength = row.GetNullableInt("character_maximum_length");
            HintSchemas.TypeHints hints = hintSchemas.GetTypeHints(tableName, name);

            TypeDefinition typeDef;
            switch (dataType)
            {
                case "bigint":
                    typeDef = new TypeDefinition(SPParamType.BIGINT);
                    break;
                // Unlike MySQL, SQL Server has a real bit type, so no hint is needed here.
                case "bit":
                    typeDef = new TypeDefinition(SPParamType.BIT);
                    break;
                case "tinyint":
                    typeDef = new TypeDefinition(SPParamType.BYTE);
                    break;
                case "smallint":
                    typeDef = new TypeDefinition(SPParamType.SHORT);
                    break;
                case "int":
                    // An int can hold ENUM, MEDIUM or INT values; the first matching hint decides,
                    // INT otherwise.
                    typeDef = hints.GetFirstMatching(new[] { SPParamType.ENUM, SPParamType.MEDIUM, SPParamType.INT }) ?? new TypeDefinition(SPParamType.INT);
                    break;
                case "decimal":
                case "numeric":
                    // A null precision or scale reads as int.MinValue, which the next line
                    // replaces with 10 and 0.
                    int precision = row.GetNullableInt("numeric_precision");
                    int scale = row.GetNullableInt("numeric_scale");
                    typeDef = new TypeDefinition(precision == int.MinValue ? 10 : precision, scale == int.MinValue ? 0 : scale);
                    break;
                // uniqueidentifier maps to GUID directly, with no hint or length check.
                case "uniqueidentifier":
                    typeDef = new TypeDefinition(SPParamType.GUID);
                    break;
                case "binary":
                case "varbinary":
                    // CHARACTER_MAXIMUM_LENGTH is -1 for the (max) types, so varbinary(max)
                    // becomes BLOB while varbinary(16) becomes BINARY of 16.
                    typeDef = maxLength == -1 ? new TypeDefinition(SPParamType.BLOB) : new TypeDefinition(SPParamType.BINARY, maxLength);
                    break;
                case "image":
                    typeDef = new TypeDefinition(SPParamType.BLOB);
                    break;
                case "char":
                    typeDef = new TypeDefinition(SPParamType.CHAR, maxLength);
                    break;
                case "varchar":
                    // The same -1 rule: varchar(max) becomes TEXT, varchar(50) VARCHAR of 50.
                    typeDef = maxLength == -1 ? new TypeDefinition(SPParamType.TEXT) : new TypeDefinition(SPParamType.VARCHAR, maxLength);
                    break;
                case "nvarchar":
                    // nvarchar(max) becomes NTEXT, nvarchar(50) NVARCHAR of 50.
                    typeDef = maxLength == -1 ? new TypeDefinition(SPParamType.NTEXT) : new TypeDefinition(SPParamType.NVARCHAR, maxLength);
                    break;
                case "text":
                    typeDef = new TypeDefinition(SPParamType.TEXT);
                    break;
                case "ntext":
                    typeDef = new TypeDefinition(SPParamType.NTEXT);
                    break;
                case "datetime":
                case "datetime2":
                    // Both date-time types can back TIMESTAMP or DATETIME values; the first
                    // matching hint decides, DATETIME otherwise.
                    typeDef = hints.GetFirstMatching(new[] { SPParamType.TIMESTAMP, SPParamType.DATETIME }) ?? new TypeDefinition(SPParamType.DATETIME);
                    break;
                default:
                    // Any other type, such as float, is logged and passed to TypeDefinition by its
                    // name.
                    Logger.WarningFormat("Encountered unrecognized column type {0}", dataType);
                    typeDef = new TypeDefinition(dataType);
                    break;
            }

            // INFORMATION_SCHEMA reports YES or NO; anything other than YES counts as not null.
            bool nullable = row.GetString("is_nullable").ToUpperInvariant() == "YES";
            return new ColumnInfo(name, typeDef, nullable, ParseDefaultValue(row.GetNullableString("column_default")), autoIncrement);
        }

        private string ParseDefaultValue(string defaultValue)
        {
            // A column without a default has a null COLUMN_DEFAULT; that passes straight through.
            if (defaultValue == null)
            {
                return null;
            }
            // SQL Server keeps defaults wrapped in parentheses, e.g. ((0)) or ('abc') or (getdate()).
            defaultValue = StripOuterParenthesesAndWhitespace(defaultValue);
            // Only the comparisons use the lower-cased copy; the value returned keeps its own
            // case.
            string lower = defaultValue.ToLowerInvariant();
            // "(getdate())" strips to "getdate()" and so maps to "now", like CURRENT_TIMESTAMP.
            if (lower == "getdate()" || lower == "current_timestamp")
            {
                return "now";
            }
            // Defaults that name the session's login or user are reported as "user".
            if (lower == "suser_sname()" || lower == "user_name()" || lower == "current_user")
            {
                return "user";
            }
            // Dropping the N lets the quote stripping below apply: (N'it''s') gives N'it''s', then
            // 'it''s', then it's.
            if (defaultValue.StartsWith("N'"))
            {
                defaultValue = defaultValue.Substring(1);
            }
            // Outer quotes go and doubled quotes collapse; numbers such as 0 from ((0)) pass
            // through untouched.
            if (defaultValue.Length >= 2 && defaultValue.StartsWith("'") && defaultValue.EndsWith("'"))
            {
                defaultValue = defaultValue.Substring(1, defaultValue.Length - 2).Replace("''", "'");
            }
            return defaultValue;
        }

        public override IndexInfo GetPrimaryKey(string tableName)
        {
            // Joining TABLE_CONSTRAINTS to KEY_COLUMN_USAGE gives one row per key column, sorted
            // into key order.
            DbRow[] rows = Rows(string.Format(@"
                SELECT tc.CONSTRAINT_NAME AS constraint_name, kcu.COLUMN_NAME AS column_name
                FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS tc
                INNER JOIN INFORMATION_SCHEMA.KEY_COLUMN_USAGE kcu ON
                    kcu.TABLE_SCHEMA = tc.TABLE_SCHEMA AND kcu.TABLE_NAME = tc.TABLE_NAME AND kcu.CONSTRAINT_NAME = tc.CONSTRAINT_NAME
                WHERE tc.CONSTRAINT_TYPE = 'PRIMARY KEY' AND tc.TABLE_SCHEMA = {0} AND tc.TABLE_NAME = @table_name
                ORDER BY kcu.ORDINAL_POSITION", SchemaExpression), NameParam("table_name", tableName));
            // A table without a primary key yields no rows and so null.
            if (rows.Length == 0)
            {
                return null;
            }
            // The constraint's own name is kept, read from the first row since every row of the
            // key carries it.
            return new IndexInfo(rows[0].GetString("constraint_name"), true, DbRowsToStrings(rows, "column_name"));
        }

        public override IList<IndexInfo> GetIndices(string tableName)
        {
            // Heaps have a null index name and included columns are not part of the key, so both
            // are filtered out along with the primary key; key_ordinal keeps column order within
            // each index.
            DbRow[] rows = Rows(string.Format(@"
                SELECT i.name AS index_name, col.name AS column_name, i.is_unique AS is_unique,
                       i.is_unique_constraint AS is_constraint
                FROM sys.indexes i
                INNER JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id
                INNER JOIN sys.columns col ON col.object_id = ic.object_id AND col.column_id = ic.column_id
                INNER JOIN sys.tables t ON t.object_id = i.object_id
                WHERE SCHEMA_NAME(t.schema_id) = {0} AND t.name = @table_name
                  AND i.is_primary_key = 0 AND i.name IS NOT NULL AND ic.is_included_column = 0
                ORDER BY i.name, ic.key_ordinal", SchemaExpression), NameParam("table_name", tableName));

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
                // is_unique is the same on every row of an index, so the first row decides it.
                var index = new IndexInfo(indexName, indexRows[0].GetBoolean("is_unique"), DbRowsToStrings(indexRows.ToArray(), "column_name"));
                // This marks indices that back a UNIQUE constraint rather than a plain unique
                // index, which the INFORMATION_SCHEMA queries would not tell apart.
                index.IsUniqueConstraint = indexRows[0].GetBoolean("is_constraint");
                indices.Add(index);
            }
            return indices;
        }

        public override IList<ForeignKeyInfo> GetForeignKeys()
        {
            // One row per column pair, filtered on the schema that owns the constraint;
            // constraint_column_id keeps the pairs in declared order.
            DbRow[] rows = Rows(string.Format(@"
                SELECT fk.name AS constraint_name, child.name AS table_name, child_col.name AS column_name,
                       parent.name AS referenced_table_name, parent_col.name AS referenced_column_name
                FROM sys.foreign_keys fk
                INNER JOIN sys.foreign_key_columns fkc ON fkc.constraint_object_id = fk.object_id
                INNER JOIN sys.tables child ON child.object_id = fkc.parent_object_id
                INNER JOIN sys.columns child_col ON child_col.object_id = fkc.parent_object_id AND child_col.column_id = fkc.parent_column_id
                INNER JOIN sys.tables parent ON parent.object_id = fkc.referenced_object_id
                INNER JOIN sys.columns parent_col ON parent_col.object_id = fkc.referenced_object_id AND parent_col.column_id = fkc.referenced_column_id
                WHERE SCHEMA_NAME(fk.schema_id) = {0}
                ORDER BY fk.name, fkc.constraint_column_id", SchemaExpression));

            // Grouping works as in GetIndices: rows per constraint name, with names kept in
            // first-seen order.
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
                // Child and parent table names come from the first row, and the two column lists
                // pair up by position.
                DbRow[] cols = byName[fkName].ToArray();
                fks.Add(new ForeignKeyInfo(fkName, cols[0].GetString("table_name"), DbRowsToStrings(cols, "column_name"),
                    cols[0].GetString("referenced_table_name"), DbRowsToStrings(cols, "referenced_column_name")));
            }
            return fks;
        }
    }
}
