/*
 * Builds settings objects for a configuration scope by stacking key-value stores into one
 * CascadingKeyValueStore. Each level of the scope hierarchy contributes its stored settings and an
 * optional supplemental store. System-level settings come next, unless the scope is itself the
 * system scope, and the base store follows them. Each level's supplemental base store is then
 * appended last, or inserted at the front when X_PackagePropertiesFirst is true. The cascade is
 * wrapped in one TemplateKeyValueStore per hierarchy level and returned as ConfigurationSettings
 * at the scope's settings level. Launch lookups choose a registration first, then a package, then
 * the external configuration.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public static class ConfigurationManager
    {
        public static IUpgradeSettings GetUpgradeSettings()
        {
            // Upgrade settings must be able to write. A base store that does not implement
            // IWriteableKeyValueStore therefore fails here with InvalidOperationException instead
            // of producing a read-only settings object.
            IWriteableKeyValueStore writableBaseStore = __BaseConfigurationManager.BaseSettingsStore as IWriteableKeyValueStore;
            if (writableBaseStore == null)
            {
                throw new InvalidOperationException("Cannot use read-only store for upgrade settings");
            }

            return new UpgradeSettings(writableBaseStore);
        }

        public static ISpecialSettings GetSpecialSettings()
        {
            return __BaseConfigurationManager.ConfigFileSettings;
        }

        public static IBaseSettings GetBaseSettings()
        {
            return __BaseConfigurationManager.BaseSettings;
        }

        public static ISystemSettings GetSystemSettingsAtBaseLevel()
        {
            // The cast assumes the base settings object also implements ISystemSettings; if it
            // does not, the cast throws InvalidCastException.
            return (ISystemSettings)__BaseConfigurationManager.BaseSettings;
        }

        public static ISystemSettings GetSystemSettings()
        {
            return GetScopedSettings(new SystemConfigurationScope());
        }

        public static IRegistrationSettings GetLaunchSettings(ExternalRegistrationId externalReg, ExternalPackageId externalPackage, ExternalConfiguration externalConfig)
        {
            // A registration takes precedence over a package. externalConfig.Settings is used only
            // when both ids are null, and in that case it is returned without any scope hierarchy.
            if (externalReg != null)
            {
                return externalReg.GetSettings(externalConfig);
            }
            else if (externalPackage != null)
            {
                return externalPackage.GetSettings(externalConfig);
            }
            return externalConfig.Settings;
        }

        public static IRegistrationSettings GetLaunchSettings(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            return GetLaunchSettings(externalReg, null, externalConfig);
        }

        public static IRegistrationSettings GetLaunchSettings(ExternalPackageId externalPackage, ExternalConfiguration externalConfig)
        {
            return GetLaunchSettings(null, externalPackage, externalConfig);
        }

        public static IRegistrationSettings GetRegistrationSettings(RegistrationConfigurationScope scope)
        {
            return GetScopedSettings(scope);
        }

        public static IPackageSettings GetPackageSettings(PackageConfigurationScope scope)
        {
            return GetScopedSettings(scope);
        }

        public static IPackageSettings GetPackageSettings(LearningStandardConfigurationScope scope)
        {
            return GetScopedSettings(scope);
        }

        public static ITenantSettings GetTenantSettings(TenantConfigurationScope scope)
        {
            // Climbs the hierarchy, treating element 1 of ScopeHierarchy as the next level up. The
            // loop stops at the tenant level, and the cast throws if a step yields a scope that is
            // not a TenantConfigurationScope.
            while (scope.Level != ConfigurationLevel.Tenant)
            {
                scope = (TenantConfigurationScope)scope.ScopeHierarchy[1];
            }
            return GetScopedSettings(scope);
        }

        public static ConfigurationSettings GetArbitraryScopedSettings(ConfigurationScope scope)
        {
            return GetScopedSettings(scope);
        }

        private static ConfigurationSettings GetScopedSettings(ConfigurationScope primaryScope)
        {
            // The cascade is built first, and the template wrappers are layered over the finished
            // cascade.
            IKeyValueStore hierarchyStore = GetHierarchicalKeyValueStore(primaryScope);
            IKeyValueStore wrappedScopedStore = ApplyTemplateWrappers(hierarchyStore, primaryScope);
            
            return new ConfigurationSettings(wrappedScopedStore, primaryScope.SettingsLevel);
        }

        private static CascadingKeyValueStore GetHierarchicalKeyValueStore(ConfigurationScope primaryScope)
        {
            // The order of AddStore and InsertStore calls below sets the order in which the
            // cascade holds its stores.
            CascadingKeyValueStore scopeHierarchy = new CascadingKeyValueStore();

            foreach (ConfigurationScope scope in primaryScope.ScopeHierarchy)
            {
                IConfigurationStorage storage = SystemDataAccess.Configuration;
                // Scopes flagged DoNotUseTenantDB read their stored settings from the non-caching
                // configuration storage instead.
                if (scope.DoNotUseTenantDB)
                {
                    storage = SystemDataAccess.NoCacheConfiguration;
                }
                scopeHierarchy.AddStore(storage.GetScopedSettings(scope));
                if (scope.SupplementalStore != null)
                {
                    // The supplemental store sits directly after its own level's stored settings,
                    // before the next level.
                    scopeHierarchy.AddStore(scope.SupplementalStore);
                }
            }
            // Skipped for a system scope, because its hierarchy loop has already added the system
            // settings.
            if (!(primaryScope is SystemConfigurationScope))
            {
                scopeHierarchy.AddStore(SystemDataAccess.Configuration.GetScopedSettings(new SystemConfigurationScope()));
            }
            scopeHierarchy.AddStore(__BaseConfigurationManager.BaseSettingsStore);

            // X_PackagePropertiesFirst is looked up in the cascade built so far, so any level or
            // the base store can set it. A missing value, a failed lookup or an unparsable value
            // such as "yes" all leave it false; bool.Parse accepts "True" or "false" in any letter
            // case.
            bool baseFirst = false;
            try
            {
                SettingValueInfo x_PackagePropsFirst = scopeHierarchy["X_PackagePropertiesFirst"];
                if(x_PackagePropsFirst != null)
                {
                    baseFirst = bool.Parse(x_PackagePropsFirst.Value);
                }
            }
            catch
            {
                // treat a fail to retrieve or to parse as not found
            }
            AddSupplementalBaseStores(scopeHierarchy, primaryScope, baseFirst);

            return scopeHierarchy;
        }

        private static void AddSupplementalBaseStores(CascadingKeyValueStore scopeHierarchy, ConfigurationScope primaryScope,
            bool baseFirst)
        {
            // Worked example: with baseFirst true and supplemental base stores A (first level) and
            // B (third level), A is inserted at position 0 and B at position 1. Both then sit
            // ahead of every other store and keep hierarchy order. With baseFirst false, both are
            // appended after the base store.
            int supplementalBasePos = 0;
            foreach (ConfigurationScope scope in primaryScope.ScopeHierarchy)
            {
                if (scope.SupplementalBaseStore != null)
                {
                    if(baseFirst)
                    {
                        scopeHierarchy.InsertStore(scope.SupplementalBaseStore, supplementalBasePos);
                        supplementalBasePos++;
                    }
                    else
                    {
                        scopeHierarchy.AddStore(scope.SupplementalBaseStore);
                    }
                }
            }
        }

        private static IKeyValueStore ApplyTemplateWrappers(IKeyValueStore primaryStore, ConfigurationScope primaryScope)
        {
            IKeyValueStore wrappedScopedStore = primaryStore;
            // Each level wraps the previous wrapper, so the last scope in the hierarchy ends up as
            // the outermost TemplateKeyValueStore.
            foreach (ConfigurationScope scope in primaryScope.ScopeHierarchy)
            {
                wrappedScopedStore = new TemplateKeyValueStore(wrappedScopedStore, scope);
            }
            return wrappedScopedStore;
        }

        public static void CopySettings(ConfigurationScope source, ConfigurationScope target)
        {
            // Reads only the source scope's own stored settings, with no inheritance from other
            // levels. Keys without a generated definition are dropped, and everything kept is
            // written to the target in a single WriteSettings call.
            IEnumerableKeyValueStore oldStore = SystemDataAccess.Configuration.GetScopedSettings(source);
            IList<KeyValuePair<string, string>> toSave = new List<KeyValuePair<string, string>>();
            foreach (string key in oldStore.Keys)
            {
                if (GeneratedConfigurationSettings.GetDefinition(key) != null)
                {
                    toSave.Add(new KeyValuePair<string, string>(key, oldStore[key].Value));
                }
            }
            SystemDataAccess.Configuration.WriteSettings(target, toSave);
        }
    }
}
