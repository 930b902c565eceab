/*
 * Builds JSON converters for the nullable wrapper types. Reducing takes the wrapped value out,
 * either from the public Value field by reflection or as a formatted string. Unpacking builds the
 * wrapper by invoking its one-argument constructor, found by reflection. In strict mode the JSON
 * value goes straight to that constructor, or through the type's parser. Non-strict mode adds
 * NonstrictUnpackingStrategy, which turns null or empty text into null and feeds the value's
 * ToString through a parser first. CreateAllNullableTypeConverters returns all five converters
 * with one strictness setting.
 */
using System;
using System.Reflection;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public static class NullableTypeConverters
    {
        private delegate object Parser(string s);
        private class NullableTypeUnpackingStrategy : IUnpackingStrategy {
            /// <summary>
            /// The public constructor that takes exactly inputType, looked up once per strategy.
            /// </summary>
            private readonly ConstructorInfo _constructor;
            private readonly Parser _parser;
            /// <summary>
            /// The parser is optional. Without one, the input is handed to the constructor as it
            /// is.
            /// </summary>
            public NullableTypeUnpackingStrategy(Type inputType, Type targetType, Parser parser)
            {
                _constructor = targetType.GetConstructor(new Type[] { inputType });
                _parser = parser;
            }
            public NullableTypeUnpackingStrategy(Type inputType, Type targetType) : this(inputType, targetType, null)
            { }
            public object Unpack(object input, JsonConverter converter)
            {
                // A JSON null unpacks to a null wrapper rather than to a wrapper around a default
                // value.
                if (input == null)
                {
                    return null;
                }
                // With a parser, the input must be a string. For example, a NullableDateTime input
                // arrives as text and is parsed to a DateTime before the constructor is called.
                var value = _parser == null ? input : _parser((string)input);
                return _constructor.Invoke(new[] { value });
            }
        }
        /// <summary>
        /// Decorator for non-strict mode. It accepts any input whose text can be parsed, not only
        /// the exact primitive type.
        /// </summary>
        private class NonstrictUnpackingStrategy : IUnpackingStrategy
        {
            private readonly IUnpackingStrategy _inner;
            private readonly Parser _parser;
            public NonstrictUnpackingStrategy(IUnpackingStrategy inner, Parser parser)
            {
                _inner = inner;
                _parser = parser;
            }
            public object Unpack(object input, JsonConverter converter)
            {
                // Null becomes an empty string, so null and "" both unpack to null. Otherwise the
                // input's ToString is parsed. For example, the string "5" goes through IntParser
                // to the int 5, then to new NullableInteger(5). A JSON true becomes "True", which
                // bool.Parse accepts.
                string inputString = (input ?? string.Empty).ToString();
                if (string.IsNullOrEmpty(inputString))
                {
                    return null;
                }
                return _inner.Unpack(_parser(inputString), converter);
            }
        }

        private static JsonTypeConverter CreateNullablePrimitiveConverter(Type inputType, Type targetType,
                                                                          Parser parser, bool strict)
        {
            IReductionStrategy reducer = new ReductionDelegateWrapper(ValueReducer);
            // No parser is given, so in strict mode the raw JSON value itself must match the
            // constructor's parameter type.
            IUnpackingStrategy unpacker = new NullableTypeUnpackingStrategy(inputType, targetType);
            if (!strict)
            {
                unpacker = new NonstrictUnpackingStrategy(unpacker, parser);
            }
            return new JsonTypeConverter(targetType, reducer, unpacker);
        }

        private static JsonTypeConverter CreateParsedConverter(Type inputType, Type targetType, 
            Parser parser, ReductionDelegate reduce, bool strict)
        {
            IReductionStrategy reducer = new ReductionDelegateWrapper(reduce);
            IUnpackingStrategy unpacker = new NullableTypeUnpackingStrategy(inputType, targetType, parser);
            if (!strict)
            {
                // The inner strategy already parses strings, so the wrapper passes text through
                // unchanged. It only adds the empty-to-null rule and the ToString step.
                unpacker = new NonstrictUnpackingStrategy(unpacker, IdentityParser);
            }
            return new JsonTypeConverter(targetType, reducer, unpacker);
        }

        #region Parser delegates

        private static readonly Parser IdentityParser =
            s => s;

        #endregion

        #region Reducer delegates

        /// <summary>
        /// Reads a public instance field named Value by reflection. For example, a NullableInteger
        /// holding 7 reduces to a boxed 7.
        /// </summary>
        private static readonly ReductionDelegate ValueReducer = 
            delegate(object input, JsonConverter converter) { return input.GetType().GetField("Value").GetValue(input); };

        #endregion

        #region NullableBoolean Converter

        private static readonly Parser BooleanParser =
             delegate(string serialized) { return bool.Parse(serialized); };

        public static IJsonTypeConverter CreateNullableBooleanConverter(bool strict)
        {
            return CreateNullablePrimitiveConverter(typeof(bool), typeof(NullableBoolean), BooleanParser, strict);
        }

        #endregion

        #region NullableDateTime Converter

        private static readonly ReductionDelegate DateTimeReducer =
            delegate (object dateTime, JsonConverter converter)
            {
                // Converts to UTC and writes millisecond precision with a Z suffix in the
                // invariant culture. For example, 10:00 local time at UTC+2 gives a string ending
                // in T08:00:00.000Z.
                return ((NullableDateTime)dateTime).Value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
            };

        public static IJsonTypeConverter CreateNullableDateTimeConverter(bool strict)
        {
            Parser parser;
            // Strict mode accepts only strings that ParserUtil.GetDateTimeFromIsoTimeString
            // parses. Non-strict mode uses ParserUtil.GetDateTimeFromString instead.
            if (strict)
            {
                parser = delegate (string serialized)
                {
                    return ParserUtil.GetDateTimeFromIsoTimeString(serialized);
                };
            }
            else
            {
                parser = delegate (string serialized)
                {
                    return ParserUtil.GetDateTimeFromString(serialized, false);
                };
            }

            return CreateParsedConverter(typeof(DateTime), typeof(NullableDateTime), parser, DateTimeReducer, strict);
        }

        #endregion

        #region NullableDouble Converter

        private static readonly Parser DoubleParser =
            delegate(string serialized) { return double.Parse(serialized); };

        public static IJsonTypeConverter CreateNullableDoubleConverter(bool strict)
        {
            return CreateNullablePrimitiveConverter(typeof(double), typeof(NullableDouble), DoubleParser, strict);
        }

        #endregion

        #region NullableInteger Converter

        private static readonly Parser IntParser =
            delegate(string serialized) { return int.Parse(serialized); };

        public static IJsonTypeConverter CreateNullableIntegerConverter(bool strict)
        {
            return CreateNullablePrimitiveConverter(typeof(int), typeof(NullableInteger), IntParser, strict);
        }

        #endregion

        #region NullableIso8601TimeSpan Converter

        /// <summary>
        /// The two parsers differ only in the third constructor argument, which is chosen by
        /// strictness.
        /// </summary>
        private static readonly Parser StrictScormTimeSpanParser =
            delegate(string serialized) { return new ScormTimeSpan(serialized, false, true); };
        private static readonly Parser LooseScormTimeSpanParser =
            delegate(string serialized) { return new ScormTimeSpan(serialized, false, false); };
        private static readonly ReductionDelegate ScormTimeSpanReducer =
            delegate(object timeSpan, JsonConverter converter) { return ((NullableIso8601TimeSpan)timeSpan).Value.ToIso8601String(); };
        public static IJsonTypeConverter CreateNullableIso8601TimeSpanConverter(bool strict)
        {
            return CreateParsedConverter(typeof(Iso8601TimeSpan), typeof(NullableIso8601TimeSpan), 
                strict? StrictScormTimeSpanParser: LooseScormTimeSpanParser, ScormTimeSpanReducer, strict);
        }

        #endregion

        #region Everything

        /// <summary>
        /// Only TypeConverters is filled here. No TypeMappings entries are added.
        /// </summary>
        public static JsonConverterConfiguration CreateAllNullableTypeConverters(bool strict)
        {
            return new JsonConverterConfiguration {
                TypeConverters = {
                    CreateNullableBooleanConverter(strict),
                    CreateNullableIntegerConverter(strict),
                    CreateNullableDoubleConverter(strict),
                    CreateNullableDateTimeConverter(strict),
                    CreateNullableIso8601TimeSpanConverter(strict),
                }
            };
        }

        #endregion
    }
}
