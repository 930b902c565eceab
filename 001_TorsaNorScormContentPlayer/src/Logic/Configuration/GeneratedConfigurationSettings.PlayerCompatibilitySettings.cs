/*
 * Reads a group of player settings as typed, read-only properties and registers the definitions of
 * those settings in the AllSettings and AllAliases tables. Each property getter fetches the raw
 * text for its setting id through InternalGetSettingById and converts it with ParseEnum,
 * ParseNonNegativeInteger or bool.Parse. If the conversion fails, the getter logs the text and
 * throws a ConfigurationSettingException that carries the id, the text and the original exception.
 * InitializePlayerCompatibilitySettings is static; for each id it adds a SettingDefinition to
 * AllSettings and then fills AllAliases under the same id from what AllSettings now holds. No
 * getter caches its result, so every read repeats the lookup and the parse.
 */
using System;
using log4net;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	public partial class GeneratedConfigurationSettings : BaseConfigurationSettings
	{
		#region Player: SCORM and Section Requirements

		/// <value><see cref="PlayerCompletionStatOfFailedSuccessStatSettingId" /> = "player.completionStatOfFailedSuccessStat"</value>
		/// <see cref="PlayerCompletionStatOfFailedSuccessStatSettingId" />
		public virtual CompletionStatusValue PlayerCompletionStatOfFailedSuccessStat
		{
			// Every read repeats the lookup and the parse. This getter keeps no result of its own
			// between calls.
			get
			{
				// The lookup sits outside the try block. If InternalGetSettingById itself throws,
				// that exception reaches the caller as thrown, with no log entry and no
				// ConfigurationSettingException wrapping; only conversion failures get the
				// handling below.
				string strValue = InternalGetSettingById(PlayerCompletionStatOfFailedSuccessStatSettingId, true);
				try
				{
					// ParseEnum gets the enum both as its type argument and as a Type object. Any
					// text it cannot map to a CompletionStatusValue member ends in the catch
					// below, whatever exception type ParseEnum raises.
					return
						ParseEnum<CompletionStatusValue>(strValue, typeof(CompletionStatusValue));
				}
				catch (Exception ex)
				{
					// Logging happens before the rethrow, so the bad text is recorded even if a
					// caller later swallows the exception. String concatenation turns a null
					// strValue into an empty tail rather than failing here.
					Logger.Error("Could not parse PlayerCompletionStatOfFailedSuccessStat value: " + strValue, ex);
					// The wrapper keeps the setting id, the unparsed text and the original
					// exception as inner exception. Callers therefore catch one exception type for
					// every bad setting and can still tell which id and which text caused it.
					throw new ConfigurationSettingException(PlayerCompletionStatOfFailedSuccessStatSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerSatisfiedCausesCompletionSettingId" /> = "player.satisfiedCausesCompletion"</value>
		/// <see cref="PlayerSatisfiedCausesCompletionSettingId" />
		public virtual YesNoValue PlayerSatisfiedCausesCompletion
		{
			// The registration for this id lists only the three SCORM 2004 editions, while most
			// settings in this file list all five SCORM versions.
			get
			{
				string strValue = InternalGetSettingById(PlayerSatisfiedCausesCompletionSettingId, true);
				try
				{
					// catch (Exception) below takes every failure from ParseEnum. Any text that
					// does not map to a YesNoValue member becomes a ConfigurationSettingException,
					// and no fallback value is ever returned.
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					// The log message names the property, not the setting id. The id travels in
					// the exception thrown next.
					Logger.Error("Could not parse PlayerSatisfiedCausesCompletion value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerSatisfiedCausesCompletionSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerMakeStudentPrefsGlobalToCourseSettingId" /> = "player.makeStudentPrefsGlobalToCourse"</value>
		/// <see cref="PlayerMakeStudentPrefsGlobalToCourseSettingId" />
		public virtual YesNoValue PlayerMakeStudentPrefsGlobalToCourse
		{
			// Registered for all five SCORM versions with the type string Enum.YesNoValue, which
			// matches the ParseEnum<YesNoValue> call here.
			get
			{
				string strValue = InternalGetSettingById(PlayerMakeStudentPrefsGlobalToCourseSettingId, true);
				try
				{
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerMakeStudentPrefsGlobalToCourse value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerMakeStudentPrefsGlobalToCourseSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerLaunchCompletedRegsAsNoCreditSettingId" /> = "player.launchCompletedRegsAsNoCredit"</value>
		/// <see cref="PlayerLaunchCompletedRegsAsNoCreditSettingId" />
		public virtual YesNoValue PlayerLaunchCompletedRegsAsNoCredit
		{
			// The definition of this id lists SCORM 1.1, SCORM 1.2 and AICC only, in line with the
			// 1.2/AICC wording of its registered description.
			get
			{
				string strValue = InternalGetSettingById(PlayerLaunchCompletedRegsAsNoCreditSettingId, true);
				try
				{
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerLaunchCompletedRegsAsNoCredit value: " + strValue,
						ex);
					// As in every getter of this file, a parse failure never produces a default;
					// the caller gets an exception instead of a value.
					throw new ConfigurationSettingException(PlayerLaunchCompletedRegsAsNoCreditSettingId,
						strValue, "The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerSuspendDataMaxLengthSettingId" /> = "player.suspendDataMaxLength"</value>
		/// <see cref="PlayerSuspendDataMaxLengthSettingId" />
		public virtual int PlayerSuspendDataMaxLength
		{
			// Registered with the type string "nonNegativeInt" rather than an Enum. name. That is
			// why this getter parses with ParseNonNegativeInteger and returns int instead of an
			// enum.
			get
			{
				string strValue = InternalGetSettingById(PlayerSuspendDataMaxLengthSettingId, true);
				try
				{
					// Range checking is left to ParseNonNegativeInteger. Whatever it throws is
					// logged and wrapped exactly like the enum parse failures.
					return ParseNonNegativeInteger(strValue);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerSuspendDataMaxLength value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerSuspendDataMaxLengthSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerTimeLimitSettingId" /> = "player.timeLimit"</value>
		/// <see cref="PlayerTimeLimitSettingId" />
		public virtual int PlayerTimeLimit
		{
			// Follows the same integer path as PlayerSuspendDataMaxLength; the two differ only in
			// setting id and log text.
			get
			{
				string strValue = InternalGetSettingById(PlayerTimeLimitSettingId, true);
				try
				{
					// A stored "0" parses to 0. The registered description defines 0 as no time
					// limit, so a caller that reads 0 should treat the course as unlimited rather
					// than as out of time.
					return ParseNonNegativeInteger(strValue);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerTimeLimit value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerTimeLimitSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerIsCompletionTrackedSettingId" /> = "player.isCompletionTracked"</value>
		/// <see cref="PlayerIsCompletionTrackedSettingId" />
		public virtual YesNoValue PlayerIsCompletionTracked
		{
			// This flag and the four that follow (satisfaction, score, incomplete score,
			// incomplete satisfaction) share the same YesNoValue parse. Their registrations are
			// also alike: all five SCORM versions, Enum.YesNoValue and "UNDEFINED".
			get
			{
				// Passes true as the second argument, like every other lookup in this file.
				string strValue = InternalGetSettingById(PlayerIsCompletionTrackedSettingId, true);
				try
				{
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerIsCompletionTracked value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerIsCompletionTrackedSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerIsSatisfactionTrackedSettingId" /> = "player.isSatisfactionTracked"</value>
		/// <see cref="PlayerIsSatisfactionTrackedSettingId" />
		public virtual YesNoValue PlayerIsSatisfactionTracked
		{
			// The registered description calls satisfaction the pass/fail result. This getter
			// itself only converts the stored text to YesNoValue.
			get
			{
				string strValue = InternalGetSettingById(PlayerIsSatisfactionTrackedSettingId, true);
				try
				{
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerIsSatisfactionTracked value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerIsSatisfactionTrackedSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerIsScoreTrackedSettingId" /> = "player.isScoreTracked"</value>
		/// <see cref="PlayerIsScoreTrackedSettingId" />
		public virtual YesNoValue PlayerIsScoreTracked
		{
			// Parsed fresh on every access, so code that reads this property in a loop repeats the
			// lookup and the conversion each time.
			get
			{
				string strValue = InternalGetSettingById(PlayerIsScoreTrackedSettingId, true);
				try
				{
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerIsScoreTracked value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerIsScoreTrackedSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerIsIncompleteScoreMeaningfulSettingId" /> = "player.isIncompleteScoreMeaningful"</value>
		/// <see cref="PlayerIsIncompleteScoreMeaningfulSettingId" />
		public virtual YesNoValue PlayerIsIncompleteScoreMeaningful
		{
			// Paired with PlayerIsIncompleteSatisfactionMeaningful below. Both are registered with
			// identical standards, type string and value arguments, and differ only in id and
			// description.
			get
			{
				string strValue = InternalGetSettingById(PlayerIsIncompleteScoreMeaningfulSettingId, true);
				try
				{
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerIsIncompleteScoreMeaningful value: " + strValue, ex);
					throw new ConfigurationSettingException(PlayerIsIncompleteScoreMeaningfulSettingId,
						strValue, "The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerIsIncompleteSatisfactionMeaningfulSettingId" /> = "player.isIncompleteSatisfactionMeaningful"</value>
		/// <see cref="PlayerIsIncompleteSatisfactionMeaningfulSettingId" />
		public virtual YesNoValue PlayerIsIncompleteSatisfactionMeaningful
		{
			get
			{
				string strValue =
					InternalGetSettingById(PlayerIsIncompleteSatisfactionMeaningfulSettingId, true);
				try
				{
					return ParseEnum<YesNoValue>(strValue, typeof(YesNoValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerIsIncompleteSatisfactionMeaningful value: " + strValue,
						ex);
					// The exception carries this setting's own id. A caller can therefore tell it
					// apart from the paired incomplete-score setting, even though both use the
					// same "The value is not valid" message.
					throw new ConfigurationSettingException(PlayerIsIncompleteSatisfactionMeaningfulSettingId,
						strValue, "The value is not valid", ex);
				}
			}
		}

		/// <value><see cref="PlayerInternetExplorerCompatibilityModeSettingId" /> = "player.internetExplorerCompatibilityMode"</value>
		/// <see cref="PlayerInternetExplorerCompatibilityModeSettingId" />
		public virtual InternetExplorerCompatibilityModeValue PlayerInternetExplorerCompatibilityMode
		{
			// InternetExplorerCompatibilityModeValue is registered with null after the empty
			// string, like the other non-YesNoValue enums, rather than "UNDEFINED".
			get
			{
				string strValue =
					InternalGetSettingById(PlayerInternetExplorerCompatibilityModeSettingId, true);
				try
				{
					// The registered description says the result selects which X-UA-Compatible
					// meta tag, if any, the player's frameset pages use. The getter only performs
					// the conversion.
					return
						ParseEnum<InternetExplorerCompatibilityModeValue>(strValue,
							typeof(InternetExplorerCompatibilityModeValue));
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PlayerInternetExplorerCompatibilityMode value: " + strValue,
						ex);
					throw new ConfigurationSettingException(
						PlayerInternetExplorerCompatibilityModeSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		#endregion

		#region Player: Other SCORM Functionality

		/// <summary>
		/// Registers every setting of this group in one pass. Each entry is a SettingDefinition
		/// built from: the id, Registration level, Application permission, a LearningStandardValue
		/// array, a value type string, an empty string, a value that is "UNDEFINED", null or
		/// "false", null, a boolean flag and a description. Entries differ only in the standards
		/// array, the type string, that third string value, the flag and the description.
		/// </summary>
		private static void InitializePlayerCompatibilitySettings()
		{
			//player.wrapScoWindowWithApi
			AllSettings.Add(PlayerWrapScoWindowWithApiSettingId, new SettingDefinition(
				PlayerWrapScoWindowWithApiSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.YesNoValue", "", "UNDEFINED", null, false,
				"When a SCO is launched in a new window, this specifies whether the window " +
				"should be wrapped with a shell window containing a copy of the SCORM API. " +
				"This setting allows content with errors in the use of its API finder algorithm " +
				"to still be delivered in a new window. Essentially, this mimics the structure " +
				"of the ADL Test Suite."));
			// Fills the alias entry by reading AllSettings back through its indexer, so each alias
			// line must come after its Add. Swapping the two would look the id up before it is
			// stored. The wrapScoWindowWithApi definition just added covers every SCORM version
			// from 1.1 to 2004 4th Edition.
			AllAliases.Add(PlayerWrapScoWindowWithApiSettingId,
				AllSettings[PlayerWrapScoWindowWithApiSettingId]);

			//player.finishCausesImmediateCommit
			AllSettings.Add(PlayerFinishCausesImmediateCommitSettingId, new SettingDefinition(
				PlayerFinishCausesImmediateCommitSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.YesNoValue", "", "UNDEFINED", null, false,
				"This setting forces data to be sent to the server immediately upon the call of LMSFinish or Terminate by the SCO. Can be useful for SCOs that are not completing because of timing issues related to window closing."));
			// Like the entry before it, finishCausesImmediateCommit lists all five SCORM versions,
			// is typed Enum.YesNoValue and passes "UNDEFINED" after the empty string.
			AllAliases.Add(PlayerFinishCausesImmediateCommitSettingId,
				AllSettings[PlayerFinishCausesImmediateCommitSettingId]);

			//player.alwaysFlowToFirstSco
			AllSettings.Add(PlayerAlwaysFlowToFirstScoSettingId, new SettingDefinition(
				PlayerAlwaysFlowToFirstScoSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Should the SCP always launch the first SCO when the course is launched regardless of sequencing rules."));
			// alwaysFlowToFirstSco follows the same YesNoValue pattern and the same five-version
			// standards list as the two entries above.
			AllAliases.Add(PlayerAlwaysFlowToFirstScoSettingId,
				AllSettings[PlayerAlwaysFlowToFirstScoSettingId]);

			//player.logoutCausesPlayerExit
			AllSettings.Add(PlayerLogoutCausesPlayerExitSettingId, new SettingDefinition(
				PlayerLogoutCausesPlayerExitSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Should the SCP allow a cmi.exit request of logout to exit the entire player"));
			// logoutCausesPlayerExit is the first entry here whose standards array holds only the
			// SCORM 2004 editions, leaving out SCORM 1.1 and 1.2.
			AllAliases.Add(PlayerLogoutCausesPlayerExitSettingId,
				AllSettings[PlayerLogoutCausesPlayerExitSettingId]);

			//player.resetRunTimeData
			AllSettings.Add(PlayerResetRunTimeDataSettingId, new SettingDefinition(
				PlayerResetRunTimeDataSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.ResetRunTimeDataTimingValue", "", null, null, false,
				"Should the SCP always persist runtime data when the exit type is suspend, or should this be left up to the sequencer?"));
			// resetRunTimeData is typed Enum.ResetRunTimeDataTimingValue. Unlike the YesNoValue
			// entries, it passes null instead of "UNDEFINED" in the slot after the empty string.
			AllAliases.Add(PlayerResetRunTimeDataSettingId,
				AllSettings[PlayerResetRunTimeDataSettingId]);

			//player.offlineSynchMode
			AllSettings.Add(PlayerOfflineSynchModeSettingId, new SettingDefinition(
				PlayerOfflineSynchModeSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.RsopSynchModeType", "", null, null, true,
				"Determines the way offline data is synchronized with the main LMS. This property is only applicable for use with the TorsaNor Offline Player (RSOP)"));

			// offlineSynchMode is the only definition in this routine that passes true as the
			// boolean argument before the description; every other entry passes false.
			AllAliases.Add(PlayerOfflineSynchModeSettingId, AllSettings[PlayerOfflineSynchModeSettingId]);

			//player.validateInteractionResponses
			AllSettings.Add(PlayerValidateInteractionResponsesSettingId, new SettingDefinition(
				PlayerValidateInteractionResponsesSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Determines whether the interaction responses are validated for expected SCORM format.  Use this setting when you want to include descriptive text in addition to the single number/character allowed by SCORM 1.2.  This affects both the user response and the correct response"));

			// validateInteractionResponses returns to the common pattern: YesNoValue type,
			// "UNDEFINED" value and all five SCORM versions.
			AllAliases.Add(PlayerValidateInteractionResponsesSettingId,
				AllSettings[PlayerValidateInteractionResponsesSettingId]);

			//player.lookaheadSequencerMode
			AllSettings.Add(PlayerLookaheadSequencerModeSettingId, new SettingDefinition(
				PlayerLookaheadSequencerModeSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.LookaheadSequencerModeValue", "", null, null, false,
				"Determines how the Lookahead Sequencer should function on the client side. The Lookahead Sequencer is used intelligently enable/disable activities and controls within the Scorm Content Player based on possible future paths."));
			// lookaheadSequencerMode uses its own enum type string,
			// Enum.LookaheadSequencerModeValue, with null in the value slot, like the other
			// non-YesNoValue enums.
			AllAliases.Add(PlayerLookaheadSequencerModeSettingId,
				AllSettings[PlayerLookaheadSequencerModeSettingId]);

			//player.scoreOverridesStatus
			AllSettings.Add(PlayerScoreOverridesStatusSettingId, new SettingDefinition(
				PlayerScoreOverridesStatusSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.AICC
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Determines whether or not the status derived from a score should override the actual status."));
			// scoreOverridesStatus lists SCORM 1.1, SCORM 1.2 and AICC, and omits the 2004
			// editions. It is the first of four such entries in this routine.
			AllAliases.Add(PlayerScoreOverridesStatusSettingId,
				AllSettings[PlayerScoreOverridesStatusSettingId]);

			//player.allowCompleteStatusChange
			AllSettings.Add(PlayerAllowCompleteStatusChangeSettingId, new SettingDefinition(
				PlayerAllowCompleteStatusChangeSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.AICC
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Determines whether or not the lesson status can be modified once it has been set to complete."));
			// allowCompleteStatusChange has the same SCORM 1.1, SCORM 1.2 and AICC standards list
			// as scoreOverridesStatus above.
			AllAliases.Add(PlayerAllowCompleteStatusChangeSettingId,
				AllSettings[PlayerAllowCompleteStatusChangeSettingId]);

			//player.scaleRawScore
			AllSettings.Add(PlayerScaleRawScoreSettingId, new SettingDefinition(
				PlayerScaleRawScoreSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"In SCORM 2004 content, if a SCO sets a raw score but not a scaled score, should the raw score count as the normative score for the SCO?"));
			// scaleRawScore is limited to the three SCORM 2004 editions, in line with its SCORM
			// 2004 raw-versus-scaled score description.
			AllAliases.Add(PlayerScaleRawScoreSettingId, AllSettings[PlayerScaleRawScoreSettingId]);

			//player.rollupEmptySetToUnknown
			AllSettings.Add(PlayerRollupEmptySetToUnknownSettingId, new SettingDefinition(
				PlayerRollupEmptySetToUnknownSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"In SCORM 2004, determines whether a set of child activities in an unknown state rollup to \"unknown\" or \"complete/satisfied\""));
			// rollupEmptySetToUnknown is likewise restricted to the SCORM 2004 editions.
			AllAliases.Add(PlayerRollupEmptySetToUnknownSettingId,
				AllSettings[PlayerRollupEmptySetToUnknownSettingId]);

			//player.returnToLmsAction
			AllSettings.Add(PlayerReturnToLmsActionSettingId, new SettingDefinition(
				PlayerReturnToLmsActionSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"Enum.ReturnToLmsActionValue", "", null, null, false,
				"Defines what happens when a user click \"Return To LMS\""));
			// returnToLmsAction is typed Enum.ReturnToLmsActionValue with null in the value slot,
			// and covers all five SCORM versions.
			AllAliases.Add(PlayerReturnToLmsActionSettingId,
				AllSettings[PlayerReturnToLmsActionSettingId]);

			//player.useQuickLookaheadSequencer
			AllSettings.Add(PlayerUseQuickLookaheadSequencerSettingId, new SettingDefinition(
				PlayerUseQuickLookaheadSequencerSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"In SCORM 2004 4th Edition and later, determines whether or not to use the Quick Lookahead Sequencer"));
			// useQuickLookaheadSequencer lists only the SCORM 2004 editions, although its
			// description names just 4th Edition and later.
			AllAliases.Add(PlayerUseQuickLookaheadSequencerSettingId,
				AllSettings[PlayerUseQuickLookaheadSequencerSettingId]);

			//player.forceDisableRootChoice
			AllSettings.Add(PlayerForceDisableRootChoiceSettingId, new SettingDefinition(
				PlayerForceDisableRootChoiceSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Disables the Root menu item Choice option. This is to prevent new attempts being initiated on the course."));
			// forceDisableRootChoice is a YesNoValue setting available under all five SCORM
			// versions.
			AllAliases.Add(PlayerForceDisableRootChoiceSettingId,
				AllSettings[PlayerForceDisableRootChoiceSettingId]);

			//player.rollupRuntimeAtScoUnload
			AllSettings.Add(PlayerRollupRuntimeAtScoUnloadSettingId, new SettingDefinition(
				PlayerRollupRuntimeAtScoUnloadSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Initiates rollup and transfer of runtime data at ScoUnload for all SCOs."));
			// rollupRuntimeAtScoUnload uses the same five-version YesNoValue definition as the
			// entry above.
			AllAliases.Add(PlayerRollupRuntimeAtScoUnloadSettingId,
				AllSettings[PlayerRollupRuntimeAtScoUnloadSettingId]);

			//player.forceObjectiveCompletionSetByContent
			AllSettings.Add(PlayerForceObjectiveCompletionSetByContentSettingId, new SettingDefinition(
				PlayerForceObjectiveCompletionSetByContentSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Override the manifest settings for \"Objective Set By Content\" and \"Completion Set By Content\" with true values."));
			// forceObjectiveCompletionSetByContent also lists all five SCORM versions with the
			// YesNoValue type and "UNDEFINED".
			AllAliases.Add(PlayerForceObjectiveCompletionSetByContentSettingId,
				AllSettings[PlayerForceObjectiveCompletionSetByContentSettingId]);

			//player.invokeRollupAtSuspendAll
			AllSettings.Add(PlayerInvokeRollupAtSuspendAllSettingId, new SettingDefinition(
				PlayerInvokeRollupAtSuspendAllSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Initiates rollup when SuspendAll is invoked."));

			// invokeRollupAtSuspendAll is restricted to the three SCORM 2004 editions.
			AllAliases.Add(PlayerInvokeRollupAtSuspendAllSettingId,
				AllSettings[PlayerInvokeRollupAtSuspendAllSettingId]);

			//player.completionStatOfFailedSuccessStat
			AllSettings.Add(PlayerCompletionStatOfFailedSuccessStatSettingId, new SettingDefinition(
				PlayerCompletionStatOfFailedSuccessStatSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.AICC
				}, "Enum.CompletionStatusValue", "", null, null, false,
				"Specifies the Completion Status value to apply in the case of a Failed Success Status. Only applied if set to \"completed\" or \"incomplete\""));

			// completionStatOfFailedSuccessStat is registered as Enum.CompletionStatusValue with
			// null in the value slot. Its type string matches the ParseEnum<CompletionStatusValue>
			// call in the PlayerCompletionStatOfFailedSuccessStat getter. Its standards list is
			// SCORM 1.1, SCORM 1.2 and AICC.
			AllAliases.Add(PlayerCompletionStatOfFailedSuccessStatSettingId,
				AllSettings[PlayerCompletionStatOfFailedSuccessStatSettingId]);

			//player.satisfiedCausesCompletion
			AllSettings.Add(PlayerSatisfiedCausesCompletionSettingId, new SettingDefinition(
				PlayerSatisfiedCausesCompletionSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Determines whether or not activity Satisfaction will set completion"));

			// satisfiedCausesCompletion covers only the SCORM 2004 editions, matching what the
			// PlayerSatisfiedCausesCompletion getter is registered for.
			AllAliases.Add(PlayerSatisfiedCausesCompletionSettingId,
				AllSettings[PlayerSatisfiedCausesCompletionSettingId]);

			//player.makeStudentPrefsGlobalToCourse
			AllSettings.Add(PlayerMakeStudentPrefsGlobalToCourseSettingId, new SettingDefinition(
				PlayerMakeStudentPrefsGlobalToCourseSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"When a student makes a preference (audio volume, etc) the preference should be applied to all SCOs"));

			// makeStudentPrefsGlobalToCourse is a YesNoValue setting for all five SCORM versions;
			// its getter is PlayerMakeStudentPrefsGlobalToCourse.
			AllAliases.Add(PlayerMakeStudentPrefsGlobalToCourseSettingId,
				AllSettings[PlayerMakeStudentPrefsGlobalToCourseSettingId]);

			//player.launchCompletedRegsAsNoCredit
			AllSettings.Add(PlayerLaunchCompletedRegsAsNoCreditSettingId, new SettingDefinition(
				PlayerLaunchCompletedRegsAsNoCreditSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.AICC
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Determines whether an AICC or SCORM 1.2 registrations goes into \"no credit\" mode upon completion"));

			// launchCompletedRegsAsNoCredit is the fourth and last entry limited to SCORM 1.1,
			// SCORM 1.2 and AICC.
			AllAliases.Add(PlayerLaunchCompletedRegsAsNoCreditSettingId,
				AllSettings[PlayerLaunchCompletedRegsAsNoCreditSettingId]);

			//player.suspendDataMaxLength
			AllSettings.Add(PlayerSuspendDataMaxLengthSettingId, new SettingDefinition(
				PlayerSuspendDataMaxLengthSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "nonNegativeInt", "", null, null, false,
				"Maximum suspend data length in bytes."));

			// suspendDataMaxLength uses the "nonNegativeInt" type string and null in the value
			// slot. The PlayerSuspendDataMaxLength getter converts it with
			// ParseNonNegativeInteger; the description gives the unit as bytes.
			AllAliases.Add(PlayerSuspendDataMaxLengthSettingId,
				AllSettings[PlayerSuspendDataMaxLengthSettingId]);

			//player.timeLimit
			AllSettings.Add(PlayerTimeLimitSettingId, new SettingDefinition(
				PlayerTimeLimitSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "nonNegativeInt", "", null, null, false,
				"Time limit of the course in minutes, 0 for unlimited (no time limit)"));

			// timeLimit shares the "nonNegativeInt" type and null value with suspendDataMaxLength;
			// the description gives its unit as minutes.
			AllAliases.Add(PlayerTimeLimitSettingId, AllSettings[PlayerTimeLimitSettingId]);

			//player.isCompletionTracked
			AllSettings.Add(PlayerIsCompletionTrackedSettingId, new SettingDefinition(
				PlayerIsCompletionTrackedSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Does this course package actually report completion in a meaningful way?"));

			// isCompletionTracked opens the run of five tracking flags, all typed YesNoValue for
			// all five SCORM versions.
			AllAliases.Add(PlayerIsCompletionTrackedSettingId,
				AllSettings[PlayerIsCompletionTrackedSettingId]);

			//player.isSatisfactionTracked
			AllSettings.Add(PlayerIsSatisfactionTrackedSettingId, new SettingDefinition(
				PlayerIsSatisfactionTrackedSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Does this course package actually report satisfaction (pass/fail) in a meaningful way?"));

			// isSatisfactionTracked has the same definition shape as isCompletionTracked; only the
			// id and description differ.
			AllAliases.Add(PlayerIsSatisfactionTrackedSettingId,
				AllSettings[PlayerIsSatisfactionTrackedSettingId]);

			//player.isScoreTracked
			AllSettings.Add(PlayerIsScoreTrackedSettingId, new SettingDefinition(
				PlayerIsScoreTrackedSettingId, ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
				"Does this course package actually report its score in a meaningful way?"));

			// isScoreTracked again uses the five-version YesNoValue pattern; PlayerIsScoreTracked
			// reads it.
			AllAliases.Add(PlayerIsScoreTrackedSettingId, AllSettings[PlayerIsScoreTrackedSettingId]);

			//player.isIncompleteScoreMeaningful
			AllSettings.Add(PlayerIsIncompleteScoreMeaningfulSettingId,
				new SettingDefinition(PlayerIsIncompleteScoreMeaningfulSettingId,
					ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application,
					new LearningStandardValue[]
					{
						LearningStandardValue.SCORM_11,
						LearningStandardValue.SCORM_12,
						LearningStandardValue.SCORM_2004_2ND_EDITION,
						LearningStandardValue.SCORM_2004_3RD_EDITION,
						LearningStandardValue.SCORM_2004_4TH_EDITION
					}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
					"If the course is incomplete, is the score still meaningful?"));

			// isIncompleteScoreMeaningful is written with deeper indentation, but its arguments
			// follow the same pattern as the tracking flags above.
			AllAliases.Add(PlayerIsIncompleteScoreMeaningfulSettingId,
				AllSettings[PlayerIsIncompleteScoreMeaningfulSettingId]);

			//player.isIncompleteSatisfactionMeaningful
			AllSettings.Add(PlayerIsIncompleteSatisfactionMeaningfulSettingId,
				new SettingDefinition(PlayerIsIncompleteSatisfactionMeaningfulSettingId,
					ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application,
					new LearningStandardValue[]
					{
						LearningStandardValue.SCORM_11,
						LearningStandardValue.SCORM_12,
						LearningStandardValue.SCORM_2004_2ND_EDITION,
						LearningStandardValue.SCORM_2004_3RD_EDITION,
						LearningStandardValue.SCORM_2004_4TH_EDITION
					}, "Enum.YesNoValue", "", "UNDEFINED", null, false,
					"If the course is incomplete, is its satisfaction (pass/fail) still meaningful?"));

			// isIncompleteSatisfactionMeaningful mirrors isIncompleteScoreMeaningful argument for
			// argument, apart from id and description.
			AllAliases.Add(PlayerIsIncompleteSatisfactionMeaningfulSettingId,
				AllSettings[PlayerIsIncompleteSatisfactionMeaningfulSettingId]);

			//player.internetExplorerCompatibilityMode
			AllSettings.Add(PlayerInternetExplorerCompatibilityModeSettingId,
				new SettingDefinition(PlayerInternetExplorerCompatibilityModeSettingId,
					ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application,
					new LearningStandardValue[]
					{
						LearningStandardValue.SCORM_11,
						LearningStandardValue.SCORM_12,
						LearningStandardValue.SCORM_2004_2ND_EDITION,
						LearningStandardValue.SCORM_2004_3RD_EDITION,
						LearningStandardValue.SCORM_2004_4TH_EDITION
					}, "Enum.InternetExplorerCompatibilityModeValue", "", null, null, false,
					"The Internet Explorer Compatibility Mode to launch this content in. This determines which X-UA-Compatible meta tag should be used, if any, by the player's frameset pages in which content can be held within a child frame."));

			// internetExplorerCompatibilityMode is typed
			// Enum.InternetExplorerCompatibilityModeValue with null in the value slot, for all
			// five SCORM versions.
			AllAliases.Add(PlayerInternetExplorerCompatibilityModeSettingId,
				AllSettings[PlayerInternetExplorerCompatibilityModeSettingId]);

			//player.promptOnPlayerClose
			AllSettings.Add(PromptOnPlayerCloseSettingId, new SettingDefinition(
				PromptOnPlayerCloseSettingId,
				ConfigurationSettingsLevel.Registration,
				ConfigurationSettingPermission.Application,
				new LearningStandardValue[]
				{
					LearningStandardValue.SCORM_11,
					LearningStandardValue.SCORM_12,
					LearningStandardValue.SCORM_2004_2ND_EDITION,
					LearningStandardValue.SCORM_2004_3RD_EDITION,
					LearningStandardValue.SCORM_2004_4TH_EDITION
				},
				"bool", "", "false", null, false,
				"Constant value used by the default integration implementation that represents the key used in the configuration repository to specify whether the SCORM Player should prompt the user for confirmation before unloading due to the browser window being closed"));
			// promptOnPlayerClose is the only entry typed "bool", with "false" in the value slot
			// where the enum entries pass "UNDEFINED" or null. Its id constant lacks the Player
			// prefix used by the others.
			AllAliases.Add(PromptOnPlayerCloseSettingId, AllSettings[PromptOnPlayerCloseSettingId]);
		}

		/// <value><see cref="PromptOnPlayerCloseSettingId" /> = "player.promptOnPlayerClose"</value>
		/// <see cref="PromptOnPlayerCloseSettingId" />
		public virtual bool PromptOnPlayerClose
		{
			// Unlike the other getters, this one relies on the framework parser rather than a
			// base-class helper, matching the "bool" type string of its definition.
			get
			{
				string strValue = InternalGetSettingById(PromptOnPlayerCloseSettingId, true);
				try
				{
					// bool.Parse accepts "true" or "false" in any letter case, with surrounding
					// whitespace allowed. Text such as "yes", "1" or "" throws FormatException,
					// and null throws ArgumentNullException. The registered "false" parses to
					// false.
					return bool.Parse(strValue);
				}
				catch (Exception ex)
				{
					Logger.Error("Could not parse PromptOnPlayerClose value: " + strValue, ex);
					// A null or empty strValue reaches bool.Parse unchanged and therefore ends
					// here as a ConfigurationSettingException carrying this setting's id.
					throw new ConfigurationSettingException(PromptOnPlayerCloseSettingId, strValue,
						"The value is not valid", ex);
				}
			}
		}

		#endregion
	}
}
