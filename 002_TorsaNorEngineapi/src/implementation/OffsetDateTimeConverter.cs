/*
 * Lets the JSON layer convert between JSON values and API date-time values for a target type
 * chosen by the caller. Unpack parses the value's string form with
 * SwaggerDateHelper.GetApiDateTime. Reduce casts the value to ZonedDateTime and formats it as an
 * ISO string.
 */
using System;
using NodaTime;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.Engine.api.implementation {

    public class OffsetDateTimeConverter : IJsonTypeConverter
    {
        private readonly Type _targetType;

        private readonly ILogger logger = LoggingFacade.GetLogger(typeof(OffsetDateTimeConverter));

        public OffsetDateTimeConverter(Type targetType)
        {
            this._targetType = targetType;
        }

        public Type GetTargetClass()
        {
            return _targetType;
        }

        public object Unpack(object value, JsonConverter converter)
        {
           
            return SwaggerDateHelper.GetApiDateTime(value.ToString());
        }

        public object Reduce(object value, JsonConverter converter)
        {
            
            return SwaggerDateHelper.GetIsoDateTime((ZonedDateTime)value);
        }

    }
}
