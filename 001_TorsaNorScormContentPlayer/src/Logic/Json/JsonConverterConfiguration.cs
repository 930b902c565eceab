/*
 * Holds the settings a JSON converter reads: xAPI options, a null flag, name prefixes to exclude,
 * type converters, type mappings and subclass resolution info. Each constructor starts every
 * collection empty, then seeds the two exclusion prefixes. MergeInConfiguration folds another
 * configuration into this one, keeping existing entries when keys clash.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class JsonConverterConfiguration
    {
        /// <summary>
        /// Shared by all instances and used only for the merge conflict warnings.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(JsonConverterConfiguration));

        /// <summary>
        /// Defaults to fresh options with nulls disallowed.
        /// </summary>
        public JsonConverterConfiguration()
            : this(new JsonConverterXapiOptions(), false)
        {}

        public JsonConverterConfiguration(JsonConverterXapiOptions options)
            : this(options, false)
        { }

        public JsonConverterConfiguration(JsonConverterXapiOptions options, bool allowNulls)
        {
            TypeConverters = new List<IJsonTypeConverter>();
            TypeMappings = new Dictionary<Type, Type>();
            SubclassResolution = new Dictionary<Type, SubclassResolutionInfo>();
            Options = options;
            AllowNulls = allowNulls;

            // Both prefixes are added on every construction, though the public setter can replace
            // the whole list afterwards.
            ExclusionPrefixes = new List<string>();
            ExclusionPrefixes.Add("__");
            ExclusionPrefixes.Add("_meta_");
        }

        public JsonConverterXapiOptions Options { get; set; }
        public List<String> ExclusionPrefixes { get; set; }

        public IList<IJsonTypeConverter> TypeConverters { get; private set; }
        public IDictionary<Type, Type> TypeMappings { get; private set; }
        public IDictionary<Type, SubclassResolutionInfo> SubclassResolution { get; private set; }
        public bool AllowNulls { get; private set; }

        /// <summary>
        /// Only converters, type mappings and subclass resolution are merged; Options, AllowNulls
        /// and ExclusionPrefixes of the incoming configuration are ignored.
        /// </summary>
        public void MergeInConfiguration(JsonConverterConfiguration configuration)
        {
            foreach (var converter in configuration.TypeConverters)
            {
                // Appended after existing converters with no duplicate check, so merging the same
                // configuration twice lists its converters twice.
                this.TypeConverters.Add(converter);
            }

            foreach (var type in configuration.TypeMappings.Keys)
            {
                var incoming = configuration.TypeMappings[type];

                // The existing entry wins: if this maps A to B and the incoming maps A to C, B
                // stays and a warning is logged.
                if (this.TypeMappings.ContainsKey(type))
                {
                    var current = this.TypeMappings[type];

                    if (current != incoming)
                    {
                        Logger.WarningFormat("Found conflicting concrete type mappings for {0}. Existing {1}; Incoming: {2}. Leaving the existing mapping intact.", type, current, incoming);
                    }
                }
                else
                {
                    this.TypeMappings.Add(type, incoming);
                }
            }

            foreach (var type in configuration.SubclassResolution.Keys)
            {
                var incoming = configuration.SubclassResolution[type];

                if (this.SubclassResolution.ContainsKey(type))
                {
                    var current = this.SubclassResolution[type];

                    // Whether a clash warns depends on how SubclassResolutionInfo defines Equals.
                    if (!current.Equals(incoming))
                    {
                        Logger.WarningFormat("Found conflicting subclass resolution info for {0}. Existing {1}; Incoming {2}. Leaving existing mapping intact.", type, current, incoming);
                    }
                }
                else
                {
                    this.SubclassResolution.Add(type, configuration.SubclassResolution[type]);
                }
            }
        }

    }

}
