using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;

namespace BrasaRa.Learner.Models
{
    /// <summary>An event as the learner app shows it.</summary>
    public class LearnerEventModel
    {
        /// <summary>The event's start and end in the learner's time zone, e.g. "Monday, March 2, 2026 9:00 AM - 11:00 AM EST".</summary>
        public static string GetFormattedStartTimeStringForCalendarEvent(CalendarEvent ce, User u)
        {
            return ce.StartTimeUTC.ToLocalTime(u.ssTimeZone).GetLongDateTimeRangeString(ce.EndTimeUTC.ToLocalTime(u.ssTimeZone), u.ssTimeZone);
        }
    }
}
