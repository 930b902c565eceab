/*
 * Thin static wrappers over DateTime for the current UTC time, second and millisecond differences,
 * conversion to and from milliseconds since the Unix epoch, and simple calendar arithmetic.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util
{
    public static class DateUtil
    {
        public static DateTime GetUtcDateNow()
        {
            return DateTime.UtcNow;
        }

        public static DateTime GetMinDate()
        {
            return DateTime.MinValue;
        }

        public static long MillisecondsSinceEpoch
        {
            get
            {
                return GetMillisecondsSinceEpoch(DateTime.UtcNow);
            }
        }

        public static long GetMillisecondsSinceEpoch(DateTime dateTime)
        {
            DateTime epochRef = GetEpochReference();
            long ticksFromEpoch = dateTime.Ticks - epochRef.Ticks;
            // A tick is 100 ns, so dividing by 10,000 gives milliseconds, truncated toward zero;
            // Kind is ignored when ticks are subtracted. Example: one second after the epoch is
            // 10,000,000 ticks, which gives 1000.
            return ticksFromEpoch/10000;
        }

        public static long GetDifferenceInSeconds(DateTime date1, DateTime date2)
        {
            TimeSpan dateDiff = (date1 - date2);
            // Positive when date1 is later. The cast drops the fraction toward zero, so 1.9 s
            // gives 1 and -1.9 s gives -1.
            return (long)dateDiff.TotalSeconds;
        }

        public static long GetDifferenceInMilliseconds(DateTime minuend, DateTime subtrahend)
        {
            TimeSpan dateDiff = (minuend - subtrahend);
            return (long)dateDiff.TotalMilliseconds;
        }
        
        /*
         * Note: The following methods use System.DateTime to represent
         * dates and NOT times. You this as you would a JodaTime
         * LocalDate. 
         */
        public static long GetUnixEpochMS(DateTime dt)
        {
            return (long)(dt - GetEpochReference()).TotalMilliseconds;
        }

        public static DateTime FromUnixEpochMS(long ms)
        {
            // The result has DateTimeKind.Utc, taken from the epoch reference.
            return GetEpochReference().AddMilliseconds(ms);
        }
        

        public static DateTime GetMidnight(DateTime date)
        {
            return date.Date;
        }

        public static int GetYear(DateTime date)
        {
            return date.Year;
        }

        public static DateTime AddYears(DateTime date, int increment)
        {
            return date.AddYears(increment);
        }

        public static DateTime AddDays(DateTime date, int increment)
        {
            return date.AddDays(increment);
        }

        private static DateTime GetEpochReference()
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        public static DateTime ConvertToLocal(this DateTime dateTime)
        {
            // Extension method. Under DateTime.ToLocalTime, a value already of Local kind is
            // returned unchanged, and an Unspecified value is treated as UTC.
            return dateTime.ToLocalTime();
        }
    }
}
