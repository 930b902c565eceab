/*
 * Registers the experimental configuration settings, whose ids all carry the X_ prefix, in two
 * static tables that the rest of this partial class shares. It also exposes one of those tables to
 * the base class and offers a static check of a raw string value against a setting id. Each
 * definition is built once, and the same instance is stored in both AllSettings and AllAliases
 * under its own id. Every default is supplied as text together with a type name such as "bool",
 * "int" or an enum path. The registrations must run before SettingDefinitions can resolve any of
 * these ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Schema;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;


namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
    {

        /// <summary>
        /// Every block follows the same pattern: build one SettingDefinition, add it to
        /// AllSettings, then add that same object to AllAliases under the same key. Running the
        /// method a second time would add keys that are already present, and the standard
        /// IDictionary Add contract rejects duplicate keys with an exception. The empty
        /// LearningStandardValue array is passed to every definition here.
        /// </summary>
        private static void InitializeExperimentalSettings()
        {
            // Base-level and server-permission, with the default "false", so the special 403
            // response stays off unless a value is configured.
            var use403forExpiredSetting = new SettingDefinition(X_Use403ResponseForExpiredTokensSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "Respond with a 403 HTTP response if supplied tokens have expired.");
            AllSettings.Add(X_Use403ResponseForExpiredTokensSettingId, use403forExpiredSetting);
            // The id is registered as its own alias, so a lookup through SettingDefinitions finds
            // the setting by its canonical id.
            AllAliases.Add(X_Use403ResponseForExpiredTokensSettingId, use403forExpiredSetting);

            // Has the same shape as the 403 setting above: a Base-level bool that defaults to
            // "false".
            var use400forRROnExitedLaunchSetting = new SettingDefinition(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "Respond with a 400 HTTP response when RecordResults is non-exit on already exited launch.");
            AllSettings.Add(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, use400forRROnExitedLaunchSetting);
            AllAliases.Add(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, use400forRROnExitedLaunchSetting);

            // This defaults to "false", so DeleteAllData stays blocked until a value of true is
            // configured for this setting.
            var allowDeleteAllDataSetting = new SettingDefinition(X_AllowDeleteAllDataSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "Debug setting that allows the SystemDataAccess.DeleteAllData() method to function. This setting exists as a safeguard against dangerous curiosity.");
            AllSettings.Add(X_AllowDeleteAllDataSettingId, allowDeleteAllDataSetting);
            AllAliases.Add(X_AllowDeleteAllDataSettingId, allowDeleteAllDataSetting);

            // Unlike the Base-level entries above, this one is declared at Tenant level, so it can
            // differ between tenants.
            var limitPackageInfoInRegistrationResultsSetting = new SettingDefinition(X_LimitPackageInfoInRegistrationResultsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "Experimental setting to speed up registration result API calls will be renamed or replaced in a future version.");
            AllSettings.Add(X_LimitPackageInfoInRegistrationResultsSettingId, limitPackageInfoInRegistrationResultsSetting);
            AllAliases.Add(X_LimitPackageInfoInRegistrationResultsSettingId, limitPackageInfoInRegistrationResultsSetting);

            // The type string names an enum path instead of a primitive, and the default
            // "Registration" is stored as text. It therefore has to parse as a member of that enum
            // wherever the value is converted.
            var mostSpecificConfigurationScopeUsedInDBSetting = new SettingDefinition(X_MostSpecificConfigurationScopeUsedInDBSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "Enum.Configuration.ConfigurationLevel", "", "Registration", null, true, "Most specific level at which the DB should be checked for configuration settings.");
            AllSettings.Add(X_MostSpecificConfigurationScopeUsedInDBSettingId, mostSpecificConfigurationScopeUsedInDBSetting);
            AllAliases.Add(X_MostSpecificConfigurationScopeUsedInDBSettingId, mostSpecificConfigurationScopeUsedInDBSetting);

            // This is a Base-level bool with the default "false", so xAPI data is kept when a
            // registration is deleted unless this is turned on.
            var deleteXAPIDataOnRegistrationDeleteSetting = new SettingDefinition(X_DeleteXAPIDataOnRegistrationDeleteSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "When setting is true, delete all associated xAPI data on registration deletion.");
            AllSettings.Add(X_DeleteXAPIDataOnRegistrationDeleteSettingId, deleteXAPIDataOnRegistrationDeleteSetting);
            AllAliases.Add(X_DeleteXAPIDataOnRegistrationDeleteSettingId, deleteXAPIDataOnRegistrationDeleteSetting);

            // This is declared at Tenant level and defaults to "false", so an id on the
            // /destinations and /dispatches DELETE calls is not required unless a tenant enables
            // it.
            var privateRequireIdForDestinationAndDispatchDeleteSetting = new SettingDefinition(X_RequireIdForDestinationAndDispatchDeleteSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "When setting is true, DELETE calls to the /destinations and /dispatches endpoints will require that the 'id' parameter be included. This is a safeguard against accidentally deleting all dispatch data for a tenant.");
            AllSettings.Add(X_RequireIdForDestinationAndDispatchDeleteSettingId, privateRequireIdForDestinationAndDispatchDeleteSetting);
            AllAliases.Add(X_RequireIdForDestinationAndDispatchDeleteSettingId, privateRequireIdForDestinationAndDispatchDeleteSetting);

            // This is the only "int" setting in the block. Its default "3000" is in milliseconds,
            // so a cached tenant entry lives for 3000 / 1000 = 3 seconds unless this is
            // overridden.
            var tenantCacheLifetimeMsCalcSetting = new SettingDefinition(X_TenantCacheLifetimeMSSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "int", "", "3000", null, true, "Time that tenant entries are cached for, in milliseconds.");
            AllSettings.Add(X_TenantCacheLifetimeMSSettingId, tenantCacheLifetimeMsCalcSetting);
            AllAliases.Add(X_TenantCacheLifetimeMSSettingId, tenantCacheLifetimeMsCalcSetting);

            // This is a Tenant-level bool. When it is true, package properties win for that scope,
            // so configured values for the same settings are shadowed there.
            var packagePropertiesFirstSetting = new SettingDefinition(X_PackagePropertiesFirstSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "If true, package properties are checked first before checking other configuration stores. As package properties have defaults based on the integration, this effectively means the configuration value of these settings will never be checked for the scope where this is 'true'.");
            AllSettings.Add(X_PackagePropertiesFirstSettingId, packagePropertiesFirstSetting);
            AllAliases.Add(X_PackagePropertiesFirstSettingId, packagePropertiesFirstSetting);

            // This is the Tenant-level gate for X_SkipLaunchPage below. Both must be true for the
            // direct player link to be produced.
            var enableSkipLaunchPageSettingSetting = new SettingDefinition(X_EnableSkipLaunchPageSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "When setting is true, the launchLink resource for a registration will honor the X_SkipLaunchPage setting for the course. This setting allows us to keep the normal optimal path for tenants not using that capability.");
            AllSettings.Add(X_EnableSkipLaunchPageSettingId, enableSkipLaunchPageSettingSetting);
            AllAliases.Add(X_EnableSkipLaunchPageSettingId, enableSkipLaunchPageSettingSetting);

            // This is the only setting in this method declared at Registration level, so it can be
            // set per registration. It has no effect unless X_EnableSkipLaunchPage is also true
            // for the tenant.
            var skipLaunchPageSetting = new SettingDefinition(X_SkipLaunchPageSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "When setting is true, the launchLink resource for a registration will create a link directly to the modern player instead of the normal launch page url. For this setting to take effect, you must also set the X_EnableSkipLaunchPage setting to true. Otherwise it is ignored.");
            AllSettings.Add(X_SkipLaunchPageSettingId, skipLaunchPageSetting);
            AllAliases.Add(X_SkipLaunchPageSettingId, skipLaunchPageSetting);

            // This is the only bool in this block that defaults to "true", so checking the token
            // 'sub' key is on unless a value of false is configured.
            var validateApiTokenSubSetting = new SettingDefinition(X_ValidateApiTokenSubSettingId, ConfigurationSettingsLevel.Base, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "true", null, true, "When setting is true, API security tokens will only be considered valid if they have the expected 'sub' key. This prevents a severe token privilege escalation attack, so this should only be set to 'false' temporarily and if absolutely necessary to use old tokens and avoid downtime.");
            AllSettings.Add(X_ValidateApiTokenSubSettingId, validateApiTokenSubSetting);
            AllAliases.Add(X_ValidateApiTokenSubSettingId, validateApiTokenSubSetting);

            // This is declared at System level. With the default "false", the TinCan launch and
            // content tokens are deleted on course launch as usual.
            var preventTinCanTokenDeletionSetting = new SettingDefinition(X_PreventTinCanTokenDeletionSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "Enable this setting to prevent TinCanLaunchToken and TinCanContentToken deletion upon TinCan course launch.");
            AllSettings.Add(X_PreventTinCanTokenDeletionSettingId, preventTinCanTokenDeletionSetting);
            AllAliases.Add(X_PreventTinCanTokenDeletionSettingId, preventTinCanTokenDeletionSetting);

            // This only matters when StoreRuntimeDataAsLob is also enabled. With the default
            // "false", AICC registrations keep their usual storage.
            var storeAicCruntimeDataAsLodSetting = new SettingDefinition(X_StoreAICCRuntimeDataAsLobSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "Enable this setting to have AICC registrations store runtime data using our lob column (if StoreRuntimeDataAsLob is enabled).");
            AllSettings.Add(X_StoreAICCRuntimeDataAsLobSettingId, storeAicCruntimeDataAsLodSetting);
            AllAliases.Add(X_StoreAICCRuntimeDataAsLobSettingId, storeAicCruntimeDataAsLodSetting);

            // This is declared at System level. With the default "false", the header additions
            // appear on the concurrent launch page only for dispatch registrations.
            var useCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSetting = new SettingDefinition(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "Enable this setting to always get the CosmeticInfo header additions on the concurrent launch page. By default, we will only add the header additions on the concurrent launch page for dispatch registrations.");
            AllSettings.Add(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, useCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSetting);
            AllAliases.Add(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, useCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSetting);

            // This entry differs from every other one in the method: it uses
            // ConfigurationSettingPermission.Application instead of Server, and its ninth argument
            // is false instead of true. When it is enabled, xAPI document loads look up both the
            // correct and the incorrect agent ID hash, which makes those queries slower.
            var mitigateBrokenXapiAgentIdsSetting = new SettingDefinition(X_MitigateBrokenXapiAgentIdsSettingId, ConfigurationSettingsLevel.Tenant, ConfigurationSettingPermission.Application, new LearningStandardValue [0], "bool", "", "false", null, false, "Prior to 20.1.35 Engine would sometimes generate the wrong ID hash for xAPI agents. The impact of this was mostly seen in apparently missing or outdated xAPI state documents. If enabled, this setting will look for the wrong ID hash as well as the right one when loading xAPI documents, and attempt to fix such incorrect IDs when found. Enabling this setting will cause these queries to take slightly longer even when no such bad IDs are found, so it should only be used temporarially. Details logged via: TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.DocumentStorage.HashFix");
            AllSettings.Add(X_MitigateBrokenXapiAgentIdsSettingId, mitigateBrokenXapiAgentIdsSetting);
            AllAliases.Add(X_MitigateBrokenXapiAgentIdsSettingId, mitigateBrokenXapiAgentIdsSetting);

            // This applies only when ApiImportResultsPostbackUrl is configured. With the default
            // "false", postbacks are sent for every import type, not only PENS.
            var preventNonPENSImportPostbacksSetting = new SettingDefinition(X_PreventNonPENSImportPostbacksSettingId, ConfigurationSettingsLevel.System, ConfigurationSettingPermission.Server, new LearningStandardValue [0], "bool", "", "false", null, true, "If true, and an ApiImportResultsPostbackUrl is configured, then Engine will only perform the import postbacks for PENS imports.");
            AllSettings.Add(X_PreventNonPENSImportPostbacksSettingId, preventNonPENSImportPostbacksSetting);
            AllAliases.Add(X_PreventNonPENSImportPostbacksSettingId, preventNonPENSImportPostbacksSetting);
        }

        /// <summary>
        /// The base class sees the alias table as its definition source, so any id that is missing
        /// from AllAliases cannot be resolved through this property.
        /// </summary>
        protected override IDictionary<string, SettingDefinition> SettingDefinitions
        {
            // The live static dictionary is returned, not a copy, so callers share the same object
            // that the Initialize methods populate.
            get { return AllAliases; }
        }

        /// <summary>
        /// This checks that stringValue is acceptable for the setting named by id, without storing
        /// anything.
        /// </summary>
        public static void ValidateSetting(string id, string stringValue)
        {
            // The parsed value is discarded. The method's only effect is whatever ParseSetting
            // does when the id is unknown or the value does not fit the setting's declared type.
            ParseSetting(id, stringValue);
        }
    }
}
