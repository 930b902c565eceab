/*
 * Delivers course content to learners: it creates registrations, builds the AttemptInfo a player
 * needs for a real launch or a preview, stores the runtime data the player posts back, and keeps
 * launch history and AICC sessions current. Most decisions are handed to the shared Integration,
 * Persist, Retrieve, ScormEngineManager and DispatchManager implementations, so this class mainly
 * fixes the order of those calls. A normal launch runs GetAttemptInfo first, which may add a
 * launch history row and update AICC sessions. One or more PersistRuntimeData calls follow; each
 * updates runtime data, releases any held lock, rolls up and then updates the history row named in
 * the posted XML. Concurrent launches are detected from open history rows, and stale ones are
 * closed by stamping exit times. The class itself keeps only a static logger and a static timer,
 * shared by every instance.
 */
using System;
using System.Collections;
using System.Threading;
using System.Web;
using System.Xml;
using Metrics;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Metrics;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Logic.TinCan;


namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Public members are virtual so a subclass can replace single steps; internal calls such as
    /// GetRegistration, GetPackageInfoFromExternalPackageId and ForceExitTimeForOutstandingLaunches
    /// go through virtual dispatch and pick up such overrides.
    /// </summary>
    public class DefaultDeliveryImplementation : IDeliveryImplementation 
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DefaultDeliveryImplementation));
        /// <summary>
        /// Timer shared by all instances and threads; every PersistRuntimeData overload opens a
        /// context on it.
        /// </summary>
        private static Metrics.Timer PersistRuntimeDataTimer = MetricsUtil.BuildTimer("course_runtime_operations", "operation", "persist_runtime_data");

        public virtual bool DoesRegistrationExist(ExternalRegistrationId externalRegistrationId,
            ExternalConfiguration externalConfig)
        {
            // Answered entirely by the integration layer; nothing is read from the request cache
            // here, although CreateNewRegistration writes registration-exists entries into it.
            return Integration.Implementation.DoesRegistrationExist(externalRegistrationId, externalConfig);
        }

        public virtual Registration CreateNewRegistration(ExternalRegistrationId externalRegistrationId,
            string xApiRegistrationId, ExternalPackageId externalPackageId, bool forCredit, string updateBy,
            ExternalConfiguration externalConfig)
        {
            // A null or empty xApi id is allowed and skipped; a non-empty one must pass the UUID
            // check, and the value is passed through LogRedactor before it goes into the exception
            // message.
            if ((!string.IsNullOrEmpty(xApiRegistrationId)) && (!ValidationHelper.IsValidUUID(xApiRegistrationId)))
            {
                throw new ArgumentException(string.Format("xApiRegistrationId {0} is not a valid UUID",
                    LogRedactor.Redact(xApiRegistrationId, "@tincan_registration_id"), "xApiRegistrationId"));
            }

            // Both ids are checked before any package lookup or database work, so a null id fails
            // with nothing written.
            if (externalRegistrationId == null)
            {
                throw new ScormContentPlayerApplicationException(
                    "Null registration ID passed to CreateNewRegistration");
            }

            if (externalPackageId == null)
            {
                throw new ScormContentPlayerApplicationException("Null package ID passed to CreateNewRegistration");
            }

            // Shared key protection is on when the setting is absent; the check runs before the
            // package lookup and the transaction, so a failure leaves nothing written.
            if (CommonFunctions.ConvertStringToBoolean(
                Integration.Implementation.GetConfigurationSetting("SharedKeyProtectionEnabled", "true")))
            {
                externalRegistrationId.AssertSharedKeySafety(externalPackageId);
            }

            Registration reg;
            // The package is resolved outside the transaction; its Id feeds the insert and its
            // LearningStandard picks the registration type below.
            Package pkg = GetPackageInfoFromExternalPackageId(externalPackageId, externalConfig);
            IDataHelper dataHelp = externalConfig.CreateDataHelper();

            // The registration row and its details are written through this one data helper, so
            // both belong to the same transaction; an exception before Commit leaves the block
            // without committing.
            using (var transaction = new DataHelperTransaction(dataHelp))
            {
                // The scorm registration id returned by this insert is the id every runtime object
                // below is built with.
                string scormRegistrationId = Persist.Implementation.AddScormRegistration(externalRegistrationId,
                    pkg.Id, forCredit, updateBy, externalConfig, dataHelp);

                //Generate Runtime Data
                if (pkg.LearningStandard.IsCmi5())
                {
                    // cmi5 is tested first, so a cmi5 package becomes a Cmi5Registration even when
                    // an xApi id is supplied.
                    reg = new Cmi5Registration(scormRegistrationId, pkg, forCredit);
                }
                else if (pkg.LearningStandard.IsTinCan() || !string.IsNullOrEmpty(xApiRegistrationId))
                {
                    // A supplied xApi id alone is enough to pick this type for a package of any
                    // other standard; for example, a SCORM package given an xApi id becomes a
                    // TinCanRegistration.
                    reg = new TinCanRegistration(scormRegistrationId, pkg, forCredit,
                        externalConfig.Settings.StoreRuntimeDataAsLob);
                }
                else
                {
                    reg = new Registration(scormRegistrationId, pkg, forCredit,
                        externalConfig.Settings.StoreRuntimeDataAsLob);
                }

                if (!string.IsNullOrEmpty(xApiRegistrationId))
                {
                    ((TinCanRegistration) reg).TinCanRegistrationId = xApiRegistrationId;
                }

                //Fill in the AiccSession with state from the Registration
                foreach (Activity activity in reg.Activities)
                {
                    // Only activities that already carry an AiccSession are touched; each receives
                    // the serialized external registration id and configuration.
                    if (activity.AiccSession != null)
                    {
                        activity.AiccSession.SerExternalRegistrationId =
                            externalRegistrationId.PersistToString(false);
                        activity.AiccSession.SerExternalConfiguration = externalConfig.PersistToString(false);
                    }
                }

                //Determine G.O. scope
                reg.GlobalObjectiveScope =
                    Integration.Implementation.GetGlobalObjectiveScopeFromExternalRegId(externalRegistrationId,
                        externalConfig);

                //Save
                Persist.Implementation.AddRegistrationDetailsWithDefaults(reg, updateBy, externalConfig, dataHelp);
                // The caller's ExternalRegistrationId object is changed here and now carries the
                // new scorm registration id.
                externalRegistrationId.CacheScormRegistrationId(scormRegistrationId);
                // Commit comes before the instance settings copy and the cmi5 satisfaction check,
                // so those steps see committed data and are not part of this transaction.
                transaction.Commit();

                //Check if this registration_id is the latest of its kind
                if (externalRegistrationId.InstanceId > 0)
                {
                    // Only instanced registrations, with InstanceId above zero, reach this point.
                    // The last element of the returned ids is taken as the newest instance and the
                    // one before it as the previous instance.
                    int[] instanceIds = Integration.Implementation.GetRegistrationInstanceIds(externalRegistrationId,
                        externalConfig);

                    // Example: ids [1, 2, 3] with InstanceId 3 copies settings from instance 2
                    // into instance 3; ids [1, 2, 3] with InstanceId 2, or ids [3] alone, copy
                    // nothing.
                    if (instanceIds[instanceIds.Length - 1] == externalRegistrationId.InstanceId
                        && instanceIds.Length > 1)
                    {
                        // We are instanceful, we are the latest instance, and there are still other instances
                        // Copy config settings from parent reg to us
                        ExternalRegistrationId previousInstance = externalRegistrationId.CreateInstancelessCopy();
                        // The instanceless copy keeps the rest of the external id, and only its
                        // instance number is set to the previous one.
                        previousInstance.InstanceId = instanceIds[instanceIds.Length - 2];
                        Configuration.ConfigurationManager.CopySettings(
                            new RegistrationConfigurationScope(previousInstance, externalConfig),
                            new RegistrationConfigurationScope(externalRegistrationId, externalConfig));
                    }
                }
            }

            // Runs after the using block, so the check works on the committed registration and not
            // inside the open transaction.
            if (pkg.LearningStandard.IsCmi5())
            {
                //Run checkInitialSatisfied() after having committed the transaction in the earlier block
                Cmi5Registration.CheckInitialSatisfied(externalConfig, externalRegistrationId);
            }

            // Both the instanced and the instanceless keys are set, so a later existence check for
            // either form within the same request can be answered from the request cache with
            // true.
            ICache<string, object> cache = RequestCache.GetCache();
            string instancedCacheKey = RequestCache.GetRegistrationExistsCacheKey(externalRegistrationId);
            string instancelessCacheKey =
                RequestCache.GetRegistrationExistsCacheKey(externalRegistrationId.CreateInstancelessCopy());
            Boolean trueBoolean = true;
            cache[instancedCacheKey] = trueBoolean;
            cache[instancelessCacheKey] = trueBoolean;

            return reg;
        }

        public virtual Package GetPackageInfoFromExternalPackageId(ExternalPackageId externalPackageId,
            ExternalConfiguration externalConfig)
        {
            string scormPackageId =
                Integration.Implementation.GetScormPackageIdFromExternalPackageId(externalPackageId, externalConfig);
            // The cast requires Retrieve.Implementation to be a SqlRetrieveImplementation; with
            // any other implementation this line throws InvalidCastException.
            Package pkg = ((SqlRetrieveImplementation) Retrieve.Implementation).GetPackageInfo(scormPackageId,
                externalPackageId, false, externalConfig);
            return pkg;
        }

        public virtual Registration GetRegistration(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            // Two-step lookup: the external id is mapped to the internal scorm registration id,
            // and that id then loads the full registration with its activities and package.
            string scormRegistrationId =
                Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg,
                    externalConfig);
            Registration reg = Retrieve.Implementation.GetRegistrationInfo(scormRegistrationId, externalConfig);
            return reg;
        }

        public virtual AttemptInfo GetAttemptInfo(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            // A call without the flag counts as a new launch, so it may add a launch history row.
            return GetAttemptInfo(externalReg, externalConfig, true);
        }

        public virtual AttemptInfo GetAttemptInfo(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig, bool isNewLaunch)
        {
            // Settings come from the external registration; the same GetSettings call is repeated
            // below for the debug log flags.
            AttemptInfo attemptInfo = new AttemptInfo(externalReg.GetSettings(externalConfig));
            attemptInfo.Reg = GetRegistration(externalReg, externalConfig);

            foreach (Activity activity in attemptInfo.Reg.Activities)
            {
                // One activity with an override exit is enough to turn tracking off for the whole
                // registration on this attempt; the loop stops at the first match, and the change
                // is made only on the in-memory registration.
                if (activity.RunTime != null && activity.RunTime.Exit.Value == ExitTypeValue.Override)
                {
                    // If this is an override exit, we don't want to enable tracking.
                    attemptInfo.Reg.TrackingEnabled = false;
                    break;
                }
            }

            // Customization runs after the tracking decision, so the integration sees
            // TrackingEnabled as already set and can still change it.
            Integration.Implementation.CustomizeRegistration(attemptInfo.Reg, externalReg, externalConfig);

            if (attemptInfo.Reg.Package.Properties.CaptureHistory.ToBoolean() ||
                attemptInfo.Reg.Package.Properties.CaptureHistoryDetailed.ToBoolean())
            {
                // History rows are added only for new launches of packages that capture history,
                // plain or detailed; the resulting id is stored on the AttemptInfo and passed to
                // the AICC session update below.
                if (isNewLaunch)
                {
                    string scormRegistrationId =
                        Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg,
                            externalConfig);
                    attemptInfo.LaunchHistoryId = new LaunchHistoryRepository(externalConfig, "Deliver")
                        .Add(scormRegistrationId);
                }
            }

            // An integration-supplied path takes priority; see the GetPackagePath rules.
            attemptInfo.PathToCourse = GetPackagePath(attemptInfo.Reg.Package, externalReg, externalConfig);
            attemptInfo.LearnerInfo = externalReg.GetLearnerInformation(externalConfig);
            attemptInfo.RedirectOnExitUrl = Integration.Implementation.GetRedirectOnExitUrl(externalReg, externalConfig);
            attemptInfo.DebugInfoToCapture = attemptInfo.Reg.Package.Properties.DebugInfoToCapture;
            attemptInfo.CosmeticInfo = externalReg.GetCosmeticInfo(attemptInfo.Reg, externalConfig);
            // Adds preventRightClick and configuration parameters to the deliver, intermediate and
            // popup launcher pages, unless the parameters already mention them.
            AddRequiredSCPQueryStringParams(attemptInfo.CosmeticInfo, attemptInfo.Reg, externalConfig);
            attemptInfo.GetQuerystringAdditions =
                Integration.Implementation.GetQuerystringAdditions(externalReg, attemptInfo.Reg, externalConfig);
            // Client debug logs are saved either when the settings ask for file-store saving on
            // exit and a storage location is set, or when the integration asks for it; either
            // condition alone is enough.
            attemptInfo.ShouldSaveClientDebugLogs =
                (externalReg
                     .GetSettings(externalConfig).StorePlayerDebugLogsInFileStoreOnExit && externalReg
                     .GetSettings(
                         externalConfig).IsPlayerDebugLogsStorageLocationProvided) ||
                Integration.Implementation.SaveClientDebugLogs(externalConfig);
            attemptInfo.CultureCode = Integration.Implementation.GetString("culture", externalConfig);
            attemptInfo.MaxSSPStorage = Integration.Implementation.GetMaxSSPStorage(externalReg, externalConfig);
            attemptInfo.StoreDebugLogsInFileSystem = externalReg
                .GetSettings(externalConfig).IsPlayerDebugLogsStorageLocationProvided;

            // AICC sessions are created or updated on every call, whether or not it is a new
            // launch, using the launch history id obtained above, if any.
            if (attemptInfo.Reg.Package.LearningStandard.IsAICC())
            {
                UpdateAiccSession(attemptInfo.Reg, externalReg, externalConfig, attemptInfo.LaunchHistoryId,
                    "ScormEngine.deliver");
            }

            // Dispatch changes come last: header additions are appended to any existing ones, and
            // package properties are adjusted after the preventRightClick value was already
            // written into the page parameters above.
            if (DispatchManager.Implementation.IsDispatchRegistration(externalReg, externalConfig))
            {
                attemptInfo.CosmeticInfo.HeaderAdditions +=
                    DispatchManager.Implementation.GetDispatchHeaderAdditions(attemptInfo.Reg, externalConfig);
                DispatchManager.Implementation.AdjustDispatchPackageProperties(attemptInfo.Reg.Package.Properties);
            }

            return attemptInfo;
        }

        /// <summary>
        /// Path for a package-based launch. An integration-supplied path, even an empty one, is
        /// used as is; only null falls back, to an empty string for AICC packages and to the
        /// package WebPath for all others.
        /// </summary>
        private static string GetPackagePath(Package pkg, ExternalPackageId externalPackage,
            ExternalConfiguration externalConfig)
        {
            string pathToCourse = Integration.Implementation.GetPathToPackage(externalPackage, externalConfig);
            if (pathToCourse == null)
            {
                pathToCourse = pkg.LearningStandard.IsAICC() ? "" : pkg.WebPath;
            }

            return pathToCourse;
        }

        /// <summary>
        /// Same fallback rule as the package overload, but the integration is asked with the
        /// registration id.
        /// </summary>
        private static string GetPackagePath(Package pkg, ExternalRegistrationId externalRegistration,
            ExternalConfiguration externalConfig)
        {
            string pathToCourse = Integration.Implementation.GetPathToPackage(externalRegistration, externalConfig);
            if (pathToCourse == null)
            {
                pathToCourse = pkg.LearningStandard.IsAICC() ? "" : pkg.WebPath;
            }

            return pathToCourse;
        }

        /// <summary>
        /// Builds a registration for preview that is never stored: it has an empty id and is not
        /// for credit, and none of the history or AICC steps of GetAttemptInfo run.
        /// </summary>
        public virtual AttemptInfo GetAttemptInfoForPreview(ExternalPackageId externalPackageId,
            ExternalConfiguration externalConfig)
        {
            AttemptInfo attemptInfo = new AttemptInfo(externalPackageId.GetSettings(externalConfig));
            Package pkg = GetPackageInfoFromExternalPackageId(externalPackageId, externalConfig);
            Registration reg = new Registration("", pkg, false, false);

            // Activities of the unsaved registration get GUID identifiers, new on every preview
            // call.
            foreach (Activity activity in reg.Activities)
            {
                activity.DatabaseIdentifier = Guid.NewGuid().ToString();
            }

            // Lesson mode is forced to Browse for every preview.
            reg.LessonMode = new Mode(ModeValue.Browse);
            attemptInfo.Reg = reg;

            Integration.Implementation.CustomizeRegistration(attemptInfo.Reg, externalConfig);
            // Settings come from the package, because there is no registration to read them from.
            IRegistrationSettings regSettings = externalPackageId.GetSettings(externalConfig);

            attemptInfo.LearnerInfo = Integration.Implementation.GetLearnerInfoForPreview(externalConfig);
            attemptInfo.PathToCourse = GetPackagePath(attemptInfo.Reg.Package, externalPackageId, externalConfig);
            attemptInfo.RedirectOnExitUrl = Integration.Implementation.GetRedirectOnExitUrl(externalConfig);
            attemptInfo.DebugInfoToCapture = attemptInfo.Reg.Package.Properties.DebugInfoToCapture;
            attemptInfo.CosmeticInfo = Integration.Implementation.GetCosmeticInfo(attemptInfo.Reg, externalConfig);
            AddRequiredSCPQueryStringParams(attemptInfo.CosmeticInfo, attemptInfo.Reg, externalConfig);
            attemptInfo.GetQuerystringAdditions =
                Integration.Implementation.GetQuerystringAdditions(attemptInfo.Reg, externalConfig);
            attemptInfo.ShouldSaveClientDebugLogs =
                (regSettings.StorePlayerDebugLogsInFileStoreOnExit && regSettings
                     .IsPlayerDebugLogsStorageLocationProvided) ||
                Integration.Implementation.SaveClientDebugLogs(externalConfig);
            attemptInfo.CultureCode = Integration.Implementation.GetString("culture", externalConfig);
            attemptInfo.StoreDebugLogsInFileSystem = regSettings.IsPlayerDebugLogsStorageLocationProvided;

            return attemptInfo;
        }

        /// <summary>
        /// A launch counts as concurrent when any retrieved history row has no exit time and was
        /// updated inside the timeout window. Only as many rows as
        /// ConcurrentLaunchDetectionHistoryRows asks for are retrieved.
        /// </summary>
        public virtual bool ConcurrentLaunchDetected(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            bool detected = false;
            int launchHistoryRecordsToRetrieve = externalReg.GetSettings(externalConfig)
                .ConcurrentLaunchDetectionHistoryRows;
            LaunchInfo[] launchHistory =
                ScormEngineManager.Implementation.GetLaunchHistory(externalReg, externalConfig,
                    launchHistoryRecordsToRetrieve);

            foreach (LaunchInfo launch in launchHistory)
            {
                // Only rows without an exit time are open launches; closed rows are ignored.
                if (launch.ExitTimeUtc == Constants.NullDateTime)
                {
                    long postbackSeconds = DateUtil.GetDifferenceInSeconds(
                        DateTime.UtcNow, launch.LastUpdatedUtc);
                    ExternalPackageId extPkg =
                        Integration.Implementation.GetExternalPackageIdFromExternalRegId(externalReg,
                            externalConfig, true);
                    PackageProperties props = ScormEngineManager.Implementation.GetPackageProperties(extPkg,
                        externalConfig);
                    // Commit frequency is in milliseconds and is divided with integer division;
                    // for example, 1500 becomes 1 second.
                    int commCommitFrequencyInSeconds = props.CommCommitFrequency.Value/1000;
                    // The window is the larger of 60 seconds and the commit frequency. For
                    // example, a frequency of 90000 ms gives 90 seconds, so a launch last updated
                    // 45 seconds ago counts as live, while one updated 120 seconds ago is treated
                    // as abandoned.
                    int timeoutMinimumWindow = 60; // Min of 60 seconds, sometimes more
                    if (commCommitFrequencyInSeconds > timeoutMinimumWindow)
                    {
                        timeoutMinimumWindow = commCommitFrequencyInSeconds;
                    }

                    if (postbackSeconds < timeoutMinimumWindow)
                    {
                        detected = true;
                    }
                    else
                    {
                        // Force exit reads the history again and stamps an exit time on every open
                        // row it finds; this loop keeps checking its own earlier copies, so
                        // detected still reflects them.
                        ForceExitTimeForOutstandingLaunches(externalReg, externalConfig);
                    }
                }
            }

            return detected;
        }

        /// <summary>
        /// Preview from an in-memory manifest: a Package with a new GUID id is built from the
        /// manifest's default organization, properties, learning standard and global flags, and the
        /// caller's web path is used directly.
        /// </summary>
        public virtual AttemptInfo GetAttemptInfoForPreviewWithManifest(Manifest manifest, string webPath,
            ExternalConfiguration externalConfig)
        {
            IRegistrationSettings regSettings = externalConfig.Settings;
            AttemptInfo attemptInfo = new AttemptInfo(regSettings);

            Package pkg = new Package();
            pkg.Id = Guid.NewGuid().ToString();
            // Identifiers are assigned on the manifest tree before conversion because the
            // conversion copies DatabaseIdentifier; the manifest's own objects are changed.
            AssignIdentifiers(manifest.DefaultOrganization);
            LearningObject lo = ConvertLearningObjectSubTypeToLearningObject(manifest.DefaultOrganization);
            // The package holds the default organization as its single learning object.
            pkg.LearningObjects = new[] {lo};
            pkg.ObjectivesGlobalToSystem = manifest.ObjectivesGlobalToSystem;
            pkg.SharedDataGlobalToSystem = manifest.SharedDataGlobalToSystem;
            pkg.Properties = manifest.PackageProperties;
            pkg.LearningStandard = manifest.LearningStandard;

            Registration reg = new Registration("", pkg, false, false);
            
            // Activities still get their own new GUIDs, independent of the learning object
            // identifiers.
            foreach (Activity activity in reg.Activities)
            {
                activity.DatabaseIdentifier = Guid.NewGuid().ToString();
            }

            reg.LessonMode = new Mode(ModeValue.Browse);
            attemptInfo.Reg = reg;

            Integration.Implementation.CustomizeRegistration(attemptInfo.Reg, externalConfig);

            attemptInfo.LearnerInfo = Integration.Implementation.GetLearnerInfoForPreview(externalConfig);
            attemptInfo.PathToCourse = webPath;
            attemptInfo.RedirectOnExitUrl = Integration.Implementation.GetRedirectOnExitUrl(externalConfig);
            attemptInfo.DebugInfoToCapture = attemptInfo.Reg.Package.Properties.DebugInfoToCapture;
            attemptInfo.CosmeticInfo = Integration.Implementation.GetCosmeticInfo(attemptInfo.Reg, externalConfig);
            AddRequiredSCPQueryStringParams(attemptInfo.CosmeticInfo, attemptInfo.Reg, externalConfig);
            attemptInfo.GetQuerystringAdditions =
                Integration.Implementation.GetQuerystringAdditions(attemptInfo.Reg, externalConfig);
            attemptInfo.ShouldSaveClientDebugLogs =
                (regSettings.StorePlayerDebugLogsInFileStoreOnExit && regSettings
                     .IsPlayerDebugLogsStorageLocationProvided) ||
                Integration.Implementation.SaveClientDebugLogs(externalConfig);
            attemptInfo.CultureCode = Integration.Implementation.GetString("culture", externalConfig);
            attemptInfo.StoreDebugLogsInFileSystem = regSettings.IsPlayerDebugLogsStorageLocationProvided;

            return attemptInfo;
        }

        /// <summary>
        /// Recursive depth-first walk that gives every learning object in the tree a new GUID,
        /// changing the tree in place.
        /// </summary>
        private static void AssignIdentifiers(LearningObject lo)
        {
            lo.DatabaseIdentifier = Guid.NewGuid().ToString();
            foreach (LearningObject subLo in lo.Children)
            {
                AssignIdentifiers(subLo);
            }
        }

        public virtual void PersistRuntimeData(XmlDocument dataToPersist, bool isExitScormPlayer,
            ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, string updateBy)
        {
            // Rollup defaults to on and no lock is held. The overload called here opens its own
            // timer context too, so this call is timed at both levels.
            using (PersistRuntimeDataTimer.NewContext())
            {
                PersistRuntimeData(dataToPersist, isExitScormPlayer, externalReg, externalConfig, updateBy, true, null);
            }
        }

        public virtual void PersistRuntimeData(XmlDocument dataToPersist, bool isExitScormPlayer,
            ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, string updateBy,
            bool shouldRollup)
        {
            // Same delegation as above with the caller's rollup choice and no held lock.
            using (PersistRuntimeDataTimer.NewContext())
            {
                PersistRuntimeData(dataToPersist, isExitScormPlayer, externalReg, externalConfig, updateBy, shouldRollup,
                    null);
            }
        }

        /// <summary>
        /// A lock passed in is handed over: DoPersistRuntimeData disposes it once the runtime
        /// update succeeds with tracking on.
        /// </summary>
        public virtual void PersistRuntimeData(XmlDocument dataToPersist, bool isExitScormPlayer,
            ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, string updateBy,
            bool shouldRollup, DbLock existingLock)
        {
            using (PersistRuntimeDataTimer.NewContext())
            {
                DoPersistRuntimeData(dataToPersist, isExitScormPlayer, externalReg, externalConfig, updateBy,
                    shouldRollup, existingLock);
            }
        }

        /// <summary>
        /// Order: read control attributes from the root element, decide whether the postback may be
        /// applied, update runtime data with retries, release the lock, roll up, convert to Tin Can
        /// on exit, then update launch history with retries and report user counts.
        /// </summary>
        private void DoPersistRuntimeData(XmlDocument dataToPersist,
            bool isExitScormPlayer,
            ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, string updateBy,
            bool shouldRollup, DbLock existingLock)
        {
            string trackingEnabled = XmlFunctions.GetStringAttribute(dataToPersist.DocumentElement, "TrackingEnabled");
            // Tracking is on unless the attribute starts with f in any case: missing, "true" or
            // "no" keep it on, while "false", "F" or "FALSE" turn it off.
            bool trackingEnabledBoolean = trackingEnabled == null || !trackingEnabled.ToLowerInvariant().StartsWith("f");
            string launchHistoryId = XmlFunctions.GetStringAttribute(dataToPersist.DocumentElement, "LaunchHistoryId");
            string scormRegistrationId = XmlFunctions.GetStringAttribute(dataToPersist.DocumentElement,
                "RegistrationId");
            string learningStandard = XmlFunctions.GetStringAttribute(dataToPersist.DocumentElement, "LearningStandard");
            // cmi5 is grouped with AICC here, so neither runs the launch-history exit check below;
            // their history row is still updated at the end when an id was posted.
            bool isAICCCourse = learningStandard != null &&
                                (learningStandard == "AICC" || learningStandard == "cmi5");
            bool isTinCanCourse = learningStandard != null && learningStandard == "Tin Can";
            // History is captured only when the postback carries a LaunchHistoryId; a row that
            // can't be found below turns it off.
            bool shouldCaptureHistory = launchHistoryId != null;

            LaunchInfo launchInfo = null;
            if (!isAICCCourse)
            {
                if (shouldCaptureHistory)
                {
                    launchInfo = new LaunchHistoryRepository(externalConfig).Get(launchHistoryId);
                    if (launchInfo == null)
                    {
                        shouldCaptureHistory = false;
                    }
                    else
                    {
                        // An exit time on the row means an earlier postback already closed this
                        // launch.
                        bool exitAlreadyPersisted = launchInfo.ExitTime != Constants.NullDateTime;
                        if (exitAlreadyPersisted)
                        {
                            if (isExitScormPlayer)
                            {
                                //We may have already processed this exit in response to a previous postback, so just ignore it.
                                long secondsSinceLastPostback =
                                    DateUtil.GetDifferenceInSeconds(DateTime.Now, launchInfo.LastUpdated);
                                if (secondsSinceLastPostback > 60)
                                {
                                    Logger.InfoFormat(
                                        "Detected postback on already-exited registration outside of 60 second window so not persisting this postback. Last postback was {0} seconds ago.  RegistrationId = {1}, launch {2}",
                                        secondsSinceLastPostback, scormRegistrationId, launchInfo);
                                    return;
                                }
                            }
                            else
                            {
                                // Some othe kind of out-of-order posback
                                Logger.InfoFormat(
                                    "Detected out of order post back for registration {0}, launch {1}",
                                    scormRegistrationId, launchHistoryId);
                                // A non-exit postback on a closed launch is rejected with this
                                // exception before any runtime data is written.
                                throw new ScormContentPlayerPostbackAfterExitException(
                                    "Detected non-exit postback on already-exited registration " +
                                    scormRegistrationId + ", launch " + launchHistoryId +
                                    ". This likely occurred because the user forced a second launch of this same registration that forced an exit time on this registration which prevents further updates on this launch");
                            }
                        }
                    }
                }
            }

            int attempts = 0;
            // One retry budget is used for both the runtime update and the history update; zero or
            // less means neither loop body runs.
            int maxAttempts = externalReg.GetSettings(externalConfig).MaxPersistRuntimeDataAttempts;

            //Update Course Runtime
            if (trackingEnabledBoolean)
            {
                attempts = 0;
                // Example with a limit of 3: the first two failures sleep 10 ms and then 20 ms,
                // and the third failure is logged and rethrown; a success on any attempt leaves
                // the loop.
                while (attempts++ < maxAttempts)
                {
                    try
                    {
                        Persist.Implementation.UpdateRunTimeData(dataToPersist, updateBy, externalConfig);
                        break;
                    }
                    catch (Exception e)
                    {
                        // With a single allowed attempt the exception is rethrown at once, without
                        // the retry log line.
                        if (maxAttempts == 1) // attempts are disabled
                        {
                            throw;
                        }

                        if (attempts >= maxAttempts)
                        {
                            Logger.Info("UpdateRunTimeData failed after " + attempts + " attempts. Exception: " + e);
                            throw;
                        }

                        Logger.Info("Failed to UpdateRunTimeData " + attempts + " times, will retry. Exception: " + e);
                        Thread.Sleep(attempts * 10); // Milliseconds
                    }
                }

                // Release the lock before triggering our critical rollup section.
                if (existingLock != null)
                {
                    // The lock is released only after the runtime update has succeeded, so rollup
                    // runs without it.
                    existingLock.Dispose();
                }

                // Tin Can courses pass no exit flag to rollup; all others pass the player's exit
                // flag.
                NullableBoolean isExit = isTinCanCourse ? null : new NullableBoolean(isExitScormPlayer);

                if (shouldRollup)
                {
                    RollupRegistrationData rollupRegData =
                        new RollupRegistrationData(externalReg, externalConfig, isExit);
                    // launchInfo is null for AICC and cmi5 courses, and when no history row was
                    // found.
                    rollupRegData.LaunchInfo = launchInfo;
                    Integration.Implementation.RollupRegistration(rollupRegData);
                }

                if (isExitScormPlayer)
                {
                    // cmi5 courses skip conversion; the comparison uses the string form of the
                    // CMI5 learning standard.
                    if (learningStandard != new LearningStandard(LearningStandardValue.CMI5).ToString())
                    {
                        //We only transform to Tin Can at exit since we need complete data to make complete statements
                        try
                        {
                            // Both conversions are off when their settings are absent. Real-time
                            // conversion builds statements for this registration; historical
                            // conversion only queues the configuration when stored SCORM
                            // registrations still need converting.
                            if (
                                CommonFunctions.ConvertStringToBoolean(
                                    Integration.Implementation.GetConfigurationSetting(
                                        "ConvertTinCanFromScormRealtime", "False")))
                            {
                                ScormEngineManager.Implementation.MakeTinCanStatements(externalReg, externalConfig);
                            }

                            if (
                                CommonFunctions.ConvertStringToBoolean(
                                    Integration.Implementation.GetConfigurationSetting(
                                        "ConvertTinCanFromScormHistorical", "False")) &&
                                Retrieve.Implementation.ScormRegsNeedConversion(externalConfig)
                            )
                            {
                                ScormToTinCanProcessor.QueueConfig(externalConfig);
                            }
                        }
                        catch (Exception ex)
                        {
                            // Conversion failures are logged and swallowed, so they don't fail a
                            // postback whose runtime data is already saved.
                            Logger.Error("Error Converting Scorm -> TinCan statements", ex);
                        }
                    }
                }
            }
            
            attempts = 0;
            // Unlike the runtime loop, a final failure here is only logged as a warning and not
            // rethrown, so the postback still completes.
            if (shouldCaptureHistory)
            {
                while (attempts++ < maxAttempts)
                {
                    try
                    {
                        // The launch row is rebuilt from the posted XML instead of from
                        // launchInfo, so it also works for AICC and cmi5 postbacks, where
                        // launchInfo is never loaded.
                        LaunchInfo launch = new LaunchInfo();
                        launch.Id = XmlFunctions.GetStringAttribute(dataToPersist.DocumentElement, "LaunchHistoryId");
                        launch.ScormRegistrationId =
                            Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(externalReg,
                                externalConfig);
                        XmlNode runtimeLog = XmlFunctions.GetImmediateChildByName(dataToPersist.DocumentElement,
                            "RuntimeLog");
                        // A missing RuntimeLog element stores an empty log.
                        launch.Log = runtimeLog == null ? "" : runtimeLog.OuterXml;
                        var immediateRegistration =
                            XmlFunctions.GetImmediateChildByName(dataToPersist.DocumentElement, "RegistrationStatus");
                        launch.Completion = XmlFunctions.GetStringAttribute(immediateRegistration,
                            "CompletionStatus");
                        launch.Satisfaction = XmlFunctions.GetStringAttribute(immediateRegistration,
                            "SatisfactionStatus");
                        launch.MeasureStatus =
                            new NullableBoolean(XmlFunctions.GetIntAttribute(immediateRegistration, "MeasureStatus") != 0);
                        launch.NormalizedMeasure = XmlFunctions.GetDoubleAttribute(immediateRegistration,
                            "NormalizedMeasure");
                        launch.ExperiencedDurationTracked =
                            XmlFunctions.GetLongAttribute(immediateRegistration, "ExperiencedDuration");

                        // Make one datetime object to use for persisting times to ensure that times will persist
                        // in the same order as they appear in the runtime xml
                        DateTime utcNow = DateTime.Now;
                        // On exit, the exit and last-updated fields get the very same timestamp.
                        if (isExitScormPlayer)
                        {
                            launch.SetExitTimes(utcNow);
                        }

                        launch.SetLastUpdateds(utcNow);

                        LaunchHistoryRepository updater = new LaunchHistoryRepository(externalConfig, updateBy);
                        updater.Update(launch);
                        break;
                    }
                    catch (Exception e)
                    {
                        if (attempts >= maxAttempts)
                        {
                            Logger.Warning("UpdateLaunchHistory failed after " + attempts + " attempts. Exception: ",
                                e);
                        }
                        else
                        {
                            Logger.Info("Failed to UpdateLaunchHistory " + attempts + " times, will retry. Exception: " +
                                        e);
                            Thread.Sleep(attempts * 10); // Milliseconds
                        }
                    }
                }
            }

            // When enabled, user counts are checked on every postback, including ones with
            // tracking off; UserCountReporter decides whether a report is due.
            if (externalConfig.Settings.UserCountReportEnabled)
            {
                UserCountReporter.Instance.ReportUserCountIfDue(externalConfig);
            }
        }

        /// <summary>
        /// Builds a base LearningObject from a possibly derived one, field by field, recursing into
        /// children in their original order. Fields not listed here keep their defaults in the new
        /// object.
        /// </summary>
        private static LearningObject ConvertLearningObjectSubTypeToLearningObject(LearningObject subtypeLo)
        {
            LearningObject lo = new LearningObject();
            lo.CompletedByMeasure = subtypeLo.CompletedByMeasure;
            lo.CompletionThreshold = subtypeLo.CompletionThreshold;
            lo.CompletionProgressWeight = subtypeLo.CompletionProgressWeight;
            lo.DatabaseIdentifier = subtypeLo.DatabaseIdentifier;
            lo.DataFromLms = subtypeLo.DataFromLms;
            lo.ExternalIdentifier = subtypeLo.ExternalIdentifier;
            lo.Files = subtypeLo.Files;
            lo.Href = subtypeLo.Href;
            lo.ItemIdentifier = subtypeLo.ItemIdentifier;
            lo.MasteryScore = subtypeLo.MasteryScore;
            lo.MaxTimeAllowed = subtypeLo.MaxTimeAllowed;
            lo.MetaData = subtypeLo.MetaData;
            lo.Parameters = subtypeLo.Parameters;
            lo.PersistState = subtypeLo.PersistState;
            lo.Prerequisites = subtypeLo.Prerequisites;
            lo.ResourceIdentifier = subtypeLo.ResourceIdentifier;
            lo.SequencingData = subtypeLo.SequencingData;
            lo.TimeLimitAction = subtypeLo.TimeLimitAction;
            lo.Title = subtypeLo.Title;
            lo.Visible = subtypeLo.Visible;
            // A leaf gets an empty children array, never null.
            LearningObject[] children = new LearningObject[subtypeLo.Children.Length];
            for (int i = 0; i < subtypeLo.Children.Length; i++)
            {
                children[i] = ConvertLearningObjectSubTypeToLearningObject(subtypeLo.Children[i]);
            }

            lo.Children = children;
            return lo;
        }

        /// <summary>
        /// The Cosmetics object is changed: each of its three pages is set to the page returned
        /// below.
        /// </summary>
        private void AddRequiredSCPQueryStringParams(Cosmetics cosmeticInfo, Registration reg, ExternalConfiguration externalConfig)
        {
            cosmeticInfo.DeliverPage = AppendRequiredQueryStringsIfNeeded(cosmeticInfo.DeliverPage, reg, externalConfig);
            cosmeticInfo.IntermediatePage = AppendRequiredQueryStringsIfNeeded(cosmeticInfo.IntermediatePage, reg, externalConfig);
            cosmeticInfo.PopupLauncherPage = AppendRequiredQueryStringsIfNeeded(cosmeticInfo.PopupLauncherPage, reg, externalConfig);
        }

        private CosmeticPage AppendRequiredQueryStringsIfNeeded(CosmeticPage cosmeticPageToEdit, Registration reg, ExternalConfiguration externalConfig)
        {
            // Matching is a case-insensitive substring test on the whole parameter string, so any
            // parameter whose name or value contains the word counts as already set.
            bool userSetPreventCustomerQueryStringParam =
                cosmeticPageToEdit.Parameters.ToLowerInvariant().Contains("preventrightclick");
            bool userSetConfigurationQueryStringParam =
                cosmeticPageToEdit.Parameters.ToLowerInvariant().Contains("configuration");
            // When both are present, the original page object is returned unchanged.
            if (userSetPreventCustomerQueryStringParam && userSetConfigurationQueryStringParam)
                return cosmeticPageToEdit;

            string customerQueryStrings = cosmeticPageToEdit.Parameters;
            string preventRightClickQueryString = "preventRightClick=" + reg.Package.Properties.PreventRightClick.ToBoolean();
            // The configuration is URL-encoded so its serialized form stays intact inside a query
            // string.
            string configurationQueryString = "configuration=" + HttpUtility.UrlEncode(externalConfig.PersistToString());
            // Example: empty parameters give preventRightClick=<flag>&configuration=<encoded>;
            // "a=1" becomes "a=1&preventRightClick=<flag>&configuration=<encoded>";
            // "Configuration=x" gains only the preventRightClick part.
            if (customerQueryStrings.Length == 0)
            {
                customerQueryStrings = preventRightClickQueryString + "&" + configurationQueryString;
            }
            else
            {
                if (!userSetPreventCustomerQueryStringParam) customerQueryStrings = customerQueryStrings + "&" + preventRightClickQueryString;
                if (!userSetConfigurationQueryStringParam) customerQueryStrings = customerQueryStrings + "&" + configurationQueryString;
            }

            // A new page is returned with the same frame name and href; the page passed in is not
            // changed.
            CosmeticPage newCosmeticPage = new CosmeticPage(cosmeticPageToEdit.FrameName, cosmeticPageToEdit.PageHref, customerQueryStrings);
            return newCosmeticPage;
        }

        public virtual void ResetGlobalObjectivesForRegistration(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig, string updateBy)
        {
            // Loads the full registration first, then resets its global data through the
            // persistence layer.
            Persist.Implementation.ResetGlobalDataForRegistration(GetRegistration(externalReg, externalConfig),
                externalConfig, updateBy);
        }

        /// <summary>
        /// For each activity with runtime data, either creates a new AICC session or refreshes the
        /// existing one with the current tracking state, serialized ids and launch history id;
        /// activities without runtime data are skipped.
        /// </summary>
        public virtual void UpdateAiccSession(Registration reg, ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig, string launchHistoryId, string updateBy)
        {
            ISystemSettings systemSettings = ConfigurationManager.GetSystemSettings();
            foreach (Activity activity in reg.Activities)
            {
                if (activity.RunTime != null)
                {
                    AiccSession aiccSession = new AiccSession();
                    aiccSession.IsTracking = reg.TrackingEnabled;
                    aiccSession.SerExternalConfiguration = externalConfig.PersistToString(false);
                    aiccSession.SerExternalRegistrationId = externalReg.PersistToString(false);
                    aiccSession.ScormRegistrationId = reg.Id;
                    aiccSession.LaunchHistoryId = launchHistoryId;

                    // A new session is made when the activity has none yet, or on every call when
                    // sessions are per launch.
                    if (activity.AiccSessionId == null || systemSettings.AiccSessionPerLaunch)
                    {
                        // Legacy session ids are built only when sessions are not per launch, and
                        // only while AiccUseLegacySidFormatForExistingRegs starts with t; the
                        // setting is true when absent.
                        if (!systemSettings.AiccSessionPerLaunch && Integration.Implementation
                                .GetConfigurationSetting("AiccUseLegacySidFormatForExistingRegs", "true")
                                .ToLowerInvariant()
                                .StartsWith("t"))
                        {
                            // The legacy id joins the serialized registration id, serialized
                            // configuration, activity database id, package id and the literal true
                            // with tildes, then HTML-encodes the result.
                            string legacyAiccSessionId = HttpUtility.HtmlEncode(
                                externalReg.PersistToString()
                                + "~" + externalConfig.PersistToString()
                                + "~" + activity.DatabaseIdentifier
                                + "~" + reg.Package.Id
                                + "~" + "true");
                            aiccSession.LegacyAiccSessionId = legacyAiccSessionId;
                        }

                        if (!systemSettings.AiccSessionPerLaunch)
                        {
                            // When sessions are not per launch, new sessions always track,
                            // whatever TrackingEnabled says; per-launch sessions keep the
                            // registration's value.
                            aiccSession.IsTracking = true;
                        }

                        Persist.Implementation.CreateAiccSessionForExistingActivity(aiccSession, reg, activity, updateBy,
                            externalConfig);
                        // The session id assigned during persistence is copied back onto the
                        // in-memory activity together with the session.
                        activity.AiccSessionId = aiccSession.AiccSessionId;
                        activity.AiccSession = aiccSession;
                    }
                    else
                    {
                        // An existing session keeps its id and is updated under the Launch label.
                        aiccSession.AiccSessionId = activity.AiccSessionId;
                        Persist.Implementation.UpdateAiccSession(aiccSession, "Launch", externalConfig);
                    }
                }
            }
        }

        /// <summary>
        /// Closes every open launch among the retrieved rows by setting its exit time to its last
        /// update time, in both local and UTC form, and saves each row with updater ForceExit.
        /// </summary>
        public virtual void ForceExitTimeForOutstandingLaunches(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            int launchHistoryRecordsToRetrieve = externalReg.GetSettings(externalConfig)
                .ConcurrentLaunchDetectionHistoryRows;
            LaunchInfo[] launchHistory =
                ScormEngineManager.Implementation.GetLaunchHistory(externalReg, externalConfig,
                    launchHistoryRecordsToRetrieve);

            LaunchHistoryRepository repo = new LaunchHistoryRepository(externalConfig);
            repo.UpdateBy = "ForceExit";
            foreach (LaunchInfo launch in launchHistory)
            {
                if (launch.ExitTime == Constants.NullDateTime)
                {
                    launch.ExitTime = launch.LastUpdated;
                    launch.ExitTimeUtc = launch.LastUpdatedUtc;
                    repo.Update(launch);
                }
            }
        }

        /// <summary>
        /// Lookup order: the RedirectOnExitUrl parameter inside the launch URL's query, then the
        /// value inside its jwt token, or the plain request parameter when no launch URL is given;
        /// after that, the integration defaults.
        /// </summary>
        public string GetRedirectOnExitUrl(HttpRequest request, ExternalRegistrationId externalRegistrationId,
            ExternalConfiguration externalConfigurationId)
        {
            string retval = null;
            ParameterHelper parameters = ParameterHelperFactory.Create(request, true);
            // check for launch url
            string launchUrl = parameters.GetParamValue(HttpParameters.LAUNCH_URL);
            if (!string.IsNullOrWhiteSpace(launchUrl))
            {
                // if we don't find it in explicit param here, try decoding the token for it
                if (launchUrl.Contains("?") && launchUrl.IndexOf('?') < launchUrl.Length - 1)
                {
                    IDictionary dict = HttpUtil.ParseQueryString(launchUrl.Substring(launchUrl.IndexOf('?')));
                    // An explicit RedirectOnExitUrl in the query wins over the one inside the jwt
                    // token.
                    if (dict.Contains("RedirectOnExitUrl"))
                    {
                        retval = (string) dict["RedirectOnExitUrl"];
                    }
                    else if (dict.Contains("jwt"))
                    {
                        ApiToken token = new ApiToken((string) dict["jwt"]);
                        retval = (string) token.GetValue("RedirectOnExitUrl");
                    }
                }
            }
            else
            {
                // we don't have a launch url, so just do normal param lookup
                retval = parameters.GetParamValue(HttpParameters._REDIRECT_ON_EXIT_URL);
            }

            // Null, empty or whitespace values count as not found.
            if (!string.IsNullOrWhiteSpace(retval))
            {
                return retval;
            }

            // if we haven't found redirect url yet, get it from config defaults
            if (externalRegistrationId != null)
            {
                // A registration-specific default is used when a registration id is given;
                // otherwise the configuration-wide default is used.
                return Integration.Implementation.GetRedirectOnExitUrl(externalRegistrationId, externalConfigurationId);
            }

            return Integration.Implementation.GetRedirectOnExitUrl(externalConfigurationId);
        }
    }
}
