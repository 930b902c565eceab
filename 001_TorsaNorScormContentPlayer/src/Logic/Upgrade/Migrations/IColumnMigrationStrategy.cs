/*
 * Declares how to compute a column's migrated value from the table name, the column name and a
 * dictionary of the row's values.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations
{
    public interface IColumnMigrationStrategy
    {

        Object Apply(string tableName, string columnName, IDictionary<string, Object> rowValues);
    }

}
