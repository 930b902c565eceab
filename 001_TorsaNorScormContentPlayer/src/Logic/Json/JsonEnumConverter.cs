using System;
using System.Globalization;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    /// <summary>
    /// Writes an enum as its name and reads it from its name (any case) or from its number.
    /// </summary>
    public class JsonEnumConverter<T> : IJsonTypeConverter where T : struct
    {
        public Type GetTargetClass()
        {
            return typeof(T);
        }

        public object Unpack(object value, JsonConverter converter)
        {
            if (value is string)
            {
                T parsed;
                if (Enum.TryParse((string)value, true, out parsed) && Enum.IsDefined(typeof(T), parsed))
                {
                    return parsed;
                }
                throw new ArgumentException("'" + value + "' is not a valid " + typeof(T).Name);
            }
            return Enum.ToObject(typeof(T), Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }

        public object Reduce(object value, JsonConverter converter)
        {
            return value.ToString();
        }
    }
}
