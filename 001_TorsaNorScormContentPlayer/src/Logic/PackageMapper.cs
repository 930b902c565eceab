/*
 * Turns database rows into the in-memory SCORM package model: the package header, its property
 * set, learning objects and their parent/child links, sequencing data, sequencing and rollup rules
 * with their conditions, objectives and objective maps, shared data maps, SSP buckets and
 * metadata. Each MapTo... method turns rows into a flat array of unlinked model objects, one per
 * row, in row order. ApplyLearningObjectHierarchy then links parents to children, and
 * MapPackageObjectGraphs joins the flat arrays onto each learning object and onto the package. The
 * joins match on scorm object IDs plus rule or objective IDs. The learning objects must already be
 * held in ScormPackageData before the hierarchy and graph steps run, since both look objects up
 * there. The encodeUnicode flag, fixed at construction, decides whether selected text columns pass
 * through CommonFunctions.DecodeFromLatinCharSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;

using Package = TorsaNor.ScormContentPlayer.Logic.Package;
using TimeLimitAction = TorsaNor.ScormContentPlayer.Logic.TimeLimitAction;
using Timing = TorsaNor.ScormContentPlayer.Logic.Timing;
using RequiredFor = TorsaNor.ScormContentPlayer.Logic.RequiredFor;
using DbRow = TorsaNor.ScormContentPlayer.DataHelp.DbRow;
using RollupCondition = TorsaNor.ScormContentPlayer.Logic.RollupCondition;
using ScormType = TorsaNor.ScormContentPlayer.Logic.ScormType;

namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// This class handles the mapping of database records to Package model objects.  It does not manage ScormPackage
	/// records.  That is handled via the ContentPackageDataManager class (and friends).  This class is straight
	/// data conversion only.
	/// 
	/// IMPORTANT! Once the package is mapped, make sure to call the ValidationAndCallibration method on the
	/// ApplicationPackage model class.
	/// </summary>
	public class PackageMapper
	{
		/// <summary>
		/// When true, MapToScormObject and MapToScormMetadata pass selected text columns through
		/// CommonFunctions.DecodeFromLatinCharSet before storing them; when false the stored
		/// strings are used unchanged.
		/// </summary>
		private bool encodeUnicode;

		/// <summary>
		/// Leaves encodeUnicode at its default of false, so no text column is decoded.
		/// </summary>
		public PackageMapper() { }
		public PackageMapper(bool isEncodeUnicode)
		{
			encodeUnicode = isEncodeUnicode;
		}

		/// <summary>
		/// Builds only the package header from one row; learning objects and metadata are attached
		/// later by MapPackageObjectGraphs, which receives this object back through
		/// data.ScormPackage and casts it to Package.
		/// </summary>
		public Package MapToPackage(DbRow packageRow, ExternalConfiguration externalConfig)
		{
			Package package = new Package();

			package.Id = packageRow.GetString("scorm_package_id");
			package.ObjectivesGlobalToSystem = packageRow.GetBoolean("objectives_global_to_system");
			package.SharedDataGlobalToSystem = packageRow.GetBoolean("shared_data_global_to_system");
			package.LearningStandard = new LearningStandard(packageRow.GetInt("learning_standard_id"));
			package.ConnectorId = packageRow.IsNull("content_connector_id") ? null : packageRow.GetUuidString("content_connector_id");
			package.ConnectorContentId = packageRow.GetNullableString("connector_content_id");
			// A NULL web_path skips the assignment, leaving WebPath as Package's constructor set
			// it; otherwise the path is normalized against externalConfig before it is stored.
			if (!packageRow.IsNull("web_path"))
			{
				package.WebPath = CommonFunctions.NormalizeWebPath(packageRow.GetString("web_path"), externalConfig);
			}
		
			return package;
		}

		// Used to take advantage of the database consolidation in populating package properties
		public static PackageProperties MapToPackageProperties(DbRow row, PackageProperties props)
		{
			// Fills the caller's props in place and returns the same instance, so the caller may
			// keep using either reference. The method is static and ignores encodeUnicode. Each
			// column is wrapped in its typed value class; the plain GetBoolean and GetInt reads
			// are used where a value is always expected, and GetNullable reads only for the
			// columns below that permit NULL.
			props.ShowFinishButton = new YesNo(row.GetBoolean("show_finish_button"));
			props.ShowCloseItem = new YesNo(row.GetBoolean("show_close_item"));
			props.ShowCourseStructure = new YesNo(row.GetBoolean("show_course_structure"));
			props.ShowProgressBar = new YesNo(row.GetBoolean("show_progress_bar"));
			props.UseMeasureProgressBar = new YesNo(row.GetBoolean("use_measure_progress_bar"));
			props.ShowHelp = new YesNo(row.GetBoolean("show_help"));
			props.ShowNavBar = new YesNo(row.GetBoolean("show_nav_bar"));
			props.ShowTitleBar = new YesNo(row.GetBoolean("show_titlebar"));
			props.EnableFlowNav = new YesNo(row.GetBoolean("enable_flow_nav"));
			props.EnableChoiceNav = new YesNo(row.GetBoolean("enable_choice_nav"));
			// Pixel and count settings are wrapped in PositiveInteger; any range handling is up to
			// that type, not this mapper.
			props.CourseStructureWidth = new PositiveInteger(row.GetInt("course_structure_width"));
			props.CourseStructureStartsOpen = new YesNo(row.GetBoolean("course_structure_starts_open"));
			props.ScoLaunchType = new LaunchType(row.GetInt("sco_launch_type"));
			props.PlayerLaunchType = new LaunchType(row.GetInt("player_launch_type"));
			props.PreventRightClick = new YesNo(row.GetBoolean("prevent_right_click"));
			props.PreventWindowResize = new YesNo(row.GetBoolean("prevent_window_resize"));
			props.IsAvailableOffline = new YesNo(row.GetBoolean("is_available_offline"));
			props.RequiredWidth = new PositiveInteger(row.GetInt("required_width"));
			props.RequiredHeight = new PositiveInteger(row.GetInt("required_height"));
			props.RequiredFullScreen = new YesNo(row.GetBoolean("required_fullscreen"));
			props.DesiredWidth = new PositiveInteger(row.GetInt("desired_width"));
			props.DesiredHeight = new PositiveInteger(row.GetInt("desired_height"));
			props.DesiredFullScreen = new YesNo(row.GetBoolean("desired_fullscreen"));
			// Sixteen exit actions, from two SCO positions (intermediate, final) times satisfied
			// or not satisfied times four exit kinds (logout, normal, suspend, timeout), each read
			// from its own column.
			props.IntermediateScoSatisfiedLogoutExitAction = new ExitAction(row.GetInt("int_sat_logout_action"));
			props.IntermediateScoSatisfiedNormalExitAction = new ExitAction(row.GetInt("int_sat_normal_action"));
			props.IntermediateScoSatisfiedSuspendExitAction = new ExitAction(row.GetInt("int_sat_suspend_action"));
			props.IntermediateScoSatisfiedTimeoutExitAction = new ExitAction(row.GetInt("int_sat_timeout_action"));
			props.IntermediateScoNotSatisfiedLogoutExitAction = new ExitAction(row.GetInt("int_not_sat_logout_action"));
			props.IntermediateScoNotSatisfiedNormalExitAction = new ExitAction(row.GetInt("int_not_sat_normal_action"));
			props.IntermediateScoNotSatisfiedSuspendExitAction = new ExitAction(row.GetInt("int_not_sat_suspend_action"));
			props.IntermediateScoNotSatisfiedTimeoutExitAction = new ExitAction(row.GetInt("int_not_sat_timeout_action"));
			props.FinalScoCourseSatisfiedLogoutExitAction = new ExitAction(row.GetInt("final_sat_logout_action"));
			props.FinalScoCourseSatisfiedNormalExitAction = new ExitAction(row.GetInt("final_sat_normal_action"));
			props.FinalScoCourseSatisfiedSuspendExitAction = new ExitAction(row.GetInt("final_sat_suspend_action"));
			props.FinalScoCourseSatisfiedTimeoutExitAction = new ExitAction(row.GetInt("final_sat_timeout_action"));
			props.FinalScoCourseNotSatisfiedLogoutExitAction = new ExitAction(row.GetInt("final_not_sat_logout_action"));
			props.FinalScoCourseNotSatisfiedNormalExitAction = new ExitAction(row.GetInt("final_not_sat_normal_action"));
			props.FinalScoCourseNotSatisfiedSuspendExitAction = new ExitAction(row.GetInt("final_not_sat_suspend_action"));
			props.FinalScoCourseNotSatisfiedTimeoutExitAction = new ExitAction(row.GetInt("final_not_sat_timeout_action"));
			props.StatusDisplayPreference = new StatusDisplay(row.GetInt("status_display"));
			// Each rollup method combines a mode with a nullable companion column, the number of
			// scoring objects for score rollup and the completion threshold for status rollup;
			// NULL in the companion column is passed through as null.
			props.ScoreRollupMode = new ScoreRollupMethod(row.GetInt("score_rollup_mode"), row.GetNullableInt("number_of_scoring_objects"));
			props.StatusRollupMode = new StatusRollupMethod(row.GetInt("status_rollup_mode"), row.GetNullableDouble("threshold_score_for_completion"));
			props.ApplyRollupStatusToSuccess = new YesNo(row.GetBoolean("apply_status_to_success"));
			props.FirstScoIsPretest = new YesNo(row.GetBoolean("first_sco_is_pretest"));
			props.WrapScoWindowWithApi = new YesNo(row.GetBoolean("wrap_sco_window_with_api"));
			props.FinishCausesImmediateCommit = new YesNo(row.GetBoolean("finish_causes_immediate_commit"));
			// A NULL compatibility mode column falls back to EMULATE_IE8 instead of being read as
			// an integer.
			if (!row.IsNull("ie_compatibility_mode")) {
				props.InternetExplorerCompatibilityMode = new InternetExplorerCompatibilityMode(row.GetInt("ie_compatibility_mode"));
			} else {
				props.InternetExplorerCompatibilityMode = new InternetExplorerCompatibilityMode(InternetExplorerCompatibilityModeValue.EMULATE_IE8);
			}

			// The ten debug flags are gathered into a separate DebugToCapture object, which is
			// assigned to props only after all of them are set.
			DebugToCapture debugToCapture = new DebugToCapture();
			debugToCapture.ControlAudit = row.GetBoolean("debug_control_audit");
			debugToCapture.ControlDetailed = row.GetBoolean("debug_control_detailed");
			debugToCapture.RteAudit = row.GetBoolean("debug_rte_audit");
			debugToCapture.RteDetailed = row.GetBoolean("debug_rte_detailed");
			debugToCapture.SequencingAudit = row.GetBoolean("debug_sequencing_audit");
			debugToCapture.SequencingDetailed = row.GetBoolean("debug_sequencing_detailed");
			debugToCapture.SequencingSimple = row.GetBoolean("debug_sequencing_simple");
			debugToCapture.LookAheadAudit = row.GetBoolean("debug_lookahead_audit");
			debugToCapture.LookAheadDetailed = row.GetBoolean("debug_lookahead_detailed");
			debugToCapture.IncludeTimestamps = row.GetBoolean("debug_include_timestamps");
			props.DebugInfoToCapture = debugToCapture;

			props.CaptureHistory = new YesNo(row.GetBoolean("capture_history"));
			props.CaptureHistoryDetailed = new YesNo(row.GetBoolean("capture_history_detailed"));
			props.CommMaxFailedSubmissions = new PositiveInteger(row.GetInt("comm_max_failed_submissions"));
			props.CommCommitFrequency = new PositiveInteger(row.GetInt("comm_commit_frequency"));
			props.InvalidMenuItemAction = new InvalidMenuItemAction(row.GetInt("invalid_menu_item_action"));
			props.AlwaysFlowToFirstSco = new YesNo(row.GetBoolean("always_flow_to_first_sco"));
			props.LogoutCausesPlayerExit = new YesNo(row.GetBoolean("logout_causes_player_exit"));
			props.ResetRunTimeData = new ResetRunTimeDataTiming(row.GetInt("reset_rt_timing"));
			props.OfflineSynchMode = new RsopSynchMode(row.GetInt("offline_synch_mode"));
			props.ValidateInteractionResponses = new YesNo(row.GetBoolean("validate_interaction_responses"));
			props.LookaheadSequencerMode = new LookaheadSequencerMode(row.GetInt("lookahead_sequencer_mode"));
			props.ScoreOverridesStatus = new YesNo(row.GetBoolean("score_overrides_status"));
			props.AllowCompleteStatusChange = new YesNo(row.GetBoolean("allow_complete_status_change"));
			props.ScaleRawScore = new YesNo(row.GetBoolean("scale_raw_score"));
			props.RollupEmptySetToUnknown = new YesNo(row.GetBoolean("rollup_empty_set_to_unknown"));
			props.ReturnToLmsAction = new ReturnToLmsAction(row.GetInt("return_to_lms_action"));
			props.UseQuickLookaheadSequencer = new YesNo(row.GetBoolean("use_quick_lookahead_seq"));
			props.ForceDisableRootChoice = new YesNo(row.GetBoolean("force_disable_root_choice"));
			props.RollupRuntimeAtScoUnload = new YesNo(row.GetBoolean("rollup_runtime_at_sco_unload"));
			props.ForceObjectiveCompletionSetByContent = new YesNo(row.GetBoolean("force_obj_compl_set_by_content"));
			props.InvokeRollupAtSuspendAll = new YesNo(row.GetBoolean("invoke_rollup_at_suspendall"));
			props.CompletionStatOfFailedSuccessStat = new CompletionStatus(row.GetInt("compl_stat_of_failed_suc_stat"));
			props.SatisfiedCausesCompletion = new YesNo(row.GetBoolean("satisfied_causes_completion"));
			props.MakeStudentPrefsGlobalToCourse = new YesNo(row.GetBoolean("student_prefs_global_to_course"));
			props.LaunchCompletedRegsAsNoCredit = new YesNo(row.GetBoolean("launch_compl_regs_as_no_credit"));
			// These five tracking columns may be NULL; each nullable value is handed to YesNo
			// together with true as its second argument.
			props.IsCompletionTracked = new YesNo(row.GetNullableBoolean("is_completion_tracked"), true);
			props.IsSatisfactionTracked = new YesNo(row.GetNullableBoolean("is_satisfaction_tracked"), true);
			props.IsScoreTracked = new YesNo(row.GetNullableBoolean("is_score_tracked"), true);
			props.IsIncompleteScoreMeaningful = new YesNo(row.GetNullableBoolean("is_incomplete_score_meaningful"), true);
			props.IsIncompleteSatisfactionMeaningful = new YesNo(row.GetNullableBoolean("is_incomplete_satis_meaningful"), true);
			props.SuspendDataMaxLength = new PositiveInteger(row.GetInt("suspend_data_max_length"));
			props.TimeLimit = new PositiveInteger(row.GetInt("time_limit"));

			// The same instance that was passed in, now with every property listed above
			// overwritten.
			return props;
		}

		/// <summary>
		/// The returned package should be cast as a ScormContentPlayer.Logic.Package object.
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public Package MapPackageObjectGraphs(ScormPackageData data)
		{
			// The explicit cast throws InvalidCastException if ScormPackage is not a Package. The
			// package's top-level LearningObjects come from FindRootScormObjects, which depends on
			// ApplyLearningObjectHierarchy having already linked children, or every object would
			// come back as a root.
			Package package = (Package)data.ScormPackage;

			package.LearningObjects = FindRootScormObjects(data.ScormObject);

			// Each pass joins the flat arrays in data onto one learning object; every collection
			// is scanned in full for every object, so the cost grows with objects times rows.
			foreach (LearningObject scormObject in data.ScormObject)
			{
				// Add in the sequencing data
				foreach (SequencingData seqData in data.ScormObjectSeqData)
				{
					// The first sequencing row with the object's database ID is attached and the
					// search stops. The joins below read scormObject.SequencingData.ScormObjectId,
					// so they depend on this step having found a row for the object.
					if (seqData.ScormObjectId == scormObject.DatabaseIdentifier)
					{
						scormObject.SequencingData = seqData;
						break;
					}
				}

				// Add in the sequencing rules
				foreach (SequencingRule seqRule in data.ScormObjectSeqRule)
				{
					// Rules are routed by RuleType into pre-condition, post-condition or exit
					// lists; a rule of any other type is added to none of them, though its
					// conditions are still merged into it below.
					if (scormObject.SequencingData.ScormObjectId == seqRule.ScormObjectId)
					{
						// Merge it in
						if (seqRule.RuleType.Value == SequencingRuleContextValue.PRE)
						{
							scormObject.SequencingData.AddPreConditionSequencingRule(seqRule);
						}
						else if (seqRule.RuleType.Value == SequencingRuleContextValue.POST)
						{
							scormObject.SequencingData.AddPostConditionSequencingRule(seqRule);
						}
						else if (seqRule.RuleType.Value == SequencingRuleContextValue.EXIT)
						{
							scormObject.SequencingData.AddExitSequencingRule(seqRule);
						}

						//Merge in the conditions
						foreach (SequencingRuleCondition seqCond in data.ScormObjectSeqRuleCond)
						{
							// Conditions are matched on both object ID and rule ID, so a
							// seq_rule_id that repeats under another object does not attach to
							// this rule.
							if (scormObject.SequencingData.ScormObjectId == seqCond.ScormObjectId
								&& seqCond.SequencingRuleId == seqRule.SequencingRuleId)
							{
								seqRule.AddCondition(seqCond);
							}
						}
					}
				}


				// Add in the Sequencing Objectives
				foreach (SequencingObjective seqObj in data.ScormObjectSeqObjective)
				{
					if (seqObj.ScormObjectId == scormObject.SequencingData.ScormObjectId)
					{
						// A primary objective replaces PrimaryObjective, so if several rows are
						// flagged primary the last one read wins; the rest go into the ordinary
						// objective list.
						if (seqObj.IsPrimary)
						{
							scormObject.SequencingData.PrimaryObjective = seqObj;
						}
						else
						{
							scormObject.SequencingData.AddObjective(seqObj);
						}

						// Merge in the maps
						foreach (SequencingObjectiveMap seqObjMap in data.ScormObjectSeqObjectiveMap)
						{
							// Maps attach to the objective itself, whether it became the primary
							// objective or an ordinary one, matched on object ID plus objective
							// ID.
							if (seqObjMap.ScormObjectId == scormObject.SequencingData.ScormObjectId
								&& seqObjMap.SequencingObjectiveId == seqObj.SequencingObjectiveId)
							{
								seqObj.AddMap(seqObjMap);
							}
						}
					}
				}

				// Add in the rollup rules and conditions
				foreach (SequencingRollupRule seqRollupRule in data.ScormObjectSeqRollupRule)
				{
					if (seqRollupRule.ScormObjectId == scormObject.SequencingData.ScormObjectId)
					{
						// The rollup rule is added first and its conditions merged after, so it
						// appears in the sequencing data even when no condition rows match.
						scormObject.SequencingData.AddRollupRule(seqRollupRule);

						// Merge in the conditions
						foreach (SequencingRollupRuleCondition seqRollupRuleCond in data.ScormObjectSeqRollupRuleCond)
						{
							if (seqRollupRuleCond.ScormObjectId == scormObject.SequencingData.ScormObjectId
								&& seqRollupRuleCond.RollupRuleId == seqRollupRule.RollupRuleId)
							{
								seqRollupRule.AddCondition(seqRollupRuleCond);
							}
						}
					}
				}

				// Buckets are matched against SequencingData.ScormObjectId; the step at the top of
				// the loop only attaches sequencing data whose ID equals DatabaseIdentifier, so
				// this matches the same object as the shared data check below.
				foreach (SSPBucketDefinition sSPBucket in data.ScormObjectSSPBucket)
				{
					if (sSPBucket.ScormObjectId == scormObject.SequencingData.ScormObjectId)
					{
						scormObject.AddSSPBucket(sSPBucket);
					}
				}

				foreach (SharedDataMap sdMap in data.ScormObjectSharedDataMap)
				{
					// Shared data maps are matched directly against DatabaseIdentifier, so they do
					// not depend on the object's sequencing data.
					if (sdMap.ScormObjectId == scormObject.DatabaseIdentifier)
					{
						scormObject.AddSharedDataMap(sdMap);
					}
				}
			}

			// Add the metadata
			foreach (MetaDataInstance metadata in data.ScormMetadata)
			{
				// Only metadata for this package is used. A null object ID sends it to the
				// package, a null file href sends it to the learning object, and otherwise it goes
				// to the object's file with the same href.
				if (metadata.ScormPackageId == package.Id)
				{
					if (metadata.ScormObjectId == null)
					{
						// Add it to the package
						package.MetaData.AddMetadataInstance(metadata);
					}
					else if (metadata.ScormFileHref == null)
					{
						//Add to learning object
						LearningObject scormObject = data.GetLearningObjectByScormObjectId(metadata.ScormObjectId);
						// The object returned for the metadata's ScormObjectId is used directly,
						// so that object must be present in data.
						scormObject.MetaData.AddMetadataInstance(metadata);
					}
					else
					{
						//Add to file
						LearningObject scormObject = data.GetLearningObjectByScormObjectId(metadata.ScormObjectId);
						// Files are compared by exact href; when no file matches, the metadata
						// instance is attached nowhere.
						foreach (ScormFile file in scormObject.Files)
						{
							if (file.Href == metadata.ScormFileHref)
							{
								file.MetaData.AddMetadataInstance(metadata);
								// Only the first file with a matching href receives the metadata.
								break;
							}
						}
					}
				}
			}

			// The same Package instance that came in as data.ScormPackage, now carrying roots,
			// sequencing and metadata.
			return package;
		}

		public PackagePropertiesPreset MapToPackagePropertiesPreset(DbRow row, ExternalConfiguration externalConfig)
		{
			// The preset is built straight from four string columns and the configuration; the
			// property XML is passed on as read, and this mapper does not parse it.
			PackagePropertiesPreset pProps = new PackagePropertiesPreset(
					row.GetString("preset_id"),
					row.GetString("title"),
					row.GetString("created_by"),
					row.GetString("property_xml"), 
					externalConfig
				);

			return pProps;
		}

		/// <summary>
		/// A root is any object that does not appear in any other object's Children. For example,
		/// with objects A, B and C where A has child B and B has child C, the child set is {B, C}
		/// and the result is [A]. More than one root is returned if several objects have no parent.
		/// Identity is compared by DatabaseIdentifier, not by reference.
		/// </summary>
		private LearningObject[] FindRootScormObjects(LearningObject[] learningObjects)
		{
			// This method makes the assumption that there will only be root object

			// Create a arrayList of all object references
			ArrayList nonRootObjects = new ArrayList();

			foreach (LearningObject parentObject in learningObjects)
			{

				foreach (LearningObject childObject in parentObject.Children)
				{
					nonRootObjects.Add(childObject.DatabaseIdentifier);
				}
			}

			ArrayList rootObjects = new ArrayList();

			// Loop for each object and move it over to the rootObjects collection
			// if it isn't in the child objects collection
			// (This is seriously sloppy n^2 but it works. should be changed to a tree search?)
			foreach (LearningObject tempObject in learningObjects)
			{
				// ArrayList.Contains is a linear scan, so each lookup walks the whole child-ID
				// list.
				if (!nonRootObjects.Contains(tempObject.DatabaseIdentifier))
				{
					rootObjects.Add(tempObject);
				}
			}

			// ToArray with the element type builds a LearningObject[], so the as cast yields a
			// typed array, empty when the input is empty.
			return rootObjects.ToArray(typeof(LearningObject)) as LearningObject[];
		}

		/// <summary>
		/// Turns a row into a new ScormObject.  Be sure you understand that the object returned
		/// is NOT linked into the package directly in any way, so you will have to take care of the
		/// linking up yourself.
		/// </summary>
		/// <param name="rows"></param>
		/// <returns></returns>
		public LearningObject[] MapToScormObject(DbRow[] rows, ExternalConfiguration externalConfig)
		{
			// Creates one LearningObject per row, in row order, with no parent, child or package
			// links; ApplyLearningObjectHierarchy and MapPackageObjectGraphs add those later.
			ArrayList alScormObjects = new ArrayList();

			foreach(DbRow row in rows)
			{
				LearningObject scormObject = new LearningObject();

				scormObject.DatabaseIdentifier = row.GetString("scorm_object_id");
				scormObject.Type = new ScormType(row.GetInt("scorm_object_type_id"));
				// Title is read as a required string and decoded only when encodeUnicode is set.
				string unicodeSafeTitle = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetString("title")) : row.GetString("title") ;
				scormObject.Title = unicodeSafeTitle;
				// A NULL href becomes "" before decoding, so the path normalization below always
				// receives a string.
				string unicodeSafeHref =  encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("href", "")) : row.GetNullableString("href", "") ;
				// Normalization runs after decoding, so it sees the decoded href.
				scormObject.Href = CommonFunctions.NormalizeWebPath(unicodeSafeHref, externalConfig);
				scormObject.Parameters = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("parameters", "")) : row.GetNullableString("parameters", "");
				scormObject.DataFromLms = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("data_from_lms", "")) : row.GetNullableString("data_from_lms", "");
				// Mastery score and completion threshold stay null when their columns are NULL,
				// while completion progress weight is read as a required double.
				scormObject.MasteryScore = row.GetNullableDouble("mastery_score");
				scormObject.MaxTimeAllowed = new ScormTimeSpan(row.GetNullableLong("max_time_allowed"));
				// The nullable enum value goes straight into TimeLimitAction, so a NULL column
				// reaches that constructor as null.
				scormObject.TimeLimitAction = new TimeLimitAction(row.GetNullableEnumInt("time_limit_action"));
				scormObject.Prerequisites = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("prerequisites", "")) : row.GetNullableString("prerequisites", ""); 
				scormObject.Visible = row.GetBoolean("visible");
				scormObject.CompletedByMeasure = row.GetBoolean("completed_by_measure");
				scormObject.CompletionThreshold = row.GetNullableDouble("completion_threshold");
				scormObject.CompletionProgressWeight = row.GetDouble("completion_progress_weight");
				scormObject.PersistState = row.GetBoolean("persist_state");
				// Item and resource identifiers default to "" and, unlike the text columns around
				// them, are never decoded even when encodeUnicode is set.
				scormObject.ItemIdentifier = row.GetNullableString("item_identifier", "");
				scormObject.ResourceIdentifier = row.GetNullableString("resource_identifier", "");
				scormObject.ExternalIdentifier = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("external_identifier", "")) : row.GetNullableString("external_identifier", "");  
				// Marks the object as having come from a database row rather than from any other
				// source.
				scormObject.wasLoadedFromDatabase = true;
				alScormObjects.Add(scormObject);
			}

			return alScormObjects.ToArray(typeof(LearningObject)) as LearningObject[];
		}

		/// <summary>
		/// Builds parent/child links between learning objects already stored in sd. Rows are keyed
		/// by the ordinal zero-padded to eight digits followed by the parent ID, so children are
		/// added in ascending ordinal order. For example, ordinals 2 and 10 give "00000002..." and
		/// "00000010...", which sort correctly where "2" and "10" would not. Two rows with the same
		/// ordinal and parent make SortedDictionary.Add throw ArgumentException.
		/// </summary>
		public void ApplyLearningObjectHierarchy(ScormPackageData sd, DbRow[] rows)
		{
			// Get a sorted order for the children
			SortedDictionary<string, DbRow> sortKeyToRowMap = new SortedDictionary<string, DbRow>();
			foreach (DbRow row in rows)
			{
				sortKeyToRowMap.Add(row.GetInt("ordinal").ToString("D8") + row.GetString("parent_scorm_object_id"), row);
			}

			foreach (DbRow row in sortKeyToRowMap.Values)
			{
				string parentId = row.GetString("parent_scorm_object_id");
				string childId = row.GetString("child_scorm_object_id");

				//Get the corresponding scorm objects from the data object
				LearningObject parentObject = sd.GetLearningObjectByScormObjectId(parentId);
				// Both the parent and the child are taken from sd by ID and used directly, so both
				// must have been mapped and stored there before this method runs.
				LearningObject childObject = sd.GetLearningObjectByScormObjectId(childId);

				// Set the objects to be children of one another
				parentObject.AddChild(childObject);

			}
		}

		/// <summary>
		/// Maps one SequencingData per row in row order; MapPackageObjectGraphs later attaches each
		/// to the learning object whose DatabaseIdentifier equals its ScormObjectId.
		/// </summary>
		public SequencingData[] MapToScormObjectSeqData(DbRow[] rows)
		{
			ArrayList alSequencingData = new ArrayList();

			foreach (DbRow row in rows)
			{
				SequencingData seqData = new SequencingData();
				seqData.ScormObjectId = row.GetString("scorm_object_id");
				seqData.HidePrevious = row.GetBoolean("hide_previous");
				seqData.HideContinue = row.GetBoolean("hide_continue");
				seqData.HideExit = row.GetBoolean("hide_exit");
				seqData.HideAbandon = row.GetBoolean("hide_abandon");
				seqData.ControlChoice = row.GetBoolean("control_choice");
				seqData.ControlChoiceExit = row.GetBoolean("control_choice_exit");
				seqData.ControlFlow = row.GetBoolean("control_flow");
				seqData.ControlForwardOnly = row.GetBoolean("control_forward_only");
				seqData.UseCurrentAttemptObjectiveInformation = row.GetBoolean("use_current_attempt_obj_info");
				seqData.UseCurrentAttemptProgressInformation = row.GetBoolean("use_current_attempt_prog_info");
				seqData.ConstrainChoice = row.GetBoolean("constrain_choice");
				seqData.PreventActivation = row.GetBoolean("prevent_activation");
				seqData.LimitConditionAttemptControl = row.GetBoolean("limit_cond_attempt_control");
				// The attempt limit is wrapped in PositiveInteger, while the duration limit below
				// stays a string that defaults to "" when NULL.
				seqData.LimitConditionAttemptLimit = new PositiveInteger(row.GetInt("limit_cond_attempt_limit"));
				seqData.LimitConditionAttemptAbsoluteDurationControl = row.GetBoolean("limit_cond_attempt_dur_control");
				seqData.LimitConditionAttemptAbsoluteDurationLimit = row.GetNullableString("limit_cond_attempt_dur_limit", "");
				seqData.RollupObjectiveSatisfied = row.GetBoolean("rollup_objective_satisfied");
				seqData.RollupObjectiveMeasureWeight = row.GetDouble("rollup_obj_measure_weight");
				seqData.RollupProgressCompletion = row.GetBoolean("rollup_progress_completion");
				seqData.MeasureSatisfactionIfActive = row.GetBoolean("measure_satisfaction_if_active");
				// The four RequiredFor values are built from integer columns and are never NULL
				// here.
				seqData.RequiredForSatisfied = new RequiredFor(row.GetInt("required_for_satisfied"));
				seqData.RequiredForNotSatisfied = new RequiredFor(row.GetInt("required_for_not_satisfied"));
				seqData.RequiredForCompleted = new RequiredFor(row.GetInt("required_for_completed"));
				seqData.RequiredForIncomplete = new RequiredFor(row.GetInt("required_for_incomplete"));
				seqData.SelectionTiming = new Timing(row.GetInt("selection_timing"));
				seqData.SelectionCountStatus = row.GetBoolean("selection_count_status");
				seqData.SelectionCount = new PositiveInteger(row.GetInt("selection_count"));
				seqData.RandomizationTiming = new Timing(row.GetInt("randomization_timing"));
				seqData.RandomizeChildren = row.GetBoolean("randomize_children");
				seqData.Tracked = row.GetBoolean("tracked");
				seqData.CompletionSetByContent = row.GetBoolean("completion_set_by_content");
				seqData.ObjectiveSetByContent = row.GetBoolean("objective_set_by_content");
				seqData.HideSuspendAll = row.GetBoolean("hide_suspend_all");
				seqData.HideAbandonAll = row.GetBoolean("hide_abandon_all");
				seqData.HideExitAll = row.GetBoolean("hide_exit_all");

				alSequencingData.Add(seqData);
			}

			return alSequencingData.ToArray(typeof(SequencingData)) as SequencingData[];
		}
		
		/// <summary>
		/// Maps flat rule rows; RuleType later decides in MapPackageObjectGraphs whether a rule
		/// lands in the pre-condition, post-condition or exit list.
		/// </summary>
		public SequencingRule[] MapToScormObjectSeqRule(DbRow[] rows)
		{
			ArrayList alSequencingRules = new ArrayList();


			foreach (DbRow row in rows)
			{
				SequencingRule seqRule = new SequencingRule();
				seqRule.ScormObjectId = row.GetString("scorm_object_id");
				// Together with ScormObjectId, this ID is the key used to join condition rows onto
				// the rule.
				seqRule.SequencingRuleId = row.GetInt("seq_rule_id");
				seqRule.ConditionCombination = new ConditionCombination(row.GetInt("condition_combination"));
				seqRule.Action = new SequencingAction(row.GetInt("action"));
				seqRule.RuleType = new SequencingRuleContext(row.GetInt("rule_type"));

				alSequencingRules.Add(seqRule);
			}

			return alSequencingRules.ToArray(typeof(SequencingRule)) as SequencingRule[];
		}

		/// <summary>
		/// Maps flat condition rows that carry both the object ID and the rule ID, so
		/// MapPackageObjectGraphs can attach each to exactly one rule.
		/// </summary>
		public SequencingRuleCondition[] MapToScormObjectSeqRuleCond(DbRow[] rows)
		{
			ArrayList alSeqRuleConds = new ArrayList();

			foreach (DbRow row in rows)
			{
				SequencingRuleCondition seqRuleCond = new SequencingRuleCondition();
				seqRuleCond.ScormObjectId = row.GetString("scorm_object_id");
				seqRuleCond.SequencingRuleId = row.GetInt("seq_rule_id");
				seqRuleCond.SequencingRuleCondId = row.GetInt("seq_rule_condition_id");
				seqRuleCond.Condition = new SequencingCondition(row.GetInt("rule_condition"));
				// A NULL referenced objective becomes "", while the measure threshold is read as a
				// required double.
				seqRuleCond.ReferencedObjective = row.GetNullableString("referenced_objective", "");
				seqRuleCond.MeasureThreshold = row.GetDouble("measure_threshold");
				seqRuleCond.RuleOperator = new RuleOperator(row.GetInt("condition_operator"));

				alSeqRuleConds.Add(seqRuleCond);
			}

			return alSeqRuleConds.ToArray(typeof(SequencingRuleCondition)) as SequencingRuleCondition[];
		}

		/// <summary>
		/// Maps flat objective rows; IsPrimary later decides whether a row becomes the primary
		/// objective or an ordinary one.
		/// </summary>
		public SequencingObjective[] MapToScormObjectSeqObjective(DbRow[] rows)
		{
			ArrayList alSeqObjectives = new ArrayList();

			foreach (DbRow row in rows)
			{
				SequencingObjective seqObjective = new SequencingObjective();
				seqObjective.ScormObjectId = row.GetString("scorm_object_id");
				// This ID, together with ScormObjectId, is what objective map rows are matched
				// against.
				seqObjective.SequencingObjectiveId = row.GetInt("scorm_object_seq_objective_id");
				seqObjective.ID = row.GetNullableString("objective_identifier", "");
				seqObjective.SatisfiedByMeasure = row.GetBoolean("satisfied_by_measure");
				seqObjective.MinNormalizedMeasure = row.GetDouble("min_normalized_measure");
				seqObjective.IsPrimary = row.GetBoolean("primary_objective");

				alSeqObjectives.Add(seqObjective);
			}

			return alSeqObjectives.ToArray(typeof(SequencingObjective)) as SequencingObjective[];
		}

		/// <summary>
		/// Maps flat objective map rows, each naming its owning object and objective so
		/// MapPackageObjectGraphs can attach it.
		/// </summary>
		public SequencingObjectiveMap[] MapToScormObjectSeqObjectiveMap(DbRow[] rows)
		{
			ArrayList alSeqObjectiveMaps = new ArrayList();

			foreach (DbRow row in rows)
			{
				SequencingObjectiveMap seqObjMap = new SequencingObjectiveMap();
				seqObjMap.ScormObjectId = row.GetString("scorm_object_id");
				seqObjMap.SequencingObjectiveId = row.GetInt("scorm_object_seq_objective_id");
				seqObjMap.SequencingObjectiveMapId = row.GetInt("scorm_object_seq_obj_map_id");
				// The target objective ID is read as a required string.
				seqObjMap.TargetObjectiveId = row.GetString("target_objective_id");
				seqObjMap.ReadSatisfiedStatus = row.GetBoolean("read_satisfied_status");
				seqObjMap.ReadNormalizedMeasure = row.GetBoolean("read_normalized_measure");
				seqObjMap.WriteSatisfiedStatus = row.GetBoolean("write_satisfied_status");
				seqObjMap.WriteNormalizedMeasure = row.GetBoolean("write_normalized_measure");
				seqObjMap.ReadRawScore = row.GetBoolean("read_score_raw");
				seqObjMap.ReadMinScore = row.GetBoolean("read_score_min");
				seqObjMap.ReadMaxScore = row.GetBoolean("read_score_max");
				seqObjMap.ReadCompletionStatus = row.GetBoolean("read_completion_status");
				seqObjMap.ReadProgressMeasure = row.GetBoolean("read_progress_measure");
				seqObjMap.WriteRawScore = row.GetBoolean("write_score_raw");
				seqObjMap.WriteMinScore = row.GetBoolean("write_score_min");
				seqObjMap.WriteMaxScore = row.GetBoolean("write_score_max");
				seqObjMap.WriteCompletionStatus = row.GetBoolean("write_completion_status");
				seqObjMap.WriteProgressMeasure = row.GetBoolean("write_progress_measure");


				alSeqObjectiveMaps.Add(seqObjMap);
			}

			return alSeqObjectiveMaps.ToArray(typeof(SequencingObjectiveMap)) as SequencingObjectiveMap[];
		}

		/// <summary>
		/// Maps flat shared data map rows, which MapPackageObjectGraphs later attaches by the
		/// learning object's DatabaseIdentifier.
		/// </summary>
		public SharedDataMap[] MapToScormObjectSharedDataMap(DbRow[] rows)
		{
			ArrayList alSharedDataMaps = new ArrayList();

			foreach (DbRow row in rows)
			{
				SharedDataMap sdMap = new SharedDataMap();
				sdMap.ScormObjectId = row.GetString("scorm_object_id");
				sdMap.SharedDataMapId = row.GetInt("scorm_obj_shared_data_map_id");
				sdMap.TargetId = row.GetString("target_shared_data_id");
				sdMap.ReadSharedData = row.GetBoolean("read_shared_data");
				// The write_shared_data column is stored in WriterSharedData.
				sdMap.WriterSharedData = row.GetBoolean("write_shared_data");

				alSharedDataMaps.Add(sdMap);
			}

			return alSharedDataMaps.ToArray(typeof(SharedDataMap)) as SharedDataMap[];
		}

		/// <summary>
		/// Maps flat rollup rule rows; conditions are attached to them later by object ID plus
		/// RollupRuleId.
		/// </summary>
		public SequencingRollupRule[] MapToScormObjectSeqRollupRule(DbRow[] rows)
		{
			ArrayList alSeqRollupRules = new ArrayList();

			foreach (DbRow row in rows)
			{
				SequencingRollupRule seqRollupRule = new SequencingRollupRule();
				seqRollupRule.ScormObjectId = row.GetString("scorm_object_id");
				// Together with ScormObjectId, this ID is the key used to join rollup condition
				// rows onto the rule.
				seqRollupRule.RollupRuleId = row.GetInt("rollup_rule_id");
				seqRollupRule.ConditionCombination = new ConditionCombination(row.GetInt("condition_combination"));
				seqRollupRule.ChildActivitySet = new ChildActivitySet(row.GetInt("child_activity_set"));
				seqRollupRule.MinimumCount = new PositiveInteger(row.GetInt("minimum_count"));
				seqRollupRule.MinimumPercent = row.GetDouble("minimum_percent");
				seqRollupRule.Action = new RollupAction(row.GetInt("action"));

				alSeqRollupRules.Add(seqRollupRule);
			}

			return alSeqRollupRules.ToArray(typeof(SequencingRollupRule)) as SequencingRollupRule[];
		}

		/// <summary>
		/// Maps flat rollup condition rows carrying both the object ID and the rollup rule ID used
		/// for the join.
		/// </summary>
		public SequencingRollupRuleCondition[] MapToScormObjectSeqRollupRuleCond(DbRow[] rows)
		{
			ArrayList alSeqRollupConds = new ArrayList();

			foreach (DbRow row in rows)
			{
				SequencingRollupRuleCondition seqRollupRuleCond = new SequencingRollupRuleCondition();
				seqRollupRuleCond.ScormObjectId = row.GetString("scorm_object_id");
				seqRollupRuleCond.RollupRuleId = row.GetInt("rollup_rule_id");
				seqRollupRuleCond.RollupRuleCondId = row.GetInt("rollup_rule_condition_id");
				seqRollupRuleCond.RuleOperator = new RuleOperator(row.GetInt("condition_operator"));
				seqRollupRuleCond.Condition = new RollupCondition(row.GetInt("rule_condition"));

				alSeqRollupConds.Add(seqRollupRuleCond);
			}

			return alSeqRollupConds.ToArray(typeof(SequencingRollupRuleCondition)) as SequencingRollupRuleCondition[];
		}

		/// <summary>
		/// Each row is read in one of two forms: if metadata_xml is present, the whole instance is
		/// parsed from that XML; otherwise it is assembled from individual columns, any of which
		/// may be NULL.
		/// </summary>
		public MetaDataInstance[] MapToScormMetadata(DbRow[] rows)
		{
			ArrayList alMetadata = new ArrayList();

			foreach (DbRow row in rows)
			{
				MetaDataInstance metadata = new MetaDataInstance();

				metadata.ScormPackageId = row.GetString("scorm_package_id");
				// A null object ID marks package-level metadata when MapPackageObjectGraphs places
				// it.
				metadata.ScormObjectId = row.GetNullableString("scorm_object_id");
				metadata.MetadataIndex = row.GetInt("metadata_index");

				if (!row.IsNull("metadata_xml"))
				{
					//This means we can just parse the Xml

					//First apply the null-character workaround
					string xml = encodeUnicode 
						? CommonFunctions.DecodeFromLatinCharSet(row.GetString("metadata_xml"))
						: row.GetString("metadata_xml");

					// The string is loaded through XmlSafety.LoadUntrustedXmlFromString, and the
					// root element is handed to MetaDataInstance.Parse.
					XmlDocument doc = Util.XmlSafety.LoadUntrustedXmlFromString(xml);
					metadata.Parse(doc.DocumentElement);
				}
				else // These fields are all deprecated
				{
					// Each column below is applied only when it is not NULL; otherwise the
					// matching field is left as the instance was constructed.
					if (!row.IsNull("identifier"))
					{
						// The identifier becomes the Entry of a single new catalog entry.
						metadata.CatalogEntries = new CatalogEntry[] { new CatalogEntry() };
						metadata.CatalogEntries[0].Entry = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetString("identifier")) : row.GetString("identifier");
					}

					if (!row.IsNull("title"))
					{
						metadata.Title = new LangString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetString("title")) : row.GetString("title"));
					}

					if (!row.IsNull("description"))
					{
						metadata.DescriptionOfLearningObject = new LangString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetString("description")) : row.GetString("description"));
					}

					if (!row.IsNull("keywords"))
					{
						// Keywords are split on commas without trimming, so "a, b" gives "a" and "
						// b", and an empty string gives one empty keyword.
						string[] keywords = (encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetString("keywords")) : row.GetString("keywords")).Split(new char[] { ',' });
						metadata.Keywords = new LangString[keywords.Length];
						for (int i = 0; i < keywords.Length; i++)
						{
							metadata.Keywords[i] = new LangString(keywords[i]);
						}
					}

					if (!row.IsNull("language_code"))
					{
						// The language code is stored as a one-element array and is not decoded
						// even when encodeUnicode is set.
						metadata.Languages = new string[] { row.GetString("language_code") };
					}

					if (!row.IsNull("version"))
					{
						metadata.VersionNumber = new LangString(encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetString("version")) : row.GetString("version"));
					}

					if (!row.IsNull("duration"))
					{
						// Duration and typical learning time are parsed by ScormTimeSpan from
						// their stored strings, without decoding.
						metadata.Duration = new ScormTimeSpan(row.GetString("duration"));
					}

					if (!row.IsNull("typical_learning_time"))
					{
						metadata.TypicalLearningTime = new ScormTimeSpan(row.GetString("typical_learning_time"));
					}

					// ScormFileHref is set only in this column-based branch; together with
					// ScormObjectId it decides whether MapPackageObjectGraphs attaches the
					// metadata to the package, an object or a file.
					metadata.ScormFileHref = encodeUnicode ? CommonFunctions.DecodeFromLatinCharSet(row.GetNullableString("file_href")) : row.GetNullableString("file_href");
				}

				alMetadata.Add(metadata);
			}

			return alMetadata.ToArray(typeof(MetaDataInstance)) as MetaDataInstance[];
		}

		/// <summary>
		/// Maps flat SSP bucket rows, which MapPackageObjectGraphs later attaches by the object's
		/// sequencing data ID.
		/// </summary>
		public SSPBucketDefinition[] MapToScormObjectSSPBucket(DbRow[] rows)
		{
			ArrayList alSSPBuckets = new ArrayList();

			foreach (DbRow row in rows)
			{
				SSPBucketDefinition sSPBucket = new SSPBucketDefinition();
				sSPBucket.ScormObjectId = row.GetString("scorm_object_id");
				sSPBucket.Identifier = row.GetString("bucket_identifier");
				// Bucket type may be NULL, while the identifier is read as a required string.
				sSPBucket.BucketType = row.GetNullableString("bucket_type");
				sSPBucket.Persistence = new SSPPersistence(row.GetInt("persistence"));
				// Minimum and requested sizes are read as 64-bit values and stored without any
				// check between them.
				sSPBucket.SizeMin = row.GetLong("size_min");
				sSPBucket.SizeRequested = row.GetLong("size_requested");
				sSPBucket.Reducible = row.GetBoolean("reducible");

				alSSPBuckets.Add(sSPBucket);
			}

			return alSSPBuckets.ToArray(typeof(SSPBucketDefinition)) as SSPBucketDefinition[];
		}
	}
}
