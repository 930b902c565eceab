/*
 * Pairs a target type with pluggable reduction and unpacking strategies. Reduce and Unpack forward
 * to the current strategy and wrap any exception in JsonReduceException or JsonUnpackException,
 * which carries the value that failed. Callers therefore see one exception type for each
 * direction, with the cause kept as InnerException. The strategies are settable and can be
 * replaced after construction.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class JsonTypeConverter : IJsonTypeConverter
    {
        private Type _targetType;

        public IReductionStrategy Reducer { get; set; }
        public IUnpackingStrategy Unpacker { get; set; }

        public JsonTypeConverter(Type targetType, IReductionStrategy reducer, IUnpackingStrategy unpacker)
        {
            _targetType = targetType;
            Reducer = reducer;
            Unpacker = unpacker;
        }

        public Type GetTargetClass()
        {
            return _targetType;
        }

        public object Unpack(object value, JsonConverter converter)
        {
            try
            {
                return Unpacker.Unpack(value, converter);
            }
            catch (Exception e)
            {
                // Catches every exception type, including ones raised by nested conversions inside
                // the strategy, so those arrive wrapped again.
                throw new JsonUnpackException(value, e);
            }
        }

        public object Reduce(object value, JsonConverter converter)
        {
            try
            {
                return Reducer.Reduce(value, converter);
            }
            catch (Exception e)
            {
                throw new JsonReduceException(value, e);
            }
        }
    }
}
