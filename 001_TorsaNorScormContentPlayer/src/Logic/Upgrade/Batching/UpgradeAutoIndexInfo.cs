/*
 * Holds a table name and the columns of an index on that table. The constructor rejects a null or
 * empty name and a null or empty column list, so both properties are non-empty once an instance
 * exists.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching {
    public class UpgradeAutoIndexInfo {
        public UpgradeAutoIndexInfo(string tableName, IList<string> indexColumns) {
            if (String.IsNullOrEmpty(tableName)) {
                // A null name and an empty name both raise ArgumentNullException, so callers
                // cannot tell the two cases apart by exception type.
                throw new ArgumentNullException("tableName");
            }
            TableName = tableName;

            if (indexColumns == null || indexColumns.Count == 0) {
                throw new ArgumentNullException("indexColumns");
            }
            IndexColumns = indexColumns;
        }

        public string TableName { get; private set; }
        public IList<string> IndexColumns { get; private set; }
    }
}
