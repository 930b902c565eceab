/*
 * Produces SQL Server DDL for schema changes by overriding the dialect-specific parts of
 * AbstractDdlGenerator. These cover identifier quoting, type names, index and column changes,
 * renames, and identity handling around data copies. Each method returns a DdlStatements batch,
 * with steps that must run in sequence added in that order, such as dropping a column's default
 * constraint before the column itself. Renames go through sp_rename. Column defaults are handled
 * as named constraints that are dropped and re-created, because SQL Server binds defaults to
 * constraints. Object names get the SchemaPrefix and bracket quoting.
 */
using System;
using System.Text;

using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification {
    public class SqlServerDdlGenerator : AbstractDdlGenerator {
        /// <summary>
        /// Doubles each closing bracket so the name stays a single identifier: a]b becomes [a]]b].
        /// </summary>
        protected override string QuoteIdentifier(string identifier) {
            return "[" + identifier.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Makes a string literal by doubling single quotes: O'Neil becomes 'O''Neil'.
        /// </summary>
        private static string QuoteString(string toQuote) {
            return "'" + toQuote.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Calls sp_rename with object type "object" and no qualifier, so the original name is just
        /// the schema-prefixed, quoted table name.
        /// </summary>
        protected override DdlStatements RenameTable(string oldName, string newName) {
            return Rename("object", oldName, null, newName);
        }

        /// <summary>
        /// SQL Server index names need only be unique within their table, so they are reported as
        /// not global.
        /// </summary>
        protected override bool IndicesAreGlobal {
            get { return false; }
        }

        /// <summary>
        /// Builds one statement such as CREATE UNIQUE INDEX [IX] ON &lt;prefix&gt;[T]
        /// (&lt;columns&gt;) WITH (ONLINE=ON). The onlineMode flag only switches the ONLINE option
        /// between ON and OFF.
        /// </summary>
        public override DdlStatements CreateIndexStatement(string tableName, IndexInfo index, bool onlineMode) {
            StringBuilder sql = new StringBuilder("CREATE ");
            if (index.Unique) {
                sql.Append("UNIQUE ");
            }
            sql.Append("INDEX ");
            sql.Append(QuoteIdentifier(index.Name));
            sql.Append(" ON ");
            sql.Append(SchemaPrefix);
            sql.Append(QuoteIdentifier(tableName));
            sql.Append(" (");
            AddCommaSeparatedColumnList(sql, index.Columns);
            sql.Append(") WITH (ONLINE=");
            sql.Append(onlineMode ? "ON" : "OFF");
            sql.AppendLine(")");
            DdlStatements result = new DdlStatements();
            result.Add(sql.ToString());
            return result;
        }

        public override DdlStatements RenameIndex(string tableName, IndexInfo index, string newName) {
            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentException("tableName must be non-null, non-empty", "tableName");
            }
            if (index == null) {
                throw new ArgumentNullException("index");
            }
            if (string.IsNullOrEmpty(newName)) {
                throw new ArgumentException("newName must be non-null, non-empty", "newName");
            }
            return Rename("index", tableName, index.Name, newName);
        }

        /// <summary>
        /// Passes the names as VARCHAR parameters instead of inlining them in the SQL text. The
        /// original name is the schema-prefixed, quoted table, with the quoted qualifier appended
        /// when one is given. Example: renaming index IX on table T to IX2 yields original
        /// &lt;prefix&gt;[T].[IX], new name IX2 unquoted, and object type index.
        /// </summary>
        private DdlStatements Rename(string objectType, string tableName, string qualifier, string newName) {
            if (string.IsNullOrEmpty(objectType)) {
                throw new ArgumentException("objectType must be non-null, non-empty", "objectType");
            }
            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentException("tableName must be non-null, non-empty", "tableName");
            }
            if (string.IsNullOrEmpty(newName)) {
                throw new ArgumentException("newName must be non-null, non-empty", "newName");
            }
            DdlStatements result = new DdlStatements();
            System.Collections.ArrayList parameter = new System.Collections.ArrayList();
            string original = SchemaPrefix + QuoteIdentifier(tableName);
            if (!string.IsNullOrEmpty(qualifier)) {
                original += '.' + QuoteIdentifier(qualifier);
            }
            parameter.Add(new SPParam("original", original, SPParamType.VARCHAR));
            parameter.Add(new SPParam("new", newName, SPParamType.VARCHAR));
            parameter.Add(new SPParam("object_type", objectType, SPParamType.VARCHAR));
            result.Add("sp_rename @original, @new, @object_type", parameter);
            return result;
        }

        /// <summary>
        /// SQL Server will not drop an index that backs a unique constraint with DROP INDEX, so
        /// such an index is removed with ALTER TABLE ... DROP CONSTRAINT. Ordinary indexes use the
        /// base statements.
        /// </summary>
        public override DdlStatements DropIndex(string tableName, IndexInfo index) {
            if (!index.IsUniqueConstraint) {
                return base.DropIndex(tableName, index);
            }
            else {
                DdlStatements result = new DdlStatements();
                result.Add(string.Format("ALTER TABLE {0}{1} DROP CONSTRAINT {2}", SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(index.Name)));
                return result;
            }
        }

        /// <summary>
        /// A column cannot be dropped while a default constraint is bound to it. The constraint
        /// drop is therefore added first, and the base drop statements follow.
        /// </summary>
        public override DdlStatements DropColumn(string tableName, ColumnInfo column) {
            DdlStatements result = new DdlStatements();
            if (column.DefaultConstraint != null) {
                result.Add(string.Format("ALTER TABLE {0}{1} DROP CONSTRAINT {2}", SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(column.DefaultConstraint)));
            }
            result.Combine(base.DropColumn(tableName, column));
            return result;
        }

        /// <summary>
        /// Maps the parameter type to a SQL Server type, taking Length, Precision and Scale from
        /// the definition where the type needs them. For example, VARCHAR with length 50 gives
        /// VARCHAR(50), and DECIMAL with precision 10 and scale 2 gives DECIMAL(10, 2). Any type
        /// not listed throws ArgumentException.
        /// </summary>
        protected override string ColumnType(TypeDefinition columnType, bool autoIncrement) {
            string result;
            switch (columnType.ParamType) {
                case (SPParamType.BIGINT):
                    result = "BIGINT";
                    break;
                case (SPParamType.BIT):
                    result = "BIT";
                    break;
                case (SPParamType.BLOB):
                   result = "VARBINARY(MAX)";
                   break;
                case (SPParamType.BYTE):
                    result = "TINYINT";
                    break;
                case (SPParamType.BINARY):
                    result = "BINARY(" + columnType.Length + ")";
                    break;
                case (SPParamType.CHAR):
                    result = "CHAR(" + columnType.Length + ")";
                    break;
                // DATETIME and TIMESTAMP both map to DATETIME.
                case (SPParamType.DATETIME):
                case (SPParamType.TIMESTAMP):
                    result = "DATETIME";
                    break;
                case (SPParamType.DECIMAL):
                    result = "DECIMAL(" + columnType.Precision + ", " + columnType.Scale + ")";
                    break;
                case (SPParamType.GUID):
                   result = "UNIQUEIDENTIFIER";
                   break;
                // ENUM and MEDIUM have no type of their own here and are stored as INT.
                case (SPParamType.ENUM):
                case (SPParamType.INT):
                case (SPParamType.MEDIUM):
                    result = "INT";
                    break;
                case (SPParamType.NTEXT):
                    result = "NVARCHAR(MAX)";
                    break;
                case (SPParamType.NVARCHAR):
                    result = "NVARCHAR(" + columnType.Length + ")";
                    break;
                case (SPParamType.SHORT):
                    result = "SMALLINT";
                    break;
                case (SPParamType.TEXT):
                    result = "VARCHAR(MAX)";
                    break;
                case (SPParamType.VARCHAR):
                    result = "VARCHAR(" + columnType.Length + ")";
                    break;
                default:
                    throw new ArgumentException("Unrecognized parameter type for column: " + columnType, "columnType");
            }
            // The identity seed is 1 and the step is 1, so an auto-incrementing INT becomes INT
            // IDENTITY (1,1).
            if (autoIncrement) {
                result += " IDENTITY (1,1)";
            }
            return result;
        }

        protected override string ModifyColumnTypeFormat {
            get { return "ALTER TABLE {0}{1} ALTER COLUMN {2} {3} {4}"; }
        }
        
        /// <summary>
        /// GUIDs get the native UNIQUEIDENTIFIER type from ColumnType, not a character column.
        /// </summary>
        protected override bool AreGuidsVarchars {
            get { return false; }
        }

        /// <summary>
        /// Accepts only a column whose actual type is exactly "text" or "ntext" (lower-case), and
        /// only when the target is TEXT or NTEXT, which ColumnType maps to VARCHAR(MAX) or
        /// NVARCHAR(MAX). For example, ntext to NVARCHAR is not accepted.
        /// </summary>
        protected override bool CanConvertUnknownType(TypeDefinition unknownType, TypeDefinition targetType) {
            return ((unknownType.ActualType == "text" || unknownType.ActualType == "ntext") &&
                    (targetType.ParamType == SPParamType.TEXT || targetType.ParamType == SPParamType.NTEXT));
        }

        /// <summary>
        /// Works in two steps, because SQL Server keeps defaults in named constraints. The old
        /// constraint is dropped when a constraint exists with no known value, or when the current
        /// value differs from the new one. A differing value with no constraint name throws. If the
        /// new default is null or unchanged, only that drop, if any, is returned. Otherwise a new
        /// named constraint is added, so changing 0 to 1 drops the old constraint and then adds the
        /// new one.
        /// </summary>
        public override DdlStatements ChangeColumnDefault(string tableName, ColumnInfo column, string newDefault) {
            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentException("tableName must be non-null, non-empty", "tableName");
            }
            if (column == null) {
                throw new ArgumentNullException("column");
            }
            DdlStatements result = new DdlStatements();
            if ((column.DefaultValue == null && column.DefaultConstraint != null) ||
                 (column.DefaultValue != null && column.DefaultValue != newDefault)) {
                if (column.DefaultConstraint == null) {
                    throw new ArgumentException("cannot change column default in sqlserver without a default constraint (" + column + ")");
                }
                result.Add(string.Format("ALTER TABLE {0}{1} DROP CONSTRAINT {2}",
                                          SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(column.DefaultConstraint)));
            }
            if (column.DefaultValue == newDefault || newDefault == null) {
                return result;
            }
            // The copy carries the new default so that GetDefault can render it for this column,
            // and the caller's column is left unchanged.
            ColumnInfo addition = new ColumnInfo(column);
            addition.DefaultValue = newDefault;
            // A fresh GUID suffix keeps the constraint name unique across repeated changes. The
            // bracket quoting also admits the GUID's hyphens.
            addition.DefaultConstraint = ("DF_" + column.Name + Guid.NewGuid());
            result.Add(string.Format("ALTER TABLE {0}{1} ADD CONSTRAINT {2} DEFAULT {3} FOR {4}",
                                      SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(addition.DefaultConstraint), GetDefault(addition), QuoteIdentifier(column.Name)));
            return result;
        }

        public override DdlStatements RenameColumn(string tableName, ColumnInfo column, string newName) {
            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentException("tableName must be non-null, non-empty", "tableName");
            }
            if (column == null) {
                throw new ArgumentNullException("column");
            }
            if (string.IsNullOrEmpty(newName)) {
                throw new ArgumentException("newName must be non-null, non-empty", "newName");
            }
            DdlStatements result = new DdlStatements();
            // The original name is passed as a quoted string literal built from the schema prefix
            // and the bracketed table and column, such as '<prefix>[T].[Old]'. The new name is
            // passed as a bracketed identifier.
            result.Add("sp_rename " + QuoteString(SchemaPrefix + QuoteIdentifier(tableName) + '.' + QuoteIdentifier(column.Name)) + ", " + QuoteIdentifier(newName));
            return result;
        }

        /// <summary>
        /// A table with an identity column needs IDENTITY_INSERT turned on so copied rows keep
        /// their source identity values. The target name is taken through the renamer.
        /// </summary>
        protected override DdlStatements PrePopulate(TableInfo source, TableInfo target, IRenamer renamer) {
            if (!target.HasAutoIncrementingColumn) {
                return new DdlStatements();
            }
            return new DdlStatements("SET IDENTITY_INSERT " + SchemaPrefix + Rename(renamer, target.Name) + " ON");
        }

        /// <summary>
        /// Turns IDENTITY_INSERT back off after the copy, because SQL Server allows it to be on for
        /// only one table per session at a time.
        /// </summary>
        protected override DdlStatements PostPopulate(TableInfo source, TableInfo target, IRenamer renamer) {
            if (!target.HasAutoIncrementingColumn) {
                return new DdlStatements();
            }
            return new DdlStatements("SET IDENTITY_INSERT " + SchemaPrefix + Rename(renamer, target.Name) + " OFF");
        }

        protected override string NowFunction {
            get { return "GETDATE()"; }
        }

        protected override string UserFunction {
            get { return "USER_NAME()"; }
        }


        protected override bool DefaultBeforeNull {
            get { return false; }
        }
    }
}
