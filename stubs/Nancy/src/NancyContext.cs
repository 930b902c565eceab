// Stand-in for the package Nancy (1.x): what one request carries through the pipeline.
using System;
using System.Collections.Generic;

namespace Nancy
{
    public class NancyContext
    {
        public NancyContext()
        {
            Items = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            Parameters = new DynamicDictionary();
        }

        public Request Request { get; set; }

        public Response Response { get; set; }

        /// <summary>Values the hooks and routes share for this request.</summary>
        public IDictionary<string, object> Items { get; private set; }

        /// <summary>The captures of the route that was chosen.</summary>
        public dynamic Parameters { get; set; }

        /// <summary>The module that handles the request, once a route is chosen.</summary>
        public NancyModule Module { get; set; }

        internal IEnumerable<ISerializer> Serializers { get; set; }

        internal IEnumerable<ModelBinding.IBodyDeserializer> BodyDeserializers { get; set; }
    }

    public static class StaticConfiguration
    {
        /// <summary>When set, HEAD requests are answered by the matching GET routes, without a body.</summary>
        public static bool EnableHeadRouting { get; set; }

        public static bool DisableErrorTraces { get; set; }
    }
}
