/*
 * Decorates another IDdlGenerator so that DDL is produced against custom table names. Each table
 * name, TableInfo or foreign key passed in is checked against the TableMapping, and when its
 * canonical name is mapped, it is replaced by the custom name before the call reaches the wrapped
 * generator. Unmapped names pass through unchanged, and the wrapped result is returned as is. Only
 * table names are translated; index, column, primary-key and type arguments, and new names given
 * for renames, are forwarded untouched.
 */
using System;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification {
    public class NameMappingDdlGeneratorWrapper : IDdlGenerator {
        /// <summary>
        /// Both collaborators are required; a null for either throws ArgumentNullException, so
        /// Mapping and Wrapped are never null after construction.
        /// </summary>
        public NameMappingDdlGeneratorWrapper(TableMapping mapping, IDdlGenerator wrapped) {
            if (mapping == null) throw new ArgumentNullException("mapping");
            this.Mapping = mapping;

            if (wrapped == null) throw new ArgumentNullException("wrapped");
            this.Wrapped = wrapped;
        }

        public TableMapping Mapping { get; private set; }
        public IDdlGenerator Wrapped { get; private set; }

        /// <summary>
        /// Returns the same instance when the name is unmapped. Otherwise it returns a copy made
        /// with the TableInfo copy constructor that carries the custom name, so the Name of the
        /// caller's TableInfo is left unchanged.
        /// </summary>
        private TableInfo RenameTableInfo(TableInfo table) {
            if (!Mapping.IsCanonicalNameMapped(table.Name)) {
                return table;
            }

            // It's not elegant but TableInfo is copyable. Not
            // sure if it should even have a Name property at that
            // point, but there it is
            TableInfo ti = new TableInfo(table) {
                                                Name = Mapping.GetCustomName(table.Name)
                                            };

            return ti;
        }

        /// <summary>
        /// Always works on a copy, so the caller's ForeignKeyInfo keeps its names. FromTable and
        /// ToTable are mapped independently, so a key between a mapped and an unmapped table has
        /// only the mapped side renamed.
        /// </summary>
        private ForeignKeyInfo MapForeignKeyTableNames(ForeignKeyInfo fk) {
            ForeignKeyInfo nfk = new ForeignKeyInfo(fk);
            if (Mapping.IsCanonicalNameMapped(nfk.FromTable)) {
                nfk.FromTable = Mapping.GetCustomName(nfk.FromTable);
            }
            if (Mapping.IsCanonicalNameMapped(nfk.ToTable)) {
                nfk.ToTable = Mapping.GetCustomName(nfk.ToTable);
            }

            return nfk;
        }

        /// <summary>
        /// String counterpart of RenameTableInfo, used by the delegation methods that take the
        /// table as a plain name.
        /// </summary>
        private string RenameTableString(string tableName) {
            if (!Mapping.IsCanonicalNameMapped(tableName)) {
                return tableName;
            }
            return Mapping.GetCustomName(tableName);
        }

        #region Delegation methods
        public DdlStatements CreateTable(TableInfo table, IRenamer renamer) {
            return Wrapped.CreateTable(RenameTableInfo(table), renamer);
        }
        /// <summary>
        /// Only the existing table is mapped; newName is forwarded as supplied, so it must already
        /// be the name wanted in the database.
        /// </summary>
        public DdlStatements RenameTable(TableInfo table, string newName) {
            return Wrapped.RenameTable(RenameTableInfo(table), newName);
        }
        public DdlStatements DropTable(TableInfo table) {
            return Wrapped.DropTable(RenameTableInfo(table));
        }
        public DdlStatements CreateIndexStatement(string tableName, IndexInfo index, bool onlineMode) {
            return Wrapped.CreateIndexStatement(RenameTableString(tableName), index, onlineMode);
        }
        public DdlStatements RenameIndex(string tableName, IndexInfo index, string newName) {
            return Wrapped.RenameIndex(RenameTableString(tableName), index, newName);
        }
        public DdlStatements DropIndex(string tableName, IndexInfo index) {
            return Wrapped.DropIndex(RenameTableString(tableName), index);
        }
        public DdlStatements CreatePrimaryKey(string tableName, IndexInfo primaryKey) {
            return Wrapped.CreatePrimaryKey(RenameTableString(tableName), primaryKey);
        }
        public DdlStatements RenamePrimaryKey(string tableName, IndexInfo primaryKey, string newPkName) {
            return Wrapped.RenamePrimaryKey(RenameTableString(tableName), primaryKey, newPkName);
        }
        public DdlStatements DropPrimaryKey(string tableName, IndexInfo primaryKey) {
            return Wrapped.DropPrimaryKey(RenameTableString(tableName), primaryKey);
        }
        public DdlStatements AddColumn(string tableName, ColumnInfo column) {
            return Wrapped.AddColumn(RenameTableString(tableName), column);
        }
        public DdlStatements AddColumn(string tableName, ColumnInfo column, SPParam defaultValue) {
            return Wrapped.AddColumn(RenameTableString(tableName), column, defaultValue);
        }
        public DdlStatements DropColumn(string tableName, ColumnInfo column) {
            return Wrapped.DropColumn(RenameTableString(tableName), column);
        }
        /// <summary>
        /// No table is involved, so the call is forwarded without any mapping.
        /// </summary>
        public bool CanConvertTypes(TypeDefinition type1, TypeDefinition type2) {
            return Wrapped.CanConvertTypes(type1, type2);
        }
        public DdlStatements ChangeColumnType(string tableName, ColumnInfo column, TypeDefinition type) {
            return Wrapped.ChangeColumnType(RenameTableString(tableName), column, type);
        }
        public DdlStatements SetColumnNullability(string tableName, ColumnInfo column, bool nullable) {
            return Wrapped.SetColumnNullability(RenameTableString(tableName), column, nullable);
        }
        public DdlStatements ChangeColumnDefault(string tableName, ColumnInfo column, string newDefault) {
            return Wrapped.ChangeColumnDefault(RenameTableString(tableName), column, newDefault);
        }
        public DdlStatements SetColumnAutoIncrement(string tableName, ColumnInfo column, bool autoIncrement) {
            return Wrapped.SetColumnAutoIncrement(RenameTableString(tableName), column, autoIncrement);
        }
        public DdlStatements RenameColumn(string tableName, ColumnInfo column, string newName) {
            return Wrapped.RenameColumn(RenameTableString(tableName), column, newName);
        }
        /// <summary>
        /// Both ends of the key are mapped, so the wrapped generator sees custom names on the
        /// referencing and the referenced table alike.
        /// </summary>
        public DdlStatements CreateForeignKey(ForeignKeyInfo foreignKey) {
            return Wrapped.CreateForeignKey(MapForeignKeyTableNames(foreignKey));
        }
        public DdlStatements DropForeignKey(ForeignKeyInfo foreignKey) {
            return Wrapped.DropForeignKey(MapForeignKeyTableNames(foreignKey));
        }
        /// <summary>
        /// Both table definitions are mapped before the wrapped generator compares them, so each is
        /// compared under its custom name when one exists.
        /// </summary>
        public bool CanTransform(TableInfo table1, TableInfo table2) {
            return Wrapped.CanTransform(RenameTableInfo(table1), RenameTableInfo(table2));
        }
        public bool TransformationRequiresInternalCopy(TableInfo table1, TableInfo table2) {
            return Wrapped.TransformationRequiresInternalCopy(RenameTableInfo(table1), RenameTableInfo(table2));
        }
        public DdlStatements Transform(TableInfo table1, TableInfo table2) {
            return Wrapped.Transform(RenameTableInfo(table1), RenameTableInfo(table2));
        }
        /// <summary>
        /// The renamer goes through unchanged; only the table is mapped.
        /// </summary>
        public DdlStatements CreateRenamedCopy(IRenamer renamer, TableInfo table) {
            return Wrapped.CreateRenamedCopy(renamer, RenameTableInfo(table));
        }
        public DdlStatements CommitRenamedCopy(IRenamer renamer, TableInfo table) {
            return Wrapped.CommitRenamedCopy(renamer, RenameTableInfo(table));
        }
        public DdlStatements Populate(TableInfo source, TableInfo target, IRenamer renamer) {
            return Wrapped.Populate(RenameTableInfo(source), RenameTableInfo(target), renamer);
        }

        /// <summary>
        /// Not forwarded: the table name is mapped first and then handed to the renamer directly. A
        /// mapped canonical name yields the renamer's result for its custom name, while an unmapped
        /// name is renamed as given.
        /// </summary>
        public string GetTrueRenamedCopyName(IRenamer renamer, string tableName) {
            return renamer.Rename(RenameTableString(tableName));
        }
        #endregion
    }
}
