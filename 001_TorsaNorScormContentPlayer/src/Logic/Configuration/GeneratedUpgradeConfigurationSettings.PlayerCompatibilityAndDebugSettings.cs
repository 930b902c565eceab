using System;

using log4net;
using NodaTime;

// Note: This file is partially-generated from the XML configuration settings definitions configuration file - DO NOT EDIT!

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
	// Build version: 20.1.48.929. If you create objects of this class and use them to upgrade settings to a different
	// version, bad things will happen. 

	public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
	{
		 private static void InitializePlayerCompatibilitySettings()
		 {
			 AllSettings.Add(PlayerWrapScoWindowWithApiSettingId, 
				new SettingDefinition(PlayerWrapScoWindowWithApiSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Instance, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"When a SCO is launched in a new window, this specifies whether the window should be wrapped with a shell window containing a copy of the SCORM API. This setting allows content with errors in the use of its API finder algorithm to still be delivered in a new window. Essentially, this mimics the structure of the ADL Test Suite."));
			 AllAliases.Add(PlayerWrapScoWindowWithApiSettingId, AllSettings[PlayerWrapScoWindowWithApiSettingId]);
			
			AllSettings.Add(PlayerFinishCausesImmediateCommitSettingId, 
				new SettingDefinition(PlayerFinishCausesImmediateCommitSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"This setting forces data to be sent to the server immediately upon the call of LMSFinish or Terminate by the SCO. Can be useful for SCOs that are not completing because of timing issues related to window closing."));
			 AllAliases.Add(PlayerFinishCausesImmediateCommitSettingId, AllSettings[PlayerFinishCausesImmediateCommitSettingId]);
			
			AllSettings.Add(PlayerAlwaysFlowToFirstScoSettingId, 
				new SettingDefinition(PlayerAlwaysFlowToFirstScoSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Should the SCP always launch the first SCO when the course is launched regardless of sequencing rules."));
			 AllAliases.Add(PlayerAlwaysFlowToFirstScoSettingId, AllSettings[PlayerAlwaysFlowToFirstScoSettingId]);
			
			AllSettings.Add(PlayerLogoutCausesPlayerExitSettingId, 
				new SettingDefinition(PlayerLogoutCausesPlayerExitSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Should the SCP allow a cmi.exit request of logout to exit the entire player"));
			 AllAliases.Add(PlayerLogoutCausesPlayerExitSettingId, AllSettings[PlayerLogoutCausesPlayerExitSettingId]);
			
			AllSettings.Add(PlayerResetRunTimeDataSettingId, 
				new SettingDefinition(PlayerResetRunTimeDataSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.ResetRunTimeDataTimingValue","",null,null,false,"Should the SCP always persist runtime data when the exit type is suspend, or should this be left up to the sequencer?"));
			 AllAliases.Add(PlayerResetRunTimeDataSettingId, AllSettings[PlayerResetRunTimeDataSettingId]);
			
			AllSettings.Add(PlayerOfflineSynchModeSettingId, 
				new SettingDefinition(PlayerOfflineSynchModeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.RsopSynchModeType","",null,null,true,"Determines the way offline data is synchronized with the main LMS. This property is only applicable for use with the TorsaNor Offline Player (RSOP)"));
			 AllAliases.Add(PlayerOfflineSynchModeSettingId, AllSettings[PlayerOfflineSynchModeSettingId]);
			
			AllSettings.Add(PlayerValidateInteractionResponsesSettingId, 
				new SettingDefinition(PlayerValidateInteractionResponsesSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Determines whether the interaction responses are validated for expected SCORM format.  Use this setting when you want to include descriptive text in addition to the single number/character allowed by SCORM 1.2.  This affects both the user response and the correct response"));
			 AllAliases.Add(PlayerValidateInteractionResponsesSettingId, AllSettings[PlayerValidateInteractionResponsesSettingId]);
			
			AllSettings.Add(PlayerLookaheadSequencerModeSettingId, 
				new SettingDefinition(PlayerLookaheadSequencerModeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.LookaheadSequencerModeValue","",null,null,false,"Determines how the Lookahead Sequencer should function on the client side. The Lookahead Sequencer is used intelligently enable/disable activities and controls within the Scorm Content Player based on possible future paths."));
			 AllAliases.Add(PlayerLookaheadSequencerModeSettingId, AllSettings[PlayerLookaheadSequencerModeSettingId]);
			
			AllSettings.Add(PlayerScoreOverridesStatusSettingId, 
				new SettingDefinition(PlayerScoreOverridesStatusSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.AICC },"Enum.YesNoValue","","UNDEFINED",null,false,"Determines whether or not the status derived from a score should override the actual status."));
			 AllAliases.Add(PlayerScoreOverridesStatusSettingId, AllSettings[PlayerScoreOverridesStatusSettingId]);
			
			AllSettings.Add(PlayerAllowCompleteStatusChangeSettingId, 
				new SettingDefinition(PlayerAllowCompleteStatusChangeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.AICC },"Enum.YesNoValue","","UNDEFINED",null,false,"Determines whether or not the lesson status can be modified once it has been set to complete."));
			 AllAliases.Add(PlayerAllowCompleteStatusChangeSettingId, AllSettings[PlayerAllowCompleteStatusChangeSettingId]);
			
			AllSettings.Add(PlayerScaleRawScoreSettingId, 
				new SettingDefinition(PlayerScaleRawScoreSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"In SCORM 2004 content, if a SCO sets a raw score but not a scaled score, should the raw score count as the normative score for the SCO?"));
			 AllAliases.Add(PlayerScaleRawScoreSettingId, AllSettings[PlayerScaleRawScoreSettingId]);
			
			AllSettings.Add(PlayerRollupEmptySetToUnknownSettingId, 
				new SettingDefinition(PlayerRollupEmptySetToUnknownSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"In SCORM 2004, determines whether a set of child activities in an unknown state rollup to \"unknown\" or \"complete/satisfied\""));
			 AllAliases.Add(PlayerRollupEmptySetToUnknownSettingId, AllSettings[PlayerRollupEmptySetToUnknownSettingId]);
			
			AllSettings.Add(PlayerReturnToLmsActionSettingId, 
				new SettingDefinition(PlayerReturnToLmsActionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.ReturnToLmsActionValue","",null,null,false,"Defines what happens when a user click \"Return To LMS\""));
			 AllAliases.Add(PlayerReturnToLmsActionSettingId, AllSettings[PlayerReturnToLmsActionSettingId]);
			
			AllSettings.Add(PlayerUseQuickLookaheadSequencerSettingId, 
				new SettingDefinition(PlayerUseQuickLookaheadSequencerSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"In SCORM 2004 4th Edition and later, determines whether or not to use the Quick Lookahead Sequencer"));
			 AllAliases.Add(PlayerUseQuickLookaheadSequencerSettingId, AllSettings[PlayerUseQuickLookaheadSequencerSettingId]);
			
			AllSettings.Add(PlayerForceDisableRootChoiceSettingId, 
				new SettingDefinition(PlayerForceDisableRootChoiceSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Disables the Root menu item Choice option. This is to prevent new attempts being initiated on the course."));
			 AllAliases.Add(PlayerForceDisableRootChoiceSettingId, AllSettings[PlayerForceDisableRootChoiceSettingId]);
			
			AllSettings.Add(PlayerRollupRuntimeAtScoUnloadSettingId, 
				new SettingDefinition(PlayerRollupRuntimeAtScoUnloadSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Initiates rollup and transfer of runtime data at ScoUnload for all SCOs."));
			 AllAliases.Add(PlayerRollupRuntimeAtScoUnloadSettingId, AllSettings[PlayerRollupRuntimeAtScoUnloadSettingId]);
			
			AllSettings.Add(PlayerForceObjectiveCompletionSetByContentSettingId, 
				new SettingDefinition(PlayerForceObjectiveCompletionSetByContentSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Override the manifest settings for \"Objective Set By Content\" and \"Completion Set By Content\" with true values."));
			 AllAliases.Add(PlayerForceObjectiveCompletionSetByContentSettingId, AllSettings[PlayerForceObjectiveCompletionSetByContentSettingId]);
			
			AllSettings.Add(PlayerInvokeRollupAtSuspendAllSettingId, 
				new SettingDefinition(PlayerInvokeRollupAtSuspendAllSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Initiates rollup when SuspendAll is invoked."));
			 AllAliases.Add(PlayerInvokeRollupAtSuspendAllSettingId, AllSettings[PlayerInvokeRollupAtSuspendAllSettingId]);
			
			AllSettings.Add(PlayerCompletionStatOfFailedSuccessStatSettingId, 
				new SettingDefinition(PlayerCompletionStatOfFailedSuccessStatSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.AICC },"Enum.CompletionStatusValue","",null,null,false,"Specifies the Completion Status value to apply in the case of a Failed Success Status. Only applied if set to \"completed\" or \"incomplete\""));
			 AllAliases.Add(PlayerCompletionStatOfFailedSuccessStatSettingId, AllSettings[PlayerCompletionStatOfFailedSuccessStatSettingId]);
			
			AllSettings.Add(PlayerSatisfiedCausesCompletionSettingId, 
				new SettingDefinition(PlayerSatisfiedCausesCompletionSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Determines whether or not activity Satisfaction will set completion"));
			 AllAliases.Add(PlayerSatisfiedCausesCompletionSettingId, AllSettings[PlayerSatisfiedCausesCompletionSettingId]);
			
			AllSettings.Add(PlayerMakeStudentPrefsGlobalToCourseSettingId, 
				new SettingDefinition(PlayerMakeStudentPrefsGlobalToCourseSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"When a student makes a preference (audio volume, etc) the preference should be applied to all SCOs"));
			 AllAliases.Add(PlayerMakeStudentPrefsGlobalToCourseSettingId, AllSettings[PlayerMakeStudentPrefsGlobalToCourseSettingId]);
			
			AllSettings.Add(PlayerLaunchCompletedRegsAsNoCreditSettingId, 
				new SettingDefinition(PlayerLaunchCompletedRegsAsNoCreditSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.AICC },"Enum.YesNoValue","","UNDEFINED",null,false,"Determines whether an AICC or SCORM 1.2 registrations goes into \"no credit\" mode upon completion"));
			 AllAliases.Add(PlayerLaunchCompletedRegsAsNoCreditSettingId, AllSettings[PlayerLaunchCompletedRegsAsNoCreditSettingId]);
			
			AllSettings.Add(PlayerSuspendDataMaxLengthSettingId, 
				new SettingDefinition(PlayerSuspendDataMaxLengthSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"nonNegativeInt","",null,null,false,"Maximum suspend data length in bytes."));
			 AllAliases.Add(PlayerSuspendDataMaxLengthSettingId, AllSettings[PlayerSuspendDataMaxLengthSettingId]);
			
			AllSettings.Add(PlayerTimeLimitSettingId, 
				new SettingDefinition(PlayerTimeLimitSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"nonNegativeInt","",null,null,false,"Time limit of the course in minutes, 0 for unlimited (no time limit)"));
			 AllAliases.Add(PlayerTimeLimitSettingId, AllSettings[PlayerTimeLimitSettingId]);
			
			AllSettings.Add(PlayerIsCompletionTrackedSettingId, 
				new SettingDefinition(PlayerIsCompletionTrackedSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Does this course package actually report completion in a meaningful way?"));
			 AllAliases.Add(PlayerIsCompletionTrackedSettingId, AllSettings[PlayerIsCompletionTrackedSettingId]);
			
			AllSettings.Add(PlayerIsSatisfactionTrackedSettingId, 
				new SettingDefinition(PlayerIsSatisfactionTrackedSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Does this course package actually report satisfaction (pass/fail) in a meaningful way?"));
			 AllAliases.Add(PlayerIsSatisfactionTrackedSettingId, AllSettings[PlayerIsSatisfactionTrackedSettingId]);
			
			AllSettings.Add(PlayerIsScoreTrackedSettingId, 
				new SettingDefinition(PlayerIsScoreTrackedSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"Does this course package actually report its score in a meaningful way?"));
			 AllAliases.Add(PlayerIsScoreTrackedSettingId, AllSettings[PlayerIsScoreTrackedSettingId]);
			
			AllSettings.Add(PlayerIsIncompleteScoreMeaningfulSettingId, 
				new SettingDefinition(PlayerIsIncompleteScoreMeaningfulSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"If the course is incomplete, is the score still meaningful?"));
			 AllAliases.Add(PlayerIsIncompleteScoreMeaningfulSettingId, AllSettings[PlayerIsIncompleteScoreMeaningfulSettingId]);
			
			AllSettings.Add(PlayerIsIncompleteSatisfactionMeaningfulSettingId, 
				new SettingDefinition(PlayerIsIncompleteSatisfactionMeaningfulSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.YesNoValue","","UNDEFINED",null,false,"If the course is incomplete, is its satisfaction (pass/fail) still meaningful?"));
			 AllAliases.Add(PlayerIsIncompleteSatisfactionMeaningfulSettingId, AllSettings[PlayerIsIncompleteSatisfactionMeaningfulSettingId]);
			
			AllSettings.Add(PlayerInternetExplorerCompatibilityModeSettingId, 
				new SettingDefinition(PlayerInternetExplorerCompatibilityModeSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Application, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"Enum.InternetExplorerCompatibilityModeValue","",null,null,false,"The Internet Explorer Compatibility Mode to launch this content in. This determines which X-UA-Compatible meta tag should be used, if any, by the player's frameset pages in which content can be held within a child frame."));
			 AllAliases.Add(PlayerInternetExplorerCompatibilityModeSettingId, AllSettings[PlayerInternetExplorerCompatibilityModeSettingId]);
			
			AllSettings.Add(PromptOnPlayerCloseSettingId, 
				new SettingDefinition(PromptOnPlayerCloseSettingId, ConfigurationSettingsLevel.Registration, ConfigurationSettingPermission.Instance, new [] { LearningStandardValue.SCORM_11,LearningStandardValue.SCORM_12,LearningStandardValue.SCORM_2004_2ND_EDITION,LearningStandardValue.SCORM_2004_3RD_EDITION,LearningStandardValue.SCORM_2004_4TH_EDITION },"bool","","false",null,false,"Constant value used by the default integration implementation that represents the key used in the configuration repository to specify whether the SCORM Player should prompt the user for confirmation before unloading due to the browser window being closed"));
			 AllAliases.Add(PromptOnPlayerCloseSettingId, AllSettings[PromptOnPlayerCloseSettingId]);
			
		}


		public virtual bool PlayerDebugControlAudit
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugControlAuditSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugControlAudit value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugControlAuditSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugControlAuditSettingId, jsonValue);
				writeableStore.Put(PlayerDebugControlAuditSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugControlDetailed
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugControlDetailedSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugControlDetailed value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugControlDetailedSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugControlDetailedSettingId, jsonValue);
				writeableStore.Put(PlayerDebugControlDetailedSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugRteAudit
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugRteAuditSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugRteAudit value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugRteAuditSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugRteAuditSettingId, jsonValue);
				writeableStore.Put(PlayerDebugRteAuditSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugRteDetailed
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugRteDetailedSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugRteDetailed value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugRteDetailedSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugRteDetailedSettingId, jsonValue);
				writeableStore.Put(PlayerDebugRteDetailedSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugSequencingAudit
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugSequencingAuditSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugSequencingAudit value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugSequencingAuditSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugSequencingAuditSettingId, jsonValue);
				writeableStore.Put(PlayerDebugSequencingAuditSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugSequencingDetailed
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugSequencingDetailedSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugSequencingDetailed value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugSequencingDetailedSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugSequencingDetailedSettingId, jsonValue);
				writeableStore.Put(PlayerDebugSequencingDetailedSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugSequencingSimple
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugSequencingSimpleSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugSequencingSimple value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugSequencingSimpleSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugSequencingSimpleSettingId, jsonValue);
				writeableStore.Put(PlayerDebugSequencingSimpleSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugLookAheadAudit
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugLookAheadAuditSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugLookAheadAudit value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugLookAheadAuditSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugLookAheadAuditSettingId, jsonValue);
				writeableStore.Put(PlayerDebugLookAheadAuditSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugLookAheadDetailed
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugLookAheadDetailedSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugLookAheadDetailed value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugLookAheadDetailedSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugLookAheadDetailedSettingId, jsonValue);
				writeableStore.Put(PlayerDebugLookAheadDetailedSettingId, jsonValue);
			}
		}
		public virtual bool PlayerDebugIncludeTimestamps
		{
			get
			{
				string v = InternalGetSettingById(PlayerDebugIncludeTimestampsSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse PlayerDebugIncludeTimestamps value: " + v, ex);
					throw new ConfigurationSettingException(PlayerDebugIncludeTimestampsSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(PlayerDebugIncludeTimestampsSettingId, jsonValue);
				writeableStore.Put(PlayerDebugIncludeTimestampsSettingId, jsonValue);
			}
		}
		public virtual bool EnableClientDebugger
		{
			get
			{
				string v = InternalGetSettingById(EnableClientDebuggerSettingId, true);
				try
				{
					return bool.Parse(v);
				}
				catch ( Exception ex )
				{
					Logger.Error("Could not parse EnableClientDebugger value: " + v, ex);
					throw new ConfigurationSettingException(EnableClientDebuggerSettingId, v, "The value is not valid", ex);
				}
			}
			set
			{
				string jsonValue = SerializeObject(value);
				
				ValidateSetting(EnableClientDebuggerSettingId, jsonValue);
				writeableStore.Put(EnableClientDebuggerSettingId, jsonValue);
			}
		}
		
	}
}
