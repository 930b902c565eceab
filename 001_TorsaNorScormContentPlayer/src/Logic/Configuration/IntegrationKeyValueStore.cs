/*
 * Reads base-level settings through Integration.Implementation.GetConfigurationSetting and wraps a
 * found value as a SettingValueInfo with source "Base". A key whose lookup throws
 * FlowControlException is recorded in a miss cache, so later reads of that key return null without
 * calling the integration again. A null result or a ScormContentPlayerApplicationException also
 * yields null, but neither is recorded, so those keys are asked again on every read.
 * MayHaveEntries is always true, so a CascadingKeyValueStore always accepts this store.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Caching;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class IntegrationKeyValueStore : IKeyValueStore
    {
        private const int missesCacheSize = 10000;

        private static readonly Logging.ILogger Logger = Logging.LoggingFacade.GetLogger(typeof(IntegrationKeyValueStore));

        public IntegrationKeyValueStore()
        {
            // The cache is built with missesCacheSize (10000) as its size argument.
            misses = new SizeTriggeredResetCache<string, NullableBoolean>(missesCacheSize);
        }

        private readonly ICache<string, NullableBoolean> misses;

        public SettingValueInfo this[string key] {
            get {
                // Avoid hitting integration in case we know the setting doesn't exist
                // Saves a lot of time filling stacktraces, also calling into to integration cause
                // transactions to begin
                if (misses[key] != null){
                    // Any non-null entry counts as a known miss; the stored boolean is never
                    // inspected.
                    return null;
                }

                try
                {
                    string value = Integration.Implementation.GetConfigurationSetting(key);
                    if (value == null) {
                        return null;
                    }
                    return new SettingValueInfo(value, "Base", value);
                }
                catch (FlowControlException)
                {
                    misses[key] = new NullableBoolean(true);
                    return null;
                }
                catch (ScormContentPlayerApplicationException e)
                {
                    // Logged at debug level and not cached, so the next read retries the
                    // integration.
                    Logger.Debug("Error reading configuration setting: " + key, e);
                    return null;
                }
            }
        }
        public IList<SettingValueInfo> GetAll(string key)
        {
            // Goes through the indexer, so GetAll shares the miss cache and holds at most the
            // single value the indexer found.
            return SimpleKeyValueStore.ValueInfoToList(this[key]);
        }

        public bool MayHaveEntries {
            get { return true; }
        }

    }
}
