/*
 * Implements IJsonTypeConverter but performs no conversion: it returns null as its target class,
 * and Reduce and Unpack throw NotSupportedException.
 */
using System;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Json;

namespace TorsaNor.ScormContentPlayer.Util 
{
    public class JObjectConverter : IJsonTypeConverter 
    {
        public Type GetTargetClass() 
        {
            return null;
        }

        public object Reduce(object value, JsonConverter converter) 
        {
            throw new NotSupportedException();
        }

        public object Unpack(object value, JsonConverter converter) 
        {
            throw new NotSupportedException();
        }
    }
}
