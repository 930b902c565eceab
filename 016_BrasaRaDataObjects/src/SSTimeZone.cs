using System;
using System.Collections.Generic;

namespace BrasaRa.DataObjects
{
    /// <summary>A user's time zone, by the id the users table keeps (0 is UTC).</summary>
    public class SSTimeZone
    {
        private static readonly string[] Zones =
        {
            "UTC", "America/New_York", "America/Chicago", "America/Denver", "America/Los_Angeles", "America/Phoenix",
            "America/Anchorage", "Pacific/Honolulu", "Europe/London", "Europe/Paris", "Europe/Berlin", "Asia/Kolkata",
            "Asia/Tokyo", "Australia/Sydney"
        };

        public int Id { get; private set; }
        public TimeZoneInfo TimeZoneInfo { get; private set; }

        /// <summary>The zone's display name, e.g. "(UTC-05:00) Eastern Time (US &amp; Canada)".</summary>
        public string DisplayName { get { return TimeZoneInfo.DisplayName; } }

        /// <summary>The short name of the zone's standard time, e.g. "EST" (see TimeZoneUtils.GetAbbreviation).</summary>
        public string StandardAbbreviation { get { return TimeZoneUtils.GetAbbreviation(this, new DateTime(DateTime.UtcNow.Year, 1, 15, 12, 0, 0, DateTimeKind.Utc)); } }

        /// <summary>The number of time zones the site offers (ids 0 to Count - 1).</summary>
        public static int Count { get { return Zones.Length; } }

        public static SSTimeZone Get(int id)
        {
            if (id < 0 || id >= Zones.Length)
            {
                id = 0;
            }
            TimeZoneInfo info;
            try
            {
                info = TimeZoneInfo.FindSystemTimeZoneById(Zones[id]);
            }
            catch (Exception)
            {
                info = TimeZoneInfo.Utc;
            }
            return new SSTimeZone { Id = id, TimeZoneInfo = info };
        }
    }

    public static class TimeZoneUtils
    {
        public static DateTime ToLocalTime(SSTimeZone timeZone, DateTime utc)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utc, DateTimeKind.Unspecified), timeZone.TimeZoneInfo);
        }

        public static DateTime ToUniversalTime(SSTimeZone timeZone, DateTime local)
        {
            return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), timeZone.TimeZoneInfo);
        }

        /// <summary>A short name of the zone at that moment, e.g. "EST"/"EDT", made from the zone's names.</summary>
        public static string GetAbbreviation(SSTimeZone timeZone, DateTime utc)
        {
            TimeZoneInfo info = timeZone.TimeZoneInfo;
            DateTime local = ToLocalTime(timeZone, utc);
            string name = info.IsDaylightSavingTime(local) ? info.DaylightName : info.StandardName;
            if (string.IsNullOrEmpty(name) || name.Length <= 5)
            {
                return name;
            }
            if (name.IndexOf(' ') < 0)
            {
                TimeSpan offset = info.GetUtcOffset(local);
                return "UTC" + (offset < TimeSpan.Zero ? "-" : "+") + offset.ToString(@"hh\:mm");
            }
            string abbreviation = "";
            foreach (string word in name.Split(' '))
            {
                if (word.Length > 0 && char.IsLetter(word[0]))
                {
                    abbreviation += char.ToUpper(word[0]);
                }
            }
            return abbreviation;
        }
    }
}
