/*
 * Generates MySQL-flavoured DDL text by overriding the hooks of AbstractDdlGenerator: backtick
 * quoting, type mapping, index, key, column and engine statements, each returned as a
 * DdlStatements list rather than executed. Narrowing a BINARY column gets extra handling. The pre
 * hooks (PreTransform, PrePopulate) emit a stored function that refuses to cut non-zero bytes.
 * GetValueForSingleColumnCopy emits a call to that function for the copied value. The post hooks
 * (PostTransform, PostPopulate) drop it again. All three derive the function name through
 * TruncateBinaryFunctionName, so they must agree on which column name they pass in.
 */
using System;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification {
    public class MySqlDdlGenerator : AbstractDdlGenerator {

        /// <summary>
        /// Embedded backticks are doubled so the name stays one identifier, e.g. a`b becomes
        /// `a``b`.
        /// </summary>
        protected override string QuoteIdentifier(string identifier) { return "`" + identifier.Replace("`", "``") + "`"; }

        protected override string ExtraTableProperties { get { return "ENGINE = InnoDB"; } }

        /// <summary>
        /// The table name is resolved through the renamer before the check. When the table has an
        /// auto-incrementing column, a MODIFY COLUMN statement is added afterwards to give it
        /// AUTO_INCREMENT; otherwise the list is empty.
        /// </summary>
        protected override DdlStatements PostCreateTable(TableInfo table, IRenamer renamer) {
            string tableName = Rename(renamer, table.Name);
            if(!table.HasAutoIncrementingColumn) return new DdlStatements();

            return SetColumnAutoIncrement(tableName, table.AutoIncrementingColumn, true);
        }

        protected override DdlStatements RenameTable(string originalName, string desiredName) {
            DdlStatements statements = new DdlStatements();
            // SchemaPrefix goes in front of both the old and the new name, so the table stays in
            // the same schema.
            statements.Add(String.Format("RENAME TABLE {0}{1} TO {0}{2}", SchemaPrefix, QuoteIdentifier(originalName), QuoteIdentifier(desiredName)));
            return statements;
        }

        /// <summary>
        /// MySQL scopes index names to their table, so the same index name may appear on different
        /// tables.
        /// </summary>
        protected override bool IndicesAreGlobal { get { return false; } }

        /// <summary>
        /// Builds a single statement. For example, a unique index ix on table t becomes "CREATE
        /// UNIQUE INDEX `ix` ON &lt;prefix&gt;`t` (&lt;columns&gt;)".
        /// </summary>
        public override DdlStatements CreateIndexStatement(string tableName, IndexInfo index, bool onlineMode) {
            StringBuilder builder = new StringBuilder("CREATE ");
            if(index.Unique) builder.Append("UNIQUE ");

            builder.Append("INDEX ");
            builder.Append(QuoteIdentifier(index.Name));

            builder.Append(" ON ");
            builder.Append(SchemaPrefix);
            builder.Append(QuoteIdentifier(tableName));

            builder.Append(" (");
            AddCommaSeparatedColumnList(builder, index.Columns);
            builder.Append(")");

            // The online clause is added with AppendLine, so in online mode the statement ends
            // with a newline.
            if(onlineMode)
                builder.AppendLine(" ALGORITHM=INPLACE LOCK=NONE");

            DdlStatements statements = new DdlStatements();
            statements.Add(builder.ToString());
            return statements;
        }

        /// <summary>
        /// The index is dropped and re-added inside one ALTER TABLE, so MySQL applies both changes
        /// as a single statement.
        /// </summary>
        protected override string RenameIndexFormat{get{return "ALTER TABLE {0}{1} DROP INDEX {2}, ADD INDEX {3}({4})";}}

        /// <summary>
        /// A MySQL primary key is always named PRIMARY, so any newPkName is ignored and an empty
        /// list is returned.
        /// </summary>
        public override DdlStatements RenamePrimaryKey(string tableName, IndexInfo primaryKey, string newPkName) {
            // MySqlDdl doesn't need to do anything here, this is a no-op
            return new DdlStatements();
        }

        protected override string DropPrimaryKeyFormat{get{return "ALTER TABLE {0}{1} DROP PRIMARY KEY";}}

        /// <summary>
        /// The N-prefixed types map to utf8 and the other character types to latin1. BIT and BYTE
        /// both become TINYINT, and ENUM is stored as INT. Any type not listed throws.
        /// </summary>
        protected override string ColumnType(TypeDefinition columnType, bool autoIncrement) {
            // this could be written more succinctly, but the style follows the spirit of AbstractDdlGenerator.ColumnType and this leaves open the possibility of
            // different length calculations based upon column type.
            string type;
            switch(columnType.ParamType) {
                case SPParamType.BIGINT:
                    type = "BIGINT";
                    break;
                case SPParamType.BIT:
                    type = "TINYINT";
                    break;
                case SPParamType.BLOB:
                    type = "LONGBLOB";
                    break;
                case SPParamType.BYTE:
                    type = "TINYINT";
                    break;
                case SPParamType.BINARY:
                    type = String.Format("BINARY({0})", columnType.Length);
                    break;
                case SPParamType.CHAR:
                    type = String.Format("CHAR({0}) CHARACTER SET latin1", columnType.Length);
                    break;
                case SPParamType.DATETIME:
                    type = "DATETIME";
                    break;
                case SPParamType.DECIMAL:
                    // For example, precision 10 and scale 2 give "DECIMAL(10, 2)".
                    type = "DECIMAL(" + columnType.Precision + ", " + columnType.Scale + ")";
                    break;
                case SPParamType.GUID:
                    // 36 characters hold the hyphenated text form of a GUID.
                    type = "VARCHAR(36) CHARACTER SET latin1";
                    break;
                case SPParamType.ENUM:
                case SPParamType.INT:
                    type = "INT";
                    break;
                case SPParamType.MEDIUM:
                    type = "MEDIUMINT";
                    break;
                case SPParamType.NTEXT:
                    type = "LONGTEXT CHARACTER SET utf8";
                    break;
                case SPParamType.NVARCHAR:
                    type = String.Format("VARCHAR({0}) CHARACTER SET utf8", columnType.Length);
                    break;
                case SPParamType.SHORT:
                    type = "SMALLINT";
                    break;
                case SPParamType.TEXT:
                    type = "LONGTEXT CHARACTER SET latin1";
                    break;
                case SPParamType.TIMESTAMP:
                    type = "TIMESTAMP";
                    break;
                case SPParamType.VARCHAR:
                    type = String.Format("VARCHAR({0}) CHARACTER SET latin1", columnType.Length);
                    break;
                default:
                    throw new ArgumentException("Unrecognized parameter type for column: " + columnType, "columnType");
            }

            return type;
        }

        /// <summary>
        /// Six placeholders are filled by the base class; {0}{1} follows the
        /// prefix-plus-quoted-table pattern used elsewhere in this file.
        /// </summary>
        protected override string ModifyColumnTypeFormat { get { return "ALTER TABLE {0}{1} MODIFY COLUMN {2} {3} {4} {5}"; } }

        /// <summary>
        /// ActualType holds the raw MySQL type name of a column whose type has no SPParamType
        /// mapping. The comparisons are exact and case-sensitive. For example, "mediumtext" may
        /// become any string type, "double" may become DECIMAL or an integer type, and "blob" may
        /// become only BLOB. Every other combination returns false.
        /// </summary>
        protected override bool CanConvertUnknownType(TypeDefinition unknownType, TypeDefinition targetType) {
            bool sourceIsUnknownTextType = unknownType.ActualType == "tinytext" || unknownType.ActualType == "text" || unknownType.ActualType == "mediumtext";
            bool sourceIsUnknownNumberType = unknownType.ActualType == "float" || unknownType.ActualType == "double";
            bool sourceIsUnknownBlobType = unknownType.ActualType == "tinyblob" || unknownType.ActualType == "mediumblob" || unknownType.ActualType == "blob";

            if(sourceIsUnknownTextType && SPParam.IsStringType(targetType.ParamType)) return true;
            if(sourceIsUnknownNumberType && (targetType.ParamType == SPParamType.DECIMAL || SPParam.IsIntegerType(targetType.ParamType))) return true;

            if(sourceIsUnknownBlobType && targetType.ParamType == SPParamType.BLOB) return true;

            return false;
        }

        /// <summary>
        /// Only the literal "now" takes the local path. Any other value goes to the base
        /// implementation.
        /// </summary>
        public override DdlStatements ChangeColumnDefault(string tableName, ColumnInfo column, string newDefault) {
            if(newDefault != "now") // something other than "now" does not work correctly in MySQL, so it must be any existing default of CURRENT_TIMESTAMP must be destroyed. The only way to do so is a MODIFY COLUMN, i.e. exactly what the abstract calls for.
                return base.ChangeColumnDefault(tableName, column, newDefault);

            // we want to set everything to the same, but update the column to have a default of a 'now'
            ColumnInfo updatedColumn = new ColumnInfo(column);
            updatedColumn.DefaultValue = newDefault;
            return ChangeColumnType(tableName, updatedColumn, column.TypeDefinition);
        }

        public override DdlStatements SetColumnAutoIncrement(string tableName, ColumnInfo column, bool autoIncrement) {
            DdlStatements statements = new DdlStatements();

            // AutoIncrement is cleared on a copy so the generated MODIFY text carries no
            // AUTO_INCREMENT of its own. The keyword is then appended only when requested, which
            // means passing false redefines the column without it and removes auto-increment.
            ColumnInfo local = new ColumnInfo(column);
            local.AutoIncrement = false;
            string sql = ChangeColumnTypeStatement(tableName, local, column.TypeDefinition);

            // yes, everything important is already in the SQL from the previous statement, we just need to add the "AUTO_INCREMENT" and you're done.
            if(autoIncrement)
                sql += " AUTO_INCREMENT";

            statements.Add(sql);
            return statements;
        }

        /// <summary>
        /// CHANGE COLUMN needs the complete column definition and not just the new name, so a
        /// renamed copy of the column is rendered through ColumnDefinition.
        /// </summary>
        public override DdlStatements RenameColumn(string tableName, ColumnInfo column, string newName) {
            if(String.IsNullOrEmpty(tableName))
                throw new ArgumentException("tableName must be non-null, non-empty", "tableName");
            if(column == null)
                throw new ArgumentNullException("column");
            if(String.IsNullOrEmpty(newName))
                throw new ArgumentException("newName must be non-null, non-empty", "newName");

            ColumnInfo changed = new ColumnInfo(column).SetName(newName);

            DdlStatements statements = new DdlStatements();
            statements.Add(String.Format("ALTER TABLE {0}{1} CHANGE COLUMN {2} {3}", SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(column.Name),
                                         ColumnDefinition(changed, false)));
            return statements;
        }

        /// <summary>
        /// Length.Value is read for both sides, so both BINARY types need a length. For example,
        /// BINARY(20) to BINARY(16) gives true, while 16 to 20, or equal lengths, give false.
        /// </summary>
        private static bool WouldRequireBinaryColumnTruncation(TypeDefinition type1, TypeDefinition type2) {
            return type1.ParamType == SPParamType.BINARY && type2.ParamType == SPParamType.BINARY && type1.Length.Value > type2.Length.Value;
        }

        protected override bool RequiresSingleColumnCopy(TypeDefinition type1, TypeDefinition type2) {
            return WouldRequireBinaryColumnTruncation(type1, type2) || base.RequiresSingleColumnCopy(type1, type2);
        }

        private static string TruncateBinaryFunctionName(string targetName) {
            return "trim_with_bounds_check_" + targetName;
        }

        protected override string GetValueForSingleColumnCopy(string columnName, TypeDefinition type1, TypeDefinition type2) {
            // Normally, MySQL would just truncate binary data that is too long, which is not acceptable for us.
            // Instead, we declare a function which both checks to see if it is actually "safe" to truncate the binary data and
            // then does the truncation if so.
            if(!WouldRequireBinaryColumnTruncation(type1, type2)) return base.GetValueForSingleColumnCopy(columnName, type1, type2);
            // For a column named hash this yields <prefix>trim_with_bounds_check_hash(`hash`). The
            // name is derived from the column being copied.
            return String.Format("{0}{1}({2})", SchemaPrefix, TruncateBinaryFunctionName(columnName), QuoteIdentifier(columnName));
        }

        protected override DdlStatements PreTransform(string tableName, ColumnInfo column1, ColumnInfo column2) {
            if(!WouldRequireBinaryColumnTruncation(column1.TypeDefinition, column2.TypeDefinition)) return new DdlStatements();

            return AddBinaryTrimFunction(column1, column2);
        }

        private DdlStatements AddBinaryTrimFunction(ColumnInfo source, ColumnInfo target) {
            // MySQL doesn't allow us to throw exceptions in its stored procedure code, but it *does* allow 'signals' with particular contents...
            // so what we do is return a value of a greater length if truncation is indicated, and MySQL "does the right thing" and throws exceptions for us,
            // albeit for a different reason.

            int sourceLength = source.TypeDefinition.Length.Value;
            int targetLength = target.TypeDefinition.Length.Value;

            // Each unit is the two characters backslash and zero, hence the capacity of twice the
            // difference. Inside the SQL string literal each unit is read as one NUL byte.
            StringBuilder sb = new StringBuilder(2 * (sourceLength - targetLength));
            for(int i = 0;i < (sourceLength - targetLength);i++) {
                sb.Append("\\0");
            }

            DdlStatements ddl = new DdlStatements();
            // The existing function is dropped first so that the CREATE does not fail when a
            // function of that name is left over from an earlier run.
            ddl.Add("DROP FUNCTION IF EXISTS " + SchemaPrefix + TruncateBinaryFunctionName(target.Name));
            // SUBSTRING is 1-based, so with 20 and 16 the check reads bytes 17 to 20. It fails
            // unless they equal four zero bytes, and otherwise it returns bytes 1 to 16.
            ddl.Add(String.Format(@"
                CREATE FUNCTION {0}{1}(binary_data BINARY({2}))
                RETURNS BINARY({3}) DETERMINISTIC
                BEGIN
                    IF SUBSTRING(binary_data, {3} + 1) != '{4}' THEN
                        SIGNAL SQLSTATE 'ERROR' SET MESSAGE_TEXT = 'conversion would truncate data';
                    END IF;
                    RETURN SUBSTRING(binary_data, 1, {3});
                END;
            ", SchemaPrefix, TruncateBinaryFunctionName(target.Name), sourceLength, targetLength, sb));
            return ddl;
        }

        protected override DdlStatements PostTransform(string tableName, ColumnInfo column1, ColumnInfo column2) {
            if(!WouldRequireBinaryColumnTruncation(column1.TypeDefinition, column2.TypeDefinition)) return new DdlStatements();

            // The function is named after column2, the target, which matches the name used when
            // PreTransform created it.
            return DropBinaryTrimFunction(column2);
        }

        private DdlStatements DropBinaryTrimFunction(ColumnInfo target) {
            return new DdlStatements("DROP FUNCTION IF EXISTS " + SchemaPrefix + TruncateBinaryFunctionName(target.Name));
        }

        /// <summary>
        /// For every target column that also exists by name in the source and narrows a BINARY
        /// length, a trim function is added. Columns that are new in the target are skipped.
        /// </summary>
        protected override DdlStatements PrePopulate(TableInfo source, TableInfo target, IRenamer renamer) {
            DdlStatements ddl = new DdlStatements();

            foreach(ColumnInfo column in target.OrderedColumns) {
                if(!source.HasColumn(column.Name)) continue;
                ColumnInfo sourceColumn = source.GetColumn(column.Name);

                if(WouldRequireBinaryColumnTruncation(sourceColumn.TypeDefinition, column.TypeDefinition)) {
                    ddl.Combine(AddBinaryTrimFunction(sourceColumn, column));
                }
            }

            return ddl;
        }

        /// <summary>
        /// Mirrors PrePopulate over the same columns and condition, dropping each function it
        /// created.
        /// </summary>
        protected override DdlStatements PostPopulate(TableInfo source, TableInfo target, IRenamer renamer) {
            DdlStatements ddl = new DdlStatements();

            foreach(ColumnInfo column in target.OrderedColumns) {
                if(!source.HasColumn(column.Name)) continue;
                ColumnInfo sourceColumn = source.GetColumn(column.Name);

                if(WouldRequireBinaryColumnTruncation(sourceColumn.TypeDefinition, column.TypeDefinition)) {
                    ddl.Combine(DropBinaryTrimFunction(column));
                }
            }

            return ddl;
        }

        protected override string NowFunction { get { return "CURRENT_TIMESTAMP"; } }

        /// <summary>
        /// The value used for the current user is the string literal 'unknown', not a function
        /// call.
        /// </summary>
        protected override string UserFunction { get { return "'unknown'"; } }

        protected override bool DefaultBeforeNull { get { return false; } }

        /// <summary>
        /// {0} is the schema prefix and is applied to both the referencing table and the referenced
        /// table.
        /// </summary>
        protected override string AddForeignKeyFormat{get{ return @"
                    ALTER TABLE {0}{1}
                        ADD CONSTRAINT {2}
                            FOREIGN KEY ({3})
                            REFERENCES {0}{4} ({5})
                ";}}

        /// <summary>
        /// FOREIGN_KEY_CHECKS is a MySQL session setting. While it is 0, the constraint is added
        /// without checking existing rows, and it is set back to 1 afterwards within the same list.
        /// </summary>
        public override DdlStatements CreateForeignKey(ForeignKeyInfo foreignKey) {
            DdlStatements statements = new DdlStatements();
            statements.Add("SET FOREIGN_KEY_CHECKS = 0");
            statements.Combine(base.CreateForeignKey(foreignKey));
            statements.Add("SET FOREIGN_KEY_CHECKS = 1");

            return statements;
        }

        protected override string DropForeignKeyFormat { get { return "ALTER TABLE {0}{1} DROP FOREIGN KEY {2}"; } }

        /// <summary>
        /// The engine change is appended after the base statements. It is skipped when either
        /// engine is unknown (null) or when both match ignoring case, so InnoDB against innodb adds
        /// nothing. MyISAM to InnoDB appends "ALTER TABLE &lt;prefix&gt;`t` ENGINE=InnoDB", with
        /// the engine name unquoted.
        /// </summary>
        public override DdlStatements Transform(TableInfo table1, TableInfo table2) {
            DdlStatements statements = base.Transform(table1, table2);

            if(table1.MySqlDatabaseEngine == null || table2.MySqlDatabaseEngine == null
                || String.Equals(table1.MySqlDatabaseEngine, table2.MySqlDatabaseEngine, StringComparison.OrdinalIgnoreCase))
                return statements;

            statements.Add(string.Format("ALTER TABLE {0}{1} ENGINE={2}", SchemaPrefix, QuoteIdentifier(table2.Name), table2.MySqlDatabaseEngine));

            return statements;
        }
    }
}
