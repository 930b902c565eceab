/*
 * Wraps a simple key-value settings store so that settings flagged as long keep only a placeholder
 * in the base store, while their real text is read from an object store. A lookup first goes to
 * the base store. Only when that finds an entry and the key is a long setting does it consult a
 * per-instance, case-insensitive cache, and on a miss it reads from the object store. Whatever the
 * lookup settles on is cached, so each long key reaches the object store at most once per
 * instance.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class LongSettingKeyValueStore : SimpleKeyValueStore
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (LongSettingKeyValueStore));

        private readonly ConfigurationScope scope;
        private readonly IMultiCapableObjectStore objStore;

        /// <summary>
        /// Caches resolved long settings, keyed case-insensitively. The indexer below is the only
        /// code shown that writes to it, and it does so under a lock on this dictionary.
        /// </summary>
        private readonly IDictionary<string, SettingValueInfo> longSettings;

        public LongSettingKeyValueStore(ConfigurationScope scope, IMultiCapableObjectStore objStore) : base(scope.Source)
        {
            this.scope = scope;
            this.objStore = objStore;

            this.longSettings = new Dictionary<string, SettingValueInfo>(System.StringComparer.OrdinalIgnoreCase);
        }

        public override SettingValueInfo this[string key]
        {
            get
            {
                var itemFromBaseDictionary = base[key];

                // Both conditions are needed: a key that is missing from the base store returns
                // null here, even if it names a long setting.
                if (itemFromBaseDictionary != null && SqlConfigurationRepository.IsLongSetting(key))
                {
                    lock(longSettings)
                    {
                        if (longSettings.ContainsKey(key))
                        {
                            return longSettings[key];
                        }

                        var objStoreKey = SqlConfigurationRepository.GetLongSettingObjStoreKey(scope, key);
                        // The cast assumes that the object store holds a string. Any other stored
                        // type raises an InvalidCastException at this point.
                        var longSetting = (string)objStore.get(objStoreKey);

                        Logger.DebugFormat("Found value: {0} for key: {1} obj store key: {2}", longSetting, key, objStoreKey);
                        if (longSetting != null)
                        {
                            // Keeps the ValueSource of the base entry but replaces its value with
                            // the long text from the object store.
                            itemFromBaseDictionary = new SettingValueInfo(longSetting, itemFromBaseDictionary.ValueSource, longSetting);
                        }
                        // This caches even when the object store returned null. Later lookups for
                        // that key then return the base entry without reading the object store
                        // again.
                        longSettings[key] = itemFromBaseDictionary;
                    }
                }
                return itemFromBaseDictionary;
            }
        }
    }
}
