/*
 * Produces PostgreSQL DDL text by overriding the hooks of AbstractDdlGenerator: identifier
 * quoting, table renames, index creation, column type mapping and nullability changes.
 * Auto-increment is expressed through SERIAL and BIGSERIAL column types, so no trigger or sequence
 * statements are added around table changes. Quoted identifiers are lowercased, which matches the
 * folded form PostgreSQL gives unquoted names.
 */
using System.Text;
namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification {
    /// <summary>
    /// PostgreSqlDdlGenerator takes in Table and Column definitions and outputs
    /// PostgreSql-specific SQL.
    /// </summary>
	public class PostgreSqlDdlGenerator : AbstractDdlGenerator {
        /// <summary>
        /// Lowercases the name and doubles embedded double quotes, e.g. My"Col becomes "my""col".
        /// </summary>
        protected override string QuoteIdentifier(string identifier) {
            return "\"" + identifier.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
        }

        protected override DdlStatements RenameTable(
                string originalName, string desiredName) {

            DdlStatements statements = new DdlStatements();
            // The new name takes no schema prefix; PostgreSQL keeps a renamed table in its own
            // schema.
            statements.Add(string.Format("ALTER TABLE {0}{1} RENAME TO {2}",
                SchemaPrefix, QuoteIdentifier(originalName), QuoteIdentifier(desiredName)));
            return statements;
        }

        protected override bool IndicesAreGlobal {
            get {
                return true;
            }
        }

        public override DdlStatements CreateIndexStatement(
				string tableName, IndexInfo index, bool onlineMode) {

            // The index name gets no schema prefix because PostgreSQL creates an index in its
            // table's schema. In online mode CONCURRENTLY comes right after INDEX, e.g. CREATE
            // UNIQUE INDEX CONCURRENTLY "ix_a" ON "t" (...).
            StringBuilder builder = new StringBuilder("CREATE ");
            if (index.Unique) {
                builder.Append("UNIQUE ");
            }
            builder.Append("INDEX ");
            if (onlineMode) {
                builder.Append("CONCURRENTLY ");
            }
            builder.Append(QuoteIdentifier(index.Name));
            builder.Append(" ON ");
            builder.Append(SchemaPrefix);
            builder.Append(QuoteIdentifier(tableName));
            builder.Append(" (");
            AddCommaSeparatedColumnList(builder, index.Columns);
            builder.AppendLine(")");
            DdlStatements statements = new DdlStatements();
            statements.Add(builder.ToString());
            return statements;
        }

        protected override string ColumnType(
                TypeDefinition columnType, bool autoIncrement) {

            string type;
            // autoIncrement selects SERIAL or BIGSERIAL, which give the column a sequence-backed
            // default. BYTE and SHORT become the 4-byte SERIAL when auto-incrementing but SMALLINT
            // otherwise, and BIT and ENUM are stored as INT.
            switch (columnType.ParamType) {
                case DataHelp.SPParamType.BIGINT:
                    type = autoIncrement ? "BIGSERIAL" : "BIGINT";
                    break;
                case DataHelp.SPParamType.BIT:
                    type = "INT";
                    break;
                case DataHelp.SPParamType.BLOB:
                    type = "BYTEA";
                    break;
                case DataHelp.SPParamType.BYTE:
                    type = autoIncrement ? "SERIAL" : "SMALLINT";
                    break;
                case DataHelp.SPParamType.BINARY:
                    type = "BYTEA";
                    break;
                case DataHelp.SPParamType.CHAR:
                    type = "CHAR(" + columnType.Length + ")";
                    break;
                case DataHelp.SPParamType.DATETIME:
                case DataHelp.SPParamType.TIMESTAMP:
                    type = "TIMESTAMP";
                    break;
                case DataHelp.SPParamType.DECIMAL:
                    type = "DECIMAL(" + columnType.Precision + ", " + columnType.Scale + ")";
                    break;
                case DataHelp.SPParamType.ENUM:
                    type = "INT";
                    break;
                case DataHelp.SPParamType.GUID:
                    type = "VARCHAR(36)";
                    break;
                case DataHelp.SPParamType.INT:
                case DataHelp.SPParamType.MEDIUM:
                    type = autoIncrement ? "SERIAL" : "INT";
                    break;
                case DataHelp.SPParamType.NTEXT:
                case DataHelp.SPParamType.TEXT:
                    type = "TEXT";
                    break;
                case DataHelp.SPParamType.NVARCHAR:
                case DataHelp.SPParamType.VARCHAR:
                    // NVARCHAR and VARCHAR share VARCHAR because PostgreSQL sets the character
                    // encoding for the whole database; both text kinds likewise map to the
                    // unbounded TEXT.
                    type = "VARCHAR(" + columnType.Length + ")";
                    break;
                case DataHelp.SPParamType.SHORT:
                    type = autoIncrement ? "SERIAL" : "SMALLINT";
                    break;
                default:
                    throw new System.ArgumentException(
                        "Unrecognized parameter type for column: " + columnType,
                        "columnType");
            }
            return type;
        }

        protected override string ModifyColumnTypeFormat {
            get {
                // PostgreSQL changes a column type with ALTER COLUMN ... SET DATA TYPE rather than
                // MODIFY.
                return "ALTER TABLE {0}{1} ALTER COLUMN {2} SET DATA TYPE {3}";
            }
        }

        public override DdlStatements SetColumnNullability(
                string tableName, ColumnInfo column, bool nullable) {
            if (string.IsNullOrEmpty(tableName)) {
                throw new System.ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null) {
                throw new System.ArgumentNullException("column");
            }

            DdlStatements statements = new DdlStatements();

            // Nullability is toggled through the NOT NULL constraint: nullable gives DROP NOT
            // NULL, otherwise SET NOT NULL, which fails if existing rows hold nulls.
            string alterQuery = string.Format("ALTER TABLE {0}{1} ALTER COLUMN {2} {3} NOT NULL",
                SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(column.Name),
                nullable ? "DROP" : "SET");

            statements.Add(alterQuery);
            return statements;
        }

        protected override string NowFunction {
            get {
                return "NOW()";
            }
        }

        protected override string UserFunction {
            get {
                return "CURRENT_USER";
            }
        }

        protected override bool DefaultBeforeNull {
            get {
                return false;
            }
        }
	}
}
