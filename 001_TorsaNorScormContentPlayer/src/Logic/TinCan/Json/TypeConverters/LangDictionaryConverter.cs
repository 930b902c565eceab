using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Json.TypeConverters
{
    /// <summary>
    /// A language map: a JSON object of language tag to string.
    /// </summary>
    public class LangDictionaryConverter : IJsonTypeConverter
    {
        public Type GetTargetClass()
        {
            return typeof(LangDictionary);
        }

        public object Unpack(object value, JsonConverter converter)
        {
            if (value == null)
            {
                // A null map stays null and does not become an empty dictionary.
                return null;
            }
            var map = value as IDictionary;
            if (map == null)
            {
                throw new InvalidArgumentException("A language map must be a JSON object");
            }
            var result = new LangDictionary();
            foreach (DictionaryEntry entry in map)
            {
                // Null values are accepted; any other non-string, such as a number or nested
                // object, is rejected.
                if (entry.Value != null && !(entry.Value is string))
                {
                    throw new InvalidArgumentException("Language map value for '" + entry.Key + "' must be a string");
                }
                result[(string)entry.Key] = (string)entry.Value;
            }
            return result;
        }

        public object Reduce(object value, JsonConverter converter)
        {
            var result = new Dictionary<string, object>();
            // `value` must be a non-null `LangDictionary`; the cast and the loop admit nothing
            // else.
            foreach (var pair in (LangDictionary)value)
            {
                result[pair.Key] = pair.Value;
            }
            return result;
        }
    }
}
