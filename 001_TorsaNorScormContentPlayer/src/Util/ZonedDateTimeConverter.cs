/*
 * Converts NodaTime ZonedDateTime values, nullable or not, to and from JSON strings for Json.NET.
 * Writing goes through Format, which shifts the value to UTC. Reading accepts a JSON null, a date
 * token the reader has already parsed, or a string passed to Parse, which tries the offset form
 * first and the bare local form second. Format and Parse are public and static, so other code can
 * use the same text rules without a serializer.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using NodaTime;
using NodaTime.Text;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// Reads and writes NodaTime <see cref="ZonedDateTime"/> values (nullable too) as ISO-8601 strings for
    /// Json.NET: written in UTC with milliseconds ("2020-01-31T12:00:00.000Z"); read with any offset, or none
    /// (taken as UTC), and kept in the zone of the offset given.
    /// </summary>
    public class ZonedDateTimeConverter : Newtonsoft.Json.JsonConverter
    {
        private static readonly OffsetDateTimePattern ReadPattern = OffsetDateTimePattern.ExtendedIso;
        private static readonly LocalDateTimePattern LocalPattern = LocalDateTimePattern.ExtendedIso;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ZonedDateTime) || objectType == typeof(ZonedDateTime?);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(Format((ZonedDateTime)value));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null can fill only a nullable property; for a plain ZonedDateTime it is an
            // error, not a default value.
            if (reader.TokenType == JsonToken.Null)
            {
                if (objectType == typeof(ZonedDateTime))
                {
                    throw new JsonSerializationException("A date is required, not null.");
                }
                return null;
            }
            // When the reader has already turned the string into a DateTime or DateTimeOffset, the
            // text is gone. The value is moved to UTC and any original offset is lost.
            if (reader.TokenType == JsonToken.Date)
            {
                var date = reader.Value is DateTimeOffset
                    ? ((DateTimeOffset)reader.Value).UtcDateTime
                    : ((DateTime)reader.Value).ToUniversalTime();
                // Instant.FromDateTimeUtc requires a DateTime whose Kind is Utc, which SpecifyKind
                // sets.
                return new ZonedDateTime(Instant.FromDateTimeUtc(DateTime.SpecifyKind(date, DateTimeKind.Utc)), DateTimeZone.Utc);
            }
            if (reader.TokenType != JsonToken.String)
            {
                throw new JsonSerializationException("Expected an ISO-8601 date string, got " + reader.TokenType);
            }
            try
            {
                return Parse((string)reader.Value);
            }
            catch (FormatException e)
            {
                throw new JsonSerializationException(e.Message, e);
            }
        }

        public static string Format(ZonedDateTime value)
        {
            // Example: 13:00 at +01:00 on 2020-01-31 is written as "2020-01-31T12:00:00.000Z".
            // Digits past milliseconds are dropped by the format.
            return value.ToDateTimeUtc().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        /// <summary>Parses an ISO-8601 date and time; throws FormatException when it is not one.</summary>
        public static ZonedDateTime Parse(string text)
        {
            // Null becomes an empty string, which neither pattern accepts, so it ends in the
            // FormatException below. Surrounding whitespace is ignored.
            var trimmed = (text ?? string.Empty).Trim();
            var withOffset = ReadPattern.Parse(trimmed);
            if (withOffset.Success)
            {
                var offsetDateTime = withOffset.Value;
                // The result stays in a fixed-offset zone built from the parsed offset, so
                // "2020-01-31T13:00:00+01:00" remains 13:00 at +01 and is not moved to UTC.
                return offsetDateTime.InZone(DateTimeZone.ForOffset(offsetDateTime.Offset));
            }
            var local = LocalPattern.Parse(trimmed);
            if (local.Success)
            {
                return local.Value.InUtc();
            }
            throw new FormatException(string.Format("'{0}' is not an ISO-8601 date and time.", text));
        }
    }
}
