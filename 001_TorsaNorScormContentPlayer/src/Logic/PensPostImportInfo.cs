/*
 * Carries the import result for a PENS collect command and reports its parser warnings as one
 * string, each warning on its own line, or as an empty string when there are none.
 */
using System;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic
{
	public class PensPostImportInfo : PensStepInfo
	{
		public PensPostImportInfo(PensCommand collectRequest, ImportResult results) : base (collectRequest)
		{
			result = results;
		}

		private ImportResult result;
		public ImportResult Result
		{
			get { return result; }
		}

		public override String Warnings
		{
			get
			{
				StringBuilder b = new StringBuilder();

				foreach (String warning in result.ParserWarnings)
				{
					b.AppendLine(warning);
				}

				return b.ToString();
			}
		}
	}
}
