/*
 * Models one database table in memory: named columns and secondary indices held in
 * SchemaObjectCollection instances, an optional primary key kept apart from the other indices,
 * case-insensitive sets of foreign-key parent and child table names, a schema name, and a MySQL
 * engine name that starts as InnoDB. Callers build it with AddColumn, AddIndex and AddPrimaryKey,
 * query it through lookups such as FindIndex, Keys and HasColumn, and check it with
 * ValidateSelfAndChildren, which records errors in a SchemaValidationContext instead of throwing.
 * Collections handed out are copies, so changing them leaves the table as it was.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema
{
    public class TableInfo : ISchemaObject
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TableInfo));

        private const string InnoDb = "InnoDB";
        private string _name;
        private string _schemaName;
        private readonly SchemaObjectCollection<ColumnInfo> _columns = new SchemaObjectCollection<ColumnInfo>();
        private readonly SchemaObjectCollection<IndexInfo> _indices = new SchemaObjectCollection<IndexInfo>();
        /// <summary>
        /// Case-insensitive, so adding the same table name in a different case keeps a single
        /// entry.
        /// </summary>
        private readonly ICollection<string> _fkParents = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly ICollection<string> _fkChildren = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public TableInfo(string name)
        {
            Name = name;
            MySqlDatabaseEngine = InnoDb;
        }

        /// <summary>
        /// Columns and indices are rebuilt through their own copy constructors and the foreign-key
        /// sets are copied, while PrimaryKey is assigned by reference, so both tables hold the same
        /// IndexInfo for it. The schema name goes straight to the field, bypassing the setter's
        /// check, so a table with no schema name can still be copied.
        /// </summary>
        public TableInfo(TableInfo other)
        {
            Name = other.Name;
            _schemaName = other.SchemaName;
            foreach (ColumnInfo c in other._columns.AsEnumerable())
            {
                _columns.Add(new ColumnInfo(c));
            }
            foreach (IndexInfo i in other._indices.AsEnumerable())
            {
                _indices.Add(new IndexInfo(i));
            }

            PrimaryKey = other.PrimaryKey;
            foreach (string fk in other._fkChildren)
            {
                _fkChildren.Add(fk);
            }
            foreach (string p in other._fkParents)
            {
                _fkParents.Add(p);
            }

            MySqlDatabaseEngine = other.MySqlDatabaseEngine;
        }


        /// <summary>
        /// Name of this table.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Empty names are refused as well as null, both with ArgumentNullException.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                _name = value;
            }
        }

        /// <summary>
        /// Fluent form of the Name setter that returns this for chained calls.
        /// </summary>
        public TableInfo SetName(string name)
        {
            Name = name;
            return this;
        }

        public string MySqlDatabaseEngine { get; set; }

        public string SchemaName
        {
            get { return _schemaName; }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                _schemaName = value;
            }
        }

        /// <summary>
        /// Matches the schema name "system" ignoring case; a table with no schema name is never a
        /// system table.
        /// </summary>
        public bool IsSystemTable
        {
            get
            {
                return ((SchemaName != null) && (SchemaName.ToLowerInvariant() == "system"));
            }
        }

        /// <summary>
        /// Returns whether or not the specifed table is a system table.
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static bool LookupIsSystemTable(string tableName)
        {
            // Returns false for a table the current schema does not contain rather than throwing.
            return SchemaInfo.Current.HasTable(tableName) && SchemaInfo.Current.GetTable(tableName).IsSystemTable;
        }

        ///<summary>
        /// Defensive copy out of collection
        ///</summary>
        public IList<ColumnInfo> OrderedColumns { get { return _columns.CopyContents(); } }

        /// <summary>
        /// A null or empty name throws ArgumentException and an unknown name throws
        /// InvalidOperationException, so call HasColumn first when absence is expected.
        /// </summary>
        public ColumnInfo GetColumn(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentException("columnName must be non-null, non-empty", "columnName");
            }
            if (! _columns.ContainsKey(columnName))
            {
                throw new InvalidOperationException(columnName + " does not exist");
            }

            return _columns[columnName];
        }

        public bool HasColumn(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentException("columnName must be non-null, non-empty", "columnName");
            }
            return _columns.ContainsKey(columnName);
        }

        /// <summary>
        /// An empty collection returns true; a null or empty name inside it throws through
        /// HasColumn.
        /// </summary>
        public bool HasColumns(ICollection<string> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            foreach (string column in columns)
            {
                if (! HasColumn(column))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the added column so the caller can keep working with it.
        /// </summary>
        public ColumnInfo AddColumn(ColumnInfo column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            _columns.Add(column);

            return column;
        }

        public ColumnInfo AddColumn(string name,
            TorsaNor.ScormContentPlayer.DataHelp.SPParamType type)
        {
            return AddColumn(new ColumnInfo(name, type));
        }

        public ColumnInfo AddColumn(string name, TorsaNor.ScormContentPlayer.DataHelp.SPParamType type, int columnLength)
        {
            return AddColumn(new ColumnInfo(name, type, columnLength));
        }

        /// <summary>
        /// Returns the first auto-increment column in column order, or null;
        /// ValidateSelfAndChildren reports any further ones as errors.
        /// </summary>
        public ColumnInfo AutoIncrementingColumn
        {
            get
            {
                foreach (ColumnInfo column in _columns.AsEnumerable())
                {
                    if (column.AutoIncrement)
                    {
                        return column;
                    }
                }
                return null;
            }
        }

        public bool HasAutoIncrementingColumn { get { return (AutoIncrementingColumn != null); } }

        ///<summary>
        /// Defensive copy out
        ///</summary>
        public IList<IndexInfo> Indices { get { return _indices.CopyContents(); } }

        ///<summary>
        /// defensive copy out
        ///</summary>
        public IList<IndexInfo> IndicesAndPk { get
        {
            // The primary key, when present, is appended after the secondary indices in the copy.
            IList<IndexInfo> ret = _indices.CopyContents();
            if (PrimaryKey != null)
            {
                ret.Add(PrimaryKey);
            }
            return ret;
        } }

        /// <summary>
        /// Returns the primary key and all unique indices.
        /// </summary>
        public IList<IndexInfo> Keys
        {
            get
            {
                // Primary key first, then unique secondary indices in collection order; the
                // primary key is included whatever its Unique flag says.
                IList<IndexInfo> keys = new List<IndexInfo>();
                if (HasPrimaryKey)
                {
                    keys.Add(PrimaryKey);
                }
                foreach (IndexInfo index in _indices.AsEnumerable())
                {
                    if (index.Unique)
                    {
                        keys.Add(index);
                    }
                }
                return keys;
            }
        }

        public IndexInfo AddIndex(IndexInfo index)
        {
            _indices.Add(index);
            return index;
        }

        public IndexInfo AddNonUniqueIndex(string indexName, params string[] columns)
        {
            return AddIndex(new IndexInfo(indexName, false, new List<string>(columns)));
        }

        public IndexInfo AddUniqueIndex(string indexName, params string[] columns)
        {
            return AddIndex(new IndexInfo(indexName, true, new List<string>(columns)));
        }

        public bool HasIndex(string indexName)
        {
            if (string.IsNullOrEmpty(indexName))
            {
                throw new ArgumentException("indexName must be non-null, non-empty", "indexName");
            }
            return _indices.ContainsKey(indexName);
        }

        public IndexInfo GetIndex(string indexName)
        {
            if (string.IsNullOrEmpty(indexName))
            {
                throw new ArgumentException("indexName must be non-null, non-empty", "indexName");
            }
            if (! _indices.ContainsKey(indexName))
            {
                throw new InvalidOperationException(indexName + " does not exist");
            }

            return _indices[indexName];
        }

        /// <summary>
        /// Checks to see if an index exists on the table, the order (and the exact columns: no leftmost) matter, but not the name of the index. 
        ///  Do not check for primary key.
        /// </summary>
        /// <param name="columns">order, and the exact columns: no leftmost</param>
        /// <returns></returns>
        public IndexInfo FindIndex(IList<string> columns)
        {
            return FindIndex(columns, false);
        }
    
        /// <summary>
        /// Checks to see if an index exists on the table, the order (and the exact columns: no leftmost) matter. 
        /// </summary>
        /// <param name="columns">order, and the exact columns: no leftmost</param>
        /// <returns></returns>

        public IndexInfo FindIndex(IList<string> columns, bool includePrimaryKey)
        {
            return FindIndex(columns, includePrimaryKey, false);
        }

        /// <summary>
        /// Checks to see if an index exists on the table, the order matter it, but not the name of the index.
        /// </summary>
        /// <param name="columns">List of columns</param>
        /// <param name="includePrimaryKey">Should this also include primary key</param>
        /// <param name="allowLeftmost">Should this also check the leftmost (less items), If true, this allows finding an index 
        /// with just [c1] also as a match.
        /// </param>
        /// <returns></returns>
        public IndexInfo FindIndex(IList<string> columns, bool includePrimaryKey, bool allowLeftmost)
        {
            // A null or empty column list throws ArgumentException.
            if (columns == null || columns.Count == 0)
            {
                throw new ArgumentException("list of indexed columns must be non-null, non-empty");
            }
            
            // Secondary indices are searched first and the first match wins; the primary key is
            // tried last and only when includePrimaryKey is true, so an index with the same
            // columns as the key is returned ahead of it.
            foreach (IndexInfo index in _indices.AsEnumerable())
            {
                if (index.ColumnsEqual(columns, allowLeftmost))
                {
                    return index;
                }
            }
            if (includePrimaryKey && HasPrimaryKey && PrimaryKey.ColumnsEqual(columns, allowLeftmost))
            {
                return PrimaryKey;
            }
            return null;
        }

        public IndexInfo PrimaryKey { get; set; }

        public bool HasPrimaryKey { get { return (PrimaryKey != null); } }

        public void AddPrimaryKey(IList<string> columns)
        {
            AddPrimaryKey(columns, DefaultPrimaryKeyName(Name));
        }

        /// <summary>
        /// Always builds the key as unique and replaces any existing primary key.
        /// </summary>
        public void AddPrimaryKey(IList<string> columns, string pkName)
        {
            PrimaryKey = new IndexInfo(pkName, true, columns);
        }

        /// <summary>
        /// For convenience with tests
        /// </summary>
        public void AddPrimaryKey(string pkName, params string[] columns)
        {
            AddPrimaryKey(new List<string>(columns), pkName);
        }

        /// <summary>
        /// Appends "_pkey" and, when the result is longer than 30 characters, keeps only its last
        /// 30. Example: "users" gives "users_pkey"; a 28-character name gives 33 characters, so its
        /// first three characters are dropped.
        /// </summary>
        public static string DefaultPrimaryKeyName(string tableName)
        {
            string pkName = tableName + "_pkey";
            if (pkName.Length > 30)
            {
                pkName = pkName.Substring(pkName.Length - 30);
            }
            return pkName;
        }

        /// <summary>
        /// Returns a copy, so adding to it does not register a parent; use AddForeignKeyParent for
        /// that.
        /// </summary>
        public ICollection<string> FKParents
        {
            get { return new HashSet<string>(_fkParents, StringComparer.OrdinalIgnoreCase); }
        }

        public void AddForeignKeyParent(string parentName)
        {
            _fkParents.Add(parentName);
        }

        public ICollection<string> FKChildren
        {
            get { return new HashSet<string>(_fkChildren, StringComparer.OrdinalIgnoreCase); }
        }

        public void AddForeignKeyChild(string childName)
        {
            _fkChildren.Add(childName);
        }

        /// <summary>
        /// Records each problem in the validation context and carries on, so a single call can
        /// collect many errors: an over-long name, a non-InnoDB engine, duplicate column names,
        /// extra auto-increment columns, index problems and a non-unique primary key.
        /// </summary>
        public void ValidateSelfAndChildren(SchemaValidationContext validation)
        {
            if (Name.Length > 30)
            {
                validation.AddError("Table name longer than 30 characters.");
            }
            // Ordinal string comparison, so an engine name that differs from "InnoDB" only in case
            // is still reported.
            if (MySqlDatabaseEngine != InnoDb)
            {
                validation.AddError("MySqlDatabaseEngine", "Database Engine is " + MySqlDatabaseEngine + ", not InnoDb");
            }

            foreach (string columnName in _columns.Duplicates())
            {
                validation.AddError(columnName, "Column name is used more than once");
            }

            ColumnInfo autoIncrementColumn = null;
            foreach (ColumnInfo column in _columns.AsEnumerable())
            {
                validation.Validate(column);
                // The first auto-increment column seen is kept and each later one gets its own
                // error naming it.
                if (column.AutoIncrement)
                {
                    if (autoIncrementColumn == null)
                    {
                        autoIncrementColumn = column;
                    }
                    else
                    {
                        validation.AddError(column.Name,
                            "Column is auto-incrementing, but " + autoIncrementColumn.Name + " already is auto-incrementing");
                    }
                }
            }

            ValidateIndices(validation);

            if (HasPrimaryKey && ! PrimaryKey.Unique)
            {
                validation.AddError(PrimaryKey.Name, "Primary key is not unique");
            }
        }

        private void ValidateIndices(SchemaValidationContext validation)
        {
            // Indices returns a copy, so appending the primary key here does not add it to the
            // table's indices.
            IList<IndexInfo> indicesToValidate = Indices;
            if (HasPrimaryKey)
            {
                indicesToValidate.Add(PrimaryKey);
            }
            for (int i = 0; i < indicesToValidate.Count; i++)
            {
                IndexInfo index = indicesToValidate[i];
                validation.Validate(index);

                foreach (string indexColumn in index.Columns)
                {
                    if (! HasColumn(indexColumn))
                    {
                        validation.AddError(index.Name, "column " + indexColumn + " in index does not exist in table");
                    }
                }

                // Checks each pair once, passing the earlier index in the list first.
                for (int j = i + 1; j < indicesToValidate.Count; j++)
                {
                    ValidateIndexUniquenessHelper(validation, indicesToValidate[i], indicesToValidate[j]);
                }
            }
        }

        /// <summary>
        /// Flags two indices whose names differ only in case, and flags the shorter index (the
        /// second one when lengths are equal) as redundant when the longer one covers it.
        /// allowLeftmost is true only when the shorter index is not unique, so a non-unique index
        /// can be redundant by matching the leading columns of a longer one, while a unique one
        /// must match exactly. Example: (a, b) with non-unique (a) reports (a); with unique (a) it
        /// does not.
        /// </summary>
        private static void ValidateIndexUniquenessHelper(SchemaValidationContext validation, IndexInfo index1, IndexInfo index2)
        {
            if (index1.Name.ToLowerInvariant() == index2.Name.ToLowerInvariant())
            {
                validation.AddError(index1.Name, "detected multiple indices with the given name");
            }

            //  This could be done so much easier with sets, but we need to maintain order
            if (index1.Columns.Count >= index2.Columns.Count)
            {
                if (index1.ColumnsEqual(index2.Columns, ! index2.Unique))
                {
                    validation.AddError(index2.Name, "index is redundant given index " + index1.Name);
                }
            }
            else
            {
                if (index2.ColumnsEqual(index1.Columns, ! index1.Unique))
                {
                    validation.AddError(index1.Name, "index is redundant given " + index2.Name);
                }
            }
        }

        /// <summary>
        /// Compares name ignoring case, then columns, indices and primary key; schema name, engine
        /// and foreign-key sets are not compared. A null argument and each mismatch are logged at
        /// debug level before returning false.
        /// </summary>
        public bool ContentsEqual(TableInfo other)
        {
            if (other == null)
            {
                Logger.Debug("TableInfo.ContentsEqual: input was null");
                return false;
            }
            if (! String.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase))
            {
                Logger.DebugFormat("TableInfo.ContentsEqual: Names differed - {0} != {1}", Name, other.Name);
                return false;
            }
            if (! _columns.ElementsEqual(other._columns))
            {
                Logger.Debug("TableInfo.ContentsEqual: columns differed");
                return false;
            }
            if (! _indices.ElementsEqual(other._indices))
            {
                Logger.Debug("TableInfo.ContentsEqual: indices differed");
                return false;
            }

            // Static object.Equals, so two missing primary keys count as equal and otherwise
            // IndexInfo's own Equals decides.
            if (!Equals(PrimaryKey, other.PrimaryKey))
            {
                Logger.DebugFormat("TableInfo.ContentsEqual: PKs differed - {0} != {1}", PrimaryKey, other.PrimaryKey);
                return false;
            }
            Logger.Debug("TableInfo.ContentsEqual: returned true");
            return true;
        }
    }
}
