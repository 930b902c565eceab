/*
 * Declares the typed accessors and rollup setting definitions for part of a generated player
 * configuration class. The static initializer builds seven setting definitions and registers each
 * under its own id in both AllSettings and AllAliases. Every property getter fetches a serialized
 * string by setting id through InternalGetSettingById and parses it into the property's type:
 * ParseEnum for enums, ParseNonNegativeInteger for integers, Boolean.Parse for the one bool. A
 * parse failure is logged and rethrown as ConfigurationSettingException. Every setter serializes
 * the value, validates it against the same id and then writes it to writeableStore, so getters and
 * setters share only the setting id and the base-class helpers.
 */
using System;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    /***WARNING This file is generated. Any changes to this file will be
     * overwritten when the file is regenerated. **/
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// Builds the seven rudimentary rollup and status-display definitions and registers each
        /// one. Every definition uses the same level (Registration), the same permission
        /// (Application) and the same three standards (SCORM 1.1, SCORM 1.2 and cmi5). They differ
        /// in id, in the type-name string, in description, and in the argument that holds
        /// "UNDEFINED" for the last two. The method is static and returns nothing; its only effect
        /// is the fourteen Add calls on AllSettings and AllAliases.
        /// </summary>
        static void InitializePlayerRudimentaryRollupSettings()
        {
            // The display-preference definition gives its value type as the string
            // "Enum.StatusDisplayValue" rather than as a Type object. The empty string and the two
            // nulls fill the same positions in every definition except ps6 and ps7, which put
            // "UNDEFINED" in the first null slot.
            var ps1 = new SettingDefinition(
                PlayerStatusDisplayPreferenceSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new[]
                {
                    LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, 
                    LearningStandardValue.CMI5
                },
                @"Enum.StatusDisplayValue",
                "",
                null, null, false,
                @"Specifies how the player should display the completion and success status of individual SCOs.");

            // The same ps1 reference goes into both collections under the setting's own id. A
            // lookup by that id in AllSettings or in AllAliases therefore reaches the same
            // definition.
            AllSettings.Add(PlayerStatusDisplayPreferenceSettingId, ps1);
            AllAliases.Add(PlayerStatusDisplayPreferenceSettingId, ps1);

            // The score rollup mode is typed as "Enum.ScoreRollupMethodValue". Its description
            // text is identical to that of ps3, so only the id and the type string tell the two
            // apart.
            var ps2 = new SettingDefinition(
                PlayerScoreRollupModeValueSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new[]
                {
                    LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, 
                    LearningStandardValue.CMI5
                },
                @"Enum.ScoreRollupMethodValue",
                "",
                null, null, false,
                @"Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2");

            // Registered in both collections under PlayerScoreRollupModeValueSettingId, following
            // the same pairing as every other definition in this method.
            AllSettings.Add(PlayerScoreRollupModeValueSettingId, ps2);
            AllAliases.Add(PlayerScoreRollupModeValueSettingId, ps2);

            // The definition for the number of scoring objects is the only one here typed as
            // "int"; the others use enum type names or "nullableDouble". It repeats ps2's
            // description word for word, so use the id, not the text, when telling the two apart.
            var ps3 = new SettingDefinition(
                PlayerScoreRollupModeNumberOfScoringObjectsSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new[]
                {
                    LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, 
                    LearningStandardValue.CMI5
                },
                @"int",
                "",
                null, null, false,
                @"Specifies how the player should rollup scores from individual SCOs to aggregations in SCORM 1.2");

            // Added under PlayerScoreRollupModeNumberOfScoringObjectsSettingId to both AllSettings
            // and AllAliases.
            AllSettings.Add(PlayerScoreRollupModeNumberOfScoringObjectsSettingId, ps3);
            AllAliases.Add(PlayerScoreRollupModeNumberOfScoringObjectsSettingId, ps3);

            // The status rollup mode is typed as "Enum.StatusRollupMethodValue". Its description
            // is shared with ps5, which holds the threshold score for the same rollup.
            var ps4 = new SettingDefinition(
                PlayerStatusRollupModeValueSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new[]
                {
                    LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, 
                    LearningStandardValue.CMI5
                },
                @"Enum.StatusRollupMethodValue",
                "",
                null, null, false,
                @"Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2");

            // Registered in both collections under PlayerStatusRollupModeValueSettingId.
            AllSettings.Add(PlayerStatusRollupModeValueSettingId, ps4);
            AllAliases.Add(PlayerStatusRollupModeValueSettingId, ps4);

            // The threshold score is typed "nullableDouble", the only nullable numeric type among
            // the seven. Like the others it passes null in the slot where ps6 and ps7 pass
            // "UNDEFINED".
            var ps5 = new SettingDefinition(
                PlayerStatusRollupModeThresholdScoreSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new[]
                {
                    LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, 
                    LearningStandardValue.CMI5
                },
                @"nullableDouble",
                "",
                null, null, false,
                @"Specifies how the player should rollup completion status from individual SCOs to aggregations in SCORM 1.2");

            // Added to AllSettings and AllAliases under
            // PlayerStatusRollupModeThresholdScoreSettingId.
            AllSettings.Add(PlayerStatusRollupModeThresholdScoreSettingId, ps5);
            AllAliases.Add(PlayerStatusRollupModeThresholdScoreSettingId, ps5);

            // The apply-rollup-status-to-success flag is typed "Enum.YesNoValue". It is one of
            // only two definitions in this method that pass "UNDEFINED" in the position that the
            // first five leave null.
            var ps6 = new SettingDefinition(
                PlayerApplyRollupStatusToSuccessSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new[]
                {
                    LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, 
                    LearningStandardValue.CMI5
                },
                @"Enum.YesNoValue",
                "",
                "UNDEFINED",
                null, false,
                @"Specifies whether the success status should be updated based on the rudimentary status rollup rules.");

            // Registered in both collections under PlayerApplyRollupStatusToSuccessSettingId.
            AllSettings.Add(PlayerApplyRollupStatusToSuccessSettingId, ps6);
            AllAliases.Add(PlayerApplyRollupStatusToSuccessSettingId, ps6);

            // The first-SCO-is-pretest flag matches ps6 argument for argument except for id and
            // description. Both are YesNoValue settings carrying "UNDEFINED" in the same position.
            var ps7 = new SettingDefinition(
                PlayerFirstScoIsPretestSettingId,
                ConfigurationSettingsLevel.Registration,
                ConfigurationSettingPermission.Application,
                new[]
                {
                    LearningStandardValue.SCORM_11, LearningStandardValue.SCORM_12, 
                    LearningStandardValue.CMI5
                },
                @"Enum.YesNoValue",
                "",
                "UNDEFINED",
                null, false,
                @"Specifies whether the first SCO in the course should be considered a pretest. If true and the first SCO is passed, the rest of the course will be marked as completed.");

            // The last pair of Add calls; after it, the seven ids handled here are each present in
            // both AllSettings and AllAliases.
            AllSettings.Add(PlayerFirstScoIsPretestSettingId, ps7);
            AllAliases.Add(PlayerFirstScoIsPretestSettingId, ps7);

        }
        /// <summary>
        /// Controls the behavior of the SCO Window Wrapping feature.  A window wrapper will create a new browser window with a visible player API that can be called by the SCO.
        /// </summary>
        public virtual YesNoValue PlayerWrapScoWindowWithApi
        {
            // Every getter below follows this shape: read the serialized string, parse it inside
            // try, and on any exception log and rethrow. The lookup sits outside the try, so an
            // exception thrown by InternalGetSettingById itself reaches the caller unwrapped.
            get
            {
                // The id and the constant true are passed to the base-class lookup; the returned
                // string is the only input to the parse that follows.
                string serializedSetting = InternalGetSettingById(PlayerWrapScoWindowWithApiSettingId, true);

                try
                {
                    // For a YesNoValue the string and typeof(YesNoValue) both go to ParseEnum,
                    // which returns the typed value directly to the caller.
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    // The raw string is put into the log message. For example, if ParseEnum throws
                    // on a stored "maybe", the log reads "Could not parse
                    // PlayerWrapScoWindowWithApi value: maybe" and carries the original exception.
                    Logger.Error("Could not parse PlayerWrapScoWindowWithApi value: " + serializedSetting, e);
                    // The rethrown exception carries the setting id, the offending string and the
                    // original exception as its inner exception. Callers therefore see one
                    // exception type whatever ParseEnum threw.
                    throw new ConfigurationSettingException(PlayerWrapScoWindowWithApiSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Every setter below follows this order: serialize, validate, write. Because
            // ValidateSetting runs before writeableStore.Put, an exception from validation leaves
            // the store unchanged.
            set
            {
                // SerializeObject turns the typed value into the string form that ValidateSetting
                // and the store both work with.
                string serializedSetting = SerializeObject(value);
                // Validation is keyed by the same id the getter reads, so the rules applied come
                // from that setting's registration, not from the property type.
                ValidateSetting(PlayerWrapScoWindowWithApiSettingId, serializedSetting);
                // The write goes only to writeableStore, while the getter reads through
                // InternalGetSettingById. What is read back therefore depends on how that lookup
                // resolves the id.
                writeableStore.Put(PlayerWrapScoWindowWithApiSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether a finish from the SCO causes an immediate commit.
        /// </summary>
        public virtual YesNoValue PlayerFinishCausesImmediateCommit
        {
            // Reads and parses the finish-commit flag with the same lookup, parse and wrap steps
            // as PlayerWrapScoWindowWithApi. Only the id and the log text differ.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerFinishCausesImmediateCommitSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    // The log message names PlayerFinishCausesImmediateCommit, so a bad stored
                    // value can be traced to this setting even before the exception is inspected.
                    Logger.Error("Could not parse PlayerFinishCausesImmediateCommit value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerFinishCausesImmediateCommitSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serialize, validate, then store under PlayerFinishCausesImmediateCommitSettingId;
            // nothing is stored if validation throws.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerFinishCausesImmediateCommitSettingId, serializedSetting);
                writeableStore.Put(PlayerFinishCausesImmediateCommitSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether a flow request will always flow to the first SCO.
        /// </summary>
        public virtual YesNoValue PlayerAlwaysFlowToFirstSco
        {
            // A YesNoValue read for the always-flow-to-first-SCO setting. Any parse exception
            // becomes a ConfigurationSettingException tagged with
            // PlayerAlwaysFlowToFirstScoSettingId.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerAlwaysFlowToFirstScoSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerAlwaysFlowToFirstSco value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerAlwaysFlowToFirstScoSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Writes the flow flag through the same serialize, validate and store sequence, keyed
            // by PlayerAlwaysFlowToFirstScoSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerAlwaysFlowToFirstScoSettingId, serializedSetting);
                writeableStore.Put(PlayerAlwaysFlowToFirstScoSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether a logout causes the player to exit.
        /// </summary>
        public virtual YesNoValue PlayerLogoutCausesPlayerExit
        {
            // The logout-exit flag uses the shared enum-read pattern; the lookup runs outside the
            // try and the parse runs inside it.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerLogoutCausesPlayerExitSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerLogoutCausesPlayerExit value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerLogoutCausesPlayerExitSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // A rejected value never reaches writeableStore, because Put comes after
            // ValidateSetting.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerLogoutCausesPlayerExitSettingId, serializedSetting);
                writeableStore.Put(PlayerLogoutCausesPlayerExitSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Specifies when to reset run-time data to its initial value.
        /// </summary>
        public virtual ResetRunTimeDataTimingValue PlayerResetRunTimeData
        {
            // This getter parses into ResetRunTimeDataTimingValue rather than YesNoValue. Both the
            // generic argument and the typeof argument must name that enum for the cast result to
            // match the property type.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerResetRunTimeDataSettingId, true);

                try
                {
                    // The same enum type is given twice, as the generic parameter and as a Type
                    // object. Changing the property type means changing both.
                    return ParseEnum<ResetRunTimeDataTimingValue>(serializedSetting, typeof(ResetRunTimeDataTimingValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerResetRunTimeData value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerResetRunTimeDataSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // The reset-timing enum value is serialized and validated under
            // PlayerResetRunTimeDataSettingId before being stored.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerResetRunTimeDataSettingId, serializedSetting);
                writeableStore.Put(PlayerResetRunTimeDataSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// The offline sync mode is exposed as RsopSynchModeType. Like the other enum properties it
        /// is virtual, so a subclass can replace both the read and the write.
        /// </summary>
        public virtual RsopSynchModeType PlayerOfflineSynchMode
        {
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerOfflineSynchModeSettingId, true);

                try
                {
                    // The string is parsed into RsopSynchModeType; a failure is logged with the
                    // name PlayerOfflineSynchMode and wrapped.
                    return ParseEnum<RsopSynchModeType>(serializedSetting, typeof(RsopSynchModeType));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerOfflineSynchMode value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerOfflineSynchModeSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores the sync mode under PlayerOfflineSynchModeSettingId after validation.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerOfflineSynchModeSettingId, serializedSetting);
                writeableStore.Put(PlayerOfflineSynchModeSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// A YesNoValue flag for validating interaction responses. It follows the common pattern:
        /// lookup outside the try, parse inside it, log and wrap on failure.
        /// </summary>
        public virtual YesNoValue PlayerValidateInteractionResponses
        {
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerValidateInteractionResponsesSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerValidateInteractionResponses value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerValidateInteractionResponsesSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // The setter keeps the serialize, validate, store order, so validation of
            // PlayerValidateInteractionResponsesSettingId guards the write.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerValidateInteractionResponsesSettingId, serializedSetting);
                writeableStore.Put(PlayerValidateInteractionResponsesSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Exposes the lookahead sequencer mode as LookaheadSequencerModeValue. It is distinct from
        /// PlayerUseQuickLookaheadSequencer, which is a separate YesNoValue setting with its own
        /// id.
        /// </summary>
        public virtual LookaheadSequencerModeValue PlayerLookaheadSequencerMode
        {
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerLookaheadSequencerModeSettingId, true);

                try
                {
                    // The string is parsed into LookaheadSequencerModeValue; any exception is
                    // wrapped with PlayerLookaheadSequencerModeSettingId.
                    return ParseEnum<LookaheadSequencerModeValue>(serializedSetting, typeof(LookaheadSequencerModeValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerLookaheadSequencerMode value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerLookaheadSequencerModeSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Writes the lookahead mode only after ValidateSetting accepts its serialized form.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerLookaheadSequencerModeSettingId, serializedSetting);
                writeableStore.Put(PlayerLookaheadSequencerModeSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// When true, scores will be used to set status when evaluating satisfied and notSatisfied rules. 
        /// </summary>
        public virtual YesNoValue PlayerScoreOverridesStatus
        {
            // The score-overrides-status flag is parsed as a YesNoValue. A stored string that
            // ParseEnum rejects surfaces as ConfigurationSettingException with the string
            // attached.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerScoreOverridesStatusSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerScoreOverridesStatus value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerScoreOverridesStatusSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores the flag under PlayerScoreOverridesStatusSettingId following validation.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerScoreOverridesStatusSettingId, serializedSetting);
                writeableStore.Put(PlayerScoreOverridesStatusSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether a completed status may be changed.
        /// </summary>
        public virtual YesNoValue PlayerAllowCompleteStatusChange
        {
            // The allow-complete-status-change flag uses the shared YesNoValue read; the log line
            // names PlayerAllowCompleteStatusChange.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerAllowCompleteStatusChangeSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerAllowCompleteStatusChange value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerAllowCompleteStatusChangeSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serialize, validate, store, keyed by PlayerAllowCompleteStatusChangeSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerAllowCompleteStatusChangeSettingId, serializedSetting);
                writeableStore.Put(PlayerAllowCompleteStatusChangeSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether the raw score is scaled.
        /// </summary>
        public virtual YesNoValue PlayerScaleRawScore
        {
            // The scale-raw-score flag is read and parsed as a YesNoValue; a failed parse is
            // logged with the raw string.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerScaleRawScoreSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerScaleRawScore value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerScaleRawScoreSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // The setter stores nothing if ValidateSetting throws for
            // PlayerScaleRawScoreSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerScaleRawScoreSettingId, serializedSetting);
                writeableStore.Put(PlayerScaleRawScoreSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether rollup of an empty set evaluates as unknown.
        /// </summary>
        public virtual YesNoValue PlayerRollupEmptySetToUnknown
        {
            // The empty-set rollup flag is parsed as a YesNoValue with the same wrap-on-failure
            // handling.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerRollupEmptySetToUnknownSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerRollupEmptySetToUnknown value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerRollupEmptySetToUnknownSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Writes the empty-set rollup flag through validation to writeableStore.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerRollupEmptySetToUnknownSettingId, serializedSetting);
                writeableStore.Put(PlayerRollupEmptySetToUnknownSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines what happens when the learner returns to the LMS.
        /// </summary>
        public virtual ReturnToLmsActionValue PlayerReturnToLmsAction
        {
            // Parses into ReturnToLmsActionValue. Like PlayerResetRunTimeData, it names its enum
            // both as the generic argument and through typeof.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerReturnToLmsActionSettingId, true);

                try
                {
                    return ParseEnum<ReturnToLmsActionValue>(serializedSetting, typeof(ReturnToLmsActionValue));
                }
                catch (Exception e)
                {
                    // The log text names PlayerReturnToLmsAction and includes the rejected string.
                    Logger.Error("Could not parse PlayerReturnToLmsAction value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerReturnToLmsActionSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores the return action under PlayerReturnToLmsActionSettingId after validation.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerReturnToLmsActionSettingId, serializedSetting);
                writeableStore.Put(PlayerReturnToLmsActionSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// The quick-lookahead flag is a YesNoValue kept under its own id, separate from the
        /// LookaheadSequencerModeValue setting above. The two are read and written independently.
        /// </summary>
        public virtual YesNoValue PlayerUseQuickLookaheadSequencer
        {
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerUseQuickLookaheadSequencerSettingId, true);

                try
                {
                    // Parses the quick-lookahead string as a YesNoValue; failures are wrapped with
                    // PlayerUseQuickLookaheadSequencerSettingId.
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerUseQuickLookaheadSequencer value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerUseQuickLookaheadSequencerSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serialize, validate, then Put under PlayerUseQuickLookaheadSequencerSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerUseQuickLookaheadSequencerSettingId, serializedSetting);
                writeableStore.Put(PlayerUseQuickLookaheadSequencerSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether choice on the root is forcibly disabled.
        /// </summary>
        public virtual YesNoValue PlayerForceDisableRootChoice
        {
            // The root-choice flag follows the shared YesNoValue read.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerForceDisableRootChoiceSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerForceDisableRootChoice value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerForceDisableRootChoiceSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // The value is validated against PlayerForceDisableRootChoiceSettingId before it is
            // stored.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerForceDisableRootChoiceSettingId, serializedSetting);
                writeableStore.Put(PlayerForceDisableRootChoiceSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether rollup of run-time data is invoked when a SCO is unloaded.
        /// </summary>
        public virtual YesNoValue PlayerRollupRuntimeAtScoUnload
        {
            // The rollup-at-SCO-unload flag is parsed as a YesNoValue; a parse exception is logged
            // and wrapped.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerRollupRuntimeAtScoUnloadSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerRollupRuntimeAtScoUnload value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerRollupRuntimeAtScoUnloadSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores the rollup-at-unload flag only once validation has passed.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerRollupRuntimeAtScoUnloadSettingId, serializedSetting);
                writeableStore.Put(PlayerRollupRuntimeAtScoUnloadSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether objective completion must be set by the content.
        /// </summary>
        public virtual YesNoValue PlayerForceObjectiveCompletionSetByContent
        {
            // The objective-completion flag uses the same YesNoValue read, with its own id in both
            // the log and the exception.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerForceObjectiveCompletionSetByContentSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerForceObjectiveCompletionSetByContent value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerForceObjectiveCompletionSetByContentSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Writes under PlayerForceObjectiveCompletionSetByContentSettingId after validation.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerForceObjectiveCompletionSetByContentSettingId, serializedSetting);
                writeableStore.Put(PlayerForceObjectiveCompletionSetByContentSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// A YesNoValue flag for invoking rollup at suspend-all. It follows the shared read and
        /// write pattern under PlayerInvokeRollupAtSuspendAllSettingId.
        /// </summary>
        public virtual YesNoValue PlayerInvokeRollupAtSuspendAll
        {
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerInvokeRollupAtSuspendAllSettingId, true);

                try
                {
                    // Parses the suspend-all rollup flag; any exception becomes a
                    // ConfigurationSettingException carrying the raw string.
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerInvokeRollupAtSuspendAll value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerInvokeRollupAtSuspendAllSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // The same validate-before-store sequence as the other setters.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerInvokeRollupAtSuspendAllSettingId, serializedSetting);
                writeableStore.Put(PlayerInvokeRollupAtSuspendAllSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// The completion status to use when the success status is failed.
        /// </summary>
        public virtual CompletionStatusValue PlayerCompletionStatOfFailedSuccessStat
        {
            // Parses into CompletionStatusValue instead of YesNoValue, so the stored string must
            // name a member ParseEnum accepts for that enum.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerCompletionStatOfFailedSuccessStatSettingId, true);

                try
                {
                    return ParseEnum<CompletionStatusValue>(serializedSetting, typeof(CompletionStatusValue));
                }
                catch (Exception e)
                {
                    // The failure log names PlayerCompletionStatOfFailedSuccessStat and the
                    // offending string.
                    Logger.Error("Could not parse PlayerCompletionStatOfFailedSuccessStat value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerCompletionStatOfFailedSuccessStatSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serializes the completion status, validates it and stores it under
            // PlayerCompletionStatOfFailedSuccessStatSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerCompletionStatOfFailedSuccessStatSettingId, serializedSetting);
                writeableStore.Put(PlayerCompletionStatOfFailedSuccessStatSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether a satisfied status causes completion.
        /// </summary>
        public virtual YesNoValue PlayerSatisfiedCausesCompletion
        {
            // The satisfied-causes-completion flag is a plain YesNoValue read with the shared
            // error wrapping.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerSatisfiedCausesCompletionSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerSatisfiedCausesCompletion value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerSatisfiedCausesCompletionSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores the flag only after ValidateSetting accepts it.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerSatisfiedCausesCompletionSettingId, serializedSetting);
                writeableStore.Put(PlayerSatisfiedCausesCompletionSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether student preferences are global to the course.
        /// </summary>
        public virtual YesNoValue PlayerMakeStudentPrefsGlobalToCourse
        {
            // The global-student-preferences flag is parsed as a YesNoValue from the string the
            // lookup returns.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerMakeStudentPrefsGlobalToCourseSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerMakeStudentPrefsGlobalToCourse value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerMakeStudentPrefsGlobalToCourseSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serialize, validate, store under PlayerMakeStudentPrefsGlobalToCourseSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerMakeStudentPrefsGlobalToCourseSettingId, serializedSetting);
                writeableStore.Put(PlayerMakeStudentPrefsGlobalToCourseSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether completed registrations are launched in no credit mode.
        /// </summary>
        public virtual YesNoValue PlayerLaunchCompletedRegsAsNoCredit
        {
            // The no-credit launch flag follows the shared YesNoValue read; the log names
            // PlayerLaunchCompletedRegsAsNoCredit.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerLaunchCompletedRegsAsNoCreditSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerLaunchCompletedRegsAsNoCredit value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerLaunchCompletedRegsAsNoCreditSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Writes the no-credit flag through validation into writeableStore.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerLaunchCompletedRegsAsNoCreditSettingId, serializedSetting);
                writeableStore.Put(PlayerLaunchCompletedRegsAsNoCreditSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// The maximum length of the suspend data.
        /// </summary>
        public virtual int PlayerSuspendDataMaxLength
        {
            // Integer settings use ParseNonNegativeInteger instead of ParseEnum. Whatever that
            // helper throws for a string it rejects is logged and rewrapped, exactly as in the
            // enum getters.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerSuspendDataMaxLengthSettingId, true);

                try
                {
                    // The parsed int is returned directly. For example, a stored "4096" yields
                    // 4096 if the helper accepts it; any exception it throws becomes a
                    // ConfigurationSettingException for PlayerSuspendDataMaxLengthSettingId.
                    return ParseNonNegativeInteger(serializedSetting);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerSuspendDataMaxLength value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerSuspendDataMaxLengthSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // The setter accepts any int at compile time. Only ValidateSetting, run before Put,
            // stands between a value such as -1 and the store.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerSuspendDataMaxLengthSettingId, serializedSetting);
                writeableStore.Put(PlayerSuspendDataMaxLengthSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// The time limit of the player, as a non-negative number of seconds.
        /// </summary>
        public virtual int PlayerTimeLimit
        {
            // The time limit is read through ParseNonNegativeInteger, the same way as the suspend
            // data length.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerTimeLimitSettingId, true);

                try
                {
                    // A string the helper rejects, for example a non-numeric one, causes its
                    // exception to be logged and wrapped with PlayerTimeLimitSettingId.
                    return ParseNonNegativeInteger(serializedSetting);
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerTimeLimit value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerTimeLimitSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serializes the int, validates it and stores it; an exception from ValidateSetting
            // prevents the write.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerTimeLimitSettingId, serializedSetting);
                writeableStore.Put(PlayerTimeLimitSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether completion is tracked.
        /// </summary>
        public virtual YesNoValue PlayerIsCompletionTracked
        {
            // The completion-tracked flag is a YesNoValue read with the shared wrapping.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerIsCompletionTrackedSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerIsCompletionTracked value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerIsCompletionTrackedSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores under PlayerIsCompletionTrackedSettingId after validation.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerIsCompletionTrackedSettingId, serializedSetting);
                writeableStore.Put(PlayerIsCompletionTrackedSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether satisfaction is tracked.
        /// </summary>
        public virtual YesNoValue PlayerIsSatisfactionTracked
        {
            // The satisfaction-tracked flag follows the same YesNoValue read.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerIsSatisfactionTrackedSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerIsSatisfactionTracked value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerIsSatisfactionTrackedSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serialize, validate, store, keyed by PlayerIsSatisfactionTrackedSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerIsSatisfactionTrackedSettingId, serializedSetting);
                writeableStore.Put(PlayerIsSatisfactionTrackedSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether the score is tracked.
        /// </summary>
        public virtual YesNoValue PlayerIsScoreTracked
        {
            // The score-tracked flag is parsed as a YesNoValue; a failure names
            // PlayerIsScoreTracked in the log.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerIsScoreTrackedSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerIsScoreTracked value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerIsScoreTrackedSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Validation precedes the write under PlayerIsScoreTrackedSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerIsScoreTrackedSettingId, serializedSetting);
                writeableStore.Put(PlayerIsScoreTrackedSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether a score reported with an incomplete status is meaningful.
        /// </summary>
        public virtual YesNoValue PlayerIsIncompleteScoreMeaningful
        {
            // The incomplete-score flag follows the shared YesNoValue parse.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerIsIncompleteScoreMeaningfulSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerIsIncompleteScoreMeaningful value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerIsIncompleteScoreMeaningfulSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores the flag once ValidateSetting has accepted its serialized form.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerIsIncompleteScoreMeaningfulSettingId, serializedSetting);
                writeableStore.Put(PlayerIsIncompleteScoreMeaningfulSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Determines whether a satisfaction reported with an incomplete status is meaningful.
        /// </summary>
        public virtual YesNoValue PlayerIsIncompleteSatisfactionMeaningful
        {
            // The incomplete-satisfaction flag follows the shared YesNoValue parse, with its own
            // id in the log and the exception.
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerIsIncompleteSatisfactionMeaningfulSettingId, true);

                try
                {
                    return ParseEnum<YesNoValue>(serializedSetting, typeof(YesNoValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerIsIncompleteSatisfactionMeaningful value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerIsIncompleteSatisfactionMeaningfulSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Serialize, validate, then Put under
            // PlayerIsIncompleteSatisfactionMeaningfulSettingId.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerIsIncompleteSatisfactionMeaningfulSettingId, serializedSetting);
                writeableStore.Put(PlayerIsIncompleteSatisfactionMeaningfulSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// Exposes the browser compatibility mode as InternetExplorerCompatibilityModeValue, parsed
        /// and written like the other enum settings.
        /// </summary>
        public virtual InternetExplorerCompatibilityModeValue PlayerInternetExplorerCompatibilityMode
        {
            get
            {
                string serializedSetting = InternalGetSettingById(PlayerInternetExplorerCompatibilityModeSettingId, true);

                try
                {
                    // Both the generic argument and the typeof argument name
                    // InternetExplorerCompatibilityModeValue; a parse failure is wrapped with
                    // PlayerInternetExplorerCompatibilityModeSettingId.
                    return ParseEnum<InternetExplorerCompatibilityModeValue>(serializedSetting, typeof(InternetExplorerCompatibilityModeValue));
                }
                catch (Exception e)
                {
                    Logger.Error("Could not parse PlayerInternetExplorerCompatibilityMode value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PlayerInternetExplorerCompatibilityModeSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // Stores the compatibility mode after ValidateSetting accepts it.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PlayerInternetExplorerCompatibilityModeSettingId, serializedSetting);
                writeableStore.Put(PlayerInternetExplorerCompatibilityModeSettingId, serializedSetting);
            }
        }
        /// <summary>
        /// The only setting here exposed as a CLR bool rather than a YesNoValue. It is parsed with
        /// Boolean.Parse instead of a base-class helper.
        /// </summary>
        public virtual bool PromptOnPlayerClose
        {
            get
            {
                string serializedSetting = InternalGetSettingById(PromptOnPlayerCloseSettingId, true);

                try
                {
                    // Boolean.Parse accepts "True" or "False" in any letter case, with surrounding
                    // whitespace ignored. A stored "Yes" or "1" throws FormatException, and a null
                    // string throws ArgumentNullException; both end up wrapped in
                    // ConfigurationSettingException.
                    return Boolean.Parse(serializedSetting);
                }
                catch (Exception e)
                {
                    // For example, a stored "yes" is logged as "Could not parse
                    // PromptOnPlayerClose value: yes" before the wrapped exception is thrown.
                    Logger.Error("Could not parse PromptOnPlayerClose value: " + serializedSetting, e);
                    throw new ConfigurationSettingException(PromptOnPlayerCloseSettingId, serializedSetting,
                    "The value is not valid", e);
                }
            }
            // The bool goes through the same SerializeObject, ValidateSetting and Put sequence as
            // the enum and integer setters, so the stored string is whatever SerializeObject
            // produces for a bool.
            set
            {
                string serializedSetting = SerializeObject(value);
                ValidateSetting(PromptOnPlayerCloseSettingId, serializedSetting);
                writeableStore.Put(PromptOnPlayerCloseSettingId, serializedSetting);
            }
        }
    }
}
