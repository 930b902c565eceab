using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// A SCORM time interval, stored (like Iso8601TimeSpan) in hundredths of a second. It reads both
    /// the ISO 8601 form of SCORM 2004 ("PT1H30M5.25S") and the CMITimespan form of SCORM 1.2 and AICC
    /// ("HHHH:MM:SS.SS"), and writes either. Int64.MinValue (UNDEFINED) means "not set".
    /// </summary>
    [Serializable]
    public class ScormTimeSpan : Iso8601TimeSpan
    {
        private static readonly Regex CmiTimespanPattern =
            new Regex(@"^\s*(\d{1,5}):(\d{1,2}):(\d{1,2})(\.\d{1,2})?\s*$", RegexOptions.Compiled);

        public ScormTimeSpan(long hundredths) : base(hundredths)
        {
        }

        public ScormTimeSpan(long? hundredths) : base(hundredths ?? UNDEFINED)
        {
        }

        public ScormTimeSpan(Iso8601TimeSpan other) : base(other ?? new Iso8601TimeSpan())
        {
        }

        /// <summary>
        /// Reads a value from a data row: a number of hundredths, a time string, or null.
        /// </summary>
        public ScormTimeSpan(object value) : this(ToHundredths(value))
        {
        }

        public ScormTimeSpan(string timeSpanValue) : this(timeSpanValue, false)
        {
        }

        public ScormTimeSpan(string timeSpanValue, bool allowNull) : this(timeSpanValue, allowNull, false)
        {
        }

        /// <summary>
        /// Parses ISO 8601 or CMITimespan text. An empty value is allowed only when allowNull is set
        /// (it gives UNDEFINED). When strict is set only the ISO 8601 form is accepted.
        /// </summary>
        public ScormTimeSpan(string timeSpanValue, bool allowNull, bool strict) : base()
        {
            if (string.IsNullOrEmpty(timeSpanValue) && allowNull)
            {
                Value = UNDEFINED;
                return;
            }
            long cmiValue;
            if (!strict && TryParseCmiTimespan(timeSpanValue, out cmiValue))
            {
                Value = cmiValue;
                return;
            }
            Value = new Iso8601TimeSpan(timeSpanValue, false).Value;
        }

        private static long ToHundredths(object value)
        {
            if (value == null || value is DBNull)
            {
                return UNDEFINED;
            }
            if (value is string)
            {
                string text = (string)value;
                long parsed;
                if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                {
                    return parsed;
                }
                return new ScormTimeSpan(text, true).Value;
            }
            if (value is Iso8601TimeSpan)
            {
                return ((Iso8601TimeSpan)value).Value;
            }
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        private static bool TryParseCmiTimespan(string text, out long hundredths)
        {
            hundredths = 0;
            if (text == null)
            {
                return false;
            }
            Match m = CmiTimespanPattern.Match(text);
            if (!m.Success)
            {
                return false;
            }
            long hours = long.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            long minutes = long.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
            long seconds = long.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
            long fraction = 0;
            if (m.Groups[4].Success)
            {
                string digits = m.Groups[4].Value.Substring(1);
                fraction = long.Parse(digits, CultureInfo.InvariantCulture) * (digits.Length == 1 ? 10 : 1);
            }
            hundredths = hours * HUNDREDTHS_PER_HOUR + minutes * HUNDREDTHS_PER_MINUTE
                         + seconds * HUNDREDTHS_PER_SECOND + fraction;
            return true;
        }

        /// <summary>
        /// The CMITimespan form, "HHHH:MM:SS.SS"; an empty string when no value is set.
        /// </summary>
        public string ToCmiString()
        {
            if (Value == UNDEFINED)
            {
                return "";
            }
            long remaining = Value < 0 ? 0 : Value;
            long hours = remaining / HUNDREDTHS_PER_HOUR;
            remaining -= hours * HUNDREDTHS_PER_HOUR;
            long minutes = remaining / HUNDREDTHS_PER_MINUTE;
            remaining -= minutes * HUNDREDTHS_PER_MINUTE;
            long seconds = remaining / HUNDREDTHS_PER_SECOND;
            remaining -= seconds * HUNDREDTHS_PER_SECOND;
            return string.Format(CultureInfo.InvariantCulture, "{0:0000}:{1:00}:{2:00}.{3:00}",
                                 hours, minutes, seconds, remaining);
        }

        /// <summary>
        /// Like ToCmiString, but null when no value is set.
        /// </summary>
        public string ToNullCmiString()
        {
            return Value == UNDEFINED ? null : ToCmiString();
        }

        public static explicit operator long(ScormTimeSpan timeSpan)
        {
            return timeSpan.Value;
        }

        public override string ToString()
        {
            return ToIso8601String();
        }
    }
}
