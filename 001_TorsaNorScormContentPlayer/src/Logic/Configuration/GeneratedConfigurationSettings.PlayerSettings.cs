/*
 * Registers definitions for delivery, customization and player settings into the shared static
 * AllSettings and AllAliases collections, and exposes typed, virtual read-only properties over
 * setting values. The two static Initialize methods each build one SettingDefinition per setting
 * id and add it under that id to both collections. Every property getter takes the same path:
 * InternalGetSettingById returns the raw text, a parser matching the setting's type turns it into
 * a bool, int, string, string array or enum, and any exception from that parser is logged with the
 * raw text and rethrown as a ConfigurationSettingException. Values are fetched and parsed again on
 * every property access, and nothing is cached here.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
    public partial class GeneratedConfigurationSettings : BaseConfigurationSettings {
        #region Deliver Settings   

            /// <summary>
            /// Registers the deliver-page URL and its key map, the legacy and modern player script
            /// and stylesheet URLs, the logo path, the privacy policy URL and the intermediate-page
            /// flag. Every definition here uses Registration level, Application permission and an
            /// empty learning-standard array. Each id goes into both AllSettings and AllAliases
            /// through Add, so if those collections reject duplicate keys as Dictionary.Add does,
            /// running this method a second time, or registering one of these ids elsewhere as
            /// well, would fail at the first repeated key.
            /// </summary>
            private static void InitializeDeliverCustomizationSettings(){
                // Arguments in order: the setting id, level, permission, learning standards it is
                // listed for, a type tag, a name text (empty here), a value text (empty here),
                // null, a flag, and the description shown for the setting.
                var setting = new SettingDefinition(RemoteDeliverPageUrlSettingId,
                    ConfigurationSettingsLevel.Registration,
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "string",
                    "",
                    "",
                    null,
                    false,
                    "Web path (absolute or relative) location of the deliver HTML and player static files. Must be set to an absolute URL for LTI 1.3 platform support."
                );
                // The same definition object is stored in both collections, so a lookup by id in
                // either reaches one instance. AllAliases can also hold extra names for a setting,
                // as IsReportageHeuristicsTabVisible shows further down.
                AllSettings.Add(RemoteDeliverPageUrlSettingId, setting);
                AllAliases.Add(RemoteDeliverPageUrlSettingId, setting);
                // Type tag delimitedString marks a list value. Per the description, each entry
                // pairs a key and a URL with a pipe, and entries are separated by commas, e.g.
                // 'key1|url1, key2|url2'.
                setting = new SettingDefinition(RemoteDeliverPageUrlMapSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "delimitedString",
                    "",
                    "",
                    null,
                    false,
                    "Mapping of keys to urls formatted as 'key1|url1, key2|url2'. When a remoteUrlKey in additionalValues matches a key in this list, the URL specified in this list will be used instead of RemoteDeliverPageUrl for that launch."
                );
                AllSettings.Add(RemoteDeliverPageUrlMapSettingId, setting);
                AllAliases.Add(RemoteDeliverPageUrlMapSettingId, setting);
                // Legacy and modern players each get their own script and stylesheet ids, four
                // settings in total, so one player can be customized without touching the other
                // player's values.
                setting = new SettingDefinition(LegacyPlayerCustomizationScriptUrlSettingId,
                    ConfigurationSettingsLevel.Registration,
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "string",
                    "",
                    "",
                    null,
                    false,
                    "Web path (absolute or relative) to a JavaScript file to load during legacy player start up to allow for customization of player execution."
                );
                AllSettings.Add(LegacyPlayerCustomizationScriptUrlSettingId, setting);
                AllAliases.Add(LegacyPlayerCustomizationScriptUrlSettingId, setting);
                setting = new SettingDefinition(LegacyPlayerCustomizationStylesheetUrlSettingId,
                    ConfigurationSettingsLevel.Registration,
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "string",
                    "",
                    "",
                    null,
                    false,
                    "Web path (absolute or relative) to a CSS file to load during legacy player start up to allow for customization of player appearance."
                );
                AllSettings.Add(LegacyPlayerCustomizationStylesheetUrlSettingId, setting);
                AllAliases.Add(LegacyPlayerCustomizationStylesheetUrlSettingId, setting);
                setting = new SettingDefinition(ModernPlayerCustomizationScriptUrlSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "string",
                    "",
                    "",
                    null,
                    false,
                    "Web path (absolute or relative) to a JavaScript file to load during modern player start up to allow for customization of player execution."
                );
                AllSettings.Add(ModernPlayerCustomizationScriptUrlSettingId, setting);
                AllAliases.Add(ModernPlayerCustomizationScriptUrlSettingId, setting);
                setting = new SettingDefinition(ModernPlayerCustomizationStylesheetUrlSettingId,
                    ConfigurationSettingsLevel.Registration,
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "string",
                    "",
                    "",
                    null,
                    false,
                    "Web path (absolute or relative) to a CSS file to load during modern player start up to allow for customization of player appearance."
                );
                AllSettings.Add(ModernPlayerCustomizationStylesheetUrlSettingId, setting);
                AllAliases.Add(ModernPlayerCustomizationStylesheetUrlSettingId, setting);
                // Type tag is plain string, not webPath, which is the tag RedirectOnRefreshUrl
                // uses and whose getter runs ParseWebPath.
                setting = new SettingDefinition(ModernPlayerCustomizationLogoSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "string",
                    "",
                    "",
                    null,
                    false,
                    "Web path to an image file to show as customization of player appearance."
                );
                AllSettings.Add(ModernPlayerCustomizationLogoSettingId, setting);
                AllAliases.Add(ModernPlayerCustomizationLogoSettingId, setting);
                // Per its description this value is used as a link target for the privacy policy
                // document, so either an absolute or a relative web path is expected.
                setting = new SettingDefinition(PrivacyPolicyUrlSettingId,
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "string",
                    "",
                    "",
                    null,
                    false,
                    "Web path (absolute or relative) that should be linked to as the privacy policy document."
                );
                AllSettings.Add(PrivacyPolicyUrlSettingId, setting);
                AllAliases.Add(PrivacyPolicyUrlSettingId, setting);
                // The only bool in this method and the only one whose value text is not empty
                // ("true"). Per the description, setting it to false trades the loading message
                // shown in the content frame for a small speed gain.
                setting = new SettingDefinition(IntermediatePageLoadAtStartSettingId, 
                    ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{}, 
                    "bool", 
                    "", 
                    "true", 
                    null,
                    false, 
                    "Whether to load the intermediate page in the content frame at launch before the loader takes over. Turning this off leads to a small"+
                    " performance optimization, but at the risk of the user not seeing a loading message particularly in multi SCO/AU courses with no "+
                    "automatic first SCO/AU load."
                );
                AllSettings.Add(IntermediatePageLoadAtStartSettingId, setting);
                AllAliases.Add(IntermediatePageLoadAtStartSettingId, setting);
            }

            /// <summary>
            /// Reads the origin trial tokens that InitializePlayerSettings registers with type tag
            /// delimitedString; the description asks for a comma separated list such as tokA,tokB,
            /// which ParseDelimitedString turns into a string array.
            /// </summary>
            public virtual string[] OriginTrialTokens {
                get {
                    // InternalGetSettingById is called before the try, so a failure while looking
                    // up the value is not logged or wrapped by the catch below; only failures from
                    // the parser are. The same holds for every getter in this file.
                    var originTrialTokensValue = InternalGetSettingById(OriginTrialTokensSettingId, true);
                    try {
                        return ParseDelimitedString(originTrialTokensValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse OriginTrialTokens value: " + originTrialTokensValue, exception);
                        // The exception carries the setting id, the raw text and the original
                        // exception as inner exception, so callers can see which id and which text
                        // failed and why.
                        throw new ConfigurationSettingException(OriginTrialTokensSettingId, originTrialTokensValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// bool.Parse accepts True or False in any letter case with surrounding white space, so
            /// "TRUE" and " false " parse, while "1", "yes" or an empty string throw
            /// FormatException and null throws ArgumentNullException; both end in the catch.
            /// </summary>
            public virtual bool ExitPlayerOnSingleScoClose {
                get {
                    var exitPlayerOnSingleScoCloseValue = InternalGetSettingById(ExitPlayerOnSingleScoCloseSettingId, true);
                    try {
                        // The registered value text for this setting is "true", which parses to
                        // true.
                        return bool.Parse(exitPlayerOnSingleScoCloseValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse ExitPlayerOnSingleScoClose value: " + exitPlayerOnSingleScoCloseValue, exception);
                        throw new ConfigurationSettingException(ExitPlayerOnSingleScoCloseSettingId, exitPlayerOnSingleScoCloseValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// The definition registers UNDEFINED as this setting's value text, so ParseEnum must
            /// accept "UNDEFINED" for YesNoValue; otherwise reading this property while it holds
            /// that text throws ConfigurationSettingException.
            /// </summary>
            public virtual YesNoValue PlayerIsAvailableOffline {
                get {
                    var playerIsAvailableOfflineValue = InternalGetSettingById(PlayerIsAvailableOfflineSettingId, true);
                    try {
                        // ParseEnum gets the enum both as the type argument and as
                        // typeof(YesNoValue); the two must name the same enum.
                        return ParseEnum<YesNoValue>(playerIsAvailableOfflineValue, typeof(YesNoValue));
                    } catch(Exception exception) {
                        Logger.Error("Could not parse PlayerIsAvailableOffline value: " + playerIsAvailableOfflineValue, exception);
                        throw new ConfigurationSettingException(PlayerIsAvailableOfflineSettingId, playerIsAvailableOfflineValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// ParseWebPath matches this setting's webPath type tag. Its registered value text is
            /// empty, so what ParseWebPath returns or throws for empty text decides what this
            /// property gives when that value is in place.
            /// </summary>
            public virtual string RedirectOnRefreshUrl {
                get {
                    var redirectOnRefreshUrlValue = InternalGetSettingById(RedirectOnRefreshUrlSettingId, true);
                    try {
                        return ParseWebPath(redirectOnRefreshUrlValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse RedirectOnRefreshUrl value: " + redirectOnRefreshUrlValue, exception);
                        throw new ConfigurationSettingException(RedirectOnRefreshUrlSettingId, redirectOnRefreshUrlValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// The registered value text "false" parses to false. Per the definition this flag only
            /// matters for New Window launch types; this getter just reports it and does not check
            /// the launch type.
            /// </summary>
            public virtual bool RedirectLaunchPageOnExit {
                get {
                    var redirectLaunchPageOnExitValue = InternalGetSettingById(RedirectLaunchPageOnExitSettingId, true);
                    try {
                        return bool.Parse(redirectLaunchPageOnExitValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse RedirectLaunchPageOnExit value: " + redirectLaunchPageOnExitValue, exception);
                        throw new ConfigurationSettingException(RedirectLaunchPageOnExitSettingId, redirectLaunchPageOnExitValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Yields parameter names; per the definition, a launch URL parameter whose name is
            /// listed here is forwarded to every content activity page. For the empty registered
            /// value, the result depends on how ParseDelimitedString treats empty text.
            /// </summary>
            public virtual string[] SupplementalQueryStringParametersForAllActivities {
                get {
                    var supplementalQueryStringParametersForAllActivitiesValue = InternalGetSettingById(SupplementalQueryStringParametersForAllActivitiesSettingId, true);
                    try {
                        return ParseDelimitedString(supplementalQueryStringParametersForAllActivitiesValue);
                    } catch(Exception exception) {
						// The message names the property and includes the raw text, e.g. "Could
						// not parse SupplementalQueryStringParametersForAllActivities value: a;;b"
						// for a value the parser rejects.
						Logger.Error("Could not parse SupplementalQueryStringParametersForAllActivities value: " + supplementalQueryStringParametersForAllActivitiesValue, exception);
                        throw new ConfigurationSettingException(SupplementalQueryStringParametersForAllActivitiesSettingId,
                                                                supplementalQueryStringParametersForAllActivitiesValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// This setting can also be found under the alias IsReportageHeuristicsTabVisible, but
            /// this getter reads only by HeuristicPackagePropertiesEnabledSettingId.
            /// </summary>
            public virtual bool HeuristicPackagePropertiesEnabled {
                get {
                    var heuristicPackagePropertiesEnabledValue = InternalGetSettingById(HeuristicPackagePropertiesEnabledSettingId, true);
                    try {
                        // Per the definition, turning this on needs certain database columns;
                        // parsing the flag here does not check for them.
                        return bool.Parse(heuristicPackagePropertiesEnabledValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse HeuristicPackagePropertiesEnabled value: " + heuristicPackagePropertiesEnabledValue, exception);
                        throw new ConfigurationSettingException(HeuristicPackagePropertiesEnabledSettingId, heuristicPackagePropertiesEnabledValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Per its description, true makes RecordResults payloads compressed with LZString.
            /// This getter reads only its own id, so it does not reflect
            /// UseDeltaRecordResultsPayload.
            /// </summary>
            public virtual bool CompressRecordResultsPayload {
                get {
                    var compressRecordResultsPayloadValue = InternalGetSettingById(CompressRecordResultsPayloadSettingId, true);
                    try {
                        return bool.Parse(compressRecordResultsPayloadValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse CompressRecordResultsPayload value: " + compressRecordResultsPayloadValue, exception);
                        throw new ConfigurationSettingException(CompressRecordResultsPayloadSettingId, compressRecordResultsPayloadValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Reads only its own id, so compression and delta trimming can be switched
            /// independently, and how the two combine is left to the code that reads both.
            /// </summary>
            public virtual bool UseDeltaRecordResultsPayload {
                get {
                    var useDeltaRecordResultsPayloadValue = InternalGetSettingById(UseDeltaRecordResultsPayloadSettingId, true);
                    try {
                        return bool.Parse(useDeltaRecordResultsPayloadValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse UseDeltaRecordResultsPayload value: " + useDeltaRecordResultsPayloadValue, exception);
                        throw new ConfigurationSettingException(UseDeltaRecordResultsPayloadSettingId, useDeltaRecordResultsPayloadValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Name is kept as it stands. Per its description, true triggers rollup when
            /// terminate() is called. The registered value text is "false", which parses to false.
            /// </summary>
            public virtual bool X_RollupOnTerminate {
                get {
                    var x_RollupOnTerminateValue = InternalGetSettingById(X_RollupOnTerminateSettingId, true);
                    try {
                        return bool.Parse(x_RollupOnTerminateValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse X_RollupOnTerminate value: " + x_RollupOnTerminateValue, exception);
                        throw new ConfigurationSettingException(X_RollupOnTerminateSettingId, x_RollupOnTerminateValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Returns an int, so the configured byte limit must fit below 2147483647; the
            /// registered 5242880 does.
            /// </summary>
            public virtual int RecordResultsMaxPayloadSizeInBytes {
                get {
                    var recordResultsMaxPayloadSizeInBytesValue = InternalGetSettingById(RecordResultsMaxPayloadSizeInBytesSettingId, true);
                    try {
                        // ParseNonNegativeInteger matches the nonNegativeInt type tag used when
                        // this setting is registered below.
                        return ParseNonNegativeInteger(recordResultsMaxPayloadSizeInBytesValue);
                    } catch(Exception exception) {
                        Logger.Error("Could not parse RecordResultsMaxPayloadSizeInBytes value: " + recordResultsMaxPayloadSizeInBytesValue, exception);
                        throw new ConfigurationSettingException(RecordResultsMaxPayloadSizeInBytesSettingId, recordResultsMaxPayloadSizeInBytesValue,
                                                                "The value is not valid", exception);
                    }
                }
            }
        #endregion

        #region Player Settings
            /// <summary>
            /// Registers exactly the eleven settings read by the getters in the Deliver Settings
            /// region above, from OriginTrialTokens to RecordResultsMaxPayloadSizeInBytes. Each
            /// type tag pairs with the parser its getter uses: delimitedString with
            /// ParseDelimitedString, bool with bool.Parse, Enum.YesNoValue with ParseEnum, webPath
            /// with ParseWebPath and nonNegativeInt with ParseNonNegativeInteger. When changing a
            /// getter's return type or parser, change the tag and value text here to match, so the
            /// registered value still parses.
            /// </summary>
            private static void InitializePlayerSettings() {
                var setting = new SettingDefinition(OriginTrialTokensSettingId,
                    ConfigurationSettingsLevel.Registration, 
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{},
                    "delimitedString", 
                    "", 
                    "",
                    null,
                    false,
                    "Comma separated list of origin trial tokens that you wish to use with Cyririo Engine player."
                );
                AllSettings.Add(OriginTrialTokensSettingId, setting);
                AllAliases.Add(OriginTrialTokensSettingId, setting);
                // Listed only for the three SCORM 2004 editions, with value text "true". Per the
                // description, false stops the player exiting and redirecting on exit or suspend
                // all, so the learner can relaunch the SCO from the navigation pane.
                setting = new SettingDefinition(ExitPlayerOnSingleScoCloseSettingId,
                    ConfigurationSettingsLevel.Registration, 
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION}, 
                    "bool", 
                    "", 
                    "true",
                    null,
                    false,
                    "If set to 'false', the player will not exit and redirect on SCORM 'exit' or 'suspend all' requests. If the content window is closed, the player will behave more like a multi-sco course, and the learner can relaunch the sco from the navigation pane."
                );
                AllSettings.Add(ExitPlayerOnSingleScoCloseSettingId, setting);
                AllAliases.Add(ExitPlayerOnSingleScoCloseSettingId, setting);
                // Listed for SCORM 1.1, 1.2 and the three 2004 editions but not AICC; the value
                // text UNDEFINED must be a name ParseEnum accepts for YesNoValue.
                setting = new SettingDefinition(PlayerIsAvailableOfflineSettingId,
                    ConfigurationSettingsLevel.Registration, 
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION}, 
                    "Enum.YesNoValue", 
                    "", 
                    "UNDEFINED",
                    null,
                    false,
                    "Specifies whether the package is available to take offline"
                );
                AllSettings.Add(PlayerIsAvailableOfflineSettingId, setting);
                AllAliases.Add(PlayerIsAvailableOfflineSettingId, setting);
                // The description is built from three literals, each of the first two ending in
                // \r\n, so it keeps its paragraph breaks when displayed.
                setting = new SettingDefinition(RedirectOnRefreshUrlSettingId,
                    ConfigurationSettingsLevel.Registration, 
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{}, 
                    "webPath", 
                    "", 
                    "",
                    null,
                    false,
                    "Optional URL the application should redirect to when the learner refreshes the deliver page, which otherwise may result in a the content being re-launched. This can happen when the user deliberately refreshes the page, or uses the back button (except in IE where the back button just shows the existing page from cache and does not reload from the server, or re-run scripts)\r\n"+
                    "Re-launch is a problem if the content was not suspended, as a new attempt will be generated which will not have all the details from the prior attempt (the prior attempt will still be shown in history).  So even though the user may have completed the initial attempt, they may appear to be incomplete.\r\n"+
                    "This is an unusual problem, and frequently re-launching after a refresh is the best choice, so for now we only recommend assinging a value to this property if you have run into the problem described above.  The redirect page should minimally make it clear to the user how to get back into the content."
                );
                AllSettings.Add(RedirectOnRefreshUrlSettingId, setting);
                AllAliases.Add(RedirectOnRefreshUrlSettingId, setting);
                // Value text "false"; the getter parses it with bool.Parse, so only true or false
                // in any letter case are valid settings.
                setting = new SettingDefinition(RedirectLaunchPageOnExitSettingId,
                    ConfigurationSettingsLevel.Registration, 
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{}, 
                    "bool", 
                    "", 
                    "false", 
                    null, 
                    false, 
                    "When using any 'New Window' variant for PlayerLaunchType, if this setting is enabled, automatically returns the launch page to the LMS when the player window closes. This setting has no effect if the player launch type is frameset."
                );
                AllSettings.Add(RedirectLaunchPageOnExitSettingId, setting);
                AllAliases.Add(RedirectLaunchPageOnExitSettingId, setting);
                // The learning-standard array and the type tag share one line here, but the
                // argument order is the same as in the other definitions.
                setting = new SettingDefinition(SupplementalQueryStringParametersForAllActivitiesSettingId, 
                    ConfigurationSettingsLevel.Registration,
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{}, "delimitedString", 
                    "", 
                    "",
                    null,
                    false,
                    "Specifies parameter names that, when appended to the launch url, will be forwarded to all content activity pages."
                );
                AllSettings.Add(SupplementalQueryStringParametersForAllActivitiesSettingId, setting);
                AllAliases.Add(SupplementalQueryStringParametersForAllActivitiesSettingId, setting);
                // The only definition in this file at Base level; all others use Registration. It
                // also lists AICC along with the five SCORM versions, and passes true for the
                // flag, which elsewhere in this file only X_RollupOnTerminate does.
                setting = new SettingDefinition(HeuristicPackagePropertiesEnabledSettingId,
                    ConfigurationSettingsLevel.Base,
					ConfigurationSettingPermission.Application, 
					new LearningStandardValue[]{LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION, LearningStandardValue.AICC},
                    "bool", 
                    "IsReportageHeuristicsTabVisible", 
                    "false", 
                    null, 
                    true, 
                    "Allows the Packackage Reportage Heuristics tab to be made visible in the Package Properties view. Requires certain database columns be present."
                );
                AllSettings.Add(HeuristicPackagePropertiesEnabledSettingId, setting);
                AllAliases.Add(HeuristicPackagePropertiesEnabledSettingId, setting);
                // Adds the name IsReportageHeuristicsTabVisible to AllAliases only, pointing at
                // the same definition object, so AllSettings stays keyed by setting ids alone
                // within this file. It is assigned through the indexer rather than Add, so an
                // entry already held under that name is replaced, not rejected.
                AllAliases["IsReportageHeuristicsTabVisible"] = setting;
                // Written in compact form, but the argument order matches the longer definitions:
                // id, level, permission, standards, type, name text, value text, null, flag,
                // description.
                setting = new SettingDefinition(CompressRecordResultsPayloadSettingId, ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, 
                    "If this setting is enabled, the payloads for the RecordResults requests will be compressed using the LZString library. "+
                    "This configuration can be used along with UseDeltaRecordResultsPayload to greatly reduce the size of the RecordResults payload.");
                AllSettings.Add(CompressRecordResultsPayloadSettingId, setting);
                AllAliases.Add(CompressRecordResultsPayloadSettingId, setting);
                // Per its description, true trims each RecordResults payload to data changed since
                // the last successful request; value text is "false".
                setting = new SettingDefinition(UseDeltaRecordResultsPayloadSettingId, ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null, false, 
                    "If this setting is enabled, the payloads for RecordResults requests will be trimmed to only include data that has been updated "+
                    "since the previous successful RecordResults request. This configuration can be used along with CompressRecordResultsPayload to greatly reduce the size of the RecordResults payload.");
                AllSettings.Add(UseDeltaRecordResultsPayloadSettingId, setting);
                AllAliases.Add(UseDeltaRecordResultsPayloadSettingId, setting);
                // Value text "false" with the flag true. Per the description, true makes
                // terminate() trigger rollup, to cover final postbacks that fail.
                setting = new SettingDefinition(X_RollupOnTerminateSettingId, ConfigurationSettingsLevel.Registration,
                    ConfigurationSettingPermission.Application, new LearningStandardValue[]{}, "bool", "", "false", null,
                    true, "Trigger rollup when terminate() is called. This is a mitigation for failing final postbacks.");
                AllSettings.Add(X_RollupOnTerminateSettingId, setting);
                AllAliases.Add(X_RollupOnTerminateSettingId, setting);
                // Value text 5242880 is 5 × 1024 × 1024, the five megabytes stated in the
                // description; per the description, a RecordResults request larger than this many
                // bytes gets an error.
                setting = new SettingDefinition(RecordResultsMaxPayloadSizeInBytesSettingId,
                    ConfigurationSettingsLevel.Registration,
					ConfigurationSettingPermission.Application,
                    new LearningStandardValue[]{}, "nonNegativeInt", 
                    "", 
                    "5242880", 
                    null,
                    false,
                    "The maximum number of bytes to accept in a RecordResults request before returning an error. The default is 5 megabytes."
                );
                AllSettings.Add(RecordResultsMaxPayloadSizeInBytesSettingId, setting);
                AllAliases.Add(RecordResultsMaxPayloadSizeInBytesSettingId, setting);
            }
            /// <summary>
            /// Getters in this region follow the same read, parse, log and wrap path. Twelve of the
            /// fifteen parse a YesNoValue with ParseEnum; PlayerCourseStructureWidth parses a
            /// non-negative int, PlayerInvalidMenuItemAction parses InvalidMenuItemActionValue and
            /// SuppressNavbarWhenForcedFrameset uses bool.Parse.
            /// </summary>
            public virtual YesNoValue PlayerShowFinishButton {
                get {
                    var playerShowFinishButtonValue = InternalGetSettingById(PlayerShowFinishButtonSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerShowFinishButtonValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						// The log line names the property and the raw text, e.g. "Could not parse
						// PlayerShowFinishButton value: maybe" when the text is not a YesNoValue
						// name.
						Logger.Error("Could not parse PlayerShowFinishButton value: " + playerShowFinishButtonValue, exception);
                        throw new ConfigurationSettingException(PlayerShowFinishButtonSettingId, playerShowFinishButtonValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Parses its own id into YesNoValue; whether a close item is shown is decided by the
            /// code that reads this value.
            /// </summary>
            public virtual YesNoValue PlayerShowCloseItem {
                get {
                    var playerShowCloseItemValue = InternalGetSettingById(PlayerShowCloseItemSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerShowCloseItemValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerShowCloseItem value: " + playerShowCloseItemValue, exception);
                        throw new ConfigurationSettingException(PlayerShowCloseItemSettingId, playerShowCloseItemValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Each YesNoValue getter catches its own parse error, so one bad value, e.g. for
            /// PlayerShowHelp, does not stop the other properties from being read.
            /// </summary>
            public virtual YesNoValue PlayerShowHelp {
                get {
                    var playerShowHelpValue = InternalGetSettingById(PlayerShowHelpSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerShowHelpValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerShowHelp value: " + playerShowHelpValue, exception);
                        throw new ConfigurationSettingException(PlayerShowHelpSettingId, playerShowHelpValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Separate from PlayerUseMeasureProgressBar below: each property reads its own id, so
            /// this getter's value does not depend on that one.
            /// </summary>
            public virtual YesNoValue PlayerShowProgressBar {
                get {
                    var playerShowProgressBarValue = InternalGetSettingById(PlayerShowProgressBarSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerShowProgressBarValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerShowProgressBar value: " + playerShowProgressBarValue, exception);
                        throw new ConfigurationSettingException(PlayerShowProgressBarSettingId, playerShowProgressBarValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Reads its own YesNoValue id; any rule that links it to PlayerShowProgressBar is
            /// applied by the code that reads both.
            /// </summary>
            public virtual YesNoValue PlayerUseMeasureProgressBar {
                get {
                    var playerUseMeasureProgressBarValue = InternalGetSettingById(PlayerUseMeasureProgressBarSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerUseMeasureProgressBarValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerUseMeasureProgressBar value: " + playerUseMeasureProgressBarValue, exception);
                        throw new ConfigurationSettingException(PlayerUseMeasureProgressBarSettingId, playerUseMeasureProgressBarValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Returns only whether the course structure is shown; its width and starting state are
            /// the separate PlayerCourseStructureWidth and PlayerCourseStructureStartsOpen
            /// properties.
            /// </summary>
            public virtual YesNoValue PlayerShowCourseStructure {
                get {
                    var playerShowCourseStructureValue = InternalGetSettingById(PlayerShowCourseStructureSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerShowCourseStructureValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerShowCourseStructure value: " + playerShowCourseStructureValue, exception);
                        throw new ConfigurationSettingException(PlayerShowCourseStructureSettingId, playerShowCourseStructureValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Read independently of PlayerShowCourseStructure, so this getter returns the parsed
            /// value even if the course structure is set not to show.
            /// </summary>
            public virtual YesNoValue PlayerCourseStructureStartsOpen {
                get {
                    var playerCourseStructureStartsOpenValue = InternalGetSettingById(PlayerCourseStructureStartsOpenSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerCourseStructureStartsOpenValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerCourseStructureStartsOpen value: " + playerCourseStructureStartsOpenValue, exception);
                        throw new ConfigurationSettingException(PlayerCourseStructureStartsOpenSettingId, playerCourseStructureStartsOpenValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// The ParseEnum call has the same form as in the other YesNoValue getters; only the
            /// setting id and the log text differ.
            /// </summary>
            public virtual YesNoValue PlayerShowNavBar {
                get {
                    var playerShowNavBarValue = InternalGetSettingById(PlayerShowNavBarSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerShowNavBarValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerShowNavBar value: " + playerShowNavBarValue, exception);
                        throw new ConfigurationSettingException(PlayerShowNavBarSettingId, playerShowNavBarValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Same read, parse and wrap path with PlayerShowTitleBarSettingId; a parse error is
            /// reported under that id.
            /// </summary>
            public virtual YesNoValue PlayerShowTitleBar {
                get {
                    var playerShowTitleBarValue = InternalGetSettingById(PlayerShowTitleBarSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerShowTitleBarValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerShowTitleBar value: " + playerShowTitleBarValue, exception);
                        throw new ConfigurationSettingException(PlayerShowTitleBarSettingId, playerShowTitleBarValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Flow navigation and choice navigation, below, are two separate ids, so each can be
            /// switched on its own.
            /// </summary>
            public virtual YesNoValue PlayerEnableFlowNav {
                get {
                    var playerEnableFlowNavValue = InternalGetSettingById(PlayerEnableFlowNavSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerEnableFlowNavValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerEnableFlowNav value: " + playerEnableFlowNavValue, exception);
                        throw new ConfigurationSettingException(PlayerEnableFlowNavSettingId, playerEnableFlowNavValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Read independently of PlayerEnableFlowNav; this getter does not consult it.
            /// </summary>
            public virtual YesNoValue PlayerEnableChoiceNav {
                get {
                    var playerEnableChoiceNavValue = InternalGetSettingById(PlayerEnableChoiceNavSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerEnableChoiceNavValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerEnableChoiceNav value: " + playerEnableChoiceNavValue, exception);
                        throw new ConfigurationSettingException(PlayerEnableChoiceNavSettingId, playerEnableChoiceNavValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// The only int in this region; ParseNonNegativeInteger gives the width, and a value
            /// such as 300 comes back as the int 300.
            /// </summary>
            public virtual int PlayerCourseStructureWidth {
                get {
                    var playerCourseStructureWidthValue = InternalGetSettingById(PlayerCourseStructureWidthSettingId, true);
                    try {
                        return ParseNonNegativeInteger(playerCourseStructureWidthValue);
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerCourseStructureWidth value: " + playerCourseStructureWidthValue, exception);
                        throw new ConfigurationSettingException(PlayerCourseStructureWidthSettingId, playerCourseStructureWidthValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// Parsed like the other YesNoValue flags; the raw text must be a name ParseEnum
            /// accepts for YesNoValue.
            /// </summary>
            public virtual YesNoValue PlayerPreventRightClick {
                get {
                    var playerPreventRightClickValue = InternalGetSettingById(PlayerPreventRightClickSettingId, true);
                    try {
                        return ParseEnum<YesNoValue>(playerPreventRightClickValue, typeof(YesNoValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerPreventRightClick value: " + playerPreventRightClickValue, exception);
                        throw new ConfigurationSettingException(PlayerPreventRightClickSettingId, playerPreventRightClickValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// The only getter in this file that parses InvalidMenuItemActionValue; the same enum
            /// is passed both as type argument and as typeof, as in the YesNoValue getters.
            /// </summary>
            public virtual InvalidMenuItemActionValue PlayerInvalidMenuItemAction {
                get {
                    var playerInvalidMenuItemActionValue = InternalGetSettingById(PlayerInvalidMenuItemActionSettingId, true);
                    try {
                        return ParseEnum<InvalidMenuItemActionValue>(playerInvalidMenuItemActionValue, typeof(InvalidMenuItemActionValue));
                    } catch(Exception exception) {
						Logger.Error("Could not parse PlayerInvalidMenuItemAction value: " + playerInvalidMenuItemActionValue, exception);
                        throw new ConfigurationSettingException(PlayerInvalidMenuItemActionSettingId, playerInvalidMenuItemActionValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
            /// <summary>
            /// The only bool in this region, parsed with bool.Parse unlike the YesNoValue flags
            /// around it, so its text must be true or false in any letter case.
            /// </summary>
            public virtual bool SuppressNavbarWhenForcedFrameset {
                get {
                    var suppressNavbarWhenForcedFramesetValue = InternalGetSettingById(SuppressNavbarWhenForcedFramesetSettingId, true);
                    try {
                        return bool.Parse(suppressNavbarWhenForcedFramesetValue);
                    } catch(Exception exception) {
						Logger.Error("Could not parse SuppressNavbarWhenForcedFrameset value: " + suppressNavbarWhenForcedFramesetValue, exception);
                        throw new ConfigurationSettingException(SuppressNavbarWhenForcedFramesetSettingId, suppressNavbarWhenForcedFramesetValue, 
                                                                "The value is not valid", exception);
                    }
                }
            }
        #endregion
    }
}
