/*
 * Decorates another key-value store so that every value read through it is passed through the
 * scope's ApplyReplacementTemplates with its key. Tokens registered on the scope are expanded per
 * read, and MayHaveEntries simply mirrors the wrapped store.
 */
using System.Collections;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class TemplateKeyValueStore : IKeyValueStore
    {
        private ConfigurationScope scope;
        private IKeyValueStore store;

        public TemplateKeyValueStore(IKeyValueStore store, ConfigurationScope scope)
        {
            this.scope = scope;
            this.store = store;
        }
        
        public SettingValueInfo this[string key]
        {
            get { return scope.ApplyReplacementTemplates(store[key], key); }
        }

        public IList<SettingValueInfo> GetAll(string key)
        {
            List<SettingValueInfo> returnVal = new List<SettingValueInfo>();
            // Each value from the wrapped store is templated on its own; an empty result from the
            // wrapped store yields an empty list.
            foreach (SettingValueInfo svi in store.GetAll(key))
            {
                returnVal.Add(scope.ApplyReplacementTemplates(svi, key));
            }
            return returnVal;
        }

        public bool MayHaveEntries {get { return store.MayHaveEntries; } }
    }
}
