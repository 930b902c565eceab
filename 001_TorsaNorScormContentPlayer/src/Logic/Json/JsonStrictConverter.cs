using System;
using Newtonsoft.Json;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    /// <summary>
    /// Marks a string member that must be a JSON string: the engine's JsonConverter refuses other
    /// values for it in strict mode, and Newtonsoft.Json refuses them whenever it reads the member.
    /// </summary>
    public class JsonStrictConverter : Newtonsoft.Json.JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            if (reader.TokenType != JsonToken.String)
            {
                throw new JsonSerializationException("Expected a JSON string at '" + reader.Path + "', found " + reader.TokenType);
            }
            return reader.Value == null ? null : reader.Value.ToString();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((string)value);
        }
    }
}
