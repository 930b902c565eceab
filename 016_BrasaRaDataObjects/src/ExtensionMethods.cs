/*
 * Extension methods that turn loosely typed values, such as database fields, into ints, bools,
 * numbers, strings and dates, returning a default instead of throwing. Number parsing uses the
 * invariant culture, while date parsing also tries the current culture. DateTimeExtensions hands
 * time-zone conversion and formatting to TimeZoneUtils and DataUtils. RelativeTimeExtensions turns
 * a UTC time into a short "ago" phrase. The week helpers are built on StartOfWeek, which both
 * EndOfWeek and WeeksInMonth call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace BrasaRa.DataObjects
{
    /// <summary>
    /// Conversions used throughout the site: a value that is null, DBNull or does not parse gives the default.
    /// </summary>
    public static class ExtensionMethods
    {
        public static int ToInt(this object value)
        {
            return ToInt(value, 0);
        }

        public static int ToInt(this object value, int defaultValue)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            // Boxed ints are returned as they are, with no conversion.
            if (value is int i)
            {
                return i;
            }
            // Other non-string convertible values, such as long, double, decimal or bool, go
            // through Convert. Strings fall through to the strict TryParse below.
            if (value is IConvertible && !(value is string))
            {
                try
                {
                    // Fractions round to the nearest integer, with ties going to the even one: 2.5
                    // gives 2 and 3.5 gives 4.
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Overflow, such as a long above int.MaxValue, or a type Convert cannot turn
                    // into an int, gives the default instead of an exception.
                    return defaultValue;
                }
            }
            int result;
            // Everything else is parsed from its trimmed text as a whole integer: " 42 " gives 42,
            // while "4.2" and "1,000" fail and give the default.
            return int.TryParse(value.ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static bool ToBool(this object value)
        {
            return ToBool(value, false);
        }

        /// <summary>
        /// "true"/"false", and when numbersAreBooleans is set 1/0 (any non-zero number is true).
        /// </summary>
        public static bool ToBool(this object value, bool defaultValue, bool numbersAreBooleans = true)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            if (value is bool b)
            {
                return b;
            }
            // bool.TryParse ignores case, so "True" and "FALSE" both parse.
            string text = value.ToString().Trim();
            bool result;
            if (bool.TryParse(text, out result))
            {
                return result;
            }
            if (numbersAreBooleans)
            {
                double number;
                if (double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
                {
                    // Any parsed number other than zero is true: "1" and "-0.5" give true, "0" and
                    // "0.0" give false. Text that is not a number, such as "yes", gives the
                    // default.
                    return number != 0;
                }
            }
            return defaultValue;
        }

        public static float ToFloat(this object value)
        {
            return ToFloat(value, 0f);
        }

        public static float ToFloat(this object value, float defaultValue)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            float result;
            return float.TryParse(value.ToString().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static double ToDouble(this object value, double defaultValue = 0)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            double result;
            return double.TryParse(value.ToString().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static decimal ToDecimal(this object value, decimal defaultValue = 0)
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            decimal result;
            return decimal.TryParse(value.ToString().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public static string ToStringOrDefault(this object value, string defaultValue = "")
        {
            if (value == null || value is DBNull)
            {
                return defaultValue;
            }
            // Non-null values use their own ToString, so numbers and dates come out in the current
            // culture's format.
            return value.ToString();
        }

        public static DateTime ToDateTime(this object value)
        {
            return ToDateTime(value, DateTime.MinValue);
        }

        public static DateTime ToDateTime(this object value, DateTime defaultValue)
        {
            // An unreadable value gives defaultValue, which the one-argument overload sets to
            // DateTime.MinValue.
            DateTime? result = ToNullableDateTime(value);
            return result ?? defaultValue;
        }

        public static DateTime? ToNullableDateTime(this object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            if (value is DateTime d)
            {
                return d;
            }
            DateTime result;
            // The invariant culture is tried first, so ambiguous day/month text is read
            // month-first before the current culture gets a chance.
            if (DateTime.TryParse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out result) ||
                DateTime.TryParse(value.ToString(), out result))
            {
                return result;
            }
            return null;
        }

        public static bool IsObjectNullOrEmpty(this object value)
        {
            // Any value whose ToString is empty or only white space counts as empty, not just an
            // empty string.
            return value == null || value is DBNull || value.ToString().Trim().Length == 0;
        }

        public static bool IsNullOrEmpty(this IEnumerable list)
        {
            if (list == null)
            {
                return true;
            }
            // Returns false as soon as it reaches the first item, so only one element is read; a
            // sequence that can be enumerated only once loses that element for later readers.
            foreach (var item in list)
            {
                return false;
            }
            return true;
        }

        public static DateTime EndOfWeek(this DateTime date, DayOfWeek startOfWeek)
        {
            // One tick before the next week starts: a Wednesday with a Sunday start gives that
            // week's Saturday at 23:59:59.9999999.
            return date.StartOfWeek(startOfWeek).AddDays(7).AddTicks(-1);
        }

        public static DateTime StartOfMonth(this DateTime date)
        {
            // Keeps the input's Kind but drops its time of day.
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        /// <summary>How many calendar weeks (Sunday to Saturday) the month of the date touches.</summary>
        public static int WeeksInMonth(this DateTime date)
        {
            DateTime first = date.StartOfMonth();
            DateTime last = first.AddMonths(1).AddDays(-1);
            // Counts whole weeks between the Sunday that starts the first day's week and the
            // Sunday that starts the last day's week, then adds one. A 31-day month that begins on
            // a Saturday runs from the Sunday 6 days before the 1st to the Sunday 29 days after
            // it: 35 days, which is 5 weeks, so the result is 6.
            return (int)((last.StartOfWeek(DayOfWeek.Sunday) - first.StartOfWeek(DayOfWeek.Sunday)).TotalDays / 7) + 1;
        }

        public static DateTime StartOfWeek(this DateTime date, DayOfWeek startOfWeek)
        {
            // The number of days back to the wanted weekday; adding 7 before the modulo keeps it
            // in 0..6. A Sunday with a Monday start gives (7 - 1) % 7 = 6, which is the Monday
            // before.
            int diff = (7 + (date.DayOfWeek - startOfWeek)) % 7;
            // Strips the time, so the result is midnight of the start day and keeps the input's
            // Kind.
            return date.AddDays(-1 * diff).Date;
        }
    }
}

namespace BrasaRa.DataObjects
{
    public static class DateTimeExtensions
    {
        /// <summary>A time of the given zone in UTC (null stays null as DateTime.MinValue is not meant: the value must be set).</summary>
        public static DateTime ToUniversalTime(this DateTime? local, SSTimeZone timeZone)
        {
            return TimeZoneUtils.ToUniversalTime(timeZone, local.Value);
        }

        public static DateTime ToUniversalTime(this DateTime local, SSTimeZone timeZone)
        {
            return TimeZoneUtils.ToUniversalTime(timeZone, local);
        }

        public static int? ToNullableInt(this double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return null;
            }
            // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            return (int)value;
        }

        public static string GetShortMonthDateTimeString(this DateTime local)
        {
            return DataUtils.GetShortMonthDateTimeString(local);
        }

        public static string GetShortMonthDateTimeString(this DateTime local, SSTimeZone timeZone)
        {
            // The zone abbreviation is looked up with the UTC instant of the same moment, not with
            // the local value.
            return DataUtils.GetShortMonthDateTimeString(local) + " " + TimeZoneUtils.GetAbbreviation(timeZone, TimeZoneUtils.ToUniversalTime(timeZone, local));
        }

        /// <summary>"Monday, March 2, 2026 9:00 AM - 11:00 AM EST" (the end's date too when it is another day).</summary>
        public static string GetLongDateTimeRangeString(this DateTime localStart, DateTime localEnd, SSTimeZone timeZone)
        {
            // When both times fall on the same calendar day, only the end's time is shown. Day and
            // month names come from the current culture because no culture is passed.
            string end = localEnd.Date == localStart.Date ? localEnd.ToString("h:mm tt") : localEnd.ToString("dddd, MMMM d, yyyy h:mm tt");
            // The abbreviation is taken at the start time only, even when the range ends on
            // another day.
            return localStart.ToString("dddd, MMMM d, yyyy h:mm tt") + " - " + end + " " + TimeZoneUtils.GetAbbreviation(timeZone, TimeZoneUtils.ToUniversalTime(timeZone, localStart));
        }

        /// <summary>A UTC time in the given time zone.</summary>
        public static DateTime ToLocalTime(this DateTime utc, SSTimeZone timeZone)
        {
            return TimeZoneUtils.ToLocalTime(timeZone, utc);
        }

        public static string GetLongDateTimeString(this DateTime local, SSTimeZone timeZone)
        {
            return DataUtils.GetLongDateTimeString(local, timeZone);
        }
    }
}

namespace BrasaRa.DataObjects
{
    public static class RelativeTimeExtensions
    {
        /// <summary>How long ago a UTC time was, e.g. "5 minutes ago", "yesterday", "3 days ago".</summary>
        public static string ToRelativeTime(this DateTime utc)
        {
            // Expects UTC: DateTime subtraction ignores Kind, so a local time would be off by the
            // zone's offset. A future time gives a negative span and therefore "just now".
            TimeSpan span = DateTime.UtcNow - utc;
            if (span.TotalSeconds < 60)
            {
                return "just now";
            }
            if (span.TotalMinutes < 60)
            {
                int minutes = (int)span.TotalMinutes;
                return minutes == 1 ? "1 minute ago" : minutes + " minutes ago";
            }
            if (span.TotalHours < 24)
            {
                int hours = (int)span.TotalHours;
                return hours == 1 ? "1 hour ago" : hours + " hours ago";
            }
            // Anything from 24 hours up to just under 48 is "yesterday", whatever the calendar
            // day.
            if (span.TotalDays < 2)
            {
                return "yesterday";
            }
            if (span.TotalDays < 30)
            {
                return (int)span.TotalDays + " days ago";
            }
            if (span.TotalDays < 365)
            {
                // A month counts as 30 days: 45 days gives "1 month ago" and 364 days gives "12
                // months ago".
                int months = (int)(span.TotalDays / 30);
                return months == 1 ? "1 month ago" : months + " months ago";
            }
            // A year counts as 365 days, truncated: 800 days gives "2 years ago".
            int years = (int)(span.TotalDays / 365);
            return years == 1 ? "1 year ago" : years + " years ago";
        }
    }
}
