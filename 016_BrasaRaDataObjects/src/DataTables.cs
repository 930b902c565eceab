/*
 * Turns any sequence of objects into a named DataTable: each column pairs a name with a function
 * run on every row, and Col builds those pairs for the params list of Make.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace BrasaRa.DataObjects
{
    /// <summary>Builds the DataTables that the site reads by column name from query results.</summary>
    internal static class DataTables
    {
        public static DataTable Make<T>(string name, IEnumerable<T> rows, params KeyValuePair<string, Func<T, object>>[] columns)
        {
            var table = new DataTable(name);
            foreach (var column in columns)
            {
                // Columns are typed as object, so whatever a selector returns fits.
                table.Columns.Add(column.Key, typeof(object));
            }
            foreach (T row in rows)
            {
                DataRow dataRow = table.NewRow();
                foreach (var column in columns)
                {
                    // A null from a selector is stored as DBNull.Value, the DataTable marker for
                    // an empty cell.
                    dataRow[column.Key] = column.Value(row) ?? DBNull.Value;
                }
                table.Rows.Add(dataRow);
            }
            return table;
        }

        public static KeyValuePair<string, Func<T, object>> Col<T>(string name, Func<T, object> value)
        {
            return new KeyValuePair<string, Func<T, object>>(name, value);
        }
    }
}
