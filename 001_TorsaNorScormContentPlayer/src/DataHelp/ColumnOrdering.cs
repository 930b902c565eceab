namespace TorsaNor.ScormContentPlayer.DataHelp
{
	/// <summary>
	/// This class generates a structure that describes a column that can be ordered including both column name
	/// and the direction to be ordered.
	/// </summary>
	public class ColumnOrdering
	{
		private readonly string columnName;
		private readonly bool isAscending;

		/// <summary>
		/// Holds a column name and a sort direction. Both are fixed at construction.
		/// </summary>
		public ColumnOrdering(string columnName, bool isAscending)
		{
			this.columnName = columnName;
			this.isAscending = isAscending;
		}

		public string ColumnName
		{
			get { return columnName; }
		}

		public bool IsAscending
		{
			get { return isAscending; }
		}
	}
}
