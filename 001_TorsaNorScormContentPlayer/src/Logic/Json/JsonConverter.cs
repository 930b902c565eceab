/*
 * Converts between .NET objects and JSON text through plain values: Dictionary<string, object>,
 * List<object>, strings, booleans, int, long, double and null. Serializing runs Reduce (object to
 * plain values), then ToToken (plain values to a JToken), then writes the token. Deserializing
 * parses text into a JToken, turns it into plain values with ToPlain, and rebuilds the target with
 * Unpack. Both directions use cached per-type member lists and pick converters from the
 * configuration, type attributes or member attributes, with strictness set by the options or a
 * validating read on the current thread.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    /// <summary>
    /// The engine's reflection serializer. Objects are reduced to plain JSON values (string-keyed
    /// dictionaries, lists, strings, numbers, booleans and null) and unpacked from them, following
    /// the configuration: type converters, type mappings, subclass resolution, exclusion prefixes,
    /// nulls and strict mode. Newtonsoft.Json reads and writes the text.
    /// </summary>
    public class JsonConverter
    {
        /// <summary>
        /// Shared by all instances: members without a naming attribute get their C# name
        /// camel-cased, e.g. 'ResultScore' becomes 'resultScore'.
        /// </summary>
        private static readonly CamelCaseNamingStrategy NamingStrategy = new CamelCaseNamingStrategy();

        /// <summary>
        /// Member lists per type, built on first use by BuildMembers and reused by both Reduce and
        /// Unpack. Exclusion prefixes are applied when a list is built, so each cached list
        /// reflects the prefixes of that moment.
        /// </summary>
        private readonly ConcurrentDictionary<Type, JsonMember[]> _members = new ConcurrentDictionary<Type, JsonMember[]>();
        /// <summary>
        /// Holds either a converter instance or the boolean false for a type with no usable
        /// JsonConverterAttribute, so types without one are also looked up only once.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> _attributeConverters = new ConcurrentDictionary<Type, object>();

        public JsonConverter() : this(new JsonConverterConfiguration())
        {
        }

        public JsonConverter(JsonConverterConfiguration configuration)
        {
            Configuration = configuration ?? new JsonConverterConfiguration();
        }

        public JsonConverterConfiguration Configuration { get; private set; }

        /// <summary>
        /// Set while a validating deserialization runs on this thread.
        /// </summary>
        [ThreadStatic]
        private static bool validating;

        private bool Strict
        {
            // && binds before ||: the read is strict when a validating read runs on this thread,
            // or when Options is set and its Strict flag is on.
            get { return validating || Configuration.Options != null && Configuration.Options.Strict; }
        }

        private bool CaseSensitive
        {
            // Exact-case member matching is required only in strict mode with CaseSensitiveOnJava
            // set; otherwise FindMember also tries a case-insensitive match.
            get { return Strict && Configuration.Options != null && Configuration.Options.CaseSensitiveOnJava; }
        }

        #region Text

        public string SerializeToJSON(object value)
        {
            return SerializeToJSON(value, false);
        }

        public string SerializeToJSON(object value, bool pretty)
        {
            // The whole object graph is reduced to plain values first, so converters and member
            // rules act before Newtonsoft.Json sees anything.
            var token = ToToken(Reduce(value));
            using (var writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (var jsonWriter = new JsonTextWriter(writer))
                {
                    jsonWriter.Formatting = pretty ? Formatting.Indented : Formatting.None;
                    token.WriteTo(jsonWriter);
                }
                // Read after the JSON writer's using block has ended, so all of its output has
                // been flushed into the StringWriter.
                return writer.ToString();
            }
        }

        public object DeserializeJSON(string json, Type type)
        {
            return DeserializeJSON(json, type, false);
        }

        /// <summary>
        /// With validate set, the JSON is read strictly whatever the options say: unknown
        /// properties and wrongly typed values are refused. (The objects' own rules, such as a
        /// statement's id, are checked by their users once they are complete.)
        /// </summary>
        public object DeserializeJSON(string json, Type type, bool validate)
        {
            // The thread-static flag is saved and ORed. A nested call, for instance from a
            // converter during a validating read, stays strict even if it passes validate false.
            // The finally restores the outer state even when Unpack throws.
            bool wasValidating = validating;
            validating = validating || validate;
            try
            {
                return Unpack(ParseToPlain(json), type);
            }
            finally
            {
                validating = wasValidating;
            }
        }

        public T DeserializeJSON<T>(string json)
        {
            return (T)DeserializeJSON(json, typeof(T));
        }

        /// <summary>
        /// Reads a JSON object into a map of plain values (nested objects are maps, arrays lists).
        /// </summary>
        public IDictionary DeserializeJSONToMap(string json)
        {
            // A null string or the JSON literal null gives null; any other non-object value, such
            // as an array or a number, is refused.
            var plain = ParseToPlain(json);
            if (plain == null)
            {
                return null;
            }
            var map = plain as IDictionary;
            if (map == null)
            {
                throw new InvalidArgumentException("JSON value is not an object: " + json);
            }
            return map;
        }

        /// <summary>
        /// Turns a value already read from JSON (a list, or a JSON array in a string) into a list
        /// of the given element type.
        /// </summary>
        public IList<T> DeserializeJSONMapList<T>(object value, Type type)
        {
            if (value == null)
            {
                return null;
            }
            // A string is treated as JSON text to parse, and a JToken is converted to plain
            // values. Anything else, such as a list already holding plain values, is used as it
            // is.
            var plain = value is string ? ParseToPlain((string)value) : ToPlainValue(value);
            var list = plain as IList;
            if (list == null)
            {
                throw new InvalidArgumentException("JSON value is not an array: " + value);
            }
            var result = new List<T>();
            foreach (var item in list)
            {
                // Each element is unpacked on its own with the given type and the result is cast
                // to T, so type must produce values assignable to T.
                result.Add((T)Unpack(item, type));
            }
            return result;
        }

        private static object ParseToPlain(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    // Date-looking strings stay strings here and are parsed only when a DateTime
                    // member asks for one. Non-integer numbers are read as double, not decimal.
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    var token = JToken.ReadFrom(reader);
                    // After the first value only comments may follow. Any further value, e.g. a
                    // second object after '{}', makes the call fail with InvalidArgumentException,
                    // thrown either here or by wrapping the reader's error.
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            throw new InvalidArgumentException("Unexpected content after the JSON value");
                        }
                    }
                    return ToPlain(token);
                }
            }
            catch (JsonReaderException e)
            {
                throw new InvalidArgumentException("Invalid JSON: " + e.Message, e);
            }
        }

        #endregion

        #region Plain values and tokens

        /// <summary>
        /// A JSON token as plain values: objects become Dictionary&lt;string, object&gt;, arrays
        /// List&lt;object&gt;, integers int (or long), other numbers double.
        /// </summary>
        public static object ToPlain(JToken token)
        {
            // Recursive: objects and arrays are rebuilt level by level, so the result holds no
            // JToken at any depth.
            if (token == null)
            {
                return null;
            }
            switch (token.Type)
            {
                case JTokenType.Object:
                    var map = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties())
                    {
                        map[property.Name] = ToPlain(property.Value);
                    }
                    return map;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (var item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    var raw = ((JValue)token).Value;
                    if (raw is long)
                    {
                        var l = (long)raw;
                        if (l >= int.MinValue && l <= int.MaxValue)
                        {
                            return (int)l;
                        }
                        return l;
                    }
                    return Convert.ToDouble(raw, CultureInfo.InvariantCulture);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
                case JTokenType.Boolean:
                    return (bool)((JValue)token).Value;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                // ParseToPlain's reader never creates Date tokens. Tokens built from objects, as
                // in Reduce's Newtonsoft path, can hold a DateTime, which is written in the same
                // UTC form FormatDate gives elsewhere.
                case JTokenType.Date:
                    var date = ((JValue)token).Value;
                    if (date is DateTime)
                    {
                        return FormatDate((DateTime)date);
                    }
                    return Convert.ToString(date, CultureInfo.InvariantCulture);
                // Remaining kinds, strings among them, become their invariant string form.
                default:
                    var value = ((JValue)token).Value;
                    return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object ToPlainValue(object value)
        {
            var token = value as JToken;
            return token != null ? ToPlain(token) : value;
        }

        public static JToken ToToken(object plain)
        {
            if (plain == null)
            {
                return JValue.CreateNull();
            }
            var token = plain as JToken;
            if (token != null)
            {
                return token;
            }
            // Dictionaries are checked before the general IEnumerable case because they are
            // enumerable too. Strings are kept out of that case because they enumerate as
            // characters. Keys are written through Convert.ToString.
            var map = plain as IDictionary;
            if (map != null)
            {
                var obj = new JObject();
                foreach (DictionaryEntry entry in map)
                {
                    obj[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToToken(entry.Value);
                }
                return obj;
            }
            if (!(plain is string))
            {
                var list = plain as IEnumerable;
                if (list != null)
                {
                    var array = new JArray();
                    foreach (var item in list)
                    {
                        array.Add(ToToken(item));
                    }
                    return array;
                }
            }
            // Everything left, such as numbers and booleans, becomes a JValue.
            return new JValue(plain);
        }

        private static string FormatDate(DateTime date)
        {
            // Always UTC with exactly three fractional digits, so finer ticks are dropped. A
            // DateTime of unspecified kind is converted as if it were local time, as
            // ToUniversalTime does.
            return date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        #endregion

        #region Reduce

        /// <summary>
        /// Reduces an object to plain JSON values.
        /// </summary>
        public object Reduce(object value)
        {
            return Reduce(value, null);
        }

        private object Reduce(object value, JsonMember member)
        {
            if (value == null)
            {
                return null;
            }
            // A member's Newtonsoft.Json converter takes priority over everything else, and its
            // output is turned back into plain values.
            if (member != null && member.NewtonsoftConverter != null)
            {
                return ToPlain(JToken.FromObject(value, CreateSerializer(member.NewtonsoftConverter)));
            }
            // A member's own converter wins over one chosen for the runtime type of the value.
            var converter = (member != null ? member.Converter : null) ?? FindConverterForValue(value);
            if (converter != null)
            {
                var reduced = converter.Reduce(value, this);
                // A converter result that is null, already plain, or of the same type as the input
                // is returned as it is. Anything else is reduced again without a converter at its
                // top level, so the converter is not applied to its own output. Nested values
                // still go through Reduce with converters.
                if (reduced == null || IsPrimitive(reduced) || reduced.GetType() == value.GetType())
                {
                    return reduced;
                }
                return ReduceWithoutConverters(reduced);
            }
            return ReduceWithoutConverters(value);
        }

        private object ReduceWithoutConverters(object value)
        {
            if (value == null)
            {
                return null;
            }
            var token = value as JToken;
            if (token != null)
            {
                return ToPlain(token);
            }
            if (IsPrimitive(value))
            {
                return value;
            }
            var type = value.GetType();
            // Enums are written as their member name, e.g. InteractionTypeValue.Choice gives
            // 'Choice'; a number with no named member comes out as its digits.
            if (type.IsEnum)
            {
                return value.ToString();
            }
            if (value is char || value is Guid || value is Uri || value is TimeSpan)
            {
                return value.ToString();
            }
            // Other numeric types are kept boxed as they are; ToToken later turns them into JSON
            // numbers.
            if (value is decimal || value is float || value is uint || value is ulong || value is ushort || value is byte || value is sbyte || value is short)
            {
                return value;
            }
            if (value is DateTime)
            {
                return FormatDate((DateTime)value);
            }
            if (value is DateTimeOffset)
            {
                // Unlike DateTime, a DateTimeOffset keeps its own offset instead of being
                // converted to UTC.
                return ((DateTimeOffset)value).ToString("yyyy-MM-ddTHH:mm:ss.fffzzz", CultureInfo.InvariantCulture);
            }
            // Tested before the IEnumerable case, so a byte array becomes one base64 string rather
            // than a list of numbers.
            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }
            var map = value as IDictionary;
            if (map != null)
            {
                var result = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in map)
                {
                    result[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = Reduce(entry.Value);
                }
                return result;
            }
            // A generic dictionary that does not also implement the non-generic IDictionary is
            // read entry by entry, through reflection on each KeyValuePair's Key and Value
            // properties.
            var genericDictionary = GetGenericInterface(type, typeof(IDictionary<,>));
            if (genericDictionary != null)
            {
                var result = new Dictionary<string, object>();
                foreach (var entry in (IEnumerable)value)
                {
                    var entryType = entry.GetType();
                    var key = entryType.GetProperty("Key").GetValue(entry, null);
                    result[Convert.ToString(key, CultureInfo.InvariantCulture)] = Reduce(entryType.GetProperty("Value").GetValue(entry, null));
                }
                return result;
            }
            var enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                var result = new List<object>();
                foreach (var item in enumerable)
                {
                    result.Add(Reduce(item));
                }
                return result;
            }
            var members = new Dictionary<string, object>();
            // Plain objects become a map keyed by each member's JSON name. Null member values are
            // left out unless Configuration.AllowNulls is set, and the member is passed on so its
            // converter attributes apply.
            foreach (var member in GetMembers(type))
            {
                var memberValue = member.GetValue(value);
                if (memberValue == null && !Configuration.AllowNulls)
                {
                    continue;
                }
                members[member.Name] = Reduce(memberValue, member);
            }
            return members;
        }

        /// <summary>
        /// The five types that need no further reduction, matching what ToPlain yields.
        /// </summary>
        private static bool IsPrimitive(object value)
        {
            return value is string || value is bool || value is int || value is long || value is double;
        }

        private IJsonTypeConverter FindConverterForValue(object value)
        {
            var type = value.GetType();
            IJsonTypeConverter assignable = null;
            // Configured converters are scanned in order, and an exact match on the value's type
            // returns at once. Otherwise the first converter whose target the value is an instance
            // of is kept, with the type's attribute converter only a fallback. So a converter
            // targeting object catches every value that has no exact match.
            foreach (var converter in Configuration.TypeConverters)
            {
                var target = converter.GetTargetClass();
                if (target == null)
                {
                    continue;
                }
                if (target == type)
                {
                    return converter;
                }
                if (assignable == null && target.IsInstanceOfType(value))
                {
                    assignable = converter;
                }
            }
            return assignable ?? GetAttributeConverter(type);
        }

        private IJsonTypeConverter FindConverterForType(Type type)
        {
            IJsonTypeConverter assignable = null;
            foreach (var converter in Configuration.TypeConverters)
            {
                var target = converter.GetTargetClass();
                if (target == null)
                {
                    continue;
                }
                if (target == type)
                {
                    return converter;
                }
                // For unpacking, the base-class match applies only to concrete types and never to
                // a converter for object. Abstract or interface types without an exact converter
                // fall through to the attribute lookup and then normal unpacking.
                if (assignable == null && !type.IsAbstract && !type.IsInterface && target.IsAssignableFrom(type) && target != typeof(object))
                {
                    assignable = converter;
                }
            }
            return assignable ?? GetAttributeConverter(type);
        }

        /// <summary>
        /// A converter named by this namespace's JsonConverterAttribute on the type itself.
        /// </summary>
        private IJsonTypeConverter GetAttributeConverter(Type type)
        {
            var found = _attributeConverters.GetOrAdd(type, t =>
            {
                // The attribute is read from the type itself, not inherited from its bases; a
                // converter type that isn't an IJsonTypeConverter is recorded as none.
                var attribute = (JsonConverterAttribute)Attribute.GetCustomAttribute(t, typeof(JsonConverterAttribute), false);
                if (attribute == null || !typeof(IJsonTypeConverter).IsAssignableFrom(attribute.ConverterType))
                {
                    return false;
                }
                return Activator.CreateInstance(attribute.ConverterType);
            });
            return found as IJsonTypeConverter;
        }

        private static JsonSerializer CreateSerializer(Newtonsoft.Json.JsonConverter converter)
        {
            // A new serializer is built for every use, holding only the member's converter, with
            // date parsing off to match ParseToPlain.
            var serializer = new JsonSerializer();
            serializer.Converters.Add(converter);
            serializer.DateParseHandling = DateParseHandling.None;
            return serializer;
        }

        #endregion

        #region Unpack

        /// <summary>
        /// Builds an object of the given type from plain JSON values.
        /// </summary>
        public object Unpack(object value, Type type)
        {
            // JTokens are accepted too and converted to plain values first.
            return Unpack(ToPlainValue(value), type, null);
        }

        private object Unpack(object value, Type type, JsonMember member)
        {
            if (member != null && member.NewtonsoftConverter != null)
            {
                // A member's Newtonsoft.Json converter again takes priority: the plain value is
                // turned back into a token and read by Newtonsoft with that converter.
                return ToToken(value).ToObject(type, CreateSerializer(member.NewtonsoftConverter));
            }
            // With no type, or object as the target, the plain value (a Dictionary, List, string,
            // number, boolean or null) is returned unchanged.
            if (type == null || type == typeof(object))
            {
                return value;
            }

            type = ResolveType(type, value);

            // Converters are chosen after type resolution, so they see the final subclass, and
            // they receive null values too.
            var converter = member != null && member.Converter != null ? member.Converter : FindConverterForType(type);
            if (converter != null)
            {
                return converter.Unpack(value, this);
            }

            if (value == null)
            {
                // A null for a non-nullable value type gives its default, e.g. 0 for int or false
                // for bool; for any other target null stays null.
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }

            var underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                // Nullable<T> with a value is unpacked as T, keeping the member so its flags still
                // apply.
                return Unpack(value, underlying, member);
            }

            if (type == typeof(string))
            {
                return UnpackString(value, member);
            }
            if (type.IsEnum)
            {
                // Names match case-insensitively, e.g. 'choice' gives Choice. Numbers are
                // converted with Enum.ToObject, which doesn't check that a member with that number
                // exists.
                if (value is string)
                {
                    try
                    {
                        return Enum.Parse(type, (string)value, true);
                    }
                    catch (ArgumentException)
                    {
                        throw new InvalidArgumentException("'" + value + "' is not a valid value of " + type.Name);
                    }
                }
                if (IsNumber(value))
                {
                    return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                throw TypeMismatch(value, type);
            }
            if (type == typeof(bool))
            {
                if (value is bool)
                {
                    return value;
                }
                // Strings are accepted only outside strict mode, and bool.TryParse ignores case,
                // so 'True' and 'false' both work; strict reads need a JSON boolean.
                if (!Strict && value is string)
                {
                    bool parsed;
                    if (bool.TryParse((string)value, out parsed))
                    {
                        return parsed;
                    }
                }
                throw TypeMismatch(value, type);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                // Numbers are converted to the target type, and outside strict mode numeric
                // strings are too, e.g. '42' gives 42 for an int. Convert.ChangeType rounds to the
                // nearest even integer, so 2.5 becomes 2 and 3.5 becomes 4. An out-of-range value,
                // such as 300 for a byte, becomes an InvalidArgumentException.
                if (IsNumber(value) || (!Strict && value is string))
                {
                    try
                    {
                        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                    }
                    catch (Exception e)
                    {
                        if (e is FormatException || e is OverflowException || e is InvalidCastException)
                        {
                            throw new InvalidArgumentException("'" + value + "' is not a valid " + type.Name, e);
                        }
                        throw;
                    }
                }
                throw TypeMismatch(value, type);
            }
            if (type == typeof(DateTime))
            {
                if (value is string)
                {
                    DateTime parsed;
                    // A string with no offset is taken as UTC, and the result is adjusted to UTC,
                    // so the parsed value has Utc kind.
                    if (DateTime.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out parsed))
                    {
                        return parsed;
                    }
                }
                throw TypeMismatch(value, type);
            }
            if (type == typeof(DateTimeOffset))
            {
                if (value is string)
                {
                    DateTimeOffset parsed;
                    // A string without an offset gets +00:00.
                    if (DateTimeOffset.TryParse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out parsed))
                    {
                        return parsed;
                    }
                }
                throw TypeMismatch(value, type);
            }
            if (type == typeof(Guid))
            {
                Guid parsed;
                if (value is string && Guid.TryParse((string)value, out parsed))
                {
                    return parsed;
                }
                throw TypeMismatch(value, type);
            }
            if (type == typeof(Uri))
            {
                // Goes through UnpackString, so for members that aren't strict-string a number
                // becomes its text; relative addresses are accepted.
                return new Uri(UnpackString(value, member), UriKind.RelativeOrAbsolute);
            }
            if (type == typeof(TimeSpan))
            {
                // Parsed with invariant rules, e.g. '01:30:00' gives 90 minutes.
                return TimeSpan.Parse(UnpackString(value, member), CultureInfo.InvariantCulture);
            }
            // Only a string is decoded as base64 here; a JSON array for byte[] falls through to
            // the array case and is read element by element.
            if (type == typeof(byte[]) && value is string)
            {
                return Convert.FromBase64String((string)value);
            }
            if (typeof(JToken).IsAssignableFrom(type))
            {
                return ToToken(value);
            }
            if (type.IsArray)
            {
                var list = AsList(value, type);
                var elementType = type.GetElementType();
                var array = Array.CreateInstance(elementType, list.Count);
                for (var i = 0; i < list.Count; i++)
                {
                    // Elements are unpacked without the member, so a member's converter attributes
                    // do not reach its elements.
                    array.SetValue(Unpack(list[i], elementType, null), i);
                }
                return array;
            }
            // Dictionaries are tested before the IEnumerable case because they are enumerable as
            // well; strings never get here since the string case came first.
            if (IsDictionaryType(type))
            {
                return UnpackDictionary(value, type);
            }
            if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                return UnpackCollection(value, type);
            }
            return UnpackObject(value, type);
        }

        /// <summary>
        /// Applies the type mappings and subclass resolution until the type no longer changes.
        /// </summary>
        private Type ResolveType(Type type, object value)
        {
            // Runs up to 16 rounds, stopping at the first round that leaves the type unchanged.
            // Example: a mapping from an interface to a class changes the type in round 1, and
            // that class's subclass resolution may pick a subclass from the object's field in the
            // same round. If the subclass has no mapping or resolution of its own, round 2 leaves
            // it as is and the loop ends.
            for (var i = 0; i < 16; i++)
            {
                var start = type;
                Type mapped;
                if (Configuration.TypeMappings.TryGetValue(type, out mapped) && mapped != null)
                {
                    type = mapped;
                }
                SubclassResolutionInfo resolution;
                var map = value as IDictionary;
                if (map != null && Configuration.SubclassResolution.TryGetValue(type, out resolution))
                {
                    // A missing or null field is passed to the lookup strategy as null, and other
                    // values are turned into strings. A null result keeps the current type.
                    var declared = map.Contains(resolution.FieldName) ? map[resolution.FieldName] : null;
                    Type resolved;
                    try
                    {
                        resolved = resolution.LookupStrategy.ResolveSubclass(declared == null ? null : Convert.ToString(declared, CultureInfo.InvariantCulture));
                    }
                    catch (ArgumentException e)
                    {
                        // Argument errors from the strategy are reported as invalid input.
                        throw new InvalidArgumentException(e.Message, e);
                    }
                    if (resolved != null)
                    {
                        type = resolved;
                    }
                }
                if (type == start)
                {
                    break;
                }
            }
            return type;
        }

        private string UnpackString(object value, JsonMember member)
        {
            if (value is string)
            {
                return (string)value;
            }
            // Objects and arrays are never turned into strings. Numbers and booleans are, except
            // for a strict-string member in strict mode.
            if (value is IDictionary || value is IList)
            {
                throw TypeMismatch(value, typeof(string));
            }
            if (Strict && member != null && member.StrictString)
            {
                throw new InvalidArgumentException("Property '" + member.Name + "' must be a JSON string");
            }
            if (value is bool)
            {
                // Written lower-case to match JSON, unlike bool.ToString, which gives 'True'.
                return (bool)value ? "true" : "false";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static bool IsNumber(object value)
        {
            // Covers decimal and float as well, for plain values built in code rather than by
            // ToPlain.
            return value is int || value is long || value is double || value is decimal || value is float;
        }

        private static InvalidArgumentException TypeMismatch(object value, Type type)
        {
            // The message names the JSON kind of the value, and anything that isn't an object,
            // array, string or boolean is called a number. Example: true for an int member gives
            // "JSON value 'true' is a boolean, where Int32 was expected".
            var kind = value is IDictionary ? "an object" : value is IList ? "an array" : value is string ? "a string" : value is bool ? "a boolean" : "a number";
            return new InvalidArgumentException("JSON value '" + ToToken(value).ToString(Formatting.None) + "' is " + kind + ", where " + type.Name + " was expected");
        }

        private static IList AsList(object value, Type type)
        {
            var list = value as IList;
            if (list == null)
            {
                throw TypeMismatch(value, type);
            }
            return list;
        }

        private static bool IsDictionaryType(Type type)
        {
            return typeof(IDictionary).IsAssignableFrom(type) || GetGenericInterface(type, typeof(IDictionary<,>)) != null;
        }

        private static Type GetGenericInterface(Type type, Type genericDefinition)
        {
            // The type itself counts when it is a constructed form of the definition, since
            // GetInterfaces on an interface type such as IDictionary<string, int> does not list
            // that type.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == genericDefinition)
            {
                return type;
            }
            return type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericDefinition);
        }

        private object UnpackDictionary(object value, Type type)
        {
            var map = value as IDictionary;
            if (map == null)
            {
                throw TypeMismatch(value, type);
            }
            var generic = GetGenericInterface(type, typeof(IDictionary<,>));
            // Without a generic dictionary interface, keys are strings and values plain objects.
            var keyType = generic != null ? generic.GetGenericArguments()[0] : typeof(string);
            var valueType = generic != null ? generic.GetGenericArguments()[1] : typeof(object);
            var concrete = type;
            // Interface and abstract targets are filled with a Dictionary of the same key and
            // value types.
            if (type.IsInterface || type.IsAbstract)
            {
                concrete = generic != null ? typeof(Dictionary<,>).MakeGenericType(keyType, valueType) : typeof(Dictionary<string, object>);
            }
            var result = Activator.CreateInstance(concrete, true);
            var add = generic != null ? generic.GetMethod("Add") : null;
            foreach (DictionaryEntry entry in map)
            {
                // Keys go through Unpack too, so JSON's string keys are converted to the key type.
                // For an int key, '3' becomes 3 outside strict mode, while strict mode refuses it
                // as a type mismatch.
                var key = Unpack(entry.Key, keyType, null);
                var entryValue = Unpack(entry.Value, valueType, null);
                // Through the non-generic indexer a repeated key overwrites; dictionaries that
                // implement only the generic interface are filled through its Add method.
                if (result is IDictionary)
                {
                    ((IDictionary)result)[key] = entryValue;
                }
                else
                {
                    add.Invoke(result, new[] { key, entryValue });
                }
            }
            return result;
        }

        private object UnpackCollection(object value, Type type)
        {
            var list = AsList(value, type);
            // The element type comes from IEnumerable<T>, e.g. IEnumerable<string> gives string
            // and a List<string> instance; without that interface, elements stay plain objects.
            var generic = GetGenericInterface(type, typeof(IEnumerable<>));
            var elementType = generic != null ? generic.GetGenericArguments()[0] : typeof(object);
            var concrete = type;
            if (type.IsInterface || type.IsAbstract)
            {
                concrete = generic != null ? typeof(List<>).MakeGenericType(elementType) : typeof(List<object>);
            }
            var result = Activator.CreateInstance(concrete, true);
            var collection = GetGenericInterface(concrete, typeof(ICollection<>));
            // Elements are added through ICollection<T>.Add, else a public Add taking the element
            // type, else the non-generic IList.Add.
            var add = collection != null ? collection.GetMethod("Add") : concrete.GetMethod("Add", new[] { elementType });
            foreach (var item in list)
            {
                var element = Unpack(item, elementType, null);
                if (add != null)
                {
                    add.Invoke(result, new[] { element });
                }
                else
                {
                    ((IList)result).Add(element);
                }
            }
            return result;
        }

        private object UnpackObject(object value, Type type)
        {
            var map = value as IDictionary;
            if (map == null)
            {
                throw TypeMismatch(value, type);
            }
            // Abstract types and interfaces reaching this point had no mapping, resolution or
            // converter to turn them into something constructible.
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidArgumentException("Cannot create an object of the abstract type " + type.Name + " from JSON");
            }
            object result;
            try
            {
                // Non-public parameterless constructors are allowed; a type without any
                // parameterless constructor becomes a JsonUnpackException.
                result = Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException e)
            {
                throw new JsonUnpackException(value, e);
            }
            var members = GetMembers(type);
            // Driven by the JSON's properties, so members missing from the JSON keep whatever the
            // constructor set.
            foreach (DictionaryEntry entry in map)
            {
                var name = Convert.ToString(entry.Key, CultureInfo.InvariantCulture);
                var member = FindMember(members, name);
                if (member == null)
                {
                    // Unknown properties are skipped, except in strict mode, where only names
                    // starting with an exclusion prefix may be unknown.
                    if (Strict && !IsExcluded(name))
                    {
                        throw new InvalidArgumentException("Unrecognized property '" + name + "' for " + DescribeType(type));
                    }
                    continue;
                }
                // Read-only fields are skipped silently, even in strict mode.
                if (!member.CanWrite)
                {
                    continue;
                }
                member.SetValue(result, Unpack(entry.Value, member.Type, member));
            }
            return result;
        }

        private static string DescribeType(Type type)
        {
            // Private target classes (e.g. Actor_JsonTarget) are named after their public base.
            while (type.BaseType != null && !type.IsPublic && !type.IsNestedPublic)
            {
                type = type.BaseType;
            }
            return type.Name;
        }

        private JsonMember FindMember(JsonMember[] members, string name)
        {
            // An exact match is tried over all members first, so a case-insensitive match never
            // shadows an exact one. Within each pass, the first member in declaration order wins.
            foreach (var member in members)
            {
                if (member.Name == name)
                {
                    return member;
                }
            }
            if (CaseSensitive)
            {
                return null;
            }
            foreach (var member in members)
            {
                if (string.Equals(member.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return member;
                }
            }
            return null;
        }

        #endregion

        #region Members

        private bool IsExcluded(string name)
        {
            var prefixes = Configuration.ExclusionPrefixes;
            if (prefixes == null)
            {
                return false;
            }
            foreach (var prefix in prefixes)
            {
                // Matching is ordinal and case-sensitive; null or empty prefixes are skipped.
                if (!string.IsNullOrEmpty(prefix) && name.StartsWith(prefix, StringComparison.Ordinal))
                {
                    return true;
                }
            }
            return false;
        }

        private JsonMember[] GetMembers(Type type)
        {
            return _members.GetOrAdd(type, BuildMembers);
        }

        private JsonMember[] BuildMembers(Type type)
        {
            var hierarchy = new List<Type>();
            // The hierarchy is listed from the top base down to type, so derived declarations are
            // met later and can replace base ones of the same name.
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                hierarchy.Insert(0, t);
            }
            var byName = new Dictionary<string, JsonMember>();
            var order = new List<string>();
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            foreach (var t in hierarchy)
            {
                foreach (var property in t.GetProperties(flags))
                {
                    // Properties qualify only without indexer parameters, with a public getter and
                    // a setter of any visibility. Every public instance field qualifies, readonly
                    // ones included, so those are written out but never filled.
                    if (property.GetIndexParameters().Length > 0 || property.GetGetMethod() == null || property.GetSetMethod(true) == null)
                    {
                        continue;
                    }
                    AddMember(byName, order, new JsonMember(property, property.PropertyType));
                }
                foreach (var field in t.GetFields(flags))
                {
                    AddMember(byName, order, new JsonMember(field, field.FieldType));
                }
            }
            // Names keep their first position in order; members dropped as hidden or replaced are
            // null in byName and filtered out here.
            return order.Select(n => byName[n]).Where(m => m != null).ToArray();
        }

        private void AddMember(Dictionary<string, JsonMember> byName, List<string> order, JsonMember member)
        {
            var info = member.Info;
            // An excluded or JsonIgnore member removes any earlier member of the same C# name, so
            // ignoring a hiding declaration in a derived class also drops the base one.
            if (IsExcluded(info.Name) || Attribute.IsDefined(info, typeof(JsonIgnoreAttribute)))
            {
                // A member hidden by a later (derived) declaration of the same name is dropped.
                var hidden = byName.Keys.FirstOrDefault(k => byName[k] != null && byName[k].Info.Name == info.Name);
                if (hidden != null)
                {
                    byName[hidden] = null;
                }
                return;
            }
            var jsonProperty = (JsonPropertyAttribute)Attribute.GetCustomAttribute(info, typeof(JsonPropertyAttribute));
            var ownProperty = (PropertyAttribute)Attribute.GetCustomAttribute(info, typeof(PropertyAttribute));
            // The JSON name comes from JsonPropertyAttribute first, then this namespace's
            // PropertyAttribute, then the camel-cased C# name.
            if (jsonProperty != null && jsonProperty.PropertyName != null)
            {
                member.Name = jsonProperty.PropertyName;
            }
            else if (ownProperty != null && ownProperty.Name != null)
            {
                member.Name = ownProperty.Name;
            }
            else
            {
                member.Name = NamingStrategy.GetPropertyName(info.Name, false);
            }
            var newtonsoftAttribute = (Newtonsoft.Json.JsonConverterAttribute)Attribute.GetCustomAttribute(info, typeof(Newtonsoft.Json.JsonConverterAttribute));
            var ownAttribute = (JsonConverterAttribute)Attribute.GetCustomAttribute(info, typeof(JsonConverterAttribute));
            // Newtonsoft.Json's JsonConverterAttribute wins over this namespace's.
            // JsonStrictConverter only marks the member as strict-string, and converter types of
            // neither kind are ignored.
            var converterType = newtonsoftAttribute != null ? newtonsoftAttribute.ConverterType : ownAttribute != null ? ownAttribute.ConverterType : null;
            if (converterType != null)
            {
                if (converterType == typeof(JsonStrictConverter))
                {
                    member.StrictString = true;
                }
                else if (typeof(IJsonTypeConverter).IsAssignableFrom(converterType))
                {
                    member.Converter = (IJsonTypeConverter)Activator.CreateInstance(converterType);
                }
                else if (typeof(Newtonsoft.Json.JsonConverter).IsAssignableFrom(converterType))
                {
                    member.NewtonsoftConverter = (Newtonsoft.Json.JsonConverter)Activator.CreateInstance(converterType);
                }
            }
            // A derived declaration replaces the base one of the same C# name.
            var replaced = byName.Keys.FirstOrDefault(k => byName[k] != null && byName[k].Info.Name == info.Name);
            if (replaced != null)
            {
                byName[replaced] = null;
            }
            // When two members end up with the same JSON name, the later one replaces the earlier
            // but keeps its position. Example: a base property Score and a derived new Score
            // marked JsonProperty("s"): the base 'score' entry is nulled and 's' is appended.
            if (!byName.ContainsKey(member.Name))
            {
                order.Add(member.Name);
            }
            byName[member.Name] = member;
        }

        /// <summary>
        /// One serializable member: its reflection info, declared type, JSON name and any converter
        /// settings found by AddMember.
        /// </summary>
        private class JsonMember
        {
            public JsonMember(MemberInfo info, Type type)
            {
                Info = info;
                Type = type;
            }

            public MemberInfo Info { get; private set; }
            public Type Type { get; private set; }
            public string Name { get; set; }
            public bool StrictString { get; set; }
            public IJsonTypeConverter Converter { get; set; }
            public Newtonsoft.Json.JsonConverter NewtonsoftConverter { get; set; }

            public bool CanWrite
            {
                get
                {
                    var field = Info as FieldInfo;
                    // For properties this is always true, since BuildMembers admits only
                    // properties with a setter; readonly fields give false.
                    return field != null ? !field.IsInitOnly : ((PropertyInfo)Info).GetSetMethod(true) != null;
                }
            }

            public object GetValue(object target)
            {
                var field = Info as FieldInfo;
                return field != null ? field.GetValue(target) : ((PropertyInfo)Info).GetValue(target, null);
            }

            public void SetValue(object target, object value)
            {
                // Private setters are invoked directly, so members with non-public setters are
                // filled as well.
                var field = Info as FieldInfo;
                if (field != null)
                {
                    field.SetValue(target, value);
                }
                else
                {
                    ((PropertyInfo)Info).GetSetMethod(true).Invoke(target, new[] { value });
                }
            }
        }

        #endregion
    }
}
