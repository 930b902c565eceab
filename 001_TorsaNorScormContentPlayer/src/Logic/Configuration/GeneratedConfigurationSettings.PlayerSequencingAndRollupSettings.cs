using System;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration {
	public partial class GeneratedConfigurationSettings : BaseConfigurationSettings {

		#region PlayerFinalScoCourseNotSatisfiedTimeoutExitAction

		/// <summary>
		/// Description: The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of timeout.
		/// Application: Registration
		/// </summary>
		public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedTimeoutExitAction {
			// The setting is read through InternalGetSettingById on every access and is not cached
			// here, so a changed stored value shows on the next read.
			get { 
				string valueStr = InternalGetSettingById(PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, true);

				try {
					// Any exception from ParseEnum, whatever its cause, is caught below and
					// wrapped with this setting's id.
					return ParseEnum<ExitActionValue>(valueStr, typeof(ExitActionValue));
				}
				catch(Exception e) {
					// The raw value is logged before the exception is thrown, so it is recorded
					// even when the caller discards the exception.
					Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedTimeoutExitAction value: " + valueStr, e);

					// The ConfigurationSettingException carries the setting id and the raw string,
					// and keeps the parse failure as its inner exception.
					throw new ConfigurationSettingException(PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerFinalScoCourseNotSatisfiedLogoutExitAction

		/// <summary>
		/// Description: The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of logout.
		/// Application: Registration
		/// </summary>
		public virtual ExitActionValue PlayerFinalScoCourseNotSatisfiedLogoutExitAction {
			// This getter follows the same pattern as the timeout variant above; only the setting
			// id and the log text differ.
			get { 
				string valueStr = InternalGetSettingById(PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, true);

				try {
					return ParseEnum<ExitActionValue>(valueStr, typeof(ExitActionValue));
				}
				catch(Exception e) {
					// The log text names the property, so the log and the id in the thrown
					// exception identify the same setting.
					Logger.Error("Could not parse PlayerFinalScoCourseNotSatisfiedLogoutExitAction value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		/// <summary>
		/// This registers the sixteen exit-action settings: intermediate or final SCO, satisfied or
		/// not satisfied, each crossed with normal, suspend, timeout and logout exits. Each setting
		/// has a typed getter elsewhere in this partial class. Every definition here applies to
		/// SCORM 1.1 and 1.2 only, unlike the rollup settings, which also list cmi5.
		/// </summary>
		private static void InitializePlayerRudimentarySequencingSettings() {

			// Desription: The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of normal.
			SettingDefinition settingDef;

			// Every exit-action definition uses the registration level, the application permission
			// and the type string "Enum.ExitActionValue". The getters parse with ExitActionValue,
			// so the type string and the enum must name the same type.
			settingDef = new SettingDefinition(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of normal.");

			// Each id is added to both AllSettings and AllAliases, with the id itself as the alias
			// key. A lookup by id therefore resolves through either map to the same
			// SettingDefinition instance.
			AllSettings.Add(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, settingDef);
			// The alias entry points at the same object as the AllSettings entry, not a second
			// definition. Changing that object is seen through both maps.
			AllAliases.Add(PlayerIntermediateScoSatisfiedNormalExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of suspend.
			settingDef = new SettingDefinition(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of suspend.");

			AllSettings.Add(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, settingDef);
			AllAliases.Add(PlayerIntermediateScoSatisfiedSuspendExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of timeout.
			settingDef = new SettingDefinition(PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of timeout.");

			AllSettings.Add(PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerIntermediateScoSatisfiedTimeoutExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of logout.
			settingDef = new SettingDefinition(PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has been satisfied in the middle of a course exits with an exit type of logout.");

			AllSettings.Add(PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerIntermediateScoSatisfiedLogoutExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO in the middle of a course that has not been satisfied exits with an exit type of normal.
			settingDef = new SettingDefinition(PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO in the middle of a course that has not been satisfied exits with an exit type of normal.");

			AllSettings.Add(PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, settingDef);
			AllAliases.Add(PlayerIntermediateScoNotSatisfiedNormalExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of suspend.
			settingDef = new SettingDefinition(PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of suspend.");

			AllSettings.Add(PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, settingDef);
			AllAliases.Add(PlayerIntermediateScoNotSatisfiedSuspendExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of timeout.
			settingDef = new SettingDefinition(PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of timeout.");

			AllSettings.Add(PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerIntermediateScoNotSatisfiedTimeoutExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of logout.
			settingDef = new SettingDefinition(PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO that has not been satisfied in the middle of a course exits with an exit type of logout.");

			AllSettings.Add(PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerIntermediateScoNotSatisfiedLogoutExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of normal.
			settingDef = new SettingDefinition(PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of normal.");

			AllSettings.Add(PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseSatisfiedNormalExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of suspend.
			settingDef = new SettingDefinition(PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of suspend.");

			AllSettings.Add(PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseSatisfiedSuspendExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of timeout.
			settingDef = new SettingDefinition(PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of timeout.");

			AllSettings.Add(PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseSatisfiedTimeoutExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of logout.
			settingDef = new SettingDefinition(PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has been satisfied exits with an exit type of logout.");

			AllSettings.Add(PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseSatisfiedLogoutExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of normal.
			settingDef = new SettingDefinition(PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of normal.");

			AllSettings.Add(PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseNotSatisfiedNormalExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of suspend.
			settingDef = new SettingDefinition(PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of suspend.");

			AllSettings.Add(PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseNotSatisfiedSuspendExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of timeout.
			settingDef = new SettingDefinition(PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of timeout.");

			AllSettings.Add(PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseNotSatisfiedTimeoutExitActionSettingId, settingDef);



			// Desription: The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of logout.
			settingDef = new SettingDefinition(PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12 }, "Enum.ExitActionValue", "", null, null, false, "The navigation behavior the SCP should display when a SCO at the end of the course that has not been satisfied exits with an exit type of logout.");

			AllSettings.Add(PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, settingDef);
			AllAliases.Add(PlayerFinalScoCourseNotSatisfiedLogoutExitActionSettingId, settingDef);
		}
	


		#region PlayerStatusDisplayPreference

		/// <summary>
		/// Description: Specifies how the player should display the completion and success status of individual SCOs.
		/// Application: Registration
		/// </summary>
		public virtual StatusDisplayValue PlayerStatusDisplayPreference {
			// The value is parsed as StatusDisplayValue, which must match the
			// "Enum.StatusDisplayValue" type registered for this id.
			get { 
				string valueStr = InternalGetSettingById(PlayerStatusDisplayPreferenceSettingId, true);

				try {
					return ParseEnum<StatusDisplayValue>(valueStr, typeof(StatusDisplayValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerStatusDisplayPreference value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerStatusDisplayPreferenceSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerScoreRollupModeValue

		/// <summary>
		/// Description: Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2
		/// Application: Registration
		/// </summary>
		public virtual ScoreRollupMethodValue PlayerScoreRollupModeValue {
			// The value is parsed as ScoreRollupMethodValue, which matches
			// "Enum.ScoreRollupMethodValue" in its definition.
			get { 
				string valueStr = InternalGetSettingById(PlayerScoreRollupModeValueSettingId, true);

				try {
					return ParseEnum<ScoreRollupMethodValue>(valueStr, typeof(ScoreRollupMethodValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerScoreRollupModeValue value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerScoreRollupModeValueSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerScoreRollupModeNumberOfScoringObjects

		/// <summary>
		/// Description: Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2
		/// Application: Registration
		/// </summary>
		public virtual int PlayerScoreRollupModeNumberOfScoringObjects {
			// The value is read with the true flag and parsed as an int. It is not nullable, so an
			// absent value reaches Int32.Parse and throws.
			get { 
				string valueStr = InternalGetSettingById(PlayerScoreRollupModeNumberOfScoringObjectsSettingId, true);

				try {
					// Int32.Parse accepts only a whole number in Int32 range, read with the
					// current culture. A null value raises ArgumentNullException, and "" or "2.5"
					// raises FormatException. "2147483648" is one past Int32.MaxValue, so it
					// raises OverflowException. All of these land in the catch below.
					return Int32.Parse(valueStr);
				}
				catch(Exception e) {
					// The raw string is logged before the wrapping exception is thrown, so a bad
					// stored value can be seen in the log even if a caller swallows the exception.
					Logger.Error("Could not parse PlayerScoreRollupModeNumberOfScoringObjects value: " + valueStr, e);

					// Callers only ever see ConfigurationSettingException from a failed parse,
					// never the FormatException or OverflowException itself. The original
					// exception is kept as the inner exception, and the setting id and raw value
					// travel with it.
					throw new ConfigurationSettingException(PlayerScoreRollupModeNumberOfScoringObjectsSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerStatusRollupModeValue

		/// <summary>
		/// Description: Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2
		/// Application: Registration
		/// </summary>
		public virtual StatusRollupMethodValue PlayerStatusRollupModeValue {
			// The value is parsed as StatusRollupMethodValue, which matches the registered
			// "Enum.StatusRollupMethodValue".
			get { 
				string valueStr = InternalGetSettingById(PlayerStatusRollupModeValueSettingId, true);

				try {
					return ParseEnum<StatusRollupMethodValue>(valueStr, typeof(StatusRollupMethodValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerStatusRollupModeValue value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerStatusRollupModeValueSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerStatusRollupModeThresholdScore

		/// <summary>
		/// Description: Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2
		/// Application: Registration
		/// </summary>
		public virtual double PlayerStatusRollupModeThresholdScore {
			// The value is read with the false flag, unlike every other getter in this class.
			get { 
				// This is the only getter that passes false as the second argument, and its
				// definition is registered with type "nullableDouble" rather than a plain numeric
				// type. Keep the flag, the ParseDouble call and the registered type string in step
				// if any of them changes.
				string valueStr = InternalGetSettingById(PlayerStatusRollupModeThresholdScoreSettingId, false);

				try {
					// The second argument to ParseDouble is true only here. Whatever ParseDouble
					// does with an unusable string, any exception it throws is logged and rethrown
					// below as a ConfigurationSettingException for this setting id.
					return ParseDouble(valueStr, true);
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerStatusRollupModeThresholdScore value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerStatusRollupModeThresholdScoreSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerApplyRollupStatusToSuccess

		/// <summary>
		/// Description: Specifies whether the success status should be updated based on the rudimentary status rollup rules.
		/// Application: Registration
		/// Default Value: UNDEFINED
		/// </summary>
		public virtual YesNoValue PlayerApplyRollupStatusToSuccess {
			// The value is parsed as YesNoValue, and the registered default is "UNDEFINED", so
			// that name must exist in YesNoValue.
			get { 
				string valueStr = InternalGetSettingById(PlayerApplyRollupStatusToSuccessSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerApplyRollupStatusToSuccess value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerApplyRollupStatusToSuccessSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerFirstScoIsPretest

		/// <summary>
		/// Description: Specifies whether the first SCO in the course should be considered a pretest. If true and the first SCO is passed, the rest of the course will be marked as completed.
		/// Application: Registration
		/// Default Value: UNDEFINED
		/// </summary>
		public virtual YesNoValue PlayerFirstScoIsPretest {
			// The value is parsed as YesNoValue and uses the same "UNDEFINED" default as
			// PlayerApplyRollupStatusToSuccess.
			get { 
				string valueStr = InternalGetSettingById(PlayerFirstScoIsPretestSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerFirstScoIsPretest value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerFirstScoIsPretestSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		/// <summary>
		/// This registers the status display, score rollup, status rollup and pretest settings.
		/// Unlike the exit-action settings, these also apply to cmi5. Each id must match the one
		/// read by its getter in this class.
		/// </summary>
		private static void InitializePlayerRudimentaryRollupSettings() {

			// Desription: Specifies how the player should display the completion and success status of individual SCOs.
			SettingDefinition settingDef;

			// The single settingDef local is reassigned for every definition. Each Add stores the
			// current object before the next assignment replaces it, so reordering a construction
			// past its Add calls would register the wrong definition.
			settingDef = new SettingDefinition(PlayerStatusDisplayPreferenceSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.CMI5 }, "Enum.StatusDisplayValue", "", null, null, false, "Specifies how the player should display the completion and success status of individual SCOs.");

			AllSettings.Add(PlayerStatusDisplayPreferenceSettingId, settingDef);
			AllAliases.Add(PlayerStatusDisplayPreferenceSettingId, settingDef);



			// Desription: Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2
			settingDef = new SettingDefinition(PlayerScoreRollupModeValueSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.CMI5 }, "Enum.ScoreRollupMethodValue", "", null, null, false, "Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2");

			AllSettings.Add(PlayerScoreRollupModeValueSettingId, settingDef);
			AllAliases.Add(PlayerScoreRollupModeValueSettingId, settingDef);



			// Desription: Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2
			settingDef = new SettingDefinition(PlayerScoreRollupModeNumberOfScoringObjectsSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.CMI5 }, "int", "", null, null, false, "Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2");

			AllSettings.Add(PlayerScoreRollupModeNumberOfScoringObjectsSettingId, settingDef);
			AllAliases.Add(PlayerScoreRollupModeNumberOfScoringObjectsSettingId, settingDef);



			// Desription: Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2
			settingDef = new SettingDefinition(PlayerStatusRollupModeValueSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.CMI5 }, "Enum.StatusRollupMethodValue", "", null, null, false, "Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2");

			AllSettings.Add(PlayerStatusRollupModeValueSettingId, settingDef);
			AllAliases.Add(PlayerStatusRollupModeValueSettingId, settingDef);



			// Desription: Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2
			settingDef = new SettingDefinition(PlayerStatusRollupModeThresholdScoreSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.CMI5 }, "nullableDouble", "", null, null, false, "Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2");

			AllSettings.Add(PlayerStatusRollupModeThresholdScoreSettingId, settingDef);
			AllAliases.Add(PlayerStatusRollupModeThresholdScoreSettingId, settingDef);



			// Desription: Specifies whether the success status should be updated based on the rudimentary status rollup rules.
			settingDef = new SettingDefinition(PlayerApplyRollupStatusToSuccessSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.CMI5 }, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the success status should be updated based on the rudimentary status rollup rules.");

			AllSettings.Add(PlayerApplyRollupStatusToSuccessSettingId, settingDef);
			AllAliases.Add(PlayerApplyRollupStatusToSuccessSettingId, settingDef);



			// Desription: Specifies whether the first SCO in the course should be considered a pretest. If true and the first SCO is passed, the rest of the course will be marked as completed.
			settingDef = new SettingDefinition(PlayerFirstScoIsPretestSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new LearningStandardValue[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.CMI5 }, "Enum.YesNoValue", "", "UNDEFINED", null, false, "Specifies whether the first SCO in the course should be considered a pretest. If true and the first SCO is passed, the rest of the course will be marked as completed.");

			AllSettings.Add(PlayerFirstScoIsPretestSettingId, settingDef);
			AllAliases.Add(PlayerFirstScoIsPretestSettingId, settingDef);
		}
	


		#region PlayerWrapScoWindowWithApi

		/// <summary>
		/// The value is parsed as YesNoValue. A value that does not parse is logged and rethrown as
		/// a ConfigurationSettingException for this id.
		/// </summary>
		public virtual YesNoValue PlayerWrapScoWindowWithApi {
			get { 
				string valueStr = InternalGetSettingById(PlayerWrapScoWindowWithApiSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerWrapScoWindowWithApi value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerWrapScoWindowWithApiSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerFinishCausesImmediateCommit

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerFinishCausesImmediateCommit {
			get { 
				string valueStr = InternalGetSettingById(PlayerFinishCausesImmediateCommitSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerFinishCausesImmediateCommit value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerFinishCausesImmediateCommitSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerAlwaysFlowToFirstSco

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerAlwaysFlowToFirstSco {
			get { 
				string valueStr = InternalGetSettingById(PlayerAlwaysFlowToFirstScoSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerAlwaysFlowToFirstSco value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerAlwaysFlowToFirstScoSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerLogoutCausesPlayerExit

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerLogoutCausesPlayerExit {
			get { 
				string valueStr = InternalGetSettingById(PlayerLogoutCausesPlayerExitSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerLogoutCausesPlayerExit value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerLogoutCausesPlayerExitSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerResetRunTimeData

		/// <summary>
		/// The value is parsed as ResetRunTimeDataTimingValue rather than YesNoValue, so its stored
		/// string must name a member of that enum.
		/// </summary>
		public virtual ResetRunTimeDataTimingValue PlayerResetRunTimeData {
			get { 
				string valueStr = InternalGetSettingById(PlayerResetRunTimeDataSettingId, true);

				try {
					return ParseEnum<ResetRunTimeDataTimingValue>(valueStr, typeof(ResetRunTimeDataTimingValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerResetRunTimeData value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerResetRunTimeDataSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerOfflineSynchMode

		/// <summary>
		/// The value is parsed as RsopSynchModeType, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual RsopSynchModeType PlayerOfflineSynchMode {
			get { 
				string valueStr = InternalGetSettingById(PlayerOfflineSynchModeSettingId, true);

				try {
					return ParseEnum<RsopSynchModeType>(valueStr, typeof(RsopSynchModeType));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerOfflineSynchMode value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerOfflineSynchModeSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerValidateInteractionResponses

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerValidateInteractionResponses {
			get { 
				string valueStr = InternalGetSettingById(PlayerValidateInteractionResponsesSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerValidateInteractionResponses value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerValidateInteractionResponsesSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerLookaheadSequencerMode

		/// <summary>
		/// The value is parsed as LookaheadSequencerModeValue, and a failure is logged and wrapped
		/// with this setting's id.
		/// </summary>
		public virtual LookaheadSequencerModeValue PlayerLookaheadSequencerMode {
			get { 
				string valueStr = InternalGetSettingById(PlayerLookaheadSequencerModeSettingId, true);

				try {
					return ParseEnum<LookaheadSequencerModeValue>(valueStr, typeof(LookaheadSequencerModeValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerLookaheadSequencerMode value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerLookaheadSequencerModeSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerScoreOverridesStatus

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerScoreOverridesStatus {
			get { 
				string valueStr = InternalGetSettingById(PlayerScoreOverridesStatusSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerScoreOverridesStatus value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerScoreOverridesStatusSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerAllowCompleteStatusChange

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerAllowCompleteStatusChange {
			get { 
				string valueStr = InternalGetSettingById(PlayerAllowCompleteStatusChangeSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerAllowCompleteStatusChange value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerAllowCompleteStatusChangeSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerScaleRawScore

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerScaleRawScore {
			get { 
				string valueStr = InternalGetSettingById(PlayerScaleRawScoreSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerScaleRawScore value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerScaleRawScoreSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerRollupEmptySetToUnknown

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerRollupEmptySetToUnknown {
			get { 
				string valueStr = InternalGetSettingById(PlayerRollupEmptySetToUnknownSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerRollupEmptySetToUnknown value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerRollupEmptySetToUnknownSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerReturnToLmsAction

		/// <summary>
		/// The value is parsed as ReturnToLmsActionValue, and a failure is logged and wrapped with
		/// this setting's id.
		/// </summary>
		public virtual ReturnToLmsActionValue PlayerReturnToLmsAction {
			get { 
				string valueStr = InternalGetSettingById(PlayerReturnToLmsActionSettingId, true);

				try {
					return ParseEnum<ReturnToLmsActionValue>(valueStr, typeof(ReturnToLmsActionValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerReturnToLmsAction value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerReturnToLmsActionSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerUseQuickLookaheadSequencer

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerUseQuickLookaheadSequencer {
			get { 
				string valueStr = InternalGetSettingById(PlayerUseQuickLookaheadSequencerSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerUseQuickLookaheadSequencer value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerUseQuickLookaheadSequencerSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerForceDisableRootChoice

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerForceDisableRootChoice {
			get { 
				string valueStr = InternalGetSettingById(PlayerForceDisableRootChoiceSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerForceDisableRootChoice value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerForceDisableRootChoiceSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerRollupRuntimeAtScoUnload

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerRollupRuntimeAtScoUnload {
			get { 
				string valueStr = InternalGetSettingById(PlayerRollupRuntimeAtScoUnloadSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerRollupRuntimeAtScoUnload value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerRollupRuntimeAtScoUnloadSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerForceObjectiveCompletionSetByContent

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerForceObjectiveCompletionSetByContent {
			get { 
				string valueStr = InternalGetSettingById(PlayerForceObjectiveCompletionSetByContentSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerForceObjectiveCompletionSetByContent value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerForceObjectiveCompletionSetByContentSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion



		#region PlayerInvokeRollupAtSuspendAll

		/// <summary>
		/// The value is parsed as YesNoValue, and a failure is logged and wrapped with this
		/// setting's id.
		/// </summary>
		public virtual YesNoValue PlayerInvokeRollupAtSuspendAll {
			get { 
				string valueStr = InternalGetSettingById(PlayerInvokeRollupAtSuspendAllSettingId, true);

				try {
					return ParseEnum<YesNoValue>(valueStr, typeof(YesNoValue));
				}
				catch(Exception e) {
					Logger.Error("Could not parse PlayerInvokeRollupAtSuspendAll value: " + valueStr, e);

					throw new ConfigurationSettingException(PlayerInvokeRollupAtSuspendAllSettingId, valueStr, "The value is not valid", e);
				}
			}
		}
	
		#endregion


	}
}
