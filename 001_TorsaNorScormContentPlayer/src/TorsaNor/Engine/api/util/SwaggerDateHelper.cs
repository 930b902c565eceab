/*
 * Converts API date inputs, both strings and DateTime values, to NodaTime ZonedDateTime values in
 * UTC and back, mapping NullConstants.NullDateTime and absent values to null.
 */
using System;
using System.Globalization;
using NodaTime;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.Engine.api.util {
	public static class SwaggerDateHelper {

		public static ZonedDateTime? GetApiDateTime( string src ) {
			// A non-ISO string is reparsed and rewritten as ISO text with milliseconds and a Z, so
			// FromIso8601String below sees ISO input. A FormatException from the reparse becomes
			// an InvalidArgumentException.
			if( !string.IsNullOrEmpty( src ) && !ValidationHelper.IsIso8601WellFormed( src ) ){
				try {
					src = ParserUtil.GetDateTimeFromString( src, false ).ToString( "yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture );
				}
				catch(FormatException e)
				{
					string msg = string.Format( "Unable to convert '{0}' to ISO8601 Date format.", src );
					throw new InvalidArgumentException( msg, e );
				}
			}
			var dateTime = NullableDateTime.FromIso8601String(src);
			return dateTime == null ? null : GetApiDateTimeFromLocal(dateTime.Value);
		}
		/// <summary>
		/// ToUniversalTime shifts Local and Unspecified values by the server's offset and leaves
		/// values of Utc kind unchanged.
		/// </summary>
		public static ZonedDateTime? GetApiDateTimeFromLocal(DateTime dateTime ) {
			if( dateTime == NullConstants.NullDateTime ) {
				return null;
			}
			Instant unixTime = Instant.FromDateTimeUtc( dateTime.ToUniversalTime() );
			return new ZonedDateTime( unixTime, DateTimeZone.Utc);
		}

		public static ZonedDateTime? GetApiDateTimeFromUtc(DateTime dateTime ) {
			if( dateTime == NullConstants.NullDateTime ) {
				return null;
			}
			// Reads the clock fields as UTC with a zero offset, without any conversion, whatever
			// the DateTime's Kind.
			return new ZonedDateTime( LocalDateTime.FromDateTime( dateTime), DateTimeZone.Utc, Offset.Zero);
		}

		public static NullableDateTime GetNativeDateTimeUtc( this ZonedDateTime? src ) {
            return !src.HasValue ? null : NullableDateTime.Build(src.Value.ToDateTimeUtc());
		}

		public static string GetIsoDateTime( ZonedDateTime? src ) {
			if( !src.HasValue ) {
				// A missing value formats as an empty string, not null.
				return "";
			}
			var utc = src.Value.ToDateTimeUtc();
			return utc.ToString( "yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture );
		}
		public static long GetMSSinceEpoch( ZonedDateTime src ) {
			return src.ToInstant().ToUnixTimeMilliseconds();
		}
		/// <summary>
		/// For example, 0 gives 1970-01-01T00:00:00Z and 1500 gives a time 1.5 seconds later.
		/// </summary>
		public static ZonedDateTime GetDTFromMSSinceEpoch(long msSinceEpoch ) {
			return new ZonedDateTime(Instant.FromUnixTimeMilliseconds( msSinceEpoch ),DateTimeZone.Utc );
		}
	}
}
