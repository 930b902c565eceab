#region Using
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using StringEncryption = TorsaNor.ScormContentPlayer.Logic.Encryption.StringEncryption;
using System.IO;
#endregion

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public abstract class BaseConfigurationSettings {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (BaseConfigurationSettings));

        #region Public Properties/Methods

        protected abstract IDictionary<string, SettingDefinition> SettingDefinitions { get; }

        protected abstract object ParseSettingById(string id, string stringValue);

        public IKeyValueStore UnderlyingStore { get; private set; }
        public ConfigurationSettingsLevel Level { get; private set; }

        protected BaseConfigurationSettings(IKeyValueStore store, ConfigurationSettingsLevel level) {
            UnderlyingStore = store;
            Level = level;
        }

        /// <summary>Determines if the setting is specified anywhere in the underlying store</summary>
        /// <param name="id">The setting id</param>
        /// <returns>true if specified, false otherwise</returns>
        public bool IsSettingProvided(string id) {
            if (!(SettingDefinitions.ContainsKey(id))) {
                throw new ArgumentException(string.Format("No configuration setting found with id: \"{0}\"", id), "id");
            }
            SettingDefinition def = SettingDefinitions[id];
            SettingValueInfo value = GetFromStore(def.IdsWithAliases);
            return (value != null);
        }

        /// <summary>See whether a setting is known to these BaseConfigurationSettings. Settings that are not known to
        /// the BaseConfigurationSettings are, by definition as untrusted and should be scrutinized before use.</summary>
        public bool IsKnownSetting(string id)
        {
            return SettingDefinitions.ContainsKey(id);
        }

        #endregion

        //protected so that callers must actually get encrypted version if they want it
        protected SettingValueInfo InternalGetSettingInfoById(string id, bool exceptionOnEmpty) {
            if (!(SettingDefinitions.ContainsKey(id))) {
                throw new ArgumentException(string.Format("No configuration setting found with id: \"{0}\"", id), "id");
            }
            SettingDefinition def = SettingDefinitions[id];
            // look for a value in the underlying store, takes into account
            // {id} / {id.alias} order of resolution
            SettingValueInfo inherited = GetFromStore(def.IdsWithAliases);

            SettingValueInfo value = null;
            string valueToReturn = "";
            string valueSource = "Default";
            string rawValue = "";

            //Note, an underlying store could have defined a setting as empty string. We want this to 
            // be perfectly acceptable and not override with defaults. 
            // So first we'll check that it is actually null before adding a custom one. 
            if (inherited != null) {
                value = new SettingValueInfo(inherited.Value, inherited.ValueSource, inherited.RawValue);
                rawValue = inherited.RawValue;
            }

            // A stored value that is null, empty or only whitespace counts as missing here, so the
            // default or fallback replaces it. Only a value with visible characters is returned
            // from the store.
            if (value == null || String.IsNullOrWhiteSpace(value.Value)) {
                // A default is used whenever it is non-null, even if it is an empty string. The
                // fallback setting is consulted only when no default is defined.
                if (def.DefaultValue != null) {
                    valueToReturn = def.DefaultValue;
                    valueSource = "Default";
                } else if (!String.IsNullOrWhiteSpace(def.FallbackSettingId)) {
                    try {
                        // The fallback is resolved through this same method with the same
                        // exceptionOnEmpty flag. It can therefore chain to its own default or
                        // fallback, and any failure on the way is wrapped with this setting's id.
                        SettingValueInfo fallback = InternalGetSettingInfoById(def.FallbackSettingId, exceptionOnEmpty);
                        valueSource = "Fallback";
                        valueToReturn = fallback.Value;
                        rawValue = fallback.RawValue;
                    } catch (Exception err) {
                        throw new ConfigurationSettingException(id, "no value or default found for setting, and fallback value (" + def.FallbackSettingId + ") was invalid", err);
                    }
                } else if (exceptionOnEmpty) {
                    throw new ConfigurationSettingException(id, "no value or default found for setting");
                }
            } else {
                valueToReturn = value.Value;
                valueSource = value.ValueSource;
            }

            // Trimming happens only after the source is chosen. A default of "  5 " is returned as
            // "5".
            valueToReturn = (valueToReturn ?? "").Trim();
            // A value from a default has no raw form, so the trimmed value doubles as the raw
            // value.
            if (String.IsNullOrWhiteSpace(rawValue)) // if the Raw Value hasn't been set for some reason, make it the same as the Value
            {
                rawValue = valueToReturn;
            }

            Logger.DebugFormat("Requested setting {0}, got: {1}", id, valueToReturn);

            // Both the value and the raw value are decrypted separately. The log line above
            // therefore shows the value before decryption.
            return new SettingValueInfo(DecryptSetting(id, valueToReturn), valueSource, DecryptSetting(id, rawValue));
        }

        //protected so that callers must actually get encrypted version if they want it
        protected string InternalGetSettingById(string id, bool exceptionOnEmpty = true) {
            return SettingValueInfo.GetValueIfNotNull(InternalGetSettingInfoById(id, exceptionOnEmpty));
        }


        /// <summary>
        /// Setting ids whose lower-cased form contains "encrypt" are returned exactly as stored and
        /// never passed through decryption. Every other value, including defaults and fallback
        /// values, goes through ConfigurationEncryptor.Decrypt.
        /// </summary>
        private string DecryptSetting(string id, string possiblyEncrypted) {
            if (id.ToLowerInvariant().Contains("encrypt"))
                return possiblyEncrypted;

            return ConfigurationEncryptor.Decrypt(possiblyEncrypted);
        }

        /// <summary>
        /// Retrieves the global StringEncryption utility class used for encrypting and decrypting configuration settings
        /// </summary>
        public static StringEncryption ConfigurationEncryptor {
            get { return StringEncryption.Instance; }
        }

        /// <summary>
        /// Returns the value for a setting definition by its Id.  Validates that value is avialble at this configuration level.
        /// </summary>
        public SettingValueInfo GetSettingById(string id) {
            return GetSettingById(id, true);
        }

        /// <summary>
        /// Returns the value for a setting definition by its Id, but allows validation of same-level configuration to be
        /// skipped. USE CAUTIOSLY.
        /// </summary>
        public SettingValueInfo GetSettingById(string id, Boolean validateLevel) {
            SettingDefinition def = null;
            if (SettingDefinitions.ContainsKey(id))
                def = SettingDefinitions[id];

            if (def != null) {
                // The level check runs only for known ids. An unknown id skips it and then fails
                // with an ArgumentException inside InternalGetSettingInfoById.
                if (validateLevel && (!def.IsReadLevelValid(Level))) {
                    throw new ArgumentException(String.Format("'{0}' is a {1} setting but was read at the {2} level", id, def.Level, Level), "id");
                }
            }

            // exceptionOnEmpty is false, so a setting with nothing configured yields an empty
            // value instead of throwing.
            return InternalGetSettingInfoById(id, false);
        }

        /// <summary>
        /// Returns the value for a setting definition by its Id parsed in strongly typed form.  Validates that value is avialble at this configuration level.
        /// </summary>          
        public object GetParsedSettingById(string id) {
            return GetParsedSettingById(id, true);
        }

        /// <summary>
        /// Returns the value for a setting definition by its Id parsed in strongly typed form, but allows validation of same-level configuration to be
        /// skipped. USE CAUTIOSLY.
        /// </summary>    
        public object GetParsedSettingById(string id, Boolean validateLevel) {
            string strValue = SettingValueInfo.GetValueIfNotNull(GetSettingById(id, validateLevel));
            return ParseSettingById(id, strValue);
        }



        /// <summary>
        /// Gets all values matching the levels. Directly and externally used by the
        /// configuration UI.
        /// </summary>
        public IDictionary<string, SettingValueInfo> GetSettings(IList<ConfigurationSettingsLevel> levels) {
            IDictionary<string, SettingValueInfo> vals = new Dictionary<string, SettingValueInfo>();

            // Ids come from GeneratedConfigurationSettings.AllSettings but are looked up in
            // SettingDefinitions. Any id present in the first and absent from the second throws
            // KeyNotFoundException.
            foreach (string id in GeneratedConfigurationSettings.AllSettings.Keys) {
                //get the configuration with defaults and alternate keys

                //skip if we need the specific levels
                if (levels == null || levels.Count == 0 || levels.Contains(SettingDefinitions[id].Level)) {
                    // Level validation is skipped, so settings of every level can be listed from
                    // any instance.
                    vals.Add(id, GetSettingById(id, false));
                }
            }
            return vals;
        }

        /// <summary>
        /// If you are directly using a ConfigurationSettings implementation, you may wish 
        /// to only return the values that would be used at this level.
        /// </summary>
        public IDictionary<string, SettingValueInfo> GetEffectiveSettingsAtThisLevel(Boolean getLowerLevels) {
            // Passing null returns all levels. Otherwise only this level and levels with a higher
            // numeric enum value are returned.
            return GetSettings(getLowerLevels ? null : GetLevelsEqualToOrGreaterThan(Level));
        }

        private static IList<ConfigurationSettingsLevel>
            GetLevelsEqualToOrGreaterThan(ConfigurationSettingsLevel level) {
            IList<ConfigurationSettingsLevel> list = new List<ConfigurationSettingsLevel>();
            list.Add(level);
            int value = (int)level;

            // "Greater" means a larger underlying integer value, so the result depends on the
            // numeric order of the enum members.
            foreach (ConfigurationSettingsLevel l in Enum.GetValues(typeof(ConfigurationSettingsLevel))) {
                if ((int)l > value) {
                    list.Add(l);
                }
            }

            return list;
        }

        #region Parsing & Serialization Helpers

        /// <summary>Parse a nullable boolean from the string</summary>
        /// <returns>null if string is empty or the string "null", else the specified boolean value</returns>
        protected static NullableBoolean ParseNullableBoolean(string strValue) {
            if (string.IsNullOrEmpty(strValue) || strValue.ToLowerInvariant() == "null")
                return null;

            // Boolean.Parse accepts only "true" or "false" in any case. Anything else, such as
            // "yes", throws FormatException.
            return new NullableBoolean(Boolean.Parse(strValue));
        }

        /// <summary>Parse a nullable DateTime from the string</summary>
        /// <returns>null if string is empty or the string "null", else the specified DateTime value</returns>
        protected static NullableDateTime ParseNullableDateTime(string strValue) {
            if (string.IsNullOrEmpty(strValue) ||
                string.Equals(strValue, "null", StringComparison.OrdinalIgnoreCase))
                return null;

            // DateTime.Parse uses the current culture, so the accepted date formats depend on the
            // machine's settings.
            return new NullableDateTime(DateTime.Parse(strValue));
        }

        /// <summary>Parse a delimited string into its composite items</summary>
        /// <param name="delimited">The input string</param>
        /// <returns>trimmed and delimiter-split elements</returns>
        public static string[] ParseDelimitedString(string delimited) {
            delimited = delimited.Trim();
            if (delimited == string.Empty)
                return new string[] { };

            // Commas and runs of whitespace both act as separators. For example "a, b  c" splits
            // into "a", "b" and "c". The input is trimmed first so the ends produce no empty
            // items, and a blank input gives an empty array.
            return Regex.Split(delimited, @"\s+,?\s*|\s*,\s*");
        }

        /// <summary>
        /// Serializes an array of objects into a delimited string.
        /// This is the counterpart to ParseDelimitedString.
        /// </summary>
        /// <param name="objects">The objects to be converted into a delimited string</param>
        /// <returns>a delimited string</returns>
        public static string SerializeAsDelimitedString(object[] objects) {
            string[] strArray = new string[objects.Length];
            for (int i = 0; i < strArray.Length; i++) {
                strArray[i] = objects[i].ToString();
            }

            return string.Join(",", strArray);
        }

        /// <summary>
        /// Serializes a dictionary into a delimited string of key value pairs
        /// This is the counterpart to ParseStringStringMapping.
        /// </summary>
        /// <param name="objects">The dictionary to be converted into a delimited string</param>
        /// <returns>a delimited string of key value pairs</returns>
        public static string SerializeAsDelimitedString<K, V>(IDictionary<K, V> objects) {
            string[] strArray = new string[objects.Count];

            int idx = 0;
            foreach (K key in objects.Keys) {
                strArray[idx++] = key + ":" + objects[key];
            }

            return string.Join(",", strArray);
        }

        /// <summary>
        /// Parses a string of the form: "my 1:x,your 2:y,his 3:z"
        /// A proper delimited string is returned by the static ParseDelimitedString method.
        /// </summary>
        /// <param name="delimited">The string.</param>
        /// <returns>a dictionary where keys map to values
        /// e.g. delimited.Split(',');
        /// delimited.Split(':');
        /// returns the dictionary
        /// my 1:x
        /// your 2:y
        /// his 3:z</returns>
        protected static IDictionary<string, string> ParseStringStringMapping(string delimited) {
            string[] ary = ParseDelimitedString(delimited);

            IDictionary<string, string> mapping =
                new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (string bundle in ary) {
                string[] tuple = bundle.Split(new char[] { ':' }, 2);
                // Keys are compared case-insensitively, so "A:1,a:2" throws on the duplicate key.
                mapping.Add(tuple[0], tuple[1]);
            }

            return mapping;
        }

        public static IDictionary<string, int> ParseStringPositiveIntMapping(string delimited) {
            IDictionary<string, string> pairs = ParseStringStringMapping(delimited);
            IDictionary<string, int> mapping = new Dictionary<string, int>();

            foreach (string key in pairs.Keys) {
                // Every value must be a positive integer. A zero, a negative number or non-numeric
                // text throws and aborts the whole mapping.
                mapping.Add(key, ParsePositiveInteger(pairs[key]));
            }

            return mapping;
        }

        /// <summary>Parse a TableMapping from a string</summary>
        public static TableMapping ParseTableMapping(string delimited) {
            IDictionary<string, string> maps = ParseStringStringMapping(delimited);
            TableMapping mapping = new TableMapping();

            foreach (string key in maps.Keys) {
                mapping.RegisterMapping(key, maps[key]);
            }

            return mapping;
        }

        /// <summary>Serialize a TableMapping to a string</summary>
        public static string SerializeTableMapping(TableMapping mapping) {
            if (mapping.Count == 0) {
                return "";
            }
            StringBuilder builder = new StringBuilder();
            foreach (string s in mapping.MappedCanonicalNames) {
                builder.Append(s).Append(":").Append(mapping.GetCustomName(s));
                builder.Append(",");
            }
            // This drops the trailing comma. The Count check above guarantees at least one entry,
            // so the length is never zero here.
            builder.Remove(builder.Length - 1, 1);

            return builder.ToString();
        }

        /// <summary>Serialize an object as string using its ToString method</summary>
        protected static string SerializeObject(object obj) {
            return obj != null ? obj.ToString() : "";
        }

        /// <summary>Parse a directory on disk, adding a trailing slash if required</summary>
        protected static string ParseDirectory(string directory) {
            // An empty string is normalised to null, not to an empty path.
            if (directory == null || directory.Length == 0) return null;
            // The separator is appended before the rooted check, so the returned path always ends
            // with Path.DirectorySeparatorChar.
            if (!directory.EndsWith(Path.DirectorySeparatorChar.ToString()))
                directory += Path.DirectorySeparatorChar;

            if (!Path.IsPathRooted(directory))
                throw new ArgumentException("Path " + directory + " is not an absolute path", "directory");

            return directory;
        }

        /// <summary>Parse a file store, which can be a directory or implementation</summary>
        protected static string ParseFileStore(string fileStore) {
            if (ConfigurableImplementations.IsFileStoreEntryADirectory(fileStore)) {
                return ParseDirectory(fileStore);
            } else {
                return ParseImplementation(fileStore);
            }
        }

        /// <summary>Parse a comma-delimited implementation setting, validating that its type can be resolved</summary>
        protected static string ParseImplementation(string implementation) {
            if (implementation != null && implementation.Length > 0) {
                // The resolved type is discarded. The call only has to throw when the
                // comma-separated type name cannot be resolved, and the input string is returned
                // unchanged.
                ConfigurableImplementations.GetTypeForSetting(implementation.Split(new char[] { ',' }));
            }

            return implementation;
        }

        /// <summary>Parse an array of comma-delimited IImplementations</summary>
        protected static string[] ParseDelimitedImplementation(string delimited) {
            string[] tempAry = ParseDelimitedString(delimited);
            for (int i = 0; i < tempAry.Length; i++) {
                // Each element is a single token from ParseDelimitedString, so it is never split
                // further at commas here.
                tempAry[i] = ParseImplementation(tempAry[i]);
            }

            return tempAry;
        }

        /// <summary>Parse a web path, which trims any trailing slashes</summary>
        protected static string ParseWebPath(string webPath) {
            if (string.IsNullOrEmpty(webPath))
                return null;

            //Trim off any trailing slashes
            return webPath.TrimEnd('/');
        }

        /// <summary>Parse an array of comma-delimited web paths</summary>
        protected static string[] ParseDelimitedWebPath(string delimited) {
            string[] tempAry = ParseDelimitedString(delimited);
            for (int i = 0; i < tempAry.Length; i++) {
                tempAry[i] = ParseWebPath(tempAry[i]);
            }

            return tempAry;
        }

        /// <summary>Parse an absolute URI</summary>
        protected static string ParseAbsoluteUri(string uri) {
            uri = ParseWebPath(uri);
            if (string.IsNullOrEmpty(uri))
                return null;
            if (!AbsoluteUri.IsValid(uri))
                throw new ArgumentException(uri + " is not a valid absolute URI");

            return uri;
        }

        /// <summary>Parse an absolute HTTP(S) URI</summary>
        protected static string ParseAbsoluteHttpUri(string uri) {
            uri = ParseAbsoluteUri(uri);
            if (string.IsNullOrEmpty(uri))
                return null;

            // This is a prefix test on the lower-cased text, so both "http" and "https" schemes
            // pass.
            if (!uri.ToLowerInvariant().StartsWith("http"))
                throw new ArgumentException(uri + " is not an HTTP URI");

            return uri;
        }

        #endregion

        #region Error Handling Helpers

        /// <summary>Searches the underlying store for the first setting value found, ordered by index</summary>
        /// <param name="settingNames">All names under which the setting may be stored</param>
        /// <returns>First setting value found, or null if none found</returns>
        protected SettingValueInfo GetFromStore(IList<string> settingNames) {
            foreach (string settingName in settingNames) {
                // The first name with a non-null entry wins, even if its value is empty. Names are
                // tried in list order, id before aliases.
                SettingValueInfo value = UnderlyingStore[settingName];
                if (value != null)
                    return value;
            }

            return null;
        }

        /// <summary>Case-insensitives parse an enumerable from a string</summary>
        /// <typeparam name="T">Strong type of the enumerable</typeparam>
        /// <param name="type">Typeof(T)</param>
        /// <param name="value">The string value to parse into T</param>
        public static T ParseEnum<T>(string value, Type type) {
            // Values of the enum type named YesNoValue also accept "true" and "false", mapped to
            // "Yes" and "No" before parsing.
            if (type.Name == "YesNoValue") {
                if (value.Equals("true", StringComparison.OrdinalIgnoreCase)) {
                    value = "Yes";
                } else if (value.Equals("false", StringComparison.OrdinalIgnoreCase)) {
                    value = "No";
                }
            }

            // Enum.Parse also accepts numeric strings such as "42", and these yield values with no
            // named member. The IsDefined check below rejects them.
            T retVal = (T)Enum.Parse(type, value, true);

            if (Enum.IsDefined(type, retVal)) {
                return retVal;
            } else {
                throw new ArgumentOutOfRangeException("value", value, value + " is not a member of " + type.Name);
            }
        }

        ///<summary>Parse an integer that must be larger than 0</summary>
        protected static int ParsePositiveInteger(string strValue) {
            int value = int.Parse(strValue);

            // Zero is rejected here. ParseNonNegativeInteger accepts it.
            if (value <= 0)
                throw new ArgumentException(value + "is not a valid Positive Nonzero Integer because it is less than or equal to 0");

            return value;
        }

        protected static JObject ParseMergedJson(string strValue, IList<SettingValueInfo> allValues) {
            // When a list is given, strValue is ignored entirely. An empty list returns null.
            if (allValues != null) {
                JObject ary = null;
                foreach (SettingValueInfo value in allValues) {
                    Logger.DebugFormat("Merging setting JSON from: " + value.ValueSource);
                    // Each entry is decrypted before parsing. Later entries are merged over
                    // earlier ones, so they win on conflicting properties.
                    JObject next = JObject.Parse(ConfigurationEncryptor.Decrypt(value.Value));
                    if (ary == null) {
                        ary = next;
                    } else {
                        ary.Merge(next);
                    }
                }

                return ary;
            } else {
                // Without a list, the plain string is parsed as-is, without decryption. An empty
                // string gives null.
                if (!string.IsNullOrEmpty(strValue))
                    return JObject.Parse(strValue);
                return null;
            }
        }

        ///<summary>Parse an integer that must be greater than or equal to 0</summary>
        protected static int ParseNonNegativeInteger(string strValue) {
            int value = int.Parse(strValue);

            if (value < 0)
                throw new ArgumentException(value + "is not a valid Positive Integer because it is less than 0");

            return value;
        }

        ///<summary>Parse a double, with optional null checking</summary>
        protected static double ParseDouble(string strValue, bool allowNull) {
            // Double.MinValue serves as the null marker. A string whose first six and last five
            // characters match its ToString form is treated as that marker, so the value written
            // back out reads as null again.
            string minValString = Double.MinValue.ToString();
            string minValBeginning = minValString.Substring(0, 6);
            string minValEnding = minValString.Substring(minValString.Length - 5);

            // The word "null" (any case) and an empty string are also treated as null.
            if (strValue.ToLowerInvariant() == "null" || String.IsNullOrEmpty(strValue) ||
                (strValue.StartsWith(minValBeginning) && strValue.EndsWith(minValEnding))) {
                if (!allowNull)
                    throw new ArgumentException("null values are not allowed for this setting");

                // When nulls are allowed, callers receive Double.MinValue and must compare against
                // it rather than against null.
                return Double.MinValue;
            }

            // The invariant culture is used, so "0.5" parses the same on every machine and "0,5"
            // is not read as a decimal.
            return Double.Parse(strValue, (IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
        }

        ///<summary>Parse a proportion, with optional null checking, from 0.0 - 1.0</summary>
        protected static double ParseProportion(string strValue, bool allowNull) {
            double value = ParseDouble(strValue, allowNull);

            // The null marker skips the 0 to 1 range check. Otherwise it would always fail as
            // below zero.
            if (value == Double.MinValue)
                return value;

            if (value < 0.0 || value > 1.0)
                throw new ArgumentException(strValue + " is not a valid proportion because it is less than 0 or greater than 1");

            return value;
        }

        protected static Regex ParseRegex(string regex) {
            return new Regex(regex);
        }

        protected static ArgumentException BuildInvalidValueException(string id, string value,
            string parameterName, Exception inner) {
            // The value is passed through LogRedactor with the setting id before it is placed in
            // the message.
            return new ArgumentException(
                String.Format("\"{0}\" is not a valid value for the setting: {1}", LogRedactor.Redact(value, id), id),
                parameterName,
                inner
            );
        }

        /// <summary>
        /// Determines if the string holds an "Actual" value
        /// </summary>
        /// <returns>False if string is NULL or "NOT_CONFIGURED"</returns>
        public static Boolean IsSettingValueConfigured(string settingValue) {
            // The marker "NOT_CONFIGURED" is matched case-insensitively and counts as not
            // configured, just like null or empty.
            return (!string.IsNullOrEmpty(settingValue) && !string.Equals(settingValue, "NOT_CONFIGURED", StringComparison.OrdinalIgnoreCase));
        }

        #endregion

    }
}
