/*
 * Column migration that keeps the row's existing value for the column. It returns a fixed default,
 * trimmed once at construction, when the column name is null or empty or when the row's value is
 * null.
 */
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{

    public class NullCoalescingMigration : IColumnMigrationStrategy
    {
        public NullCoalescingMigration(string defaultValue)
        {
            DefaultValue = defaultValue.Trim();
        }

        private string DefaultValue { get; set; }

        public object Apply(string tableName, string columnName, IDictionary<string, object> rowValues)
        {
            if(!string.IsNullOrEmpty(columnName) && rowValues[columnName] != null)
            {
                return rowValues[columnName];
            }

            return DefaultValue;
        }
    }
}
