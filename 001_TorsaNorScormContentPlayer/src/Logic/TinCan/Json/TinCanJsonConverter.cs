/*
 * Hands out one JsonConverter per distinct set of xAPI options, building it on first request and
 * caching it in a concurrent dictionary keyed by the options' string form. Building a converter
 * wires in version-specific nullable type converters, language-map and context-activity
 * converters, and type mappings chosen by the version's type helper. It also adds rules that pick
 * a concrete subclass from a JSON field such as objectType. Every overload funnels into the
 * options-based lookup, so all callers asking for the same version and strictness share one
 * converter.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json.TypeConverters;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Json.TypeConverters;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Json {
    public static class TinCanJsonConverter {
        private static readonly IDictionary<string, JsonConverter> configuredInstances =
            new ConcurrentDictionary<string, JsonConverter>();

        /// <summary>
        /// These public parameterless subclasses give the deserializer a concrete type to construct
        /// for ActivityDefinition and Actor.
        /// </summary>
        private class ActivityDefinition_JsonTarget : ActivityDefinition { 
            public ActivityDefinition_JsonTarget() : base() {}
        }

        private class TinCanActor_JsonTarget : Logic.TinCan.Actor { 
            public TinCanActor_JsonTarget() : base() {}
        }

        public static JsonConverter Instance {
            // Uses the latest version with the options' defaults; each read goes through the
            // cache, so repeated reads return the same instance.
            get { return GetInstanceForVersion(TinCanVersionHelper.GetLatestVersion()); }
        }

        public static JsonConverter GetInstanceForVersion(TinCanVersion tinCanVersion) {
            return GetInstanceForVersion(new JsonConverterXapiOptions(tinCanVersion));
        }

        public static JsonConverter GetInstanceForVersion(TinCanVersion tinCanVersion, bool strict) {
            return GetInstanceForVersion(new JsonConverterXapiOptions(tinCanVersion){Strict = strict});
        }

        public static JsonConverter GetInstanceForVersion(JsonConverterXapiOptions options) {
            // Two options objects whose ToString output is equal map to the same cached converter.
            var optionsKey = options.ToString();
            // Checked again under the lock so two threads cannot both build an instance for one
            // key. Reads stay unlocked, which the concurrent dictionary allows during a write.
            if (!configuredInstances.ContainsKey(optionsKey)) {
                lock (configuredInstances) {
                    if (!configuredInstances.ContainsKey(optionsKey)) {
                        configuredInstances[optionsKey] = CreateInstanceForVersion(options);
                    }
                }
            }
            return configuredInstances[optionsKey];
        }

        private static JsonConverter CreateInstanceForVersion(JsonConverterXapiOptions options) {
            var configuration = new JsonConverterConfiguration(options);
            configuration.MergeInConfiguration(TinCanUtils.GetNullableTypeConvertersForVersion(options.TinCanVersion));
            configuration.TypeConverters.Add(new LangDictionaryConverter());
            configuration.TypeConverters.Add(new ContextActivityGroupConverter());

            var typeHelper = TinCanTypeHelper.GetTypeHelperForVersion(options.TinCanVersion);
            configuration.TypeMappings[typeof (ContextActivities)] = typeHelper.ContextActivitiesType;
            configuration.TypeMappings[typeof (Statement)] = typeHelper.StatementType;
            configuration.TypeMappings[typeof (StatementQueryObject)] = typeHelper.StatementQueryObjectType;
            configuration.TypeMappings[typeof (SubStatement)] = typeHelper.SubStatementType;

            // Maps objectType "Agent" to the Agent target class and "Group" to Group; the same
            // Agent target class is also passed to the strategy's constructor.
            var actorResolutionMap = new DictionaryLookupStrategy(typeof(TinCanActor_JsonTarget));
            actorResolutionMap["Agent"] = typeof(TinCanActor_JsonTarget);
            actorResolutionMap["Group"] = typeof(Group);
            configuration.SubclassResolution[typeof (Actor)] = new SubclassResolutionInfo(
                "objectType", actorResolutionMap
            );

            // Activity definitions are resolved by the interactionType field, choosing between
            // InteractionDefinition and the plain definition target class.
            configuration.SubclassResolution[typeof(ActivityDefinition)] = new SubclassResolutionInfo(
                "interactionType", new FieldExistsLookupStrategy(typeof(InteractionDefinition), typeof(ActivityDefinition_JsonTarget))
            );

            var subStatementOrRefResolutionMap = new DictionaryLookupStrategy(typeof(StatementRef));
            subStatementOrRefResolutionMap["SubStatement"] = typeof (SubStatement);
            subStatementOrRefResolutionMap["StatementRef"] = typeof (StatementRef);
            configuration.SubclassResolution[typeof (SubStatementOrRef)] = new SubclassResolutionInfo(
                "objectType", subStatementOrRefResolutionMap
            );

            // A statement's object may be an activity, agent, group, sub-statement or statement
            // reference; here "Agent" maps to the base Actor type, whereas the Actor rule above
            // maps it to the Agent target class.
            var statementTargetResolutionMap = new DictionaryLookupStrategy(typeof (TinCanActivity));
            statementTargetResolutionMap["Activity"] = typeof (TinCanActivity);
            statementTargetResolutionMap["Agent"] = typeof (Actor);
            statementTargetResolutionMap["Group"] = typeof (Group);
            statementTargetResolutionMap["SubStatement"] = typeof (SubStatement);
            statementTargetResolutionMap["StatementRef"] = typeof (StatementRef);
            configuration.SubclassResolution[typeof (StatementTarget)] = new SubclassResolutionInfo(
                "objectType", statementTargetResolutionMap
            );

            return new JsonConverter(configuration);
        }
    }
}
