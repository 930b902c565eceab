/*
 * Converter for types that round-trip through text. Reduce returns ToString(), and Unpack invokes
 * the target's public constructor that takes one string, found once at construction. Unlike
 * JsonTypeConverter, it does not wrap failures in JsonReduceException or JsonUnpackException.
 */
using System;
using System.Reflection;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class ToStringJsonConverter : IJsonTypeConverter
    {
        private readonly Type _targetType;
        private readonly ConstructorInfo _constructor;

        public ToStringJsonConverter(Type targetType)
        {
            _targetType = targetType;
            _constructor = targetType.GetConstructor(new [] { typeof(string) });
        }

        public Type GetTargetClass()
        {
            return _targetType;
        }

        public object Unpack(object value, JsonConverter converter)
        {
            // The value is passed as the string argument. An exception thrown inside the
            // constructor reaches the caller wrapped in TargetInvocationException.
            return _constructor.Invoke(new [] { value } );
        }

        public object Reduce(object value, JsonConverter converter)
        {
            return value.ToString();
        }
    }
}
