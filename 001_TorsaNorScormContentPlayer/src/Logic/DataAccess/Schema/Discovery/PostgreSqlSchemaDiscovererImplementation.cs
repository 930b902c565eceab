/*
 * Reads table, column, key, index and foreign-key metadata from PostgreSQL's information_schema
 * views and pg_catalog tables. Every query is limited to one schema: the configured Schema, quoted
 * as a SQL literal, or current_schema() when none is set. Object names are bound as lowercased
 * VARCHAR parameters. Column rows pass through GetColumnFromDbRow, which maps the udt_name to a
 * TypeDefinition, using the caller's HintSchemas to choose among types that PostgreSQL stores the
 * same way. Multi-row results for indices and foreign keys are grouped by name before being turned
 * into IndexInfo and ForeignKeyInfo objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery
{
    public class PostgreSqlSchemaDiscovererImplementation : SchemaDiscovererImplementation
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(PostgreSqlSchemaDiscovererImplementation));

        public PostgreSqlSchemaDiscovererImplementation(DataHelperFactory factory) 
            : base(factory) {}

        /// <summary>
        /// Every name parameter passes through here, so a mixed-case name such as ScormRegistration
        /// is looked up as scormregistration.
        /// </summary>
        private static SPParam SchemaObjectParam(string type, string name)
        {
            // See note in PostgreSqlCanonicalizationPromotionHelper about case
            // sensitivity and identifier names
            return new SPParam(type, name.ToLowerInvariant(), SPParamType.VARCHAR);
        }

        /// <summary>
        /// An empty name throws ArgumentNullException, just as null does. The schema is spliced
        /// into the SQL text, while the table name goes in as a bound parameter.
        /// </summary>
        public override bool DoesTableExist(string tableName)
        {
            if(String.IsNullOrEmpty(tableName)) {
                throw new ArgumentNullException("tableName");
            }
            string sql = string.Format(@"
                SELECT
                    COUNT(*)
                FROM
                    information_schema.tables
                WHERE
                    table_schema = {0} AND
                    table_name = @table_name
            ", SchemaExpression);

            ArrayList parameters = new ArrayList();
            parameters.Add(SchemaObjectParam("table_name", tableName));

            int count = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnInt(sql, parameters);
            return count > 0;
        }

        /// <summary>
        /// Both names are lowercased, and both must be non-empty.
        /// </summary>
        public override bool DoesColumnExist(string tableName, string columnName)
        {
            if (String.IsNullOrEmpty(tableName)) {
                throw new ArgumentNullException("tableName");
            }

            if (String.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            string sql = string.Format(@"
                SELECT
                    COUNT(*)
                FROM
                    information_schema.columns
                WHERE
                    table_schema = {0} AND
                    table_name = @table_name AND
                    column_name = @column_name
            ", SchemaExpression);

            ArrayList parameters = new ArrayList();
            parameters.Add(SchemaObjectParam("table_name", tableName));
            parameters.Add(SchemaObjectParam("column_name", columnName));

            int count = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnInt(sql, parameters);
            return count > 0;
        }

        /// <summary>
        /// contype 'f' selects foreign-key constraints. The schema filter applies to the
        /// constraint's own namespace, not to the namespace of the table it belongs to.
        /// </summary>
        public override bool DoesForeignKeyExist(string fkName)
        {
            if(String.IsNullOrEmpty(fkName)) {
                throw new ArgumentNullException("fkName");
            }
            string sql = string.Format(@"
                SELECT
                    COUNT(*)
                FROM
                    pg_constraint cons
                INNER JOIN
                    pg_namespace ON
                        cons.connamespace = pg_namespace.oid
                WHERE
                    cons.contype = 'f' AND
                    cons.conname = @fk_name AND
                    pg_namespace.nspname = {0}
            ", SchemaExpression);

            ArrayList parameters = new ArrayList();
            parameters.Add(SchemaObjectParam("fk_name", fkName));

            int count = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnInt(sql, parameters);
            return count > 0;
        }

        // If our conn string specifies a schema, use that. Otherwise, use the
        // 'current_schema()' function to find the schema in use by the current
        // DB connection.
        private string SchemaExpression
        {
            get
            {
                // Single quotes inside the schema name are doubled, so a schema named a'b becomes
                // the literal 'a''b'.
                if(!String.IsNullOrEmpty(Schema)) {
                    return "'" + Schema.Replace("'", "''") + "'";
                }
                return "current_schema()";
            }
        }

        /// <summary>
        /// There is no table_type filter, so every row information_schema.tables lists for the
        /// schema is returned.
        /// </summary>
        public override IList<String> GetTableNames()
        {
            string sql = string.Format(@"
                SELECT
                    table_name
                FROM
                    information_schema.tables
                WHERE
                    table_schema = {0}
            ", SchemaExpression);

            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, new ArrayList());
            return DbRowsToStrings(rows, "table_name");
        }

        /// <summary>
        /// Returns an empty list when the table has no columns or does not exist. With no ORDER BY,
        /// the column order is whatever PostgreSQL returns.
        /// </summary>
        public override IList<ColumnInfo> GetColumns(string tableName, HintSchemas hints)
        {
            string sql = string.Format(@"
                SELECT
                    column_name,
                    column_default,
                    is_nullable,
                    udt_name,
                    character_maximum_length,
                    numeric_precision,
                    numeric_scale
                FROM
                    information_schema.columns
                WHERE
                    table_schema = {0} AND
                    table_name = @table_name
            ", SchemaExpression);

            ArrayList parameters = new ArrayList();
            parameters.Add(SchemaObjectParam("table_name", tableName));
            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parameters);

            IList<ColumnInfo> columns = new List<ColumnInfo>();

            foreach (DbRow row in rows)
            {
                ColumnInfo col = GetColumnFromDbRow(tableName, row, hints);
                columns.Add(col);
            }
            return columns;
        }

        /// <summary>
        /// Builds one ColumnInfo from an information_schema.columns row. The default expression is
        /// classified first because the timestamp mapping below depends on the parsed default.
        /// </summary>
        private ColumnInfo GetColumnFromDbRow(string tableName, DbRow row, HintSchemas hintSchemas)
        {
            string name = row.GetString("column_name");
            string defaultStr = row.GetNullableString("column_default");

            string defaultVal;
            bool autoIncrement;
            string sequenceName;
            // A column_default that starts with nextval is treated as an auto-increment column
            // backed by a sequence. For example, nextval('t_id_seq'::regclass) gives autoIncrement
            // true, sequence t_id_seq and no default value. Any other non-null default is parsed
            // into a plain value.
            if (defaultStr == null)
            {
                defaultVal = null;
                autoIncrement = false;
                sequenceName = String.Empty;
            }
            else if (defaultStr.StartsWith("nextval")) {
                defaultVal = null;
                autoIncrement = true;
                sequenceName = ParseSequenceName(defaultStr);
            }
            else
            {
                autoIncrement = false;
                sequenceName = String.Empty;
                defaultVal = ParseDefaultValue(defaultStr);
            }

            string pgTypeName = row.GetString("udt_name");

            // Hints narrow each PostgreSQL type to the logical type registered for this table and
            // column. GetFirstMatching returns null when no hint matches, which triggers the
            // fallback after ??.
            HintSchemas.TypeHints hints = hintSchemas.GetTypeHints(tableName, name);

            TypeDefinition typeDef;

            // udt_name holds PostgreSQL's internal type names, such as int4 for integer and bpchar
            // for char(n).
            switch(pgTypeName.ToLowerInvariant()) {
                case "bytea":
                    typeDef = hints.GetFirstMatching(new[] {SPParamType.BINARY, SPParamType.BLOB}) ??
                              new TypeDefinition(SPParamType.BLOB);
                    break;

                // A fixed-length char column keeps its declared length, with no hint involved.
                case "bpchar":
                    int charMaxLength = row.GetInt("character_maximum_length");
                    typeDef = new TypeDefinition(SPParamType.CHAR, charMaxLength);
                    break;

                case "int2":
                    typeDef = hints.GetFirstMatching(new[] { SPParamType.BYTE, SPParamType.SHORT }) ??
                              new TypeDefinition(SPParamType.SHORT);
                    break;

                // Several logical types can live in an int4 column; the hint picks which one, and
                // INT is used when none matches.
                case "int4":
                    typeDef = hints.GetFirstMatching(new[] { SPParamType.BIT, SPParamType.MEDIUM, SPParamType.ENUM, SPParamType.INT }) ??
                              new TypeDefinition(SPParamType.INT);
                    break;

                case "int8":
                    typeDef = new TypeDefinition(SPParamType.BIGINT);
                    break;

                // The code treats int.MinValue as "no value" from GetNullableInt. A numeric column
                // declared without precision or scale becomes (10, 0).
                case "numeric":
                    int precision = row.GetNullableInt("numeric_precision");
                    int scale = row.GetNullableInt("numeric_scale");
                    typeDef = new TypeDefinition(precision == int.MinValue ? 10 : precision,
                                                 scale == int.MinValue ? 0 : scale);
                    break;

                case "text":
                    typeDef = hints.GetFirstMatching(new[] { SPParamType.TEXT, SPParamType.NTEXT }) ??
                              new TypeDefinition(SPParamType.NTEXT);
                    break;

                case "timestamp":
                    // The hint lookup is only used to test for TIMESTAMP. The result is TIMESTAMP
                    // when the hint is TIMESTAMP or the default parsed to now, and DATETIME
                    // otherwise.
                    typeDef = hints.GetFirstMatching(new[] {SPParamType.TIMESTAMP, SPParamType.DATETIME});
                    typeDef = new TypeDefinition((typeDef != null && typeDef.ParamType == SPParamType.TIMESTAMP) ||
                                                 defaultVal == "now"
                                                     ? SPParamType.TIMESTAMP
                                                     : SPParamType.DATETIME);
                    break;

                case "varchar":
                    int varMaxLength = row.GetInt("character_maximum_length");
                    TypeDefinition varHint = hints.GetFirstMatching(new[]
                    {
                        SPParamType.VARCHAR, 
                        SPParamType.NVARCHAR,
                        SPParamType.GUID
                    });
                    // GUID is chosen only for a GUID hint on a column of length 36. A GUID hint
                    // on, say, varchar(40) yields VARCHAR(40), so the real length is kept.
                    if (varHint != null && 
                        varHint.ParamType == SPParamType.GUID && 
                        varMaxLength == 36)
                    {
                        typeDef = new TypeDefinition(SPParamType.GUID);
                    }
                    else
                    {
                        typeDef = new TypeDefinition(varHint == null || varHint.ParamType == SPParamType.GUID
                            ? SPParamType.VARCHAR
                            : varHint.ParamType, varMaxLength);
                    }
                    break;

                default:
                    // An unknown type is kept under its PostgreSQL name rather than rejected.
                    Logger.WarningFormat("Encountered unrecognized column type {0}", pgTypeName);
                    typeDef = new TypeDefinition(pgTypeName);
                    break;
            }

            // information_schema reports nullability as the text YES or NO.
            bool nullable = row.GetString("is_nullable").ToUpperInvariant() == "YES";

            var columnInfo = new ColumnInfo(name, typeDef, nullable, defaultVal, autoIncrement);

            // The sequence name is attached only to auto-increment columns; other columns keep
            // ColumnInfo's own default.
            if(columnInfo.AutoIncrement)
            {
                columnInfo.SequenceName = sequenceName;
            }

            return columnInfo;
        }

        /// <summary>
        /// Turns a PostgreSQL default expression into a plain value. Only the text before the first
        /// :: cast survives. For example, 'it''s'::text becomes 'it''s', and the literal step gives
        /// it's. now() maps to now, and each current_user form maps to user.
        /// </summary>
        private string ParseDefaultValue(string defaultValue)
        {
            // Fix the default <some value>::<type> stuff
            defaultValue = defaultValue.Split(new [] {"::"}, StringSplitOptions.None)[0];
            // Remove all outside parentheses with stuff only in them
            defaultValue = StripOuterParenthesesAndWhitespace(defaultValue);
            
            if(defaultValue == "now()" || defaultValue == "\"now\"()") {
                return "now";
            }
            if(String.Equals(defaultValue, "current_user()", StringComparison.OrdinalIgnoreCase) ||
               defaultValue == "\"current_user\"()" || 
               String.Equals(defaultValue, "current_user", StringComparison.OrdinalIgnoreCase))
            {
                return "user";
            }
            // Removes only one more layer of parentheses left after the outer stripping.
            if(defaultValue.StartsWith("(") && defaultValue.EndsWith(")")) {
                // Strip instances where parentheses are added around constants (PG just does this sometime)
                defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);
            }
            // Drops the enclosing quotes and turns doubled single quotes back into single ones.
            if(defaultValue.StartsWith("'") && defaultValue.EndsWith("'")) {
                // It's a literal of some kind.
                defaultValue = defaultValue.Substring(1, defaultValue.Length - 2).Replace("''", "'");
            }
            
            return defaultValue;
        }

        /// <summary>
        /// Takes the first single-quoted run, matched lazily, and trims its quotes.
        /// nextval('t_id_seq'::regclass) gives t_id_seq. With no quote in the text, the match is
        /// empty and so is the result.
        /// </summary>
        private string ParseSequenceName(string defaultValue)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("'.*?'");
            System.Text.RegularExpressions.Match m = regex.Match(defaultValue);
            string sequenceName =
                m.Value.TrimStart(new[]
                {
                    '\''
                });
            return sequenceName.TrimEnd(new[]
            {
                '\''
            });
        }

        /// <summary>
        /// Returns null when the table has no primary key. Rows are ordered by ordinal_position, so
        /// the column list follows key order. The constraint name is the same on every row, so it
        /// is read from the first.
        /// </summary>
        public override IndexInfo GetPrimaryKey(string tableName)
        {
            string sql = string.Format(@"
                SELECT
                    tc.constraint_name, kcu.column_name
                FROM
                    information_schema.table_constraints tc
                INNER JOIN information_schema.key_column_usage kcu ON
                    kcu.table_schema = tc.table_schema AND
                    kcu.table_name = tc.table_name AND
                    kcu.constraint_name = tc.constraint_name
                WHERE
                    tc.constraint_type = 'PRIMARY KEY' AND
                    tc.table_schema = {0} AND
                    tc.table_name = @table_name
                ORDER BY
                    kcu.ordinal_position
            ", SchemaExpression);

            ArrayList parameters = new ArrayList();
            parameters.Add(SchemaObjectParam("table_name", tableName));
            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parameters);
            if (rows.Length == 0)
            {
                return null;
            }

            IList<string> colNames = DbRowsToStrings(rows, "column_name");
            return new IndexInfo(rows[0].GetString("constraint_name"), true, colNames);
        }

        /// <summary>
        /// Returns one IndexInfo per non-primary index. The query yields one row per indexed
        /// column, ordered by index name and then column number. is_constraint is true when a
        /// unique constraint (contype 'u') is backed by the index.
        /// </summary>
        public override IList<IndexInfo> GetIndices(string tableName)
        {
            // The fact that this is so complicated is just a major hassle of the postgres
            // model for having indices being 'relations'; data about indices is not self-contained.
            // There are multiple 'relations' involved here -- the 'pg_class' relation stores
            // both table and index names, for example. Getting the index information is
            // two inner joins worth of complexity.
            string sql = string.Format(@"
                SELECT
                    index_relation.relname as index_name,
                    index_column.attname as column_name,
                    index_info.indisunique as is_unique,
                    EXISTS (
                        SELECT * FROM pg_constraint
                        WHERE contype = 'u'
                          AND conindid = index_relation.oid
                    ) as is_constraint
                FROM

                    -- pg_class stores 'relations', that is, anything that has columns,
                    -- including indices.
                    pg_class index_relation

                INNER JOIN

                    -- pg_index is a 'subclass' of pg_class that stores information
                    -- specific to indices
                    pg_index index_info
                        ON
                            index_info.indexrelid = index_relation.oid

                INNER JOIN

                    -- Self-join on pg_class, this time to get information about the
                    -- the table this index is for.
                    pg_class table_relation
                        ON
                            table_relation.oid = index_info.indrelid

                INNER JOIN

                    -- pg_attribute stores information about columns of relations
                    pg_attribute index_column
                        ON
                            index_column.attrelid = index_relation.oid

                INNER JOIN

                    -- pg_namespace lets us filter by schema
                    pg_namespace
                        ON
                            pg_namespace.oid = table_relation.relnamespace

                WHERE

                    -- Filter by schema and table name
                    pg_namespace.nspname = {0} AND
                    table_relation.relname = @table_name AND

                    -- Filters out primary keys
                    index_info.indisprimary IS FALSE
                ORDER BY
                    index_relation.relname,
                    index_column.attnum
            ", SchemaExpression);

            ArrayList parameters = new ArrayList();
            parameters.Add(SchemaObjectParam("table_name", tableName));
            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parameters);
            // A table with no secondary indices, or no table at all, yields an empty list rather
            // than null.
            if (rows.Length == 0)
            {
                return new List<IndexInfo>();
            }

            // Groups rows by index name. Appending keeps the query order, so each index's column
            // list stays in attnum order.
            IDictionary<string, IList<DbRow>> indexNameToRowsMap = new Dictionary<string, IList<DbRow>>();
            foreach (DbRow row in rows)
            {
                string indexName = row.GetString("index_name");
                if (!indexNameToRowsMap.ContainsKey(indexName))
                {
                    indexNameToRowsMap.Add(indexName, new List<DbRow>());
                }
                indexNameToRowsMap[indexName].Add(row);
            }

            IList<IndexInfo> indices = new List<IndexInfo>();
            foreach (string indexName in indexNameToRowsMap.Keys)
            {
                IList<DbRow> rowsForIndex = indexNameToRowsMap[indexName];
                // is_unique and is_constraint describe the whole index and repeat on each of its
                // rows, so the first row is enough.
                bool unique = rowsForIndex[0].GetBoolean("is_unique");

                IList<string> columns = DbRowsToStrings(ListToArray(rowsForIndex), "column_name");
                IndexInfo index = new IndexInfo(indexName, unique, columns);
                index.IsUniqueConstraint = rowsForIndex[0].GetBoolean("is_constraint");
                indices.Add(index);
            }
            return indices;
        }

        /// <summary>
        /// Lists every foreign key whose constraint namespace is the target schema. The subquery
        /// unnests conkey and confkey in parallel, pairing child and parent columns by position,
        /// while generate_subscripts supplies that position for ordering. For example, a key from
        /// (a, b) to (x, y) gives rows a→x and b→y.
        /// </summary>
        public override IList<ForeignKeyInfo> GetForeignKeys()
        {
            string sql = string.Format(@"
                SELECT
                    fkinfo.foreign_key_name,
                    child.relname as child_name,
                    parent.relname as parent_name,
                    child_columns.attname as child_column_name,
                    parent_columns.attname as parent_column_name
                FROM (
                    SELECT
                        conname as foreign_key_name,
                        unnest(conkey) as child_ordinal_position,
                        unnest(confkey) as parent_ordinal_position,
                        generate_subscripts(conkey, 1) as fk_ordinal_position,
                        conrelid as child_table_oid,
                        confrelid as parent_table_oid,
                        connamespace as fk_namespace_oid
                    FROM
                        pg_constraint
                    WHERE
                        contype = 'f'
                ) fkinfo
                INNER JOIN pg_class child ON
                    fkinfo.child_table_oid = child.oid
                INNER JOIN pg_class parent ON
                    fkinfo.parent_table_oid = parent.oid
                INNER JOIN pg_attribute child_columns ON
                    child.oid = child_columns.attrelid AND
                    fkinfo.child_ordinal_position = child_columns.attnum
                INNER JOIN pg_attribute parent_columns ON
                    parent.oid = parent_columns.attrelid AND
                    fkinfo.parent_ordinal_position = parent_columns.attnum
                INNER JOIN pg_namespace ON
                    fkinfo.fk_namespace_oid = pg_namespace.oid
                WHERE
                    pg_namespace.nspname = {0}
                ORDER BY
                    foreign_key_name,
                    fkinfo.fk_ordinal_position
            ", SchemaExpression);

            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, new ArrayList());
            // Groups rows per constraint in query order, so fromCols and toCols stay aligned
            // position by position.
            IDictionary<string, IList<DbRow>> fkToColsMap = new Dictionary<string, IList<DbRow>>();
            foreach (DbRow row in rows)
            {
                string fkName = row.GetString("foreign_key_name");
                if (!fkToColsMap.ContainsKey(fkName))
                {
                    fkToColsMap.Add(fkName, new List<DbRow>());
                }
                fkToColsMap[fkName].Add(row);
            }

            IList<ForeignKeyInfo> fks = new List<ForeignKeyInfo>();
            foreach (string fkName in fkToColsMap.Keys)
            {
                IList<DbRow> cols = fkToColsMap[fkName];
                // Child and parent table names are the same on every row of one constraint, so the
                // first row supplies them.
                string fromTable = cols[0].GetString("child_name");
                string toTable = cols[0].GetString("parent_name");

                IList<string> fromCols = DbRowsToStrings(ListToArray(cols), "child_column_name");
                IList<string> toCols = DbRowsToStrings(ListToArray(cols), "parent_column_name");

                fks.Add(new ForeignKeyInfo(fkName, fromTable, fromCols, toTable, toCols));
            }

            return fks;
        }

        /// <summary>
        /// Copies the grouped rows into an array, the form DbRowsToStrings is called with here,
        /// keeping the list order.
        /// </summary>
        private static DbRow[] ListToArray(IList<DbRow> rows)
        {
            DbRow[] array = new DbRow[rows.Count];
            int i = 0;
            foreach (DbRow row in rows)
            {
                array[i++] = row;
            }
            return array;
        }
    }
}
