/*
 * Holds one data row of an AU file. The constructor pairs each value with its column name from the
 * header, stores the pairs under lowercased names, and copies the known AICC columns into string
 * fields that read-only properties expose. A row whose value count differs from the header, or
 * whose System_ID is blank, throws ManifestFormatException, which AuFile turns into a parser
 * warning.
 */
using System;
using System.Collections;

using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Summary description for AuLine.
    /// </summary>
    [Serializable()]
	public class AuLine 
	{
		/// <summary>
		/// Every column of the row, keyed by lowercased column name, including columns that have no
		/// matching property; no member of this class exposes it.
		/// </summary>
		private SortedList nameValuePairs = new SortedList();
		/// <summary>
		/// Starts as an empty string, which is also the value kept when the header lacks the
		/// column.
		/// </summary>
		private string systemId = "";
		private string type = "";
		private string commandLine = "";
		private string fileName = "";
		private string maxScore = "";
		private string masteryScore = "";
		private string maxTimeAllowed = "";
		private string timeLimitAction = "";
		private string systemVendor = "";
		private string coreVendor = "";
		private string auPassword = "";
		private string webLaunch = "";

		#region Constructors

		public AuLine(string line, string[] columns)
		{
			// Values are split with optional quotes, unlike the header, so a quoted value may
			// contain commas.
			ArrayList dataValues = ParsingFunctions.SplitCommaDelimitedStringWithOptionalQuotes(line);
			// Example: with a three-column header, the row A1,lesson gives two values and throws
			// with both counts in the message.
			if (columns.Length != dataValues.Count)
			{
				throw new ManifestFormatException("AU File has uncoordinated columns and values. The line in the AU File (" + line + ") has " + dataValues.Count.ToString() + " columns when " + columns.Length.ToString() + " columns were expected.");
			}
            
			for (int i = 0; i < columns.Length; i++)
			{
				// Values are trimmed and names lowercased; a header that names one column twice,
				// in any case, makes Add throw ArgumentException, which AuFile also reports as a
				// warning.
				nameValuePairs.Add(columns[i].ToLowerInvariant(), dataValues[i].ToString().Trim());
			}
			CollectValuesFromnameValuePairs();

			// The check runs after collection, so a missing System_ID column and a blank value
			// both reject the row.
			if (systemId.Trim().Length == 0)
			{
				throw new ManifestFormatException("The AU file contains a line with an empty system id.");
			}
		}

		private void CollectValuesFromnameValuePairs()
		{
            // Each field is looked up by its lowercased column name and falls back to "" when
            // absent. Example: header "System_ID","File_Name" with row " A1 ",a1.htm gives
            // systemId "A1", fileName "a1.htm" and "" for every other field.
            systemId = nameValuePairs.ContainsKey("System_ID".ToLowerInvariant()) ? nameValuePairs["System_ID".ToLowerInvariant()].ToString() : "";
			type = (nameValuePairs.ContainsKey("Type".ToLowerInvariant()) ? nameValuePairs["Type".ToLowerInvariant()].ToString() : "");
			commandLine = (nameValuePairs.ContainsKey("Command_Line".ToLowerInvariant()) ? nameValuePairs["Command_Line".ToLowerInvariant()].ToString() : "");
			fileName = (nameValuePairs.ContainsKey("File_Name".ToLowerInvariant()) ? nameValuePairs["File_Name".ToLowerInvariant()].ToString() : "");
			maxScore = (nameValuePairs.ContainsKey("Max_Score".ToLowerInvariant()) ? nameValuePairs["Max_Score".ToLowerInvariant()].ToString() : "");
			masteryScore = (nameValuePairs.ContainsKey("Mastery_Score".ToLowerInvariant()) ? nameValuePairs["Mastery_Score".ToLowerInvariant()].ToString() : "");
			maxTimeAllowed = (nameValuePairs.ContainsKey("Max_Time_Allowed".ToLowerInvariant()) ? nameValuePairs["Max_Time_Allowed".ToLowerInvariant()].ToString() : "");
			timeLimitAction = (nameValuePairs.ContainsKey("Time_Limit_Action".ToLowerInvariant()) ? nameValuePairs["Time_Limit_Action".ToLowerInvariant()].ToString() : "");
			systemVendor = (nameValuePairs.ContainsKey("System_Vendor".ToLowerInvariant()) ? nameValuePairs["System_Vendor".ToLowerInvariant()].ToString() : "");
			coreVendor = (nameValuePairs.ContainsKey("Core_Vendor".ToLowerInvariant()) ? nameValuePairs["Core_Vendor".ToLowerInvariant()].ToString() : "");
			auPassword = (nameValuePairs.ContainsKey("AU_Password".ToLowerInvariant()) ? nameValuePairs["AU_Password".ToLowerInvariant()].ToString() : "");
			webLaunch = (nameValuePairs.ContainsKey("Web_Launch".ToLowerInvariant()) ? nameValuePairs["Web_Launch".ToLowerInvariant()].ToString() : "");
		}

		#endregion

		#region Properties

		/// <summary>
		/// systemId Summary description
		/// </summary>
		public string SystemId { get { return systemId; } }
		/// <summary>
		/// type Summary description
		/// </summary>
		public string Type { get { return type; } }
		/// <summary>
		/// commandLine Summary description
		/// </summary>
		public string CommandLine { get { return commandLine; } }
		/// <summary>
		/// fileName Summary description
		/// </summary>
		public string FileName { get { return fileName; } }
		/// <summary>
		/// maxScore Summary description
		/// </summary>
		public string MaxScore { get { return maxScore; } }
		/// <summary>
		/// masteryScore Summary description
		/// </summary>
		public string MasteryScore { get { return masteryScore; } }
		/// <summary>
		/// maxTimeAllowed Summary description
		/// </summary>
		public string MaxTimeAllowed { get { return maxTimeAllowed; } }
		/// <summary>
		/// timeLimitAction Summary description
		/// </summary>
		public string TimeLimitAction { get { return timeLimitAction; } }
		/// <summary>
		/// systemVendor Summary description
		/// </summary>
		public string SystemVendor { get { return systemVendor; } }
		/// <summary>
		/// coreVendor Summary description
		/// </summary>
		public string CoreVendor { get { return coreVendor; } }
		/// <summary>
		/// auPassword Summary description
		/// </summary>
		public string AUPassword { get { return auPassword; } }
		/// <summary>
		/// webLaunch Summary description
		/// </summary>
		public string WebLaunch { get { return webLaunch; } }

		#endregion
	}
}
