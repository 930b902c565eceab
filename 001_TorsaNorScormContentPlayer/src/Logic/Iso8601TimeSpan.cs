using System;
using System.Globalization;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// This class encapsulates the functionality specific to the 
    /// representation of a time interval in the ISO 8601 format.
    /// </summary> 
    [Serializable]
    public class Iso8601TimeSpan
    {
        // Represents an undefined ISO 8601 time span.
        public const long UNDEFINED = long.MinValue;

        /// <summary>
        /// A year here is 365.25 days: 365.25 * 8,640,000 hundredths per day = 3,155,760,000. That
        /// is too large for an int, so this constant is a long.
        /// </summary>
        public const long HUNDREDTHS_PER_YEAR = 3155760000L;

        /// <summary>
        /// One twelfth of the year above: 3,155,760,000 / 12 = 262,980,000 hundredths, about 30.44
        /// days.
        /// </summary>
        public const int HUNDREDTHS_PER_MONTH = 262980000;
        public const int HUNDREDTHS_PER_WEEK = 100*60*60*24*7;
        public const int HUNDREDTHS_PER_DAY = 100*60*60*24;
        public const int HUNDREDTHS_PER_HOUR = 100*60*60;
        public const int HUNDREDTHS_PER_MINUTE = 100*60;
        public const int HUNDREDTHS_PER_SECOND = 100;

        /// <summary>
        /// Store the time in hundredths of a second.
        /// </summary>
        public long Value;

        /// <summary>
        /// Optional description contained wihin the XML tags that pertains to the duration
        /// </summary>
        public LangString Description;

        // --[Constructors]--------------------------------------------------------
        public Iso8601TimeSpan() 
        {
            // UNDEFINED marks a span with no value, and ToIso8601String turns it into an empty
            // string.
            Value = UNDEFINED;
            Description = new LangString();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hundredths">Time in hundredths of a second.</param>
        public Iso8601TimeSpan( long hundredths ) 
        {
            Value = hundredths;
            Description = new LangString();
        }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        /// <param name="other"></param>
        public Iso8601TimeSpan(Iso8601TimeSpan other)
        {
            Value = other.Value;
            
            // notice the direct allocation of a new object, not an assignment
            Description = new LangString(other.Description);
        }

        /// <summary>
        /// Constructor. Defaults to no langauge
        /// </summary>
        /// <param name="timeSpanValue">ISO 8601 time span to convert to hundredths of a second.</param>
        public Iso8601TimeSpan(string timeSpanValue, bool allowNull)
        {
            // An empty or null string is accepted only when allowNull is true, and then yields
            // UNDEFINED. With allowNull false it fails the check below and throws
            // ManifestFormatException.
            if (!string.IsNullOrEmpty(timeSpanValue) || allowNull == false)
            {
                if (string.IsNullOrEmpty(timeSpanValue) || !ValidationHelper.IsIso8601DurationWellFormed(timeSpanValue))
                    throw new ManifestFormatException(Integration.Implementation.GetString("The time interval specified ('{0}') {1}.", TorsaNor.ScormContentPlayer.Logic.Utilities.LogRedactor.Redact(timeSpanValue),
                                                                                           "is not in the correct format"));
                // Validation runs first, so parsing only sees text the helper accepts.
                this.Value = ParseIso8601TimeSpan(timeSpanValue);
                Description = new LangString();
            }
            else
            {
                Value = UNDEFINED;
                Description = new LangString();
            }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="timeSpanValue">ISO 8601 time span to convert to hundredths of a second.</param>
        public Iso8601TimeSpan(string timeSpanValue)
            : this(timeSpanValue, false)
        {
        }

        // --[Operators]-----------------------------------------------------------
        /// <summary>
        /// Converts the value of the current Iso8601TimeSpan to its equivalent 
        /// string representation in the ISO 8601 format.
        /// </summary>
        /// <returns>The string representation value of the current Iso8601TimeSpan</returns>
        public string ToIso8601String()
        {
            string tmp = "";

            if (Value == UNDEFINED) return "";

            long timeInHundredths = Value;
            long seconds, minutes, hours, days, months, years;

            // Calculate number of years
            years = (long)Math.Floor((double)(timeInHundredths/HUNDREDTHS_PER_YEAR));
            // Each step keeps only the remainder, so every later field holds less than one unit of
            // the field before it. For example, 9,015 hundredths gives 1 minute, 30 seconds and 15
            // hundredths, written "PT1M30.15S".
            timeInHundredths -= years*HUNDREDTHS_PER_YEAR;

            // Calculate number of months
            months = (long)Math.Floor((double)(timeInHundredths/HUNDREDTHS_PER_MONTH));
            timeInHundredths -= months*HUNDREDTHS_PER_MONTH;

            // Calculate number of days
            days = (long)Math.Floor((double)(timeInHundredths/HUNDREDTHS_PER_DAY));
            timeInHundredths -= days*HUNDREDTHS_PER_DAY;

            // Calculate number of hours
            hours = (long)Math.Floor((double)(timeInHundredths/HUNDREDTHS_PER_HOUR));
            timeInHundredths -= hours*HUNDREDTHS_PER_HOUR;

            // Calculate number of minutes
            minutes = (long)Math.Floor((double)(timeInHundredths/HUNDREDTHS_PER_MINUTE));
            timeInHundredths -= minutes*HUNDREDTHS_PER_MINUTE;

            // Calculate number of seconds
            seconds = (long)Math.Floor((double)(timeInHundredths/HUNDREDTHS_PER_SECOND));
            timeInHundredths -= seconds*HUNDREDTHS_PER_SECOND;

            // Build days field.
            if (years > 0)
                tmp += years.ToString() + "Y"; 
            // All fields come from the year remainder, so a week field is never written, even for
            // a value parsed from one.
            if (months > 0)
                tmp += months.ToString() + "M"; 
            if (days > 0)
                tmp += days.ToString() + "D"; 

            // Build a sub field portion only if sub field info exists.
            if ((timeInHundredths + seconds + minutes + hours ) > 0)
            {
                tmp += "T";

                // Build the H, M, S attributes of the P field.
                if (hours > 0)
                    tmp += hours.ToString() + "H"; 
                if (minutes > 0)
                    tmp += minutes.ToString() + "M"; 
                if ((timeInHundredths + seconds ) > 0)
                {
                    tmp += seconds.ToString();
                    if (timeInHundredths > 0)
                    {
                        // D2 keeps the leading zero, so 5 hundredths is written ".05" rather than
                        // ".5".
                        tmp += "." + timeInHundredths.ToString("D2");
                    }
                    tmp += "S"; 
                }
            }

            // if the duration is 0 as specified in ADL.0001, we can
            // generate a valid value here rather than getting an exception
            if (tmp.Length == 0)
                tmp = "T0H0M0S";

            // tack on the P to the beginning
            tmp = "P" + tmp;

            // Return the time span string
            return tmp;
        }

        /// <summary>
        /// Convert an ISO 8601 time span into hundredths of seconds.
        /// <code>
        /// PT1H30M14.1S == 1 hour, 30 minutes, 14.1 seconds.
        /// S is seconds
        /// M is minutes
        /// H is hours
        /// D is days
        /// Y is years
        /// Q is quarters (not supported)
        /// R is decades (not supported)
        /// X is centuries (not supported)
        /// </code>
        /// and covert it to hundredths of seconds.
        /// Throw ManifestFormatException if the time is greater than the max value.
        /// Throw FormatException if the value is not in a suitable format.
        /// </summary>
        protected long ParseIso8601TimeSpan(string timeSpanValue)
        {
            bool pTagFound = false;
            bool tTagFound = false;
            System.Text.StringBuilder tmp = new System.Text.StringBuilder();
            int years = 0;
            int months = 0;
            // -1 means no W designator was seen. A W value, even zero, replaces every other field
            // in the total.
            int weeks = -1;
            int days = 0;
            int hours = 0;
            int minutes = 0;
            double seconds = 0;
            double val;

            char[] chars = timeSpanValue.ToCharArray();
            foreach (char c in chars)
            {
                if (Char.IsDigit(c) || (c == '.'))
                {
                    tmp.Append(c);
                }
                else
                {
                    switch (c)
                    {
                        case 'P':
                            pTagFound = true;
                            // "P" clears the time flag, so an "M" that follows is read as months.
                            tTagFound = false;
                            break;

                        case 'Y':
                            years = Convert.ToInt32(tmp.ToString());
                            break;

                        case 'M':
                            {
                                // The same letter means months after "P" and minutes after "T",
                                // and the flags set by those letters decide which.
                                if (pTagFound)
                                    months = Convert.ToInt32(tmp.ToString());

                                if (tTagFound)
                                    minutes = Convert.ToInt32(tmp.ToString());
                            }
                            break;

                        case 'W':
                            weeks = Convert.ToInt32(tmp.ToString());
                            break;

                        case 'T':
                            tTagFound = true;
                            pTagFound = false;
                            break;

                        case 'D':
                            days = Convert.ToInt32(tmp.ToString());
                            break;

                        case 'H':
                            hours = Convert.ToInt32(tmp.ToString());
                            break;

                        case 'S':
                            // The invariant culture makes "." the decimal separator whatever the
                            // current culture is.
                            val = Double.Parse(tmp.ToString(), NumberFormatInfo.InvariantInfo);
                            // Make sure we have the right number of decimal places for hundredths of a second.
                            val = Math.Round(val, 2);
                            // Seconds are rounded to two places first, so "14.126S" is stored as
                            // 14.13 and gives 1,413 hundredths.
                            seconds = val;
                            break;

                        default:
                            break;
                    }
                    // The digit buffer is cleared after every letter, including P and T, so each
                    // number belongs only to the designator right after it.
                    tmp = new System.Text.StringBuilder();
                }
            }

            long calculatedValue;
            try
            {
                if (weeks >= 0)
                {
                    // The cast widens to long before multiplying. An int product would wrap past
                    // about 35 weeks, since 2,147,483,647 / 60,480,000 is about 35.5.
                    calculatedValue = (long)weeks * HUNDREDTHS_PER_WEEK;
                }
                else
                {
                    // The seconds term is a double, so the whole sum is converted to long.
                    // Convert.ToInt64 rounds to the nearest whole number and throws
                    // OverflowException when the result falls outside the long range.
                    calculatedValue = Convert.ToInt64(years * HUNDREDTHS_PER_YEAR +
                                                      (long)months * HUNDREDTHS_PER_MONTH +
                                                      (long)days * HUNDREDTHS_PER_DAY +
                                                      (long)hours * HUNDREDTHS_PER_HOUR +
                                                      (long)minutes * HUNDREDTHS_PER_MINUTE +
                                                      seconds * HUNDREDTHS_PER_SECOND);
                }
            }
            catch (OverflowException)
            {
                // Overflow is reported as a manifest format error, so callers see the same
                // exception type as for badly formed text.
                throw new ManifestFormatException(Integration.Implementation.GetString("The time interval specified ('{0}') {1}.", TorsaNor.ScormContentPlayer.Logic.Utilities.LogRedactor.Redact(timeSpanValue), 
                                                                                        "exceeds the maximum value that can be stored in the system. This maximum value is almost 3 billion years so something is whacky here" ));
            }

            return calculatedValue;
        }

        public override bool Equals(object obj)
        {
            Iso8601TimeSpan other = obj as Iso8601TimeSpan;
            if ( other == null )
            {
                return false;
            }

            // Only Value is compared and Description is ignored, which keeps Equals in line with
            // GetHashCode. Two undefined spans compare equal.
            return ( other.Value == this.Value );
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

    } // end Iso8601TimeSpan
} // end namespace
