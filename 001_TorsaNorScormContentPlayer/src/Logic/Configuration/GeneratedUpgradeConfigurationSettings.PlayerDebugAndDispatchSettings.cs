/*
 * Holds the typed accessors and registry entries for the player's debug capture, its
 * client-to-server communication and its dispatch settings. Most getters fetch the raw string
 * through InternalGetSettingById, convert it with a parser that matches the type name in the
 * setting's definition, and on any failure log the raw text and rethrow it as
 * ConfigurationSettingException. Setters work in reverse: SerializeObject, then ValidateSetting,
 * then writeableStore.Put, all under the same id constant the getter reads. The three static
 * Initialize methods build one SettingDefinition per id and add it to the shared AllSettings and
 * AllAliases tables, keyed by that id.
 */
#pragma warning disable 0108, 1591
namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    using log4net;
	using System;

	public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
		#region PlayerCaptureHistory

		/// <summary>
		/// Reads the stored text as a YesNoValue and writes it back as text. Its definition in
		/// InitializePlayerDebugSettings declares the type name "Enum.YesNoValue" and the default
		/// "UNDEFINED", so those two must stay in step with this parse.
		/// </summary>
		public virtual YesNoValue PlayerCaptureHistory
		{
			get
			{
				// The raw text is kept in a local before parsing so the catch block below can
				// report exactly which string failed.
				string valueAsString = InternalGetSettingById(PlayerCaptureHistorySettingId, true);
				try
				{
					// Both the type argument and the typeof argument name YesNoValue. If the enum
					// type changes, edit both, or ParseEnum receives two different types.
					return ParseEnum<YesNoValue>(valueAsString, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					// The catch takes every exception type, so a format error and an unexpected
					// failure are handled alike. The log gets the raw value even if a caller later
					// swallows the exception.
					Logger.Error("Could not parse PlayerCaptureHistory value: " + valueAsString, ex);
					// The original exception stays as the inner exception. The setting id and the
					// offending text travel with it, which lets callers tell which setting broke.
					throw new ConfigurationSettingException(PlayerCaptureHistorySettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				// The value is turned into the same string form that the getter later parses, so
				// what a set stores is what a later get reads.
				string valueAsString = SerializeObject(value);
				// Validation runs before the write. A value that ValidateSetting rejects by
				// throwing never reaches writeableStore.
				ValidateSetting(PlayerCaptureHistorySettingId, valueAsString);
				// The store is keyed by the same id constant that the getter passes to
				// InternalGetSettingById.
				writeableStore.Put(PlayerCaptureHistorySettingId, valueAsString);
			}
		}

		#endregion // PlayerCaptureHistory

		#region PlayerCaptureHistoryDetailed

		/// <summary>
		/// This has the same read/parse/wrap and serialize/validate/store shape as
		/// PlayerCaptureHistory, but under its own id. Its definition also uses "Enum.YesNoValue"
		/// with the default "UNDEFINED".
		/// </summary>
		public virtual YesNoValue PlayerCaptureHistoryDetailed
		{
			get
			{
				string valueAsString = InternalGetSettingById(PlayerCaptureHistoryDetailedSettingId, true);
				try
				{
					// When copying this block for a new enum setting, change the id, both enum
					// type references and the log text together. Each is spelled out separately.
					return ParseEnum<YesNoValue>(valueAsString, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					// The log text names this property explicitly, so a rename must update the
					// string as well as the id.
					Logger.Error("Could not parse PlayerCaptureHistoryDetailed value: " + valueAsString, ex);
					throw new ConfigurationSettingException(PlayerCaptureHistoryDetailedSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				// The serialized string goes through ValidateSetting before Put, as in the other
				// setters, so a rejected value leaves the stored one unchanged.
				string valueAsString = SerializeObject(value);
				ValidateSetting(PlayerCaptureHistoryDetailedSettingId, valueAsString);
				writeableStore.Put(PlayerCaptureHistoryDetailedSettingId, valueAsString);
			}
		}

		#endregion // PlayerCaptureHistoryDetailed

		/// <summary>
		/// Builds and registers thirteen definitions: the debugger capture switches, the timestamp
		/// and client-debugger switches, and the two capture-history settings. All thirteen use
		/// Registration level and Application permission.
		/// </summary>
		static private void InitializePlayerDebugSettings()
		{
			#region PlayerDebugControlAudit

			// The empty learningStandards array sets this definition apart from the later ones
			// that list specific SCORM editions. The default is the text "true" for a "bool" type.
			SettingDefinition playerDebugControlAuditSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugControlAuditSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture control data at the audit level");
			// Each definition goes into AllSettings under its id and into AllAliases under the
			// same id, so lookups by alias also resolve the plain id.
			AllSettings.Add(PlayerDebugControlAuditSettingId, playerDebugControlAuditSettingDefinition);
			AllAliases.Add(PlayerDebugControlAuditSettingId, playerDebugControlAuditSettingDefinition);

			#endregion

			#region PlayerDebugControlDetailed

			// This is the detailed counterpart of the control-audit switch. Apart from the id and
			// description, its fields are identical, including the default "true".
			SettingDefinition playerDebugControlDetailedSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugControlDetailedSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture control data at the detailed level");
			AllSettings.Add(PlayerDebugControlDetailedSettingId, playerDebugControlDetailedSettingDefinition);
			AllAliases.Add(PlayerDebugControlDetailedSettingId, playerDebugControlDetailedSettingDefinition);

			#endregion

			#region PlayerDebugRteAudit

			// The RunTime pair below mirrors the control pair: Registration level, no listed
			// standards, default "true".
			SettingDefinition playerDebugRteAuditSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugRteAuditSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture RunTime data at the audit level");
			AllSettings.Add(PlayerDebugRteAuditSettingId, playerDebugRteAuditSettingDefinition);
			AllAliases.Add(PlayerDebugRteAuditSettingId, playerDebugRteAuditSettingDefinition);

			#endregion

			#region PlayerDebugRteDetailed

			// This is the detailed RunTime switch. It has the same shape as its audit sibling
			// above, and only the id and description differ.
			SettingDefinition playerDebugRteDetailedSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugRteDetailedSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture RunTime data at the detailed level");
			AllSettings.Add(PlayerDebugRteDetailedSettingId, playerDebugRteDetailedSettingDefinition);
			AllAliases.Add(PlayerDebugRteDetailedSettingId, playerDebugRteDetailedSettingDefinition);

			#endregion

			#region PlayerDebugSequencingAudit

			// The sequencing audit and detailed switches list no learning standards, unlike the
			// "Simple" and LookAhead switches that follow.
			SettingDefinition playerDebugSequencingAuditSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugSequencingAuditSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture Sequencing data at the audit level");
			AllSettings.Add(PlayerDebugSequencingAuditSettingId, playerDebugSequencingAuditSettingDefinition);
			AllAliases.Add(PlayerDebugSequencingAuditSettingId, playerDebugSequencingAuditSettingDefinition);

			#endregion

			#region PlayerDebugSequencingDetailed

			// This is the sequencing detailed switch, with default "true" like its audit sibling.
			SettingDefinition playerDebugSequencingDetailedSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugSequencingDetailedSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture Sequencing data at the detailed level");
			AllSettings.Add(PlayerDebugSequencingDetailedSettingId, playerDebugSequencingDetailedSettingDefinition);
			AllAliases.Add(PlayerDebugSequencingDetailedSettingId, playerDebugSequencingDetailedSettingDefinition);

			#endregion

			#region PlayerDebugSequencingSimple

			// Of the definitions in this method, this is the only one whose learningStandards list
			// names a single standard, SCORM 2004 4th edition.
			SettingDefinition playerDebugSequencingSimpleSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugSequencingSimpleSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new[] { LearningStandardValue.SCORM_2004_4TH_EDITION },
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: @"Capture sequencing debugging information in a more human readable fashion than the very technical Audit or Detailed level");
			AllSettings.Add(PlayerDebugSequencingSimpleSettingId, playerDebugSequencingSimpleSettingDefinition);
			AllAliases.Add(PlayerDebugSequencingSimpleSettingId, playerDebugSequencingSimpleSettingDefinition);

			#endregion

			#region PlayerDebugLookAheadAudit

			// The LookAhead pair lists the SCORM 2004 2nd, 3rd and 4th editions.
			SettingDefinition playerDebugLookAheadAuditSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugLookAheadAuditSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new[] { LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION },
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture LookAhead Sequencing data at the audit level");
			AllSettings.Add(PlayerDebugLookAheadAuditSettingId, playerDebugLookAheadAuditSettingDefinition);
			AllAliases.Add(PlayerDebugLookAheadAuditSettingId, playerDebugLookAheadAuditSettingDefinition);

			#endregion

			#region PlayerDebugLookAheadDetailed

			// The default here is "false", whereas its audit sibling defaults to "true". The
			// description warns of a performance cost when it is enabled.
			SettingDefinition playerDebugLookAheadDetailedSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugLookAheadDetailedSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new[] { LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION },
					settingType: "bool",
					aliases: "",
					defaultValue: "false",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should the debugger capture LookAhead Sequencing data at the detailed level (use care when setting this to true, it can have a noticable performance impact)");
			AllSettings.Add(PlayerDebugLookAheadDetailedSettingId, playerDebugLookAheadDetailedSettingDefinition);
			AllAliases.Add(PlayerDebugLookAheadDetailedSettingId, playerDebugLookAheadDetailedSettingDefinition);

			#endregion

			#region PlayerDebugIncludeTimestamps

			// This switch is typed "bool" with default "true" and applies to the debug output as a
			// whole, not to one capture area.
			SettingDefinition playerDebugIncludeTimestampsSettingDefinition =
				new SettingDefinition(
					id: PlayerDebugIncludeTimestampsSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: false,
					description: "Should debug information include timestamps and measurements of how long individual functions are taking for performance monitoring");
			AllSettings.Add(PlayerDebugIncludeTimestampsSettingId, playerDebugIncludeTimestampsSettingDefinition);
			AllAliases.Add(PlayerDebugIncludeTimestampsSettingId, playerDebugIncludeTimestampsSettingDefinition);

			#endregion

			#region EnableClientDebugger

			// The default is "false". The description text is stored verbatim as data.
			SettingDefinition enableClientDebuggerSettingDefinition =
				new SettingDefinition(
					id: EnableClientDebuggerSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "false",
					fallbackSettingId: null,
					isHidden: false,
					description: @"If true, enables activating the debugger by typing ?????. This setting will also cause the user to be prompted whether they wish to see the debugger if an error occurs.");
			AllSettings.Add(EnableClientDebuggerSettingId, enableClientDebuggerSettingDefinition);
			AllAliases.Add(EnableClientDebuggerSettingId, enableClientDebuggerSettingDefinition);

			#endregion

			#region PlayerCaptureHistory

			// The type string "Enum.YesNoValue" corresponds to the ParseEnum<YesNoValue> call in
			// the PlayerCaptureHistory getter. If enum parsing rejects the default, that getter
			// throws ConfigurationSettingException.
			SettingDefinition playerCaptureHistorySettingDefinition =
				new SettingDefinition(
					id: PlayerCaptureHistorySettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "Enum.YesNoValue",
					aliases: "",
					defaultValue: "UNDEFINED",
					fallbackSettingId: null,
					isHidden: false,
					description: @"Specifies if the course should return attempt information to the server");
			AllSettings.Add(PlayerCaptureHistorySettingId, playerCaptureHistorySettingDefinition);
			AllAliases.Add(PlayerCaptureHistorySettingId, playerCaptureHistorySettingDefinition);

			#endregion

			#region PlayerCaptureHistoryDetailed

			// This definition is shaped like the one above and feeds the
			// PlayerCaptureHistoryDetailed getter with the same "UNDEFINED" default.
			SettingDefinition playerCaptureHistoryDetailedSettingDefinition =
				new SettingDefinition(
					id: PlayerCaptureHistoryDetailedSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "Enum.YesNoValue",
					aliases: "",
					defaultValue: "UNDEFINED",
					fallbackSettingId: null,
					isHidden: false,
					description: @"Specifies if the course should return detailed attempt information to the server");
			AllSettings.Add(PlayerCaptureHistoryDetailedSettingId, playerCaptureHistoryDetailedSettingDefinition);
			AllAliases.Add(PlayerCaptureHistoryDetailedSettingId, playerCaptureHistoryDetailedSettingDefinition);

			#endregion
		}

		#region PlayerCommMaxFailedSubmissions

		/// <summary>
		/// The getter parses with ParseNonNegativeInteger, which pairs with the type name
		/// "nonNegativeInt" in this setting's definition.
		/// </summary>
		public virtual int PlayerCommMaxFailedSubmissions
		{
			get
			{
				// The definition for this id supplies no default and no fallback. The text this
				// call returns for an unset value is therefore what the parser sees.
				string valueAsString = InternalGetSettingById(PlayerCommMaxFailedSubmissionsSettingId, true);
				try
				{
					// A string the parser rejects, for example "abc", is caught below and becomes
					// a ConfigurationSettingException that carries this id.
					return ParseNonNegativeInteger(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerCommMaxFailedSubmissions value: " + valueAsString, ex);
					throw new ConfigurationSettingException(PlayerCommMaxFailedSubmissionsSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				// SerializeObject on an int yields its decimal text, which is the form the
				// getter's parser reads back.
				string valueAsString = SerializeObject(value);
				ValidateSetting(PlayerCommMaxFailedSubmissionsSettingId, valueAsString);
				writeableStore.Put(PlayerCommMaxFailedSubmissionsSettingId, valueAsString);
			}
		}

		#endregion // PlayerCommMaxFailedSubmissions

		#region PlayerCommCommitFrequency

		/// <summary>
		/// The getter uses the same non-negative integer parse as the previous property. Its
		/// definition's description gives the unit as milliseconds.
		/// </summary>
		public virtual int PlayerCommCommitFrequency
		{
			get
			{
				string valueAsString = InternalGetSettingById(PlayerCommCommitFrequencySettingId, true);
				try
				{
					// A value of 0 passes this parser only if ParseNonNegativeInteger accepts
					// zero, as the "nonNegativeInt" type name in the definition indicates.
					return ParseNonNegativeInteger(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerCommCommitFrequency value: " + valueAsString, ex);
					throw new ConfigurationSettingException(PlayerCommCommitFrequencySettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				// Validation against this id happens before storage, as in the other setters.
				ValidateSetting(PlayerCommCommitFrequencySettingId, valueAsString);
				writeableStore.Put(PlayerCommCommitFrequencySettingId, valueAsString);
			}
		}

		#endregion // PlayerCommCommitFrequency

		#region PreferSendBeacon

		/// <summary>
		/// The getter uses bool.Parse directly rather than a helper. The definition is hidden,
		/// typed "bool" and defaults to "false".
		/// </summary>
		public virtual bool PreferSendBeacon
		{
			get
			{
				string valueAsString = InternalGetSettingById(PreferSendBeaconSettingId, true);
				try
				{
					// bool.Parse accepts "true" or "false" in any letter case, with surrounding
					// whitespace. "1" or "yes" throws FormatException and null throws
					// ArgumentNullException, and both become ConfigurationSettingException below.
					return bool.Parse(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PreferSendBeacon value: " + valueAsString, ex);
					throw new ConfigurationSettingException(PreferSendBeaconSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				// Serializing a bool must yield text that bool.Parse reads back, otherwise a set
				// followed by a get would fail.
				string valueAsString = SerializeObject(value);
				ValidateSetting(PreferSendBeaconSettingId, valueAsString);
				writeableStore.Put(PreferSendBeaconSettingId, valueAsString);
			}
		}

		#endregion // PreferSendBeacon
		#region MaxPersistRuntimeDataAttempts

		/// <summary>
		/// The getter uses ParsePositiveInteger, which pairs with the "positiveInt" type and the
		/// default "1" in the definition registered further down.
		/// </summary>
		public virtual int MaxPersistRuntimeDataAttempts
		{
			get
			{
				string valueAsString = InternalGetSettingById(MaxPersistRuntimeDataAttemptsSettingId, true);
				try
				{
					// A stored "0" or a negative number would not fit the "positiveInt" type
					// declared for this id. If the parser throws, the catch below wraps the error.
					return ParsePositiveInteger(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse MaxPersistRuntimeDataAttempts value: " + valueAsString, ex);
					throw new ConfigurationSettingException(MaxPersistRuntimeDataAttemptsSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				// The setter validates and stores under MaxPersistRuntimeDataAttemptsSettingId,
				// not under the "DeliveryAttempts" alias name.
				ValidateSetting(MaxPersistRuntimeDataAttemptsSettingId, valueAsString);
				writeableStore.Put(MaxPersistRuntimeDataAttemptsSettingId, valueAsString);
			}
		}

		#endregion // MaxPersistRuntimeDataAttempts

		/// <summary>
		/// Registers four communication definitions. All four are Registration level with
		/// Application permission, and each lists SCORM 1.1, 1.2 and the 2004 2nd to 4th editions
		/// as its learning standards.
		/// </summary>
		static private void InitializePlayerCommunicationSettings()
		{
			#region PlayerCommMaxFailedSubmissions

			// Both this definition and the commit-frequency definition pass a null default and a
			// null fallback, so neither supplies a value here.
			SettingDefinition playerCommMaxFailedSubmissionsSettingDefinition =
				new SettingDefinition(
					id: PlayerCommMaxFailedSubmissionsSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION },
					settingType: "nonNegativeInt",
					aliases: "",
					defaultValue: null,
					fallbackSettingId: null,
					isHidden: false,
					description: @"Specifies the maximum number of times the client to server communication can fail before the system stops trying and the learner is notified that there is an error.");
			// Registered under its id in both tables, like every definition in the three
			// Initialize methods.
			AllSettings.Add(PlayerCommMaxFailedSubmissionsSettingId, playerCommMaxFailedSubmissionsSettingDefinition);
			AllAliases.Add(PlayerCommMaxFailedSubmissionsSettingId, playerCommMaxFailedSubmissionsSettingDefinition);

			#endregion

			#region PlayerCommCommitFrequency

			// The description gives the unit as milliseconds. The getter returns the number as
			// stored, with no conversion.
			SettingDefinition playerCommCommitFrequencySettingDefinition =
				new SettingDefinition(
					id: PlayerCommCommitFrequencySettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION },
					settingType: "nonNegativeInt",
					aliases: "",
					defaultValue: null,
					fallbackSettingId: null,
					isHidden: false,
					description: @"The frequency (in milliseconds) with which the application will check for dirty data and try to send it to the server.");
			AllSettings.Add(PlayerCommCommitFrequencySettingId, playerCommCommitFrequencySettingDefinition);
			AllAliases.Add(PlayerCommCommitFrequencySettingId, playerCommCommitFrequencySettingDefinition);

			#endregion

			#region PreferSendBeacon

			// This is the only definition in this method with isHidden set to true.
			SettingDefinition preferSendBeaconSettingDefinition =
				new SettingDefinition(
					id: PreferSendBeaconSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION },
					settingType: "bool",
					aliases: "",
					defaultValue: "false",
					fallbackSettingId: null,
					isHidden: true,
					description: @"Use Navigator.sendBeacon() instead of synchronous XMLHttpRequest when we don't need a response, if supported by the browser.");
			AllSettings.Add(PreferSendBeaconSettingId, preferSendBeaconSettingDefinition);
			AllAliases.Add(PreferSendBeaconSettingId, preferSendBeaconSettingDefinition);

			#endregion

				#region MaxPersistRuntimeDataAttempts

				// The aliases argument holds "DeliveryAttempts". The explicit AllAliases
				// assignment below also enters that name as a key.
				SettingDefinition persistRuntimeSettingDefinition =
					new SettingDefinition(
						id: MaxPersistRuntimeDataAttemptsSettingId,
						level: ConfigurationSettingsLevel.Registration,
						permission: ConfigurationSettingPermission.Application,
						learningStandards: new[] { LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, LearningStandardValue.SCORM_2004_2ND_EDITION, LearningStandardValue.SCORM_2004_3RD_EDITION, LearningStandardValue.SCORM_2004_4TH_EDITION },
						settingType: "positiveInt",
						aliases: "DeliveryAttempts",
						defaultValue: "1",
						fallbackSettingId: null,
						isHidden: false,
						description: "Maximum number of attempts to save course runtime data.");
				// AllSettings gets only the canonical id. Unlike AllAliases, it has no entry under
				// "DeliveryAttempts".
				AllSettings.Add(MaxPersistRuntimeDataAttemptsSettingId, persistRuntimeSettingDefinition);
				// This entry puts the canonical id into AllAliases first, before the alias name is
				// added on the next line.
				AllAliases.Add(MaxPersistRuntimeDataAttemptsSettingId, persistRuntimeSettingDefinition);
				// This line uses the indexer rather than Add, mapping the alias name to the same
				// definition object as the id. A lookup in AllAliases by either "DeliveryAttempts"
				// or the id then reaches one definition.
				AllAliases["DeliveryAttempts"] = persistRuntimeSettingDefinition;

				#endregion
		}

		#region DispatchBaseUrl

		/// <summary>
		/// The property is typed string, yet the getter checks the text with ParseAbsoluteHttpUri.
		/// The definition's type is "absoluteHttpUri", with System level and no default.
		/// </summary>
		public virtual string DispatchBaseUrl
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchBaseUrlSettingId, true);
				try
				{
					// The parser's result is returned as a string, matching the property type,
					// rather than as a Uri object.
					return ParseAbsoluteHttpUri(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchBaseUrl value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchBaseUrlSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				// Validation against the "absoluteHttpUri" definition happens before Put, so a
				// relative URL rejected by ValidateSetting is not stored.
				ValidateSetting(DispatchBaseUrlSettingId, valueAsString);
				writeableStore.Put(DispatchBaseUrlSettingId, valueAsString);
			}
		}

		#endregion // DispatchBaseUrl

		#region DispatchPollingBaseUrl

		/// <summary>
		/// The getter parses the same way as DispatchBaseUrl. Its definition names
		/// DispatchBaseUrlSettingId as its fallback and has no default of its own.
		/// </summary>
		public virtual string DispatchPollingBaseUrl
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchPollingBaseUrlSettingId, true);
				try
				{
					// Whatever text InternalGetSettingById returns for this id, resolved or not,
					// must be an absolute HTTP URI, otherwise the catch wraps the error.
					return ParseAbsoluteHttpUri(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchPollingBaseUrl value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchPollingBaseUrlSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchPollingBaseUrlSettingId, valueAsString);
				writeableStore.Put(DispatchPollingBaseUrlSettingId, valueAsString);
			}
		}

		#endregion // DispatchPollingBaseUrl

		#region DispatchDebugPreferLti10


		/// <summary>
		/// This is a hidden, Tenant-level bool with default "false", read with bool.Parse in the
		/// same way as PreferSendBeacon.
		/// </summary>
		public virtual bool DispatchDebugPreferLti10
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchDebugPreferLti10SettingId, true);
				try
				{
					// Only "true" or "false" (case-insensitive, trimmed) parse. Any other text
					// ends in ConfigurationSettingException.
					return bool.Parse(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchDebugPreferLti10 value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchDebugPreferLti10SettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchDebugPreferLti10SettingId, valueAsString);
				writeableStore.Put(DispatchDebugPreferLti10SettingId, valueAsString);
			}
		}

		#endregion // DispatchDebugPreferLti10

		#region DispatchLtiSessionTimeSeconds

		/// <summary>
		/// The getter uses plain int.Parse, matching the "int" type in its definition. Unlike the
		/// positive and non-negative parsers, "-5" would read as -5 here.
		/// </summary>
		public virtual int DispatchLtiSessionTimeSeconds
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchLtiSessionTimeSecondsSettingId, true);
				try
				{
					// The default "2592000" seconds works out as 30 × 24 × 3600, the 30 days the
					// description states. A value beyond int range throws OverflowException, which
					// is wrapped below.
					return int.Parse(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchLtiSessionTimeSeconds value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchLtiSessionTimeSecondsSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchLtiSessionTimeSecondsSettingId, valueAsString);
				writeableStore.Put(DispatchLtiSessionTimeSecondsSettingId, valueAsString);
			}
		}

		#endregion // DispatchLtiSessionTimeSeconds

		#region DispatchStatusAuthoritativeSource

		/// <summary>
		/// The enum-typed getter pairs with the "Enum.DispatchStatusAuthoritativeSourceValue" type
		/// string and the default "Root_Preferred" in its Tenant-level definition.
		/// </summary>
		public virtual DispatchStatusAuthoritativeSourceValue DispatchStatusAuthoritativeSource
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchStatusAuthoritativeSourceSettingId, true);
				try
				{
					// The generic argument and the typeof argument both name
					// DispatchStatusAuthoritativeSourceValue and must change together.
					return ParseEnum<DispatchStatusAuthoritativeSourceValue>(valueAsString, typeof(DispatchStatusAuthoritativeSourceValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchStatusAuthoritativeSource value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchStatusAuthoritativeSourceSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchStatusAuthoritativeSourceSettingId, valueAsString);
				writeableStore.Put(DispatchStatusAuthoritativeSourceSettingId, valueAsString);
			}
		}

		#endregion // DispatchStatusAuthoritativeSource
		#region DispatchLaunchStateOverride

		/// <summary>
		/// The getter parses with DispatchLaunchStateOverrideValue. Its definition is Registration
		/// level with the default "Never".
		/// </summary>
		public virtual DispatchLaunchStateOverrideValue DispatchLaunchStateOverride
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchLaunchStateOverrideSettingId, true);
				try
				{
					// A stored name that the enum parse does not accept is logged with its raw
					// text and rethrown as ConfigurationSettingException.
					return ParseEnum<DispatchLaunchStateOverrideValue>(valueAsString, typeof(DispatchLaunchStateOverrideValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchLaunchStateOverride value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchLaunchStateOverrideSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchLaunchStateOverrideSettingId, valueAsString);
				writeableStore.Put(DispatchLaunchStateOverrideSettingId, valueAsString);
			}
		}

		#endregion // DispatchLaunchStateOverride

		#region DispatchPrependDestinationIdForLearner

		/// <summary>
		/// This is a hidden, System-level bool whose default is "true", unlike the other hidden
		/// bools in this file, which default to "false".
		/// </summary>
		public virtual bool DispatchPrependDestinationIdForLearner
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchPrependDestinationIdForLearnerSettingId, true);
				try
				{
					// The parse uses bool.Parse, so only "true" or "false" in any letter case,
					// surrounded by optional whitespace, succeed.
					return bool.Parse(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchPrependDestinationIdForLearner value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchPrependDestinationIdForLearnerSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchPrependDestinationIdForLearnerSettingId, valueAsString);
				writeableStore.Put(DispatchPrependDestinationIdForLearnerSettingId, valueAsString);
			}
		}

		#endregion // DispatchPrependDestinationIdForLearner

		#region DispatchPollingFrequency

		/// <summary>
		/// The getter uses int.Parse. The definition's default is "1500", which the description
		/// gives in milliseconds, so the default polling interval is 1.5 seconds.
		/// </summary>
		public virtual int DispatchPollingFrequency
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchPollingFrequencySettingId, true);
				try
				{
					// "1500" parses to 1500. "1.5" or an empty string throws FormatException,
					// which is wrapped into ConfigurationSettingException.
					return int.Parse(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchPollingFrequency value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchPollingFrequencySettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchPollingFrequencySettingId, valueAsString);
				writeableStore.Put(DispatchPollingFrequencySettingId, valueAsString);
			}
		}

		#endregion // DispatchPollingFrequency

		#region DispatchPollingFailureAction

		/// <summary>
		/// This enum getter pairs with a hidden, Tenant-level definition whose default is
		/// "Continue".
		/// </summary>
		public virtual DispatchPollingFailureActionValue DispatchPollingFailureAction
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchPollingFailureActionSettingId, true);
				try
				{
					// Both type references name DispatchPollingFailureActionValue. Keep them
					// identical when editing.
					return ParseEnum<DispatchPollingFailureActionValue>(valueAsString, typeof(DispatchPollingFailureActionValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchPollingFailureAction value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchPollingFailureActionSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchPollingFailureActionSettingId, valueAsString);
				writeableStore.Put(DispatchPollingFailureActionSettingId, valueAsString);
			}
		}

		#endregion // DispatchPollingFailureAction

		#region DispatchHideGetRegistrationErrorDuringTeardown

		/// <summary>
		/// This bool getter pairs with a Registration-level definition whose default is "false" and
		/// whose isHidden is false.
		/// </summary>
		public virtual bool DispatchHideGetRegistrationErrorDuringTeardown
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchHideGetRegistrationErrorDuringTeardownSettingId, true);
				try
				{
					// The getter reads the text "false" by default, and bool.Parse turns it into
					// false.
					return bool.Parse(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchHideGetRegistrationErrorDuringTeardown value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchHideGetRegistrationErrorDuringTeardownSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchHideGetRegistrationErrorDuringTeardownSettingId, valueAsString);
				writeableStore.Put(DispatchHideGetRegistrationErrorDuringTeardownSettingId, valueAsString);
			}
		}

		#endregion // DispatchHideGetRegistrationErrorDuringTeardown

		#region DispatchLaunchTokenExpiry


		/// <summary>
		/// The getter uses ParsePositiveInteger. Its definition is typed "positiveInt" with the
		/// default "60", given in seconds.
		/// </summary>
		public virtual int DispatchLaunchTokenExpiry
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchLaunchTokenExpirySettingId, true);
				try
				{
					// The default "60" passes as 60. The "positiveInt" type name declares that
					// zero or a negative number does not fit this setting.
					return ParsePositiveInteger(valueAsString);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchLaunchTokenExpiry value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchLaunchTokenExpirySettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchLaunchTokenExpirySettingId, valueAsString);
				writeableStore.Put(DispatchLaunchTokenExpirySettingId, valueAsString);
			}
		}

		#endregion // DispatchLaunchTokenExpiry

		#region DispatchMasteryScoreOverrideBehavior

		/// <summary>
		/// This enum getter pairs with a hidden, Registration-level definition whose default is
		/// "DoNothing".
		/// </summary>
		public virtual DispatchMasteryScoreOverrideBehaviorValue DispatchMasteryScoreOverrideBehavior
		{
			get
			{
				string valueAsString = InternalGetSettingById(DispatchMasteryScoreOverrideBehaviorSettingId, true);
				try
				{
					// As with the other enum getters, the generic argument and the typeof argument
					// must name the same enum.
					return ParseEnum<DispatchMasteryScoreOverrideBehaviorValue>(valueAsString, typeof(DispatchMasteryScoreOverrideBehaviorValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse DispatchMasteryScoreOverrideBehavior value: " + valueAsString, ex);
					throw new ConfigurationSettingException(DispatchMasteryScoreOverrideBehaviorSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(DispatchMasteryScoreOverrideBehaviorSettingId, valueAsString);
				writeableStore.Put(DispatchMasteryScoreOverrideBehaviorSettingId, valueAsString);
			}
		}

		#endregion // DispatchMasteryScoreOverrideBehavior

		/// <summary>
		/// Registers eleven dispatch definitions across three levels. System: the two base URLs and
		/// the learner-id prefix switch. Tenant: the LTI preference, LTI session time, status
		/// source, polling failure action and token expiry. Registration: launch-state override,
		/// polling frequency, teardown-error switch and mastery-score behaviour.
		/// </summary>
		static private void InitializeDispatchSettings()
		{
			#region DispatchBaseUrl

			// This definition has no default and no fallback. The DispatchBaseUrl getter's
			// absolute-URI parse depends on a value being configured for this id.
			SettingDefinition dispatchBaseUrlSettingDefinition =
				new SettingDefinition(
					id: DispatchBaseUrlSettingId,
					level: ConfigurationSettingsLevel.System,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "absoluteHttpUri",
					aliases: "",
					defaultValue: null,
					fallbackSettingId: null,
					isHidden: false,
					description: @"The fully-qualified URL to the '/dispatch' path under the Engine application. This value is used when building dispatch packages for export, so the URL *must* be fully-qualified and accessible from client LMSs. If this value ever changes, then all dispatch packages must be re-exported!");
			AllSettings.Add(DispatchBaseUrlSettingId, dispatchBaseUrlSettingDefinition);
			AllAliases.Add(DispatchBaseUrlSettingId, dispatchBaseUrlSettingDefinition);

			#endregion

			#region DispatchPollingBaseUrl

			// This is the only definition in this file with a non-null fallbackSettingId. It
			// points at DispatchBaseUrlSettingId, so the two base-URL settings are linked.
			SettingDefinition dispatchPollingBaseUrlSettingDefinition =
				new SettingDefinition(
					id: DispatchPollingBaseUrlSettingId,
					level: ConfigurationSettingsLevel.System,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "absoluteHttpUri",
					aliases: "",
					defaultValue: null,
					fallbackSettingId: DispatchBaseUrlSettingId,
					isHidden: false,
					description: @"The fully-qualified URL to the '/dispatch' path under the Engine application. This is the value that will be used to poll Engine when a non-SCORM course is launched.");
			AllSettings.Add(DispatchPollingBaseUrlSettingId, dispatchPollingBaseUrlSettingDefinition);
			AllAliases.Add(DispatchPollingBaseUrlSettingId, dispatchPollingBaseUrlSettingDefinition);

			#endregion

			#region DispatchDebugPreferLti10

			// Tenant level, hidden, with "false" as the default for the bool read by
			// DispatchDebugPreferLti10.
			SettingDefinition dispatchDebugPreferLti10SettingDefinition =
				new SettingDefinition(
					id: DispatchDebugPreferLti10SettingId,
					level: ConfigurationSettingsLevel.Tenant,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "false",
					fallbackSettingId: null,
					isHidden: true,
					description: @"Force LTI launches to use LTI 1.0 reporting instead of LTI 1.1, when available.");
			AllSettings.Add(DispatchDebugPreferLti10SettingId, dispatchDebugPreferLti10SettingDefinition);
			AllAliases.Add(DispatchDebugPreferLti10SettingId, dispatchDebugPreferLti10SettingDefinition);

			#endregion

			#region DispatchLtiSessionTimeSeconds

			// The default "2592000" is seconds, since 2592000 / 86400 = 30, which agrees with the
			// "30 days" stated in the description.
			SettingDefinition dispatchLtiSessionTimeSecondsSettingDefinition =
				new SettingDefinition(
					id: DispatchLtiSessionTimeSecondsSettingId,
					level: ConfigurationSettingsLevel.Tenant,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "int",
					aliases: "",
					defaultValue: "2592000",
					fallbackSettingId: null,
					isHidden: false,
					description: @"The maximum amount of time for an LTI session. This affects the lifetime of the LTI reporter objects, which are created per-launch and eventually deleted, so this setting should be high. The default is 30 days.");
			AllSettings.Add(DispatchLtiSessionTimeSecondsSettingId, dispatchLtiSessionTimeSecondsSettingDefinition);
			AllAliases.Add(DispatchLtiSessionTimeSecondsSettingId, dispatchLtiSessionTimeSecondsSettingDefinition);

			#endregion

			#region DispatchStatusAuthoritativeSource

			// The default "Root_Preferred" is stored as text and converted only when the getter
			// runs ParseEnum.
			SettingDefinition dispatchStatusAuthoritativeSourceSettingDefinition =
				new SettingDefinition(
					id: DispatchStatusAuthoritativeSourceSettingId,
					level: ConfigurationSettingsLevel.Tenant,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "Enum.DispatchStatusAuthoritativeSourceValue",
					aliases: "",
					defaultValue: "Root_Preferred",
					fallbackSettingId: null,
					isHidden: false,
					description: @"Use this setting to control how Dispatch status updates in the player behave with respect to determining success, completion, and score based on the root activity, the lookahead sequencer, or a combination.");
			AllSettings.Add(DispatchStatusAuthoritativeSourceSettingId, dispatchStatusAuthoritativeSourceSettingDefinition);
			AllAliases.Add(DispatchStatusAuthoritativeSourceSettingId, dispatchStatusAuthoritativeSourceSettingDefinition);

			#endregion

			#region DispatchLaunchStateOverride

			// This is Registration level, so unlike the Tenant-level status source above, its
			// value can differ per registration. The default is "Never".
			SettingDefinition dispatchLaunchStateOverrideSettingDefinition =
				new SettingDefinition(
					id: DispatchLaunchStateOverrideSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "Enum.DispatchLaunchStateOverrideValue",
					aliases: "",
					defaultValue: "Never",
					fallbackSettingId: null,
					isHidden: false,
					description: @"When launching (or re-launching) dispatched content, should the status (completion, success, score) passed from Engine be pushed as an update to the dispatch target?");
			AllSettings.Add(DispatchLaunchStateOverrideSettingId, dispatchLaunchStateOverrideSettingDefinition);
			AllAliases.Add(DispatchLaunchStateOverrideSettingId, dispatchLaunchStateOverrideSettingDefinition);

			#endregion

			#region DispatchPrependDestinationIdForLearner

			// System level, hidden, default "true". The DispatchPrependDestinationIdForLearner
			// getter reads it with bool.Parse.
			SettingDefinition dispatchPrependDestinationIdForLearnerSettingDefinition =
				new SettingDefinition(
					id: DispatchPrependDestinationIdForLearnerSettingId,
					level: ConfigurationSettingsLevel.System,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "true",
					fallbackSettingId: null,
					isHidden: true,
					description: @"Enable this setting to make sure learner identifiers created in the Engine instance are unique to a destination. Switch to 'false' to maintain backwards compatibility with Dispatch data prior to 20.1.x.");
			AllSettings.Add(DispatchPrependDestinationIdForLearnerSettingId, dispatchPrependDestinationIdForLearnerSettingDefinition);
			AllAliases.Add(DispatchPrependDestinationIdForLearnerSettingId, dispatchPrependDestinationIdForLearnerSettingDefinition);

			#endregion

			#region DispatchPollingFrequency

			// Registration level, hidden, default "1500". The DispatchPollingFrequency getter
			// reads it with int.Parse.
			SettingDefinition dispatchPollingFrequencySettingDefinition =
				new SettingDefinition(
					id: DispatchPollingFrequencySettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "int",
					aliases: "",
					defaultValue: "1500",
					fallbackSettingId: null,
					isHidden: true,
					description: @"Frequency (in milliseconds) the dispatch package will poll back to Engine for an updated registration state. Used by non-SCORM content packages only.");
			AllSettings.Add(DispatchPollingFrequencySettingId, dispatchPollingFrequencySettingDefinition);
			AllAliases.Add(DispatchPollingFrequencySettingId, dispatchPollingFrequencySettingDefinition);

			#endregion

			#region DispatchPollingFailureAction

			// Tenant level, hidden, default "Continue". Its description refers to the
			// teardown-error setting defined next.
			SettingDefinition dispatchPollingFailureActionSettingDefinition =
				new SettingDefinition(
					id: DispatchPollingFailureActionSettingId,
					level: ConfigurationSettingsLevel.Tenant,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "Enum.DispatchPollingFailureActionValue",
					aliases: "",
					defaultValue: "Continue",
					fallbackSettingId: null,
					isHidden: true,
					description: @"Use this setting to control what happens when polling the Engine instance has a failure (also see DispatchHideGetRegistrationErrorDuringTeardown). Used by non-SCORM content packages only.");
			AllSettings.Add(DispatchPollingFailureActionSettingId, dispatchPollingFailureActionSettingDefinition);
			AllAliases.Add(DispatchPollingFailureActionSettingId, dispatchPollingFailureActionSettingDefinition);

			#endregion

			#region DispatchHideGetRegistrationErrorDuringTeardown

			// Registration level, visible, with the default "false" for the teardown-error switch.
			SettingDefinition dispatchHideGetRegistrationErrorDuringTeardownSettingDefinition =
				new SettingDefinition(
					id: DispatchHideGetRegistrationErrorDuringTeardownSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "bool",
					aliases: "",
					defaultValue: "false",
					fallbackSettingId: null,
					isHidden: false,
					description: @"Controls if an error should be shown to the learner if the browser cancels a GetRegistration request while the page is being torn down. This most commonly happens when a Tin Can, AICC, or cmi5 is dispatched and launched in an iframe, and the iframe is torn down in the middle of a GetRegistration request.");
			AllSettings.Add(DispatchHideGetRegistrationErrorDuringTeardownSettingId, dispatchHideGetRegistrationErrorDuringTeardownSettingDefinition);
			AllAliases.Add(DispatchHideGetRegistrationErrorDuringTeardownSettingId, dispatchHideGetRegistrationErrorDuringTeardownSettingDefinition);

			#endregion

			#region DispatchLaunchTokenExpiry

			// Tenant level, default "60", read by DispatchLaunchTokenExpiry through the
			// positive-integer parser.
			SettingDefinition dispatchLaunchTokenExpirySettingDefinition =
				new SettingDefinition(
					id: DispatchLaunchTokenExpirySettingId,
					level: ConfigurationSettingsLevel.Tenant,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "positiveInt",
					aliases: "",
					defaultValue: "60",
					fallbackSettingId: null,
					isHidden: false,
					description: @"Number of seconds from pre-launch configuration URL retrieval until launch token expiration.");
			AllSettings.Add(DispatchLaunchTokenExpirySettingId, dispatchLaunchTokenExpirySettingDefinition);
			AllAliases.Add(DispatchLaunchTokenExpirySettingId, dispatchLaunchTokenExpirySettingDefinition);

			#endregion

			#region DispatchMasteryScoreOverrideBehavior

			// Registration level, hidden, with the default "DoNothing" for
			// DispatchMasteryScoreOverrideBehavior.
			SettingDefinition dispatchMasteryScoreOverrideBehaviorSettingDefinition =
				new SettingDefinition(
					id: DispatchMasteryScoreOverrideBehaviorSettingId,
					level: ConfigurationSettingsLevel.Registration,
					permission: ConfigurationSettingPermission.Application,
					learningStandards: new LearningStandardValue[0],
					settingType: "Enum.DispatchMasteryScoreOverrideBehaviorValue",
					aliases: "",
					defaultValue: "DoNothing",
					fallbackSettingId: null,
					isHidden: true,
					description: @"Tell dispatch what, if anything, should be done if a score greater or equal to mastery score is achieved.");
			AllSettings.Add(DispatchMasteryScoreOverrideBehaviorSettingId, dispatchMasteryScoreOverrideBehaviorSettingDefinition);
			AllAliases.Add(DispatchMasteryScoreOverrideBehaviorSettingId, dispatchMasteryScoreOverrideBehaviorSettingDefinition);

			#endregion
		}

		#region Go1ApiKey

		/// <summary>
		/// The getter returns the stored text unchanged, with no parser. The setter still
		/// serializes, validates and stores under this id.
		/// </summary>
		public virtual string Go1ApiKey
		{
			get
			{
				string valueAsString = InternalGetSettingById(Go1ApiKeySettingId, true);
				try
				{
					// No conversion happens here, so an empty or null string read from
					// configuration reaches the caller as is.
					return valueAsString;
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse Go1ApiKey value: " + valueAsString, ex);
					throw new ConfigurationSettingException(Go1ApiKeySettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				ValidateSetting(Go1ApiKeySettingId, valueAsString);
				writeableStore.Put(Go1ApiKeySettingId, valueAsString);
			}
		}

		#endregion // Go1ApiKey

		#region Go1ApiSecret

		/// <summary>
		/// This has the same plain-string read and validated write as the key property above, under
		/// its own id.
		/// </summary>
		public virtual string Go1ApiSecret
		{
			get
			{
				string valueAsString = InternalGetSettingById(Go1ApiSecretSettingId, true);
				try
				{
					return valueAsString;
				}
				catch (Exception ex)
				{
					// Unlike the other getters in this file, this log message leaves out the raw
					// value, so the stored text is not written to the log on this path. The
					// exception below still carries it.
					Logger.Error("Could not parse Go1ApiSecret value", ex);
					throw new ConfigurationSettingException(Go1ApiSecretSettingId, valueAsString, "The value is not valid", ex);
				}
			}
			set
			{
				string valueAsString = SerializeObject(value);
				// The value goes through ValidateSetting before Put, as with every other setter
				// here.
				ValidateSetting(Go1ApiSecretSettingId, valueAsString);
				writeableStore.Put(Go1ApiSecretSettingId, valueAsString);
			}
		}

		#endregion // Go1ApiSecret
	}
}
#pragma warning restore 0108, 1591
