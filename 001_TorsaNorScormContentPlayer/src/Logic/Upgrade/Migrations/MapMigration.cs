/*
 * Column migration that keeps values unchanged: Apply returns the row's existing value for the
 * named column and ignores the table name.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
    public class MapMigration : IColumnMigrationStrategy
    {
        public object Apply(string tableName, string columnName, IDictionary<string, object> rowValues)
        {
            return rowValues[columnName];
        }
    }
}
