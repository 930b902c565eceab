using System;

using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;

using TorsaNor.ScormContentPlayer.Logic.Plugins;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    /// <summary>
    /// Static utility library for creating instances of plugins based on config settings
    /// </summary>
    public static class ConfigurableImplementations
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ConfigurableImplementations));
        /// <summary>
        /// Create an instance of the type indicated in the given definition and call the correct constructor.
        /// </summary>
        /// <typeparam name="T">Type the newly created instance will be treated as.</typeparam>
        /// <param name="definition">The configuration definition for the object to be retrieved or created as a comma separated array.</param>
        /// <param name="settingIdToUseInErrorMessage">The settingId of this lookup, to be included in error messages.</param>
        /// <returns>
        /// A reference to the object referenced by the definition
        /// </returns>
        public static T CreateInstanceForConfigSetting<T>(string definition, string settingIdToUseInErrorMessage)
        {
            // E.g. "Ns.Type|Asm, a, b" gives type part "Ns.Type|Asm" and string constructor
            // arguments "a" and "b".
            return CreateInstanceForConfigSetting<T>(definition.Split(','), settingIdToUseInErrorMessage);
        }
        /// <summary>
        /// If not null or empty create an instance of the type indicated in the given definition and call the correct constructor.
        /// </summary>
        /// <typeparam name="T">Type the newly created instance will be treated as.</typeparam>
        /// <param name="definition">The configuration definition for the object to be retrieved or created as a comma separated array.</param>
        /// <param name="settingIdToUseInErrorMessage">The setting value to use in error messages</param>
        /// <returns>
        /// A reference to the object referenced by the definition
        /// </returns>
        public static T CreateInstanceForConfigSettingIfProvided<T>(string definition, string settingIdToUseInErrorMessage) where T : class
        {
            // Null or empty means "not configured" and gives null instead of an error.
            if (string.IsNullOrEmpty(definition)) {
                return null;
            } 
            return CreateInstanceForConfigSetting<T>(definition, settingIdToUseInErrorMessage);
        }


        /// <summary>
        /// Create an instance of the type indicated in the given settingValue and call the correct constructor.
        /// </summary>
        /// <typeparam name="T">Type the newly created instance will be treated as.</typeparam>
        /// <param name="settingValue">Array containing 1 or more settings for how to construct the object.</param>
        /// <param name="settingIdToUseInErrorMessage">The setting value to use in error messages</param>
        /// <returns>
        /// A reference to the object referenced by the definition
        /// </returns>
        private static T CreateInstanceForConfigSetting<T>(string[] settingValue, string settingIdToUseInErrorMessage)
        {
            long start = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
            // create params (all of them are strings for now)
            string[] args = new string[settingValue.Length - 1];
            // Every constructor argument is passed as a string, so the target needs a constructor
            // taking exactly that many strings.
            Type[] paramTypes = new Type[settingValue.Length - 1];
            string[] argTypes = new string[settingValue.Length - 1];
            for (int i = 0; i < args.Length; i++) {
                args[i] = settingValue[i + 1].Trim();
                paramTypes[i] = typeof(string);
                argTypes[i] = "[" + paramTypes[i].Name + "]";
            }
            try {
                // determine type
                Type type = GetTypeForSetting(settingValue);

                // create instance
                T retObj = (T)ReflectionUtils.CreateInstanceOfClass(type, paramTypes, args);

                //log it!
                long stop = DateUtil.GetMillisecondsSinceEpoch(DateTime.UtcNow);
                Logger.DebugFormat("Created instance for {0}: {1}({2}) in {3}ms", settingIdToUseInErrorMessage, type, String.Join(", ", argTypes), (stop - start));

                return retObj;
            } catch (Exception e) {
                string secondaryMessage = string.Format("Failed to create instance from {0}. Message: {1}", new ToStringWrapper(settingValue), e.Message);
                // Any failure, including type lookup, is wrapped with the setting id so the bad
                // setting can be found.
                throw new ConfigurationSettingException(settingIdToUseInErrorMessage, secondaryMessage, e);
            }
        }

        /// <summary>
        /// Given the contents of a storage setting return the implementation type associated with it
        /// </summary>
        /// <param name="implementationDefinition">value of a storage setting</param>
        /// <returns>implementation value type</returns>
        public static Type GetTypeForSetting(string implementationDefinition) {
            return GetTypeForSetting(implementationDefinition.Split(','));
        }

        /// <summary>
        /// Given the contents of a storage setting return the implementation type associated with it
        /// </summary>
        /// <param name="settingValue">value of a storage setting</param>
        /// <returns>implementation value type</returns>
        public static Type GetTypeForSetting(string[] settingValue) {
            if (settingValue == null) {
                throw new ArgumentNullException("settingValue");
            }
            if (settingValue.Length == 0) {
                throw new ArgumentException("cannot be empty", "settingValue");
            }

            string[] typeAssemblyPair = settingValue[0].Split('|');
            if (typeAssemblyPair.Length > 2) {
                throw new ArgumentException("class portion had too many | delimiters", "settingValue");
            }

            // get type, default to built-in plugins if no assembly present
            string className = typeAssemblyPair[0].Trim();
            // Without an "|assembly" part the type is looked up in the "TorsaNor.Engine" assembly.
            string assemblyName = "TorsaNor.Engine";
            if (typeAssemblyPair.Length == 2) {
                assemblyName = typeAssemblyPair[1].Trim();
            }

            try {
                System.Reflection.Assembly a = System.Reflection.Assembly.Load(assemblyName);
                return a.GetType(className, true);
            } catch (Exception e) {
                //plugin?
                try {
                    // Falls back to plugin shorthand, e.g. "Foo" as a plugin; if that also fails
                    // the first error is rethrown, losing its original stack trace.
                    return EnginePluginManager.GetPluginType(className);
                } catch {
                    // throw original exception when plugin exception was bad
                    throw e;
                }
            }
        }

        public static IStreamingFileStore CreateFileStore(String definition, String settingIdToUseInErrorMessage) {
            return CreateFileStore(definition, settingIdToUseInErrorMessage, null);
        }

        public static IStreamingFileStore CreateFileStore(String definition, String settingIdToUseInErrorMessage, String additionalPathForDirectory) {
            // A definition containing a slash is a local path, otherwise it is a type definition.
            if (IsFileStoreEntryADirectory(definition)) {
                if (!System.String.IsNullOrEmpty(additionalPathForDirectory)) {
                    definition = System.IO.Path.Combine(definition, additionalPathForDirectory);
                }
                Logger.DebugFormat("CreateFileStore using path = '{0}'", definition);
                return new LocalStreamingFileStore(definition);
            } else {
                return CreateInstanceForConfigSetting<IStreamingFileStore>(definition, settingIdToUseInErrorMessage);
            }
        }

        public static bool IsFileStoreEntryADirectory(String fileStoreEntry) {
            //i.e. a directory location has either \ or / in it
            if (System.String.IsNullOrEmpty(fileStoreEntry))
                return true;
            String[] definition = fileStoreEntry.Split(',');
            // Only the part before the first comma is checked, so a path in a constructor argument
            // does not count.
            return definition[0].Contains("/") || definition[0].Contains(@"\");
        }
    }
}
