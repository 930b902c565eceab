using System;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    /// <summary>
    /// Names the IJsonTypeConverter that JsonConverter uses for a type, property or field that
    /// carries this attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Interface, AllowMultiple = false)]
    public class JsonConverterAttribute : Attribute
    {
        public JsonConverterAttribute(Type converterType)
        {
            ConverterType = converterType;
        }

        public Type ConverterType { get; private set; }
    }
}
