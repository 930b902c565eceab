using System;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings {

/// <summary>
/// Web path (absolute or relative) to a CSS file to load during legacy player start up to allow for customization of player appearance.
/// Mapped to Setting: LegacyPlayerCustomizationStylesheetUrl
/// Replaces: APP.LegacyPlayerCustomizationStylesheetUrl
/// </summary>
public virtual string LegacyPlayerCustomizationStylesheetUrl {
      get {
            // The second argument is true for every setting in this class. The value comes back as
            // raw stored text and is returned without conversion for plain string settings.
            string settingValue = InternalGetSettingById(LegacyPlayerCustomizationStylesheetUrlSettingId, true);
            try {
                  return settingValue;
            } catch (Exception e) {
                  Logger.Error("Could not parse LegacyPlayerCustomizationStylesheetUrl value: " + settingValue, e);
                  throw new ConfigurationSettingException(LegacyPlayerCustomizationStylesheetUrlSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            // The setter serializes first, then validates the serialized text against the
            // setting's definition, and only then writes it. If ValidateSetting throws, Put is
            // never reached, so a rejected value never lands in the writeable store.
            var paramString = SerializeObject(value);
            ValidateSetting(LegacyPlayerCustomizationStylesheetUrlSettingId, paramString);
            writeableStore.Put(LegacyPlayerCustomizationStylesheetUrlSettingId,paramString);
      }
}

/// <summary>
/// Web path (absolute or relative) to a JavaScript file to load during modern player start up to allow for customization of player execution.
/// Mapped to Setting: ModernPlayerCustomizationScriptUrl
/// Replaces: APP.ModernPlayerCustomizationScriptUrl
/// </summary>
public virtual string ModernPlayerCustomizationScriptUrl {
      get {
            string settingValue = InternalGetSettingById(ModernPlayerCustomizationScriptUrlSettingId, true);
            try {
                  return settingValue;
            } catch (Exception e) {
                  Logger.Error("Could not parse ModernPlayerCustomizationScriptUrl value: " + settingValue, e);
                  throw new ConfigurationSettingException(ModernPlayerCustomizationScriptUrlSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(ModernPlayerCustomizationScriptUrlSettingId, paramString);
            writeableStore.Put(ModernPlayerCustomizationScriptUrlSettingId,paramString);
      }
}

/// <summary>
/// Web path (absolute or relative) to a CSS file to load during modern player start up to allow for customization of player appearance.
/// Mapped to Setting: ModernPlayerCustomizationStylesheetUrl
/// Replaces: APP.ModernPlayerCustomizationStylesheetUrl
/// </summary>
public virtual string ModernPlayerCustomizationStylesheetUrl {
      get {
            string settingValue = InternalGetSettingById(ModernPlayerCustomizationStylesheetUrlSettingId, true);
            try {
                  return settingValue;
            } catch (Exception e) {
                  Logger.Error("Could not parse ModernPlayerCustomizationStylesheetUrl value: " + settingValue, e);
                  throw new ConfigurationSettingException(ModernPlayerCustomizationStylesheetUrlSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(ModernPlayerCustomizationStylesheetUrlSettingId, paramString);
            writeableStore.Put(ModernPlayerCustomizationStylesheetUrlSettingId,paramString);
      }
}

/// <summary>
/// Web path to an image file to show as customization of player appearance.
/// Mapped to Setting: ModernPlayerCustomizationLogo
/// Replaces: APP.ModernPlayerCustomizationLogo
/// </summary>
public virtual string ModernPlayerCustomizationLogo {
      get {
            string settingValue = InternalGetSettingById(ModernPlayerCustomizationLogoSettingId, true);
            try {
                  return settingValue;
            } catch (Exception e) {
                  Logger.Error("Could not parse ModernPlayerCustomizationLogo value: " + settingValue, e);
                  throw new ConfigurationSettingException(ModernPlayerCustomizationLogoSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(ModernPlayerCustomizationLogoSettingId, paramString);
            writeableStore.Put(ModernPlayerCustomizationLogoSettingId,paramString);
      }
}

/// <summary>
/// Web path (absolute or relative) that should be linked to as the privacy policy document.
/// Mapped to Setting: PrivacyPolicyUrl
/// Replaces: APP.PrivacyPolicyUrl
/// </summary>
public virtual string PrivacyPolicyUrl {
      get {
            string settingValue = InternalGetSettingById(PrivacyPolicyUrlSettingId, true);
            try {
                  return settingValue;
            } catch (Exception e) {
                  Logger.Error("Could not parse PrivacyPolicyUrl value: " + settingValue, e);
                  throw new ConfigurationSettingException(PrivacyPolicyUrlSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PrivacyPolicyUrlSettingId, paramString);
            writeableStore.Put(PrivacyPolicyUrlSettingId,paramString);
      }
}

/// <summary>
/// Whether to load the intermediate page in the content frame at launch before the loader takes over. Turning this off leads to a small performance optimization, but at the risk of the user not seeing a loading message particularly in multi SCO/AU courses with no automatic first SCO/AU load.
/// Mapped to Setting: IntermediatePageLoadAtStart
/// Replaces: APP.IntermediatePageLoadAtStart
/// </summary>
public virtual bool IntermediatePageLoadAtStart {
      get {
            string settingValue = InternalGetSettingById(IntermediatePageLoadAtStartSettingId, true);
            try {
                  // Boolean.Parse accepts only "true" or "false", in any letter case and with
                  // surrounding white space. Any other text, including the empty string, throws
                  // FormatException, and null throws ArgumentNullException. Both are logged with
                  // the raw value and rethrown as ConfigurationSettingException.
                  return Boolean.Parse(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse IntermediatePageLoadAtStart value: " + settingValue, e);
                  throw new ConfigurationSettingException(IntermediatePageLoadAtStartSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(IntermediatePageLoadAtStartSettingId, paramString);
            writeableStore.Put(IntermediatePageLoadAtStartSettingId,paramString);
      }
}

/// <summary>
/// This method registers the deliver page and customization settings. Each definition is added to
/// AllSettings and then to AllAliases under its own id, so lookups by id and by alias both resolve
/// to the same object. Add on a keyed collection refuses a duplicate key, so this must run only
/// once per process.
/// </summary>
private static void InitializeDeliverCustomizationSettings () {
	// The empty default means no remote deliver page is set until one is configured. The
	// description requires an absolute URL for LTI 1.3.
	var regisRemoteDeliverPageUrl = new SettingDefinition (GeneratedUpgradeConfigurationSettings.RemoteDeliverPageUrlSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"string", "", "",
		null,false, "Web path (absolute or relative) location of the deliver HTML and player static files. Must be set to an absolute URL for LTI 1.3 platform support.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.RemoteDeliverPageUrlSettingId, regisRemoteDeliverPageUrl);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.RemoteDeliverPageUrlSettingId, regisRemoteDeliverPageUrl);

	// The delimitedString type means the stored text is split into entries. Each entry pairs a key
	// with a URL using '|', as in 'key1|url1, key2|url2'. A launch whose remoteUrlKey matches a
	// key uses that URL instead of RemoteDeliverPageUrl.
	var regisRemoteDeliverPageUrlMap = new SettingDefinition (GeneratedUpgradeConfigurationSettings.RemoteDeliverPageUrlMapSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"delimitedString", "", "",
		null,false, "Mapping of keys to urls formatted as 'key1|url1, key2|url2'. When a remoteUrlKey in additionalValues matches a key in this list, the URL specified in this list will be used instead of RemoteDeliverPageUrl for that launch.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.RemoteDeliverPageUrlMapSettingId, regisRemoteDeliverPageUrlMap);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.RemoteDeliverPageUrlMapSettingId, regisRemoteDeliverPageUrlMap);

	// The legacy script URL is registered here, but this class shows no typed property for it. Its
	// value is reached through the registry by id.
	var regisLegacyPlayerCustomizationScriptUrl = new SettingDefinition (GeneratedUpgradeConfigurationSettings.LegacyPlayerCustomizationScriptUrlSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"string", "", "",
		null,false, "Web path (absolute or relative) to a JavaScript file to load during legacy player start up to allow for customization of player execution.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.LegacyPlayerCustomizationScriptUrlSettingId, regisLegacyPlayerCustomizationScriptUrl);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.LegacyPlayerCustomizationScriptUrlSettingId, regisLegacyPlayerCustomizationScriptUrl);

	var regisLegacyPlayerCustomizationStylesheetUrl = new SettingDefinition (GeneratedUpgradeConfigurationSettings.LegacyPlayerCustomizationStylesheetUrlSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"string", "", "",
		null,false, "Web path (absolute or relative) to a CSS file to load during legacy player start up to allow for customization of player appearance.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.LegacyPlayerCustomizationStylesheetUrlSettingId, regisLegacyPlayerCustomizationStylesheetUrl);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.LegacyPlayerCustomizationStylesheetUrlSettingId, regisLegacyPlayerCustomizationStylesheetUrl);

	var regisModernPlayerCustomizationScriptUrl = new SettingDefinition (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationScriptUrlSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"string", "", "",
		null,false, "Web path (absolute or relative) to a JavaScript file to load during modern player start up to allow for customization of player execution.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationScriptUrlSettingId, regisModernPlayerCustomizationScriptUrl);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationScriptUrlSettingId, regisModernPlayerCustomizationScriptUrl);

	var regisModernPlayerCustomizationStylesheetUrl = new SettingDefinition (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationStylesheetUrlSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"string", "", "",
		null,false, "Web path (absolute or relative) to a CSS file to load during modern player start up to allow for customization of player appearance.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationStylesheetUrlSettingId, regisModernPlayerCustomizationStylesheetUrl);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationStylesheetUrlSettingId, regisModernPlayerCustomizationStylesheetUrl);

	var regisModernPlayerCustomizationLogo = new SettingDefinition (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationLogoSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"string", "", "",
		null,false, "Web path to an image file to show as customization of player appearance.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationLogoSettingId, regisModernPlayerCustomizationLogo);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.ModernPlayerCustomizationLogoSettingId, regisModernPlayerCustomizationLogo);

	var regisPrivacyPolicyUrl = new SettingDefinition (GeneratedUpgradeConfigurationSettings.PrivacyPolicyUrlSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"string", "", "",
		null,false, "Web path (absolute or relative) that should be linked to as the privacy policy document.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.PrivacyPolicyUrlSettingId, regisPrivacyPolicyUrl);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.PrivacyPolicyUrlSettingId, regisPrivacyPolicyUrl);

	// The default is the text "true", the form Boolean.Parse in the getter accepts. An unset
	// registration therefore still shows the intermediate page.
	var regisIntermediatePageLoadAtStart = new SettingDefinition (GeneratedUpgradeConfigurationSettings.IntermediatePageLoadAtStartSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"bool", "", "true",
		null,false, "Whether to load the intermediate page in the content frame at launch before the loader takes over. Turning this off leads to a small performance optimization, but at the risk of the user not seeing a loading message particularly in multi SCO/AU courses with no automatic first SCO/AU load.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.IntermediatePageLoadAtStartSettingId, regisIntermediatePageLoadAtStart);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.IntermediatePageLoadAtStartSettingId, regisIntermediatePageLoadAtStart);

}

/// <summary>
/// Comma separated list of origin trial tokens that you wish to use with Cyririo Engine player.
/// Mapped to Setting: OriginTrialTokens
/// Replaces: APP.OriginTrialTokens
/// </summary>
public virtual string[] OriginTrialTokens {
      get {
            string settingValue = InternalGetSettingById(OriginTrialTokensSettingId, true);
            try {
                  // The stored text is split into an array here. A parse failure is logged with
                  // the raw stored text before being wrapped, so the log shows exactly what was in
                  // the store.
                  return ParseDelimitedString(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse OriginTrialTokens value: " + settingValue, e);
                  throw new ConfigurationSettingException(OriginTrialTokensSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            // Array settings must be written with SerializeAsDelimitedString so that
            // ParseDelimitedString in the getter can split them back into the same elements.
            // Writing them with SerializeObject would break that round trip.
            var paramString = SerializeAsDelimitedString(value);
            ValidateSetting(OriginTrialTokensSettingId, paramString);
            writeableStore.Put(OriginTrialTokensSettingId,paramString);
      }
}

/// <summary>
/// If set to 'false', the player will not exit and redirect on SCORM 'exit' or 'suspend all' requests. If the content window is closed, the player will behave more like a multi-sco course, and the learner can relaunch the sco from the navigation pane.
/// Mapped to Setting: ExitPlayerOnSingleScoClose
/// Replaces: APP.ExitPlayerOnSingleScoClose
/// </summary>
public virtual bool ExitPlayerOnSingleScoClose {
      // Read at launch time; the default "true" from registration keeps exit and redirect on SCORM
      // exit or suspend-all requests.
      get {
            string settingValue = InternalGetSettingById(ExitPlayerOnSingleScoCloseSettingId, true);
            try {
                  return Boolean.Parse(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse ExitPlayerOnSingleScoClose value: " + settingValue, e);
                  throw new ConfigurationSettingException(ExitPlayerOnSingleScoCloseSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(ExitPlayerOnSingleScoCloseSettingId, paramString);
            writeableStore.Put(ExitPlayerOnSingleScoCloseSettingId,paramString);
      }
}

/// <summary>
/// Specifies whether the package is available to take offline
/// Mapped to Setting: PlayerIsAvailableOffline
/// Replaces: APP.PlayerIsAvailableOffline
/// </summary>
public virtual YesNoValue PlayerIsAvailableOffline {
      get {
            string settingValue = InternalGetSettingById(PlayerIsAvailableOfflineSettingId, true);
            try {
                  // ParseEnum maps the stored text to a YesNoValue member. Text that names no
                  // member ends in ConfigurationSettingException, which carries this setting's id
                  // and the offending value.
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerIsAvailableOffline value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerIsAvailableOfflineSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerIsAvailableOfflineSettingId, paramString);
            writeableStore.Put(PlayerIsAvailableOfflineSettingId,paramString);
      }
}

/// <summary>
/// Optional URL the application should redirect to when the learner refreshes the deliver page, which otherwise may result in a the content being re-launched.
/// This can happen when the user deliberately refreshes the page, or uses the back button (except in IE where the back button just shows the existing page from cache and does not reload from the server, or re-run scripts)
/// Re-launch is a problem if the content was not suspended, as a new attempt will be generated which will not have all the details from the prior attempt (the prior attempt will still be shown in history).  So even though the user may have completed the initial attempt, they may appear to be incomplete.
/// This is an unusual problem, and frequently re-launching after a refresh is the best choice, so for now we only recommend assinging a value to this property if you have run into the problem described above.  The redirect page should minimally make it clear to the user how to get back into the content.
/// Mapped to Setting: RedirectOnRefreshUrl
/// Replaces: APP.RedirectOnRefreshUrl
/// </summary>
public virtual string RedirectOnRefreshUrl {
      // An empty stored value means no redirect. Whether the empty string passes ParseWebPath
      // decides if an unset setting reads without error.
      get {
            string settingValue = InternalGetSettingById(RedirectOnRefreshUrlSettingId, true);
            try {
                  // ParseWebPath checks the stored text as a web path. This is why this string
                  // setting, unlike the customization URLs above, can fail on read.
                  return ParseWebPath(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse RedirectOnRefreshUrl value: " + settingValue, e);
                  throw new ConfigurationSettingException(RedirectOnRefreshUrlSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(RedirectOnRefreshUrlSettingId, paramString);
            writeableStore.Put(RedirectOnRefreshUrlSettingId,paramString);
      }
}

/// <summary>
/// When using any 'New Window' variant for PlayerLaunchType, if this setting is enabled, automatically returns the launch page to the LMS when the player window closes. This setting has no effect if the player launch type is frameset.
/// Mapped to Setting: RedirectLaunchPageOnExit
/// Replaces: APP.RedirectLaunchPageOnExit
/// </summary>
public virtual bool RedirectLaunchPageOnExit {
      get {
            string settingValue = InternalGetSettingById(RedirectLaunchPageOnExitSettingId, true);
            try {
                  return Boolean.Parse(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse RedirectLaunchPageOnExit value: " + settingValue, e);
                  throw new ConfigurationSettingException(RedirectLaunchPageOnExitSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(RedirectLaunchPageOnExitSettingId, paramString);
            writeableStore.Put(RedirectLaunchPageOnExitSettingId,paramString);
      }
}

/// <summary>
/// Specifies parameter names that, when appended to the launch url, will be forwarded to all content activity pages.
/// Mapped to Setting: SupplementalQueryStringParametersForAllActivities
/// Replaces: APP.SupplementalQueryStringParametersForAllActivities
/// </summary>
public virtual string[] SupplementalQueryStringParametersForAllActivities {
      get {
            string settingValue = InternalGetSettingById(SupplementalQueryStringParametersForAllActivitiesSettingId, true);
            try {
                  return ParseDelimitedString(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse SupplementalQueryStringParametersForAllActivities value: " + settingValue, e);
                  throw new ConfigurationSettingException(SupplementalQueryStringParametersForAllActivitiesSettingId, settingValue, "The value is not valid", e);
            }
      }
      // An empty array is serialized through the same delimited form. Validation then checks it
      // against the delimitedString definition before the write.
      set {
            var paramString = SerializeAsDelimitedString(value);
            ValidateSetting(SupplementalQueryStringParametersForAllActivitiesSettingId, paramString);
            writeableStore.Put(SupplementalQueryStringParametersForAllActivitiesSettingId,paramString);
      }
}

/// <summary>
/// Allows the Packackage Reportage Heuristics tab to be made visible in the Package Properties view. Requires certain database columns be present.
/// Also mapped by alias to Setting: IsReportageHeuristicsTabVisible
/// Replaces: APP.HeuristicPackagePropertiesEnabled
/// </summary>
public virtual bool HeuristicPackagePropertiesEnabled {
      // HeuristicPackagePropertiesEnabled reads by its own id. A value stored under the old alias
      // reaches it only through the AllAliases entry set during registration.
      get {
            string settingValue = InternalGetSettingById(HeuristicPackagePropertiesEnabledSettingId, true);
            try {
                  return Boolean.Parse(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse HeuristicPackagePropertiesEnabled value: " + settingValue, e);
                  throw new ConfigurationSettingException(HeuristicPackagePropertiesEnabledSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(HeuristicPackagePropertiesEnabledSettingId, paramString);
            writeableStore.Put(HeuristicPackagePropertiesEnabledSettingId,paramString);
      }
}

/// <summary>
/// If this setting is enabled, the payloads for the RecordResults requests will be compressed using the LZString library. This configuration can be used along with UseDeltaRecordResultsPayload to greatly reduce the size of the RecordResults payload.
/// Mapped to Setting: CompressRecordResultsPayload
/// Replaces: APP.CompressRecordResultsPayload
/// </summary>
public virtual bool CompressRecordResultsPayload {
      get {
            string settingValue = InternalGetSettingById(CompressRecordResultsPayloadSettingId, true);
            try {
                  return Boolean.Parse(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse CompressRecordResultsPayload value: " + settingValue, e);
                  throw new ConfigurationSettingException(CompressRecordResultsPayloadSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(CompressRecordResultsPayloadSettingId, paramString);
            writeableStore.Put(CompressRecordResultsPayloadSettingId,paramString);
      }
}

/// <summary>
/// If this setting is enabled, the payloads for RecordResults requests will be trimmed to only include data that has been updated since the previous successful RecordResults request. This configuration can be used along with CompressRecordResultsPayload to greatly reduce the size of the RecordResults payload.
/// Mapped to Setting: UseDeltaRecordResultsPayload
/// Replaces: APP.UseDeltaRecordResultsPayload
/// </summary>
public virtual bool UseDeltaRecordResultsPayload {
      get {
            string settingValue = InternalGetSettingById(UseDeltaRecordResultsPayloadSettingId, true);
            try {
                  return Boolean.Parse(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse UseDeltaRecordResultsPayload value: " + settingValue, e);
                  throw new ConfigurationSettingException(UseDeltaRecordResultsPayloadSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(UseDeltaRecordResultsPayloadSettingId, paramString);
            writeableStore.Put(UseDeltaRecordResultsPayloadSettingId,paramString);
      }
}

/// <summary>
/// Trigger rollup when terminate() is called. This is a mitigation for failing final postbacks.
/// Mapped to Setting: X_RollupOnTerminate
/// Replaces: APP.X_RollupOnTerminate
/// </summary>
public virtual bool X_RollupOnTerminate {
      // The X_ prefix marks this as a flag name kept exactly as registered. The default is false,
      // so rollup on terminate happens only when it is set.
      get {
            string settingValue = InternalGetSettingById(X_RollupOnTerminateSettingId, true);
            try {
                  return Boolean.Parse(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse X_RollupOnTerminate value: " + settingValue, e);
                  throw new ConfigurationSettingException(X_RollupOnTerminateSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(X_RollupOnTerminateSettingId, paramString);
            writeableStore.Put(X_RollupOnTerminateSettingId,paramString);
      }
}

/// <summary>
/// The maximum number of bytes to accept in a RecordResults request before returning an error. The default is 5 megabytes.
/// Mapped to Setting: RecordResultsMaxPayloadSizeInBytes
/// Replaces: APP.RecordResultsMaxPayloadSizeInBytes
/// </summary>
public virtual int RecordResultsMaxPayloadSizeInBytes {
      get {
            string settingValue = InternalGetSettingById(RecordResultsMaxPayloadSizeInBytesSettingId, true);
            try {
                  // ParseNonNegativeInteger rejects negative and non-numeric text. Any such
                  // failure is logged and rethrown as ConfigurationSettingException, so callers
                  // never receive a negative limit.
                  return ParseNonNegativeInteger(settingValue);
            } catch (Exception e) {
                  Logger.Error("Could not parse RecordResultsMaxPayloadSizeInBytes value: " + settingValue, e);
                  throw new ConfigurationSettingException(RecordResultsMaxPayloadSizeInBytesSettingId, settingValue, "The value is not valid", e);
            }
      }
      // The int is serialized to text before validation. The nonNegativeInt check on that text is
      // what rejects a negative value on write, mirroring the read-side parse.
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(RecordResultsMaxPayloadSizeInBytesSettingId, paramString);
            writeableStore.Put(RecordResultsMaxPayloadSizeInBytesSettingId,paramString);
      }
}

/// <summary>
/// This method registers the player behaviour settings, with the same once-only rule as the
/// customization initializer. The constructor arguments are, in order: id, level, permission,
/// applicable standards, type name, alias, default text, then further options and the description.
/// </summary>
private static void InitializePlayerSettings () {
	// Tokens are stored as one delimited string. The empty default parses to an empty list rather
	// than one blank token only if ParseDelimitedString treats empty text that way, so keep the
	// default and that parser consistent.
	var regisOriginTrialTokens = new SettingDefinition (GeneratedUpgradeConfigurationSettings.OriginTrialTokensSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"delimitedString", "", "",
		null,false, "Comma separated list of origin trial tokens that you wish to use with Cyririo Engine player.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.OriginTrialTokensSettingId, regisOriginTrialTokens);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.OriginTrialTokensSettingId, regisOriginTrialTokens);

	// The standards list restricts this definition to the three SCORM 2004 editions, unlike the
	// empty lists used by most settings in this method.
	var regisExitPlayerOnSingleScoClose = new SettingDefinition (GeneratedUpgradeConfigurationSettings.ExitPlayerOnSingleScoCloseSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {
			LearningStandardValue.SCORM_2004_2ND_EDITION,
			LearningStandardValue.SCORM_2004_3RD_EDITION,
			LearningStandardValue.SCORM_2004_4TH_EDITION},
		"bool", "", "true",
		null,false, "If set to 'false', the player will not exit and redirect on SCORM 'exit' or 'suspend all' requests. If the content window is closed, the player will behave more like a multi-sco course, and the learner can relaunch the sco from the navigation pane.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.ExitPlayerOnSingleScoCloseSettingId, regisExitPlayerOnSingleScoClose);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.ExitPlayerOnSingleScoCloseSettingId, regisExitPlayerOnSingleScoClose);

	// The default UNDEFINED is a third YesNoValue state, distinct from yes and no. It must stay a
	// member name that ParseEnum can read back.
	var regisPlayerIsAvailableOffline = new SettingDefinition (GeneratedUpgradeConfigurationSettings.PlayerIsAvailableOfflineSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {
			LearningStandardValue.SCORM_11,
			LearningStandardValue.SCORM_12,
			LearningStandardValue.SCORM_2004_2ND_EDITION,
			LearningStandardValue.SCORM_2004_3RD_EDITION,
			LearningStandardValue.SCORM_2004_4TH_EDITION},
		"Enum.YesNoValue", "", "UNDEFINED",
		null,false, "Specifies whether the package is available to take offline");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.PlayerIsAvailableOfflineSettingId, regisPlayerIsAvailableOffline);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.PlayerIsAvailableOfflineSettingId, regisPlayerIsAvailableOffline);

	// The webPath type gives this setting the ParseWebPath check on read. The empty default leaves
	// refresh redirects off.
	var regisRedirectOnRefreshUrl = new SettingDefinition (GeneratedUpgradeConfigurationSettings.RedirectOnRefreshUrlSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"webPath", "", "",
		null,false, "Optional URL the application should redirect to when the learner refreshes the deliver page, which otherwise may result in a the content being re-launched. This can happen when the user deliberately refreshes the page, or uses the back button (except in IE where the back button just shows the existing page from cache and does not reload from the server, or re-run scripts)\r\nRe-launch is a problem if the content was not suspended, as a new attempt will be generated which will not have all the details from the prior attempt (the prior attempt will still be shown in history).  So even though the user may have completed the initial attempt, they may appear to be incomplete.\r\nThis is an unusual problem, and frequently re-launching after a refresh is the best choice, so for now we only recommend assinging a value to this property if you have run into the problem described above.  The redirect page should minimally make it clear to the user how to get back into the content.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.RedirectOnRefreshUrlSettingId, regisRedirectOnRefreshUrl);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.RedirectOnRefreshUrlSettingId, regisRedirectOnRefreshUrl);

	// The default is false, so the launch page is not returned to the LMS unless this is enabled.
	// It only matters for new-window launch types.
	var regisRedirectLaunchPageOnExit = new SettingDefinition (GeneratedUpgradeConfigurationSettings.RedirectLaunchPageOnExitSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"bool", "", "false",
		null,false, "When using any 'New Window' variant for PlayerLaunchType, if this setting is enabled, automatically returns the launch page to the LMS when the player window closes. This setting has no effect if the player launch type is frameset.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.RedirectLaunchPageOnExitSettingId, regisRedirectLaunchPageOnExit);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.RedirectLaunchPageOnExitSettingId, regisRedirectLaunchPageOnExit);

	// Only the parameter names are stored here. The values come from the launch URL at run time.
	var regisSupplementalQueryStringParametersForAllActivities = new SettingDefinition (GeneratedUpgradeConfigurationSettings.SupplementalQueryStringParametersForAllActivitiesSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"delimitedString", "", "",
		null,false, "Specifies parameter names that, when appended to the launch url, will be forwarded to all content activity pages.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.SupplementalQueryStringParametersForAllActivitiesSettingId, regisSupplementalQueryStringParametersForAllActivities);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.SupplementalQueryStringParametersForAllActivitiesSettingId, regisSupplementalQueryStringParametersForAllActivities);

	// This is the only definition here registered at ConfigurationSettingsLevel.Base instead of
	// Registration. It is also the only one that names an alias, and it lists AICC along with the
	// SCORM standards.
	var baseHeuristicPackagePropertiesEnabled = new SettingDefinition (GeneratedUpgradeConfigurationSettings.HeuristicPackagePropertiesEnabledSettingId,
		ConfigurationSettingsLevel.Base,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {
			LearningStandardValue.SCORM_11,
			LearningStandardValue.SCORM_12,
			LearningStandardValue.SCORM_2004_2ND_EDITION,
			LearningStandardValue.SCORM_2004_3RD_EDITION,
			LearningStandardValue.SCORM_2004_4TH_EDITION,
			LearningStandardValue.AICC},
		"bool", "IsReportageHeuristicsTabVisible", "false",
		null,true, "Allows the Packackage Reportage Heuristics tab to be made visible in the Package Properties view. Requires certain database columns be present.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.HeuristicPackagePropertiesEnabledSettingId, baseHeuristicPackagePropertiesEnabled);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.HeuristicPackagePropertiesEnabledSettingId, baseHeuristicPackagePropertiesEnabled);
	// The old name is bound with the indexer, not Add, so the alias always points at this
	// definition even when that key is already in AllAliases. A stored value under
	// IsReportageHeuristicsTabVisible therefore reads through HeuristicPackagePropertiesEnabled.
	// This agrees with the alias name passed to the definition above; keep the two in step when
	// renaming.
	AllAliases["IsReportageHeuristicsTabVisible"] = baseHeuristicPackagePropertiesEnabled;

	// Compression and the delta payload are independent flags, and both default to false. Either
	// can be turned on alone, or both together for the smallest payload.
	var regisCompressRecordResultsPayload = new SettingDefinition (GeneratedUpgradeConfigurationSettings.CompressRecordResultsPayloadSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"bool", "", "false",
		null,false, "If this setting is enabled, the payloads for the RecordResults requests will be compressed using the LZString library. This configuration can be used along with UseDeltaRecordResultsPayload to greatly reduce the size of the RecordResults payload.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.CompressRecordResultsPayloadSettingId, regisCompressRecordResultsPayload);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.CompressRecordResultsPayloadSettingId, regisCompressRecordResultsPayload);

	var regisUseDeltaRecordResultsPayload = new SettingDefinition (GeneratedUpgradeConfigurationSettings.UseDeltaRecordResultsPayloadSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"bool", "", "false",
		null,false, "If this setting is enabled, the payloads for RecordResults requests will be trimmed to only include data that has been updated since the previous successful RecordResults request. This configuration can be used along with CompressRecordResultsPayload to greatly reduce the size of the RecordResults payload.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.UseDeltaRecordResultsPayloadSettingId, regisUseDeltaRecordResultsPayload);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.UseDeltaRecordResultsPayloadSettingId, regisUseDeltaRecordResultsPayload);

	// Like the heuristics setting, this definition passes true in the argument just before the
	// description, unlike the other definitions.
	var regisX_RollupOnTerminate = new SettingDefinition (GeneratedUpgradeConfigurationSettings.X_RollupOnTerminateSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"bool", "", "false",
		null,true, "Trigger rollup when terminate() is called. This is a mitigation for failing final postbacks.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.X_RollupOnTerminateSettingId, regisX_RollupOnTerminate);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.X_RollupOnTerminateSettingId, regisX_RollupOnTerminate);

	// The default of 5242880 is 5 × 1024 × 1024, the 5 megabytes the description names. The type
	// is nonNegativeInt, so 0 passes, while a negative value fails ParseNonNegativeInteger in the
	// getter.
	var regisRecordResultsMaxPayloadSizeInBytes = new SettingDefinition (GeneratedUpgradeConfigurationSettings.RecordResultsMaxPayloadSizeInBytesSettingId,
		ConfigurationSettingsLevel.Registration,
		ConfigurationSettingPermission.Application,
		new LearningStandardValue[] {},
		"nonNegativeInt", "", "5242880",
		null,false, "The maximum number of bytes to accept in a RecordResults request before returning an error. The default is 5 megabytes.");
	AllSettings.Add (GeneratedUpgradeConfigurationSettings.RecordResultsMaxPayloadSizeInBytesSettingId, regisRecordResultsMaxPayloadSizeInBytes);
	AllAliases.Add (GeneratedUpgradeConfigurationSettings.RecordResultsMaxPayloadSizeInBytesSettingId, regisRecordResultsMaxPayloadSizeInBytes);

}

/// <summary>
/// Mapped to Setting: PlayerShowFinishButton
/// Replaces: APP.PlayerShowFinishButton
/// </summary>
public virtual YesNoValue PlayerShowFinishButton {
      get {
            string settingValue = InternalGetSettingById(PlayerShowFinishButtonSettingId, true);
            try {
                  // All the navigation-control settings below share this YesNoValue pattern. A
                  // stored name that does not match an enum member fails on read, not on the first
                  // use of the control.
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerShowFinishButton value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerShowFinishButtonSettingId, settingValue, "The value is not valid", e);
            }
      }
      // Serializing the enum produces its member name. That is the text ParseEnum expects back in
      // the getter.
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerShowFinishButtonSettingId, paramString);
            writeableStore.Put(PlayerShowFinishButtonSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerShowCloseItem
/// Replaces: APP.PlayerShowCloseItem
/// </summary>
public virtual YesNoValue PlayerShowCloseItem {
      get {
            string settingValue = InternalGetSettingById(PlayerShowCloseItemSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerShowCloseItem value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerShowCloseItemSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerShowCloseItemSettingId, paramString);
            writeableStore.Put(PlayerShowCloseItemSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerShowHelp
/// Replaces: APP.PlayerShowHelp
/// </summary>
public virtual YesNoValue PlayerShowHelp {
      get {
            string settingValue = InternalGetSettingById(PlayerShowHelpSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerShowHelp value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerShowHelpSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerShowHelpSettingId, paramString);
            writeableStore.Put(PlayerShowHelpSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerShowProgressBar
/// Replaces: APP.PlayerShowProgressBar
/// </summary>
public virtual YesNoValue PlayerShowProgressBar {
      get {
            string settingValue = InternalGetSettingById(PlayerShowProgressBarSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerShowProgressBar value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerShowProgressBarSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerShowProgressBarSettingId, paramString);
            writeableStore.Put(PlayerShowProgressBarSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerUseMeasureProgressBar
/// Replaces: APP.PlayerUseMeasureProgressBar
/// </summary>
public virtual YesNoValue PlayerUseMeasureProgressBar {
      get {
            string settingValue = InternalGetSettingById(PlayerUseMeasureProgressBarSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerUseMeasureProgressBar value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerUseMeasureProgressBarSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerUseMeasureProgressBarSettingId, paramString);
            writeableStore.Put(PlayerUseMeasureProgressBarSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerShowCourseStructure
/// Replaces: APP.PlayerShowCourseStructure
/// </summary>
public virtual YesNoValue PlayerShowCourseStructure {
      get {
            string settingValue = InternalGetSettingById(PlayerShowCourseStructureSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerShowCourseStructure value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerShowCourseStructureSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerShowCourseStructureSettingId, paramString);
            writeableStore.Put(PlayerShowCourseStructureSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerCourseStructureStartsOpen
/// Replaces: APP.PlayerCourseStructureStartsOpen
/// </summary>
public virtual YesNoValue PlayerCourseStructureStartsOpen {
      get {
            string settingValue = InternalGetSettingById(PlayerCourseStructureStartsOpenSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerCourseStructureStartsOpen value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerCourseStructureStartsOpenSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerCourseStructureStartsOpenSettingId, paramString);
            writeableStore.Put(PlayerCourseStructureStartsOpenSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerShowNavBar
/// Replaces: APP.PlayerShowNavBar
/// </summary>
public virtual YesNoValue PlayerShowNavBar {
      get {
            string settingValue = InternalGetSettingById(PlayerShowNavBarSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerShowNavBar value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerShowNavBarSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerShowNavBarSettingId, paramString);
            writeableStore.Put(PlayerShowNavBarSettingId,paramString);
      }
}

/// <summary>
/// Mapped to Setting: PlayerShowTitleBar
/// Replaces: APP.PlayerShowTitleBar
/// </summary>
public virtual YesNoValue PlayerShowTitleBar {
      get {
            string settingValue = InternalGetSettingById(PlayerShowTitleBarSettingId, true);
            try {
                  return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
            } catch (Exception e) {
                  Logger.Error("Could not parse PlayerShowTitleBar value: " + settingValue, e);
                  throw new ConfigurationSettingException(PlayerShowTitleBarSettingId, settingValue, "The value is not valid", e);
            }
      }
      set {
            var paramString = SerializeObject(value);
            ValidateSetting(PlayerShowTitleBarSettingId, paramString);
            writeableStore.Put(PlayerShowTitleBarSettingId,paramString);
      }
}
    }
}
