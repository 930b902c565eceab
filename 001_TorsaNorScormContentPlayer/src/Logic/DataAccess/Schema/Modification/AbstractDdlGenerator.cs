/*
 * Builds database-neutral DDL as DdlStatements batches for creating, renaming, altering and
 * copying tables. Quoting, column types, table renames, index creation and a few SQL templates are
 * left to the per-database subclasses that Create picks. Each generated table name is SchemaPrefix
 * followed by QuoteIdentifier output. Methods build on one another by merging their results with
 * Combine, so Transform(TableInfo, TableInfo) becomes an ordered run of smaller ALTER statements.
 * Virtual Pre/Post hooks return empty batches here so subclasses can add statements around these
 * steps. A table rebuild goes through CreateRenamedCopy, Populate and CommitRenamedCopy with one
 * IRenamer, which keeps the copy's names lined up across the three.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification
{
    /// <summary>
    /// The only instance state is SchemaPrefix; everything else comes from each call's arguments
    /// and the abstract dialect members, so one generator serves any number of tables.
    /// </summary>
    public abstract class AbstractDdlGenerator : IDdlGenerator
    {
        /// <summary>
        /// Shared by all subclasses; it writes debug traces from CanTransform and an info message
        /// when Transform skips a conversion.
        /// </summary>
        private static readonly ILogger Logger =
            LoggingFacade.GetLogger(typeof(AbstractDdlGenerator));

        /// <summary>
        /// Maps each of the four listed Dbms values to its generator; any other value throws
        /// ArgumentOutOfRangeException. The prefix is placed directly in front of quoted names with
        /// no separator, so it must carry its own separator: a prefix of "app." produces app.
        /// followed by the quoted name.
        /// </summary>
        public static AbstractDdlGenerator Create(Dbms persistenceEngine, string schemaPrefix)
        {
            AbstractDdlGenerator gen;
            switch (persistenceEngine)
            {
                case Dbms.SqlServer:
                    gen = new SqlServerDdlGenerator();
                    break;
                case Dbms.Oracle:
                    gen = new OracleDdlGenerator();
                    break;
                case Dbms.MySql:
                    gen = new MySqlDdlGenerator();
                    break;
                case Dbms.PostgreSql:
                    gen = new PostgreSqlDdlGenerator();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(
                        "persistenceEngine",
                        persistenceEngine,
                        "unrecognized persistence engine");
            }
            // A null prefix is stored as an empty string, so a generator made by this factory
            // never has a null SchemaPrefix.
            gen.SchemaPrefix = (schemaPrefix == null) ? "" : schemaPrefix;
            return gen;
        }

        /// <summary>
        /// Wraps a bare name in the dialect's identifier quoting; table, column, index and
        /// constraint names are passed through it before they go into SQL text.
        /// </summary>
        protected abstract string QuoteIdentifier(string identifier);

        /// <summary>
        /// Dialect-specific rename taking raw names; the public RenameTable(TableInfo, string) adds
        /// validation and hooks around it, and CommitRenamedCopy calls it directly with the copy's
        /// renamed name.
        /// </summary>
        protected abstract DdlStatements RenameTable(
            string originalName,
            string desiredName);

        /// <summary>
        /// When true, index names are addressed without a table: DropIndex emits DROP INDEX with
        /// only the prefixed index name, and CreateTable and CommitRenamedCopy send index names
        /// through the renamer. When false, indices are dropped with an ON table clause and keep
        /// their names in copies.
        /// </summary>
        protected abstract bool IndicesAreGlobal { get; }

        /// <summary>
        /// Each call in this class passes false for onlineMode.
        /// </summary>
        public abstract DdlStatements CreateIndexStatement(
            string tableName,
            IndexInfo index,
            bool onlineMode);

        /// <summary>
        /// Returns the SQL type text for a TypeDefinition, and autoIncrement lets the dialect add
        /// its identity syntax. ChangeColumnTypeStatement passes false here, so a type change never
        /// re-declares auto-increment.
        /// </summary>
        protected abstract string ColumnType(
            TypeDefinition columnType,
            bool autoIncrement);

        /// <summary>
        /// Composite format filled by ChangeColumnTypeStatement with {0} schema prefix, {1} quoted
        /// table, {2} quoted column, {3} column type, {4} "NULL" or "NOT NULL" and {5} a DEFAULT
        /// clause or an empty string. A dialect's template may leave some of these out.
        /// </summary>
        protected abstract string ModifyColumnTypeFormat { get; }

        /// <summary>
        /// Returned by GetDefault in place of a stored default of exactly "now".
        /// </summary>
        protected abstract string NowFunction { get; }

        /// <summary>
        /// Returned by GetDefault in place of a stored default of exactly "user".
        /// </summary>
        protected abstract string UserFunction { get; }

        /// <summary>
        /// Decides whether WriteColumnDefinition puts the DEFAULT clause before or after the NULL /
        /// NOT NULL clause.
        /// </summary>
        protected abstract bool DefaultBeforeNull { get; }

        /// <summary>
        /// Prepended verbatim to table names, and to index names when indices are global.
        /// </summary>
        public string SchemaPrefix { get; set; }

        /// <summary>
        /// Text appended after the closing parenthesis of CREATE TABLE; an empty value, as here,
        /// appends nothing, not even the separating space.
        /// </summary>
        protected virtual string ExtraTableProperties => "";

        /// <summary>
        /// Its statements run after the table and all its indices are created. It receives the same
        /// renamer, so a subclass can name extra objects consistently with a renamed copy.
        /// </summary>
        protected virtual DdlStatements PostCreateTable(
            TableInfo table,
            IRenamer renamer)
        {
            return new DdlStatements();
        }

        /// <summary>
        /// Returns the CREATE TABLE statement, then one batch per index, then PostCreateTable
        /// output. With a renamer, the table and its primary-key constraint take the renamer's
        /// names, which is how CreateRenamedCopy builds a shadow table. Example: table T with
        /// columns A, B and key PK_T over A gives CREATE TABLE, the prefix and quoted renamed T,
        /// then A and B definitions on separate lines, then CONSTRAINT with the quoted renamed PK_T
        /// PRIMARY KEY over quoted A, then the closing parenthesis.
        /// </summary>
        public DdlStatements CreateTable(
            TableInfo table,
            IRenamer renamer)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }

            var sqlBuilder = new StringBuilder("CREATE TABLE ");
            sqlBuilder.Append(SchemaPrefix);

            // The possibly renamed name is reused below for every index, so indices are created on
            // the new table and not the original.
            var tableName = Rename(renamer, table.Name);
            sqlBuilder.Append(QuoteIdentifier(tableName));
            sqlBuilder.AppendLine(" (");

            var first = true;
            // OrderedColumns fixes column order in the table; the first flag puts a comma and
            // newline between definitions but not before the first.
            foreach (var column in table.OrderedColumns)
            {
                if (!first)
                {
                    sqlBuilder.AppendLine(",");
                }
                sqlBuilder.Append("    ");
                // Any failure from the dialect's type mapping is rethrown with the column and
                // table names, keeping the original as the inner exception.
                try
                {
                    // includeDefault is true, so a new table gets its DEFAULT clauses at creation
                    // time.
                    WriteColumnDefinition(column, true, sqlBuilder);
                }
                catch (Exception ex)
                {
                    throw new Exception("Caught Exception while writing column " + column.Name + " for table " + table.Name, ex);
                }
                first = false;
            }

            // The primary key is declared inline as a named constraint, and its name goes through
            // the renamer as well, so the copy's key carries the renamed name.
            if (table.PrimaryKey != null)
            {
                sqlBuilder.AppendLine(",");
                sqlBuilder.Append("    CONSTRAINT ");
                var pkName = Rename(renamer, table.PrimaryKey.Name);
                sqlBuilder.Append(QuoteIdentifier(pkName));
                sqlBuilder.Append(" PRIMARY KEY (");
                AddCommaSeparatedColumnList(sqlBuilder, table.PrimaryKey.Columns);
                sqlBuilder.Append(")");
            }

            sqlBuilder.AppendLine();
            sqlBuilder.AppendLine(")");

            if (!string.IsNullOrEmpty(ExtraTableProperties))
            {
                sqlBuilder.Append(" ");
                sqlBuilder.Append(ExtraTableProperties);
            }

            var ret = new DdlStatements();
            ret.Add(sqlBuilder.ToString());

            // Each index becomes a separate statement that runs after the table exists. An index
            // is renamed only when there is a renamer and index names are global; otherwise it
            // keeps its name and is tied to the table through tableName.
            foreach (var index in table.Indices)
            {
                if (renamer == null || !IndicesAreGlobal)
                {
                    ret.Combine(CreateIndexStatement(tableName, index, false));
                }
                else
                {
                    // A new IndexInfo is built rather than changing the existing one, so the
                    // caller's table.Indices keeps its original names.
                    var tempIndex =
                        new IndexInfo(
                            renamer.Rename(index.Name),
                            index.Unique, index.Columns);
                    ret.Combine(CreateIndexStatement(tableName, tempIndex, false));
                }
            }

            // Hook output is appended last, after every index statement.
            ret.Combine(PostCreateTable(table, renamer));

            return ret;
        }

        protected virtual DdlStatements PreRenameTable(
            TableInfo table, string newName)
        {
            return new DdlStatements();
        }

        protected virtual DdlStatements PostRenameTable(
            TableInfo table, string newName)
        {
            return new DdlStatements();
        }

        /// <summary>
        /// Validates, then joins PreRenameTable, the dialect rename and PostRenameTable output in
        /// that order. Both hooks receive the TableInfo, which still carries the old name.
        /// </summary>
        public DdlStatements RenameTable(
            TableInfo table,
            string newName)
        {
            if (table == null)
            {
                throw new ArgumentNullException("table");
            }
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException(
                    "newName must be non-null, non-empty", "newName");
            }

            var ret = PreRenameTable(table, newName);
            ret.Combine(RenameTable(table.Name, newName));
            ret.Combine(PostRenameTable(table, newName));

            return ret;
        }

        /// <summary>
        /// Drops the table by table.Name as given, with no renamer involved, so dropping a renamed
        /// copy needs a TableInfo that carries the copy's name.
        /// </summary>
        public virtual DdlStatements DropTable(
            TableInfo table)
        {
            var ret = new DdlStatements();
            ret.Add("DROP TABLE " + SchemaPrefix + QuoteIdentifier(table.Name));
            return ret;
        }

        /// <summary>
        /// RenameIndex supplies {0} prefix, {1} quoted table, {2} quoted old index name, {3} quoted
        /// new name and {4} the quoted column list. This default uses only the prefix and the two
        /// index names; an overriding dialect can pick up the table or the columns.
        /// </summary>
        protected virtual string RenameIndexFormat =>
            "ALTER INDEX {0}{2} RENAME TO {3}";

        /// <summary>
        /// Reads only index.Name and index.Columns. CommitRenamedCopy therefore passes a temporary
        /// IndexInfo whose Name is the current renamed name, with newName as the name to restore.
        /// RenamePrimaryKey also comes through here.
        /// </summary>
        public virtual DdlStatements RenameIndex(
            string tableName,
            IndexInfo index,
            string newName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (index == null)
            {
                throw new ArgumentNullException("index");
            }
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException(
                    "newName must be non-null, non-empty", "newName");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    RenameIndexFormat,
                    SchemaPrefix,
                    QuoteIdentifier(tableName),
                    QuoteIdentifier(index.Name),
                    QuoteIdentifier(newName),
                    CommaSeparatedColumnList(index.Columns)));
            return ret;
        }

        /// <summary>
        /// Picks one of three statement shapes. Unique constraints use ALTER TABLE ... DROP
        /// CONSTRAINT in every dialect. Global indices use DROP INDEX with the prefixed index name.
        /// Table-scoped indices use DROP INDEX name ON with the prefixed table, so the prefix moves
        /// from the index to the table.
        /// </summary>
        public virtual DdlStatements DropIndex(
            string tableName,
            IndexInfo index)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (index == null)
            {
                throw new ArgumentNullException("index");
            }

            var ret = new DdlStatements();
            if (index.IsUniqueConstraint)
            {
                ret.Add(string.Format("ALTER TABLE {0}{1} DROP CONSTRAINT {2}", SchemaPrefix,
                    QuoteIdentifier(tableName), QuoteIdentifier(index.Name)));
            }
            else if (IndicesAreGlobal)
            {
                ret.Add(string.Format("DROP INDEX {0}{1}", SchemaPrefix, QuoteIdentifier(index.Name)));
            }
            else
            {
                ret.Add(string.Format("DROP INDEX {0} ON {1}{2}", QuoteIdentifier(index.Name), SchemaPrefix,
                    QuoteIdentifier(tableName)));
            }
            return ret;
        }

        /// <summary>
        /// The constraint name and columns come straight from primaryKey, with no renaming.
        /// Example: table Users and key PK_Users over Id and Tenant give ALTER TABLE, then the
        /// prefix and quoted Users, then ADD CONSTRAINT and quoted PK_Users, then PRIMARY KEY with
        /// quoted Id and Tenant separated by a comma.
        /// </summary>
        public DdlStatements CreatePrimaryKey(
            string tableName,
            IndexInfo primaryKey)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (primaryKey == null)
            {
                throw new ArgumentNullException("primaryKey");
            }
            // A key not flagged Unique is rejected before any SQL is built.
            if (!primaryKey.Unique)
            {
                throw new ArgumentException(
                    "primaryKey was not designated unique", "primaryKey");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    "ALTER TABLE {0}{1} ADD CONSTRAINT {2} PRIMARY KEY ({3})",
                    SchemaPrefix,
                    QuoteIdentifier(tableName),
                    QuoteIdentifier(primaryKey.Name),
                    CommaSeparatedColumnList(primaryKey.Columns)));
            return ret;
        }

        /// <summary>
        /// Primary keys are renamed with the same template as indices unless a dialect overrides
        /// this method.
        /// </summary>
        public virtual DdlStatements RenamePrimaryKey(
            string tableName,
            IndexInfo primaryKey,
            string newPkName)
        {
            return RenameIndex(tableName, primaryKey, newPkName);
        }

        /// <summary>
        /// Filled with {0} prefix, {1} quoted table and {2} quoted key name.
        /// </summary>
        protected virtual string DropPrimaryKeyFormat =>
            "ALTER TABLE {0}{1} DROP CONSTRAINT {2}";

        /// <summary>
        /// Validates as CreatePrimaryKey does, including the Unique check.
        /// </summary>
        public virtual DdlStatements DropPrimaryKey(
            string tableName,
            IndexInfo primaryKey)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (primaryKey == null)
            {
                throw new ArgumentNullException("primaryKey");
            }
            if (!primaryKey.Unique)
            {
                throw new ArgumentException(
                    "primaryKey was not designated unique", "primaryKey");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    DropPrimaryKeyFormat,
                    SchemaPrefix,
                    QuoteIdentifier(tableName),
                    QuoteIdentifier(primaryKey.Name)));
            return ret;
        }

        /// <summary>
        /// A column can join a populated table only if it is not auto-incrementing and existing
        /// rows can get a value, because it is nullable, has a DEFAULT or has an AddColumnDefault
        /// to fill with. Example: a NOT NULL column with no DefaultValue but AddColumnDefault "0"
        /// qualifies; the same column without AddColumnDefault does not.
        /// </summary>
        private static bool CanColumnBeAddedToExistingTable(ColumnInfo column)
        {
            return !column.AutoIncrement && (column.Nullable || column.DefaultValue != null || column.AddColumnDefault != null);
        }

        /// <summary>
        /// Emits one ALTER TABLE ... ADD with the full column definition, DEFAULT included. It
        /// checks addability itself because the three-argument AddColumn reaches it without passing
        /// through the two-argument overload's check.
        /// </summary>
        private DdlStatements DoAddColumn(string tableName, ColumnInfo column)
        {
            if (!CanColumnBeAddedToExistingTable(column))
            {
                throw new InvalidOperationException(
                    "Cannot add auto-incrementing columns or non-nullable columns with no defaults to existing tables.");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    "ALTER TABLE {0}{1} ADD {2}",
                    SchemaPrefix, QuoteIdentifier(tableName), ColumnDefinition(column, true)));
            return ret;
        }

        /// <summary>
        /// When AddColumnDefault is set, the column goes through the SPParam overload, which fills
        /// existing rows from a parameter. Otherwise a plain ALTER TABLE ADD is enough, because the
        /// column is nullable or carries a DEFAULT.
        /// </summary>
        public DdlStatements AddColumn(string tableName, ColumnInfo column)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            if (!CanColumnBeAddedToExistingTable(column))
            {
                throw new InvalidOperationException(
                    "Cannot add auto-incrementing columns or non-nullable columns with no defaults to existing tables.");
            }

            if (column.AddColumnDefault != null)
            {
                // Clearing AddColumnDefault on the clone makes the overload's addability check
                // fail for a NOT NULL column with no DEFAULT, and that failure is what makes the
                // overload add it as nullable first.
                var clone = new ColumnInfo(column).SetAddColumnDefault(null);
                // The fill value travels as a parameter named after the column, typed with the
                // column's ParamType.
                var defaultParam = new SPParam(column.Name, column.AddColumnDefault, column.ParamType);
                return AddColumn(tableName, clone, defaultParam);
            }

            return DoAddColumn(tableName, column);
        }

        /// <summary>
        /// Adds the column, sets every existing row to the parameter value with an UPDATE, then
        /// tightens nullability again if it had to be relaxed. Example: a NOT NULL column Score
        /// with no DEFAULT and fill value 0 is added as NULL, then filled through an UPDATE that
        /// sets the quoted Score to the parameter, then set back to NOT NULL through
        /// SetColumnNullability.
        /// </summary>
        public DdlStatements AddColumn(string tableName, ColumnInfo column, SPParam defaultValue)
        {
            if (defaultValue == null)
            {
                throw new ArgumentNullException();
            }

            // The clone keeps the caller's ColumnInfo unchanged while nullability is relaxed.
            var colClone = new ColumnInfo(column);
            colClone.AddColumnDefault = null;

            // A NOT NULL column with no DEFAULT is added as nullable, since the table may already
            // have rows that would have no value.
            if (!CanColumnBeAddedToExistingTable(column))
            {
                colClone.Nullable = true;
            }

            var ret = DoAddColumn(tableName, colClone);

            // The UPDATE has no WHERE clause, so every row present at the ADD receives the value.
            // The SPParam is attached to this statement and referenced through its
            // ParamPrefixedName.
            ret.Add(String.Format(@"
                UPDATE
                    {0}{1}
                SET
                    {2} = {3}
            ", SchemaPrefix, QuoteIdentifier(tableName), QuoteIdentifier(column.Name),
                defaultValue.ParamPrefixedName), defaultValue);

            // Restores the requested nullability in SQL; the assignment after it only keeps the
            // in-memory clone in step with the emitted statements.
            if (colClone.Nullable != column.Nullable)
            {
                ret.Combine(SetColumnNullability(tableName, colClone, column.Nullable));
                colClone.Nullable = column.Nullable;
            }
            return ret;
        }

        /// <summary>
        /// A single ALTER TABLE ... DROP COLUMN; Transform(TableInfo) calls it after its
        /// primary-key and index drops.
        /// </summary>
        public virtual DdlStatements DropColumn(
            string tableName,
            ColumnInfo column)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    "ALTER TABLE {0}{1} DROP COLUMN {2}", SchemaPrefix,
                    QuoteIdentifier(tableName),
                    QuoteIdentifier(column.Name)));
            return ret;
        }

        /// <summary>
        /// When true, CanConvertTypes accepts changing any string type to GUID; a dialect returning
        /// false refuses that change.
        /// </summary>
        protected virtual bool AreGuidsVarchars => true;

        /// <summary>
        /// Consulted only when the source type is UNKNOWN and no earlier rule in CanConvertTypes
        /// matched; this default refuses.
        /// </summary>
        protected virtual bool CanConvertUnknownType(
            TypeDefinition unknownType, TypeDefinition targetType)
        {
            return false;
        }

        /// <summary>
        /// Consulted only for a DECIMAL source. This default allows DECIMAL to DECIMAL and refuses
        /// everything else, such as DECIMAL to an integer type.
        /// </summary>
        protected virtual bool CanConvertDecimalType(
            TypeDefinition sourceType, TypeDefinition targetType)
        {
            return targetType.ParamType == SPParamType.DECIMAL;
        }

        /// <summary>
        /// Decides whether a column of type1 can be changed in place to type2 by trying rules in
        /// order and returning at the first match; the rules are directional. Example: an integer
        /// type to DECIMAL passes the integer-to-decimal rule, but DECIMAL to an integer passes
        /// only if a dialect's CanConvertDecimalType allows it. A pair no rule covers, such as a
        /// date/time type to a string type, is refused.
        /// </summary>
        public bool CanConvertTypes(
            TypeDefinition type1, TypeDefinition type2)
        {
            // Equal definitions always convert, including UNKNOWN types and types no other rule
            // mentions.
            if (type1.Equals(type2))
            {
                return true;
            }

            if (SPParam.IsIntegerType(type1.ParamType) &&
                SPParam.IsIntegerType(type2.ParamType))
            {
                return true;
            }

            // no default canConvert here because if it's known to be
            // false, it's known to be false, default is no longer true
            if (type1.ParamType == SPParamType.DECIMAL &&
                CanConvertDecimalType(type1, type2))
            {
                return true;
            }

            if (SPParam.IsIntegerType(type1.ParamType) &&
                type2.ParamType == SPParamType.DECIMAL)
            {
                return true;
            }

            // BINARY and BLOB convert in both directions, and the BINARY-to-BINARY rule covers two
            // BINARY definitions that are not Equal.
            if (type1.ParamType == SPParamType.BINARY &&
                type2.ParamType == SPParamType.BLOB)
            {
                return true;
            }

            if (type1.ParamType == SPParamType.BLOB &&
                type2.ParamType == SPParamType.BINARY)
            {
                return true;
            }

            if (type1.ParamType == SPParamType.BINARY &&
                type2.ParamType == SPParamType.BINARY)
            {
                return true;
            }

            if (SPParam.IsStringType(type1.ParamType) &&
                SPParam.IsStringType(type2.ParamType))
            {
                return true;
            }

            // Only string to GUID is listed; GUID to a string type is refused unless the
            // definitions are equal.
            if (AreGuidsVarchars && SPParam.IsStringType(type1.ParamType) &&
                type2.ParamType == SPParamType.GUID)
            {
                return true;
            }

            if (SPParam.IsDateTimeType(type1.ParamType) &&
                SPParam.IsDateTimeType(type2.ParamType))
            {
                return true;
            }

            if (type1.ParamType == SPParamType.UNKNOWN && CanConvertUnknownType(type1, type2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// When true, Transform changes a column's type by copying into a placeholder column rather
        /// than altering the column in place; this default always alters in place.
        /// </summary>
        protected virtual bool RequiresSingleColumnCopy(
            TypeDefinition type1, TypeDefinition type2)
        {
            return false;
        }

        public DdlStatements ChangeColumnType(
            string tableName,
            ColumnInfo column,
            TypeDefinition type)
        {
            var ret = new DdlStatements();
            ret.Add(ChangeColumnTypeStatement(tableName, column, type));
            return ret;
        }

        /// <summary>
        /// Builds one statement from ModifyColumnTypeFormat that restates the whole column: new
        /// type, current nullability and current DEFAULT. Callers therefore set nullability and
        /// default through the ColumnInfo they pass. SetColumnNullability passes a clone with a new
        /// Nullable, and Transform clears the default first so the new type is emitted without the
        /// old DEFAULT.
        /// </summary>
        protected string ChangeColumnTypeStatement(string tableName,
            ColumnInfo column, TypeDefinition type)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            // Auto-increment columns are rejected; Transform(TableInfo) clears AutoIncrement on
            // its working copies before its columns reach this point.
            if (column.AutoIncrement)
            {
                throw new ArgumentException("Cannot change the type of auto-incrementing column.");
            }
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // The conversion rules run before any SQL text is built, so an unsupported change
            // throws without emitting anything.
            if (!CanConvertTypes(column.TypeDefinition, type))
            {
                throw new InvalidOperationException(
                    "Cannot perform column type change");
            }

            var newCol = new ColumnInfo(column);
            newCol.TypeDefinition = type;

            return string.Format(
                ModifyColumnTypeFormat,
                SchemaPrefix,
                QuoteIdentifier(tableName),
                QuoteIdentifier(column.Name),
                ColumnType(type, false),
                column.Nullable ? "NULL" : "NOT NULL",
                column.DefaultValue != null ?
                    "DEFAULT " + GetDefault(column) : "");
        }

        /// <summary>
        /// Expressed as a type change to the same type, so the emitted statement also restates the
        /// column's type and its DEFAULT alongside the new nullability.
        /// </summary>
        public virtual DdlStatements SetColumnNullability(
            string tableName,
            ColumnInfo column,
            bool nullable)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            var newCol = new ColumnInfo(column);
            newCol.Nullable = nullable;

            return ChangeColumnType(tableName, newCol, newCol.TypeDefinition);
        }

        /// <summary>
        /// Emits ALTER TABLE ... ALTER for the column, followed by DROP DEFAULT when newDefault is
        /// null, otherwise by SET DEFAULT and the GetDefault rendering. Example: newDefault "now"
        /// gives SET DEFAULT followed by the dialect's NowFunction text; newDefault it's on a
        /// VARCHAR column gives SET DEFAULT 'it''s'.
        /// </summary>
        public virtual DdlStatements ChangeColumnDefault(
            string tableName,
            ColumnInfo column,
            string newDefault)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            var newCol = new ColumnInfo(column);
            newCol.DefaultValue = newDefault;

            var modStr = string.Format("ALTER TABLE {0}{1} ALTER {2} ", SchemaPrefix,
                QuoteIdentifier(tableName), QuoteIdentifier(newCol.Name));
            if (newCol.DefaultValue == null)
            {
                modStr += "DROP DEFAULT";
            }
            else
            {
                modStr += "SET DEFAULT " + GetDefault(newCol);
            }

            var ret = new DdlStatements();
            ret.Add(modStr);
            return ret;
        }

        /// <summary>
        /// Uses reflection to see whether the runtime subclass overrides
        /// SetColumnAutoIncrement(string, ColumnInfo, bool). If the public method found on the
        /// concrete type is still declared by this class, no dialect implementation exists and the
        /// call would throw NotSupportedException. The result decides whether table transforms may
        /// ignore auto-increment differences and whether Transform resets auto-increment.
        /// </summary>
        private bool CanModifyAutoIncrement
        {
            get
            {
                var argTypes = new[] { typeof(string), typeof(ColumnInfo), typeof(bool) };
                var method = GetType().GetMethod("SetColumnAutoIncrement", argTypes);
                return method.DeclaringType != typeof(AbstractDdlGenerator);
            }
        }

        /// <summary>
        /// Not supported at this level; Transform(TableInfo) calls it only when
        /// CanModifyAutoIncrement reports an override.
        /// </summary>
        public virtual DdlStatements SetColumnAutoIncrement(
            string tableName,
            ColumnInfo column,
            bool autoIncrement)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Emits the RENAME COLUMN form; a dialect with different syntax overrides this method.
        /// </summary>
        public virtual DdlStatements RenameColumn(
            string tableName,
            ColumnInfo column,
            string newName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentException(
                    "newName must be non-null, non-empty", "newName");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    "ALTER TABLE {0}{1} RENAME COLUMN {2} TO {3}", SchemaPrefix,
                    QuoteIdentifier(tableName),
                    QuoteIdentifier(column.Name),
                    QuoteIdentifier(newName)));
            return ret;
        }

        /// <summary>
        /// Filled with {0} prefix, {1} quoted from-table, {2} quoted constraint name, {3}
        /// from-columns, {4} quoted to-table and {5} to-columns. Both tables take the same schema
        /// prefix.
        /// </summary>
        protected virtual string AddForeignKeyFormat =>
            "ALTER TABLE {0}{1} ADD CONSTRAINT {2} FOREIGN KEY ({3}) REFERENCES {0}{4} ({5})";

        public virtual DdlStatements CreateForeignKey(
            ForeignKeyInfo foreignKey)
        {
            if (foreignKey == null)
            {
                throw new ArgumentNullException("foreignKey");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    AddForeignKeyFormat,
                    SchemaPrefix,
                    QuoteIdentifier(foreignKey.FromTable),
                    QuoteIdentifier(foreignKey.Name),
                    CommaSeparatedColumnList(foreignKey.FromColumns),
                    QuoteIdentifier(foreignKey.ToTable),
                    CommaSeparatedColumnList(foreignKey.ToColumns)));
            return ret;
        }

        protected virtual string DropForeignKeyFormat =>
            "ALTER TABLE {0}{1} DROP CONSTRAINT {2}";

        /// <summary>
        /// Not virtual; dialects change only DropForeignKeyFormat, which is filled with {0} prefix,
        /// {1} quoted from-table and {2} quoted constraint name.
        /// </summary>
        public DdlStatements DropForeignKey(
            ForeignKeyInfo foreignKey)
        {
            if (foreignKey == null)
            {
                throw new ArgumentNullException("foreignKey");
            }

            var ret = new DdlStatements();
            ret.Add(
                string.Format(
                    DropForeignKeyFormat,
                    SchemaPrefix,
                    QuoteIdentifier(foreignKey.FromTable),
                    QuoteIdentifier(foreignKey.Name)));
            return ret;
        }

        /// <summary>
        /// Succeeds in two ways: convertible types with no auto-increment on either side, or equal
        /// types with matching auto-increment. ignoreAutoIncrement removes the auto-increment
        /// condition from both. Example: an auto-increment INT to an auto-increment INT passes the
        /// second rule, while an auto-increment INT to BIGINT fails unless ignoreAutoIncrement is
        /// set.
        /// </summary>
        public bool CanTransform(
            ColumnInfo column1,
            ColumnInfo column2,
            bool ignoreAutoIncrement)
        {
            if (column1 == null)
            {
                throw new ArgumentNullException("column1");
            }
            if (column2 == null)
            {
                throw new ArgumentNullException("column2");
            }

            var dti1 = column1.TypeDefinition;
            var dti2 = column2.TypeDefinition;
            if (CanConvertTypes(dti1, dti2) &&
                (ignoreAutoIncrement || !column1.AutoIncrement && !column2.AutoIncrement))
            {
                return true;
            }
            if (dti1.Equals(dti2) && (
                ignoreAutoIncrement || column1.AutoIncrement == column2.AutoIncrement))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Source expression used when copying a column into a new type, both in Transform's
        /// placeholder copy and in Populate. This default is the bare quoted column, which leaves
        /// any conversion to the database.
        /// </summary>
        protected virtual string GetValueForSingleColumnCopy(
            string columnName,
            TypeDefinition type1,
            TypeDefinition type2)
        {
            return QuoteIdentifier(columnName);
        }

        /// <summary>
        /// Its statements run before any other statement of a single-column transform.
        /// </summary>
        protected virtual DdlStatements PreTransform(
            string tableName,
            ColumnInfo column1,
            ColumnInfo column2)
        {
            return new DdlStatements();
        }

        /// <summary>
        /// Turns column1 (current) into column2 (target) on tableName through ordered steps: type
        /// change, default change, NULL back-fill, nullability, then rename. tmpCol tracks the
        /// column's state in the database so each step sees what earlier ones changed. tableName
        /// must already be the final table name, since Transform(TableInfo) calls this after
        /// renaming the table.
        /// </summary>
        protected DdlStatements Transform(
            string tableName,
            ColumnInfo column1,
            ColumnInfo column2)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(
                    "tableName must be non-null, non-empty", "tableName");
            }
            // With ignoreAutoIncrement false, both columns must be free of auto-increment unless
            // their types and flags are equal; Transform(TableInfo) meets this by clearing the
            // flags on its copies.
            if (!CanTransform(column1, column2, false))
            {
                throw new InvalidOperationException(
                    "Cannot transform the given columns (" +
                    column1 + "; " + column2 + ") on table " +
                    tableName);
            }

            var ret = PreTransform(tableName, column1, column2);

            var tmpCol = new ColumnInfo(column1);
            if (!tmpCol.TypeDefinition.Equals(column2.TypeDefinition))
            {
                // Copy path: add a nullable placeholder with no default, copy values in through
                // GetValueForSingleColumnCopy, drop the original, then rename the placeholder to
                // column2's name. Nullability and default are relaxed because rows exist before
                // the values arrive, and later steps in this method restore column2's default and
                // nullability.
                if (RequiresSingleColumnCopy(
                    tmpCol.TypeDefinition, column2.TypeDefinition))
                {
                    var newCol = new ColumnInfo(column2);
                    newCol.Name = "ddl__generator__placeholder__";
                    newCol.DefaultValue = null;
                    newCol.Nullable = true; // have to, because we don't have data at this point

                    // A nullable column with no default is a plain ADD. If column2 carries
                    // AddColumnDefault, AddColumn also adds a fill UPDATE, which the copy below
                    // then overwrites.
                    ret.Combine(AddColumn(tableName, newCol));

                    // No WHERE clause, so every row receives its converted value from the original
                    // column.
                    ret.Add(
                        string.Format(
                            @"
                        UPDATE
                            {0}{1}
                        SET
                            ddl__generator__placeholder__ = {2}
                    ",
                            SchemaPrefix, QuoteIdentifier(tableName),
                            GetValueForSingleColumnCopy(
                                column1.Name,
                                column1.TypeDefinition,
                                column2.TypeDefinition)));

                    // The original must be dropped before the placeholder can take its name.
                    ret.Combine(DropColumn(tableName, column1));

                    ret.Combine(RenameColumn(tableName, newCol, column2.Name));

                    // in memory update...matches database update above
                    newCol.Name = column2.Name;
                    // tmpCol now describes the placeholder, so its nullable, default-free state
                    // drives the default and nullability steps below.
                    tmpCol = newCol;
                }
                else if (column1.TypeDefinition.ParamType.Equals(SPParamType.NVARCHAR) && column2.TypeDefinition.ParamType.Equals(SPParamType.VARCHAR) &&
                         UpgradeFacilities.Instance.Target.IsMySQL)
                {
                    // For an NVARCHAR-to-VARCHAR change when UpgradeFacilities reports a MySQL
                    // target, no statement is emitted and tmpCol keeps its old type; only this
                    // message records the skip.
                    Logger.Info(tableName + "." +
                                column1.Name + " will not be converted from an Engine " + SPParamType.NVARCHAR +
                                " to a " + SPParamType.VARCHAR);
                }
                else
                {
                    // The default is dropped first because ChangeColumnTypeStatement restates
                    // DEFAULT from the column it is given. With tmpCol's default cleared, the type
                    // change carries no DEFAULT, and the next step sets column2's default.
                    if (tmpCol.DefaultConstraint != null || tmpCol.DefaultValue != null)
                    {
                        ret.Combine(ChangeColumnDefault(tableName, tmpCol, null));
                        tmpCol.DefaultConstraint = null;
                        tmpCol.DefaultValue = null;
                    }
                    ret.Combine(ChangeColumnType(tableName, tmpCol, column2.TypeDefinition));
                    tmpCol.TypeDefinition = column2.TypeDefinition;
                }
            }

            // Compared through DefaultValuesAreEquivalent rather than text equality; after an
            // in-place type change tmpCol has no default, so any default on column2 is added back
            // here.
            if (!tmpCol.DefaultValuesAreEquivalent(column2))
            {
                ret.Combine(ChangeColumnDefault(tableName, tmpCol, column2.DefaultValue));
                tmpCol.DefaultConstraint = null;
                tmpCol.DefaultValue = column2.DefaultValue;
            }

            // Fills NULLs before a NOT NULL change so existing NULL rows do not block it, and runs
            // only when a default exists. Example: column Status with default new gives an UPDATE
            // that sets the quoted Status to @Status where it IS NULL, with @Status bound to
            // DefaultValueAsObject.
            if (tmpCol.Nullable && !column2.Nullable && tmpCol.DefaultValue != null)
            {
                var updateStr =
                    string.Format(
                        @"
                    UPDATE
                        {0}{1}
                    SET
                        {3} = @{2}
                    WHERE
                        {3} IS NULL
                ",
                        SchemaPrefix, QuoteIdentifier(tableName), tmpCol.Name, QuoteIdentifier(tmpCol.Name));

                ret.Add(updateStr,
                    new SPParam(tmpCol.Name, tmpCol.DefaultValueAsObject, tmpCol.ParamType));
            }

            // The in-memory flag follows so later logic sees the final nullability.
            if (tmpCol.Nullable != column2.Nullable)
            {
                ret.Combine(SetColumnNullability(
                    tableName, tmpCol, column2.Nullable));
                tmpCol.Nullable = column2.Nullable;
            }

            // Compared ignoring case, so a target that differs only in letter case, such as userId
            // to UserId, is not renamed.
            if (
                !String.Equals(tmpCol.Name, column2.Name, StringComparison.OrdinalIgnoreCase)
                )
            {
                ret.Combine(RenameColumn(tableName, tmpCol, column2.Name));
            }

            // The hook receives the original column1 and column2, not the tracked tmpCol.
            ret.Combine(PostTransform(tableName, column1, column2));

            return ret;
        }

        protected virtual DdlStatements PostTransform(
            string tableName,
            ColumnInfo column1,
            ColumnInfo column2)
        {
            return new DdlStatements();
        }

        /// <summary>
        /// Every target column that already exists in table1 must be transformable, and
        /// auto-increment differences are ignored only when the dialect can modify auto-increment.
        /// Every new column must be addable to a populated table. Columns found only in table1 are
        /// not checked, since Transform drops them. Returns false at the first failure and logs the
        /// column.
        /// </summary>
        public bool CanTransform(TableInfo table1, TableInfo table2)
        {
            if (table1 == null)
            {
                throw new ArgumentNullException("table1");
            }
            if (table2 == null)
            {
                throw new ArgumentNullException("table2");
            }

            Logger.DebugFormat("Checking transformability of {0}", table1.Name);

            foreach (var col2 in table2.OrderedColumns)
            {
                if (table1.HasColumn(col2.Name))
                {
                    var col1 = table1.GetColumn(col2.Name);
                    if (!CanTransform(col1, col2, CanModifyAutoIncrement))
                    {
                        Logger.DebugFormat(
                            "Cannot transform ({0}) on table {1}", col1, table1.Name);
                        return false;
                    }
                }
                else
                {
                    if (!CanColumnBeAddedToExistingTable(col2))
                    {
                        Logger.DebugFormat(
                            "Cannot add column ({0}) to {1}", col2, table1.Name);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when a column is added or removed, a shared column changes type, or the
        /// primary keys differ in presence or by Equals. A change only to defaults, nullability or
        /// secondary indices returns false; for example, two tables identical except for one
        /// column's nullability give false.
        /// </summary>
        public bool TransformationRequiresInternalCopy(
            TableInfo table1, TableInfo table2)
        {
            foreach (var col2 in table2.OrderedColumns)
            {
                if (!table1.HasColumn(col2.Name))
                {
                    return true;
                }

                var col1 = table1.GetColumn(col2.Name);
                if (!col1.TypeDefinition.Equals(col2.TypeDefinition))
                {
                    return true;
                }
            }

            foreach (var col1 in table1.OrderedColumns)
            {
                if (!table2.HasColumn(col1.Name))
                {
                    return true;
                }
            }

            // Both keys absent skips this block; exactly one present returns true; both present
            // but not Equal returns true.
            if (table1.HasPrimaryKey || table2.HasPrimaryKey)
            {
                if (!(table1.HasPrimaryKey && table2.HasPrimaryKey))
                {
                    return true;
                }

                if (!table1.PrimaryKey.Equals(table2.PrimaryKey))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Its statements run before the INSERT ... SELECT.
        /// </summary>
        protected virtual DdlStatements PrePopulate(
            TableInfo source,
            TableInfo target,
            IRenamer renamer)
        {
            return new DdlStatements();
        }

        public DdlStatements Populate(
            TableInfo source,
            TableInfo target,
            IRenamer renamer)
        {
            // Holds one SPParam per parameter placeholder in creation order, all passed with the
            // single INSERT.
            var sqlParams = new ArrayList();
            IList<string> columns = new List<string>();
            IList<string> values = new List<string>();
            foreach (var col in target.OrderedColumns)
            {
                columns.Add(QuoteIdentifier(col.Name));

                if (source.HasColumn(col.Name))
                {
                    var sourceCol = source.GetColumn(col.Name);
                    var value = GetValueForSingleColumnCopy(
                        col.Name,
                        sourceCol.TypeDefinition,
                        col.TypeDefinition);
                    // COALESCE puts the target default in place of NULL source values, so NULLs
                    // coming from a nullable source column are replaced whenever the target
                    // defines a default.
                    if (sourceCol.Nullable && col.HasDefault)
                    {
                        value = "COALESCE(" + value + ", @" + col.Name + ")";
                        sqlParams.Add(new SPParam(
                            col.Name, col.DefaultValueAsObject, col.ParamType));
                    }
                    values.Add(value);
                }
                else
                {
                    // A column absent from the source gets its default through a parameter if it
                    // has one, otherwise a null parameter if it allows NULL.
                    if (col.HasDefault)
                    {
                        values.Add("@" + col.Name);
                        sqlParams.Add(
                            new SPParam(
                                col.Name,
                                col.DefaultValueAsObject,
                                col.ParamType));
                    }
                    else if (col.Nullable)
                    {
                        values.Add("@" + col.Name);
                        sqlParams.Add(new SPParam(col.Name, null, col.ParamType));
                    }
                    else if (!col.Nullable)
                    {
                        throw new InvalidOperationException(
                            string.Format(
                                "Cannot populate non-nullable/non-defaultable column without source data: {0}.{1}",
                                target.Name, col.Name));
                    }
                }
            }

            // The two lists stay aligned by position, because each target column adds exactly one
            // entry to both or throws.
            var columnList = string.Join(",\n                    ", columns);
            var valuesList = string.Join(",\n                    ", values);
            // Only the target name goes through the renamer; the source name is used as given,
            // after the prefix.
            var targetName = Rename(renamer, target.Name);

            var sql = string.Format(@"
                INSERT INTO {0}{1} (
                    {2}
                )
                SELECT
                    {3}
                FROM
                    {0}{4}
            ", SchemaPrefix, targetName, columnList, valuesList, source.Name);
            // Final order is PrePopulate output, then the INSERT with its parameters, then
            // PostPopulate output.
            var ret = PrePopulate(source, target, renamer);
            ret.Add(sql, sqlParams);
            ret.Combine(PostPopulate(source, target, renamer));
            return ret;
        }

        protected virtual DdlStatements PostPopulate(
            TableInfo source,
            TableInfo target,
            IRenamer renamer)
        {
            return new DdlStatements();
        }

        /// <summary>
        /// Alters table1 in place into table2. First it drops changed or removed primary-key and
        /// index objects and removed columns, then it renames the table. It then adds new columns,
        /// transforms shared ones under table2's name, and recreates the key and indices.
        /// Auto-increment is switched off at the start and back on at the end when needed. The
        /// drops come first so indices on altered columns are gone before those columns change.
        /// </summary>
        public virtual DdlStatements Transform(
            TableInfo table1,
            TableInfo table2)
        {
            if (!CanTransform(table1, table2))
            {
                throw new InvalidOperationException(
                    "Cannot transform the given tables (" +
                    table1.Name + " -> " + table2.Name + ")");
            }

            // Receives only primary keys that are dropped or renamed; these drive
            // DisableAutoIncrementForAffectedIndexes below.
            IList<IndexInfo> affectedIndices = new List<IndexInfo>();

            var ret = new DdlStatements();

            // Names of shared columns whose definitions differ apart from auto-increment; an index
            // over any of them is rebuilt even if its own definition is unchanged.
            var alteredColumns = ColumnsToAlter(table1, table2);

            if (table1.PrimaryKey != null)
            {
                // The key is dropped when it is removed, its columns differ, or it covers an
                // altered column. It is only renamed when just its name differs, compared ignoring
                // case.
                if (table2.PrimaryKey == null ||
                    !table2.PrimaryKey.ColumnsEqual(table1.PrimaryKey.Columns) ||
                    IndexHasOneOf(table2.PrimaryKey, alteredColumns))
                {
                    affectedIndices.Add(table1.PrimaryKey);
                    ret.Combine(DropPrimaryKey(table1.Name, table1.PrimaryKey));
                }
                else if (!string.Equals(table1.PrimaryKey.Name, table2.PrimaryKey.Name, StringComparison.OrdinalIgnoreCase))
                {
                    affectedIndices.Add(table1.PrimaryKey);
                    ret.Combine(RenamePrimaryKey(table1.Name, table1.PrimaryKey, table2.PrimaryKey.Name));
                }
            }
            foreach (var index in table1.Indices)
            {
                // Indices are matched by name. One is dropped when it is missing from table2,
                // differs, or covers an altered column, and the same conditions recreate it below.
                if (!table2.HasIndex(index.Name) ||
                    !index.Equals(table2.GetIndex(index.Name)) ||
                    IndexHasOneOf(index, alteredColumns))
                {
                    ret.Combine(DropIndex(table1.Name, index));
                }
            }
            foreach (var col in table1.OrderedColumns)
            {
                if (!table2.HasColumn(col.Name))
                {
                    ret.Combine(DropColumn(table1.Name, col));
                }
            }

            // Compared ignoring case, so a table name that changes only in letter case is not
            // renamed.
            if (table1.Name.ToLowerInvariant() != table2.Name.ToLowerInvariant())
            {
                ret.Combine(RenameTable(table1, table2.Name));
            }

            // After the rename, table2.Name is the table's current name, so each statement below
            // uses it.
            foreach (var col in table2.OrderedColumns)
            {
                if (!table1.HasColumn(col.Name))
                {
                    ret.Combine(AddColumn(table2.Name, col));
                }
                else
                {
                    // t1Col copies table2's column and t2Col copies table1's. Both have
                    // AutoIncrement cleared so they pass the column CanTransform check, and
                    // Transform gets them as current t2Col and target t1Col. Auto-increment is
                    // restored separately at the end.
                    var t1Col = new ColumnInfo(col);
                    t1Col.AutoIncrement = false;
                    var t2Col = new ColumnInfo(table1.GetColumn(col.Name));
                    t2Col.AutoIncrement = false;
                    ret.Combine(
                        Transform(
                            table2.Name,
                            t2Col,
                            t1Col));
                }
            }

            // Mirrors the drop condition above, so a key that was only renamed is not created
            // again.
            if (table2.PrimaryKey != null &&
                (table1.PrimaryKey == null ||
                 !table2.PrimaryKey.ColumnsEqual(table1.PrimaryKey.Columns) ||
                 IndexHasOneOf(table2.PrimaryKey, alteredColumns)))
            {
                ret.Combine(CreatePrimaryKey(table2.Name, table2.PrimaryKey));
            }
            foreach (var index in table2.Indices)
            {
                if (!table1.HasIndex(index.Name) ||
                    !index.Equals(table1.GetIndex(index.Name)) || IndexHasOneOf(index, alteredColumns))
                {
                    ret.Combine(CreateIndexStatement(table2.Name, index, false));
                }
            }

            // Runs only when a primary key was dropped or renamed and the dialect implements
            // SetColumnAutoIncrement. Prepend puts auto-increment removal on the key's columns
            // ahead of every statement, the key drop included. The loop then turns auto-increment
            // back on for each auto-increment column of table2, after the key is recreated. If no
            // key is affected, auto-increment is not touched here.
            if (CanModifyAutoIncrement && affectedIndices.Count > 0)
            {
                ret.Prepend(DisableAutoIncrementForAffectedIndexes(affectedIndices, table1));
                foreach (var col in table2.OrderedColumns)
                {
                    if (col.AutoIncrement)
                    {
                        ret.Combine(SetColumnAutoIncrement(table2.Name, col, true));
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Looks up each key column by name in the original table, and only columns marked
        /// auto-increment there produce statements. They use the original table name because these
        /// statements are prepended and run before the rename.
        /// </summary>
        private DdlStatements DisableAutoIncrementForAffectedIndexes(IList<IndexInfo> affectedIndices, TableInfo table)
        {
            var ret = new DdlStatements();
            foreach (var ix in affectedIndices)
            {
                foreach (var c in ix.Columns)
                {
                    var column = table.GetColumn(c);
                    if (column.AutoIncrement)
                    {
                        ret.Combine(SetColumnAutoIncrement(table.Name, column, false));
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Compares copies with AutoIncrement cleared, so a change to that flag alone does not mark
        /// a column as altered; added and removed columns are not included. The set ignores case,
        /// so IndexHasOneOf matches names regardless of letter case.
        /// </summary>
        private static ICollection<string> ColumnsToAlter(TableInfo table1, TableInfo table2)
        {
            ICollection<string> altered = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var col in table2.OrderedColumns)
            {
                if (table1.HasColumn(col.Name))
                {
                    var t1Col = new ColumnInfo(col);
                    t1Col.AutoIncrement = false;
                    var t2Col = new ColumnInfo(table1.GetColumn(col.Name));
                    t2Col.AutoIncrement = false;

                    if (!t1Col.Equals(t2Col))
                    {
                        altered.Add(t1Col.Name);
                    }
                }
            }
            return altered;
        }

        /// <summary>
        /// Returns true at the first shared column; an index with no columns returns false.
        /// </summary>
        private static bool IndexHasOneOf(IndexInfo index, ICollection<string> columns)
        {
            foreach (var c in index.Columns)
            {
                if (columns.Contains(c))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// With no renamer the name passes through unchanged, which is how CreateTable and Populate
        /// handle ordinary, non-copy tables.
        /// </summary>
        protected static string Rename(IRenamer renamer, string name)
        {
            if (renamer != null)
            {
                return renamer.Rename(name);
            }
            return name;
        }

        /// <summary>
        /// Requires a renamer, unlike CreateTable, so the result is a copy whose table, key and,
        /// for global indices, index names all go through the renamer.
        /// </summary>
        public DdlStatements CreateRenamedCopy(
            IRenamer renamer,
            TableInfo table)
        {
            if (renamer == null)
            {
                throw new ArgumentNullException("renamer");
            }
            return CreateTable(table, renamer);
        }

        /// <summary>
        /// Reverses the renaming of a copy made by CreateRenamedCopy. It renames the table from its
        /// renamed name back to table.Name, then the primary key, then each index when index names
        /// are global. Table-scoped indices kept their original names at creation, so they need no
        /// statements.
        /// </summary>
        public virtual DdlStatements CommitRenamedCopy(
            IRenamer renamer,
            TableInfo table)
        {
            if (renamer == null)
            {
                throw new ArgumentNullException("renamer");
            }

            var ret = new DdlStatements();

            ret.Combine(RenameTable(renamer.Rename(table.Name), table.Name));

            if (table.HasPrimaryKey)
            {
                // The key rename targets table.Name because the table rename statement comes
                // before it in the batch.
                var pk = new IndexInfo(renamer.Rename(
                    table.PrimaryKey.Name),
                                       true,
                                       table.PrimaryKey.Columns);
                ret.Combine(RenamePrimaryKey(table.Name, pk, table.PrimaryKey.Name));
            }

            if (IndicesAreGlobal)
            {
                foreach (var i in table.Indices)
                {
                    var tempIndex =
                        new IndexInfo(renamer.Rename(i.Name), i.Unique, i.Columns);
                    ret.Combine(RenameIndex(table.Name, tempIndex, i.Name));
                }
            }

            return ret;
        }

        /// <summary>
        /// String form of WriteColumnDefinition, used by DoAddColumn for ALTER TABLE ADD.
        /// </summary>
        protected string ColumnDefinition(
            ColumnInfo column,
            bool includeDefault)
        {
            var sb = new StringBuilder();
            WriteColumnDefinition(column, includeDefault, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes the quoted name, the type with any auto-increment syntax, an optional DEFAULT and
        /// NULL or NOT NULL; nullable columns get an explicit NULL. Example: a NOT NULL column Age
        /// with default 0 and type text T gives quoted Age, T, DEFAULT 0, NOT NULL when
        /// DefaultBeforeNull is true, and quoted Age, T, NOT NULL, DEFAULT 0 when it is false.
        /// </summary>
        protected void WriteColumnDefinition(
            ColumnInfo column,
            bool includeDefault,
            StringBuilder builder)
        {
            builder.Append(QuoteIdentifier(column.Name));
            builder.Append(" ");
            builder.Append(ColumnType(column.TypeDefinition, column.AutoIncrement));
            if (includeDefault && DefaultBeforeNull && column.DefaultValue != null)
            {
                builder.Append(" DEFAULT ");
                builder.Append(GetDefault(column));
            }
            if (!column.Nullable)
            {
                builder.Append(" NOT");
            }
            builder.Append(" NULL");
            if (includeDefault && !DefaultBeforeNull && column.DefaultValue != null)
            {
                builder.Append(" DEFAULT ");
                builder.Append(GetDefault(column));
            }
        }

        /// <summary>
        /// String form of AddCommaSeparatedColumnList, used inside format strings for keys, indices
        /// and foreign keys.
        /// </summary>
        protected string CommaSeparatedColumnList(IList<string> columns)
        {
            var sb = new StringBuilder();
            AddCommaSeparatedColumnList(sb, columns);
            return sb.ToString();
        }

        /// <summary>
        /// Appends quoted names separated by a comma and a space, with no leading or trailing
        /// separator; an empty list appends nothing. Example: Id and Tenant give quoted Id, comma,
        /// quoted Tenant.
        /// </summary>
        protected void AddCommaSeparatedColumnList(
            StringBuilder sb,
            IList<string> columns)
        {
            var first = true;
            foreach (var col in columns)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                sb.Append(QuoteIdentifier(col));
                first = false;
            }
        }

        /// <summary>
        /// Renders a column's DefaultValue as SQL. Exactly "now" and "user" map to the dialect
        /// functions, NVARCHAR and VARCHAR columns get a single-quoted literal with embedded quotes
        /// doubled, and other types get the text verbatim, so a numeric default must already be
        /// valid SQL. Example: VARCHAR default it's becomes 'it''s', while INT default 42 stays 42.
        /// Callers check DefaultValue for null first.
        /// </summary>
        protected string GetDefault(ColumnInfo column)
        {
            // The == comparison is ordinal and case-sensitive, so "Now" is not mapped to a
            // function and is rendered like any other default.
            if (column.DefaultValue == "now")
            {
                return NowFunction;
            }
            if (column.DefaultValue == "user")
            {
                return UserFunction;
            }

            if (column.TypeDefinition.ParamType == SPParamType.NVARCHAR ||
                column.TypeDefinition.ParamType == SPParamType.VARCHAR)
            {
                return "'" + column.DefaultValue.Replace("'", "''") + "'";
            }
            return column.DefaultValue;
        }
    }
}
