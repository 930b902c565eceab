/*
 * Holds the full set of player, rollup and tracking settings for one course package and moves them
 * between configuration settings, manifest XML, database rows, a flat key/value store, and script
 * or XML text. A settings object seeds every field first, and MapFromXmlElement then overrides
 * only the values a manifest supplies; a bad value becomes a parser warning and the earlier value
 * stays. LoadFromScope reads package-level rows through a per-request cache, or builds standard
 * defaults for other scopes. BuildPropertiesKeyValueStore flattens the result into Player-prefixed
 * keys, and ToJavaScriptObject, ToXml and ToXmlElement write the same fields out in fixed orders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;

// ReSharper disable DoNotCallOverridableMethodsInConstructor

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Marked Serializable, so every field below, including the value-type wrappers and the backing
    /// field of IsFromRegistration, is part of the serialized state. Each setting is held as a
    /// small type such as YesNo, PositiveInteger or ExitAction that is built from text. The parser
    /// catches ManifestFormatException from those constructors so that a rejected value does not
    /// stop the rest of the manifest from being read.
    /// </summary>
    [Serializable]
    public class PackageProperties : ScormContentPlayerObject
    {
        /// <summary>
        /// Namespace given to every element that ToXml creates; the same value is written literally
        /// in ToXml's root header string, so a change here has to be made in both places.
        /// ToXmlElement creates its elements with no namespace.
        /// </summary>
        private const string PACKAGE_PROPERTIES_URI = @"http://www.vendor.example/xsd/ScormEnginePackageProperties";

        /// <summary>
        /// Yes/no switches for the player's on-screen controls. Each one is read from a same-named
        /// child of the manifest's controls element, written back under controls by ToXml and
        /// ToXmlElement, and emitted by BuildPropertiesKeyValueStore under a Player-prefixed key
        /// such as PlayerShowFinishButton.
        /// </summary>
        private YesNo showFinishButton;
        private YesNo showCloseItem;
        private YesNo showHelp;
        private YesNo showProgressBar;
        private YesNo useMeasureProgressBar;
        private YesNo showCourseStructure;
        private YesNo courseStructureStartsOpen;
        private YesNo showNavBar;
        private YesNo showTitleBar;
        private YesNo enableFlowNav;
        private YesNo enableChoiceNav;
        /// <summary>
        /// Desired window size of the player stage. MapFromXmlElement parses these with short.Parse
        /// before wrapping them, so a manifest value above 32767 is refused with a range warning
        /// and the configured size stays in place.
        /// </summary>
        private PositiveInteger desiredWidth;
        private PositiveInteger desiredHeight;
        private YesNo desiredFullScreen;
        /// <summary>
        /// Required window size and full-screen flag. The two initialisers disagree:
        /// InitializePackageProperties always sets 0, 0 and NO, while InitializeFromSettings takes
        /// all three from the settings object, so which constructor runs decides where these come
        /// from.
        /// </summary>
        private PositiveInteger requiredWidth;
        private PositiveInteger requiredHeight;
        private YesNo requiredFullScreen;
        /// <summary>
        /// Width of the course-structure panel, read from appearance/courseStructureWidth, directly
        /// under the appearance element and not inside displayStage.
        /// </summary>
        private PositiveInteger courseStructureWidth;
        /// <summary>
        /// Launch mode for SCOs and for the player window, read from behavior/launch/sco and
        /// behavior/launch/player. On the defaults path the player mode is forced to a new window
        /// for the TinCan standard.
        /// </summary>
        private LaunchType scoLaunchType;
        private LaunchType playerLaunchType;
        /// <summary>
        /// Sixteen exit actions, one for each combination of SCO position (intermediate or final),
        /// satisfaction (satisfied or not) and exit kind (normal, suspend, timeout or logout). The
        /// manifest nests them as exitActions, then intermediateSco or finalSco, then satisfied or
        /// notSatisfied, then the kind, and both XML writers rebuild that same nesting.
        /// </summary>
        private ExitAction intermediateScoSatisfiedNormalExitAction;
        private ExitAction intermediateScoSatisfiedSuspendExitAction;
        private ExitAction intermediateScoSatisfiedTimeoutExitAction;
        private ExitAction intermediateScoSatisfiedLogoutExitAction;
        private ExitAction intermediateScoNotSatisfiedNormalExitAction;
        private ExitAction intermediateScoNotSatisfiedSuspendExitAction;
        private ExitAction intermediateScoNotSatisfiedTimeoutExitAction;
        private ExitAction intermediateScoNotSatisfiedLogoutExitAction;
        private ExitAction finalScoCourseSatisfiedNormalExitAction;
        private ExitAction finalScoCourseSatisfiedSuspendExitAction;
        private ExitAction finalScoCourseSatisfiedTimeoutExitAction;
        private ExitAction finalScoCourseSatisfiedLogoutExitAction;
        private ExitAction finalScoCourseNotSatisfiedNormalExitAction;
        private ExitAction finalScoCourseNotSatisfiedSuspendExitAction;
        private ExitAction finalScoCourseNotSatisfiedTimeoutExitAction;
        private ExitAction finalScoCourseNotSatisfiedLogoutExitAction;
        /// <summary>
        /// Read from and written to an element named disableRightClick, not preventRightClick, and
        /// exported to the store as PlayerPreventRightClick.
        /// </summary>
        private YesNo preventRightClick;
        private YesNo preventWindowResize;
        /// <summary>
        /// Read from controls/statusDisplay although it sits beside the behaviour settings in the
        /// store and script output.
        /// </summary>
        private StatusDisplay statusDisplayPreference;
        /// <summary>
        /// The score mode carries a scoring-object count and the status mode carries a threshold
        /// score. Each is only meaningful for some modes; the other modes are given int.MinValue or
        /// double.MinValue by the parser.
        /// </summary>
        private ScoreRollupMethod scoreRollupMode;
        private StatusRollupMethod statusRollupMode;
        /// <summary>
        /// Rollup and commit behaviour flags read as direct children of the manifest's behavior
        /// element.
        /// </summary>
        private YesNo applyRollupStatusToSuccess;
        private YesNo firstScoIsPretest;
        private YesNo wrapScoWindowWithApi;
        private YesNo finishCausesImmediateCommit;
        /// <summary>
        /// Holds ten separate debug capture flags. Its members are set one at a time by both
        /// initialisers and the parser; the field itself is replaced only through the
        /// DebugInfoToCapture setter.
        /// </summary>
        private DebugToCapture debugInfoToCapture;
        /// <summary>
        /// History capture switches, read from behavior/history.
        /// </summary>
        private YesNo captureHistory;
        private YesNo captureHistoryDetailed;
        /// <summary>
        /// Communication limits, read from behavior/communications; unlike the window sizes these
        /// are parsed with int.Parse.
        /// </summary>
        private PositiveInteger commMaxFailedSubmissions;
        private PositiveInteger commCommitFrequency;
        /// <summary>
        /// Remaining behaviour settings; several are read from elements whose names differ from the
        /// field, as noted on their properties.
        /// </summary>
        private InvalidMenuItemAction invalidMenuItemAction;
        private YesNo alwaysFlowToFirstSco;
        private YesNo logoutCausesPlayerExit;
        /// <summary>
        /// Read from and written to the element resetRtTiming, exported as PlayerResetRunTimeData.
        /// </summary>
        private ResetRunTimeDataTiming resetRunTimeData;
        /// <summary>
        /// Read from and written to the element validateInteractionTypes, exported as
        /// PlayerValidateInteractionResponses.
        /// </summary>
        private YesNo validateInteractionResponses;
        private LookaheadSequencerMode lookaheadSequencerMode;
        private YesNo scoreOverridesStatus;
        private YesNo allowCompleteStatusChange;
        private YesNo scaleRawScore;
        private YesNo rollupEmptySetToUnknown;
        private ReturnToLmsAction returnToLmsAction;
        private YesNo useQuickLookaheadSequencer;
        private YesNo forceDisableRootChoice;
        private YesNo rollupRuntimeAtScoUnload;
        private YesNo forceObjectiveCompletionSetByContent;
        private YesNo invokeRollupAtSuspendAll;
        private CompletionStatus completionStatOfFailedSuccessStat;
        private YesNo satisfiedCausesCompletion;
        private YesNo makeStudentPrefsGlobalToCourse;
        private YesNo launchCompletedRegsAsNoCredit;
        /// <summary>
        /// Tracking heuristics, read from the manifest's heuristics element and written back under
        /// heuristics by both XML writers.
        /// </summary>
        private YesNo isCompletionTracked;
        private YesNo isSatisfactionTracked;
        private YesNo isScoreTracked;
        private YesNo isIncompleteScoreMeaningful;
        private YesNo isIncompleteSatisfactionMeaningful;
        /// <summary>
        /// Integer limits read with int.Parse from behavior/suspendDataMaxLength and
        /// behavior/timeLimit.
        /// </summary>
        private PositiveInteger suspendDataMaxLength;
        private PositiveInteger timeLimit;
        /// <summary>
        /// Exposed through the InternetExplorerCompatibilityMode property and read from
        /// behavior/ieCompatibilityMode.
        /// </summary>
        private InternetExplorerCompatibilityMode ieCompatibilityMode;

        /// <summary>
        /// Read from behavior/isAvailableOffline and written under behavior by both XML writers.
        /// </summary>
        private YesNo isAvailableOffline;

        /// <summary>
        /// Read from rsop/offlineSynchMode. ToXmlElement writes an rsop section for it; ToXml
        /// writes no rsop section.
        /// </summary>
        private RsopSynchMode offlineSynchMode;

        /// <summary>
        /// This constructor is only public for serialization purposes
        /// </summary>
        [Obsolete("This constructor is only public for serialization purposes")]
        public PackageProperties()
        {
        }

        /// <summary>
        /// Builds the configured defaults for a learning standard when there is no manifest. The
        /// standard's value, the single-SCO flag and the external configuration form a
        /// LearningStandardConfigurationScope, ConfigurationManager resolves it to package
        /// settings, and the settings constructor copies every field in, leaving IsFromRegistration
        /// false.
        /// </summary>
        public PackageProperties( LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig )
            : this(
                ConfigurationManager.GetPackageSettings(
                    new LearningStandardConfigurationScope( learningStandard.Value, singleSco, externalConfig )
                    )
                )
        {
        }

        /// <summary>
        /// Generates a PackageProperties object from an imsmanifest xml element
        /// </summary>
        /// <param name="elPackageProperties">The imsmanifest element containing the package properties</param>
        /// <param name="learningStandard">Used to determine defaults</param>
        /// <param name="singleSco">Used to determine defaults</param>
        public PackageProperties( XmlElement elPackageProperties, LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig )
        {
            // Order matters here: every field is first filled from the configured settings for
            // this standard, so MapFromXmlElement only needs to override what the manifest
            // actually contains. A setting that is missing from the manifest, or present with a
            // value that fails to parse, keeps the configured value.
            InitializeFromSettings(
                ConfigurationManager.GetPackageSettings(
                    new LearningStandardConfigurationScope( learningStandard.Value, singleSco, externalConfig )
                    )
                );

            // Parse for any overridden values
            MapFromXmlElement( elPackageProperties );
        }

        /// <summary>
        /// Shorthand for the two-argument constructor with fromRegistration set to false.
        /// </summary>
        public PackageProperties( IPackageSettings settings )
            : this( settings, false )
        {
        }

        /// <summary>
        /// Copies every field from an already resolved settings object; no manifest is read on this
        /// path.
        /// </summary>
        public PackageProperties( IPackageSettings settings, bool fromRegistration )
        {
            // The flag is assigned after the fields are filled. Nothing in this class reads it
            // apart from the property, so it only tags the object for callers.
            InitializeFromSettings( settings );
            IsFromRegistration = fromRegistration;
        }

        /// <summary>
        /// Left out of XmlSerializer output, so an object rebuilt through XML serialization starts
        /// with this flag false regardless of how the original was created.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsFromRegistration { get; private set; }

        /// <summary>
        /// Resolves the properties for a configuration scope. Package-level scopes read one
        /// database row per package, with the result cached for the current request, and return
        /// null when there is not exactly one row. Any other scope gets the learning-standard
        /// defaults from Integration.Implementation, which is not cached. The returned object is
        /// never put through MapFromXmlElement.
        /// </summary>
        private static PackageProperties LoadFromScope( TenantConfigurationScope scope, LearningStandard learningStandard, bool singleSco )
        {
            // Created with the parameterless constructor, so every field is unset until the row
            // mapping or InitializePackageProperties fills it.
            var pp = new PackageProperties();

            // The same test as IsPackageLevelScope: only scopes that carry a package identifier
            // are looked up in the database.
            if (scope is IHasPackageScope)
            {
                var pkgScope = (IHasPackageScope) scope;
                var pkgId = pkgScope.PackageScope.ScormPackageId;
                
                // The cache key contains only the package id, so within one request all lookups
                // for the same package share one entry.
                var cachekey = "PackageProps_Cache_ScormPackage=" + pkgId;
                // The cache belongs to the current request; a later request runs the query again.
                var cache = Caching.RequestCache.GetCache();

                // Results are stored wrapped in a one-element array, so an entry for a package
                // that had no row is still non-null here and hands back its null element without
                // querying again.
                var cachedVal = (PackageProperties[]) cache[cachekey];
                if (cachedVal != null)
                {
                    return cachedVal[0];
                }

                // The {0} placeholder is replaced with the factory's schema prefix by
                // String.Format, while the tenant and package ids travel as named parameters
                // rather than being pasted into the text.
                var sql = @"
                    SELECT * FROM {0}ScormPackageProperties
                    WHERE scorm_package_id = @scorm_package_id
                      AND engine_tenant_id = @engine_tenant_id";

                // The data helper comes from the scope's external configuration, so the query runs
                // against whatever database that configuration points to.
                var factory = scope.ExternalConfig.DataHelperFactory;
                ArrayList parameters = new ArrayList();
                // Parameter names must match the @engine_tenant_id and @scorm_package_id markers
                // in the SQL above.
                parameters.Add(new EngineSPParam("@engine_tenant_id", scope.TenantId));
                parameters.Add(new EngineSPParam("@scorm_package_id", pkgId));

                var datahelp = factory.CreateDataHelper();
                DbRow[] results = datahelp.ExecuteSQLReturnDbRows(String.Format(sql, factory.SchemaPrefix), parameters);

                // Only a single matching row is accepted; zero rows, or more than one row for the
                // same tenant and package, both produce null.
                if (results.Length == 1)
                {
                    // PackageMapper copies the row's columns onto the empty object.
                    PackageMapper.MapToPackageProperties( results[0], pp );
                }
                else
                {
                    // Callers treat null as "no stored properties"; BuildPropertiesKeyValueStore
                    // returns an empty store in that case.
                    pp = null;
                }

                // The result is cached even when it is null, so a missing row is also remembered
                // for the rest of the request.
                cache[cachekey] = new PackageProperties[] {pp};
            }
            else
            {
                // Scopes without a package fall back to the per-standard defaults, with singleSco
                // and the scope's external configuration deciding which defaults apply.
                pp.InitializePackageProperties(learningStandard, singleSco, scope.ExternalConfig);
            }

            return pp;
        }

        /// <summary>
        /// True for scopes that carry a package identifier; BuildPropertiesKeyValueStore uses it to
        /// label the store Course rather than LearningStandard.
        /// </summary>
        private static bool IsPackageLevelScope(TenantConfigurationScope scope)
        {
            return scope is IHasPackageScope;
        }

        /// <summary>
        /// Flattens the properties for a scope into string key/value pairs. LoadFromScope supplies
        /// the object; each setting is turned into text under a key spelled like the
        /// IRegistrationSettings member that InitializeFromSettings reads, such as
        /// PlayerShowFinishButton, so the store can feed the settings path. When no properties
        /// exist the store is returned with no entries.
        /// </summary>
        public static SimpleKeyValueStore BuildPropertiesKeyValueStore(TenantConfigurationScope configScope, LearningStandard learningStandard, bool singleSco)
        {
            // The label names the level the values were read at: Course for package scopes,
            // LearningStandard otherwise.
            var propScope = IsPackageLevelScope( configScope ) ? "Course" : "LearningStandard";
            // Keys compare ordinally and ignore case, so a lookup of playershowfinishbutton finds
            // PlayerShowFinishButton.
            IDictionary<string,string> defaults = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // The store is built around the dictionary before any entry is added; the entries
            // below are written into that same dictionary object.
            var store = new SimpleKeyValueStore(defaults, propScope);

            // May return a cached object or null; nothing here changes the returned instance.
            var pp = LoadFromScope(configScope, learningStandard, singleSco);
            if (pp == null)
            {
                // No row for the package leaves the dictionary empty rather than filling it with
                // defaults.
                return store;
            }

            // Yes/no settings are written from their Value member, so the text is that value's
            // ToString rather than the wrapper's own ToString used by the XML writers.
            defaults["PlayerShowFinishButton"] = pp.ShowFinishButton.Value.ToString();
            defaults["PlayerShowCloseItem"] = pp.ShowCloseItem.Value.ToString();
            defaults["PlayerShowHelp"] = pp.ShowHelp.Value.ToString();
            defaults["PlayerShowProgressBar"] = pp.ShowProgressBar.Value.ToString();
            defaults["PlayerUseMeasureProgressBar"] = pp.UseMeasureProgressBar.Value.ToString();
            defaults["PlayerShowCourseStructure"] = pp.ShowCourseStructure.Value.ToString();
            defaults["PlayerCourseStructureStartsOpen"] = pp.CourseStructureStartsOpen.Value.ToString();
            defaults["PlayerShowNavBar"] = pp.ShowNavBar.Value.ToString();
            defaults["PlayerShowTitleBar"] = pp.ShowTitleBar.Value.ToString();
            defaults["PlayerEnableFlowNav"] = pp.EnableFlowNav.Value.ToString();
            defaults["PlayerEnableChoiceNav"] = pp.EnableChoiceNav.Value.ToString();
            // Sizes are written from the PositiveInteger's Value, giving plain digits such as 800.
            defaults["PlayerDesiredWidth"] = pp.DesiredWidth.Value.ToString();
            defaults["PlayerDesiredHeight"] = pp.DesiredHeight.Value.ToString();
            defaults["PlayerDesiredFullScreen"] = pp.DesiredFullScreen.Value.ToString();
            defaults["PlayerRequiredWidth"] = pp.RequiredWidth.Value.ToString();
            defaults["PlayerRequiredHeight"] = pp.RequiredHeight.Value.ToString();
            defaults["PlayerRequiredFullScreen"] = pp.RequiredFullScreen.Value.ToString();
            defaults["PlayerCourseStructureWidth"] = pp.CourseStructureWidth.Value.ToString();
            // Launch types are written from their Value member under PlayerScoLaunchType and
            // PlayerLaunchType; note the player key has no extra Player before Launch.
            defaults["PlayerScoLaunchType"] = pp.ScoLaunchType.Value.ToString();
            defaults["PlayerLaunchType"] = pp.PlayerLaunchType.Value.ToString();
            // The sixteen exit actions follow the same Player plus property-name pattern, with the
            // Course part of the property name kept for the final-SCO entries.
            defaults["PlayerIntermediateScoSatisfiedNormalExitAction"] = pp.IntermediateScoSatisfiedNormalExitAction.Value.ToString();
            defaults["PlayerIntermediateScoSatisfiedSuspendExitAction"] = pp.IntermediateScoSatisfiedSuspendExitAction.Value.ToString();
            defaults["PlayerIntermediateScoSatisfiedTimeoutExitAction"] = pp.IntermediateScoSatisfiedTimeoutExitAction.Value.ToString();
            defaults["PlayerIntermediateScoSatisfiedLogoutExitAction"] = pp.IntermediateScoSatisfiedLogoutExitAction.Value.ToString();
            defaults["PlayerIntermediateScoNotSatisfiedNormalExitAction"] = pp.IntermediateScoNotSatisfiedNormalExitAction.Value.ToString();
            defaults["PlayerIntermediateScoNotSatisfiedSuspendExitAction"] = pp.IntermediateScoNotSatisfiedSuspendExitAction.Value.ToString();
            defaults["PlayerIntermediateScoNotSatisfiedTimeoutExitAction"] = pp.IntermediateScoNotSatisfiedTimeoutExitAction.Value.ToString();
            defaults["PlayerIntermediateScoNotSatisfiedLogoutExitAction"] = pp.IntermediateScoNotSatisfiedLogoutExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseSatisfiedNormalExitAction"] = pp.FinalScoCourseSatisfiedNormalExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseSatisfiedSuspendExitAction"] = pp.FinalScoCourseSatisfiedSuspendExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseSatisfiedTimeoutExitAction"] = pp.FinalScoCourseSatisfiedTimeoutExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseSatisfiedLogoutExitAction"] = pp.FinalScoCourseSatisfiedLogoutExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseNotSatisfiedNormalExitAction"] = pp.FinalScoCourseNotSatisfiedNormalExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseNotSatisfiedSuspendExitAction"] = pp.FinalScoCourseNotSatisfiedSuspendExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseNotSatisfiedTimeoutExitAction"] = pp.FinalScoCourseNotSatisfiedTimeoutExitAction.Value.ToString();
            defaults["PlayerFinalScoCourseNotSatisfiedLogoutExitAction"] = pp.FinalScoCourseNotSatisfiedLogoutExitAction.Value.ToString();
            // The right-click setting is exported as PlayerPreventRightClick even though its
            // manifest element is disableRightClick.
            defaults["PlayerPreventRightClick"] = pp.PreventRightClick.Value.ToString();
            defaults["PlayerPreventWindowResize"] = pp.PreventWindowResize.Value.ToString();
            // Offline availability sits here between the window and rollup settings; key order
            // does not matter in the dictionary.
            defaults["PlayerIsAvailableOffline"] = pp.IsAvailableOffline.Value.ToString();
            // Status display is exported from its Value, alongside the behaviour flags.
            defaults["PlayerStatusDisplayPreference"] = pp.StatusDisplayPreference.Value.ToString();
            defaults["PlayerApplyRollupStatusToSuccess"] = pp.ApplyRollupStatusToSuccess.Value.ToString();
            defaults["PlayerFirstScoIsPretest"] = pp.FirstScoIsPretest.Value.ToString();
            defaults["PlayerWrapScoWindowWithApi"] = pp.WrapScoWindowWithApi.Value.ToString();
            defaults["PlayerFinishCausesImmediateCommit"] = pp.FinishCausesImmediateCommit.Value.ToString();
            // Debug flags are plain booleans, so bool.ToString gives True or False here, for
            // example PlayerDebugControlAudit = False.
            defaults["PlayerDebugControlAudit"] = pp.DebugInfoToCapture.ControlAudit.ToString();
            defaults["PlayerDebugControlDetailed"] = pp.DebugInfoToCapture.ControlDetailed.ToString();
            defaults["PlayerDebugRteAudit"] = pp.DebugInfoToCapture.RteAudit.ToString();
            defaults["PlayerDebugRteDetailed"] = pp.DebugInfoToCapture.RteDetailed.ToString();
            defaults["PlayerDebugSequencingAudit"] = pp.DebugInfoToCapture.SequencingAudit.ToString();
            defaults["PlayerDebugSequencingDetailed"] = pp.DebugInfoToCapture.SequencingDetailed.ToString();
            defaults["PlayerDebugSequencingSimple"] = pp.DebugInfoToCapture.SequencingSimple.ToString();
            defaults["PlayerDebugLookAheadAudit"] = pp.DebugInfoToCapture.LookAheadAudit.ToString();
            defaults["PlayerDebugLookAheadDetailed"] = pp.DebugInfoToCapture.LookAheadDetailed.ToString();
            defaults["PlayerDebugIncludeTimestamps"] = pp.DebugInfoToCapture.IncludeTimestamps.ToString();
            // History and communication settings follow; the two communication values are
            // PositiveInteger and come out as digits.
            defaults["PlayerCaptureHistory"] = pp.CaptureHistory.Value.ToString();
            defaults["PlayerCaptureHistoryDetailed"] = pp.CaptureHistoryDetailed.Value.ToString();
            defaults["PlayerCommMaxFailedSubmissions"] = pp.CommMaxFailedSubmissions.Value.ToString();
            defaults["PlayerCommCommitFrequency"] = pp.CommCommitFrequency.Value.ToString();
            defaults["PlayerInvalidMenuItemAction"] = pp.InvalidMenuItemAction.Value.ToString();
            defaults["PlayerAlwaysFlowToFirstSco"] = pp.AlwaysFlowToFirstSco.Value.ToString();
            defaults["PlayerLogoutCausesPlayerExit"] = pp.LogoutCausesPlayerExit.Value.ToString();
            // Written from the property backed by resetRunTimeData, under the key the settings
            // object uses rather than the manifest's resetRtTiming name.
            defaults["PlayerResetRunTimeData"] = pp.ResetRunTimeData.Value.ToString();
            // The synchronisation mode is exported here although ToXml writes no element for it.
            defaults["PlayerOfflineSynchMode"] = pp.OfflineSynchMode.Value.ToString();
            // Exported under the property name; the manifest element for this setting is
            // validateInteractionTypes.
            defaults["PlayerValidateInteractionResponses"] = pp.ValidateInteractionResponses.Value.ToString();
            defaults["PlayerLookaheadSequencerMode"] = pp.LookaheadSequencerMode.Value.ToString();
            defaults["PlayerScoreOverridesStatus"] = pp.ScoreOverridesStatus.Value.ToString();
            defaults["PlayerAllowCompleteStatusChange"] = pp.AllowCompleteStatusChange.Value.ToString();
            defaults["PlayerScaleRawScore"] = pp.ScaleRawScore.Value.ToString();
            defaults["PlayerRollupEmptySetToUnknown"] = pp.RollupEmptySetToUnknown.Value.ToString();
            // The return-to-LMS action is an enumerated setting written from its Value, like the
            // launch types.
            defaults["PlayerReturnToLmsAction"] = pp.ReturnToLmsAction.Value.ToString();
            defaults["PlayerUseQuickLookaheadSequencer"] = pp.UseQuickLookaheadSequencer.Value.ToString();
            defaults["PlayerForceDisableRootChoice"] = pp.ForceDisableRootChoice.Value.ToString();
            defaults["PlayerRollupRuntimeAtScoUnload"] = pp.RollupRuntimeAtScoUnload.Value.ToString();
            defaults["PlayerForceObjectiveCompletionSetByContent"] = pp.ForceObjectiveCompletionSetByContent.Value.ToString();
            defaults["PlayerInvokeRollupAtSuspendAll"] = pp.InvokeRollupAtSuspendAll.Value.ToString();
            // The completion status applied when success is failed is written from its Value, like
            // the other enumerated settings.
            defaults["PlayerCompletionStatOfFailedSuccessStat"] = pp.CompletionStatOfFailedSuccessStat.Value.ToString();
            defaults["PlayerSatisfiedCausesCompletion"] = pp.SatisfiedCausesCompletion.Value.ToString();
            defaults["PlayerMakeStudentPrefsGlobalToCourse"] = pp.MakeStudentPrefsGlobalToCourse.Value.ToString();
            defaults["PlayerLaunchCompletedRegsAsNoCredit"] = pp.LaunchCompletedRegsAsNoCredit.Value.ToString();
            // The two integer limits are written as digits from their PositiveInteger values.
            defaults["PlayerSuspendDataMaxLength"] = pp.SuspendDataMaxLength.Value.ToString();
            defaults["PlayerTimeLimit"] = pp.TimeLimit.Value.ToString();
            // The tracking heuristics are exported with the same Player prefix as the player
            // settings.
            defaults["PlayerIsCompletionTracked"] = pp.IsCompletionTracked.Value.ToString();
            defaults["PlayerIsSatisfactionTracked"] = pp.IsSatisfactionTracked.Value.ToString();
            defaults["PlayerIsScoreTracked"] = pp.IsScoreTracked.Value.ToString();
            defaults["PlayerIsIncompleteScoreMeaningful"] = pp.IsIncompleteScoreMeaningful.Value.ToString();
            defaults["PlayerIsIncompleteSatisfactionMeaningful"] = pp.IsIncompleteSatisfactionMeaningful.Value.ToString();
            // The IE compatibility mode is exported under its long property name, not the
            // ieCompatibilityMode element name used in XML.
            defaults["PlayerInternetExplorerCompatibilityMode"] = pp.InternetExplorerCompatibilityMode.Value.ToString();
            // The score rollup mode is split into two keys, its mode value and its scoring-object
            // count. The count can be int.MinValue after a non-fixed-average mode is read by
            // MapFromXmlElement, and it is written here unchanged as -2147483648, whereas
            // ToXmlElement writes 1 in that case.
            defaults["PlayerScoreRollupModeValue"] = pp.ScoreRollupMode.Value.ToString();
            defaults["PlayerScoreRollupModeNumberOfScoringObjects"] = pp.ScoreRollupMode.NumberOfScoringObjects.ToString();
            // The status rollup mode is likewise split into its mode value and its threshold.
            defaults["PlayerStatusRollupModeValue"] = pp.StatusRollupMode.Value.ToString();
            // The threshold passes through RoundDoubleProperty, so double.MinValue becomes 0 and
            // 0.833333 becomes 0.8333.
            defaults["PlayerStatusRollupModeThresholdScore"] = PackageProperties.RoundDoubleProperty(pp.StatusRollupMode.ThresholdScore).ToString();

            return store;
        }

        /// <summary>
        /// Overrides fields from a manifest's package-properties element. Five sections are looked
        /// up as direct children, and each missing section is simply skipped. Within a section each
        /// setting is optional; a present value is trimmed and handed to its value type, and a
        /// rejected value adds a parser warning while the field keeps what the constructor loaded
        /// from settings. Because of that, it must run after InitializeFromSettings.
        /// </summary>
        private void MapFromXmlElement( XmlElement elPackageProperties )
        {
            /* Get the major packageProperties sections; if these fail we're dealing w/ a botched manifest and there's not much
             * hope of saving it.*/
            XmlElement elControls = XmlFunctions.GetImmediateChildByName( elPackageProperties, "controls" );
            // The misspelt name is tried first and the correct spelling only as a fallback, so
            // when both are present the appearance element is ignored. ToXml and ToXmlElement both
            // write the misspelt name, so their output is read back through the first lookup.
            XmlElement elAppearance = XmlFunctions.GetImmediateChildByName( elPackageProperties, "appearence" );
            if( elAppearance == null )
                // for some reason the 2004 swf uses appearence instead of appearance...
                elAppearance = XmlFunctions.GetImmediateChildByName( elPackageProperties, "appearance" );
            // Sections whose lookup returns null are skipped further down, so an empty or partial
            // manifest leaves all configured values in place.
            XmlElement elBehavior = XmlFunctions.GetImmediateChildByName( elPackageProperties, "behavior" );
            XmlElement elRsop = XmlFunctions.GetImmediateChildByName( elPackageProperties, "rsop" );
            XmlElement elHeuristics = XmlFunctions.GetImmediateChildByName( elPackageProperties, "heuristics" );

            // Every setting in this section uses the same shape: look up the child, and only if it
            // exists build the value from its trimmed text. The assignment happens only when the
            // constructor returns, so a thrown ManifestFormatException leaves the old value
            // untouched.
            if( elControls != null )
            {
                // Reused for each child lookup in turn; after each block it still refers to the
                // last element found, which is what the matching warning reports.
                XmlElement elExtraBit;

                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "showFinishButton" );
                if( elExtraBit != null )
                    try
                    {
                        // Surrounding whitespace and line breaks in the element text are removed
                        // before YesNo sees it.
                        ShowFinishButton = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        // The warning is built from a localized template and receives the element
                        // name, the untrimmed original text, the expected kind of value and the
                        // constructor's message, so the report shows exactly what the manifest
                        // contained.
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "showFinishButton", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Same pattern for the close item; only ManifestFormatException is caught, so any
                // other exception from YesNo would propagate out of this method.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "showCloseItem" );
                if( elExtraBit != null )
                    try
                    {
                        ShowCloseItem = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "showCloseItem", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Help switch, same pattern; an empty element gives an empty string to YesNo, and
                // whether that is accepted is up to YesNo.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "showHelp" );
                if( elExtraBit != null )
                    try
                    {
                        ShowHelp = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "showHelp", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Progress-bar switch; the measure variant below is a separate setting and is read
                // independently.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "showProgressBar" );
                if( elExtraBit != null )
                    try
                    {
                        ShowProgressBar = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "showProgressBar", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Chooses whether the progress bar uses the measure-based display; read only if
                // the element exists.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "useMeasureProgressBar" );
                if( elExtraBit != null )
                    try
                    {
                        UseMeasureProgressBar = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "useMeasureProgressBar", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Course-structure visibility; its start-open state is read next as a separate
                // element.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "showCourseStructure" );
                if( elExtraBit != null )
                    try
                    {
                        ShowCourseStructure = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "showCourseStructure", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Only meaningful together with showCourseStructure, but the two are parsed
                // independently and no cross-check is made.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "courseStructureStartsOpen" );
                if( elExtraBit != null )
                    try
                    {
                        CourseStructureStartsOpen = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "courseStructureStartsOpen", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Navigation bar switch, same pattern as above.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "showNavBar" );
                if( elExtraBit != null )
                    try
                    {
                        ShowNavBar = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "showNavBar", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Title bar switch, same pattern as above.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "showTitleBar" );
                if( elExtraBit != null )
                    try
                    {
                        ShowTitleBar = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "showTitleBar", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Flow navigation switch; choice navigation follows as its own setting.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "enableFlowNav" );
                if( elExtraBit != null )
                    try
                    {
                        EnableFlowNav = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "enableFlowNav", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Choice navigation switch, read independently of forceDisableRootChoice below.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "enableChoiceNav" );
                if( elExtraBit != null )
                    try
                    {
                        EnableChoiceNav = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "enableChoiceNav", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }

                // Not a yes/no value: the text goes to StatusDisplay, and the warning names Status
                // Display as the expected kind.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "statusDisplay" );
                if( elExtraBit != null )
                    try
                    {
                        StatusDisplayPreference = new StatusDisplay( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "statusDisplay", elExtraBit.InnerText, "Status Display", e.Message ) );
                    }

                // Read from controls, and both XML writers put it back under controls as well.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elControls, "forceDisableRootChoice" );
                if( elExtraBit != null )
                    try
                    {
                        ForceDisableRootChoice = new YesNo( elExtraBit.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "forceDisableRootChoice", elExtraBit.InnerText, "Yes/No", e.Message ) );
                    }
            }

            // Window and panel sizes. The section can come from either spelling chosen above.
            if( elAppearance != null )
            {
                // Get Desired and Required Window information
                XmlElement elExtraBit = XmlFunctions.GetImmediateChildByName( elAppearance, "displayStage" );
                // displayStage groups the desired and required window settings; without it neither
                // group is read, though courseStructureWidth below still is.
                if( elExtraBit != null )
                {
                    XmlElement elDesiredWindow = XmlFunctions.GetImmediateChildByName( elExtraBit, "desired" );
                    XmlElement elRequiredWindow = XmlFunctions.GetImmediateChildByName( elExtraBit, "required" );
                    // Desired and required groups are independent; either may be absent.
                    if( elDesiredWindow != null )
                    {
                        // The desired width is looked up inside the desired element, so a width
                        // element placed directly under displayStage is not read.
                        elExtraBit = XmlFunctions.GetImmediateChildByName( elDesiredWindow, "width" );
                        if( elExtraBit != null )
                            try
                            {
                                // short.Parse limits the value to the short range: 1024 parses,
                                // 40000 raises OverflowException and "wide" raises
                                // FormatException. A number the PositiveInteger constructor
                                // rejects is reported through the ManifestFormatException branch.
                                DesiredWidth = new PositiveInteger( short.Parse( elExtraBit.InnerText.Trim() ) );
                            }
                            catch( ManifestFormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Desired Width", elExtraBit.InnerText, "integer", e.Message ) );
                            }
                            catch( OverflowException )
                            {
                                // Overflow gets its own message stating the 0-32767 range instead
                                // of the exception text, and names smallInt as the expected type.
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Desired Width", elExtraBit.InnerText, "smallInt", "The value should be in the range 0-32767" ) );
                            }
                            catch( FormatException e )
                            {
                                // Non-numeric text reports the parser's own message with integer
                                // as the expected type.
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Desired Width", elExtraBit.InnerText, "integer", e.Message ) );
                            }

                        // Height follows the same three-way error handling as width.
                        elExtraBit = XmlFunctions.GetImmediateChildByName( elDesiredWindow, "height" );
                        if( elExtraBit != null )
                            try
                            {
                                DesiredHeight = new PositiveInteger( short.Parse( elExtraBit.InnerText.Trim() ) );
                            }
                            catch( ManifestFormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Desired Height", elExtraBit.InnerText, "integer", e.Message ) );
                            }
                            catch( OverflowException )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Desired Height", elExtraBit.InnerText, "smallInt", "The value should be in the range 0-32767" ) );
                            }
                            catch( FormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Desired Height", elExtraBit.InnerText, "integer", e.Message ) );
                            }

                        // Full-screen is a yes/no value, so only ManifestFormatException can be
                        // expected here.
                        elExtraBit = XmlFunctions.GetImmediateChildByName( elDesiredWindow, "fullscreen" );
                        if( elExtraBit != null )
                            try
                            {
                                DesiredFullScreen = new YesNo( elExtraBit.InnerText.Trim() );
                            }
                            catch( ManifestFormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Desired Full Screen", elExtraBit.InnerText, "Yes/No", e.Message ) );
                            }
                    }
                    // The required group mirrors the desired group with the same element names,
                    // width, height and fullscreen.
                    if( elRequiredWindow != null )
                    {
                        // Same short-range parsing as the desired width.
                        elExtraBit = XmlFunctions.GetImmediateChildByName( elRequiredWindow, "width" );
                        if( elExtraBit != null )
                            try
                            {
                                RequiredWidth = new PositiveInteger( short.Parse( elExtraBit.InnerText.Trim() ) );
                            }
                            catch( ManifestFormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Required Width", elExtraBit.InnerText, "integer", e.Message ) );
                            }
                            catch( OverflowException )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Required Width", elExtraBit.InnerText, "smallInt", "The value should be in the range 0-32767" ) );
                            }
                            catch( FormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Required Width", elExtraBit.InnerText, "integer", e.Message ) );
                            }

                        // Same short-range parsing as the desired height.
                        elExtraBit = XmlFunctions.GetImmediateChildByName( elRequiredWindow, "height" );
                        if( elExtraBit != null )
                            try
                            {
                                RequiredHeight = new PositiveInteger( short.Parse( elExtraBit.InnerText.Trim() ) );
                            }
                            catch( ManifestFormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Required Height", elExtraBit.InnerText, "integer", e.Message ) );
                            }
                            catch( OverflowException )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Required Height", elExtraBit.InnerText, "smallInt", "The value should be in the range 0-32767" ) );
                            }
                            catch( FormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Required Height", elExtraBit.InnerText, "integer", e.Message ) );
                            }

                        // Required full-screen flag, same pattern as the desired one.
                        elExtraBit = XmlFunctions.GetImmediateChildByName( elRequiredWindow, "fullscreen" );
                        if( elExtraBit != null )
                            try
                            {
                                RequiredFullScreen = new YesNo( elExtraBit.InnerText.Trim() );
                            }
                            catch( ManifestFormatException e )
                            {
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Required Full Screen", elExtraBit.InnerText, "Yes/No", e.Message ) );
                            }
                    }
                }

                // Read directly under the appearance section, after the displayStage block, and
                // also parsed as a short.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elAppearance, "courseStructureWidth" );
                if( elExtraBit != null )
                    try
                    {
                        CourseStructureWidth = new PositiveInteger( short.Parse( elExtraBit.InnerText.Trim() ) );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Course Structure Width", elExtraBit.InnerText, "integer", e.Message ) );
                    }
                    catch( OverflowException )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Course Structure Width", elExtraBit.InnerText, "smallInt", "The value should be in the range 0-32767" ) );
                    }
            }

            // The largest section: debug, history, communications and launch groups, the two
            // rollup modes with their helper values, the exit actions, and many single flags that
            // sit directly under behavior.
            if( elBehavior != null )
            {
                // Get debug options
                XmlElement elExtraBit, elExtraElement;
                // Each debug flag is parsed as yes/no and stored as a boolean on the debug
                // object's members, not as a YesNo.
                elExtraBit = XmlFunctions.GetImmediateChildByName( elBehavior, "debug" );
                if( elExtraBit != null )
                {
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "controlAudit" );
                    if( elExtraElement != null )
                        try
                        {
                            // ToBoolean runs only after YesNo accepts the text, so a rejected
                            // value leaves the flag unchanged.
                            debugInfoToCapture.ControlAudit = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Control Audit", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    // Detailed control logging flag, same handling as controlAudit.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "controlDetailed" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.ControlDetailed = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Control Detailed", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    // The manifest calls these runtimeAudit and runtimeDetailed; they are stored
                    // on the Rte members.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "runtimeAudit" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.RteAudit = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Runtime Audit", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "runtimeDetailed" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.RteDetailed = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Runtime Detailed", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    // Sequencing audit, detailed and simple flags are three separate members, each
                    // set independently.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "sequencingAudit" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.SequencingAudit = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Sequencing Audit", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "sequencingDetailed" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.SequencingDetailed = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Sequencing Detailed", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "sequencingSimple" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.SequencingSimple = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Sequencing Simple", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    // Manifest names use a lower-case h in lookahead while the members are spelled
                    // LookAhead; the XML writers use the manifest spelling.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "lookaheadAudit" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.LookAheadAudit = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug LookAhead Audit", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "lookaheadDetailed" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.LookAheadDetailed = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug LookAhead Detailed", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    // Controls whether timestamps are included; set like the other debug flags.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "includeTimestamps" );
                    if( elExtraElement != null )
                        try
                        {
                            debugInfoToCapture.IncludeTimestamps = new YesNo( elExtraElement.InnerText.Trim() ).ToBoolean();
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Debug Include Timestamps", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                }

                // Get history options
                elExtraBit = XmlFunctions.GetImmediateChildByName( elBehavior, "history" );
                // History flags are assigned straight to their fields; the matching properties are
                // plain pass-throughs, so the effect is the same as using them.
                if( elExtraBit != null )
                {
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "captureHistory" );
                    if( elExtraElement != null )
                        try
                        {
                            captureHistory = new YesNo( elExtraElement.InnerText.Trim() );
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Capture History", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                    // The detailed history flag is read independently of captureHistory.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "captureHistoryDetailed" );
                    if( elExtraElement != null )
                        try
                        {
                            captureHistoryDetailed = new YesNo( elExtraElement.InnerText.Trim() );
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Capture History Detailed", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                }

                // Get communications options
                elExtraBit = XmlFunctions.GetImmediateChildByName( elBehavior, "communications" );
                // Communication limits, parsed as int rather than short.
                if( elExtraBit != null )
                {
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "maxFailedSubmissions" );
                    if( elExtraElement != null )
                        try
                        {
                            // The catch below takes any Exception, so a format error, an overflow
                            // and a PositiveInteger rejection all end in one warning with the
                            // exception's message.
                            CommMaxFailedSubmissions = new PositiveInteger( int.Parse( elExtraElement.InnerText.Trim() ) );
                        }
                        catch( Exception e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Maximum Failed Submissions", elExtraElement.InnerText, "integer", e.Message ) );
                        }
                    // The commit frequency keeps separate handlers for ManifestFormatException,
                    // OverflowException and FormatException, each with its own warning.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "commitFrequency" );
                    if( elExtraElement != null )
                        try
                        {
                            // int.Parse accepts values up to 2147483647; larger text raises
                            // OverflowException.
                            CommCommitFrequency = new PositiveInteger( int.Parse( elExtraElement.InnerText.Trim() ) );
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Commit Frequency", elExtraElement.InnerText, "integer", e.Message ) );
                        }
                        catch( OverflowException )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Commit Frequency", elExtraElement.InnerText, "smallInt", "The value should be in the range 0-32767" ) );
                        }
                        catch( FormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Commit Frequency", elExtraElement.InnerText, "integer", e.Message ) );
                        }
                }

                // Get launch options
                elExtraBit = XmlFunctions.GetImmediateChildByName( elBehavior, "launch" );
                // Launch settings group: the SCO launch mode, the player launch mode and API
                // wrapping.
                if( elExtraBit != null )
                {
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "sco" );
                    if( elExtraElement != null )
                        try
                        {
                            // The text goes to LaunchType; a rejected name adds a warning with
                            // Launch Type as the expected kind.
                            ScoLaunchType = new LaunchType( elExtraElement.InnerText.Trim() );
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "SCO Launch Type", elExtraElement.InnerText, "Launch Type", e.Message ) );
                        }

                    // On this manifest path the player launch type is taken as written; the TinCan
                    // new-window rule lives only in InitializePackageProperties.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "player" );
                    if( elExtraElement != null )
                        try
                        {
                            PlayerLaunchType = new LaunchType( elExtraElement.InnerText.Trim() );
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Player Launch Type", elExtraElement.InnerText, "Launch Type", e.Message ) );
                        }

                    // API wrapping is a yes/no flag stored under launch in both the manifest and
                    // the XML writers.
                    elExtraElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "wrapScoWindowWithApi" );
                    if( elExtraElement != null )
                        try
                        {
                            WrapScoWindowWithApi = new YesNo( elExtraElement.InnerText.Trim() );
                        }
                        catch( ManifestFormatException e )
                        {
                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "wrapScoWindowWithApi", elExtraElement.InnerText, "Yes/No", e.Message ) );
                        }
                }

                // Get Rollup rules
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "scoreRollupMode" );
                // The score rollup mode may need a companion count. Only fixed average reads
                // numberOfScoringObjects; every other mode is built with int.MinValue as its
                // count.
                if( elExtraElement != null )
                {
                    try
                    {
                        // The comparison is case-insensitive and ignores surrounding whitespace,
                        // so " Fixed Average " matches.
                        if( elExtraElement.InnerText.Trim().ToLowerInvariant() == "fixed average" )
                        {
                            int numScoringObjects = 0;
                            // The count is a sibling of scoreRollupMode directly under behavior,
                            // not a child of it.
                            XmlElement elNumScoringObjects = XmlFunctions.GetImmediateChildByName( elBehavior, "numberOfScoringObjects" );
                            // Without the count element no mode is built at all: a missing-count
                            // warning is added and the configured score rollup mode is kept.
                            if( elNumScoringObjects != null )
                                // this is a little sketchy - we know we have a Fixed Average rollup method, so if this throws an exception we
                                // don't know what to do w/ the statusRollupMode element.  In this case we just write out an error for the
                                // numberOfScoringObjects property and resort to the default
                                try
                                {
                                    // A count of "3" parses to 3 and is passed to the constructor;
                                    // "three" throws and is reported by the outer catch below.
                                    numScoringObjects = int.Parse( elNumScoringObjects.InnerText.Trim() );
                                    try
                                    {
                                        // The mode text is passed on untrimmed-case, as written,
                                        // and ScoreRollupMethod interprets it.
                                        ScoreRollupMode = new ScoreRollupMethod( elExtraElement.InnerText.Trim(), numScoringObjects );
                                    }
                                    catch( ManifestFormatException e )
                                    {
                                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Score Rollup Type", elExtraElement.InnerText, "Score Rollup", e.Message ) );
                                    }
                                }
                                catch( Exception e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidUseDefaultRollupError ), "Number Of Scoring Objects", elExtraElement.InnerText, "integer", e.Message ) );
                                }
                            else
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.NumberOfScoringObjectsMissingError ) ) );
                        }
                        else
                            ScoreRollupMode = new ScoreRollupMethod( elExtraElement.InnerText.Trim(), int.MinValue );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Score Rollup Type", elExtraElement.InnerText, "Score Rollup", e.Message ) );
                    }
                }

                // Two status modes need a threshold score; every other mode is built with
                // double.MinValue as its threshold.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "statusRollupMode" );
                if( elExtraElement != null )
                {
                    try
                    {
                        // Both threshold-dependent names are compared in lower case after
                        // trimming, so capitalisation in the manifest does not matter.
                        if( elExtraElement.InnerText.Trim().ToLowerInvariant() == "complete when threshold score is met" || elExtraElement.InnerText.Trim().ToLowerInvariant() == "complete when all units complete and threshold score is met" )
                        {
                            // Starts at 0.0 but is only used once parsing succeeds; a missing
                            // element takes the double.MinValue route instead.
                            double thresholdScore = 0.0;
                            // The threshold is a sibling element thresholdScoreForCompletion under
                            // behavior, mirroring how the score count is found.
                            XmlElement elThresholdScore = XmlFunctions.GetImmediateChildByName( elBehavior, "thresholdScoreForCompletion" );
                            // This outer handler catches anything thrown in the missing-threshold
                            // branch, including a rejected mode name there, and reports it under
                            // the threshold label.
                            try
                            {
                                // A present threshold is parsed; an absent one still sets the
                                // mode, using double.MinValue, and adds a warning.
                                if( elThresholdScore != null )
                                {
                                    try
                                    {
                                        // Parsed with the invariant culture, so "0.75" means three
                                        // quarters in every locale and a comma decimal separator
                                        // is not accepted.
                                        thresholdScore = double.Parse( elThresholdScore.InnerText.Trim(), System.Globalization.NumberFormatInfo.InvariantInfo );
                                        // Any value above 1.0 is treated as a percentage: 80 gives
                                        // a warning showing 80 and 0.8, then 0.8 is used. A value
                                        // of exactly 1.0 is kept as is.
                                        if( thresholdScore > 1.0 )
                                        {
                                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.ThresholdScoreForCompletionConvertedWarning ), thresholdScore, thresholdScore / 100.0 ) );
                                            thresholdScore = (thresholdScore / 100.0);
                                        }
                                        // The mode is built only after the threshold is known; a
                                        // rejected mode name is reported separately from a bad
                                        // threshold.
                                        try
                                        {
                                            StatusRollupMode = new StatusRollupMethod( elExtraElement.InnerText.Trim(), thresholdScore );
                                        }
                                        catch( ManifestFormatException e )
                                        {
                                            AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Status Rollup Type", elExtraElement.InnerText, "Status Rollup", e.Message ) );
                                        }
                                    }
                                    catch( Exception e )
                                    {
                                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Threshold Score for Completion", elExtraElement.InnerText, "double", e.Message ) );
                                    }
                                }
                                else
                                {
                                    // this is a little sketchy - we know we have a status rollup method that requires a threshhold score, so if that value
                                    // isn't in the manifest, the best guess is .8 - however, we can't complain exclusively about the
                                    // thresholdScoreForCompletion property because it's not well-defined either, so let's just warn them that we're missing
                                    // a piece of info, but that we can make a good guess.  Enough complaining.
                                    StatusRollupMode = new StatusRollupMethod( elExtraElement.InnerText.Trim(), double.MinValue );
                                    // Added after the mode has already been set with
                                    // double.MinValue, which RoundDoubleProperty later reports as
                                    // 0.
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.ThresholdScoreForCompletionMissingError ) ) );
                                }
                            }
                            catch( Exception e )
                            {
                                // Reports any failure from the missing-threshold branch; the mode
                                // is only changed if its constructor returned first.
                                AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Threshold Score for Completion", elExtraElement.InnerText, "double", e.Message ) );
                            }
                        }
                        else
                            StatusRollupMode = new StatusRollupMethod( elExtraElement.InnerText.Trim(), double.MinValue );
                    }
                    catch( ManifestFormatException e )
                    {
                        // Reached when a mode that needs no threshold is rejected by
                        // StatusRollupMethod.
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "Status Rollup Type", elExtraElement.InnerText, "Status Rollup", e.Message ) );
                    }
                }

                // Single yes/no behaviour flags follow, each read directly under behavior with the
                // usual pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "applyRollupStatusToSuccess" );
                if( elExtraElement != null )
                    try
                    {
                        ApplyRollupStatusToSuccess = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "applyRollupStatusToSuccess", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Pretest flag for the first SCO, same handling.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "firstScoIsPretest" );
                if( elExtraElement != null )
                    try
                    {
                        FirstScoIsPretest = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "firstScoIsPretest", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Immediate-commit-on-finish flag, same handling.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "finishCausesImmediateCommit" );
                if( elExtraElement != null )
                    try
                    {
                        FinishCausesImmediateCommit = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "finishCausesImmediateCommit", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // The text goes to InternetExplorerCompatibilityMode through the property of the
                // same name, which stores it in ieCompatibilityMode.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "ieCompatibilityMode" );
                if( elExtraElement != null )
                    try
                    {
                        this.InternetExplorerCompatibilityMode = new InternetExplorerCompatibilityMode( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "ieCompatibilityMode", elExtraElement.InnerText, "Internet Explorer Compatibility Mode", e.Message ) );
                    }

                // Get exitAction rules
                elExtraBit = XmlFunctions.GetImmediateChildByName( elBehavior, "exitActions" );
                // Exit actions are nested three deep; any missing level only skips the settings
                // below it.
                if( elExtraBit != null )
                {
                    // Declared together and filled per branch; each of the four grouping elements
                    // is looked up only inside its own parent.
                    XmlElement elElement, elInterScoSatisfied, elInterScoNotSatisfied, elFinalScoSatisfied, elFinalScoNotSatisfied;

                    // The intermediate-SCO group holds the first eight actions.
                    elElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "intermediateSco" );
                    if( elElement != null )
                    {
                        // Satisfied and notSatisfied are looked up together, and each is handled
                        // only if present.
                        elInterScoSatisfied = XmlFunctions.GetImmediateChildByName( elElement, "satisfied" );
                        elInterScoNotSatisfied = XmlFunctions.GetImmediateChildByName( elElement, "notSatisfied" );

                        // Four exit kinds, normal, suspend, timeout and logout, each parsed by
                        // ExitAction.
                        if( elInterScoSatisfied != null )
                        {
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoSatisfied, "normal" );
                            if( elExtraElement != null )
                                try
                                {
                                    // A rejected action name leaves the configured action and adds
                                    // a warning that names the exact slot, such as intermediate
                                    // sco satisfied normal.
                                    IntermediateScoSatisfiedNormalExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco satisfied normal", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            // Suspend action for a satisfied intermediate SCO, same handling.
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoSatisfied, "suspend" );
                            if( elExtraElement != null )
                                try
                                {
                                    IntermediateScoSatisfiedSuspendExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco satisfied suspend", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            // Timeout action for a satisfied intermediate SCO, same handling.
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoSatisfied, "timeout" );
                            if( elExtraElement != null )
                                try
                                {
                                    IntermediateScoSatisfiedTimeoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco satisfied timeout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            // Logout action for a satisfied intermediate SCO, same handling.
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoSatisfied, "logout" );
                            if( elExtraElement != null )
                                try
                                {
                                    IntermediateScoSatisfiedLogoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco satisfied logout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }
                        }
                        // The not-satisfied group reuses the same four element names for the other
                        // four intermediate actions.
                        if( elInterScoNotSatisfied != null )
                        {
                            // Normal exit for an unsatisfied intermediate SCO; warnings use the
                            // not satisfied label.
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoNotSatisfied, "normal" );
                            if( elExtraElement != null )
                                try
                                {
                                    IntermediateScoNotSatisfiedNormalExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco not satisfied normal", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            // Suspend exit for an unsatisfied intermediate SCO, same handling.
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoNotSatisfied, "suspend" );
                            if( elExtraElement != null )
                                try
                                {
                                    IntermediateScoNotSatisfiedSuspendExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco not satisfied suspend", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            // Timeout exit for an unsatisfied intermediate SCO, same handling.
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoNotSatisfied, "timeout" );
                            if( elExtraElement != null )
                                try
                                {
                                    IntermediateScoNotSatisfiedTimeoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco not satisfied timeout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            // Logout exit for an unsatisfied intermediate SCO, same handling.
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elInterScoNotSatisfied, "logout" );
                            if( elExtraElement != null )
                                try
                                {
                                    IntermediateScoNotSatisfiedLogoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "intermediate sco not satisfied logout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }
                        }
                    }

                    // The finalSco group fills the FinalScoCourse actions; the manifest element
                    // has no Course in its name.
                    elElement = XmlFunctions.GetImmediateChildByName( elExtraBit, "finalSco" );
                    if( elElement != null )
                    {
                        // Same satisfied/notSatisfied split as the intermediate group.
                        elFinalScoSatisfied = XmlFunctions.GetImmediateChildByName( elElement, "satisfied" );
                        elFinalScoNotSatisfied = XmlFunctions.GetImmediateChildByName( elElement, "notSatisfied" );

                        // Satisfied-course actions for the final SCO, four kinds.
                        if( elFinalScoSatisfied != null )
                        {
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoSatisfied, "normal" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Warnings here use the final sco label.
                                    FinalScoCourseSatisfiedNormalExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco satisfied normal", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoSatisfied, "suspend" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Suspend action for a satisfied final SCO, same handling.
                                    FinalScoCourseSatisfiedSuspendExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco satisfied suspend", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoSatisfied, "timeout" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Timeout action for a satisfied final SCO, same handling.
                                    FinalScoCourseSatisfiedTimeoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco satisfied timeout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoSatisfied, "logout" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Logout action for a satisfied final SCO, same handling.
                                    FinalScoCourseSatisfiedLogoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco satisfied logout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }
                        }
                        // Not-satisfied actions for the final SCO, the last four of the sixteen.
                        if( elFinalScoNotSatisfied != null )
                        {
                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoNotSatisfied, "normal" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Normal exit for an unsatisfied course at the final SCO, same
                                    // handling.
                                    FinalScoCourseNotSatisfiedNormalExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco not satisfied normal", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoNotSatisfied, "suspend" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Suspend exit for an unsatisfied course at the final SCO,
                                    // same handling.
                                    FinalScoCourseNotSatisfiedSuspendExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco not satisfied suspend", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoNotSatisfied, "timeout" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Timeout exit for an unsatisfied course at the final SCO,
                                    // same handling.
                                    FinalScoCourseNotSatisfiedTimeoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco not satisfied timeout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }

                            elExtraElement = XmlFunctions.GetImmediateChildByName( elFinalScoNotSatisfied, "logout" );
                            if( elExtraElement != null )
                                try
                                {
                                    // Logout exit for an unsatisfied course at the final SCO, same
                                    // handling.
                                    FinalScoCourseNotSatisfiedLogoutExitAction = new ExitAction( elExtraElement.InnerText.Trim() );
                                }
                                catch( ManifestFormatException e )
                                {
                                    AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "final sco not satisfied logout", elExtraElement.InnerText, "Exit Action", e.Message ) );
                                }
                        }
                    }
                }

                // other elements
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "disableRightClick" );
                // Stored on PreventRightClick although the element is called disableRightClick.
                if( elExtraElement != null )
                    try
                    {
                        PreventRightClick = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "disableRightClick", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Window-resize flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "preventWindowResize" );
                if( elExtraElement != null )
                    try
                    {
                        PreventWindowResize = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "preventWindowResize", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Offline availability is read from behavior, while its synchronisation mode is
                // read from rsop further down.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "isAvailableOffline" );
                if( elExtraElement != null )
                    try
                    {
                        IsAvailableOffline = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "isAvailableOffline", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Not yes/no: the text goes to InvalidMenuItemAction and warnings name that type.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "invalidMenuItemAction" );
                if( elExtraElement != null )
                    try
                    {
                        InvalidMenuItemAction = new InvalidMenuItemAction( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "invalidMenuItemAction", elExtraElement.InnerText, "InvalidMenuItemAction", e.Message ) );
                    }
                // Flow-to-first-SCO flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "alwaysFlowToFirstSco" );
                if( elExtraElement != null )
                    try
                    {
                        AlwaysFlowToFirstSco = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "alwaysFlowToFirstSco", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Logout-exits-player flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "logoutCausesPlayerExit" );
                if( elExtraElement != null )
                    try
                    {
                        LogoutCausesPlayerExit = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "logoutCausesPlayerExit", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // The element name resetRtTiming is shorter than the property name; the text goes
                // to ResetRunTimeDataTiming.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "resetRtTiming" );
                if( elExtraElement != null )
                    try
                    {
                        ResetRunTimeData = new ResetRunTimeDataTiming( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "resetRtTiming", elExtraElement.InnerText, "Reset Runtime Timing", e.Message ) );
                    }

                // The element validateInteractionTypes sets ValidateInteractionResponses.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "validateInteractionTypes" );
                if( elExtraElement != null )
                    try
                    {
                        ValidateInteractionResponses = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "validateInteractionTypes", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // The lookahead sequencer mode is an enumerated value, parsed by its own type.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "lookaheadSequencerMode" );
                if( elExtraElement != null )
                    try
                    {
                        LookaheadSequencerMode = new LookaheadSequencerMode( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "lookaheadSequencerMode", elExtraElement.InnerText, "Lookahead Sequencer Mode", e.Message ) );
                    }

                // Score-overrides-status flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "scoreOverridesStatus" );
                if( elExtraElement != null )
                    try
                    {
                        ScoreOverridesStatus = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "scoreOverridesStatus", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Complete-status-change flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "allowCompleteStatusChange" );
                if( elExtraElement != null )
                    try
                    {
                        AllowCompleteStatusChange = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "allowCompleteStatusChange", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Assigned to the field directly; the property is a plain pass-through.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "scaleRawScore" );
                if( elExtraElement != null )
                    try
                    {
                        scaleRawScore = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "scaleRawScore", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Empty-set rollup flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "rollupEmptySetToUnknown" );
                if( elExtraElement != null )
                    try
                    {
                        RollupEmptySetToUnknown = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "rollupEmptySetToUnknown", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Assigned to the field directly, with ReturnToLmsAction parsing the text.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "returnToLmsAction" );
                if( elExtraElement != null )
                    try
                    {
                        returnToLmsAction = new ReturnToLmsAction( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "returnToLmsAction", elExtraElement.InnerText, "ReturnToLmsAction", e.Message ) );
                    }

                // Quick lookahead flag, read independently of lookaheadSequencerMode above.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "useQuickLookaheadSequencer" );
                if( elExtraElement != null )
                    try
                    {
                        UseQuickLookaheadSequencer = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "useQuickLookaheadSequencer", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Rollup-at-unload flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "rollupRuntimeAtScoUnload" );
                if( elExtraElement != null )
                    try
                    {
                        RollupRuntimeAtScoUnload = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "rollupRuntimeAtScoUnload", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Objective completion flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "forceObjectiveCompletionSetByContent" );
                if( elExtraElement != null )
                    try
                    {
                        ForceObjectiveCompletionSetByContent = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "forceObjectiveCompletionSetByContent", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Rollup-at-suspend-all flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "invokeRollupAtSuspendAll" );
                if( elExtraElement != null )
                    try
                    {
                        InvokeRollupAtSuspendAll = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "invokeRollupAtSuspendAll", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // The text goes to CompletionStatus rather than YesNo.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "completionStatOfFailedSuccessStat" );
                if( elExtraElement != null )
                    try
                    {
                        CompletionStatOfFailedSuccessStat = new CompletionStatus( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "completionStatOfFailedSuccessStat", elExtraElement.InnerText, "Completion Status", e.Message ) );
                    }

                // Satisfied-causes-completion flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "satisfiedCausesCompletion" );
                if( elExtraElement != null )
                    try
                    {
                        SatisfiedCausesCompletion = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "satisfiedCausesCompletion", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Student-preference scope flag, same pattern.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "makeStudentPrefsGlobalToCourse" );
                if( elExtraElement != null )
                    try
                    {
                        MakeStudentPrefsGlobalToCourse = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "makeStudentPrefsGlobalToCourse", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Assigned to the field directly; same effect as the LaunchCompletedRegsAsNoCredit
                // setter.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "launchCompletedRegsAsNoCredit" );
                if( elExtraElement != null )
                    try
                    {
                        launchCompletedRegsAsNoCredit = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "launchCompletedRegsAsNoCredit", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                // Parsed as int, with format, overflow and PositiveInteger rejections each
                // reported separately under suspendDataMaxLength.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "suspendDataMaxLength" );
                if( elExtraElement != null )
                    try
                    {
                        SuspendDataMaxLength = new PositiveInteger( int.Parse( elExtraElement.InnerText.Trim() ) );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "suspendDataMaxLength", elExtraElement.InnerText, "integer", e.Message ) );
                    }
                    catch( FormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "suspendDataMaxLength", elExtraElement.InnerText, "integer", e.Message ) );
                    }
                    catch( OverflowException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "suspendDataMaxLength", elExtraElement.InnerText, "integer", e.Message ) );
                    }

                // Same int parsing and three error branches as suspendDataMaxLength.
                elExtraElement = XmlFunctions.GetImmediateChildByName( elBehavior, "timeLimit" );
                if( elExtraElement != null )
                    try
                    {
                        TimeLimit = new PositiveInteger( int.Parse( elExtraElement.InnerText.Trim() ) );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "timeLimit", elExtraElement.InnerText, "integer", e.Message ) );
                    }
                    catch( FormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "timeLimit", elExtraElement.InnerText, "integer", e.Message ) );
                    }
                    catch( OverflowException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "timeLimit", elExtraElement.InnerText, "integer", e.Message ) );
                    }
            }

            // Only one setting is read from rsop; the section's other children, if any, are
            // ignored.
            if( elRsop != null )
            {
                // Get offline synch mode
                XmlElement elExtraElement = XmlFunctions.GetImmediateChildByName( elRsop, "offlineSynchMode" );

                if( elExtraElement != null )
                    try
                    {
                        // Assigned to the field directly; RsopSynchMode parses the text.
                        offlineSynchMode = new RsopSynchMode( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "offlineSynchMode", elExtraElement.InnerText, "Synch Mode", e.Message ) );
                    }
            }

            // Tracking heuristics, three yes/no flags.
            if( elHeuristics != null )
            {
                XmlElement elExtraElement = XmlFunctions.GetImmediateChildByName( elHeuristics, "isCompletionTracked" );
                if( elExtraElement != null )
                    try
                    {
                        IsCompletionTracked = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "isCompletionTracked", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                elExtraElement = XmlFunctions.GetImmediateChildByName( elHeuristics, "isSatisfactionTracked" );
                if( elExtraElement != null )
                    try
                    {
                        IsSatisfactionTracked = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "isSatisfactionTracked", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                elExtraElement = XmlFunctions.GetImmediateChildByName( elHeuristics, "isScoreTracked" );
                if( elExtraElement != null )
                    try
                    {
                        IsScoreTracked = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "isScoreTracked", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }
            }
            // A second block over the same heuristics element for the two meaningfulness flags; it
            // behaves as if the five reads were one block.
            if( elHeuristics != null )
            {
                // The score flag is assigned to its field directly, the satisfaction flag below
                // through its property; both behave the same.
                XmlElement elExtraElement = XmlFunctions.GetImmediateChildByName( elHeuristics, "isIncompleteScoreMeaningful" );
                if( elExtraElement != null )
                    try
                    {
                        isIncompleteScoreMeaningful = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "isIncompleteScoreMeaningful", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }

                elExtraElement = XmlFunctions.GetImmediateChildByName( elHeuristics, "isIncompleteSatisfactionMeaningful" );
                if( elExtraElement != null )
                    try
                    {
                        IsIncompleteSatisfactionMeaningful = new YesNo( elExtraElement.InnerText.Trim() );
                    }
                    catch( ManifestFormatException e )
                    {
                        AddParserWarning( Integration.Implementation.GetString( ImportHelper.GetError( ErrorCodes.PackagePropertiesInvalidError ), "isIncompleteSatisfactionMeaningful", elExtraElement.InnerText, "Yes/No", e.Message ) );
                    }
            }
        }

        /// <summary>
        /// Fills every field from per-standard defaults supplied by Integration.Implementation,
        /// each chosen by the standard, the single-SCO flag and the external configuration. Used
        /// only by LoadFromScope for scopes without a package. It differs from
        /// InitializeFromSettings in three fixed required-window values and the TinCan player
        /// launch rule.
        /// </summary>
        private void InitializePackageProperties( LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig )
        {
            showFinishButton = Integration.Implementation.DefaultShowFinishButton( learningStandard, singleSco, externalConfig );
            showCloseItem = Integration.Implementation.DefaultShowCloseItem( learningStandard, singleSco, externalConfig );
            showHelp = Integration.Implementation.DefaultShowHelp( learningStandard, singleSco, externalConfig );
            showProgressBar = Integration.Implementation.DefaultShowProgressBar( learningStandard, singleSco, externalConfig );
            useMeasureProgressBar = Integration.Implementation.DefaultUseMeasureProgressBar( learningStandard, singleSco, externalConfig );
            showCourseStructure = Integration.Implementation.DefaultShowCourseStructure( learningStandard, singleSco, externalConfig );
            courseStructureStartsOpen = Integration.Implementation.DefaultCourseStructureStartsOpen( learningStandard, singleSco, externalConfig );
            showNavBar = Integration.Implementation.DefaultShowNavBar( learningStandard, singleSco, externalConfig );
            showTitleBar = Integration.Implementation.DefaultShowTitleBar( learningStandard, singleSco, externalConfig );
            enableFlowNav = Integration.Implementation.DefaultEnableFlowNav( learningStandard, singleSco, externalConfig );
            enableChoiceNav = Integration.Implementation.DefaultEnableChoiceNav( learningStandard, singleSco, externalConfig );
            // Integer defaults arrive as plain numbers and are wrapped in PositiveInteger here;
            // yes/no defaults arrive already wrapped.
            desiredWidth = new PositiveInteger( Integration.Implementation.DefaultDesiredWidth( learningStandard, singleSco, externalConfig ) );
            desiredHeight = new PositiveInteger( Integration.Implementation.DefaultDesiredHeight( learningStandard, singleSco, externalConfig ) );
            desiredFullScreen = Integration.Implementation.DefaultDesiredFullScreen( learningStandard, singleSco, externalConfig );
            // The required size is fixed at 0 by 0 and not full screen on this path, whatever the
            // configuration holds.
            requiredWidth = new PositiveInteger( 0 );
            requiredHeight = new PositiveInteger( 0 );
            requiredFullScreen = new YesNo( YesNoValue.NO );
            courseStructureWidth = new PositiveInteger( Integration.Implementation.DefaultCourseStructureWidth( learningStandard, singleSco, externalConfig ) );
            scoLaunchType = Integration.Implementation.DefaultScoLaunchType( learningStandard, singleSco, externalConfig );
            //player launch type must be new window for TC, since that's the only valid value.  
            if (learningStandard.Value == LearningStandardValue.TINCAN)
            {
                // TinCan always gets a new-window player launch; other standards use the
                // configured default.
                playerLaunchType = new LaunchType( LaunchTypeValue.NEW_WINDOW );
            }
            else
            {
                playerLaunchType = Integration.Implementation.DefaultPlayerLaunchType( learningStandard, singleSco, externalConfig );
            }
            intermediateScoSatisfiedNormalExitAction = Integration.Implementation.DefaultIntermediateScoSatisfiedNormalExitAction( learningStandard, singleSco, externalConfig );
            intermediateScoSatisfiedSuspendExitAction = Integration.Implementation.DefaultIntermediateScoSatisfiedSuspendExitAction( learningStandard, singleSco, externalConfig );
            intermediateScoSatisfiedTimeoutExitAction = Integration.Implementation.DefaultIntermediateScoSatisfiedTimeoutExitAction( learningStandard, singleSco, externalConfig );
            intermediateScoSatisfiedLogoutExitAction = Integration.Implementation.DefaultIntermediateScoSatisfiedLogoutExitAction( learningStandard, singleSco, externalConfig );
            intermediateScoNotSatisfiedNormalExitAction = Integration.Implementation.DefaultIntermediateScoNotSatisfiedNormalExitAction( learningStandard, singleSco, externalConfig );
            intermediateScoNotSatisfiedSuspendExitAction = Integration.Implementation.DefaultIntermediateScoNotSatisfiedSuspendExitAction( learningStandard, singleSco, externalConfig );
            intermediateScoNotSatisfiedTimeoutExitAction = Integration.Implementation.DefaultIntermediateScoNotSatisfiedTimeoutExitAction( learningStandard, singleSco, externalConfig );
            intermediateScoNotSatisfiedLogoutExitAction = Integration.Implementation.DefaultIntermediateScoNotSatisfiedLogoutExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseSatisfiedNormalExitAction = Integration.Implementation.DefaultFinalScoCourseSatisfiedNormalExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseSatisfiedSuspendExitAction = Integration.Implementation.DefaultFinalScoCourseSatisfiedSuspendExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseSatisfiedTimeoutExitAction = Integration.Implementation.DefaultFinalScoCourseSatisfiedTimeoutExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseSatisfiedLogoutExitAction = Integration.Implementation.DefaultFinalScoCourseSatisfiedLogoutExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseNotSatisfiedNormalExitAction = Integration.Implementation.DefaultFinalScoCourseNotSatisfiedNormalExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseNotSatisfiedSuspendExitAction = Integration.Implementation.DefaultFinalScoCourseNotSatisfiedSuspendExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseNotSatisfiedTimeoutExitAction = Integration.Implementation.DefaultFinalScoCourseNotSatisfiedTimeoutExitAction( learningStandard, singleSco, externalConfig );
            finalScoCourseNotSatisfiedLogoutExitAction = Integration.Implementation.DefaultFinalScoCourseNotSatisfiedLogoutExitAction( learningStandard, singleSco, externalConfig );
            preventRightClick = Integration.Implementation.DefaultDisableRightClick( learningStandard, singleSco, externalConfig );
            preventWindowResize = Integration.Implementation.DefaultPreventWindowResize( learningStandard, singleSco, externalConfig );
            isAvailableOffline = Integration.Implementation.DefaultIsAvailableOffline( learningStandard, singleSco, externalConfig );
            statusDisplayPreference = Integration.Implementation.DefaultStatusDisplay( learningStandard, singleSco, externalConfig );
            // The rollup modes arrive complete from their defaults, including any count or
            // threshold they carry.
            scoreRollupMode = Integration.Implementation.DefaultScoreRollupMode( learningStandard, singleSco, externalConfig );
            statusRollupMode = Integration.Implementation.DefaultStatusRollupMode( learningStandard, singleSco, externalConfig );
            applyRollupStatusToSuccess = Integration.Implementation.DefaultApplyRollupStatusToSuccess( learningStandard, singleSco, externalConfig );
            firstScoIsPretest = Integration.Implementation.DefaultFirstScoIsPretest( learningStandard, singleSco, externalConfig );
            wrapScoWindowWithApi = Integration.Implementation.DefaultWrapScoWindowWithApi( learningStandard, singleSco, externalConfig );
            finishCausesImmediateCommit = Integration.Implementation.DefaultFinishCausesImmediateCommit( learningStandard, singleSco, externalConfig );
            ieCompatibilityMode = Integration.Implementation.DefaultInternetExplorerCompatibilityMode( learningStandard, singleSco, externalConfig );
            // The debug defaults arrive as a separate object, and its ten flags are copied one by
            // one onto this object's debug field rather than replacing it.
            DebugToCapture defaultDebugToCapture = Integration.Implementation.DefaultDebugToCapture( learningStandard, singleSco, externalConfig );
            debugInfoToCapture.ControlAudit = defaultDebugToCapture.ControlAudit;
            debugInfoToCapture.ControlDetailed = defaultDebugToCapture.ControlDetailed;
            debugInfoToCapture.RteAudit = defaultDebugToCapture.RteAudit;
            debugInfoToCapture.RteDetailed = defaultDebugToCapture.RteDetailed;
            debugInfoToCapture.SequencingAudit = defaultDebugToCapture.SequencingAudit;
            debugInfoToCapture.SequencingDetailed = defaultDebugToCapture.SequencingDetailed;
            debugInfoToCapture.SequencingSimple = defaultDebugToCapture.SequencingSimple;
            debugInfoToCapture.LookAheadAudit = defaultDebugToCapture.LookAheadAudit;
            debugInfoToCapture.LookAheadDetailed = defaultDebugToCapture.LookAheadDetailed;
            debugInfoToCapture.IncludeTimestamps = defaultDebugToCapture.IncludeTimestamps;
            captureHistory = Integration.Implementation.DefaultCaptureHistory( learningStandard, singleSco, externalConfig );
            captureHistoryDetailed = Integration.Implementation.DefaultCaptureHistoryDetailed( learningStandard, singleSco, externalConfig );
            commMaxFailedSubmissions = new PositiveInteger( Integration.Implementation.DefaultCommMaxFailedSubmissions( learningStandard, singleSco, externalConfig ) );
            commCommitFrequency = new PositiveInteger( Integration.Implementation.DefaultCommCommitFrequency( learningStandard, singleSco, externalConfig ) );
            invalidMenuItemAction = Integration.Implementation.DefaultInvalidMenuItemAction( learningStandard, singleSco, externalConfig );
            alwaysFlowToFirstSco = Integration.Implementation.DefaultAlwaysFlowToFirstSco( learningStandard, singleSco, externalConfig );
            logoutCausesPlayerExit = Integration.Implementation.DefaultLogoutCausesPlayerExit( learningStandard, singleSco, externalConfig );
            resetRunTimeData = Integration.Implementation.DefaultResetRunTimeData( learningStandard, singleSco, externalConfig );
            offlineSynchMode = Integration.Implementation.DefaultOfflineSynchMode( learningStandard, singleSco, externalConfig );
            validateInteractionResponses = Integration.Implementation.DefaultValidateInteractionResponses( learningStandard, singleSco, externalConfig );
            lookaheadSequencerMode = Integration.Implementation.DefaultLookaheadSequencerMode( learningStandard, singleSco, externalConfig );
            scoreOverridesStatus = Integration.Implementation.DefaultScoreOverridesStatus( learningStandard, singleSco, externalConfig );
            allowCompleteStatusChange = Integration.Implementation.DefaultAllowCompleteStatusChange( learningStandard, singleSco, externalConfig );
            scaleRawScore = Integration.Implementation.DefaultScaleRawScore( learningStandard, singleSco, externalConfig );
            rollupEmptySetToUnknown = Integration.Implementation.DefaultRollupEmptySetToUnknown( learningStandard, singleSco, externalConfig );
            returnToLmsAction = Integration.Implementation.DefaultReturnToLmsAction( learningStandard, singleSco, externalConfig );
            useQuickLookaheadSequencer = Integration.Implementation.DefaultUseQuickLookaheadSequencer( learningStandard, singleSco, externalConfig );
            forceDisableRootChoice = Integration.Implementation.DefaultForceDisableRootChoice( learningStandard, singleSco, externalConfig );
            rollupRuntimeAtScoUnload = Integration.Implementation.DefaultRollupRuntimeAtScoUnload( learningStandard, singleSco, externalConfig );
            forceObjectiveCompletionSetByContent = Integration.Implementation.DefaultForceObjectiveCompletionSetByContent( learningStandard, singleSco, externalConfig );
            invokeRollupAtSuspendAll = Integration.Implementation.DefaultInvokeRollupAtSuspendAll( learningStandard, singleSco, externalConfig );
            completionStatOfFailedSuccessStat = Integration.Implementation.DefaultCompletionStatOfFailedSuccessStat( learningStandard, singleSco, externalConfig );
            satisfiedCausesCompletion = Integration.Implementation.DefaultSatisfiedCausesCompletion( learningStandard, singleSco, externalConfig );
            makeStudentPrefsGlobalToCourse = Integration.Implementation.DefaultMakeStudentPrefsGlobalToCourse( learningStandard, singleSco, externalConfig );
            launchCompletedRegsAsNoCredit = Integration.Implementation.DefaultLaunchCompletedRegsAsNoCredit( learningStandard, singleSco, externalConfig );
            // The tracking heuristics are set through their properties; these are plain
            // pass-throughs, so the effect matches assigning the fields.
            IsCompletionTracked = Integration.Implementation.DefaultIsCompletionTracked( learningStandard, singleSco, externalConfig );
            IsSatisfactionTracked = Integration.Implementation.DefaultSatisfactionTracked( learningStandard, singleSco, externalConfig );
            IsScoreTracked = Integration.Implementation.DefaultIsScoreTracked( learningStandard, singleSco, externalConfig );
            IsIncompleteScoreMeaningful = Integration.Implementation.DefaultIsIncompleteScoreMeaningful( learningStandard, singleSco, externalConfig );
            IsIncompleteSatisfactionMeaningful = Integration.Implementation.DefaultIsIncompleteSatisfactionMeaningful( learningStandard, singleSco, externalConfig );
            // The two integer limits are wrapped in PositiveInteger like the window sizes above.
            suspendDataMaxLength = new PositiveInteger( Integration.Implementation.DefaultSuspendDataMaxLength( learningStandard, singleSco, externalConfig ) );
            timeLimit = new PositiveInteger( Integration.Implementation.DefaultTimeLimit( learningStandard, singleSco, externalConfig ) );
        }

        /// <summary>
        /// Renders the settings as a script constructor call, new PackageProperties(...), with one
        /// positional argument per line. The order of the appends is the argument order, so adding
        /// or moving a setting changes every later argument's position. Yes/no settings are written
        /// as booleans, and enumerated settings as text.
        /// </summary>
        public override string ToJavaScriptObject( string tabPrefix )
        {
            StringBuilder strReturn = new StringBuilder();

            // A CRLF follows the opening call and every argument, so the output keeps Windows line
            // endings.
            strReturn.Append( "new PackageProperties (\r\n" );
            // Arguments are indented one tab deeper than the caller's prefix; the closing
            // parenthesis also uses this deeper prefix.
            tabPrefix += "\t";
            // Yes/no values are converted with ToBoolean so that JavaScript.Write receives real
            // booleans.
            strReturn.Append( tabPrefix + JavaScript.Write( showFinishButton.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( showCloseItem.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( showHelp.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( showProgressBar.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( useMeasureProgressBar.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( showCourseStructure.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( courseStructureStartsOpen.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( showNavBar.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( showTitleBar.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( enableFlowNav.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( enableChoiceNav.ToBoolean() ) + ", \r\n" );
            // The PositiveInteger wrappers are passed straight to JavaScript.Write without
            // ToString.
            strReturn.Append( tabPrefix + JavaScript.Write( desiredWidth ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( desiredHeight ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( desiredFullScreen.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( requiredWidth ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( requiredHeight ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( requiredFullScreen.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( courseStructureWidth ) + ", \r\n" );
            // Launch types and exit actions use the wrapper's own ToString.
            strReturn.Append( tabPrefix + JavaScript.Write( scoLaunchType.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( playerLaunchType.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoSatisfiedNormalExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoSatisfiedSuspendExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoSatisfiedTimeoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoSatisfiedLogoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoNotSatisfiedNormalExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoNotSatisfiedSuspendExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoNotSatisfiedTimeoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( intermediateScoNotSatisfiedLogoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseSatisfiedNormalExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseSatisfiedSuspendExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseSatisfiedTimeoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseSatisfiedLogoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseNotSatisfiedNormalExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseNotSatisfiedSuspendExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseNotSatisfiedTimeoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( finalScoCourseNotSatisfiedLogoutExitAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( preventRightClick.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( preventWindowResize.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( isAvailableOffline.ToBoolean() ) + ", \r\n" );
            // Status display uses the wrapper's ToString, while the two rollup modes below use
            // their Value's ToString.
            strReturn.Append( tabPrefix + JavaScript.Write( statusDisplayPreference.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( scoreRollupMode.Value.ToString() ) + ", \r\n" );
            // The scoring-object count is written raw, so int.MinValue can appear here for
            // non-fixed-average modes.
            strReturn.Append( tabPrefix + JavaScript.Write( scoreRollupMode.NumberOfScoringObjects ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( statusRollupMode.Value.ToString() ) + ", \r\n" );
            // The threshold is written without RoundDoubleProperty, so double.MinValue is passed
            // through unchanged.
            strReturn.Append( tabPrefix + JavaScript.Write( statusRollupMode.ThresholdScore ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( applyRollupStatusToSuccess.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( firstScoIsPretest.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( WrapScoWindowWithApi.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( FinishCausesImmediateCommit.ToBoolean() ) + ", \r\n" );
            // Debug flags are already booleans and need no conversion.
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.ControlAudit ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.ControlDetailed ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.RteAudit ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.RteDetailed ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.SequencingAudit ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.SequencingDetailed ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.SequencingSimple ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.LookAheadAudit ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.LookAheadDetailed ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( DebugInfoToCapture.IncludeTimestamps ) + ", \r\n" );
            // History and communication arguments follow, then the remaining behaviour settings in
            // field order.
            strReturn.Append( tabPrefix + JavaScript.Write( CaptureHistory.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( CaptureHistoryDetailed.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( commMaxFailedSubmissions ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( commCommitFrequency ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( invalidMenuItemAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( alwaysFlowToFirstSco.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( logoutCausesPlayerExit.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( resetRunTimeData.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( validateInteractionResponses.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( lookaheadSequencerMode.Value.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( scoreOverridesStatus.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( allowCompleteStatusChange.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( scaleRawScore.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( rollupEmptySetToUnknown.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( returnToLmsAction.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( useQuickLookaheadSequencer.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( forceDisableRootChoice.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( rollupRuntimeAtScoUnload.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( forceObjectiveCompletionSetByContent.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( invokeRollupAtSuspendAll.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( completionStatOfFailedSuccessStat.ToString() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( satisfiedCausesCompletion.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( makeStudentPrefsGlobalToCourse.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( launchCompletedRegsAsNoCredit.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( IsCompletionTracked.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( IsSatisfactionTracked.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( IsScoreTracked.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( IsIncompleteScoreMeaningful.ToBoolean() ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( IsIncompleteSatisfactionMeaningful.ToBoolean() ) + ", \r\n" );
            // The two integer limits are passed as PositiveInteger wrappers, like the window
            // sizes.
            strReturn.Append( tabPrefix + JavaScript.Write( suspendDataMaxLength ) + ", \r\n" );
            strReturn.Append( tabPrefix + JavaScript.Write( timeLimit ) + ", \r\n" );
            // The final argument has no trailing comma before the closing parenthesis.
            strReturn.Append( tabPrefix + JavaScript.Write( this.InternetExplorerCompatibilityMode.ToString() ) + "\r\n" );
            strReturn.Append( tabPrefix + ")" );

            // Returned without a trailing line break after the closing parenthesis.
            return strReturn.ToString();
        }

        /// <summary>
        /// Serialises the settings as a standalone namespaced document and returns its outer XML
        /// text. Sections and element names match what MapFromXmlElement reads, including the
        /// appearence spelling. Only values with non-empty text are written, in lower case. No rsop
        /// section is produced, and the two rollup helper values appear only for the modes that use
        /// them.
        /// </summary>
        public string ToXml()
        {
            // The root element and its default namespace come from a literal string, so changing
            // PACKAGE_PROPERTIES_URI also means changing this string.
            string schemaHeader = "<ScormEnginePackageProperties xmlns='http://www.vendor.example/xsd/ScormEnginePackageProperties'></ScormEnginePackageProperties>";
            // The header is parsed through the project's XML loader, and the resulting root is the
            // parent for every section below.
            XmlDocument returnDoc = XmlSafety.LoadUntrustedXmlFromString( schemaHeader );

            // A fixed generator comment is placed as the first child of the root.
            XmlComment genComment = returnDoc.CreateComment( "Generated by Engine - Example Vendor - www.vendor.example" );
            returnDoc.DocumentElement.AppendChild( genComment );

            // Every child element is created in PACKAGE_PROPERTIES_URI so it shares the root's
            // default namespace.
            XmlElement controls = returnDoc.CreateElement( "controls", PACKAGE_PROPERTIES_URI );
            returnDoc.DocumentElement.AppendChild( controls );

            AppendElementForProperty( controls, showFinishButton, "showFinishButton" );
            AppendElementForProperty( controls, showCloseItem, "showCloseItem" );
            AppendElementForProperty( controls, showHelp, "showHelp" );
            AppendElementForProperty( controls, showProgressBar, "showProgressBar" );
            AppendElementForProperty( controls, useMeasureProgressBar, "useMeasureProgressBar" );
            AppendElementForProperty( controls, showCourseStructure, "showCourseStructure" );
            AppendElementForProperty( controls, courseStructureStartsOpen, "courseStructureStartsOpen" );
            AppendElementForProperty( controls, showNavBar, "showNavBar" );
            AppendElementForProperty( controls, showTitleBar, "showTitleBar" );
            AppendElementForProperty( controls, enableFlowNav, "enableFlowNav" );
            AppendElementForProperty( controls, enableChoiceNav, "enableChoiceNav" );
            // Status display and root-choice disabling go under controls, matching where the
            // parser reads them.
            AppendElementForProperty( controls, StatusDisplayPreference, "statusDisplay" );
            AppendElementForProperty( controls, ForceDisableRootChoice, "forceDisableRootChoice" );

            // Written with the misspelling that MapFromXmlElement checks first.
            XmlElement appearance = returnDoc.CreateElement( "appearence", PACKAGE_PROPERTIES_URI );
            returnDoc.DocumentElement.AppendChild( appearance );

            // The panel width is written before displayStage, directly under appearance.
            AppendElementForProperty( appearance, courseStructureWidth, "courseStructureWidth" );
            // displayStage holds desired and required groups with the width, height and fullscreen
            // names the parser expects.
            XmlElement displayStage = returnDoc.CreateElement( "displayStage", PACKAGE_PROPERTIES_URI );
            appearance.AppendChild( displayStage );
            XmlElement desiredWindSize = returnDoc.CreateElement( "desired", PACKAGE_PROPERTIES_URI );
            displayStage.AppendChild( desiredWindSize );
            AppendElementForProperty( desiredWindSize, desiredWidth, "width" );
            AppendElementForProperty( desiredWindSize, desiredHeight, "height" );
            AppendElementForProperty( desiredWindSize, desiredFullScreen, "fullscreen" );
            XmlElement requiredWindSize = returnDoc.CreateElement( "required", PACKAGE_PROPERTIES_URI );
            displayStage.AppendChild( requiredWindSize );
            AppendElementForProperty( requiredWindSize, requiredWidth, "width" );
            AppendElementForProperty( requiredWindSize, requiredHeight, "height" );
            AppendElementForProperty( requiredWindSize, requiredFullScreen, "fullscreen" );

            XmlElement behavior = returnDoc.CreateElement( "behavior", PACKAGE_PROPERTIES_URI );
            returnDoc.DocumentElement.AppendChild( behavior );

            // The right-click setting is written under the disableRightClick name so it reads back
            // into PreventRightClick.
            AppendElementForProperty( behavior, preventRightClick, "disableRightClick" );
            AppendElementForProperty( behavior, preventWindowResize, "preventWindowResize" );
            AppendElementForProperty( behavior, isAvailableOffline, "isAvailableOffline" );
            AppendElementForProperty( behavior, scoreRollupMode, "scoreRollupMode" );
            // The count is written only for fixed average, which is the only mode the parser reads
            // it for.
            if( scoreRollupMode.Value == ScoreRollupMethodValue.FIXED_AVERAGE )
                AppendElementForProperty( behavior, scoreRollupMode.NumberOfScoringObjects, "numberOfScoringObjects" );
            AppendElementForProperty( behavior, statusRollupMode, "statusRollupMode" );
            // The threshold is written only for the two threshold modes, rounded to four places,
            // for example 0.8.
            if( statusRollupMode.Value == StatusRollupMethodValue.COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET || statusRollupMode.Value == StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET )
                AppendElementForProperty( behavior, PackageProperties.RoundDoubleProperty( statusRollupMode.ThresholdScore ), "thresholdScoreForCompletion" );
            AppendElementForProperty( behavior, applyRollupStatusToSuccess, "applyRollupStatusToSuccess" );
            AppendElementForProperty( behavior, firstScoIsPretest, "firstScoIsPretest" );
            AppendElementForProperty( behavior, finishCausesImmediateCommit, "finishCausesImmediateCommit" );
            // The compatibility mode is written under the short element name ieCompatibilityMode.
            AppendElementForProperty( behavior, this.InternetExplorerCompatibilityMode, "ieCompatibilityMode" );

            AppendElementForProperty( behavior, this.InvalidMenuItemAction, "invalidMenuItemAction" );
            AppendElementForProperty( behavior, AlwaysFlowToFirstSco, "alwaysFlowToFirstSco" );
            AppendElementForProperty( behavior, LogoutCausesPlayerExit, "logoutCausesPlayerExit" );
            // Uses the manifest names resetRtTiming and validateInteractionTypes so that the
            // output reads back into the right properties.
            AppendElementForProperty( behavior, ResetRunTimeData, "resetRtTiming" );
            AppendElementForProperty( behavior, ValidateInteractionResponses, "validateInteractionTypes" );
            AppendElementForProperty( behavior, this.LookaheadSequencerMode, "lookaheadSequencerMode" );
            AppendElementForProperty( behavior, ScoreOverridesStatus, "scoreOverridesStatus" );
            AppendElementForProperty( behavior, AllowCompleteStatusChange, "allowCompleteStatusChange" );
            AppendElementForProperty( behavior, ScaleRawScore, "scaleRawScore" );
            AppendElementForProperty( behavior, RollupEmptySetToUnknown, "rollupEmptySetToUnknown" );
            AppendElementForProperty( behavior, this.ReturnToLmsAction, "returnToLmsAction" );
            AppendElementForProperty( behavior, UseQuickLookaheadSequencer, "useQuickLookaheadSequencer" );

            AppendElementForProperty( behavior, RollupRuntimeAtScoUnload, "rollupRuntimeAtScoUnload" );
            AppendElementForProperty( behavior, ForceObjectiveCompletionSetByContent, "forceObjectiveCompletionSetByContent" );
            AppendElementForProperty( behavior, InvokeRollupAtSuspendAll, "invokeRollupAtSuspendAll" );
            AppendElementForProperty( behavior, CompletionStatOfFailedSuccessStat, "completionStatOfFailedSuccessStat" );
            AppendElementForProperty( behavior, SatisfiedCausesCompletion, "satisfiedCausesCompletion" );
            AppendElementForProperty( behavior, MakeStudentPrefsGlobalToCourse, "makeStudentPrefsGlobalToCourse" );
            AppendElementForProperty( behavior, LaunchCompletedRegsAsNoCredit, "launchCompletedRegsAsNoCredit" );
            // The integer limits are written from their PositiveInteger wrappers, through
            // ToString.
            AppendElementForProperty( behavior, SuspendDataMaxLength, "suspendDataMaxLength" );
            AppendElementForProperty( behavior, TimeLimit, "timeLimit" );

            // History, communications, debug, launch and exitActions are sub-sections appended to
            // behavior after its single-value elements.
            XmlElement history = returnDoc.CreateElement( "history", PACKAGE_PROPERTIES_URI );
            behavior.AppendChild( history );
            AppendElementForProperty( history, CaptureHistory, "captureHistory" );
            AppendElementForProperty( history, CaptureHistoryDetailed, "captureHistoryDetailed" );

            XmlElement communications = returnDoc.CreateElement( "communications", PACKAGE_PROPERTIES_URI );
            behavior.AppendChild( communications );
            AppendElementForProperty( communications, CommMaxFailedSubmissions, "maxFailedSubmissions" );
            AppendElementForProperty( communications, CommCommitFrequency, "commitFrequency" );

            // Debug flags are booleans, so bool.ToString followed by lower-casing writes true or
            // false.
            XmlElement debug = returnDoc.CreateElement( "debug", PACKAGE_PROPERTIES_URI );
            behavior.AppendChild( debug );
            AppendElementForProperty( debug, debugInfoToCapture.ControlAudit, "controlAudit" );
            AppendElementForProperty( debug, debugInfoToCapture.ControlDetailed, "controlDetailed" );
            AppendElementForProperty( debug, debugInfoToCapture.RteAudit, "runtimeAudit" );
            AppendElementForProperty( debug, debugInfoToCapture.RteDetailed, "runtimeDetailed" );
            AppendElementForProperty( debug, debugInfoToCapture.SequencingAudit, "sequencingAudit" );
            AppendElementForProperty( debug, debugInfoToCapture.SequencingDetailed, "sequencingDetailed" );
            AppendElementForProperty( debug, debugInfoToCapture.SequencingSimple, "sequencingSimple" );
            AppendElementForProperty( debug, debugInfoToCapture.LookAheadAudit, "lookaheadAudit" );
            AppendElementForProperty( debug, debugInfoToCapture.LookAheadDetailed, "lookaheadDetailed" );
            AppendElementForProperty( debug, debugInfoToCapture.IncludeTimestamps, "includeTimestamps" );

            // Launch settings are nested under behavior/launch, as the parser expects.
            XmlElement launch = returnDoc.CreateElement( "launch", PACKAGE_PROPERTIES_URI );
            behavior.AppendChild( launch );
            AppendElementForProperty( launch, ScoLaunchType, "sco" );
            AppendElementForProperty( launch, PlayerLaunchType, "player" );
            AppendElementForProperty( launch, WrapScoWindowWithApi, "wrapScoWindowWithApi" );

            // Exit actions are rebuilt in the intermediateSco/finalSco and satisfied/notSatisfied
            // nesting.
            XmlElement exitActions = returnDoc.CreateElement( "exitActions", PACKAGE_PROPERTIES_URI );
            behavior.AppendChild( exitActions );

            XmlElement intermediateSco = returnDoc.CreateElement( "intermediateSco", PACKAGE_PROPERTIES_URI );
            exitActions.AppendChild( intermediateSco );
            XmlElement satisfied = returnDoc.CreateElement( "satisfied", PACKAGE_PROPERTIES_URI );
            intermediateSco.AppendChild( satisfied );
            AppendElementForProperty( satisfied, IntermediateScoSatisfiedNormalExitAction, "normal" );
            AppendElementForProperty( satisfied, IntermediateScoSatisfiedSuspendExitAction, "suspend" );
            AppendElementForProperty( satisfied, IntermediateScoSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForProperty( satisfied, IntermediateScoSatisfiedLogoutExitAction, "logout" );

            XmlElement notSatisfied = returnDoc.CreateElement( "notSatisfied", PACKAGE_PROPERTIES_URI );
            intermediateSco.AppendChild( notSatisfied );
            AppendElementForProperty( notSatisfied, IntermediateScoNotSatisfiedNormalExitAction, "normal" );
            AppendElementForProperty( notSatisfied, IntermediateScoNotSatisfiedSuspendExitAction, "suspend" );
            AppendElementForProperty( notSatisfied, IntermediateScoNotSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForProperty( notSatisfied, IntermediateScoNotSatisfiedLogoutExitAction, "logout" );

            XmlElement finalSco = returnDoc.CreateElement( "finalSco", PACKAGE_PROPERTIES_URI );
            exitActions.AppendChild( finalSco );
            // The satisfied and notSatisfied variables are reused for new elements under finalSco;
            // the intermediate ones are already attached and are unaffected.
            satisfied = returnDoc.CreateElement( "satisfied", PACKAGE_PROPERTIES_URI );
            finalSco.AppendChild( satisfied );
            AppendElementForProperty( satisfied, FinalScoCourseSatisfiedNormalExitAction, "normal" );
            AppendElementForProperty( satisfied, FinalScoCourseSatisfiedSuspendExitAction, "suspend" );
            AppendElementForProperty( satisfied, FinalScoCourseSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForProperty( satisfied, FinalScoCourseSatisfiedLogoutExitAction, "logout" );

            notSatisfied = returnDoc.CreateElement( "notSatisfied", PACKAGE_PROPERTIES_URI );
            finalSco.AppendChild( notSatisfied );
            AppendElementForProperty( notSatisfied, FinalScoCourseNotSatisfiedNormalExitAction, "normal" );
            AppendElementForProperty( notSatisfied, FinalScoCourseNotSatisfiedSuspendExitAction, "suspend" );
            AppendElementForProperty( notSatisfied, FinalScoCourseNotSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForProperty( notSatisfied, FinalScoCourseNotSatisfiedLogoutExitAction, "logout" );

            // Heuristics sit at the root level beside controls, appearence and behavior.
            XmlElement heuristics = returnDoc.CreateElement( "heuristics", PACKAGE_PROPERTIES_URI );
            returnDoc.DocumentElement.AppendChild( heuristics );

            AppendElementForProperty( heuristics, IsCompletionTracked, "isCompletionTracked" );
            AppendElementForProperty( heuristics, IsSatisfactionTracked, "isSatisfactionTracked" );
            AppendElementForProperty( heuristics, IsScoreTracked, "isScoreTracked" );
            AppendElementForProperty( heuristics, IsIncompleteScoreMeaningful, "isIncompleteScoreMeaningful" );
            AppendElementForProperty( heuristics, IsIncompleteSatisfactionMeaningful, "isIncompleteSatisfactionMeaningful" );

            // OuterXml includes the root element and its namespace declaration.
            return returnDoc.OuterXml;
        }

        /// <summary>
        /// Copies every field from a settings object, wrapping each raw value in its value type;
        /// every Player-prefixed member maps to one field. This is the first step for the manifest
        /// constructor and the whole work of the settings constructors, so any value-type
        /// constructor that rejects a setting throws from here.
        /// </summary>
        private void InitializeFromSettings( IRegistrationSettings settings )
        {
            showFinishButton = new YesNo( settings.PlayerShowFinishButton );
            showCloseItem = new YesNo( settings.PlayerShowCloseItem );
            showHelp = new YesNo( settings.PlayerShowHelp );
            showProgressBar = new YesNo( settings.PlayerShowProgressBar );
            useMeasureProgressBar = new YesNo( settings.PlayerUseMeasureProgressBar );
            showCourseStructure = new YesNo( settings.PlayerShowCourseStructure );
            courseStructureStartsOpen = new YesNo( settings.PlayerCourseStructureStartsOpen );
            showNavBar = new YesNo( settings.PlayerShowNavBar );
            showTitleBar = new YesNo( settings.PlayerShowTitleBar );
            enableFlowNav = new YesNo( settings.PlayerEnableFlowNav );
            enableChoiceNav = new YesNo( settings.PlayerEnableChoiceNav );
            // Width and height settings are wrapped directly in PositiveInteger with no
            // short-range check, unlike manifest values.
            desiredWidth = new PositiveInteger( settings.PlayerDesiredWidth );
            desiredHeight = new PositiveInteger( settings.PlayerDesiredHeight );
            desiredFullScreen = new YesNo( settings.PlayerDesiredFullScreen );
            requiredWidth = new PositiveInteger( settings.PlayerRequiredWidth );
            requiredHeight = new PositiveInteger( settings.PlayerRequiredHeight );
            requiredFullScreen = new YesNo( settings.PlayerRequiredFullScreen );
            courseStructureWidth = new PositiveInteger( settings.PlayerCourseStructureWidth );
            scoLaunchType = new LaunchType( settings.PlayerScoLaunchType );
            // The player launch type is taken as configured; no TinCan rule is applied on this
            // path.
            playerLaunchType = new LaunchType( settings.PlayerLaunchType );
            intermediateScoSatisfiedNormalExitAction = new ExitAction( settings.PlayerIntermediateScoSatisfiedNormalExitAction );
            intermediateScoSatisfiedSuspendExitAction = new ExitAction( settings.PlayerIntermediateScoSatisfiedSuspendExitAction );
            intermediateScoSatisfiedTimeoutExitAction = new ExitAction( settings.PlayerIntermediateScoSatisfiedTimeoutExitAction );
            intermediateScoSatisfiedLogoutExitAction = new ExitAction( settings.PlayerIntermediateScoSatisfiedLogoutExitAction );
            intermediateScoNotSatisfiedNormalExitAction = new ExitAction( settings.PlayerIntermediateScoNotSatisfiedNormalExitAction );
            intermediateScoNotSatisfiedSuspendExitAction = new ExitAction( settings.PlayerIntermediateScoNotSatisfiedSuspendExitAction );
            intermediateScoNotSatisfiedTimeoutExitAction = new ExitAction( settings.PlayerIntermediateScoNotSatisfiedTimeoutExitAction );
            intermediateScoNotSatisfiedLogoutExitAction = new ExitAction( settings.PlayerIntermediateScoNotSatisfiedLogoutExitAction );
            finalScoCourseSatisfiedNormalExitAction = new ExitAction( settings.PlayerFinalScoCourseSatisfiedNormalExitAction );
            finalScoCourseSatisfiedSuspendExitAction = new ExitAction( settings.PlayerFinalScoCourseSatisfiedSuspendExitAction );
            finalScoCourseSatisfiedTimeoutExitAction = new ExitAction( settings.PlayerFinalScoCourseSatisfiedTimeoutExitAction );
            finalScoCourseSatisfiedLogoutExitAction = new ExitAction( settings.PlayerFinalScoCourseSatisfiedLogoutExitAction );
            finalScoCourseNotSatisfiedNormalExitAction = new ExitAction( settings.PlayerFinalScoCourseNotSatisfiedNormalExitAction );
            finalScoCourseNotSatisfiedSuspendExitAction = new ExitAction( settings.PlayerFinalScoCourseNotSatisfiedSuspendExitAction );
            finalScoCourseNotSatisfiedTimeoutExitAction = new ExitAction( settings.PlayerFinalScoCourseNotSatisfiedTimeoutExitAction );
            finalScoCourseNotSatisfiedLogoutExitAction = new ExitAction( settings.PlayerFinalScoCourseNotSatisfiedLogoutExitAction );
            preventRightClick = new YesNo( settings.PlayerPreventRightClick );
            preventWindowResize = new YesNo( settings.PlayerPreventWindowResize );
            isAvailableOffline = new YesNo( settings.PlayerIsAvailableOffline );
            statusDisplayPreference = new StatusDisplay( settings.PlayerStatusDisplayPreference );
            applyRollupStatusToSuccess = new YesNo( settings.PlayerApplyRollupStatusToSuccess );
            firstScoIsPretest = new YesNo( settings.PlayerFirstScoIsPretest );
            wrapScoWindowWithApi = new YesNo( settings.PlayerWrapScoWindowWithApi );
            finishCausesImmediateCommit = new YesNo( settings.PlayerFinishCausesImmediateCommit );
            // Debug flags are copied onto the existing debug object's members rather than
            // replacing it.
            debugInfoToCapture.ControlAudit = settings.PlayerDebugControlAudit;
            debugInfoToCapture.ControlDetailed = settings.PlayerDebugControlDetailed;
            debugInfoToCapture.RteAudit = settings.PlayerDebugRteAudit;
            debugInfoToCapture.RteDetailed = settings.PlayerDebugRteDetailed;
            debugInfoToCapture.SequencingAudit = settings.PlayerDebugSequencingAudit;
            debugInfoToCapture.SequencingDetailed = settings.PlayerDebugSequencingDetailed;
            debugInfoToCapture.SequencingSimple = settings.PlayerDebugSequencingSimple;
            debugInfoToCapture.LookAheadAudit = settings.PlayerDebugLookAheadAudit;
            debugInfoToCapture.LookAheadDetailed = settings.PlayerDebugLookAheadDetailed;
            debugInfoToCapture.IncludeTimestamps = settings.PlayerDebugIncludeTimestamps;
            captureHistory = new YesNo( settings.PlayerCaptureHistory );
            captureHistoryDetailed = new YesNo( settings.PlayerCaptureHistoryDetailed );
            commMaxFailedSubmissions = new PositiveInteger( settings.PlayerCommMaxFailedSubmissions );
            commCommitFrequency = new PositiveInteger( settings.PlayerCommCommitFrequency );
            invalidMenuItemAction = new InvalidMenuItemAction( settings.PlayerInvalidMenuItemAction );
            alwaysFlowToFirstSco = new YesNo( settings.PlayerAlwaysFlowToFirstSco );
            logoutCausesPlayerExit = new YesNo( settings.PlayerLogoutCausesPlayerExit );
            resetRunTimeData = new ResetRunTimeDataTiming( settings.PlayerResetRunTimeData );
            // The offline synchronisation mode comes only from settings here and is overridden
            // only by an rsop element in a manifest.
            offlineSynchMode = new RsopSynchMode( settings.PlayerOfflineSynchMode );
            validateInteractionResponses = new YesNo( settings.PlayerValidateInteractionResponses );
            lookaheadSequencerMode = new LookaheadSequencerMode( settings.PlayerLookaheadSequencerMode );
            scoreOverridesStatus = new YesNo( settings.PlayerScoreOverridesStatus );
            allowCompleteStatusChange = new YesNo( settings.PlayerAllowCompleteStatusChange );
            scaleRawScore = new YesNo( settings.PlayerScaleRawScore );
            rollupEmptySetToUnknown = new YesNo( settings.PlayerRollupEmptySetToUnknown );
            returnToLmsAction = new ReturnToLmsAction( settings.PlayerReturnToLmsAction );
            useQuickLookaheadSequencer = new YesNo( settings.PlayerUseQuickLookaheadSequencer );
            forceDisableRootChoice = new YesNo( settings.PlayerForceDisableRootChoice );
            rollupRuntimeAtScoUnload = new YesNo( settings.PlayerRollupRuntimeAtScoUnload );
            forceObjectiveCompletionSetByContent = new YesNo( settings.PlayerForceObjectiveCompletionSetByContent );
            invokeRollupAtSuspendAll = new YesNo( settings.PlayerInvokeRollupAtSuspendAll );
            completionStatOfFailedSuccessStat = new CompletionStatus( settings.PlayerCompletionStatOfFailedSuccessStat );
            satisfiedCausesCompletion = new YesNo( settings.PlayerSatisfiedCausesCompletion );
            makeStudentPrefsGlobalToCourse = new YesNo( settings.PlayerMakeStudentPrefsGlobalToCourse );
            launchCompletedRegsAsNoCredit = new YesNo( settings.PlayerLaunchCompletedRegsAsNoCredit );
            suspendDataMaxLength = new PositiveInteger( settings.PlayerSuspendDataMaxLength );
            timeLimit = new PositiveInteger( settings.PlayerTimeLimit );
            isCompletionTracked = new YesNo( settings.PlayerIsCompletionTracked );
            isSatisfactionTracked = new YesNo( settings.PlayerIsSatisfactionTracked );
            isScoreTracked = new YesNo( settings.PlayerIsScoreTracked );
            isIncompleteScoreMeaningful = new YesNo( settings.PlayerIsIncompleteScoreMeaningful );
            isIncompleteSatisfactionMeaningful = new YesNo( settings.PlayerIsIncompleteSatisfactionMeaningful );
            // Set through the property, which stores the value in ieCompatibilityMode.
            this.InternetExplorerCompatibilityMode = new InternetExplorerCompatibilityMode( settings.PlayerInternetExplorerCompatibilityMode );
            // The rollup modes are rebuilt from two settings each, a mode value plus its count or
            // threshold.
            scoreRollupMode = new ScoreRollupMethod( settings.PlayerScoreRollupModeValue, settings.PlayerScoreRollupModeNumberOfScoringObjects );
            statusRollupMode = new StatusRollupMethod( settings.PlayerStatusRollupModeValue, settings.PlayerStatusRollupModeThresholdScore );
        }

        /// <summary>
        /// Appends one namespaced child holding the lower-cased text of a value. Nulls and values
        /// whose ToString is empty are skipped, so such settings produce no element and a later
        /// parse keeps its own defaults for them.
        /// </summary>
        private static void AppendElementForProperty( XmlElement parent, object prop, string elementName )
        {
            // ToString is called twice, once for the empty test and once for the text, so the
            // value is expected to give the same text each time.
            if( prop != null && prop.ToString().Length > 0 )
            {
                XmlElement el = parent.OwnerDocument.CreateElement( elementName, PACKAGE_PROPERTIES_URI );
                // Lower-casing covers booleans (True becomes true) as well as enumerated names.
                el.InnerText = prop.ToString().ToLowerInvariant();
                parent.AppendChild( el );
            }
        }

        /// <summary>
        /// Builds a packageProperties element with no namespace, for inclusion in another document;
        /// the child names are the ones MapFromXmlElement looks for. Unlike ToXml it writes the
        /// rollup count and threshold in every case and adds an rsop section. The element is
        /// created by the given document but not attached to it.
        /// </summary>
        public XmlElement ToXmlElement( XmlDocument doc )
        {
            // Created by the caller's document, so the returned element can be appended to that
            // document without importing it.
            XmlElement elProps = doc.CreateElement( "packageProperties" );

            XmlElement controls = doc.CreateElement( "controls" );
            elProps.AppendChild( controls );
            AppendElementForPropertyNoUri( controls, ShowFinishButton, "showFinishButton" );
            AppendElementForPropertyNoUri( controls, ShowCloseItem, "showCloseItem" );
            AppendElementForPropertyNoUri( controls, ShowHelp, "showHelp" );
            AppendElementForPropertyNoUri( controls, ShowProgressBar, "showProgressBar" );
            AppendElementForPropertyNoUri( controls, UseMeasureProgressBar, "useMeasureProgressBar" );
            AppendElementForPropertyNoUri( controls, ShowCourseStructure, "showCourseStructure" );
            AppendElementForPropertyNoUri( controls, CourseStructureStartsOpen, "courseStructureStartsOpen" );
            AppendElementForPropertyNoUri( controls, ShowNavBar, "showNavBar" );
            AppendElementForPropertyNoUri( controls, ShowTitleBar, "showTitleBar" );
            AppendElementForPropertyNoUri( controls, EnableFlowNav, "enableFlowNav" );
            AppendElementForPropertyNoUri( controls, EnableChoiceNav, "enableChoiceNav" );
            AppendElementForPropertyNoUri( controls, StatusDisplayPreference, "statusDisplay" );
            AppendElementForPropertyNoUri( controls, ForceDisableRootChoice, "forceDisableRootChoice" );

            // Same appearence spelling as ToXml, so the parser's first lookup finds it.
            XmlElement appearance = doc.CreateElement( "appearence" );
            elProps.AppendChild( appearance );
            AppendElementForPropertyNoUri( appearance, CourseStructureWidth, "courseStructureWidth" );
            XmlElement displayStage = doc.CreateElement( "displayStage" );
            appearance.AppendChild( displayStage );
            XmlElement desiredWindSize = doc.CreateElement( "desired" );
            displayStage.AppendChild( desiredWindSize );
            AppendElementForPropertyNoUri( desiredWindSize, DesiredWidth, "width" );
            AppendElementForPropertyNoUri( desiredWindSize, DesiredHeight, "height" );
            AppendElementForPropertyNoUri( desiredWindSize, DesiredFullScreen, "fullscreen" );
            XmlElement requiredWindSize = doc.CreateElement( "required" );
            displayStage.AppendChild( requiredWindSize );
            AppendElementForPropertyNoUri( requiredWindSize, RequiredWidth, "width" );
            AppendElementForPropertyNoUri( requiredWindSize, RequiredHeight, "height" );
            AppendElementForPropertyNoUri( requiredWindSize, RequiredFullScreen, "fullscreen" );

            XmlElement behavior = doc.CreateElement( "behavior" );
            elProps.AppendChild( behavior );

            AppendElementForPropertyNoUri( behavior, PreventRightClick, "disableRightClick" );
            AppendElementForPropertyNoUri( behavior, PreventWindowResize, "preventWindowResize" );
            AppendElementForPropertyNoUri( behavior, IsAvailableOffline, "isAvailableOffline" );
            AppendElementForPropertyNoUri( behavior, ScoreRollupMode, "scoreRollupMode" );
            // A count of int.MinValue, used by modes without scoring objects, is written as 1; any
            // other count is written as is.
            AppendElementForPropertyNoUri( behavior, ScoreRollupMode.NumberOfScoringObjects != int.MinValue ? ScoreRollupMode.NumberOfScoringObjects : 1, "numberOfScoringObjects" );
            AppendElementForPropertyNoUri( behavior, StatusRollupMode, "statusRollupMode" );
            // Always written; double.MinValue is rounded to 0 and 0.833333 becomes 0.8333.
            AppendElementForPropertyNoUri( behavior, PackageProperties.RoundDoubleProperty( StatusRollupMode.ThresholdScore ), "thresholdScoreForCompletion" );
            AppendElementForPropertyNoUri( behavior, ApplyRollupStatusToSuccess, "applyRollupStatusToSuccess" );
            AppendElementForPropertyNoUri( behavior, FirstScoIsPretest, "firstScoIsPretest" );
            AppendElementForPropertyNoUri( behavior, FinishCausesImmediateCommit, "finishCausesImmediateCommit" );
            AppendElementForPropertyNoUri( behavior, this.InternetExplorerCompatibilityMode, "ieCompatibilityMode" );

            AppendElementForPropertyNoUri( behavior, this.InvalidMenuItemAction, "invalidMenuItemAction" );
            AppendElementForPropertyNoUri( behavior, AlwaysFlowToFirstSco, "alwaysFlowToFirstSco" );
            AppendElementForPropertyNoUri( behavior, LogoutCausesPlayerExit, "logoutCausesPlayerExit" );
            AppendElementForPropertyNoUri( behavior, ResetRunTimeData, "resetRtTiming" );
            AppendElementForPropertyNoUri( behavior, ValidateInteractionResponses, "validateInteractionTypes" );
            AppendElementForPropertyNoUri( behavior, this.LookaheadSequencerMode, "lookaheadSequencerMode" );
            AppendElementForPropertyNoUri( behavior, ScoreOverridesStatus, "scoreOverridesStatus" );
            AppendElementForPropertyNoUri( behavior, AllowCompleteStatusChange, "allowCompleteStatusChange" );
            AppendElementForPropertyNoUri( behavior, ScaleRawScore, "scaleRawScore" );
            AppendElementForPropertyNoUri( behavior, RollupEmptySetToUnknown, "rollupEmptySetToUnknown" );
            AppendElementForPropertyNoUri( behavior, this.ReturnToLmsAction, "returnToLmsAction" );
            AppendElementForPropertyNoUri( behavior, UseQuickLookaheadSequencer, "useQuickLookaheadSequencer" );

            AppendElementForPropertyNoUri( behavior, RollupRuntimeAtScoUnload, "rollupRuntimeAtScoUnload" );
            AppendElementForPropertyNoUri( behavior, ForceObjectiveCompletionSetByContent, "forceObjectiveCompletionSetByContent" );
            AppendElementForPropertyNoUri( behavior, InvokeRollupAtSuspendAll, "invokeRollupAtSuspendAll" );
            AppendElementForPropertyNoUri( behavior, CompletionStatOfFailedSuccessStat, "completionStatOfFailedSuccessStat" );
            AppendElementForPropertyNoUri( behavior, SatisfiedCausesCompletion, "satisfiedCausesCompletion" );
            AppendElementForPropertyNoUri( behavior, MakeStudentPrefsGlobalToCourse, "makeStudentPrefsGlobalToCourse" );
            AppendElementForPropertyNoUri( behavior, LaunchCompletedRegsAsNoCredit, "launchCompletedRegsAsNoCredit" );
            AppendElementForPropertyNoUri( behavior, SuspendDataMaxLength, "suspendDataMaxLength" );
            AppendElementForPropertyNoUri( behavior, TimeLimit, "timeLimit" );

            XmlElement history = doc.CreateElement( "history" );
            behavior.AppendChild( history );
            AppendElementForPropertyNoUri( history, CaptureHistory, "captureHistory" );
            AppendElementForPropertyNoUri( history, CaptureHistoryDetailed, "captureHistoryDetailed" );

            XmlElement communications = doc.CreateElement( "communications" );
            behavior.AppendChild( communications );
            AppendElementForPropertyNoUri( communications, CommMaxFailedSubmissions, "maxFailedSubmissions" );
            AppendElementForPropertyNoUri( communications, CommCommitFrequency, "commitFrequency" );

            XmlElement debug = doc.CreateElement( "debug" );
            behavior.AppendChild( debug );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.ControlAudit, "controlAudit" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.ControlDetailed, "controlDetailed" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.RteAudit, "runtimeAudit" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.RteDetailed, "runtimeDetailed" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.SequencingAudit, "sequencingAudit" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.SequencingDetailed, "sequencingDetailed" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.SequencingSimple, "sequencingSimple" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.LookAheadAudit, "lookaheadAudit" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.LookAheadDetailed, "lookaheadDetailed" );
            AppendElementForPropertyNoUri( debug, debugInfoToCapture.IncludeTimestamps, "includeTimestamps" );

            XmlElement launch = doc.CreateElement( "launch" );
            behavior.AppendChild( launch );
            AppendElementForPropertyNoUri( launch, ScoLaunchType, "sco" );
            AppendElementForPropertyNoUri( launch, PlayerLaunchType, "player" );
            AppendElementForPropertyNoUri( launch, WrapScoWindowWithApi, "wrapScoWindowWithApi" );

            XmlElement exitActions = doc.CreateElement( "exitActions" );
            behavior.AppendChild( exitActions );

            XmlElement intermediateSco = doc.CreateElement( "intermediateSco" );
            exitActions.AppendChild( intermediateSco );
            XmlElement satisfied = doc.CreateElement( "satisfied" );
            intermediateSco.AppendChild( satisfied );
            AppendElementForPropertyNoUri( satisfied, IntermediateScoSatisfiedNormalExitAction, "normal" );
            AppendElementForPropertyNoUri( satisfied, IntermediateScoSatisfiedSuspendExitAction, "suspend" );
            AppendElementForPropertyNoUri( satisfied, IntermediateScoSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForPropertyNoUri( satisfied, IntermediateScoSatisfiedLogoutExitAction, "logout" );

            XmlElement notSatisfied = doc.CreateElement( "notSatisfied" );
            intermediateSco.AppendChild( notSatisfied );
            AppendElementForPropertyNoUri( notSatisfied, IntermediateScoNotSatisfiedNormalExitAction, "normal" );
            AppendElementForPropertyNoUri( notSatisfied, IntermediateScoNotSatisfiedSuspendExitAction, "suspend" );
            AppendElementForPropertyNoUri( notSatisfied, IntermediateScoNotSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForPropertyNoUri( notSatisfied, IntermediateScoNotSatisfiedLogoutExitAction, "logout" );

            XmlElement finalSco = doc.CreateElement( "finalSco" );
            exitActions.AppendChild( finalSco );
            satisfied = doc.CreateElement( "satisfied" );
            finalSco.AppendChild( satisfied );
            AppendElementForPropertyNoUri( satisfied, FinalScoCourseSatisfiedNormalExitAction, "normal" );
            AppendElementForPropertyNoUri( satisfied, FinalScoCourseSatisfiedSuspendExitAction, "suspend" );
            AppendElementForPropertyNoUri( satisfied, FinalScoCourseSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForPropertyNoUri( satisfied, FinalScoCourseSatisfiedLogoutExitAction, "logout" );

            notSatisfied = doc.CreateElement( "notSatisfied" );
            finalSco.AppendChild( notSatisfied );
            AppendElementForPropertyNoUri( notSatisfied, FinalScoCourseNotSatisfiedNormalExitAction, "normal" );
            AppendElementForPropertyNoUri( notSatisfied, FinalScoCourseNotSatisfiedSuspendExitAction, "suspend" );
            AppendElementForPropertyNoUri( notSatisfied, FinalScoCourseNotSatisfiedTimeoutExitAction, "timeout" );
            AppendElementForPropertyNoUri( notSatisfied, FinalScoCourseNotSatisfiedLogoutExitAction, "logout" );

            // The rsop section carries the offline synchronisation mode, read back through
            // rsop/offlineSynchMode.
            XmlElement rsop = doc.CreateElement( "rsop" );
            elProps.AppendChild( rsop );
            AppendElementForPropertyNoUri( rsop, OfflineSynchMode, "offlineSynchMode" );

            XmlElement heuristics = doc.CreateElement( "heuristics" );
            elProps.AppendChild( heuristics );

            AppendElementForPropertyNoUri( heuristics, IsCompletionTracked, "isCompletionTracked" );
            AppendElementForPropertyNoUri( heuristics, IsSatisfactionTracked, "isSatisfactionTracked" );
            AppendElementForPropertyNoUri( heuristics, IsScoreTracked, "isScoreTracked" );
            AppendElementForPropertyNoUri( heuristics, IsIncompleteScoreMeaningful, "isIncompleteScoreMeaningful" );
            AppendElementForPropertyNoUri( heuristics, IsIncompleteSatisfactionMeaningful, "isIncompleteSatisfactionMeaningful" );

            // The caller decides where to attach the element.
            return elProps;
        }

        /// <summary>
        /// Same skip-if-empty and lower-casing rules as AppendElementForProperty, but the child is
        /// created with no namespace to match ToXmlElement.
        /// </summary>
        private static void AppendElementForPropertyNoUri( XmlElement parent, object prop, string elementName )
        {
            if( prop != null && prop.ToString().Length > 0 )
            {
                XmlElement el = parent.OwnerDocument.CreateElement( elementName );
                el.InnerText = prop.ToString().ToLowerInvariant();
                parent.AppendChild( el );
            }
        }

        #region Properties

        /// <summary>
        /// Each property below reads and writes its field directly with no validation, so a null or
        /// any value assigned here is stored as given and reaches the writers unchanged.
        /// </summary>
        public YesNo ShowFinishButton
        {
            get { return showFinishButton; }
            set { showFinishButton = value; }
        }

        public YesNo ShowCloseItem
        {
            get { return showCloseItem; }
            set { showCloseItem = value; }
        }

        public YesNo ShowHelp
        {
            get { return showHelp; }
            set { showHelp = value; }
        }

        public YesNo ShowProgressBar
        {
            get { return showProgressBar; }
            set { showProgressBar = value; }
        }

        public YesNo UseMeasureProgressBar
        {
            get { return useMeasureProgressBar; }
            set { useMeasureProgressBar = value; }
        }

        public YesNo ShowCourseStructure
        {
            get { return showCourseStructure; }
            set { showCourseStructure = value; }
        }

        public YesNo CourseStructureStartsOpen
        {
            get { return courseStructureStartsOpen; }
            set { courseStructureStartsOpen = value; }
        }

        public YesNo ShowNavBar
        {
            get { return showNavBar; }
            set { showNavBar = value; }
        }

        public YesNo ShowTitleBar
        {
            get { return showTitleBar; }
            set { showTitleBar = value; }
        }

        public YesNo EnableFlowNav
        {
            get { return enableFlowNav; }
            set { enableFlowNav = value; }
        }

        public YesNo EnableChoiceNav
        {
            get { return enableChoiceNav; }
            set { enableChoiceNav = value; }
        }

        /// <summary>
        /// Size properties are the values that MapFromXmlElement assigns after its short-range
        /// parse.
        /// </summary>
        public PositiveInteger DesiredWidth
        {
            get { return desiredWidth; }
            set { desiredWidth = value; }
        }

        public PositiveInteger DesiredHeight
        {
            get { return desiredHeight; }
            set { desiredHeight = value; }
        }

        public YesNo DesiredFullScreen
        {
            get { return desiredFullScreen; }
            set { desiredFullScreen = value; }
        }

        public PositiveInteger RequiredWidth
        {
            get { return requiredWidth; }
            set { requiredWidth = value; }
        }

        public PositiveInteger RequiredHeight
        {
            get { return requiredHeight; }
            set { requiredHeight = value; }
        }

        public YesNo RequiredFullScreen
        {
            get { return requiredFullScreen; }
            set { requiredFullScreen = value; }
        }

        public PositiveInteger CourseStructureWidth
        {
            get { return courseStructureWidth; }
            set { courseStructureWidth = value; }
        }

        /// <summary>
        /// Set from behavior/launch/sco in a manifest.
        /// </summary>
        public LaunchType ScoLaunchType
        {
            get { return scoLaunchType; }
            set { scoLaunchType = value; }
        }


        /// <summary>
        /// On the defaults path this is a new window for TinCan; the setter applies no such rule.
        /// </summary>
        public LaunchType PlayerLaunchType
        {
            get { return playerLaunchType; }
            set { playerLaunchType = value; }
        }

        /// <summary>
        /// The exit-action properties are the targets the parser assigns for each manifest slot.
        /// </summary>
        public ExitAction IntermediateScoSatisfiedNormalExitAction
        {
            get { return intermediateScoSatisfiedNormalExitAction; }
            set { intermediateScoSatisfiedNormalExitAction = value; }
        }

        public ExitAction IntermediateScoSatisfiedSuspendExitAction
        {
            get { return intermediateScoSatisfiedSuspendExitAction; }
            set { intermediateScoSatisfiedSuspendExitAction = value; }
        }

        public ExitAction IntermediateScoSatisfiedTimeoutExitAction
        {
            get { return intermediateScoSatisfiedTimeoutExitAction; }
            set { intermediateScoSatisfiedTimeoutExitAction = value; }
        }

        public ExitAction IntermediateScoSatisfiedLogoutExitAction
        {
            get { return intermediateScoSatisfiedLogoutExitAction; }
            set { intermediateScoSatisfiedLogoutExitAction = value; }
        }

        public ExitAction IntermediateScoNotSatisfiedNormalExitAction
        {
            get { return intermediateScoNotSatisfiedNormalExitAction; }
            set { intermediateScoNotSatisfiedNormalExitAction = value; }
        }

        public ExitAction IntermediateScoNotSatisfiedSuspendExitAction
        {
            get { return intermediateScoNotSatisfiedSuspendExitAction; }
            set { intermediateScoNotSatisfiedSuspendExitAction = value; }
        }

        public ExitAction IntermediateScoNotSatisfiedTimeoutExitAction
        {
            get { return intermediateScoNotSatisfiedTimeoutExitAction; }
            set { intermediateScoNotSatisfiedTimeoutExitAction = value; }
        }

        public ExitAction IntermediateScoNotSatisfiedLogoutExitAction
        {
            get { return intermediateScoNotSatisfiedLogoutExitAction; }
            set { intermediateScoNotSatisfiedLogoutExitAction = value; }
        }

        /// <summary>
        /// The final-SCO properties include Course in their names; the manifest slots under
        /// finalSco do not.
        /// </summary>
        public ExitAction FinalScoCourseSatisfiedNormalExitAction
        {
            get { return finalScoCourseSatisfiedNormalExitAction; }
            set { finalScoCourseSatisfiedNormalExitAction = value; }
        }

        public ExitAction FinalScoCourseSatisfiedSuspendExitAction
        {
            get { return finalScoCourseSatisfiedSuspendExitAction; }
            set { finalScoCourseSatisfiedSuspendExitAction = value; }
        }

        public ExitAction FinalScoCourseSatisfiedTimeoutExitAction
        {
            get { return finalScoCourseSatisfiedTimeoutExitAction; }
            set { finalScoCourseSatisfiedTimeoutExitAction = value; }
        }

        public ExitAction FinalScoCourseSatisfiedLogoutExitAction
        {
            get { return finalScoCourseSatisfiedLogoutExitAction; }
            set { finalScoCourseSatisfiedLogoutExitAction = value; }
        }

        public ExitAction FinalScoCourseNotSatisfiedNormalExitAction
        {
            get { return finalScoCourseNotSatisfiedNormalExitAction; }
            set { finalScoCourseNotSatisfiedNormalExitAction = value; }
        }

        public ExitAction FinalScoCourseNotSatisfiedSuspendExitAction
        {
            get { return finalScoCourseNotSatisfiedSuspendExitAction; }
            set { finalScoCourseNotSatisfiedSuspendExitAction = value; }
        }

        public ExitAction FinalScoCourseNotSatisfiedTimeoutExitAction
        {
            get { return finalScoCourseNotSatisfiedTimeoutExitAction; }
            set { finalScoCourseNotSatisfiedTimeoutExitAction = value; }
        }

        public ExitAction FinalScoCourseNotSatisfiedLogoutExitAction
        {
            get { return finalScoCourseNotSatisfiedLogoutExitAction; }
            set { finalScoCourseNotSatisfiedLogoutExitAction = value; }
        }

        /// <summary>
        /// Backed by preventRightClick and mapped to the disableRightClick element.
        /// </summary>
        public YesNo PreventRightClick
        {
            get { return preventRightClick; }
            set { preventRightClick = value; }
        }

        public YesNo PreventWindowResize
        {
            get { return preventWindowResize; }
            set { preventWindowResize = value; }
        }

        public YesNo IsAvailableOffline
        {
            get { return isAvailableOffline; }
            set { isAvailableOffline = value; }
        }

        /// <summary>
        /// Mapped to controls/statusDisplay.
        /// </summary>
        public StatusDisplay StatusDisplayPreference
        {
            get { return statusDisplayPreference; }
            set { statusDisplayPreference = value; }
        }

        /// <summary>
        /// The count inside this value is only used for fixed average; ToXml checks Value before
        /// writing it.
        /// </summary>
        public ScoreRollupMethod ScoreRollupMode
        {
            get { return scoreRollupMode; }
            set { scoreRollupMode = value; }
        }

        /// <summary>
        /// The threshold inside this value is only used for the two threshold modes and may be
        /// double.MinValue otherwise.
        /// </summary>
        public StatusRollupMethod StatusRollupMode
        {
            get { return statusRollupMode; }
            set { statusRollupMode = value; }
        }

        public YesNo ApplyRollupStatusToSuccess
        {
            get { return applyRollupStatusToSuccess; }
            set { applyRollupStatusToSuccess = value; }
        }

        public YesNo FirstScoIsPretest
        {
            get { return firstScoIsPretest; }
            set { firstScoIsPretest = value; }
        }

        public YesNo WrapScoWindowWithApi
        {
            get { return wrapScoWindowWithApi; }
            set { wrapScoWindowWithApi = value; }
        }

        public YesNo FinishCausesImmediateCommit
        {
            get { return finishCausesImmediateCommit; }
            set { finishCausesImmediateCommit = value; }
        }

        /// <summary>
        /// The only place that replaces the debug object as a whole; everything else in this class
        /// sets its members.
        /// </summary>
        public DebugToCapture DebugInfoToCapture
        {
            get { return debugInfoToCapture; }
            set { debugInfoToCapture = value; }
        }

        public YesNo CaptureHistory
        {
            get { return captureHistory; }
            set { captureHistory = value; }
        }

        public YesNo CaptureHistoryDetailed
        {
            get { return captureHistoryDetailed; }
            set { captureHistoryDetailed = value; }
        }

        public PositiveInteger CommMaxFailedSubmissions
        {
            get { return commMaxFailedSubmissions; }
            set { commMaxFailedSubmissions = value; }
        }

        public PositiveInteger CommCommitFrequency
        {
            get { return commCommitFrequency; }
            set { commCommitFrequency = value; }
        }

        public InvalidMenuItemAction InvalidMenuItemAction
        {
            get { return invalidMenuItemAction; }
            set { invalidMenuItemAction = value; }
        }

        public YesNo AlwaysFlowToFirstSco
        {
            get { return alwaysFlowToFirstSco; }
            set { alwaysFlowToFirstSco = value; }
        }

        public YesNo LogoutCausesPlayerExit
        {
            get { return logoutCausesPlayerExit; }
            set { logoutCausesPlayerExit = value; }
        }

        /// <summary>
        /// Mapped to the resetRtTiming element.
        /// </summary>
        public ResetRunTimeDataTiming ResetRunTimeData
        {
            get { return resetRunTimeData; }
            set { resetRunTimeData = value; }
        }

        /// <summary>
        /// Read from rsop, written by ToXmlElement and exported by BuildPropertiesKeyValueStore.
        /// </summary>
        public RsopSynchMode OfflineSynchMode
        {
            get { return offlineSynchMode; }
            set { offlineSynchMode = value; }
        }

        /// <summary>
        /// Mapped to the validateInteractionTypes element.
        /// </summary>
        public YesNo ValidateInteractionResponses
        {
            get { return validateInteractionResponses; }
            set { validateInteractionResponses = value; }
        }

        public LookaheadSequencerMode LookaheadSequencerMode
        {
            get { return lookaheadSequencerMode; }
            set { lookaheadSequencerMode = value; }
        }

        public YesNo ScoreOverridesStatus
        {
            get { return scoreOverridesStatus; }
            set { scoreOverridesStatus = value; }
        }

        public YesNo AllowCompleteStatusChange
        {
            get { return allowCompleteStatusChange; }
            set { allowCompleteStatusChange = value; }
        }

        public YesNo ScaleRawScore
        {
            get { return scaleRawScore; }
            set { scaleRawScore = value; }
        }

        public YesNo RollupEmptySetToUnknown
        {
            get { return rollupEmptySetToUnknown; }
            set { rollupEmptySetToUnknown = value; }
        }

        /// <summary>
        /// Mapped to behavior/returnToLmsAction.
        /// </summary>
        public ReturnToLmsAction ReturnToLmsAction
        {
            get { return returnToLmsAction; }
            set { returnToLmsAction = value; }
        }

        public YesNo UseQuickLookaheadSequencer
        {
            get { return useQuickLookaheadSequencer; }
            set { useQuickLookaheadSequencer = value; }
        }

        public YesNo ForceDisableRootChoice
        {
            get { return forceDisableRootChoice; }
            set { forceDisableRootChoice = value; }
        }

        public YesNo RollupRuntimeAtScoUnload
        {
            get { return rollupRuntimeAtScoUnload; }
            set { rollupRuntimeAtScoUnload = value; }
        }

        public YesNo ForceObjectiveCompletionSetByContent
        {
            get { return forceObjectiveCompletionSetByContent; }
            set { forceObjectiveCompletionSetByContent = value; }
        }

        public YesNo InvokeRollupAtSuspendAll
        {
            get { return invokeRollupAtSuspendAll; }
            set { invokeRollupAtSuspendAll = value; }
        }

        /// <summary>
        /// Mapped to behavior/completionStatOfFailedSuccessStat and parsed by CompletionStatus.
        /// </summary>
        public CompletionStatus CompletionStatOfFailedSuccessStat
        {
            get { return completionStatOfFailedSuccessStat; }
            set { completionStatOfFailedSuccessStat = value; }
        }

        public YesNo SatisfiedCausesCompletion
        {
            get { return satisfiedCausesCompletion; }
            set { satisfiedCausesCompletion = value; }
        }

        public YesNo MakeStudentPrefsGlobalToCourse
        {
            get { return makeStudentPrefsGlobalToCourse; }
            set { makeStudentPrefsGlobalToCourse = value; }
        }

        public YesNo LaunchCompletedRegsAsNoCredit
        {
            get { return launchCompletedRegsAsNoCredit; }
            set { launchCompletedRegsAsNoCredit = value; }
        }

        /// <summary>
        /// Parsed with int.Parse from the manifest, with separate warnings for format, overflow and
        /// rejection.
        /// </summary>
        public PositiveInteger SuspendDataMaxLength
        {
            get { return suspendDataMaxLength; }
            set { suspendDataMaxLength = value; }
        }

        public PositiveInteger TimeLimit
        {
            get { return timeLimit; }
            set { timeLimit = value; }
        }

        /// <summary>
        /// The tracking properties are set through these setters in InitializePackageProperties and
        /// partly in the parser.
        /// </summary>
        public YesNo IsCompletionTracked
        {
            get { return isCompletionTracked; }
            set { isCompletionTracked = value; }
        }

        public YesNo IsSatisfactionTracked
        {
            get { return isSatisfactionTracked; }
            set { isSatisfactionTracked = value; }
        }

        public YesNo IsScoreTracked
        {
            get { return isScoreTracked; }
            set { isScoreTracked = value; }
        }

        public YesNo IsIncompleteScoreMeaningful
        {
            get { return isIncompleteScoreMeaningful; }
            set { isIncompleteScoreMeaningful = value; }
        }

        public YesNo IsIncompleteSatisfactionMeaningful
        {
            get { return isIncompleteSatisfactionMeaningful; }
            set { isIncompleteSatisfactionMeaningful = value; }
        }

        /// <summary>
        /// The property name differs from its field ieCompatibilityMode and from the
        /// ieCompatibilityMode element name.
        /// </summary>
        public InternetExplorerCompatibilityMode InternetExplorerCompatibilityMode
        {
            get { return ieCompatibilityMode; }
            set { ieCompatibilityMode = value; }
        }

        /// <summary>
        /// Normalises a double for output: double.MinValue, the marker for "no threshold", becomes
        /// 0.0, and other values are rounded to four decimal places, so 0.833333 becomes 0.8333.
        /// Used by the store and both XML writers but not by ToJavaScriptObject.
        /// </summary>
        private static double RoundDoubleProperty( double propValue )
        {
            // Round to 4 decimal places for consistency.
            return Math.Round( (propValue != double.MinValue ? propValue : 0.0), 4 );
        }

        #endregion
    }
}
