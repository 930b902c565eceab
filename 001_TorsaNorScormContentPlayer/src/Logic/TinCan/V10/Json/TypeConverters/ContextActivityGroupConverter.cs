using System;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Json.TypeConverters
{
    /// <summary>
    /// Writes a context activity group as an array of activities; reads an array, or a single
    /// activity object as an array of one.
    /// </summary>
    public class ContextActivityGroupConverter : IJsonTypeConverter
    {
        public Type GetTargetClass()
        {
            return typeof(ContextActivityGroup);
        }

        public object Unpack(object value, JsonConverter converter)
        {
            if (value == null)
            {
                return null;
            }
            if (value is IList)
            {
                return new ContextActivityGroup((TinCanActivity[])converter.Unpack(value, typeof(TinCanActivity[])));
            }
            return new ContextActivityGroup((TinCanActivity)converter.Unpack(value, typeof(TinCanActivity)));
        }

        public object Reduce(object value, JsonConverter converter)
        {
            return converter.Reduce(((ContextActivityGroup)value).Value);
        }
    }
}
