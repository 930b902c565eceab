/*
 * Builds JSON type converters for the three external id kinds. Reducing writes the id as the
 * string from PersistToString(false). Unpacking calls a factory delegate for a fresh id object and
 * fills it with ParseFromString(input, false). Each factory is also called once while the
 * converter is built, only to learn the concrete runtime class, which becomes the converter's
 * target type. CreateJsonConverterConfiguration registers all three converters and maps each
 * declared id type to that concrete class. The static fields are initialized when the class is
 * first used, so the Integration.Implementation factories run at that moment.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public static class ExternalIdConverters
    {
        private delegate ExternalId ExternalIdDelegate();

        private class ExternalIdReductionStrategy : IReductionStrategy
        {
            /// <summary>
            /// The input must be an ExternalId, or the cast throws. JsonTypeConverter then wraps
            /// that failure in JsonReduceException.
            /// </summary>
            public object Reduce(object input, JsonConverter converter)
            {
                return ((ExternalId)input).PersistToString(false);
            }
        }

        private class ExternalIdUnpackingStrategy : IUnpackingStrategy
        {
            private readonly ExternalIdDelegate _idDelegate;

            public ExternalIdUnpackingStrategy(ExternalIdDelegate idDelegate)
            {
                _idDelegate = idDelegate;
            }
            public object Unpack(object input, JsonConverter converter)
            {
                // A new object is made on every call, so unpacked ids never share one instance.
                var idObj = _idDelegate();
                // Input must be a string, or the cast throws. JsonTypeConverter wraps the failure
                // in JsonUnpackException.
                idObj.ParseFromString((string)input, false);
                return idObj;
            }
        }

        private static IJsonTypeConverter CreateExternalIdConverter(ExternalIdDelegate idDelegate)
        {
            // The target class is the runtime type of a throwaway instance, not the declared id
            // type.
            return new JsonTypeConverter(idDelegate().GetType(),
                                         new ExternalIdReductionStrategy(),
                                         new ExternalIdUnpackingStrategy(idDelegate));
        }

        public static readonly IJsonTypeConverter ExternalPackageIdConverter = CreateExternalIdConverter(
            Integration.Implementation.GetExternalPackageIdObject);

        public static readonly IJsonTypeConverter ExternalRegistrationIdConverter = CreateExternalIdConverter(
            Integration.Implementation.GetExternalRegistrationIdObject);

        public static readonly IJsonTypeConverter ExternalConfigurationConverter = CreateExternalIdConverter(
            Integration.Implementation.GetExternalConfigurationObject);

        public static JsonConverterConfiguration CreateJsonConverterConfiguration()
        {
            var ret = new JsonConverterConfiguration();

            ret.TypeConverters.Add(ExternalPackageIdConverter);
            // Maps the declared ExternalPackageId type to the concrete class the factory produces,
            // so values declared with the base type are built as that class. The next two pairs do
            // the same for the other kinds.
            ret.TypeMappings[typeof(ExternalPackageId)] = ExternalPackageIdConverter.GetTargetClass();

            ret.TypeConverters.Add(ExternalRegistrationIdConverter);
            ret.TypeMappings[typeof(ExternalRegistrationId)] = ExternalRegistrationIdConverter.GetTargetClass();

            ret.TypeConverters.Add(ExternalConfigurationConverter);
            ret.TypeMappings[typeof(ExternalConfiguration)] = ExternalConfigurationConverter.GetTargetClass();

            return ret;
        }
    }
}
