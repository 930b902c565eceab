/*
 * Answers schema questions about an Oracle database by querying the ALL_* data dictionary views
 * and turning the rows into ColumnInfo, IndexInfo and ForeignKeyInfo objects. Every query is
 * limited to one owner through SchemaExpression, which yields either USER or a quoted upper-case
 * schema name. Every object name is bound as an upper-cased VARCHAR parameter through
 * SchemaObjectParam. Each query gets a fresh data helper from DataHelperFactory, and the class
 * keeps no instance state between calls. GetColumns reads the table's trigger text first so that
 * GetColumnFromDbRow can detect sequence-fed columns while it maps Oracle types onto SPParamType,
 * with hints settling the ambiguous cases.
 */
#region using

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery
{
    public class OracleSchemaDiscovererImplemenation : SchemaDiscovererImplementation
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (OracleSchemaDiscovererImplemenation));

        public OracleSchemaDiscovererImplemenation(DataHelperFactory factory) : base(factory)
        {
        }

        /// <summary>
        /// Builds a VARCHAR bind parameter whose value is upper-cased, because Oracle stores
        /// unquoted identifiers in upper case in its dictionary views; a caller passing
        /// "course_item" therefore matches TABLE_NAME 'COURSE_ITEM'. A null name throws
        /// NullReferenceException at ToUpperInvariant.
        /// </summary>
        private static SPParam SchemaObjectParam(string type, string name)
        {
            return new SPParam(type, name.ToUpperInvariant(), SPParamType.VARCHAR);
        }

        public override bool DoesTableExist(string tableName)
        {
            // An empty name is rejected with the same ArgumentNullException as null, so callers
            // cannot tell the two apart from the exception type.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }

            string sql = string.Format(@"
                SELECT
                    COUNT(*)
                FROM
                    ALL_TABLES
                WHERE
                    OWNER = {0} AND
                    TABLE_NAME = @table_name
            ", SchemaExpression);

            ArrayList parms = new ArrayList();
            parms.Add(SchemaObjectParam("table_name", tableName));
            // COUNT(*) gives zero or a positive count, so any count above zero means the table
            // exists for the chosen owner.
            return DataHelperFactory.CreateDataHelper().ExecuteSQLReturnInt(sql, parms) > 0;
        }

        public override bool DoesColumnExist(string tableName, string columnName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException("columnName");
            }

            string sql = string.Format(@"
                SELECT
                    COUNT(*)
                FROM
                    ALL_TAB_COLS
                WHERE
                    OWNER = {0} AND
                    TABLE_NAME = @table_name AND
                    COLUMN_NAME = @column_name
            ", SchemaExpression);

            ArrayList parms = new ArrayList();
            parms.Add(SchemaObjectParam("table_name", tableName));
            parms.Add(SchemaObjectParam("column_name", columnName));
            // Both names are upper-cased before binding, so a column created under a quoted
            // mixed-case name does not match.
            return DataHelperFactory.CreateDataHelper().ExecuteSQLReturnInt(sql, parms) > 0;
        }

        public override bool DoesForeignKeyExist(string fkName)
        {
            if (string.IsNullOrEmpty(fkName))
            {
                throw new ArgumentNullException("fkName");
            }

            // CONSTRAINT_TYPE 'R' limits the match to referential constraints, so a primary key or
            // unique constraint with the given name reports false.
            string sql = string.Format(@"
                SELECT
                  COUNT(*)
                FROM
                  ALL_CONSTRAINTS
                WHERE
                  OWNER = {0} AND
                  CONSTRAINT_TYPE = 'R' AND
                  CONSTRAINT_NAME = @fk_name
            ", SchemaExpression);
            ArrayList parms = new ArrayList();
            parms.Add(SchemaObjectParam("fk_name", fkName));
            return DataHelperFactory.CreateDataHelper().ExecuteSQLReturnInt(sql, parms) > 0;
        }

        /// <summary>
        /// Produces the SQL text placed into each query's OWNER comparison. When SchemaPrefix is
        /// empty this is the USER function, meaning the connected account; otherwise it is the
        /// upper-cased Schema as a quoted literal. The text is spliced in with string.Format rather
        /// than bound, so every query relies on QuoteString for its escaping.
        /// </summary>
        private string SchemaExpression
        {
            get
            {
                if (string.IsNullOrEmpty(SchemaPrefix))
                {
                    return "USER";}
                return QuoteString(Schema.ToUpperInvariant());
            }
        }

        public override IList<string> GetTableNames()
        {
            string sql = string.Format(@"
                SELECT
                    TABLE_NAME
                FROM
                    ALL_TABLES
                WHERE
                    OWNER = {0}
            ", SchemaExpression);

            // No bind parameters are needed because the owner is already inlined, and an empty
            // ArrayList is passed instead of null.
            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, new ArrayList());

            return DbRowsToStrings(rows, "TABLE_NAME");
        }

        public override IList<ColumnInfo> GetColumns(string tableName, HintSchemas hints)
        {
            // Trigger bodies are read before the columns so each column can later be checked for a
            // :NEW assignment that marks it as sequence-fed.
            string sql = string.Format(@"
                SELECT
                  TRIGGER_BODY
                FROM
                  ALL_TRIGGERS
                WHERE
                  OWNER = {0} AND
                  TABLE_NAME = @table_name
            ", SchemaExpression);
            ArrayList parms = new ArrayList();
            parms.Add(SchemaObjectParam("table_name", tableName));
            DbRow[] triggerRows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parms);
            // Only the first trigger row returned is examined. A table with no triggers yields
            // null, which leaves AutoIncrement false for every column.
            string triggerText = (triggerRows.Length > 0) ? triggerRows[0].GetString("TRIGGER_BODY") : null;

            sql = string.Format(@"
                SELECT
                  COLUMN_NAME,
                  DATA_TYPE,
                  DATA_LENGTH,
                  DATA_PRECISION,
                  DATA_SCALE,
                  CHAR_LENGTH,
                  NULLABLE,
                  DATA_DEFAULT
                FROM
                  ALL_TAB_COLUMNS
                WHERE
                  OWNER = {0} AND
                  TABLE_NAME = @table_name
            ", SchemaExpression);
            ArrayList parms2 = new ArrayList();
            parms2.Add(SchemaObjectParam("table_name", tableName));
            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parms2);
            IList<ColumnInfo> columns = new List<ColumnInfo>();
            // One ColumnInfo is built per row; the query has no ORDER BY, so the column order is
            // whatever Oracle returns.
            foreach (DbRow row in rows)
            {
                columns.Add(GetColumnFromDbRow(tableName, row, triggerText, hints));
            }
            return columns;
        }

        /// <summary>
        /// Maps one ALL_TAB_COLUMNS row to a ColumnInfo. It first normalises the default, then
        /// picks a TypeDefinition from DATA_TYPE with help from the column's type hints, then scans
        /// the trigger text to set AutoIncrement and SequenceName.
        /// </summary>
        private ColumnInfo GetColumnFromDbRow(string tableName, DbRow row, string triggerText, HintSchemas hintSchemas)
        {
            // COLUMN_NAME,
            // DATA_TYPE,
            // DATA_LENGTH,
            // DATA_PRECISION,
            // DATA_SCALE,
            // NULLABLE,
            // DATA_DEFAULT
            string columnName = row.GetString("COLUMN_NAME");
            string defaultValue = row.GetNullableString("DATA_DEFAULT");
            // The default is parsed before the type switch because the DATE case reads the
            // normalised value: a DATA_DEFAULT of sysdate becomes "now" and forces TIMESTAMP.
            if (defaultValue != null) defaultValue = ParseDefaultValue(defaultValue);

            string oracleType = row.GetString("DATA_TYPE");
            TypeDefinition columnType;
            HintSchemas.TypeHints typeHints = hintSchemas.GetTypeHints(tableName, columnName);
            switch (oracleType.ToUpperInvariant()) {
                case "NUMBER":
                    // A NUMBER with a precision keeps it, and a missing scale is read as 0, so
                    // NUMBER(10,2) gives (10,2) and NUMBER(10) gives (10,0). A scale without a
                    // precision, as in NUMBER(*,2), takes Oracle's maximum precision of 38, giving
                    // (38,2). A plain NUMBER has neither, so its integer width comes from the
                    // first matching hint from BIT to BIGINT, falling back to INT.
                    if (!row.IsNull("DATA_PRECISION")) {
                        columnType = new TypeDefinition(row.GetInt("DATA_PRECISION"), row.IsNull("DATA_SCALE") ? 0 : row.GetInt("DATA_SCALE"));
                    } else if (!row.IsNull("DATA_SCALE")) {
                        columnType = new TypeDefinition(38, row.GetInt("DATA_SCALE"));
                    } else {
                        columnType = typeHints.GetFirstMatching(SPParamType.BIT, SPParamType.BYTE, SPParamType.SHORT, SPParamType.MEDIUM, SPParamType.INT, SPParamType.BIGINT) ?? new TypeDefinition(SPParamType.INT);
                    }
                    break;
                case "BLOB":
                    columnType = new TypeDefinition(SPParamType.BLOB);
                    break;
                case "CHAR":
                    columnType = new TypeDefinition(SPParamType.CHAR, row.GetInt("CHAR_LENGTH"));
                    break;
                case "CLOB":
                    columnType = new TypeDefinition(SPParamType.TEXT);
                    break;
                // Oracle DATE holds both date and time, so it maps to DATETIME unless a TIMESTAMP
                // hint is present or the default was sysdate (normalised to "now"); for example, a
                // DATETIME hint with no default yields DATETIME.
                case "DATE": {
                    TypeDefinition hintedType = typeHints.GetFirstMatching(SPParamType.TIMESTAMP, SPParamType.DATETIME);
                    columnType = new TypeDefinition(((hintedType != null && hintedType.ParamType == SPParamType.TIMESTAMP) || defaultValue == "now") ? SPParamType.TIMESTAMP : SPParamType.DATETIME);
                    break;
                }
                case "DECIMAL":
                    columnType = new TypeDefinition(row.GetInt("DATA_PRECISION"), row.GetInt("DATA_SCALE"));
                    break;
                case "NCLOB":
                    columnType = new TypeDefinition(SPParamType.NTEXT);
                    break;
                case "NVARCHAR2":
                    columnType = new TypeDefinition(SPParamType.NVARCHAR, row.GetInt("CHAR_LENGTH"));
                    break;
                case "RAW":
                    // RAW length is a byte count, so DATA_LENGTH is used here instead of
                    // CHAR_LENGTH.
                    columnType = new TypeDefinition(SPParamType.BINARY, row.GetInt("DATA_LENGTH"));
                    break;
                case "VARCHAR2":
                    // A 36 character column is treated as a GUID only when the hints say it is one.
                    int charLen = row.GetInt("CHAR_LENGTH");
                    TypeDefinition vc2Hint = typeHints.GetFirstMatching(SPParamType.VARCHAR, SPParamType.GUID);
                    // Example: a VARCHAR2(36) with a VARCHAR hint or no hint stays VARCHAR(36),
                    // and a GUID hint on a VARCHAR2(40) still gives VARCHAR(40).
                    columnType = ((vc2Hint != null && vc2Hint.ParamType == SPParamType.GUID && charLen == 36) ?
                        new TypeDefinition(SPParamType.GUID) :
                        new TypeDefinition(SPParamType.VARCHAR, charLen));
                    break;
                // An unrecognised type is kept under its Oracle name rather than rejected, so
                // discovery carries on after logging a warning.
                default:
                    Logger.WarningFormat("Encountered unrecognized column type {0}", oracleType);
                    columnType = new TypeDefinition(oracleType);
                    break;
            }
            // Oracle reports NULLABLE as 'Y' or 'N', and anything other than 'Y' is treated as NOT
            // NULL.
            bool nullable = (row.GetString("NULLABLE") == "Y");
            ColumnInfo toReturn = new ColumnInfo(columnName, columnType, nullable, defaultValue, false);
            // A column counts as auto-increment when the upper-cased trigger text contains :NEW.
            // followed by its name, with an optional double quote in between. The \b keeps column
            // ID from matching :NEW.IDX, so a trigger containing ':new.id := ...' marks ID but not
            // IDX.
            toReturn.AutoIncrement = (triggerText != null) &&
                                     new Regex(":NEW.\\\"?" + columnName.ToUpperInvariant() + "\\b").IsMatch(triggerText.ToUpperInvariant());
            if (toReturn.AutoIncrement) {
                // The sequence name is group 2 of the first SELECT ... NEXTVAL found in the
                // trigger, matched case-insensitively against the original text; for 'SELECT
                // app.seq_item.NEXTVAL INTO' it yields seq_item. When nothing matches,
                // Groups[2].Value is an empty string.
                toReturn.SequenceName = new Regex("SELECT\\s+(\\w+.)?\"?(\\w+)\"?\\.NEXTVAL", RegexOptions.IgnoreCase).Match(triggerText).Groups[2].Value;
            }
            return toReturn;
        }

        /// <summary>
        /// Normalises the raw DATA_DEFAULT text after StripOuterParenthesesAndWhitespace and Trim.
        /// NULL becomes a real null and SYSDATE becomes the token "now". A value wrapped in single
        /// quotes loses them and has its doubled quotes collapsed, so 'it''s' becomes it's. Numeric
        /// defaults such as 0 pass through unchanged.
        /// </summary>
        private string ParseDefaultValue(string defaultValue)
        {
            defaultValue = StripOuterParenthesesAndWhitespace(defaultValue);
            defaultValue = defaultValue.Trim();
            // A literal NULL default is reported as no default at all, which matches the path in
            // GetColumnFromDbRow where DATA_DEFAULT itself is null.
            if (string.Equals(defaultValue, "null", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            if (string.Equals(defaultValue, "sysdate", StringComparison.OrdinalIgnoreCase))
            {
                defaultValue = "now";
            }
            else if (string.Equals(defaultValue, "user", StringComparison.OrdinalIgnoreCase))
            {
                defaultValue = "user";
            }
            else if (defaultValue.StartsWith("'") && defaultValue.EndsWith("'"))
            {
                defaultValue = defaultValue.Substring(1, defaultValue.Length - 2);
                defaultValue = defaultValue.Replace("''", "'");
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns null when the table has no primary key constraint. Rows arrive in POSITION
        /// order, so a composite key (A, B) keeps A first. The constraint name is read from the
        /// first row because an Oracle table has at most one primary key, so every row carries the
        /// same name.
        /// </summary>
        public override IndexInfo GetPrimaryKey(string tableName)
        {
            string sql = string.Format(@"
                SELECT
                  cons.CONSTRAINT_NAME,
                  cols.COLUMN_NAME
                FROM
                  ALL_CONSTRAINTS cons
                INNER JOIN ALL_CONS_COLUMNS cols ON
                  cons.OWNER = cols.OWNER AND
                  cons.CONSTRAINT_NAME = cols.CONSTRAINT_NAME
                WHERE
                  cons.CONSTRAINT_TYPE = 'P' AND
                  cons.OWNER = {0} AND
                  cons.TABLE_NAME = @table_name
                ORDER BY
                  cols.POSITION
            ", SchemaExpression);
            ArrayList parms = new ArrayList();
            parms.Add(SchemaObjectParam("table_name", tableName));

            DbRow[] rows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parms);
            if (rows.Length == 0) return null;

            IList<string> cols = DbRowsToStrings(rows, "COLUMN_NAME");
            string constraintName = rows[0].GetString("CONSTRAINT_NAME");
            return new IndexInfo(constraintName, true, cols);
        }

        /// <summary>
        /// Lists the table's indices other than primary-key ones, then runs one follow-up query per
        /// index to fetch its columns in COLUMN_POSITION order, so the number of round trips grows
        /// with the number of indices.
        /// </summary>
        public override IList<IndexInfo> GetIndices(string tableName)
        {
            string indexSql = string.Format(@"
                SELECT
                    ALL_INDEXES.INDEX_NAME,
                    ALL_INDEXES.UNIQUENESS,
                    DECODE(ALL_CONSTRAINTS.CONSTRAINT_TYPE, 'U', 1, 0) AS IS_CONSTRAINT
                FROM
                    ALL_INDEXES

                -- Our join on ALL_CONSTRAINTS has two purposes: reporting which indices are
                -- supporting unique constraints, and filtering out indices that are supporting
                -- primary keys. An EXISTS expression would have sufficed for either, but there
                -- is no sense in having two EXISTS clauses targeting the same table.
                LEFT OUTER JOIN
                    ALL_CONSTRAINTS
                        ON
                            ALL_INDEXES.OWNER = ALL_CONSTRAINTS.OWNER AND
                            ALL_INDEXES.TABLE_NAME = ALL_CONSTRAINTS.TABLE_NAME AND
                            ALL_INDEXES.INDEX_NAME = ALL_CONSTRAINTS.INDEX_NAME
                WHERE
                    ALL_INDEXES.OWNER = {0} AND
                    ALL_INDEXES.TABLE_NAME = @table_name AND
                    -- We need to do a null check because NULL != 'P' evaluates to UNKNOWN on Oracle
                    (
                        ALL_CONSTRAINTS.CONSTRAINT_NAME IS NULL OR
                        ALL_CONSTRAINTS.CONSTRAINT_TYPE != 'P'
                    )
            ", SchemaExpression);
            ArrayList parms = new ArrayList();
            parms.Add(SchemaObjectParam("table_name", tableName));
            DbRow[] indexRows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(indexSql, parms);
            IList<IndexInfo> indices = new List<IndexInfo>();
            foreach (DbRow indexRow in indexRows)
            {
                string indexName = indexRow.GetString("INDEX_NAME");
                string columnSql = string.Format(@"
                    SELECT
                      COLUMN_NAME
                    FROM
                      ALL_IND_COLUMNS
                    WHERE
                      INDEX_OWNER = {0} AND
                      TABLE_NAME = @table_name AND
                      INDEX_NAME = @index_name
                    ORDER BY
                      COLUMN_POSITION
                ", SchemaExpression);
                ArrayList parms2 = new ArrayList();
                parms2.Add(SchemaObjectParam("table_name", tableName));
                parms2.Add(SchemaObjectParam("index_name", indexName));
                DbRow[] columnRows = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(columnSql, parms2);
                IList<string> cols = DbRowsToStrings(columnRows, "COLUMN_NAME");
                // UNIQUENESS holds 'UNIQUE' or 'NONUNIQUE', and the DECODE sets IS_CONSTRAINT to 1
                // only when the joined constraint is a unique constraint.
                bool unique = (indexRow.GetString("UNIQUENESS") == "UNIQUE");
                IndexInfo toAdd = new IndexInfo(indexName, unique, cols);
                toAdd.IsUniqueConstraint = indexRow.GetBoolean("IS_CONSTRAINT");
                indices.Add(toAdd);
            }
            return indices;
        }



        /// <summary>
        /// Collects every foreign key owned by the schema, not just one table's. The header query
        /// pairs each 'R' constraint with the constraint it references to find the parent table,
        /// and then one query per key fetches the column pairs.
        /// </summary>
        public override IList<ForeignKeyInfo> GetForeignKeys()
        {
            string sql = string.Format(@"
                SELECT
                  fk.TABLE_NAME AS CHILD_TABLE,
                  parents.TABLE_NAME AS PARENT_TABLE,
                  fk.CONSTRAINT_NAME,
                  fk.R_CONSTRAINT_NAME
                FROM
                  ALL_CONSTRAINTS fk
                INNER JOIN ALL_CONSTRAINTS parents ON
                  fk.OWNER = parents.OWNER AND
                  fk.R_CONSTRAINT_NAME = parents.CONSTRAINT_NAME
                WHERE
                  fk.OWNER = {0} AND
                  fk.CONSTRAINT_TYPE = 'R'
            ", SchemaExpression);

            DbRow[] headers = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, new ArrayList());

            IList<ForeignKeyInfo> fks = new List<ForeignKeyInfo>();
            foreach (DbRow header in headers)
            {
                string childConstraintName = header.GetString("CONSTRAINT_NAME");
                string parentConstraintName = header.GetString("R_CONSTRAINT_NAME");
                string parentTable = header.GetString("PARENT_TABLE");
                string childTable = header.GetString("CHILD_TABLE");

                // Columns are matched by POSITION between the child constraint and the referenced
                // constraint and ordered by that position, so childColumns[i] pairs with
                // parentColumns[i]; for a key (ORDER_ID, LINE) referencing (ID, LINE_NO), the two
                // lists line up index for index.
                sql = string.Format(@"
                    SELECT
                      child_table.COLUMN_NAME as CHILD_COLUMN,
                      parent_table.COLUMN_NAME as PARENT_COLUMN
                    FROM
                      ALL_CONS_COLUMNS child_table
                    INNER JOIN ALL_CONS_COLUMNS parent_table ON
                      child_table.OWNER = parent_table.OWNER AND
                      child_table.POSITION = parent_table.POSITION
                    WHERE
                      child_table.OWNER = {0} AND
                      child_table.CONSTRAINT_NAME = @child_constraint_name AND
                      parent_table.CONSTRAINT_NAME = @parent_constraint_name
                    ORDER BY
                      child_table.POSITION
                ", SchemaExpression);
                ArrayList parms = new ArrayList();
                parms.Add(SchemaObjectParam("child_constraint_name", childConstraintName));
                parms.Add(SchemaObjectParam("parent_constraint_name", parentConstraintName));
                DbRow[] pairs = DataHelperFactory.CreateDataHelper().ExecuteSQLReturnDbRows(sql, parms);
                IList<string> parentColumns = DbRowsToStrings(pairs, "PARENT_COLUMN");
                IList<string> childColumns = DbRowsToStrings(pairs, "CHILD_COLUMN");
                fks.Add(new ForeignKeyInfo(childConstraintName, childTable, childColumns, parentTable, parentColumns));
            }
            return fks;
        }
    }
}
