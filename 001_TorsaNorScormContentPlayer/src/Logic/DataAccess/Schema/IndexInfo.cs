/*
 * Describes a table index by its name, its uniqueness and its ordered column list. Schema tools
 * use it to validate an index, compare it with other indexes or column lists, and print it. Column
 * names are compared case-insensitively everywhere, while column order always counts. Columns are
 * added one at a time through AddColumn, which rejects null or empty names. The Columns property
 * hands out copies, so callers cannot change the stored list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema {
    public class IndexInfo : ISchemaObject {
        private string _name;
        private readonly IList<string> _columns = new List<string>();

        public IndexInfo(string name, bool unique)
        {
            Name = name;
            Unique = unique;
        }

        /// <summary>
        /// The two-argument constructor runs first, so the name is checked before the null check on
        /// columns. Each column then passes through AddColumn validation.
        /// </summary>
        public IndexInfo(string name, bool unique, IList<string> columns) : this(name, unique) {
            if (columns == null) {
                throw new ArgumentNullException("columns");
            }
            foreach (string column in columns) {
                AddColumn(column);
            }
        }

        /// <summary>
        /// Copies the params array into a list and reuses the list constructor. A call with no
        /// columns yields an index with no columns, which validation later reports.
        /// </summary>
        public IndexInfo(string name, bool unique, params string[] columns) : this(name, unique, new List<string>(columns)) {}

        /// <summary>
        /// Also copies IsUniqueConstraint, which the other constructors leave false. The column
        /// list is copied, not shared.
        /// </summary>
        public IndexInfo(IndexInfo other) {
            if (other == null) {
                throw new ArgumentNullException("other");
            }
            Name = other.Name;
            Unique = other.Unique;
            IsUniqueConstraint = other.IsUniqueConstraint;
            foreach (string column in other._columns) {
                _columns.Add(column);
            }
        }

        public string Name {
            get {
                return _name;
            }
            set {
                // Empty names are rejected too; they also raise ArgumentNullException.
                if (String.IsNullOrEmpty(value)) {
                    throw new ArgumentNullException("value");
                }
                _name = value;
            }
        }
        public bool Unique {
            get;
            set;
        }
        public bool IsUniqueConstraint {
            get;
            set;
        }
        /// <summary>
        /// Returns a new list on every read, so adding to it does not change the index.
        /// </summary>
        public IList<string> Columns {
            get {
                return new List<string>(_columns);
            }
        }

        public void AddColumn(string name) {
            if (String.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            _columns.Add(name);
        }

        public bool HasColumn(string name) {
            foreach (string col in _columns) {
                if (String.Equals(col, name, StringComparison.OrdinalIgnoreCase)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports each problem to the validation context instead of throwing. The checks are: a
        /// name over 30 characters, no columns, being a unique constraint, and repeated columns.
        /// Duplicates are found case-insensitively, so columns [Id, id] produce one error keyed on
        /// id.
        /// </summary>
        public void ValidateSelfAndChildren(SchemaValidationContext validation) {
            if (Name.Length > 30) {
                validation.AddError("Name is longer than 30 characters");
            }
            if (_columns.Count ==0) {
                validation.AddError("Index contains no columns");
            }
            if (IsUniqueConstraint) {
                validation.AddError("IsUniqueConstraint", "index is a unique constraint, not just an index");
            }
            ICollection<string> countedColumns = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (string column in Columns) {
                if (countedColumns.Contains(column)) {
                    validation.AddError(column, "Column appears more than once");
                }
                countedColumns.Add(column);
            }
        }

        public bool ColumnsEqual(IList<string> columns) {
            return ColumnsEqual(columns, false);
        }

        /// <summary>
        /// Compares position by position, case-insensitively. With allowLeftmost, the given list
        /// may be a leading prefix of this index's columns. For index (a, b, c), the list (a, b)
        /// gives false normally and true with allowLeftmost, while (a, b, c, d) gives false either
        /// way.
        /// </summary>
        public bool ColumnsEqual(IList<string> columns, bool allowLeftmost) {
            if (columns == null) {
                throw new ArgumentNullException("columns");
            }
            if ((columns.Count > _columns.Count) || (!allowLeftmost && (columns.Count < _columns.Count))) {
                return false;
            }
            for (int i = 0; i < columns.Count; i++) {
                if (!String.Equals(_columns[i], columns[i], StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Ignores IsUniqueConstraint. The name compares case-insensitively, and the columns must
        /// match in count and order.
        /// </summary>
        public override bool Equals(object obj) {
            IndexInfo other = (obj as IndexInfo);
            if (other == null) {
                return false;
            }
            return ((Name.ToLowerInvariant() == other.Name.ToLowerInvariant()) &&
                    (Unique == other.Unique) &&
                    ColumnsEqual(other._columns));
        }

        /// <summary>
        /// Lower-cases the name and each column, in order, so indexes that are equal under Equals
        /// produce the same hash.
        /// </summary>
        public override int GetHashCode() {
            int hashCode = CommonFunctions.GenerateHashCode(Name.ToLowerInvariant(), Unique);
            foreach (string column in _columns) {
                hashCode = CommonFunctions.AddToHashCode(hashCode, column.ToLowerInvariant());
            }
            return hashCode;
        }

        /// <summary>
        /// Example output: IX_User (UNIQUE) [UserId, TenantId]. A non-unique index omits the
        /// (UNIQUE) part.
        /// </summary>
        public override string ToString() {
            StringBuilder result = new StringBuilder(Name);
            result.Append(" ");
            if (Unique) {
                result.Append("(UNIQUE) ");
            }
            bool first = true;
            result.Append("[");
            foreach (string columnName in Columns) {
                if (!first) {
                    result.Append(", ");
                }
                result.Append(columnName);
                first = false;
            }
            result.Append("]");
            return result.ToString();
        }
    }
}
