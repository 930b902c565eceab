// One assembly here: the Util namespace is in this build, so no extern alias is needed.
using Nancy;
using Newtonsoft.Json;
using Nancy.ModelBinding;
using Nancy.ModelBinding.DefaultBodyDeserializers;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Util;
using System;
using System.IO;

namespace TorsaNor.Engine.api.util
{
    /// <summary>
    /// Binds JSON request bodies strictly in place of Nancy's default JSON binding, but reuses
    /// Nancy's check to decide which content types it accepts.
    /// </summary>
    public class OverrideBodyDeserializer : IBodyDeserializer
    {
        private JsonSerializer serializer;
        private JsonBodyDeserializer defaultDeserializer = new JsonBodyDeserializer();

        public OverrideBodyDeserializer()
        {
            // MissingMemberHandling.Error makes binding fail when the JSON has a property with no
            // matching member on the target type, and CheckAdditionalContent rejects any content
            // after the root value.
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                MissingMemberHandling = MissingMemberHandling.Error,
                CheckAdditionalContent = true
            };
            settings.Converters.Add(new ZonedDateTimeConverter());
            serializer = JsonSerializer.Create(settings);
            // With DateParseHandling.None, date-like strings reach ZonedDateTimeConverter as raw
            // text instead of being turned into DateTime values first.
            serializer.DateParseHandling = DateParseHandling.None;
        }

        public bool CanDeserialize(string contentType, BindingContext context)
        {
            // The LIS score media type is declined here, so its binding falls to another
            // deserializer; every other type is judged by Nancy's stock JSON deserializer.
            if (string.Equals(contentType.ToLower(), "application/vnd.ims.lis.v1.score+json"))
            {
                return false;
            }
            return defaultDeserializer.CanDeserialize(contentType, context);
        }

        public object Deserialize(string contentType, Stream bodyStream, BindingContext context)
        {
            using (JsonConverterMetrics.BuildTimerContext(JsonConverterMetrics.ConverterMode.deserialize, JsonConverterMetrics.CalledVia.api, null))
            {
                if (bodyStream.CanSeek)
                {
                    // Rewinding lets the body be read from the start even if earlier code has
                    // advanced the stream; a stream that cannot seek is read from its current
                    // position.
                    bodyStream.Position = 0L;
                }
                // Disposing the StreamReader also disposes bodyStream.
                using (var reader = new StreamReader(bodyStream))
                using (var jsonTextReader = new JsonTextReader(reader))
                {
                    return serializer.Deserialize(jsonTextReader, context.DestinationType);
                }
            }
        }
    }
}
