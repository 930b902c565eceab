/*
 * Builds and caches the two JSON converters for the 0.9 model, one strict and one lenient. Each is
 * created lazily by Create on first access and then reused. Create sets up version-0.9 options,
 * nullable type converters, a language-dictionary converter and three subclass-resolution rules,
 * so that abstract actor, definition and target fields deserialize into concrete 0.9 types.
 */
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json.TypeConverters;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Json
{
    /// <summary>
    /// The converters for the 0.9 model: actors resolve by objectType (Person when absent),
    /// statement objects by objectType (an activity when absent), definitions with an
    /// interactionType become interaction definitions.
    /// </summary>
    public static class TinCanJsonConverter
    {
        /// <summary>
        /// Null until first requested; afterwards it holds the same instance for the life of the
        /// process.
        /// </summary>
        private static JsonConverter strictInstance;
        private static JsonConverter nonStrictInstance;
        /// <summary>
        /// One lock guards both caches, so the check and the creation for either flag happen as a
        /// single step.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// The concrete type picked when a definition has no interactionType. Because it derives
        /// from ActivityDefinition, callers still receive an ActivityDefinition.
        /// </summary>
        private class ActivityDefinition_JsonTarget : ActivityDefinition
        {
        }

        public static JsonConverter StrictInstance
        {
            get
            {
                lock (SyncRoot)
                {
                    // With the lock held, two threads cannot both see null, so Create(true) runs
                    // at most once.
                    return strictInstance ?? (strictInstance = Create(true));
                }
            }
        }

        public static JsonConverter NonStrictInstance
        {
            get
            {
                lock (SyncRoot)
                {
                    return nonStrictInstance ?? (nonStrictInstance = Create(false));
                }
            }
        }

        /// <summary>
        /// The strict flag is the only difference between the two cached converters.
        /// </summary>
        private static JsonConverter Create(bool strict)
        {
            var options = new JsonConverterXapiOptions(TinCanVersion.V0_9);
            options.Strict = strict;
            var configuration = new JsonConverterConfiguration(options);
            configuration.MergeInConfiguration(TinCanUtils.GetNullableTypeConvertersForVersion(TinCanVersion.V0_9));
            configuration.TypeConverters.Add(new LangDictionaryConverter());

            // The constructor argument is the type used when objectType is absent. Both "Person"
            // and "Agent" resolve to Person, and only "Group" yields Group.
            var actorResolutionMap = new DictionaryLookupStrategy(typeof(Person));
            actorResolutionMap["Person"] = typeof(Person);
            actorResolutionMap["Agent"] = typeof(Person);
            actorResolutionMap["Group"] = typeof(Group);
            configuration.SubclassResolution[typeof(Actor)] = new SubclassResolutionInfo("objectType", actorResolutionMap);

            // Resolution depends on whether the interactionType field is present, not on its
            // value.
            configuration.SubclassResolution[typeof(ActivityDefinition)] = new SubclassResolutionInfo(
                "interactionType", new FieldExistsLookupStrategy(typeof(Interactions.Cmi.InteractionDefinition), typeof(ActivityDefinition_JsonTarget)));

            // Statement objects default to an activity. A nested "Statement" becomes a
            // TargetedStatement, which holds only an id.
            var targetResolutionMap = new DictionaryLookupStrategy(typeof(TinCanActivity));
            targetResolutionMap["Activity"] = typeof(TinCanActivity);
            targetResolutionMap["Person"] = typeof(Person);
            targetResolutionMap["Agent"] = typeof(Person);
            targetResolutionMap["Group"] = typeof(Group);
            targetResolutionMap["Statement"] = typeof(TargetedStatement);
            configuration.SubclassResolution[typeof(StatementTarget)] = new SubclassResolutionInfo("objectType", targetResolutionMap);

            return new JsonConverter(configuration);
        }
    }
}
