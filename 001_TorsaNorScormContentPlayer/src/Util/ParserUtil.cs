using System;
using System.Globalization;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Parsing checks used while reading manifests and runtime data.
    /// </summary>
    public static class ParserUtil
    {
        public static bool IsValidDouble(string value, NumberStyles styles, IFormatProvider provider)
        {
            double ignored;
            return !string.IsNullOrEmpty(value) && double.TryParse(value, styles, provider, out ignored);
        }

        /// <summary>
        /// Reads a date and time; with assumeLocal false a value without an offset is taken as UTC.
        /// The result is in UTC.
        /// </summary>
        public static DateTime GetDateTimeFromString(string value, bool assumeLocal)
        {
            DateTimeStyles styles = assumeLocal
                ? DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal
                : DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
            return DateTime.Parse(value.Trim(), CultureInfo.InvariantCulture, styles);
        }

        /// <summary>
        /// As GetDateTimeFromString(value, assumeLocal); with returnLocal the result is in local time, else UTC.
        /// </summary>
        public static DateTime GetDateTimeFromString(string value, bool assumeLocal, bool returnLocal)
        {
            DateTime utc = GetDateTimeFromString(value, assumeLocal);
            return returnLocal ? utc.ToLocalTime() : utc;
        }

        /// <summary>
        /// A number, boolean or numeric text as an int (invariant culture); throws when it is none of these or
        /// does not fit.
        /// </summary>
        public static int ConvertToInt(object value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A number, boolean or numeric text as a long (invariant culture).
        /// </summary>
        public static long ConvertToLong(object value)
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an ISO 8601 time stamp (e.g. 2024-01-31T10:00:00.5Z) into UTC.
        /// </summary>
        public static DateTime GetDateTimeFromIsoTimeString(string value)
        {
            return GetDateTimeFromString(value, false);
        }
    }
}
