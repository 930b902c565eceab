using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
	/////////////////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// Holds the attribute name and the tuples from the database.
	/// Copies the tuples from the given records provided.
	/// </summary>
	/////////////////////////////////////////////////////////////////////////////////////////
    public class SimpleDataRow : DbRow
    {
        /// <summary>
        /// Built through the DbRow base constructor from original, then each excluded column is
        /// removed from this row. A null or empty list removes nothing.
        /// </summary>
        public SimpleDataRow(string itemName, DbRow original, List<string> excludedColumns) : base (original)
        {
            ItemName = itemName;
            if ((excludedColumns != null) && (excludedColumns.Count > 0)) 
            {
                foreach (string columnName in excludedColumns) 
                {
                    this.Remove(columnName);
                }
            }
        }

        public string ItemName { get; set; }
    }
}
