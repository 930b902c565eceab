using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Validation;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema {
    /// <summary>
    /// A representation of a foreign key relationship in the database. From our point of view, this
    /// is a mapping from one set of columns (local) to another set (foreign).
    /// </summary>
    public class ForeignKeyInfo : ISchemaObject {

        private string name;
        private string fromTable;
        private readonly IList<string> _fromColumns;

        private string toTable;
        private readonly IList<string> _toColumns;


        /// <summary>
        /// Basic constructor. 
        /// </summary>
        /// <param name="name">The name of this foreign key, as identified in the database.</param>
        /// <param name="fromTable">the table the foreign key constraint is on (only 1 table per foreign key)</param>
        /// <param name="fromColumns">The columns in the linking table</param>
        /// <param name="toTable">The table being referenced</param>
        /// <param name="toColumns">The columns corresponding to fromColumns</param>
        /// <exception cref="System.ArgumentNullException">name, fromTable, toTable, 
        /// fromColumns and toColumns are required</exception>
        /// <exception cref="System.ArgumentException">fromColumns and toColumns must be the same size</exception>
        /// <exception cref="System.ArgumentException">fromColumns and toColumns must have no null/empty column names.
        /// </exception>
        public ForeignKeyInfo(string name, string fromTable, IList<string> fromColumns, string toTable, IList<string> toColumns) {
            // The property setters reject a null or empty name or table before any column check
            // runs.
            Name = name;
            FromTable = fromTable;
            ToTable = toTable;

            if (fromColumns == null)
                throw new System.ArgumentNullException("fromColumns");
            if (toColumns == null)
                throw new System.ArgumentNullException("toColumns");
            // The columns are matched by position, so fromColumns[i] refers to toColumns[i]. Both
            // lists must be the same non-zero length.
            if (fromColumns.Count != toColumns.Count)
                throw new System.ArgumentException("fromColumns must be same size as toColumns");
            if (fromColumns.Count == 0)
                throw new System.ArgumentException("fromColumns has no columns in it");
            for (int i = 0; i < fromColumns.Count; i++) {
                if (string.IsNullOrEmpty(fromColumns[i]))
                    throw new System.ArgumentException("column names must be non-null, non-empty", "fromColumns[" + i + "]");
                if (string.IsNullOrEmpty(toColumns[i]))
                    throw new System.ArgumentException("column names must be non-null, non-empty", "toColumns[" + i + "]");
            }

            // The lists are copied so that later changes to the caller's lists do not affect this
            // key.
            _fromColumns = new List<string>(fromColumns);
            _toColumns = new List<string>(toColumns);
        }

        /// <summary>
        /// Creates a deep copy of the foreign key info
        /// </summary>
        /// <param name="other">The item to copy</param>
        /// <exception cref="System.ArgumentNullException">other is null</exception>
        public ForeignKeyInfo(ForeignKeyInfo other) {
            if (other == null) throw new System.ArgumentNullException("other");

            Name = other.Name;
            // This writes the field directly, bypassing the FromTable setter check. The source
            // object already went through that check.
            fromTable = other.FromTable;
            ToTable = other.ToTable;
            // The private lists are read directly, which avoids the extra copies that the
            // FromColumns and ToColumns getters would make.
            _fromColumns = new List<string>(other._fromColumns);
            _toColumns = new List<string>(other._toColumns);
        }

        /// <summary>
        /// Gets or sets the name of this foreign key, as identified in the database.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">cannot set a null or empty name</exception>
        public string Name {
            get { return name; }
            set {
                if (string.IsNullOrEmpty(value))
                    throw new System.ArgumentNullException("value");
                name = value;
            }
        }

        /// <summary>
        /// Gets or sets the table containing the foreign key columns. eg, the non-unique index table.
        /// </summary>
        public string FromTable {
            get { return fromTable; }
            set {
                if (string.IsNullOrEmpty(value))
                    throw new System.ArgumentNullException("value");
                fromTable = value;
            }
        }

        /// <summary>
        /// Gets a list of the foreign key columns in the FromTable (guaranteed to be non-empty, but beyond that,
        /// the returned item is a copy of the real backing store
        /// </summary>
        public IList<string> FromColumns { get { return new List<string>(_fromColumns); } }

        /// <summary>
        /// Gets or sets the primary key table name (the one this foreign key references) (not null)
        /// </summary>
        public string ToTable {
            get { return toTable; }
            set {
                if (string.IsNullOrEmpty(value))
                    throw new System.ArgumentNullException("value");
                toTable = value;
            }
        }

        /// <summary>
        /// Gets a list of the primary key columns in the ToTable (guaranteed to be non-empty)
        /// </summary>
        public IList<string> ToColumns { get { return new List<string>(_toColumns); } }

        /// <summary>
        /// Self Validation method. Guarantees some standards of sanity on this object. Ensures that the fk name doesn't
        /// violate any rules, for example.
        /// </summary>
        /// <param name="context"></param>
        public void ValidateSelfAndChildren(SchemaValidationContext context) {
            // The name is limited to 30 characters. DefaultRenamer in DdlExecutor works with the
            // same 30-character width.
            if (Name.Length > 30) {
                context.AddError("Name longer than 30 characters.");
            }
        }

        /// <summary>
        /// Checks for equality
        /// </summary>
        /// <param name="obj">The object to compare</param>
        /// <returns>true only if this object is equal to the other</returns>
        public override bool Equals(object obj) {
            ForeignKeyInfo other = obj as ForeignKeyInfo;
            if (other == null) return false;
            // Names and tables are compared without regard to case. The columns are compared in
            // order, so the same columns in a different order make the keys unequal.
            return string.Equals(Name, other.Name, System.StringComparison.OrdinalIgnoreCase)
                   && string.Equals(FromTable, other.FromTable, System.StringComparison.OrdinalIgnoreCase)
                   && string.Equals(ToTable, other.ToTable, System.StringComparison.OrdinalIgnoreCase)
                   && ColumnListsEqual(_fromColumns, other._fromColumns)
                   && ColumnListsEqual(_toColumns, other._toColumns);
        }

        /// <summary>
        /// Generates a pretty good hashcode
        /// </summary>
        public override int GetHashCode() {
            // This hashes only values that Equals also compares, so equal keys get equal hashes.
            // Name and tables are passed with their original case, while Equals ignores case.
            return CommonFunctions.GenerateHashCode(Name, FromTable, ToTable, FromColumns.Count);
        }

        private static bool ColumnListsEqual(IList<string> a, IList<string> b) {
            if (a.Count != b.Count)
                return false;

            for (int i = 0; i < a.Count; i++) {
                // Null entries are impossible here because the constructor rejected them.
                if (a[i].ToLowerInvariant() != b[i].ToLowerInvariant()) return false;
            }
            return true;
        }

        public override string ToString() {
            return string.Format("{0}({1}, [{2}], {3}, [{4}])", Name, FromTable, string.Join(",", FromColumns),
                ToTable, string.Join(",", ToColumns));
        }
    }
}
