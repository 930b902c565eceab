/*
 * Produces Oracle DDL text by overriding the hooks of AbstractDdlGenerator: identifier quoting,
 * column type mapping, index and constraint statements, and column alterations. The generated
 * tables get no identity type, so auto-incrementing columns are served by a sequence plus a BEFORE
 * INSERT trigger. The table-level hooks (create, rename, drop, copy, populate) wrap the base
 * statements with DropTrigger and CreateOrReplaceTrigger so that the sequence and trigger follow
 * the table. Sequence and trigger names derive from the table name, so they are dropped under the
 * old name before a table changes and rebuilt under the new one afterwards.
 */
using System.Text;
namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification {
    /// <summary>
    /// OracleDdlGenerator takes in Table and Column definitions and outputs
    /// Oracle-specific SQL.
    /// </summary>
	public class OracleDdlGenerator : AbstractDdlGenerator {
        /// <summary>
        /// Uppercases before quoting so a quoted name matches the uppercase form Oracle stores for
        /// unquoted names, e.g. users becomes "USERS".
        /// </summary>
        protected override string QuoteIdentifier(string identifier) {
            return "\"" + identifier.ToUpperInvariant() + "\"";
        }

        /// <summary>
        /// Builds an uppercase string literal, doubling embedded single quotes, for comparing names
        /// against data dictionary columns such as ALL_TRIGGERS.OWNER; e.g. app becomes 'APP'.
        /// </summary>
        private static string QuoteStringIdentifier(string identifier) {
            return "'" + identifier.ToUpperInvariant().Replace("'", "''") + "'";
        }

        /// <summary>
        /// Truncates the table name to 26 characters so the SEQ_ prefixed name is at most 30
        /// characters before renaming; a 40-character table name yields SEQ_ plus its first 26
        /// characters.
        /// </summary>
        public static string DefaultSequenceName(string tableName, IRenamer renamer) {
            string name = "SEQ_" + (tableName.Length < 26 ? tableName : tableName.Substring(0, 26));
            return Rename(renamer, name);
        }

        /// <summary>
        /// Same scheme as DefaultSequenceName, but the prefix TR_ has three characters, so 27
        /// characters of the table name are kept.
        /// </summary>
        private static string DefaultTriggerName(string tableName, IRenamer renamer) {
            string name = "TR_" + (tableName.Length < 27 ? tableName : tableName.Substring(0, 27));
            return Rename(renamer, name);
        }

        /// <summary>
        /// Rebuilds the sequence and insert trigger for one auto-incrementing column. The result
        /// starts with DropTrigger's statements because CREATE SEQUENCE fails when a sequence of
        /// that name already exists.
        /// </summary>
        private DdlStatements CreateOrReplaceTrigger(
                string tableName, string columnName, IRenamer renamer) {

            DdlStatements statements = DropTrigger(tableName, renamer);

            // Sequence and trigger names are derived from the name before renaming and are then
            // renamed themselves, so the table name is renamed only after both are computed.
            string seqName = DefaultSequenceName(tableName, renamer);
            string triggerName = DefaultTriggerName(tableName, renamer);
            tableName = Rename(renamer, tableName);

            // The sequence starts one past the current maximum id. An empty table gives NVL(NULL,
            // 0) + 1 = 1, and a table whose highest id is 41 starts at 42, so existing rows do not
            // collide with generated ids.
            statements.Add(string.Format(@"
                DECLARE
                  max_id NUMBER;
                BEGIN
                  -- If there is already data in the table, figure out where the sequence starts
                  SELECT MAX({2}) INTO max_id FROM {0}{1};

                  -- NVL defaults us to 0 if there was no data in the table
                  -- Add 1 so we are ahead of the table's max value.
                  SELECT NVL(max_id, 0) + 1 INTO max_id FROM DUAL;

                  EXECUTE IMMEDIATE 'CREATE SEQUENCE {0}{3} INCREMENT BY 1 START WITH ' || max_id;
                END;
            ", SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(columnName),
                QuoteIdentifier(seqName)
            ));

            // The trigger fills a null id from the sequence; for an explicit id it advances the
            // sequence until it reaches the larger of that id and the table maximum. E.g. with the
            // sequence at 10 and an insert of id 15, NEXTVAL is called until it returns 15, so the
            // next insert without an id gets 16.
            statements.Add(string.Format(@"
                CREATE OR REPLACE TRIGGER {0}{4}
                BEFORE INSERT ON {0}{1} FOR EACH ROW
                DECLARE
                    seq_current NUMBER;
                    max_id NUMBER;
                BEGIN
                    IF :NEW.{2} IS NULL THEN
                        SELECT {0}{3}.NEXTVAL INTO :NEW.{2} FROM DUAL;
                    ELSE
                        SELECT GREATEST(NVL(MAX({2}), 0), :NEW.{2}) INTO max_id FROM {0}{1};
                        -- We unfortunately can't use CURRVAL here, because CURRVAL can be called
                        -- only after NEXTVAL has been called in the same session, for some reason
                        SELECT {0}{3}.NEXTVAL INTO seq_current FROM DUAL;
                        WHILE seq_current < max_id
                        LOOP
                            SELECT {0}{3}.NEXTVAL INTO seq_current FROM DUAL;
                        END LOOP;
                    END IF;
                END;
            ", SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(columnName),
                QuoteIdentifier(seqName), QuoteIdentifier(triggerName)
            ));

            return statements;
        }

        /// <summary>
        /// Removes the table's sequence and every trigger the owner has on the table, not only the
        /// TR_ one, and is written to run whether or not those objects exist.
        /// </summary>
        private DdlStatements DropTrigger(string tableName, IRenamer renamer) {
            string seqName = DefaultSequenceName(tableName, renamer);
            tableName = Rename(renamer, tableName);

            DdlStatements statements = new DdlStatements();
            // ORA-02289 (sequence does not exist) is mapped to a named exception and swallowed, so
            // dropping a missing sequence does nothing; other errors propagate.
            statements.Add(string.Format(@"
                DECLARE
                  no_such_sequence EXCEPTION;
                  PRAGMA EXCEPTION_INIT(no_such_sequence, -2289);
                BEGIN
                  EXECUTE IMMEDIATE 'DROP SEQUENCE {0}{1}';
                EXCEPTION
                  WHEN no_such_sequence THEN NULL;
                END;
            ", SchemaPrefix, QuoteIdentifier(seqName)));

            // The owner filter uses the schema prefix without its trailing dot (app. becomes
            // 'APP'), or the current USER when no prefix is set.
            string owner = string.IsNullOrEmpty(SchemaPrefix) ?
                UserFunction :
                QuoteStringIdentifier(SchemaPrefix.TrimEnd('.'));

            // Each trigger name is wrapped in double quotes (the doubled quotes in this verbatim
            // string) so the name is dropped exactly as ALL_TRIGGERS stores it.
            statements.Add(string.Format(@"
                DECLARE
                  CURSOR existing_triggers IS
                    SELECT
                      TRIGGER_NAME
                    FROM
                      ALL_TRIGGERS
                    WHERE
                      OWNER = {1} AND
                      TABLE_NAME = {2};
                BEGIN
                  FOR existing IN existing_triggers
                  LOOP
                      EXECUTE IMMEDIATE 'DROP TRIGGER {0}""' || existing.TRIGGER_NAME || '""';
                  END LOOP;
                END;
            ", SchemaPrefix, owner, QuoteStringIdentifier(tableName)));

            return statements;
        }

        /// <summary>
        /// Only tables with an auto-incrementing column get a sequence and trigger after creation;
        /// other tables add no statements.
        /// </summary>
        protected override DdlStatements PostCreateTable(TableInfo table, IRenamer renamer) {
            if (!table.HasAutoIncrementingColumn) {
                return new DdlStatements();
            }
            return CreateOrReplaceTrigger(
                table.Name, table.AutoIncrementingColumn.Name, renamer);
        }

        /// <summary>
        /// Drops the sequence and triggers under the old name, since their names are derived from
        /// it; PostRenameTable recreates them under newName.
        /// </summary>
        protected override DdlStatements PreRenameTable(TableInfo table, string newName) {
            if (!table.HasAutoIncrementingColumn) {
                return new DdlStatements();
            }
            return DropTrigger(table.Name, null);
        }

        /// <summary>
        /// The rebuild after the rename uses names built from newName and starts the sequence past
        /// the renamed table's current maximum id.
        /// </summary>
        protected override DdlStatements PostRenameTable(TableInfo table, string newName) {
            if (!table.HasAutoIncrementingColumn) {
                return new DdlStatements();
            }
            return CreateOrReplaceTrigger(newName, table.AutoIncrementingColumn.Name, null);
        }

        /// <summary>
        /// The new name carries no schema prefix; Oracle's RENAME TO keeps the table in its own
        /// schema.
        /// </summary>
        protected override DdlStatements RenameTable(
                string originalName, string desiredName) {

            DdlStatements statements = new DdlStatements();
            statements.Add(string.Format("ALTER TABLE {0}{1} RENAME TO {2}",
                SchemaPrefix, QuoteIdentifier(originalName), QuoteIdentifier(desiredName)));
            return statements;
        }

        public override DdlStatements DropTable(TableInfo table) {
            DdlStatements statements = base.DropTable(table);
            if (!table.HasAutoIncrementingColumn) {
                return statements;
            }
            // Runs after the table drop. Oracle removes the table's triggers along with the table,
            // but the sequence is a separate object and still has to be dropped.
            statements.Combine(DropTrigger(table.Name, null));
            return statements;
        }

        public override DdlStatements DropColumn(string tableName, ColumnInfo column) {
            DdlStatements statements = base.DropColumn(tableName, column);
            if (!column.AutoIncrement) {
                return statements;
            }
            // The trigger statements are placed before the column drop because the trigger body
            // references the auto-incrementing column.
            DdlStatements dropTrigger = DropTrigger(tableName, null);
            dropTrigger.Combine(statements);
            return dropTrigger;
        }

        /// <summary>
        /// For auto-incrementing tables the order is: drop the sequence and triggers under the
        /// renamer's names, then the base statements, then a rebuild under table.Name with no
        /// renamer, so the sequence restarts past the copied data's maximum id.
        /// </summary>
        public override DdlStatements CommitRenamedCopy(IRenamer renamer, TableInfo table) {
            DdlStatements statements = base.CommitRenamedCopy(renamer, table);
            if (table.HasAutoIncrementingColumn) {
                DdlStatements dropTrigger = DropTrigger(table.Name, renamer);
                dropTrigger.Combine(statements);
                statements = dropTrigger;
                statements.Combine(CreateOrReplaceTrigger(
                    table.Name, table.AutoIncrementingColumn.Name, null));
            }
            return statements;
        }

        protected override bool IndicesAreGlobal {
            get {
                return true;
            }
        }

        /// <summary>
        /// Both the index name and the table name take the schema prefix, and ONLINE follows the
        /// column list, e.g. CREATE UNIQUE INDEX "IX_A" ON "T" (...) ONLINE.
        /// </summary>
        public override DdlStatements CreateIndexStatement(
				string tableName, IndexInfo index, bool onlineMode) {

			StringBuilder builder = new StringBuilder("CREATE ");
            if (index.Unique) {
                builder.Append("UNIQUE ");
            }
            builder.Append("INDEX ");
            builder.Append(SchemaPrefix);
            builder.Append(QuoteIdentifier(index.Name));
            builder.Append(" ON ");
            builder.Append(SchemaPrefix);
            builder.Append(QuoteIdentifier(tableName));
            builder.Append(" (");
            AddCommaSeparatedColumnList(builder, index.Columns);
            builder.Append(")");
            if (onlineMode) {
                builder.Append(" ONLINE");
            }
            builder.AppendLine();
            DdlStatements statements = new DdlStatements();
            statements.Add(builder.ToString());
            return statements;
        }

        public override DdlStatements DropIndex(string tableName, IndexInfo index) {
            // An index backing a unique constraint is removed by dropping the constraint through
            // its column list, with DROP INDEX removing the index in the same statement; other
            // indexes use the base statement.
            if (!index.IsUniqueConstraint) {
                return base.DropIndex(tableName, index);
            }

            DdlStatements statements = new DdlStatements();
            statements.Add(string.Format(
                "ALTER TABLE {0}{1} DROP UNIQUE ({2}) DROP INDEX",
                SchemaPrefix, QuoteIdentifier(tableName),
                CommaSeparatedColumnList(index.Columns)));
            return statements;
        }

        public override DdlStatements RenamePrimaryKey(string tableName,
                IndexInfo primaryKey, string newPkName) {

            DdlStatements statements = base.RenamePrimaryKey(tableName,
                primaryKey, newPkName);
            // Appended after the base statements; renames the constraint primaryKey.Name to
            // newPkName on the table.
            statements.Add(string.Format(
                "ALTER TABLE {0}{1} RENAME CONSTRAINT {2} TO {3}",
                SchemaPrefix, QuoteIdentifier(tableName),
                QuoteIdentifier(primaryKey.Name), QuoteIdentifier(newPkName)));
            return statements;
        }

        protected override string DropPrimaryKeyFormat {
            get {
                // DROP INDEX also removes the index that backed the primary key.
                return "ALTER TABLE {0}{1} DROP PRIMARY KEY DROP INDEX";
            }
        }

        protected override string ColumnType(
                TypeDefinition columnType, bool autoIncrement) {

            // autoIncrement is not used here because Oracle auto-increment comes from the sequence
            // and trigger, so every integer kind maps to plain NUMBER. Character types use CHAR
            // length semantics: VARCHAR with length 50 becomes VARCHAR2(50 CHAR), measured in
            // characters rather than bytes.
            switch (columnType.ParamType) {
                case DataHelp.SPParamType.BIGINT:
                case DataHelp.SPParamType.BIT:
                case DataHelp.SPParamType.BYTE:
                case DataHelp.SPParamType.ENUM:
                case DataHelp.SPParamType.INT:
                case DataHelp.SPParamType.MEDIUM:
                case DataHelp.SPParamType.SHORT:
                    return "NUMBER";
                case DataHelp.SPParamType.BINARY:
                    return "RAW(" + columnType.Length + ")";
                case DataHelp.SPParamType.BLOB:
                    return "BLOB";
                case DataHelp.SPParamType.CHAR:
                    return "CHAR(" + columnType.Length + " CHAR)";
                case DataHelp.SPParamType.DATETIME:
                case DataHelp.SPParamType.TIMESTAMP:
                    // Oracle DATE stores time to the second, so DATETIME and TIMESTAMP share it.
                    return "DATE";
                case DataHelp.SPParamType.DECIMAL:
                    // E.g. precision 10 and scale 2 give NUMBER(10, 2).
                    return "NUMBER(" + columnType.Precision + ", " + columnType.Scale + ")";
                case DataHelp.SPParamType.GUID:
                    // 36 characters hold a GUID in its hyphenated text form.
                    return "VARCHAR2(36 CHAR)";
                case DataHelp.SPParamType.NTEXT:
                    return "NCLOB";
                case DataHelp.SPParamType.NVARCHAR:
                    return "NVARCHAR2(" + columnType.Length + ")";
                case DataHelp.SPParamType.TEXT:
                    return "CLOB";
                case DataHelp.SPParamType.VARCHAR:
                    return "VARCHAR2(" + columnType.Length + " CHAR)";
                default:
                    throw new System.ArgumentException(
                        "Unrecognized parameter type for column: " + columnType,
                        "columnType");
            }
        }

        protected override string ModifyColumnTypeFormat {
            get {
                return "ALTER TABLE {0}{1} MODIFY ({2} {3})";
            }
        }

        protected override bool CanConvertDecimalType(
                TypeDefinition sourceType, TypeDefinition targetType) {
            // Only the target type matters: a decimal may be converted in place to another decimal
            // or to any integer type, whatever the source.
            return targetType.ParamType == DataHelp.SPParamType.DECIMAL ||
                DataHelp.SPParam.IsIntegerType(targetType.ParamType);
        }

        public override DdlStatements ChangeColumnDefault(
                string tableName, ColumnInfo column, string newDefault) {
            if (string.IsNullOrEmpty(tableName)) {
                throw new System.ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null) {
                throw new System.ArgumentNullException("column");
            }
            // Plain string comparison, so two null defaults or identical default text produce no
            // statements.
            if (column.DefaultValue == newDefault) {
                // no change required
                return new DdlStatements();
            }

            DdlStatements statements = new DdlStatements();

            // A copy carries the new default so that GetDefault can format it without changing the
            // caller's column; a null default is written as DEFAULT NULL instead.
            ColumnInfo desiredColumn = new ColumnInfo(column);
            desiredColumn.DefaultValue = newDefault;

			string alterQuery = string.Format("ALTER TABLE {0}{1} MODIFY {2} DEFAULT ",
					SchemaPrefix, QuoteIdentifier(tableName),
					QuoteIdentifier(desiredColumn.Name)) +
				(newDefault == null ? "NULL" : GetDefault(desiredColumn));

            statements.Add(alterQuery);
            return statements;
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

            string alterQuery = string.Format("ALTER TABLE {0}{1} MODIFY {2} {3}",
                SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(column.Name),
                nullable ? "NULL" : "NOT NULL");

            statements.Add(alterQuery);
            return statements;
        }

        public override DdlStatements SetColumnAutoIncrement(
                string tableName, ColumnInfo column, bool autoIncrement) {
            if (string.IsNullOrEmpty(tableName)) {
                throw new System.ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null) {
                throw new System.ArgumentNullException("column");
            }
            // Turning auto-increment off drops the sequence and all of the table's triggers;
            // turning it on rebuilds them, starting the sequence past the column's current
            // maximum.
            if (!autoIncrement) {
                return DropTrigger(tableName, null);
            }
            return CreateOrReplaceTrigger(tableName, column.Name, null);
        }

        /// <summary>
        /// Returns true when a change from type1 to type2 needs the column copied by value rather
        /// than altered in place. The checks run in order, and the first one that matches decides.
        /// </summary>
        protected override bool RequiresSingleColumnCopy(
                TypeDefinition type1, TypeDefinition type2) {

            // Any change to or from a CLOB or NCLOB type.
            if (type1.ParamType == DataHelp.SPParamType.TEXT ||
                    type1.ParamType == DataHelp.SPParamType.NTEXT ||
                    type2.ParamType == DataHelp.SPParamType.TEXT ||
                    type2.ParamType == DataHelp.SPParamType.NTEXT) {
                return true;
            }
            // NVARCHAR2 narrowing into VARCHAR2 or CHAR, including the VARCHAR2 used for GUID.
            if (type1.ParamType == DataHelp.SPParamType.NVARCHAR &&
                    (type2.ParamType == DataHelp.SPParamType.VARCHAR ||
                     type2.ParamType == DataHelp.SPParamType.CHAR ||
                     type2.ParamType == DataHelp.SPParamType.GUID)) {
                return true;
            }
            // CHAR into any string type needs a copy only when it shrinks: CHAR(10) to VARCHAR(5)
            // is true, CHAR(5) to VARCHAR(10) is false. Both lengths must be set, or .Value
            // throws.
            if (type1.ParamType == DataHelp.SPParamType.CHAR &&
                    DataHelp.SPParam.IsStringType(type2.ParamType)) {
                return type1.Length.Value > type2.Length.Value;
            }
            // Decimal to decimal needs a copy if the integer digits or the scale shrink. (10,2) to
            // (8,2) gives 8 > 6, so true; (10,2) to (12,3) compares 8 with 9 and 2 with 3, so
            // false.
            if (type1.ParamType == DataHelp.SPParamType.DECIMAL &&
                    type2.ParamType == DataHelp.SPParamType.DECIMAL) {
                int leftHand1 = LeftHandDigits(
                    type1.Precision.Value, type1.Scale.Value);
                int leftHand2 = LeftHandDigits(
                    type2.Precision.Value, type2.Scale.Value);
                return leftHand1 > leftHand2 ||
                    type1.Scale.Value > type2.Scale.Value;
            }
            // Integer NUMBER to NUMBER(p, s), and RAW to BLOB or back, always take the copy path.
            if (DataHelp.SPParam.IsIntegerType(type1.ParamType) &&
                    type2.ParamType == DataHelp.SPParamType.DECIMAL) {
                return true;
            }
            if ((type1.ParamType == DataHelp.SPParamType.BINARY &&
                     type2.ParamType == DataHelp.SPParamType.BLOB) ||
                (type1.ParamType == DataHelp.SPParamType.BLOB &&
                     type2.ParamType == DataHelp.SPParamType.BINARY)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the digits before the decimal point. A negative scale counts as zero, and the
        /// result never goes below zero: (5, 7) gives 0 and (5, -2) gives 5.
        /// </summary>
        private static int LeftHandDigits(int precision, int scale) {
            int left = precision - (scale > 0 ? scale : 0);
            return left < 0 ? 0 : left;
        }

        protected override string GetValueForSingleColumnCopy(
                string columnName, TypeDefinition type1, TypeDefinition type2) {
            // CHAR values are blank-padded to their full length, so RTRIM strips the padding
            // before the value goes into the new column.
            if (type1.ParamType == DataHelp.SPParamType.CHAR) {
                return "RTRIM(" + QuoteIdentifier(columnName) + ")";
            }
            return base.GetValueForSingleColumnCopy(columnName, type1, type2);
        }

        /// <summary>
        /// Drops the target's sequence and triggers before population so copied rows keep their
        /// ids. PostPopulate rebuilds them afterwards, starting the sequence past the copied
        /// maximum.
        /// </summary>
        protected override DdlStatements PrePopulate(
                TableInfo source, TableInfo target, IRenamer renamer) {
            if (!target.HasAutoIncrementingColumn) {
                return new DdlStatements();
            }
            return DropTrigger(target.Name, renamer);
        }

        protected override DdlStatements PostPopulate(
                TableInfo source, TableInfo target, IRenamer renamer) {
            if (!target.HasAutoIncrementingColumn) {
                return new DdlStatements();
            }
            return CreateOrReplaceTrigger(
                target.Name, target.AutoIncrementingColumn.Name, renamer);
        }

        protected override string NowFunction {
            get {
                return "SYSDATE";
            }
        }

        /// <summary>
        /// USER also serves as the owner filter in DropTrigger when no schema prefix is set.
        /// </summary>
        protected override string UserFunction {
            get {
                return "USER";
            }
        }

        /// <summary>
        /// Oracle column syntax puts DEFAULT ahead of NULL or NOT NULL.
        /// </summary>
        protected override bool DefaultBeforeNull {
            get {
                return true;
            }
        }
	}
}
