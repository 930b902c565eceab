using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// In-memory storage mechanism for configuration
    /// </summary>
    public class MemoryConfigurationStorage : IConfigurationStorage
    {
        private readonly IDictionary<string, IDictionary<string, string>> _scopes = new Dictionary<string, IDictionary<string, string>>();

        private static string GetScopeKey(ConfigurationScope scope)
        {
            var builder = new StringBuilder();
            if (scope as TenantConfigurationScope != null){
                // Tenant scopes are keyed by tenant id, everything else under "system/". Example:
                // tenant 42 at Tenant level gives "tenants/42/Tenant", with "/" and the scope
                // appended when one exists.
                builder.Append("tenants/").Append(((TenantConfigurationScope)scope).TenantId).Append("/");
            } else { 
                builder.Append("system/");
            }
            builder.Append(scope.Level);
            if (scope.Scope != null) {
                builder.Append("/").Append(scope.Scope);
            }
            return builder.ToString();
        }

        private IDictionary<string, string> GetDictionaryForScope(ConfigurationScope scope)
        {
            string scopeKey = GetScopeKey(scope);
            // Every lookup, including reads and deletes, creates an empty dictionary for an unseen
            // scope.
            if ( !_scopes.ContainsKey(scopeKey) ) 
            {
                _scopes.Add(scopeKey, new Dictionary<string,string>());
            }
            return _scopes[scopeKey];
        }

        /// <summary>
        /// Get scoped settings associated with a given scope.
        /// </summary>
        /// <param name="scope">scope instance</param>
        /// <returns>settings</returns>
        public IEnumerableKeyValueStore GetScopedSettings(ConfigurationScope scope)
        {
            var dict = GetDictionaryForScope(scope);
            return new SimpleKeyValueStore(dict, scope.Source);
        }

        /// <summary>
        /// Write a collection of settings for a given scope
        /// </summary>
        /// <param name="scope">scope instance for which to store settings</param>
        /// <param name="settings">collection of settings</param>
        public void WriteSettings(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings)
        {
            var dict = GetDictionaryForScope(scope);
            foreach (var pair in settings)
            {
                // Existing keys are overwritten, so the last value for a duplicate key wins.
                dict[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// Delete a specific setting
        /// </summary>
        /// <param name="scope">scope instance for which to store settings</param>
        /// <param name="settingId">id of the setting to delete</param>
        /// <returns>bool indicating if at least one setting was deleted</returns>
        public bool DeleteSetting(ConfigurationScope scope, string settingId)
        {
            var dict = GetDictionaryForScope(scope);
            // False when the setting was absent.
            return dict.Remove(settingId);
        }

        /// <summary>
        /// Erase all settings this object is storing.
        /// </summary>
        public void Clear()
        {
            _scopes.Clear();
        }
    }
}
