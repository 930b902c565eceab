/*
 * Describes one insert-or-update against a single table: the table name, the columns that identify
 * the row and the bound SPParam values. Each is checked against SchemaInfo.Current as it is
 * assigned, so a bad combination fails with InvalidOperationException at construction. The
 * constructor must set Table, then KeyNames, then Parameters, because each setter reads what the
 * earlier ones stored. KeyParameters, UpdateParameters and ParameterNames split or list the
 * parameters for statement building. CompareTo orders operations with foreign-key parents first,
 * then by table name, then by key values, so a batch of upserts sorts consistently.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.DataHelp.Upserts
{
    /// <summary>
    /// This class represents an operation that can be used to either insert or update
    /// a row in a database table.  The table and the set of columns composing a key for
    /// the table (for use in updates and inserts) are specified when the operation is
    /// created.  The parameters that can be bound in the operation are then set, The
    /// update and insert statement can then be generated.
    /// </summary>
    public class UpsertOperation : IComparable
    {
        /// <summary>
        /// Takes the identifying key from the table's primary-key columns in the current schema.
        /// </summary>
        public UpsertOperation(string unprefixedTableName, IList<SPParam> parameters)
            : this(unprefixedTableName, parameters, SchemaInfo.Current.GetPrimaryKeyColumns(unprefixedTableName))
        {
        }

        public UpsertOperation(string unprefixedTableName, IList<SPParam> parameters, IList<string> keyNames)
        {
            // The Table setter fills the table name and TableDefinition, which the KeyNames setter
            // and AddParameter then read, so these three assignments cannot be reordered.
            Table = unprefixedTableName;
            // Copies the caller's list, so later changes to it do not alter this operation's key.
            KeyNames = new List<string>(keyNames);
            Parameters = parameters;
        }

        private string unprefixedTableName;
        public string Table
        {
            get { return unprefixedTableName; }
            private set
            {
                // Rejects a table the current schema does not know before anything else reads its
                // definition.
                if (! SchemaInfo.Current.HasTable(value))
                {
                    throw new InvalidOperationException("No such table: " + value);
                }
                unprefixedTableName = value;
                TableDefinition = SchemaInfo.Current.GetTable(value);
            }
        }

        IList<string> keyColumns;

        private TableInfo TableDefinition { get; set; }

        public IList<string> KeyNames
        {
            // Returns a new copy on every read, so callers cannot change the stored key columns.
            get { return new List<string>(keyColumns); }
            private set
            {
                // Passes includePrimaryKey as true and leaves allowLeftmost false, so the columns
                // must fully match a secondary index or the primary key; a match not marked Unique
                // is rejected the same as no match.
                IndexInfo index = SchemaInfo.Current.GetTable(unprefixedTableName).FindIndex(value, true);
                if (index == null || ! index.Unique)
                {
                    throw new InvalidOperationException(Table + " has no unique index or primary key with the given columns: " + new ToStringWrapper(value));
                }
                keyColumns = value;
            }
        }

        IList<SPParam> spParams;

        public IList<SPParam> Parameters
        {
            get { return new List<SPParam>(spParams); }
            set
            {
                // Starts from an empty list on every assignment; a throw partway through keeps
                // only the parameters added before the bad one.
                spParams = new List<SPParam>();
                foreach (SPParam param in value)
                {
                    AddParameter(param);
                }

                // Checked only after every parameter is in, since key columns may appear anywhere
                // in the list.
                ValidateHaveAllKeyParameters();
            }
        }

        private void AddParameter(SPParam parameter)
        {
            // Duplicate detection ignores case, so "Id" and "ID" count as the same column.
            foreach (SPParam param in spParams)
            {
                if (String.Equals(param.ParamBaseName, parameter.ParamBaseName, StringComparison.OrdinalIgnoreCase))
                {
                    throw new InvalidOperationException("Attempted to add repeat parameter to upsert: " + param);
                }
            }
            if (! TableDefinition.HasColumn(parameter.ParamBaseName))
            {
                throw new InvalidOperationException("Table " + Table + " has no such column: " + parameter.ParamBaseName);
            }
            spParams.Add(parameter);
        }

        public IList<SPParam> KeyParameters { get { return GetFilteredParameters(true); } }

        public IList<SPParam> UpdateParameters { get { return GetFilteredParameters(false); } }

        /// <summary>
        /// Splits parameters by key membership and keeps their original order; true selects key
        /// columns, false the rest. Example: keys [id] and parameters [id, name, email] give
        /// KeyParameters [id] and UpdateParameters [name, email].
        /// </summary>
        private IList<SPParam> GetFilteredParameters(bool keys)
        {
            IList<SPParam> keyParams = new List<SPParam>();
            ICollection<string> keyColumnSet = new HashSet<string>(keyColumns, StringComparer.OrdinalIgnoreCase);

            foreach (SPParam param in spParams)
            {
                if (keyColumnSet.Contains(param.ParamBaseName) == keys)
                {
                    keyParams.Add(param);
                }
            }
            return keyParams;
        }

        private void ValidateHaveAllKeyParameters()
        {
            // Starts from every key column and removes each one a parameter supplies; whatever
            // remains is missing. Example: keys [org, id] with parameters [id, name] leave {org},
            // which is reported.
            ICollection<string> keys = new HashSet<string>(keyColumns, StringComparer.OrdinalIgnoreCase);

            foreach (SPParam param in spParams)
            {
                keys.Remove(param.ParamBaseName);
            }
            if (keys.Count > 0)
            {
                throw new InvalidOperationException("Upsert for table " + Table + " missing key columns: " + new ToStringWrapper(keys));
            }
        }

        public override string ToString()
        {
            // Using a long maxLen here because these operations are generally below the maxLen
            return string.Format("Upsert (Table: {0},\n        Keys [{1}],\n" +
                                 "        Parameters: [{2}])", Table, 
                new ToStringWrapper(keyColumns, 10*1024), new ToStringWrapper(spParams, 10*1024));
        }

        public IList<string> ParameterNames
        {
            get
            {
                IList<string> names = new List<string>();
                foreach (SPParam param in spParams)
                {
                    names.Add(param.ParamBaseName);
                }
                return new List<string>(names);
            }
        }

        /// <summary>
        /// Case-insensitive scan over a copy of the parameters, telling whether this operation
        /// writes the given column.
        /// </summary>
        private bool HasColumn(string name)
        {
            foreach (SPParam param in Parameters)
            {
                if (String.Equals(name, param.ParamBaseName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the table has an auto-increment column and this operation supplies a
        /// value for it; if several columns are flagged, the first in column order is checked.
        /// </summary>
        public bool CoversAutoIncrementColumn
        {
            get
            {
                return (TableDefinition.HasAutoIncrementingColumn && HasColumn(TableDefinition.AutoIncrementingColumn.Name));
            }
        }

        /// <summary>
        /// Counts the table's keys (primary key plus unique indices) that the parameters fully
        /// supply and reports whether two or more are. Example: primary key (id), unique index
        /// (email) and parameters id, email, name cover both, giving true; a table unknown to the
        /// schema or with fewer than two keys gives false.
        /// </summary>
        public bool CoversMultipleKeys
        {
            get
            {
                if (! SchemaInfo.Current.HasTable(Table))
                {
                    return false;
                }
                IList<IndexInfo> keys = SchemaInfo.Current.GetTable(Table).Keys;
                if (keys.Count <= 1)
                {
                    return false;
                }
                int keysCovered = 0;
                foreach (IndexInfo key in keys)
                {
                    if (ParametersCoverIndex(key))
                    {
                        ++keysCovered;
                    }
                }
                return (keysCovered >= 2);
            }
        }

        /// <summary>
        /// An index counts as covered when each of its columns appears among the parameter names,
        /// ignoring case; extra parameters do not matter.
        /// </summary>
        private bool ParametersCoverIndex(IndexInfo index)
        {
            ICollection<string> parameters = new HashSet<string>(ParameterNames, StringComparer.OrdinalIgnoreCase);
            foreach (string columnName in index.Columns)
            {
                if (! parameters.Contains(columnName))
                {
                    return false;
                }
            }
            return true;
        }

        public bool HasLobParameter
        {
            get
            {
                foreach (SPParam param in spParams)
                {
                    if (param.ShouldBeBoundAsLobOnOracle)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Key parameters indexed by lower-cased column name, built on the first read of SortedKeys
        /// and reused afterwards.
        /// </summary>
        SortedDictionary<string, SPParam> sortedKeys;

        public SortedDictionary<string, SPParam> SortedKeys
        {
            get
            {
                if (sortedKeys == null)
                {
                    // The sorted order gives both operations in CompareKeys the same sequence of
                    // key columns to walk.
                    sortedKeys = new SortedDictionary<string, SPParam>();
                    IList<SPParam> keys = KeyParameters;
                    foreach (SPParam key in keys)
                    {
                        sortedKeys.Add(key.ParamBaseName.ToLowerInvariant(), key);
                    }
                }
                return sortedKeys;
            }
        }

        /// <summary>
        /// A null argument throws ArgumentNullException, and an argument that is not an
        /// UpsertOperation fails the cast.
        /// </summary>
        public int CompareTo(object arg)
        {
            if (arg == null)
            {
                throw new ArgumentNullException("arg");
            }

            UpsertOperation compareTo = (UpsertOperation)arg;
            // Need to extract at least this information above the child and must occur first; otherwise locking race condition exists on
            // parent and child records being updated in seperate transactions.
            int compareVal = CompareTableByFK(Table, compareTo.Table);
            if (compareVal != 0)
            {
                return compareVal;
            }
            // Compare the table name first, the later logic on the key can never be reached if table names are not the same.
            compareVal = Table.CompareTo(compareTo.Table);
            if (compareVal != 0)
            {
                return compareVal;
            }
            return CompareKeys(compareTo);
        }

        /// <summary>
        /// Returns 1 when table1 lists table2 as a foreign-key parent and -1 in the reverse case,
        /// so parents sort first; only the two tables' own FKParents sets are consulted, and
        /// unrelated tables give 0.
        /// </summary>
        private int CompareTableByFK(string table1, string table2)
        {
            //  table1 === child of table2
            ICollection<string> parentsOfTable1 = SchemaInfo.Current.GetTable(table1).FKParents;
            if (parentsOfTable1.Contains(table2.ToLowerInvariant()))
            {
                return 1;
            }

            ICollection<string> parentsOfTable2 = SchemaInfo.Current.GetTable(table2).FKParents;
            if (parentsOfTable2.Contains(table1.ToLowerInvariant()))
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Reached only for operations on the same table, which must use the same key column names
        /// or it throws. Key values are then compared column by column in sorted name order and the
        /// first difference decides. Example: keys org and id with values (1, 5) against (1, 7):
        /// org ties and id gives a negative result.
        /// </summary>
        private int CompareKeys(UpsertOperation compareTo)
        {
            if (! AreCollectionsEqual(KeyNames, compareTo.KeyNames))
            {
                string format = "Expected keys ({0} vs {1}) to match for upserts on the same table: {2}";
                throw new InvalidOperationException(String.Format(format, new ToStringWrapper(KeyNames),
                                                                 new ToStringWrapper(compareTo.KeyNames), Table));
            }

            foreach (string key in SortedKeys.Keys)
            {
                //  Note: We must extract the actual value for byte[]s, because byte[] doesn't implement IComparable
                int compareVal = CompareValues(SortedKeys[key].ParamValue, compareTo.SortedKeys[key].ParamValue);
                if (compareVal != 0)
                {
                    return compareVal;
                }
            }

            return 0;
        }

        /// <summary>
        /// Null sorts before any non-null value and equals another null; two byte arrays go to
        /// CompareBytes; any other value must implement IComparable or the cast throws.
        /// </summary>
        private static int CompareValues(object src, object target)
        {
            if (src == null)
            {
                return (target == null) ? 0 : -1;
            }
            if (src is byte[] && target is byte[])
            {
                return CompareBytes((byte[])src, (byte[])target);
            }
            return ((IComparable)src).CompareTo(target);
        }

        /// <summary>
        /// Walks up to the longer length, treating a missing byte as null so a shorter array that
        /// is a prefix sorts first. Example: [1, 2] against [1, 2, 0] reaches index 2 with null
        /// against 0 and returns -1; [1, 3] against [1, 2, 9] is decided at index 1 as positive.
        /// </summary>
        private static int CompareBytes(byte[] src, byte[] target)
        {
            for (int i = 0; i < Math.Max(src.Length, target.Length); ++i)
            {
                object srcVal = (i >= src.Length) ? null : (object)src[i];
                object targetVal = (i >= target.Length) ? null : (object)target[i];

                int compareVal = CompareValues(srcVal, targetVal);
                if (compareVal != 0)
                {
                    return compareVal;
                }
            }
            return 0;
        }

        /// <summary>
        /// Counts must match and each item of arg1 must be found in arg2; Contains on the lists
        /// KeyNames returns is case-sensitive.
        /// </summary>
        private bool AreCollectionsEqual(ICollection<string> arg1, ICollection<string> arg2)
        {
            if (arg1 == null)
            {
                throw new ArgumentNullException("arg1");
            }
            if (arg2 == null)
            {
                throw new ArgumentNullException("arg2");
            }

            if (arg1.Count != arg2.Count)
            {
                return false;
            }
            foreach (string t in arg1)
            {
                if (!arg2.Contains(t))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Requires the same table ignoring case, the same key columns and the same parameter
        /// names, each compared without regard to order; parameter values are not compared.
        /// </summary>
        public bool StructurallyCongruent(UpsertOperation other)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            return (String.Equals(Table, other.Table, StringComparison.OrdinalIgnoreCase)) &&
                UnorderedContentsEqual(keyColumns, other.keyColumns) &&
                UnorderedContentsEqual(ParameterNames, other.ParameterNames);
        }

        /// <summary>
        /// Equal counts plus each item of c2 found in c1 under the default equality, which for
        /// strings is case-sensitive.
        /// </summary>
        private static bool UnorderedContentsEqual<T>(ICollection<T> c1, ICollection<T> c2)
        {
            if (c1.Count != c2.Count)
            {
                return false;
            }
            ICollection<T> s1 = new HashSet<T>(c1);

            foreach (T t in c2)
            {
                if (!s1.Contains(t))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
