using System;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
	#region ReportFormat

	/// <summary>A report format that corresponds to the one defined for the GetRegistrationReport service.</summary>
	[Serializable()]
	public struct ReportFormat
	{
		/// <summary>Value corresponding to the name of the format.</summary>
		public ReportFormatValue Value;

		/// <summary>Create a new report format instance corresponding to a known integer value.</summary>
		/// <param name="value">Integer value corresponding to the report format.</param>
		public ReportFormat(int value)
		{
			// Integers outside the defined enum values are rejected instead of being cast to an
			// undefined value.
			if (Enum.IsDefined(typeof(ReportFormatValue), value))
			{
				Value = (ReportFormatValue)value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "Report Format"));
			}
		}

		/// <summary>Create a new report format instance corresponding to a known vocabulary value.</summary>
		/// <param name="vocab">Vocabulary value corresponding to the report format.</param>
		public ReportFormat(string vocab)
		{
			// Case and surrounding whitespace are ignored, so " Full " selects full detail; a null
			// string throws before the switch.
			switch (vocab.ToLowerInvariant().Trim())
			{
				case "course": Value = ReportFormatValue.COURSE_SUMMARY; break;
				case "activity": Value = ReportFormatValue.ACTIVITY_SUMMARY; break;
				case "full": Value = ReportFormatValue.FULL_DETAIL; break;
				// The message goes through the localization lookup, with the offending value and
				// the type name as placeholders.
				default: throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Report Format"));
			}
		}
	}

	#endregion
}
