/*
 * Reference-type wrappers for bool, DateTime and double, where a null reference stands for no
 * value. Each wrapper has an explicit conversion to its underlying type, value-based Equals and
 * GetHashCode, and static helpers that map null to null or to a default. NullableDateTime also
 * converts to and from ISO 8601 text and treats NullConstants.NullDateTime as absent.
 * NullableDouble adds a locked in-place add and conversion from loosely typed objects.
 */
using System;
using Metrics;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class NullableBoolean
    {
        public bool Value;

        /// <summary>
        /// Maps a null wrapper to an empty bool? and any other wrapper to a bool? holding its
        /// Value.
        /// </summary>
        public static Boolean? ConvertToNative(NullableBoolean src)
        {
            if (src == null) return null;
            return new Boolean?(src.Value);
        }

        public NullableBoolean(bool Value)
        {
            this.Value = Value;
        }

        /// <summary>
        /// Casting a null wrapper throws NullReferenceException; use Default or ConvertToNative
        /// when null is possible.
        /// </summary>
        public static explicit operator bool(NullableBoolean value)
        {
            return value.Value;
        }

        public override bool Equals(object obj)
        {
            NullableBoolean other = obj as NullableBoolean;
            if (other == null) return false;
            return Object.Equals(other.Value, Value);
        }

        public override int GetHashCode()
        {
            // Returns 1 for true and 0 for false, matching Equals, which compares only Value.
            return Value ? 1 : 0;
        }

        /// <summary>
        /// Example: Default(null, true) gives true, and Default(new NullableBoolean(false), true)
        /// gives false.
        /// </summary>
        public static bool Default(NullableBoolean value, bool defaultValue)
        {
            return value != null ? value.Value : defaultValue;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    public class NullableDateTime
    {
        public DateTime Value;

        public NullableDateTime(DateTime Value)
        {
            this.Value = Value;
        }

        public static explicit operator DateTime(NullableDateTime value)
        {
            return value.Value;
        }

        public static NullableDateTime Build(DateTime value)
        {
            // The sentinel NullConstants.NullDateTime becomes a null wrapper; every other value is
            // wrapped.
            return (value == NullConstants.NullDateTime) ? null : new NullableDateTime(value);
        }

        /// <summary>
        /// The stored value is written as it is, with Z appended as a literal letter and
        /// milliseconds to three digits; no conversion to UTC is done first. A null wrapper gives
        /// null.
        /// </summary>
        public static string GetISO8601String(NullableDateTime value)
        {
            if (value != null)
            {
                return value.Value.ToString("yyyy-MM-ddTHH:mm:ss.fffZ",
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            return null;
        }

        /// <summary>
        /// Null or empty text gives a null wrapper; any other text goes to the ISO parser, which
        /// decides what happens on bad input.
        /// </summary>
        public static NullableDateTime FromIso8601String(string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                return null;
            }
            return new NullableDateTime(ParserUtil.GetDateTimeFromIsoTimeString(value));
        }

        public override bool Equals(object obj)
        {
            NullableDateTime other = obj as NullableDateTime;
            if (other == null) return false;
            return Object.Equals(other.Value, Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }

    public class NullableDouble
    {
        public double Value;

        public static Double? ConvertToNative(NullableDouble src)
        {
            if (src == null) return null;
            return new Double?(src.Value);
        }

        public NullableDouble(double Value)
        {
            this.Value = Value;
        }

        public static explicit operator double(NullableDouble value)
        {
            return value.Value;
        }

        /// <summary>
        /// The lock is per instance, so LockedAdd only serialises adds on the same object, and
        /// direct writes to Value bypass it.
        /// </summary>
        private readonly object addLock = new object();

        public void LockedAdd(double value)
        {
            lock (addLock)
            {
                Value += value;
            }
        }

        public override bool Equals(object obj)
        {
            NullableDouble other = obj as NullableDouble;
            if (other == null) return false;
            return Object.Equals(other.Value, Value);
        }


        /// <summary>
        /// Example traces: null gives defaultValue, an int 3 gives 3.0, whitespace text gives
        /// defaultValue, and "1,234.5" gives 1234.5.
        /// </summary>
        public static double GetDoubleFromObjectOrNull(object value, double defaultValue)
        {
            if (value == null)
                return defaultValue;

            if (IsNumeric(value)) return Convert.ToDouble(value);

            if (value is string)
            {
                string s = (string)value;
                if (String.IsNullOrWhiteSpace(s)) return defaultValue;
                // NumberStyles.Any with a fresh NumberFormatInfo uses "." as the decimal point and
                // "," as the group separator whatever the thread culture; text that cannot be
                // parsed throws FormatException.
                return Double.Parse(s, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
            }

            // Only Int32, Int64, Single, Double, Decimal and string are handled, so for example a
            // byte or Int16 ends up here.
            throw new ArgumentException("parameter \"value\" is of type " + value.GetType() + ", which cannot be converted to a NullableDouble.");
        }

        private static bool IsNumeric(object value)
        {
            return value is Int32
                || value is Int64
                || value is Single
                || value is Double
                || value is Decimal;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
