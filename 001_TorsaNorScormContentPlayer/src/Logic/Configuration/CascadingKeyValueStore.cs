/*
 * Resolves a setting by asking an ordered list of stores and returning the first non-null answer,
 * while GetAll collects every non-null answer in that same order. A store is kept only if it
 * reports MayHaveEntries, so the cascade reports entries only once at least one store has been
 * accepted.
 */
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    internal class CascadingKeyValueStore : IKeyValueStore
    {
        public SettingValueInfo this[string key]
        {
            get
            {
                // Earlier stores win: if stores[0] returns null and stores[1] returns a value, the
                // value from stores[1] is returned and later stores are not asked.
                foreach (var store in _stores)
                {
                    var possibleVal = store[key];
                    if (possibleVal != null)
                    {
                        return possibleVal;
                    }
                }
                // Also reached when no store was ever accepted.
                return null;
            }
        }

        public IList<SettingValueInfo> GetAll(string key)
        {
            var ret = new List<SettingValueInfo>();

            foreach (var store in _stores)
            {
                var possibleVal = store[key];
                if (possibleVal != null)
                {
                    ret.Add(possibleVal);
                }
            }
            return ret;
        }

        private IList<IKeyValueStore> _stores = new List<IKeyValueStore>();

        public void AddStore(IKeyValueStore store)
        {
            // Stores without entries are dropped silently, so an index given to InsertStore counts
            // only accepted stores.
            if ( store.MayHaveEntries ) {
                _stores.Add(store);
            }
        }

        public void InsertStore(IKeyValueStore store, int index)
        {
            if ( store.MayHaveEntries ) {
                // Index 0 gives the store top priority; an index outside 0..Count makes
                // List.Insert throw ArgumentOutOfRangeException.
                _stores.Insert(index, store);
            }
        }

        public bool MayHaveEntries {
            get { return _stores.Count > 0; }
        }
    }
}
