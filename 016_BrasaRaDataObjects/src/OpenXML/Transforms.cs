/*
 * Fills the plain text content controls of sign-in sheets from the transform data. FieldTransform
 * writes one computed string and keeps its spaces. EventTransforms maps tags to such transforms
 * for the event's title, date, times, place, speakers and attendee count. Start and end times are
 * converted from UTC through the data's time zone. Each time carries that zone's abbreviation at
 * its own instant, so times on either side of a daylight-saving change can show different
 * abbreviations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.Office2010.Word;
using DocumentFormat.OpenXml.Wordprocessing;

namespace BrasaRa.DataObjects.OpenXML.Transforms
{
    /// <summary>Writes a value made from the transform data into the control's text.</summary>
    public class FieldTransform : ITransform
    {
        private readonly Func<TransformData, string> _value;

        public FieldTransform(Func<TransformData, string> value)
        {
            _value = value;
        }

        public void Run(Text element, SdtContentCheckBox checkBox, TransformData data)
        {
            element.Text = _value(data) ?? "";
            // Preserve keeps leading, trailing and repeated spaces of the value, which Word would
            // otherwise collapse.
            element.Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve;
        }
    }

    /// <summary>The event and course fields of a sign-in sheet, times in the event's (or its room's) time zone.</summary>
    public static class EventTransforms
    {
        private static DateTime Local(TransformData d, DateTime utc)
        {
            return TimeZoneUtils.ToLocalTime(d.TimeZone, utc);
        }

        public static Dictionary<string, ITransform> All()
        {
            // CalendarEvent and TrainingCourse must be set, since these lambdas read them without
            // null checks. Dates and times are formatted in the current culture.
            return new Dictionary<string, ITransform>
            {
                { "EventTitle", new FieldTransform(d => d.CalendarEvent.Title) },
                { "CourseTitle", new FieldTransform(d => d.TrainingCourse.Title) },
                { "EventDate", new FieldTransform(d => Local(d, d.CalendarEvent.StartTimeUTC).ToLongDateString()) },
                { "EventStartTime", new FieldTransform(d => Local(d, d.CalendarEvent.StartTimeUTC).ToShortTimeString() + " " + TimeZoneUtils.GetAbbreviation(d.TimeZone, d.CalendarEvent.StartTimeUTC)) },
                { "EventEndTime", new FieldTransform(d => Local(d, d.CalendarEvent.EndTimeUTC).ToShortTimeString() + " " + TimeZoneUtils.GetAbbreviation(d.TimeZone, d.CalendarEvent.EndTimeUTC)) },
                { "EventLocation", new FieldTransform(d => d.CalendarEvent.LocationLabel) },
                { "EventRoom", new FieldTransform(d => d.CalendarEvent.RoomNumber) },
                { "EventSpeakers", new FieldTransform(d => string.Join(", ", d.Speakers.Select(s => s.Name))) },
                { "AttendeeCount", new FieldTransform(d => d.Attendees.Count.ToString()) }
            };
        }
    }
}
