/*
 * Represents one configuration level, plus an optional scope id, and what is needed to resolve its
 * settings. The constructor fixes Level, Scope and a ScopeKey string. Equals and GetHashCode rely
 * on that key, so two scopes of the same runtime type with the same level and id behave as the
 * same dictionary key. Subclasses register URL-encoded tokens through AddReplacement, and
 * ApplyReplacementTemplates substitutes them into setting values. ScopeHierarchy flattens this
 * scope and its BaseScopes into one list, starting with itself.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public abstract class ConfigurationScope {
        public String Scope { get; private set; }
        public ConfigurationLevel Level { get; private set; }
        /// <summary>
        /// Collapses ConfigurationLevel into three settings levels: the four package- and
        /// registration-related levels map to Registration, Tenant maps to Tenant, and every other
        /// level, System included, falls to System.
        /// </summary>
        public ConfigurationSettingsLevel SettingsLevel { 
            get {
                switch(Level) {
                    case ConfigurationLevel.SystemLearningStandard:
                    case ConfigurationLevel.Package:
                    case ConfigurationLevel.Registration:
                    case ConfigurationLevel.LearningStandard:
                        return ConfigurationSettingsLevel.Registration;
                    case ConfigurationLevel.Tenant:
                        return ConfigurationSettingsLevel.Tenant;
                    default:
                        return ConfigurationSettingsLevel.System;
                }
            }
        }
        public string ScopeKey { get; protected set; }
        
        private readonly IDictionary<string, string> _replacements = new Dictionary<string, string>();
        
        protected ConfigurationScope(ConfigurationLevel level, string scope) {
            this.Level = level;
            this.Scope = scope;
            this.BaseScopes = new List<ConfigurationScope>();
            // Enum names concatenate as text, so a Package scope with id 12 gets the key "Package
            // : 12", and a null scope id leaves the key ending in " : ".
            ScopeKey = level + " : " + scope;
        }

        /// <summary>
        /// The value is URL-encoded once here, so a registered value "a b" is later substituted as
        /// "a+b"; Dictionary.Add throws if the same token is registered twice.
        /// </summary>
        protected void AddReplacement(string scopeName, string value) {
            this._replacements.Add(scopeName, HttpUtility.UrlEncode(value));
        }

        /// <summary>
        /// Replaces every registered token in the value and returns a new SettingValueInfo that
        /// keeps the original ValueSource and RawValue; a null input returns null.
        /// </summary>
        public SettingValueInfo ApplyReplacementTemplates(SettingValueInfo settingInfo, string settingId)
        {
            if (null != settingInfo)
            {
                string configValue = settingInfo.Value;
                foreach (KeyValuePair<string, string> pair in _replacements)
                {
                    ValidateReplacementToken(pair.Key, configValue, settingId);
                    configValue = configValue.Replace(pair.Key, pair.Value);
                }
                return new SettingValueInfo(configValue, settingInfo.ValueSource, settingInfo.RawValue);
            }
            return null;
        }

        private void ValidateReplacementToken(string replacementToken, string configValue, string settingId)
        {
            // Only the ${TenantId} token is checked, and only while SystemDataAccess reports the
            // system database disabled; a value still containing it then throws, naming the
            // setting id.
            if ("${TenantId}" == replacementToken && SystemDataAccess.Enabled == false)
            {
                if (configValue.Contains(replacementToken))
                {
                    throw new InvalidOperationException(String.Format("{0} is not valid in configuration settings when System database is disabled, but was found in setting {1}", "${TenantId}", settingId));
                }
            }

        }

        public override string ToString() {
            return "ConfigurationScope {" + Level + " : " + Scope + "}";
        }

        /*Internals*/

        virtual public String Source {
            get {
                return "Base";
            }
        }

        protected IList<ConfigurationScope> BaseScopes { get; private set; }

        /// <summary>
        /// Depth-first, pre-order: this scope comes first, then each base scope followed by its own
        /// bases, in BaseScopes order. A scope reachable through two bases appears twice, since
        /// nothing removes duplicates.
        /// </summary>
        virtual public IList<ConfigurationScope> ScopeHierarchy {
            get {
                IList<ConfigurationScope> hierarchy = new List<ConfigurationScope>();
                hierarchy.Add(this);
                foreach (ConfigurationScope scope in BaseScopes) {
                    foreach (ConfigurationScope baseScope in scope.ScopeHierarchy) {
                        hierarchy.Add(baseScope);
                    }
                }
                return hierarchy;
            }
        }

        public IKeyValueStore SupplementalBaseStore { get; protected set; }
        public IKeyValueStore SupplementalStore { get; protected set; }
        /// <summary>
        /// A hack until we get a chance to get rid of the static stuff.  This is
        /// to make sure things don't try to touch the database if we're in
        /// System.Engine.  See the direct use in
        /// TenantConfigurationRetriever.RetrieveUnscopedConfigurationSource and
        /// the indirect use in DatabaseConfigurationSource.
        /// </summary>
        public bool DoNotUseTenantDB { get; set; }

        /// <summary>
        /// Equality needs the exact same runtime type, so instances of different subclasses never
        /// match even when their ScopeKey is equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (null != obj && obj.GetType().Equals(this.GetType())) {
                ConfigurationScope other = (ConfigurationScope)obj;
                return other.ScopeKey.Equals(ScopeKey);
            }
            return false;
        }
        public override int GetHashCode() {
            return ScopeKey.GetHashCode();
        }
    }
}
