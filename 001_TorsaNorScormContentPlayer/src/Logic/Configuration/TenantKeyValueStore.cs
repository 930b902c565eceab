/*
 * Reads tenant-specific entries from the global base settings by prefixing each requested key with
 * the tenant's invariant name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// Used for looking up values related to a specific Tenant from the global settings.
    /// </summary>
    public class TenantKeyValueStore : IKeyValueStore
    {
        private ExternalConfiguration _cfg;

        public TenantKeyValueStore(ExternalConfiguration externalConfig)
        {
            // The tenant name is needed for every lookup, so a null configuration is rejected here
            // rather than failing on first read.
            if(externalConfig == null) throw new ArgumentNullException("externalConfig");
            _cfg = externalConfig;
        }

        public SettingValueInfo this[ string key ]
        {
            // The lookup key is "<tenant>.<key>": for tenant name "t1" and key "X", the base store
            // is asked for "t1.X".
            get { return __BaseConfigurationManager.BaseSettingsStore[_cfg.InvariantEngineTenantName + "." + key]; }
        }

        public IList<SettingValueInfo> GetAll(string key)
        {
            return SimpleKeyValueStore.ValueInfoToList(this[key]);
        }

        /// <summary>
        /// Always true, so callers never skip this store.
        /// </summary>
        public bool MayHaveEntries {get { return true; } }
    }
}
