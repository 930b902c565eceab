using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification {
    /// <summary>
    /// Used to easily execute Ddl queries against a database.
    /// </summary>
    public class DdlExecutor {
        /// <summary>
        /// This is a private copy of the caller's factory. The constructor clears its schema prefix
        /// and table mapping.
        /// </summary>
        private DataHelperFactory DataHelperFactory { get; set; } // Hack to workaround immutability

        private NameMappingDdlGeneratorWrapper Implementation { get; set; }
        public IRenamer Renamer { get; set; }

        public DdlExecutor(DataHelperFactory dhf) {
            // clone the helperFactory so we can hackily set its schema without wrecking the caller's 
            DataHelperFactory = new DataHelperFactory(dhf);
            // The generator is built before the prefix is cleared, so the generated DDL carries
            // the schema prefix itself.
            var trueImpl = AbstractDdlGenerator.Create(DataHelperFactory.UnderlyingDbms, DataHelperFactory.SchemaPrefix);

            // The prefix and the mapping are cleared on the copy only. The data helpers that run
            // the DDL must not prefix or map names a second time, because the generator and the
            // name-mapping wrapper already do that. The caller's factory is left unchanged.
            DataHelperFactory.SchemaPrefix = null;
            TableMapping tableMapping = DataHelperFactory.TableMapping;
            DataHelperFactory.TableMapping = new TableMapping();
            // avoid mapping table names twice, if NameMappingDdlGeneratorWrapper is responsible for it


            Implementation = new NameMappingDdlGeneratorWrapper(tableMapping, trueImpl);
            Renamer = new DefaultRenamer();
        }

        private void Execute(DdlStatements statements) {
            // Every statement runs on a freshly created data helper taken from the copied factory.
            statements.Execute(DataHelperFactory.CreateDataHelper());
        }

        /// <summary>
        /// Creates the table specified by the given TableInfo
        /// </summary>
        public void CreateTable(TableInfo table) {
            Execute(Implementation.CreateTable(table, null));
        }

        /// <summary>
        /// Renames the given table to the given new name.
        /// </summary>
        public void RenameTable(TableInfo table, string newName) {
            Execute(Implementation.RenameTable(table, newName));
        }

        /// <summary>
        /// Drops the given table from the database
        /// </summary>
        public void DropTable(TableInfo table) {
            Execute(Implementation.DropTable(table));
        }

        #region indexes/pks

        /// <summary>
        /// Creates an index on the given table, with the given columns, with the given name.
        /// </summary>
        /// <param name="table">Table to create the index on</param>
        /// <param name="index">Information about which columns are in the index, and the index's name</param>
        /// <param name="online">whether to create the index so that writes can occur</param>
        public void CreateIndex(string table, IndexInfo index, bool online) {
            Execute(Implementation.CreateIndexStatement(table, index, online));
        }

        /// <summary>
        /// Renames an index 
        /// </summary>
        /// <param name="table"></param>
        /// <param name="index"></param>
        /// <param name="newName"></param>
        public void RenameIndex(string table, IndexInfo index, string newName) {
            Execute(Implementation.RenameIndex(table, index, newName));
        }

        /// <summary>
        /// Drops an index on the given table, which matches the similar index given.
        /// </summary>
        /// <param name="table">Table to drop the index on</param>
        /// <param name="index">some representation of the name of the index</param>
        public void DropIndex(string table, IndexInfo index) {
            Execute(Implementation.DropIndex(table, index));
        }

        /// <summary>
        /// Creates a primary key on the table
        /// </summary>
        /// <param name="tableName">Table to create the key on</param>
        /// <param name="primaryKey">information about the primary key's columns and name</param>
        public void CreatePrimaryKey(string tableName, IndexInfo primaryKey) {
            Execute(Implementation.CreatePrimaryKey(tableName, primaryKey));
        }

        /// <summary>
        /// Changes the name of the table
        /// </summary>
        public void RenamePrimaryKey(string tableName, IndexInfo primaryKey, string newPkName) {
            Execute(Implementation.RenamePrimaryKey(tableName, primaryKey, newPkName));
        }

        /// <summary>
        /// Drops the given primary key
        /// </summary>
        /// <param name="tableName">The table to drop the primary key from</param>
        /// <param name="primaryKey">information about the primary key. Name is the only important portion (and optional)</param>
        public void DropPrimaryKey(string tableName, IndexInfo primaryKey) {
            Execute(Implementation.DropPrimaryKey(tableName, primaryKey));
        }

        #endregion

        #region columns

        /// <summary>
        /// Add a column to a table. This uses only the settings in the columninfo
        /// to define how the new column will look. The default value should be something like "now()"
        /// rather than "2010-04-08" when all the rows are NOT in the table ("now()" calls the dbms's function at execute-time)
        /// </summary>
        /// <param name="tableName">Table to add a column to</param>
        /// <param name="column">Column to add to a table</param>
        public void AddColumn(string tableName, ColumnInfo column) {
            Execute(Implementation.AddColumn(tableName, column));
        }

        /// <summary>
        /// Adds a column to the table, with a default value. Note that this will not
        /// add a default to the column after execution, but only use the default values
        /// to populate the existing data.
        /// </summary>
        /// <param name="tableName">table to add the column to</param>
        /// <param name="column">Column to add to the table</param>
        /// <param name="defaultValue">Value to use to fill existing rows</param>
        public void AddColumn(string tableName, ColumnInfo column, SPParam defaultValue) {
            Execute(Implementation.AddColumn(tableName, column, defaultValue));
        }

        /// <summary>
        /// Drops a column from a table
        /// </summary>
        /// <param name="tableName">table to remove the column from</param>
        /// <param name="column">Columninfo that can represent the column to remove (name is all we need to drop)</param>
        public void DropColumn(string tableName, ColumnInfo column) {
            Execute(Implementation.DropColumn(tableName, column));
        }

        /// <summary>
        /// Changes the type of the column to the given type.
        /// </summary>
        /// <param name="tableName">Table containing the column</param>
        /// <param name="column">ColumnInfo representing the column to modify</param>
        /// <param name="type">The new type for the column</param>
        /// <seealso cref="TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.ColumnInfo.Equals"/>
        public void ChangeColumnType(string tableName, ColumnInfo column, TypeDefinition type) {
            Execute(Implementation.ChangeColumnType(tableName, column, type));
        }

        /// <summary>
        /// Changes whether a column accepts nulls
        /// </summary>
        /// <param name="tableName">The table containing the column</param>
        /// <param name="column">ColumnInfo representing the Column to modify</param>
        /// <param name="nullable">Whether or not to allow nulls in the column</param>
        public void SetColumnNullability(string tableName, ColumnInfo column, bool nullable) {
            Execute(Implementation.SetColumnNullability(tableName, column, nullable));
        }

        /// <summary>
        /// Changes a column's default value, or sets a column's default value. If null is given,
        /// drops the default.
        /// </summary>
        /// <param name="tableName">Table containing the column to modify</param>
        /// <param name="column">ColumnInfo representing the column to modify</param>
        /// <param name="newDefault">String representing the new default value</param>
        public void ChangeColumnDefault(string tableName, ColumnInfo column, string newDefault) {
            Execute(Implementation.ChangeColumnDefault(tableName, column, newDefault));
        }

        /// <summary>
        /// Sets whether a column should have auto-increment enabled.
        /// </summary>
        /// <param name="tableName">Table containing the column</param>
        /// <param name="column">ColumnInfo representing the column</param>
        /// <param name="autoIncrement">whether or not the column should autoincrement</param>
        public void SetColumnAutoIncrement(string tableName, ColumnInfo column, bool autoIncrement) {
            Execute(Implementation.SetColumnAutoIncrement(tableName, column, autoIncrement));
        }

        /// <summary>
        /// Renames a column
        /// </summary>
        /// <param name="tableName">table containing the column to rename</param>
        /// <param name="column">ColumnInfo representing the column to rename (column name is what is used)</param>
        /// <param name="newName">The new name for the column</param>
        public void RenameColumn(string tableName, ColumnInfo column, string newName) {
            Execute(Implementation.RenameColumn(tableName, column, newName));
        }

        #endregion

        #region foreign keys

        /// <summary>
        /// Creates a foreign key in the database, as given by the ForeignKeyInfo object
        /// </summary>
        /// <param name="foreignKey">Foreign key information, which includes the number of columns
        /// , the name, and which tables</param>
        public void CreateForeignKey(ForeignKeyInfo foreignKey) {
            Execute(Implementation.CreateForeignKey(foreignKey));
        }

        /// <summary>
        /// Drops the foreign key from the database that corresponds to the ForeignKeyInfo
        /// </summary>
        /// <param name="foreignKey">Information about the foreign key. Name is the only thing looked at</param>
        public void DropForeignKey(ForeignKeyInfo foreignKey) {
            Execute(Implementation.DropForeignKey(foreignKey));
        }

        #endregion

        #region transformations

        /// <summary>
        /// Gets whether or not a proper transformation could be created that transforms the first table
        /// into the second table. If cannot transform, (eg different indexes, different fks, just too
        /// complicated)
        /// </summary>
        /// <param name="table1">One version of the table</param>
        /// <param name="table2">the new version of the table</param>
        public bool CanTransform(TableInfo table1, TableInfo table2) {
            return Implementation.CanTransform(table1, table2);
        }

        /// <summary>
        /// Checks whether or not the given table modification requires
        /// an temporary internal table copy as part of completing
        /// the transformation. Table1 and Table2 needn't have the
        /// same names.
        /// </summary>
        /// <param name="table1">An original version of the table</param>
        /// <param name="table2">A new version of the table - can introduce an error if this is a make-up table</param>
        public bool TransformationRequiresInternalCopy(TableInfo table1, TableInfo table2) {
            return Implementation.TransformationRequiresInternalCopy(table1, table2);
        }

        /// <summary>
        /// If supported by the dbms, allows the first table to be
        /// modified into the second table, preserving data when possible
        /// (or appropriate).
        ///
        /// When complete, table1 will match table2. Note that table1 is not
        /// responsible for having the latest autoinc settings. In addition,
        /// table1 is only required to have the same columns as table2 and
        /// have the same column types and defaults as any columns with the
        /// same name in table2.
        /// </summary>
        /// <param name="table1">the original table layout</param>
        /// <param name="table2">The new table layout</param>
        public void IncrementalTransform(TableInfo table1, TableInfo table2) {
            Execute(Implementation.Transform(table1, table2));
        }

        /** 
         * Performs a transformation of one table to produce another
         * output. For example, if you had a table named "Products",
         * and wanted to transform the table to have opposite bool values
         * to the data already in the table, you could do something like the
         * following:
         * 
         * - Make a renamed copy of the table
         * - Perform an update operation on the renamed copy, such that
         *      the bool values are flipped.
         * - Drop the original table
         * - Set the table name to "Products"
         * at this point "Products" has been transformed, but new changes to
         * the table will be washed out by the flipping of the bits. Solution:
         * - Perform the transformation on the user-specified table2.
         * - Copy all the data from the table (now currently named Products_)
         *      into the user-specified table (table2), using only the necessary columns
         *      from the data
         * - Drop the current table
         * - rename the current table to "Products" (the name table2 has)
         * */
        public void CopyReplaceTransform(TableInfo table1, TableInfo table2) {
            // The order matters. The copy must exist before it is populated, and the original is
            // dropped only after its rows have been copied. The copy takes the original name only
            // after the drop, since the name is still in use until then.
            CreateRenamedCopy(table2);
            // Rows move from table1 into the renamed copy built from table2's layout. Only the
            // columns that table2 needs are copied.
            Execute(Implementation.Populate(table1, table2, Renamer));
            DropTable(table1);
            Execute(Implementation.CommitRenamedCopy(Renamer, table2));
        }

        /// <summary>
        /// Given the name of a table, gets the copy of the table
        /// that would be used for a CopyReplaceTransform. Useful
        /// for debugging or doing it yourself testing.
        /// </summary>
        /// <param name="tableName">the name of the table (untransformed, no rename_)</param>
        public string GetRenamedCopyName(string tableName) {
            // The table mapping is applied before renaming, so the result can differ from calling
            // Renamer.Rename directly.
            return Implementation.GetTrueRenamedCopyName(Renamer, tableName);
        }

        /// <summary>
        /// Makes an inexact copy of the given table, so that like rows can be
        /// copied from one table to another. The returned table should look 
        /// exactly like this table is if it has a new name, foreign keys removed,
        /// and indexes removed. The given table object is not altered at all.
        /// </summary>
        /// <param name="table">The table to create an inexact copy of</param>
        public void CreateRenamedCopy(TableInfo table) {
            Execute(Implementation.CreateRenamedCopy(Renamer, table));
        }

        /// <summary>
        /// Call after copying over all like rows into a transform candidate (an 
        /// output of CreateRenamedCopy). Since the candidate must be moved to
        /// its original name rather than having the original table moved to target
        /// and the candidate stay as is, one must pass a table info to this 
        /// method that has the same name as the original table, rather than the
        /// renamed copy.
        /// </summary>
        /// <param name="table">Original table with same name to drop</param>
        public void ReplaceOriginalWithCopy(TableInfo table) {
            // The original must be dropped before the renamed copy can take its name.
            DropTable(table);
            Execute(Implementation.CommitRenamedCopy(Renamer, table));
        }

        private class DefaultRenamer : IRenamer {
            public string Rename(string originalName) {
                // The result is at most 30 characters. A name of 30 or more characters is cut to
                // 29 and then gets "_", e.g. a 35-character name becomes its first 29 characters
                // plus "_". Two long names that share their first 29 characters map to the same
                // copy name.
                return ((originalName.Length >= 30) ? originalName.Substring(0, 29) : originalName) + "_";
            }
        }

        #endregion
    }
}
