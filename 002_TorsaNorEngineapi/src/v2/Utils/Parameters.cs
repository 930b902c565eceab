/*
 * Turns a named request value into a typed one in two steps. RawValue finds the text by location
 * (the first header value, a query or form entry, or a route capture) and gives null when nothing
 * is there. Convert then parses it for T using invariant-culture rules. Strings pass through
 * unparsed. For other types, null or empty text maps to default(T), and format or range failures
 * become an ArgumentException naming the parameter and its text.
 */
using System;
using System.Globalization;
using System.Linq;
using Nancy;
using NodaTime;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.Engine.api.v2.Utils
{
    /// <summary>
    /// Reads one request parameter from where the operation says it is (header, query, path capture or form field)
    /// as the type the operation wants: string, bool?, int?, long?, double? or ZonedDateTime?.
    /// A missing or empty value gives default(T); a value of the wrong form throws ArgumentException (a 400).
    /// </summary>
    public static class Parameters
    {
        public static T ValueOf<T>(dynamic parameters, Request request, string name, ParameterType parameterType)
        {
            string raw = RawValue(parameters, request, name, parameterType);
            return Convert<T>(raw, name);
        }

        private static string RawValue(dynamic parameters, Request request, string name, ParameterType parameterType)
        {
            switch (parameterType)
            {
                case ParameterType.Header:
                    return request.Headers[name].FirstOrDefault();
                case ParameterType.Query:
                    return ValueOrNull(request.Query[name]);
                case ParameterType.Path:
                    // Path values come from the route's dynamic parameters, which a caller may
                    // pass as null.
                    return parameters == null ? null : ValueOrNull(parameters[name]);
                case ParameterType.FormData:
                    return ValueOrNull(request.Form[name]);
                default:
                    throw new ArgumentException("Unknown parameter location for " + name + ": " + parameterType);
            }
        }

        private static string ValueOrNull(dynamic value)
        {
            // Nancy's dictionary values report HasValue; an entry without a value becomes null
            // rather than its ToString text.
            return value == null || !value.HasValue ? null : (string)value.ToString();
        }

        private static T Convert<T>(string raw, string name)
        {
            var type = typeof(T);
            if (type == typeof(string))
            {
                // A string returns before the empty check, so empty text stays "" instead of
                // becoming null.
                return (T)(object)raw;
            }
            if (string.IsNullOrEmpty(raw))
            {
                return default(T);
            }
            // A nullable target is parsed as its underlying type and the boxed result unboxes into
            // T. Example: int? with "42" parses as int 42.
            var target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(ZonedDateTime))
                {
                    return (T)(object)ZonedDateTimeConverter.Parse(raw);
                }
                if (target == typeof(bool))
                {
                    return (T)(object)bool.Parse(raw);
                }
                if (target.IsEnum)
                {
                    // Enum names match case-insensitively.
                    return (T)Enum.Parse(target, raw, true);
                }
                // Example: double? with "1.5" gives 1.5, while "1,5" throws FormatException; int?
                // with "99999999999" throws OverflowException. Both are rethrown below as
                // ArgumentException.
                return (T)System.Convert.ChangeType(raw, target, CultureInfo.InvariantCulture);
            }
            catch (FormatException e)
            {
                throw new ArgumentException(string.Format("Parameter '{0}' has an invalid value: '{1}'", name, raw), e);
            }
            catch (OverflowException e)
            {
                throw new ArgumentException(string.Format("Parameter '{0}' has an invalid value: '{1}'", name, raw), e);
            }
        }
    }
}
