/*
 * Presents settings read through Util.ScormEngineConfiguration.GetSetting as a read-only key-value
 * store. A value that is found is wrapped in a SettingValueInfo labelled "Base". A missing key
 * returns null, and any write throws NotSupportedException.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class AppSettingsKeyValueStore : IKeyValueStore
    {
        public SettingValueInfo this[string key]
        {
            get
            {
                string value = Util.ScormEngineConfiguration.GetSetting(key);
                if (value != null)
                {
                    return new SettingValueInfo(value, "Base", value);
                }
                return null;
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public IList<SettingValueInfo> GetAll(string key)
        {
            // The single lookup is handed to SimpleKeyValueStore.ValueInfoToList, so a missing key
            // passes null through to it.
            return SimpleKeyValueStore.ValueInfoToList(this[key]);
        }

        public bool MayHaveEntries
        {
            get { return true; }
        }
    }
}
