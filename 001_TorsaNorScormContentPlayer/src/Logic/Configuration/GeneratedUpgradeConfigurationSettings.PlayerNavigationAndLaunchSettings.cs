/*
 * Gives typed read and write access to the player's navigation, launch and exit-action settings,
 * and registers the metadata that describes those settings. Every getter follows one path. It
 * fetches the raw string with InternalGetSettingById, converts it with a parser chosen for the
 * property's type, and turns any failure into a logged ConfigurationSettingException. Every setter
 * serializes the value, passes it to ValidateSetting and only then writes it to writeableStore.
 * The two static initializers fill the shared AllSettings and AllAliases tables with one
 * SettingDefinition per setting id. Those ids are the same constants the properties read and
 * write.
 */
using System;
using System.Text.RegularExpressions;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
	public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings {
		


		/// <summary>
		/// Enum-valued property. The getter parses with ParseEnum&lt;YesNoValue&gt;, which matches
		/// the "Enum.YesNoValue" type string given to def9. It is virtual, so a subclass can
		/// replace both the read and the write path.
		/// </summary>
		public virtual YesNoValue PlayerEnableFlowNav {
			get {
				// The setting is held as a string, so each read starts from the raw stored text
				// and converts it again. Nothing is cached in the property.
				string settingValue = InternalGetSettingById(PlayerEnableFlowNavSettingId, true);
				// Only the conversion sits inside the try. A failure inside InternalGetSettingById
				// itself is not logged or wrapped here.
				try{
					return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
				}catch(Exception e){
					// The error is logged before the rethrow, so the bad raw value is recorded
					// even if a caller catches the exception and carries on.
					Logger.Error("Could not parse PlayerEnableFlowNav value: " + settingValue, e);
					// Every exception type is folded into ConfigurationSettingException, carrying
					// the setting id, the raw string and the original exception as the inner
					// cause. Callers therefore need to catch only one type per setting.
					throw new ConfigurationSettingException(PlayerEnableFlowNavSettingId, settingValue, "The value is not valid", e);
				}
			}
			// The setter runs serialize, then validate, then store, in that order. The store sees
			// only the serialized string, never the enum value.
			set{
				string settingValue = SerializeObject(value);
				// The value reaches writeableStore only if ValidateSetting returns. If it throws,
				// the Put below is skipped and the stored value stays as it was.
				ValidateSetting(PlayerEnableFlowNavSettingId, settingValue);
				writeableStore.Put(PlayerEnableFlowNavSettingId, settingValue);
			}
		}


		/// <summary>
		/// Same enum read and write as PlayerEnableFlowNav, but under its own id. Its definition,
		/// def10, lists the same four learning standards as def9.
		/// </summary>
		public virtual YesNoValue PlayerEnableChoiceNav {
			get {
				string settingValue = InternalGetSettingById(PlayerEnableChoiceNavSettingId, true);
				try{
					return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerEnableChoiceNav value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerEnableChoiceNavSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerEnableChoiceNavSettingId, settingValue);
				writeableStore.Put(PlayerEnableChoiceNavSettingId, settingValue);
			}
		}


		/// <summary>
		/// Integer-valued property. Reads go through ParseNonNegativeInteger, which matches the
		/// "nonNegativeInt" type string given to def11.
		/// </summary>
		public virtual int PlayerCourseStructureWidth {
			get {
				string settingValue = InternalGetSettingById(PlayerCourseStructureWidthSettingId, true);
				try{
					// A parse failure here ends in the catch below, so callers get a
					// ConfigurationSettingException rather than whatever ParseNonNegativeInteger
					// throws.
					return ParseNonNegativeInteger(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse PlayerCourseStructureWidth value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerCourseStructureWidthSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerCourseStructureWidthSettingId, settingValue);
				writeableStore.Put(PlayerCourseStructureWidthSettingId, settingValue);
			}
		}


		/// <summary>
		/// Enum-valued YesNoValue property, read and written under
		/// PlayerPreventRightClickSettingId. Its definition is def12.
		/// </summary>
		public virtual YesNoValue PlayerPreventRightClick {
			get {
				string settingValue = InternalGetSettingById(PlayerPreventRightClickSettingId, true);
				try{
					return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerPreventRightClick value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerPreventRightClickSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerPreventRightClickSettingId, settingValue);
				writeableStore.Put(PlayerPreventRightClickSettingId, settingValue);
			}
		}


		/// <summary>
		/// Reads parse into InvalidMenuItemActionValue rather than YesNoValue, matching the
		/// "Enum.InvalidMenuItemActionValue" type string on def13.
		/// </summary>
		public virtual InvalidMenuItemActionValue PlayerInvalidMenuItemAction {
			get {
				string settingValue = InternalGetSettingById(PlayerInvalidMenuItemActionSettingId, true);
				try{
					return ParseEnum<InvalidMenuItemActionValue>(settingValue, typeof(InvalidMenuItemActionValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerInvalidMenuItemAction value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerInvalidMenuItemActionSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerInvalidMenuItemActionSettingId, settingValue);
				writeableStore.Put(PlayerInvalidMenuItemActionSettingId, settingValue);
			}
		}


		/// <summary>
		/// Bool-valued property. Unlike the enum properties, it is read with the framework's
		/// Boolean.Parse rather than a helper of this class.
		/// </summary>
		public virtual bool SuppressNavbarWhenForcedFrameset {
			get {
				string settingValue = InternalGetSettingById(SuppressNavbarWhenForcedFramesetSettingId, true);
				try{
					// Boolean.Parse ignores case and surrounding white space. "TRUE" and " false "
					// parse to true and false, while "yes", "1" or null throw. The catch below
					// then wraps that exception.
					return Boolean.Parse(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse SuppressNavbarWhenForcedFrameset value: " + settingValue, e);
					throw new ConfigurationSettingException(SuppressNavbarWhenForcedFramesetSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				// For a bool, the serialized string must be readable again by Boolean.Parse in the
				// getter, or the stored value would fail on the next read.
				string settingValue = SerializeObject(value);
				ValidateSetting(SuppressNavbarWhenForcedFramesetSettingId, settingValue);
				writeableStore.Put(SuppressNavbarWhenForcedFramesetSettingId, settingValue);
			}
		}



		/// <summary>
		/// Registers one SettingDefinition for each navigation-related setting id into the static
		/// AllSettings and AllAliases tables. It is private and static, so it runs only from within
		/// this class.
		/// </summary>
		private static void InitializePlayerNavigationSettings() {
			// The arguments, in order, are the setting id, level, permission, learning standards,
			// type string, alias, default text, a null, a flag and a description. Here, as in
			// every definition in both initializers except def14, the alias argument is an empty
			// string.
			SettingDefinition def0 = new SettingDefinition(PlayerShowFinishButtonSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show a button that allows the learner to return to the LMS");
			AllSettings.Add(PlayerShowFinishButtonSettingId, def0);
			// The definition goes into AllAliases under its own id too, so a lookup in that table
			// by the primary id finds the same object as AllSettings.
			AllAliases.Add(PlayerShowFinishButtonSettingId, def0);

			SettingDefinition def1 = new SettingDefinition(PlayerShowCloseItemSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show a button that allows the learner to exit the SCO");
			AllSettings.Add(PlayerShowCloseItemSettingId, def1);
			AllAliases.Add(PlayerShowCloseItemSettingId, def1);

			SettingDefinition def2 = new SettingDefinition(PlayerShowHelpSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show a help button. Applies to the legacy player's navigation controls only.");
			AllSettings.Add(PlayerShowHelpSettingId, def2);
			AllAliases.Add(PlayerShowHelpSettingId, def2);

			SettingDefinition def3 = new SettingDefinition(PlayerShowProgressBarSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show a progress bar");
			AllSettings.Add(PlayerShowProgressBarSettingId, def3);
			AllAliases.Add(PlayerShowProgressBarSettingId, def3);

			SettingDefinition def4 = new SettingDefinition(PlayerUseMeasureProgressBarSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should determine progress bar progress using Measure Rollup or individual SCO completion.");
			AllSettings.Add(PlayerUseMeasureProgressBarSettingId, def4);
			AllAliases.Add(PlayerUseMeasureProgressBarSettingId, def4);

			// Unlike def0 to def4, which pass an empty array, def5 lists seven learning standards:
			// the SCORM 1.1 and 1.2 values, the three SCORM 2004 editions, AICC and CMI5.
			SettingDefinition def5 = new SettingDefinition(PlayerShowCourseStructureSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION, LearningStandardValue.AICC, LearningStandardValue.CMI5 }, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show the course outline to the learner");
			AllSettings.Add(PlayerShowCourseStructureSettingId, def5);
			AllAliases.Add(PlayerShowCourseStructureSettingId, def5);

			// def6 uses the same seven-standard list as def5.
			SettingDefinition def6 = new SettingDefinition(PlayerCourseStructureStartsOpenSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION, LearningStandardValue.AICC, LearningStandardValue.CMI5 }, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show the course outline when the course loads or if it should initially be collaspsed and hidden. Only valid if ShowCourseStructure is true.");
			AllSettings.Add(PlayerCourseStructureStartsOpenSettingId, def6);
			AllAliases.Add(PlayerCourseStructureStartsOpenSettingId, def6);

			SettingDefinition def7 = new SettingDefinition(PlayerShowNavBarSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show the navigation bar containing buttons like Prev, Next, Exit, etc");
			AllSettings.Add(PlayerShowNavBarSettingId, def7);
			AllAliases.Add(PlayerShowNavBarSettingId, def7);

			SettingDefinition def8 = new SettingDefinition(PlayerShowTitleBarSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should show the title bar containing the name of the package being delivered");
			AllSettings.Add(PlayerShowTitleBarSettingId, def8);
			AllAliases.Add(PlayerShowTitleBarSettingId, def8);

			// def9 lists only SCORM_11, SCORM_12, AICC and CMI5, leaving out the three SCORM 2004
			// editions that def5 and def6 include.
			SettingDefinition def9 = new SettingDefinition(PlayerEnableFlowNavSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.AICC , LearningStandardValue.CMI5 }, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should allow the learner to use Previous and Next navigation elements to go through the course");
			AllSettings.Add(PlayerEnableFlowNavSettingId, def9);
			AllAliases.Add(PlayerEnableFlowNavSettingId, def9);

			SettingDefinition def10 = new SettingDefinition(PlayerEnableChoiceNavSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.AICC, LearningStandardValue.CMI5 }, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the interface should allow the learner to choose specific parts to the course to take in any order from the course outline");
			AllSettings.Add(PlayerEnableChoiceNavSettingId, def10);
			AllAliases.Add(PlayerEnableChoiceNavSettingId, def10);

			// For this nonNegativeInt setting, the default argument is null, whereas the
			// YesNoValue definitions above pass "UNDEFINED".
			SettingDefinition def11 = new SettingDefinition(PlayerCourseStructureWidthSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "nonNegativeInt", "", null, null, false, "Specifies the default width in pixels for the course outline when shown in the legacy player. This setting does not apply to the modern player.");
			AllSettings.Add(PlayerCourseStructureWidthSettingId, def11);
			AllAliases.Add(PlayerCourseStructureWidthSettingId, def11);

			SettingDefinition def12 = new SettingDefinition(PlayerPreventRightClickSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the player should allow the learner to right click within its frames. This setting can add a small measure of security to the application by making it harder to view the source.");
			AllSettings.Add(PlayerPreventRightClickSettingId, def12);
			AllAliases.Add(PlayerPreventRightClickSettingId, def12);

			// Uses the InvalidMenuItemActionValue enum type string and passes null in the default
			// position, as def11 does.
			SettingDefinition def13 = new SettingDefinition(PlayerInvalidMenuItemActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.InvalidMenuItemActionValue", "", null, null, false, "Specifies the method of disabling items in the course outline which for which a request would not succeed.");
			AllSettings.Add(PlayerInvalidMenuItemActionSettingId, def13);
			AllAliases.Add(PlayerInvalidMenuItemActionSettingId, def13);

			// def14 is the only definition in this file whose alias argument is not empty.
			const string legacyAlias = "NoNavbarWhenForcedFrameset";
			// The type string is "bool" and the default text is "false". That default is a string
			// Boolean.Parse in the SuppressNavbarWhenForcedFrameset getter accepts.
			SettingDefinition def14 = new SettingDefinition(SuppressNavbarWhenForcedFramesetSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "bool", legacyAlias, "false", null, false, "When enabled, prevents the navbar from showing for requests with the forceFrameset parameter");
			AllSettings.Add(SuppressNavbarWhenForcedFramesetSettingId, def14);
			// As with the other definitions, AllAliases is first keyed by the current id.
			AllAliases.Add(SuppressNavbarWhenForcedFramesetSettingId, def14);
			// This assigns through the indexer rather than Add and maps the legacy name to the
			// same def14 object. A lookup in AllAliases by either "NoNavbarWhenForcedFrameset" or
			// the current id therefore yields one definition.
			AllAliases[legacyAlias] = def14;
			
		}


		/// <summary>
		/// Integer-valued property parsed with ParseNonNegativeInteger, matching the
		/// "nonNegativeInt" type string of def36.
		/// </summary>
		public virtual int PlayerDesiredWidth {
			get {
				string settingValue = InternalGetSettingById(PlayerDesiredWidthSettingId, true);
				try{
					// A failure is logged and wrapped by the catch below with
					// PlayerDesiredWidthSettingId, so the exception names the width setting, not
					// the height.
					return ParseNonNegativeInteger(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse PlayerDesiredWidth value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerDesiredWidthSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerDesiredWidthSettingId, settingValue);
				writeableStore.Put(PlayerDesiredWidthSettingId, settingValue);
			}
		}


		/// <summary>
		/// Reads and writes the desired height under its own id, using the same non-negative
		/// integer parsing as the desired width. Its definition is def37.
		/// </summary>
		public virtual int PlayerDesiredHeight {
			get {
				string settingValue = InternalGetSettingById(PlayerDesiredHeightSettingId, true);
				try{
					return ParseNonNegativeInteger(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse PlayerDesiredHeight value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerDesiredHeightSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerDesiredHeightSettingId, settingValue);
				writeableStore.Put(PlayerDesiredHeightSettingId, settingValue);
			}
		}


		/// <summary>
		/// Enum-valued YesNoValue property for the desired full-screen flag. Its definition, def38,
		/// gives "UNDEFINED" as the default text.
		/// </summary>
		public virtual YesNoValue PlayerDesiredFullScreen {
			get {
				string settingValue = InternalGetSettingById(PlayerDesiredFullScreenSettingId, true);
				try{
					return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerDesiredFullScreen value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerDesiredFullScreenSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerDesiredFullScreenSettingId, settingValue);
				writeableStore.Put(PlayerDesiredFullScreenSettingId, settingValue);
			}
		}


		/// <summary>
		/// Integer-valued property parsed with ParseNonNegativeInteger, matching the
		/// "nonNegativeInt" type string on def39.
		/// </summary>
		public virtual int PlayerRequiredWidth {
			get {
				string settingValue = InternalGetSettingById(PlayerRequiredWidthSettingId, true);
				try{
					return ParseNonNegativeInteger(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse PlayerRequiredWidth value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerRequiredWidthSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerRequiredWidthSettingId, settingValue);
				writeableStore.Put(PlayerRequiredWidthSettingId, settingValue);
			}
		}


		/// <summary>
		/// Required height, read and written through the same parse-then-wrap and
		/// serialize-validate-store steps as the required width. Its definition is def40.
		/// </summary>
		public virtual int PlayerRequiredHeight {
			get {
				string settingValue = InternalGetSettingById(PlayerRequiredHeightSettingId, true);
				try{
					return ParseNonNegativeInteger(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse PlayerRequiredHeight value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerRequiredHeightSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerRequiredHeightSettingId, settingValue);
				writeableStore.Put(PlayerRequiredHeightSettingId, settingValue);
			}
		}


		/// <summary>
		/// Enum-valued YesNoValue property for the required full-screen flag. Its definition is
		/// def41.
		/// </summary>
		public virtual YesNoValue PlayerRequiredFullScreen {
			get {
				string settingValue = InternalGetSettingById(PlayerRequiredFullScreenSettingId, true);
				try{
					return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerRequiredFullScreen value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerRequiredFullScreenSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerRequiredFullScreenSettingId, settingValue);
				writeableStore.Put(PlayerRequiredFullScreenSettingId, settingValue);
			}
		}


		/// <summary>
		/// Parses into LaunchTypeValue. This property and PlayerLaunchType share an enum type but
		/// are stored under separate ids, so setting one leaves the other untouched.
		/// </summary>
		public virtual LaunchTypeValue PlayerScoLaunchType {
			get {
				string settingValue = InternalGetSettingById(PlayerScoLaunchTypeSettingId, true);
				try{
					return ParseEnum<LaunchTypeValue>(settingValue, typeof(LaunchTypeValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerScoLaunchType value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerScoLaunchTypeSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerScoLaunchTypeSettingId, settingValue);
				writeableStore.Put(PlayerScoLaunchTypeSettingId, settingValue);
			}
		}


		/// <summary>
		/// The whole-player launch type is held under PlayerLaunchTypeSettingId, apart from
		/// PlayerScoLaunchType.
		/// </summary>
		public virtual LaunchTypeValue PlayerLaunchType {
			get {
				string settingValue = InternalGetSettingById(PlayerLaunchTypeSettingId, true);
				try{
					return ParseEnum<LaunchTypeValue>(settingValue, typeof(LaunchTypeValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerLaunchType value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerLaunchTypeSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerLaunchTypeSettingId, settingValue);
				writeableStore.Put(PlayerLaunchTypeSettingId, settingValue);
			}
		}


		/// <summary>
		/// Regex-valued property. The stored pattern text is turned into a Regex object by
		/// ParseRegex each time the getter runs.
		/// </summary>
		public virtual Regex ForceFramesetUserAgentRegex {
			get {
				string settingValue = InternalGetSettingById(ForceFramesetUserAgentRegexSettingId, true);
				try{
					// A pattern that ParseRegex cannot turn into a Regex surfaces to callers only
					// as the wrapped ConfigurationSettingException below.
					return ParseRegex(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse ForceFramesetUserAgentRegex value: " + settingValue, e);
					throw new ConfigurationSettingException(ForceFramesetUserAgentRegexSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				// The Regex object goes through the same SerializeObject call as every other type.
				// ValidateSetting then checks the resulting string against
				// ForceFramesetUserAgentRegexSettingId.
				string settingValue = SerializeObject(value);
				ValidateSetting(ForceFramesetUserAgentRegexSettingId, settingValue);
				writeableStore.Put(ForceFramesetUserAgentRegexSettingId, settingValue);
			}
		}


		/// <summary>
		/// Bool-valued property read with Boolean.Parse. Its definition, def45, gives "true" as the
		/// default text.
		/// </summary>
		public virtual bool ForceFramesetByRegex {
			get {
				string settingValue = InternalGetSettingById(ForceFramesetByRegexSettingId, true);
				try{
					// As with the other bool settings, "True" or "true" parse, while "yes" or "1"
					// throw and are wrapped by the catch below.
					return Boolean.Parse(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse ForceFramesetByRegex value: " + settingValue, e);
					throw new ConfigurationSettingException(ForceFramesetByRegexSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(ForceFramesetByRegexSettingId, settingValue);
				writeableStore.Put(ForceFramesetByRegexSettingId, settingValue);
			}
		}


		/// <summary>
		/// Enum-valued YesNoValue property. Its definition, def46, restricts the learning standards
		/// to the SCORM values and AICC.
		/// </summary>
		public virtual YesNoValue PlayerPreventWindowResize {
			get {
				string settingValue = InternalGetSettingById(PlayerPreventWindowResizeSettingId, true);
				try{
					return ParseEnum<YesNoValue>(settingValue, typeof(YesNoValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerPreventWindowResize value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerPreventWindowResizeSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerPreventWindowResizeSettingId, settingValue);
				writeableStore.Put(PlayerPreventWindowResizeSettingId, settingValue);
			}
		}


		/// <summary>
		/// Bool-valued property parsed with Boolean.Parse. Its definition, def47, gives "false" as
		/// the default text.
		/// </summary>
		public virtual bool UseLegacyMobileFramesetBehavior {
			get {
				string settingValue = InternalGetSettingById(UseLegacyMobileFramesetBehaviorSettingId, true);
				try{
					return Boolean.Parse(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse UseLegacyMobileFramesetBehavior value: " + settingValue, e);
					throw new ConfigurationSettingException(UseLegacyMobileFramesetBehaviorSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(UseLegacyMobileFramesetBehaviorSettingId, settingValue);
				writeableStore.Put(UseLegacyMobileFramesetBehaviorSettingId, settingValue);
			}
		}


		/// <summary>
		/// A second regex-valued setting, with the same ParseRegex read path as
		/// ForceFramesetUserAgentRegex but stored under its own id.
		/// </summary>
		public virtual Regex MediaContentPathReplacementRegex {
			get {
				string settingValue = InternalGetSettingById(MediaContentPathReplacementRegexSettingId, true);
				try{
					// ParseRegex is called on every read, so nothing built here is reused between
					// calls.
					return ParseRegex(settingValue);
				}catch(Exception e){
					Logger.Error("Could not parse MediaContentPathReplacementRegex value: " + settingValue, e);
					throw new ConfigurationSettingException(MediaContentPathReplacementRegexSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(MediaContentPathReplacementRegexSettingId, settingValue);
				writeableStore.Put(MediaContentPathReplacementRegexSettingId, settingValue);
			}
		}



		/// <summary>
		/// Registers the launch-behaviour definitions in the same shared AllSettings and AllAliases
		/// tables as InitializePlayerNavigationSettings. None of these definitions declares an
		/// alias.
		/// </summary>
		private static void InitializePlayerLaunchBehaviorSettings() {
			// Width and height definitions use the "nonNegativeInt" type string with a null
			// default, matching the ParseNonNegativeInteger getters above.
			SettingDefinition def36 = new SettingDefinition(PlayerDesiredWidthSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "nonNegativeInt", "", null, null, false, "The number of pixels in width the course would like to have available, if possible, during delivery.");
			AllSettings.Add(PlayerDesiredWidthSettingId, def36);
			AllAliases.Add(PlayerDesiredWidthSettingId, def36);

			SettingDefinition def37 = new SettingDefinition(PlayerDesiredHeightSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "nonNegativeInt", "", null, null, false, "The number of pixels in height the course would like to have available, if possible, during delivery.");
			AllSettings.Add(PlayerDesiredHeightSettingId, def37);
			AllAliases.Add(PlayerDesiredHeightSettingId, def37);

			// The full-screen definitions, this one and def41, use "Enum.YesNoValue" with the
			// "UNDEFINED" default text.
			SettingDefinition def38 = new SettingDefinition(PlayerDesiredFullScreenSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies that the course is best experienced when it occupies the full screen.");
			AllSettings.Add(PlayerDesiredFullScreenSettingId, def38);
			AllAliases.Add(PlayerDesiredFullScreenSettingId, def38);

			SettingDefinition def39 = new SettingDefinition(PlayerRequiredWidthSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "nonNegativeInt", "", null, null, false, "The number of pixels in width the course must occupy to function correctly.");
			AllSettings.Add(PlayerRequiredWidthSettingId, def39);
			AllAliases.Add(PlayerRequiredWidthSettingId, def39);

			SettingDefinition def40 = new SettingDefinition(PlayerRequiredHeightSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "nonNegativeInt", "", null, null, false, "The number of pixels in height the course must occupy to function correctly.");
			AllSettings.Add(PlayerRequiredHeightSettingId, def40);
			AllAliases.Add(PlayerRequiredHeightSettingId, def40);

			SettingDefinition def41 = new SettingDefinition(PlayerRequiredFullScreenSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies that the course must be experienced in full screen mode to function correctly.");
			AllSettings.Add(PlayerRequiredFullScreenSettingId, def41);
			AllAliases.Add(PlayerRequiredFullScreenSettingId, def41);

			// def42 and def43 share the "Enum.LaunchTypeValue" type string and a null default, but
			// are registered under different ids.
			SettingDefinition def42 = new SettingDefinition(PlayerScoLaunchTypeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.LaunchTypeValue", "", null, null, false, "Specifies how the individual parts of the course should be launched");
			AllSettings.Add(PlayerScoLaunchTypeSettingId, def42);
			AllAliases.Add(PlayerScoLaunchTypeSettingId, def42);

			SettingDefinition def43 = new SettingDefinition(PlayerLaunchTypeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "Enum.LaunchTypeValue", "", null, null, false, "Specifies how the player as a whole should be launched for this course.");
			AllSettings.Add(PlayerLaunchTypeSettingId, def43);
			AllAliases.Add(PlayerLaunchTypeSettingId, def43);

			// A regex-typed definition with an empty default text. It is one of the three
			// definitions in this file, with def45 and def48, that pass true for the flag
			// argument; all others pass false.
			SettingDefinition def44 = new SettingDefinition(ForceFramesetUserAgentRegexSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "regex", "", "", null, true, "The regex used to determine if a learner's User-Agent should force the course to launch as though the PlayerScoLaunchType were set to FRAMESET, ignoring the configured value. The default value of this setting will not match any User-Agent. This check can be disabled by setting ForceFramesetByRegex to false.");
			AllSettings.Add(ForceFramesetUserAgentRegexSettingId, def44);
			AllAliases.Add(ForceFramesetUserAgentRegexSettingId, def44);

			// The "bool" type string with "true" as the default text, readable by the
			// Boolean.Parse call in the ForceFramesetByRegex getter.
			SettingDefinition def45 = new SettingDefinition(ForceFramesetByRegexSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "bool", "", "true", null, true, "If a learner's User-Agent matches the regex defined by ForceFramesetByRegex, then the SCO will be launched in a frameset, ignoring the PlayerScoLaunchType. These settings can be used to force a package to launch within a frameset on mobile devices while launching the SCO in a new window for desktops.");
			AllSettings.Add(ForceFramesetByRegexSettingId, def45);
			AllAliases.Add(ForceFramesetByRegexSettingId, def45);

			// def46 lists SCORM_11, SCORM_12, the three SCORM 2004 editions and AICC, but not
			// CMI5, unlike def5 and def6.
			SettingDefinition def46 = new SettingDefinition(PlayerPreventWindowResizeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION, LearningStandardValue.AICC }, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the player should allow the learner to resize its windows.");
			AllSettings.Add(PlayerPreventWindowResizeSettingId, def46);
			AllAliases.Add(PlayerPreventWindowResizeSettingId, def46);

			// The default text "false" here, with the "bool" type, is read through Boolean.Parse
			// in UseLegacyMobileFramesetBehavior.
			SettingDefinition def47 = new SettingDefinition(UseLegacyMobileFramesetBehaviorSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "bool", "", "false", null, false, "Determines how to handle mobile launches. When set to true, then Engine will use the old behavior (where forceFrameset is needed to do a frameset launch, and SuppressNavbarWhenForcedFrameset is needed to hide the navbar). When set to false, mobile launches will be treated the same way as desktop launches.");
			AllSettings.Add(UseLegacyMobileFramesetBehaviorSettingId, def47);
			AllAliases.Add(UseLegacyMobileFramesetBehaviorSettingId, def47);

			// The second regex-typed definition, built like def44 with the "regex" type, an empty
			// default text and true for the flag.
			SettingDefinition def48 = new SettingDefinition(MediaContentPathReplacementRegexSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] {}, "regex", "", "", null, true, "The regex used to replace a section of the contentPath in the cmi5 launchParams. When this is set, any section of the contentPath that matches this regex will be replaced with the value returned from the integration method GetPathToPackage (if it returns a value).");
			AllSettings.Add(MediaContentPathReplacementRegexSettingId, def48);
			AllAliases.Add(MediaContentPathReplacementRegexSettingId, def48);
		}
		


		/// <summary>
		/// Parses into ExitActionValue, unlike the YesNoValue and LaunchTypeValue settings above.
		/// It uses the same log-then-wrap failure handling.
		/// </summary>
		public virtual ExitActionValue PlayerIntermediateScoSatisfiedNormalExitAction {
			get {
				string settingValue = InternalGetSettingById(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, true);
				try{
					return ParseEnum<ExitActionValue>(settingValue, typeof(ExitActionValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerIntermediateScoSatisfiedNormalExitAction value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, settingValue);
				writeableStore.Put(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, settingValue);
			}
		}


		/// <summary>
		/// Uses the same ExitActionValue parsing as PlayerIntermediateScoSatisfiedNormalExitAction,
		/// but reads and writes its own id, so the two settings are stored apart.
		/// </summary>
		public virtual ExitActionValue PlayerIntermediateScoSatisfiedSuspendExitAction {
			get {
				string settingValue = InternalGetSettingById(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, true);
				try{
					return ParseEnum<ExitActionValue>(settingValue, typeof(ExitActionValue));
				}catch(Exception e){
					Logger.Error("Could not parse PlayerIntermediateScoSatisfiedSuspendExitAction value: " + settingValue, e);
					throw new ConfigurationSettingException(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, settingValue, "The value is not valid", e);
				}
			}
			set{
				string settingValue = SerializeObject(value);
				ValidateSetting(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, settingValue);
				writeableStore.Put(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, settingValue);
			}
		}
	}
}
