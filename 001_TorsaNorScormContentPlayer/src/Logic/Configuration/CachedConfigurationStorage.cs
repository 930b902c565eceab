using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.Caching;

using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    /// <summary>
    /// IConfigurationStorage implementation that automatically and internally caches results from calls
    /// to GetScopedSettings
    /// </summary>
    public class CachedConfigurationStorage : IConfigurationStorage {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(CachedConfigurationStorage));
        private IConfigurationStorage wrapped;
        private ICache<ConfigurationScope, IEnumerableKeyValueStore> cache;

        /// <summary>
        /// Wrap the given configuration storage and provide a caching wrapper around it.
        ///
        /// Alternately, if user specifies no cache via the 'configurationCacheMaxEntries' setting, simply return
        /// the passed IConfigurationStorage.
        /// </summary>
        /// <param name="wrapped">Storage to be wrapped</param>
        /// <returns>Either a caching wrapper around the 'wrapped' parameter</returns>
        public static IConfigurationStorage Create(IConfigurationStorage wrapped) {
            IBaseSettings cr = ConfigurationManager.GetBaseSettings();

            // A maximum of 0 turns caching off and returns the wrapped storage itself; a negative
            // value reaches SizeTriggeredResetCache and throws.
            if (cr.ConfigurationCacheMaxEntries == 0) {
                Logger.Info("CachedConfigurationStorage cache disabled.");
                return wrapped;
            } else {
                return new CachedConfigurationStorage(wrapped, cr.ConfigurationCacheMaxEntries, cr.ConfigurationCacheSeconds);
            }
        }

        /// <summary>
        /// Wrap the given configuration storage and provide a caching wrapper around it
        /// </summary>
        /// <param name="wrapped">Storage to wrap</param>
        /// <param name="configurationCacheMaxEntries">Maximum number of entries in our cache before we attempt to clean it out</param>
        /// <param name="configurationCacheSeconds">Number of seconds configuration entries are permitted to live before expiring</param>
        private CachedConfigurationStorage(IConfigurationStorage wrapped, int configurationCacheMaxEntries, int configurationCacheSeconds) {
            Logger.InfoFormat("CachedConfigurationStorage cache set up with {0} max entries and entry expiration of {1} seconds.", configurationCacheMaxEntries, configurationCacheSeconds);

            // Seconds are turned into milliseconds, e.g. 60 seconds gives 60000; large values can
            // overflow int.
            cache = new SizeTriggeredResetCache<ConfigurationScope, IEnumerableKeyValueStore>(configurationCacheMaxEntries, 1000 * configurationCacheSeconds);
            this.wrapped = wrapped;
        }

        public IEnumerableKeyValueStore GetScopedSettings(ConfigurationScope scope) {
            //avoid polluting cache with sparse entries in cpconfig table
            //only cache entries at level registration or higher (25, 50, 75, 100)
            int scopeLevel = (int)scope.Level;
            ConfigurationLevel sysSettingAsLevel = ConfigurationManager.GetBaseSettings().X_MostSpecificConfigurationScopeUsedInDB;
            int sysSettingAsLevelInt = (int)sysSettingAsLevel;

            //if the requested scope requires a db lookup permitted by sys setting
            if (scopeLevel > sysSettingAsLevelInt) {
                Logger.Debug("Bypassing DB lookup and cache for: " + scope + " based on X_MostSpecificConfigurationScopeUsedInDB: " + ConfigurationManager.GetBaseSettings().X_MostSpecificConfigurationScopeUsedInDB);
                return new SimpleKeyValueStore(scope.Source);
            }

            // Registration-level scopes always go to storage, so they are never cached.
            if (scope.Level == ConfigurationLevel.Registration) {
                Logger.Debug("CachedConfigurationStorage cache bypassed for: " + scope);
                return wrapped.GetScopedSettings(scope);
            }

            //use cache
            IEnumerableKeyValueStore res = cache[scope];
            if (res == null) {
                Logger.Debug("CachedConfigurationStorage cache miss for: " + scope);
                res = wrapped.GetScopedSettings(scope);
                cache[scope] = res;
            } else {
                Logger.Debug("CachedConfigurationStorage cache hit for: " + scope);
            }
            return res;
        }

        public void WriteSettings(ConfigurationScope scope, ICollection<KeyValuePair<String, String>> settings) {
            wrapped.WriteSettings(scope, settings);
            // Invalidate happens after the write so the next read reloads; if the write throws,
            // the stale entry stays.
            cache.Invalidate(scope);
        }

        public bool DeleteSetting(ConfigurationScope scope, String settingId) {
            bool result = wrapped.DeleteSetting(scope, settingId);
            cache.Invalidate(scope);

            return result;
        }

        public void Clear() {
            wrapped.Clear();
            ClearCache();
        }

        public void ClearCache() {
            cache.Clear();
        }
    }
}
