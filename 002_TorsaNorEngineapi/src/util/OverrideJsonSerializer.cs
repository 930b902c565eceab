// One assembly here: the Util namespace is in this build, so no extern alias is needed.
using Nancy;
using Nancy.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util;
using System.Collections.Generic;
using System.IO;


namespace TorsaNor.Engine.api.util
{
    /// <summary>
    /// Writes any response model as JSON for content types that Nancy matches to this serializer.
    /// </summary>
    public class OverrideJsonSerializer : ISerializer
    {

        private JsonSerializer serializer;

        public OverrideJsonSerializer()
        {
            // Output uses camelCase property names and leaves out properties whose value is null.
            var settings = new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                NullValueHandling = NullValueHandling.Ignore
            };
            settings.Converters.Add(new ZonedDateTimeConverter());

            serializer = JsonSerializer.Create(settings);
            // StringEnumConverter is added to the serializer after it is created, so enum values
            // are written as their names instead of numbers.
            serializer.Converters.Add(new StringEnumConverter());
        }

        public bool CanSerialize(string contentType)
        {
            // This is a substring test, so types such as "application/vnd.ims.lis.v1.score+json"
            // also match.
            return contentType.ToLowerInvariant().Contains("json");
        }

        public IEnumerable<string> Extensions
        {
            get { return new List<string> { "json" }; }
        }

        public void Serialize<TModel>(string contentType, TModel model, Stream outputStream)
        {
            using (JsonConverterMetrics.BuildTimerContext(JsonConverterMetrics.ConverterMode.serialize, JsonConverterMetrics.CalledVia.api, null))
            using (JsonTextWriter jsonTextWriter = new JsonTextWriter(new StreamWriter(new UnclosableStreamWrapper(outputStream))))
            {
                serializer.Serialize(jsonTextWriter, model);
            }
        }
    }
}
