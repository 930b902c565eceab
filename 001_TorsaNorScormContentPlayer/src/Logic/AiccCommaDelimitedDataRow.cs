/*
 * Parses AICC comma-delimited tables into row objects. The first line names the columns and each
 * later line is a row, and every row shares the header's lowercased field names. ParseAllDataRows
 * splits the text into lines, SplitAICCFields cuts one line into values, and GetValue looks a
 * value up by column name.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;
	using System.Collections;

	[Serializable]
	public class AiccCommaDelimitedDataRow
	{
		public const string LINE_SEPERATOR = "\r\n";
		private string[] fields;
		private string[] values;

		private AiccCommaDelimitedDataRow(string data,string[] fields)
		{
			this.fields = fields;
			values = SplitAICCFields(data);
		}
		public static AiccCommaDelimitedDataRow[] ParseAllDataRows(string aiccData) 
		{
			ArrayList al = new ArrayList();
			// Carriage returns are stripped first, so splitting on the separator's characters
			// breaks only on '\n' and "\r\n" adds no empty lines; blank lines are then skipped.
			string[] lines = aiccData.Replace("\r", string.Empty).Split(LINE_SEPERATOR.ToCharArray());
			string[] fields = SplitAICCFields(lines[0].ToLowerInvariant());
			for (int i=1; i< lines.Length; i++) 
			{
				if (lines[i].Length > 0) 
				{
					al.Add(new AiccCommaDelimitedDataRow(lines[i], fields));
				}
			}
			return (AiccCommaDelimitedDataRow[])al.ToArray(typeof(AiccCommaDelimitedDataRow));
		}
		public string GetValue(string fieldId) 
		{
			string toReturn = null;
			fieldId = fieldId.ToLowerInvariant();
			for (int i=0; i<fields.Length; i++) 
			{
				// Names are compared in lowercase and the loop does not stop at a match, so when
				// the header repeats a name the last column wins; an unknown name returns null.
				if(fields[i] == fieldId) 
				{
					toReturn = values[i];
				}
			}
			return toReturn;
		}
		private static string[] SplitAICCFields(string line) 
		{
			ArrayList ret = new ArrayList();
			string remainingLine = line.Trim();
			while (remainingLine != null && remainingLine.Length > 0) 
			{
				//This is quoted string
				if (remainingLine[0] == '"') 
				{
					// A quoted value runs to the next quote and may hold commas, so "a,b", c gives
					// "a,b" and "c"; text between the closing quote and the next comma is dropped.
					string[] temp = remainingLine.Substring(1).Split(new char[]{'"'},2);
					ret.Add(temp[0]);
					if (temp.Length == 2 && temp[1].IndexOf(',') > -1) 
					{
						remainingLine = temp[1].Substring(temp[1].IndexOf(',')+1).TrimStart();
						if (remainingLine.Length == 0) 
						{
							ret.Add(string.Empty);
						}
					} 
					else 
					{
						remainingLine = string.Empty;
					}
				} 
				else 
				{
					string[] temp = remainingLine.Split(new char[]{','},2);
					ret.Add(temp[0].TrimEnd());
					if (temp.Length == 2) 
					{
						remainingLine = temp[1].TrimStart();
						// A trailing comma yields a final empty value: "a, b," gives "a", "b" and
						// "".
						if (remainingLine.Length == 0) 
						{
							ret.Add(string.Empty);
						}
					}
					else 
					{
						remainingLine = string.Empty;
					}
				}
			}
			return (string[])ret.ToArray(typeof(string));
		}
	}
}
