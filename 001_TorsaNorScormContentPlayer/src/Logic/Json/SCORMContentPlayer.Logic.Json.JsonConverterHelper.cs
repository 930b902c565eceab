/*
 * Lazily creates two shared JSON converters, a default one and a strict one, and hands out the
 * same instance on every later read. Both getters use check, lock, check again on one shared lock
 * object. After the first creation, reads do not take the lock.
 */
using System;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public static class JsonConverterHelper
    {
        private static JsonConverter defaultImplementation = null;
        private static JsonConverter strictInstance = null;
        private static Object defaultLock = new Object();

        /// <summary>
        /// Gets the default instance of JsonConverter.
        /// </summary>
        public static JsonConverter DefaultInstance {
            get {
                if (defaultImplementation == null) { // hopefully the common case
                    lock(defaultLock) {
                        if(defaultImplementation == null) {
                            defaultImplementation = new JsonConverter();
                        }
                    }
                }
                return defaultImplementation;
            }
        }

        /// <summary>
        /// Gets the strict instance of JsonConverter.
        /// </summary>
        public static JsonConverter StrictInstance {
            get {
                if(strictInstance == null) { // hopefully the common case
                    lock(defaultLock) {
                        if(strictInstance == null) {
                            // The strict converter turns on the Strict option and registers a
                            // JObject type converter. The default instance is built with no
                            // configuration.
                            strictInstance = new JsonConverter(new JsonConverterConfiguration {
                                Options =
                                {
                                    Strict = true
                                },
                                TypeConverters =
                                {
                                    new JObjectConverter()
                                }
                            });
                        }
                    }
                }
                return strictInstance;
            }
        }
    }
}
