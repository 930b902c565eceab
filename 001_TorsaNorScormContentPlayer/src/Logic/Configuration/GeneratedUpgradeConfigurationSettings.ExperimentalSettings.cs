/*
 * Adds experimental, X_-prefixed configuration settings to the generated settings class. It has
 * typed Boolean properties for three of them and a static initializer that builds a
 * SettingDefinition for each of seventeen settings, registering each in the shared AllSettings and
 * AllAliases tables. Each property getter fetches the stored string by setting id through
 * InternalGetSettingById, parses it, and turns any parse failure into a logged
 * ConfigurationSettingException. Each setter serializes the value, passes it through
 * ValidateSetting, and only then writes it to writeableStore. The SettingDefinitions override
 * returns AllAliases, so every definition the initializer registers is reachable through it.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /// <summary>
    /// This class contains upgrade settings that are generated at build time.
    /// </summary>
    public partial class GeneratedUpgradeConfigurationSettings: BaseConfigurationSettings
    {
        #region defaults
        /// <summary>
        /// Reads and writes the setting defined as setting14 in the initializer below, whose
        /// default string is "false". Boolean.Parse accepts "true" or "false" in any letter case
        /// with surrounding whitespace, so a stored "False " still parses; anything else, including
        /// null, lands in the catch.
        /// </summary>
        public virtual Boolean X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage
        {
        	get
        	{
        		// The second argument is true here, matching the ninth constructor argument of
        		// this setting's definition; the X_MitigateBrokenXapiAgentIds getter passes false,
        		// as its definition does.
        		var stringValue = InternalGetSettingById(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, true);
        		try
        		{
        			return Boolean.Parse(stringValue);
        		}
        		catch(Exception e)
        		{
        			// The raw string is logged before the throw so the bad stored value is
        			// visible, and the original exception is kept as the inner exception of the
        			// ConfigurationSettingException.
        			Logger.Error("Could not parse X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPage value: " + stringValue, e);
					throw new ConfigurationSettingException(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, stringValue, "The value is not valid", e);
        		}
        	}
        	set
        	{
        		// Serializing first means validation and storage both see the same string form
        		// that the getter later parses.
        		var stringValue = SerializeObject(value);
        		// Validation runs before Put, so if ValidateSetting throws, the value never
        		// reaches writeableStore.
        		ValidateSetting(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, stringValue);
        		this.writeableStore.Put(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, stringValue);
        	}
        }
		/// <summary>
		/// Same read-parse-throw and serialize-validate-store pattern as the property above, for
		/// the one setting in this file defined at Tenant level with Application permission.
		/// </summary>
		public virtual Boolean X_MitigateBrokenXapiAgentIds
        {
        	get
        	{
        		// The only getter here that passes false as the second argument.
        		var stringValue = InternalGetSettingById(X_MitigateBrokenXapiAgentIdsSettingId, false);
        		try
        		{
        			return Boolean.Parse(stringValue);
        		}
        		catch(Exception e)
        		{
        			Logger.Error("Could not parse X_MitigateBrokenXapiAgentIds value: " + stringValue, e);
					throw new ConfigurationSettingException(X_MitigateBrokenXapiAgentIdsSettingId, stringValue, "The value is not valid", e);
        		}
        	}
        	set
        	{
        		var stringValue = SerializeObject(value);
        		ValidateSetting(X_MitigateBrokenXapiAgentIdsSettingId, stringValue);
        		this.writeableStore.Put(X_MitigateBrokenXapiAgentIdsSettingId, stringValue);
        	}
        }
		/// <summary>
		/// Backs setting16, a System-level bool whose default is "false"; its getter and setter
		/// follow the same pattern as the two properties above.
		/// </summary>
		public virtual Boolean X_PreventNonPENSImportPostbacks
        {
        	get
        	{
        		var stringValue = InternalGetSettingById(X_PreventNonPENSImportPostbacksSettingId, true);
        		try
        		{
        			return Boolean.Parse(stringValue);
        		}
        		catch(Exception e)
        		{
        			Logger.Error("Could not parse X_PreventNonPENSImportPostbacks value: " + stringValue, e);
					throw new ConfigurationSettingException(X_PreventNonPENSImportPostbacksSettingId, stringValue, "The value is not valid", e);
        		}
        	}
        	set
        	{
        		var stringValue = SerializeObject(value);
        		ValidateSetting(X_PreventNonPENSImportPostbacksSettingId, stringValue);
        		this.writeableStore.Put(X_PreventNonPENSImportPostbacksSettingId, stringValue);
        	}
        }
		#endregion // defaults

        /// <summary>
        /// Builds the seventeen experimental SettingDefinitions and registers each under its id in
        /// both AllSettings and AllAliases. Every definition here has an empty
        /// LearningStandardValue array, an empty sixth string and a null eighth argument, and all
        /// but setting15 use Server permission with true as the ninth argument. IDictionary.Add
        /// rejects a key that is already present, so each id can be added to AllAliases only once.
        /// </summary>
        private static void InitializeExperimentalSettings()
        {
        #region setting initializers
        // Each definition gives its value type as a type-name string in the fifth argument and its
        // default as text in the seventh; here a bool setting defaults to "false".
        var setting0 = new SettingDefinition(
				X_Use403ResponseForExpiredTokensSettingId,
				ConfigurationSettingsLevel.Base,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"Respond with a 403 HTTP response if supplied tokens have expired.");
			// Adding the same object under the same id to both tables means a lookup by that id in
			// either one finds the same SettingDefinition instance.
			AllSettings.Add(X_Use403ResponseForExpiredTokensSettingId, setting0);
        AllAliases.Add(X_Use403ResponseForExpiredTokensSettingId, setting0);
		var setting1 = new SettingDefinition(
				X_Use400ResponseForRecordResultsOnExitedLaunchSettingId,
				ConfigurationSettingsLevel.Base,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"Respond with a 400 HTTP response when RecordResults is non-exit on already exited launch.");
			AllSettings.Add(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, setting1);
        AllAliases.Add(X_Use400ResponseForRecordResultsOnExitedLaunchSettingId, setting1);
		var setting2 = new SettingDefinition(
				X_AllowDeleteAllDataSettingId,
				ConfigurationSettingsLevel.Base,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"Debug setting that allows the SystemDataAccess.DeleteAllData() method to function. This setting exists as a safeguard against dangerous curiosity.");
			AllSettings.Add(X_AllowDeleteAllDataSettingId, setting2);
        AllAliases.Add(X_AllowDeleteAllDataSettingId, setting2);
		// Unlike setting0 to setting2, this definition is at Tenant level.
		var setting3 = new SettingDefinition(
				X_LimitPackageInfoInRegistrationResultsSettingId,
				ConfigurationSettingsLevel.Tenant,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"Experimental setting to speed up registration result API calls will be renamed or replaced in a future version.");
			AllSettings.Add(X_LimitPackageInfoInRegistrationResultsSettingId, setting3);
        AllAliases.Add(X_LimitPackageInfoInRegistrationResultsSettingId, setting3);
		// The only definition here whose type string names an enum rather than bool or int; its
		// default "Registration" is given by member name.
		var setting4 = new SettingDefinition(
				X_MostSpecificConfigurationScopeUsedInDBSettingId,
				ConfigurationSettingsLevel.Base,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"Enum.Configuration.ConfigurationLevel",
				"",
				"Registration",
				null,
				true,
				"Most specific level at which the DB should be checked for configuration settings.");
			AllSettings.Add(X_MostSpecificConfigurationScopeUsedInDBSettingId, setting4);
        AllAliases.Add(X_MostSpecificConfigurationScopeUsedInDBSettingId, setting4);
		var setting5 = new SettingDefinition(
				X_DeleteXAPIDataOnRegistrationDeleteSettingId,
				ConfigurationSettingsLevel.Base,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"When setting is true, delete all associated xAPI data on registration deletion.");
			AllSettings.Add(X_DeleteXAPIDataOnRegistrationDeleteSettingId, setting5);
        AllAliases.Add(X_DeleteXAPIDataOnRegistrationDeleteSettingId, setting5);
		var setting6 = new SettingDefinition(
				X_RequireIdForDestinationAndDispatchDeleteSettingId,
				ConfigurationSettingsLevel.Tenant,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"When setting is true, DELETE calls to the /destinations and /dispatches endpoints will require that the 'id' parameter be included. This is a safeguard against accidentally deleting all dispatch data for a tenant.");
			AllSettings.Add(X_RequireIdForDestinationAndDispatchDeleteSettingId, setting6);
        AllAliases.Add(X_RequireIdForDestinationAndDispatchDeleteSettingId, setting6);
		// An int setting measured in milliseconds, so the default "3000" is three seconds.
		var setting7 = new SettingDefinition(
				X_TenantCacheLifetimeMSSettingId,
				ConfigurationSettingsLevel.Base,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"int",
				"",
				"3000",
				null,
				true,
				"Time that tenant entries are cached for, in milliseconds.");
			AllSettings.Add(X_TenantCacheLifetimeMSSettingId, setting7);
        AllAliases.Add(X_TenantCacheLifetimeMSSettingId, setting7);
		var setting8 = new SettingDefinition(
				X_PackagePropertiesFirstSettingId,
				ConfigurationSettingsLevel.Tenant,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"If true, package properties are checked first before checking other configuration stores. As package properties have defaults based on the integration, this effectively means the configuration value of these settings will never be checked for the scope where this is 'true'.");
			AllSettings.Add(X_PackagePropertiesFirstSettingId, setting8);
        AllAliases.Add(X_PackagePropertiesFirstSettingId, setting8);
		var setting9 = new SettingDefinition(
				X_EnableSkipLaunchPageSettingId,
				ConfigurationSettingsLevel.Tenant,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"When setting is true, the launchLink resource for a registration will honor the X_SkipLaunchPage setting for the course. This setting allows us to keep the normal optimal path for tenants not using that capability.");
			AllSettings.Add(X_EnableSkipLaunchPageSettingId, setting9);
        AllAliases.Add(X_EnableSkipLaunchPageSettingId, setting9);
		// Registration level, the most specific level used in this file; per its description it
		// has effect only when X_EnableSkipLaunchPage, the Tenant-level setting9, is also true.
		var setting10 = new SettingDefinition(
				X_SkipLaunchPageSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"When setting is true, the launchLink resource for a registration will create a link directly to the modern player instead of the normal launch page url. For this setting to take effect, you must also set the X_EnableSkipLaunchPage setting to true. Otherwise it is ignored.");
			AllSettings.Add(X_SkipLaunchPageSettingId, setting10);
        AllAliases.Add(X_SkipLaunchPageSettingId, setting10);
		// Default "true", making this the only bool setting in the file that is on unless changed.
		var setting11 = new SettingDefinition(
				X_ValidateApiTokenSubSettingId,
				ConfigurationSettingsLevel.Base,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"true",
				null,
				true,
				"When setting is true, API security tokens will only be considered valid if they have the expected 'sub' key. This prevents a severe token privilege escalation attack, so this should only be set to 'false' temporarily and if absolutely necessary to use old tokens and avoid downtime.");
			AllSettings.Add(X_ValidateApiTokenSubSettingId, setting11);
        AllAliases.Add(X_ValidateApiTokenSubSettingId, setting11);
		// setting12, setting13, setting14 and setting16 are the System-level definitions in this
		// file.
		var setting12 = new SettingDefinition(
				X_PreventTinCanTokenDeletionSettingId,
				ConfigurationSettingsLevel.System,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"Enable this setting to prevent TinCanLaunchToken and TinCanContentToken deletion upon TinCan course launch.");
			AllSettings.Add(X_PreventTinCanTokenDeletionSettingId, setting12);
        AllAliases.Add(X_PreventTinCanTokenDeletionSettingId, setting12);
		var setting13 = new SettingDefinition(
				X_StoreAICCRuntimeDataAsLobSettingId,
				ConfigurationSettingsLevel.System,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"Enable this setting to have AICC registrations store runtime data using our lob column (if StoreRuntimeDataAsLob is enabled).");
			AllSettings.Add(X_StoreAICCRuntimeDataAsLobSettingId, setting13);
        AllAliases.Add(X_StoreAICCRuntimeDataAsLobSettingId, setting13);
		var setting14 = new SettingDefinition(
				X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId,
				ConfigurationSettingsLevel.System,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"Enable this setting to always get the CosmeticInfo header additions on the concurrent launch page. By default, we will only add the header additions on the concurrent launch page for dispatch registrations.");
			AllSettings.Add(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, setting14);
        AllAliases.Add(X_UseCosmeticInfoHeaderAdditionsOnConcurrentLaunchPageSettingId, setting14);
		// The one definition with Application permission and false as its ninth argument; the
		// X_MitigateBrokenXapiAgentIds property passes false to InternalGetSettingById to match.
		var setting15 = new SettingDefinition(
				X_MitigateBrokenXapiAgentIdsSettingId,
				ConfigurationSettingsLevel.Tenant,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				false,
				"Prior to 20.1.35 Engine would sometimes generate the wrong ID hash for xAPI agents. The impact of this was mostly seen in apparently missing or outdated xAPI state documents. If enabled, this setting will look for the wrong ID hash as well as the right one when loading xAPI documents, and attempt to fix such incorrect IDs when found. Enabling this setting will cause these queries to take slightly longer even when no such bad IDs are found, so it should only be used temporarially. Details logged via: TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation.DocumentStorage.HashFix");
			AllSettings.Add(X_MitigateBrokenXapiAgentIdsSettingId, setting15);
        AllAliases.Add(X_MitigateBrokenXapiAgentIdsSettingId, setting15);
		// The last definition, backing the X_PreventNonPENSImportPostbacks property; like
		// setting14 it is System level with Server permission.
		var setting16 = new SettingDefinition(
				X_PreventNonPENSImportPostbacksSettingId,
				ConfigurationSettingsLevel.System,
				ConfigurationSettingPermission.Server,
				new LearningStandardValue[0],
				"bool",
				"",
				"false",
				null,
				true,
				"If true, and an ApiImportResultsPostbackUrl is configured, then Engine will only perform the import postbacks for PENS imports.");
			AllSettings.Add(X_PreventNonPENSImportPostbacksSettingId, setting16);
        AllAliases.Add(X_PreventNonPENSImportPostbacksSettingId, setting16);
        #endregion // setting initializers
        }
        #region aliases and other definitions

        /// <summary>
        /// Returns AllAliases rather than AllSettings; every id registered by the initializer above
        /// is in AllAliases, so all of them are visible through this property.
        /// </summary>
        protected override IDictionary<string, SettingDefinition> SettingDefinitions {
            get { return AllAliases; }
        }

        /// <summary>
        /// The value ParseSetting returns is discarded, so validation consists entirely of whatever
        /// ParseSetting does with the id and string; the setters above call this before writing to
        /// writeableStore.
        /// </summary>
        public static void ValidateSetting(string id, string stringValue)
        {
            ParseSetting(id, stringValue);
        }

        #endregion // aliases and other definitions
    }
}
