/*
 * Holds a learner's registration against a package: an activity for each learning object, plus the
 * global objectives, shared data and SSP buckets those objects reference. A registration is built
 * from a package tree, read from stored XML, or looked up by id. Client runtime XML or a summary
 * schema is merged into the existing arrays in place. RollupActivityState pushes child results up
 * to each ancestor. The registration is written out as storage XML, runtime XML, compressed
 * runtime data, a JavaScript constructor string, or a summary with completion, success, score and
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.Engine.api.model;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// Each public array starts empty, so loops over it run zero times rather than failing until a
    /// constructor or Update fills it. The four ArrayList builders are filled only by the
    /// package-tree constructor and by AddSSPBucketIfNotPresent.
    /// </summary>
    [Serializable]
    public class Registration : ScormContentPlayerObject
    {

        /// <summary>
        /// Backing field for Id; GenerateRuntimeUpdateData reads it directly and calls ToString on
        /// it.
        /// </summary>
        private string id;

        /// <summary>
        /// Holds a DatabaseIdentifier string of an activity; ToXmlElement writes it only when it
        /// equals one of the activities' identifiers.
        /// </summary>
        private string suspendedActivity;

        /// <summary>
        /// Built in depth-first pre-order by the package constructor, so index 0 is the first
        /// top-level learning object's activity, which GetRegistrationSummary reads as the root.
        /// </summary>
        public Activity[] Activities = new Activity[0];
        public Activity[] AttemptHistory = new Activity[0];

        public GlobalObjective[] GlobalObjectives = new GlobalObjective[0];
        public SharedData[] SharedData = new SharedData[0];
        public SSPBucket[] SSPBuckets = new SSPBucket[0];

        private string globalObjectiveScope;
        private Package package;

        /// <summary>
        /// Scratch lists filled while the package tree is walked and copied into the public arrays
        /// once the walk ends; the constructor nulls the first two afterwards.
        /// </summary>
        private ArrayList activityListBuilder = new ArrayList();
        private ArrayList globalObjectiveBuilder = new ArrayList();
        private ArrayList sharedDataBuilder = new ArrayList();
        private ArrayList sspBucketBuilder = new ArrayList();

        private bool trackingEnabled = true;
        private bool isScoreMeaningful = true;

        /// <summary>
        /// Defaults to normal mode; InitializeFromXML may replace it from the integer lessonMode
        /// attribute.
        /// </summary>
        private Mode lessonMode = new Mode(ModeValue.Normal);

        /// <summary>
        /// Stamps both update times with the current local and UTC clock, and every other
        /// constructor chains here, so a new registration always has them before XML or update data
        /// overrides them.
        /// </summary>
        public Registration()
        {
            Update_dt = DateTime.Now;
            Update_dt_utc = DateTime.UtcNow;
        }
	
        /// <summary>
        /// Delegates entirely to the configured Retrieve implementation; what comes back for an
        /// unknown id depends on that implementation.
        /// </summary>
        public static Registration FindById(string id, ExternalConfiguration config)
        {
            Registration registration = Retrieve.Implementation.GetRegistrationInfo(id, config);
            return registration;
			
        }


        /// <summary>
        /// Passes null for all three dates, so FirstAccessUtc, CompletedUtc and CreatedUtc stay
        /// null until a later Update sets them.
        /// </summary>
        public Registration(string registrationId, Package packageToRegister, bool forCredit, bool attemptClobbingForThisReg) :
            this(registrationId, packageToRegister, forCredit, attemptClobbingForThisReg, null, null, null)
        {            
        }

        /// <summary>
        /// Builds a new registration from a package: it walks every learning object recursively,
        /// creating one activity each and collecting deduplicated global objectives, shared data
        /// and SSP buckets, then freezes the builders into arrays. The arrays must exist before
        /// IsClobbable is called, since it tests their lengths.
        /// </summary>
        public Registration(string registrationId, Package packageToRegister, bool forCredit, bool attemptClobbingForThisReg, NullableDateTime firstAccessUtc, NullableDateTime completedUtc, NullableDateTime createdUtc)
            : this()
        {
            FirstAccessUtc = firstAccessUtc;
            CompletedUtc = completedUtc;
            CreatedUtc = createdUtc;
            IsClobbed = false;
            Id = registrationId;
            Package = packageToRegister;
            CreatedForCredit = new NullableBoolean(forCredit);

            // Only top-level learning objects are visited here;
            // CreateActivityForEveryLearningObject recurses into their children.
            foreach (LearningObject learningObject in packageToRegister.LearningObjects)
            {
                CreateActivityForEveryLearningObject(learningObject, forCredit, packageToRegister);
            }

            //These can only be read after the objectives and shared data have been iterated through
            Activities = (Activity[])activityListBuilder.ToArray(typeof(Activity));
            GlobalObjectives = (GlobalObjective[])globalObjectiveBuilder.ToArray(typeof(GlobalObjective));
            SharedData = (SharedData[])sharedDataBuilder.ToArray(typeof(SharedData));
            SSPBuckets = (SSPBucket[])sspBucketBuilder.ToArray(typeof(SSPBucket));

            // Clobbing happens only when the caller asks for it and IsClobbable agrees for this
            // package. The activities are then renumbered with sequential string ids in array
            // order, so three activities get "0", "1" and "2".
            if (attemptClobbingForThisReg && IsClobbable())
            {
                IsClobbed = true;

                int curDbIdentifier = 0;
                foreach (Activity activity in Activities)
                {
                    activity.DatabaseIdentifier = curDbIdentifier.ToString();
                    curDbIdentifier++;
                }

            }

            // The other two builders stay alive, because AddSSPBucketIfNotPresent keeps checking
            // and appending to sspBucketBuilder during later Update calls.
            activityListBuilder = null;
            globalObjectiveBuilder = null;
        }

        /// <summary>
        /// Resolves the package from the scorm_package_id attribute before parsing, because
        /// InitializeFromXML needs Package.AllLearningObjects to rebuild each activity.
        /// </summary>
        public Registration(XmlElement elReg, ExternalConfiguration externConfig)
            : this()
        {
            string packageId = elReg.GetAttribute("scorm_package_id");
            this.Package = Retrieve.Implementation.GetPackageInfo(packageId, externConfig);
            InitializeFromXML(elReg, externConfig);
        }

        /// <summary>
        /// Uses the given package, so the package lookup inside InitializeFromXML is skipped; the
        /// null configuration would only matter if pkg were null and the attribute present.
        /// </summary>
        public Registration(XmlElement elReg, Package pkg)
            : this()
        {
            this.Package = pkg;

            InitializeFromXML(elReg, null);
        }

        /// <summary>
        /// Reads the stored form written by ToXmlElement: scalar attributes first, then the
        /// activities, attemptHistory, objectives, sspbuckets and allshareddata child lists. Any
        /// attribute or child that is absent leaves the constructor default in place, so a missing
        /// list stays an empty array. A null element leaves the object entirely at its defaults.
        /// </summary>
        protected virtual void InitializeFromXML(XmlElement elReg, ExternalConfiguration externConfig)
        {
            if (elReg != null)
            {
                if (elReg.HasAttribute("scorm_registration_id"))
                {
                    Id = elReg.GetAttribute("scorm_registration_id");
                }

                // Only fetches the package when a constructor has not set one; Package must be
                // non-null before the activity lists below are parsed.
                if (this.Package == null && elReg.HasAttribute("scorm_package_id"))
                {
                    string packageID = elReg.GetAttribute("scorm_package_id");
                    this.Package = Retrieve.Implementation.GetPackageInfo(packageID, externConfig);
                }

                if (elReg.HasAttribute("createdForCredit"))
                {
                    CreatedForCredit = new NullableBoolean(CommonFunctions.ConvertStringToBoolean(elReg.GetAttribute("createdForCredit")));
                }

                if (elReg.HasAttribute("trackingEnabled"))
                {
                    TrackingEnabled = CommonFunctions.ConvertStringToBoolean(elReg.GetAttribute("trackingEnabled"));
                }

                if (elReg.HasAttribute("lessonMode"))
                {
                    // int.Parse throws FormatException if the stored value is not an integer,
                    // which aborts construction.
                    LessonMode = new Mode(int.Parse(elReg.GetAttribute("lessonMode")));
                }
                if (elReg.HasAttribute("suspendedActivity"))
                {
                    SuspendedActivity = elReg.GetAttribute("suspendedActivity");
                }
                if (elReg.HasAttribute("globalObjectiveScope"))
                {
                    GlobalObjectiveScope = elReg.GetAttribute("globalObjectiveScope");
                }
                
                // DateTime.Parse throws on an unparseable value; ToXmlElement writes both dates in
                // the "u" format, which it reads back.
                if (elReg.HasAttribute("updateDt"))
                {
                    Update_dt = DateTime.Parse(elReg.GetAttribute("updateDt"));
                }

                if (elReg.HasAttribute("updateDt_utc"))
                {
                    Update_dt_utc = DateTime.Parse(elReg.GetAttribute("updateDt_utc")); 
                }

                // Only immediate children named exactly "activities" and "Activity" are read, so
                // deeper or differently cased elements are ignored.
                XmlElement elActivities = XmlFunctions.GetImmediateChildByName(elReg, "activities");

                if (elActivities != null)
                {
                    ArrayList activitiesList = new ArrayList();

                    foreach (XmlElement elActivity in XmlFunctions.GetImmediateChildrenByName(elActivities, "Activity"))
                    {
                        Activity activity = new Activity(elActivity, this.Package.AllLearningObjects);
                        activitiesList.Add(activity);
                    }

                    Activities = (Activity[])activitiesList.ToArray(typeof(Activity));
                }
                
                // Attempt history activities are rebuilt against the same learning object list as
                // the live activities but kept in a separate array.
                XmlElement elAttemptHistory = XmlFunctions.GetImmediateChildByName(elReg, "attemptHistory");

                if (elAttemptHistory != null)
                {
                    ArrayList attemptHistoryList = new ArrayList();

                    foreach (XmlElement elActivity in XmlFunctions.GetImmediateChildrenByName(elAttemptHistory, "Activity"))
                    {
                        Activity activity = new Activity(elActivity, this.Package.AllLearningObjects);
                        attemptHistoryList.Add(activity);
                    }

                    AttemptHistory = (Activity[])attemptHistoryList.ToArray(typeof(Activity));
                }
                

                XmlElement elObjectives = XmlFunctions.GetImmediateChildByName(elReg, "objectives");

                if (elObjectives != null)
                {
                    ArrayList objectivesList = new ArrayList();

                    foreach (XmlElement elGlobalObjective in XmlFunctions.GetImmediateChildrenByName(elObjectives, "GlobalObjective"))
                    {
                        GlobalObjective objective = new GlobalObjective(elGlobalObjective);
                        objectivesList.Add(objective);
                    }

                    GlobalObjectives = (GlobalObjective[])objectivesList.ToArray(typeof(GlobalObjective));
                }

                // Bucket and shared data elements are read in document order; each bucket element
                // carries its own BucketIndex, which Update later compares with MaxSSPBucketId.
                XmlElement sspbucketsNode = XmlFunctions.GetImmediateChildByName(elReg, "sspbuckets");
                if (sspbucketsNode != null)
                {
                    ArrayList sspBucketsList = new ArrayList();
                    foreach (XmlElement bucketEl in XmlFunctions.GetImmediateChildrenByName(sspbucketsNode, "bucket"))
                    {
                        SSPBucket bucket = new SSPBucket(bucketEl);
                        sspBucketsList.Add(bucket);
                    }
                    SSPBuckets = (SSPBucket[])sspBucketsList.ToArray(typeof(SSPBucket));
                }

                XmlElement allSharedDataNode = XmlFunctions.GetImmediateChildByName(elReg, "allshareddata");
                if (allSharedDataNode != null)
                {
                    ArrayList sharedDataList = new ArrayList();
                    foreach (XmlElement sharedDataXml in XmlFunctions.GetImmediateChildrenByName(allSharedDataNode, "SharedData"))
                    {
                        sharedDataList.Add(new SharedData(sharedDataXml));
                    }
                    SharedData = (SharedData[])sharedDataList.ToArray(typeof(SharedData));
                }
            }
        }

        /// <summary>
        /// Adds this learning object's activity before recursing into its children, so Activities
        /// ends up in depth-first pre-order with each parent ahead of its descendants. Each visit
        /// also registers every global objective, shared data target and SSP bucket the object
        /// refers to, ignoring ones already seen.
        /// </summary>
        private void CreateActivityForEveryLearningObject(LearningObject learningObject, bool forCredit, Package package)
        {
            // The third argument is true when the object has a launch href or the package is
            // TinCan.
            Activity activity = new Activity(learningObject, forCredit, learningObject.Href.Length > 0 || package.LearningStandard.IsTinCan());
            if (activity.RunTime != null) //can be null for Assets
            {
                // Audio level is initialized from the learning standard only if the runtime has
                // not already set one.
                if (!activity.RunTime.IsAudioLevelInitialized())
                {
                    activity.RunTime.InitializeAudioLevel(package.LearningStandard);
                }

                var learningStandard = package.LearningStandard;
                // Under AICC, when the system setting does not ask for a session per launch, one
                // session is created now and kept for the life of the registration.
                if (learningStandard.IsAICC() &&
                    !ConfigurationManager.GetSystemSettings().AiccSessionPerLaunch)
                {
                    activity.AiccSession = new AiccSession();

                    // Default to AiccSession.AiccSessionId, which is the full session ID
                    activity.AiccSessionId = activity.AiccSession.AiccSessionId;
                }
            }
            // Under cmi5, activities for objective-type learning objects are kept in the list but
            // flagged as not included.
            if (package.LearningStandard.IsCmi5() && learningObject.Type.Value == TorsaNor.ScormContentPlayer.Logic.ScormTypeValue.OBJECTIVE)
            {
                activity.Included = false;
            }


            activityListBuilder.Add(activity);

            // Create global objectives

            if (learningObject.SequencingData.PrimaryObjective != null)
            {
                // Both the primary objective's maps and every other objective's maps feed global
                // objectives, and repeated target ids collapse to one entry.
                foreach (SequencingObjectiveMap map in learningObject.SequencingData.PrimaryObjective.Maps)
                {
                    AddGlobalObjectiveIfNotPresent(map.TargetObjectiveId);
                }
            }

            foreach (SequencingObjective objective in learningObject.SequencingData.Objectives)
            {
                foreach (SequencingObjectiveMap map in objective.Maps)
                {
                    AddGlobalObjectiveIfNotPresent(map.TargetObjectiveId);
                }
            }

            // Create shared data

            foreach (SharedDataMap sharedDataMap in learningObject.SharedDataMaps)
            {
                AddSharedDataIfNotPresent(sharedDataMap.TargetId);
            }

            // The item identifier is passed so that session-persistence buckets can be keyed to
            // this activity.
            foreach (SSPBucketDefinition bucketDefinition in learningObject.SSPBuckets)
            {
                AddSSPBucketIfNotPresent(bucketDefinition, learningObject.ItemIdentifier);
            }

            foreach (LearningObject childLearningObject in learningObject.Children)
            {
                CreateActivityForEveryLearningObject(childLearningObject, forCredit, package);
            }
        }

        /// <summary>
        /// A linear scan makes the first occurrence of an identifier win. The new objective's index
        /// is the builder count before adding, so ids A, B, A give objectives A at index 0 and B at
        /// index 1. Id must already be set, as the constructor does, so it is copied into the
        /// objective.
        /// </summary>
        private void AddGlobalObjectiveIfNotPresent(string identifier)
        {
            foreach (GlobalObjective objective in globalObjectiveBuilder)
            {
                if (objective.Identifier == identifier)
                {
                    return;
                }
            }

            GlobalObjective globalObjective = new GlobalObjective(identifier, globalObjectiveBuilder.Count);
            globalObjective.ScormRegistrationId = Id;
            globalObjectiveBuilder.Add(globalObjective);
        }

        /// <summary>
        /// Same first-wins deduplication as global objectives, with the index taken from the
        /// builder count, so targets X, X, Y become X at index 0 and Y at index 1.
        /// </summary>
        private void AddSharedDataIfNotPresent(string identifier)
        {
            foreach (SharedData data in sharedDataBuilder)
            {
                if (data.SharedDataId == identifier)
                {
                    return;
                }
            }

            SharedData sharedData = new SharedData(identifier, sharedDataBuilder.Count);
            sharedDataBuilder.Add(sharedData);
        }

        /// <summary>
        /// Session-persistence buckets are unique per identifier and activity, while any other
        /// persistence is unique per identifier alone. A session bucket "b" defined on items I1 and
        /// I2 yields two buckets; a non-session bucket "b" on both yields one.
        /// </summary>
        private void AddSSPBucketIfNotPresent(SSPBucketDefinition bucketDefinition, string itemIdentifier)
        {
            bool localToActivity = bucketDefinition.Persistence.Value == SSPPersistenceValue.SESSION;

            // Duplicates are checked against both SSPBuckets and sspBucketBuilder, since new
            // buckets are appended to sspBucketBuilder while SSPBuckets may still be empty.
            ArrayList knownBuckets = new ArrayList(SSPBuckets);
            knownBuckets.AddRange(sspBucketBuilder);
            foreach (SSPBucket bucket in knownBuckets)
            {
                if (localToActivity)
                {
                    if (bucket.Identifier == bucketDefinition.Identifier &&
                        bucket.LocalActivityId == itemIdentifier)
                    {
                        return;
                    }
                }
                else
                {
                    if (bucket.Identifier == bucketDefinition.Identifier)
                    {
                        return;
                    }
                }
            }

            // BucketIndex is the builder count, not the total with SSPBuckets, so after a
            // registration is loaded from XML the first bucket appended here gets index 0.
            SSPBucket newBucket = new SSPBucket(bucketDefinition);
            newBucket.BucketIndex = sspBucketBuilder.Count;
            if (localToActivity)
            {
                newBucket.LocalActivityId = itemIdentifier;
            }

            sspBucketBuilder.Add(newBucket);
        }

        /// <summary>
        /// Emits a JavaScript constructor call whose argument order is id, suspended activity,
        /// tracking flag, lesson mode, package, then the activity, global objective, SSP bucket and
        /// shared data arrays; that order must match the script-side Registration constructor.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("new Registration (\r\n");
            // One extra tab is added for the arguments, and the same deeper prefix is passed to
            // the nested package and array writers.
            tabPrefix += "\t";
            sb.Append(tabPrefix + JavaScript.Write(id) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(suspendedActivity) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(trackingEnabled) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(lessonMode.ToString()) + ", \r\n");
            sb.Append(tabPrefix + Package.ToJavaScriptObject(tabPrefix) + ", \r\n");

            sb.Append(JavaScript.WriteCollectionAsArray(Activities, tabPrefix) + ", \r\n");
            sb.Append(JavaScript.WriteCollectionAsArray(GlobalObjectives, tabPrefix) + ", \r\n");
            sb.Append(JavaScript.WriteCollectionAsArray(SSPBuckets, tabPrefix) + ", \r\n");
            sb.Append(JavaScript.WriteCollectionAsArray(SharedData, tabPrefix) + "\r\n");

            sb.Append(tabPrefix + ")");

            return sb.ToString();
        }

        /// <summary>
        /// Builds a standalone RunTimeData document holding the registration id, dates, suspended
        /// activity, every activity, and the global objectives and shared data. SSP buckets are not
        /// included.
        /// </summary>
        public XmlDocument GetRuntimeXml()
        {
            XmlDocument runTimeXml = XmlSafety.CreateXmlDocumentForWriting();
            
            XmlElement runtimeDataElement = runTimeXml.CreateElement("RunTimeData");
            runtimeDataElement.SetAttribute("RegistrationId", this.Id);
            // Each date attribute is written only when the formatted string is non-null;
            // LastAccessDate always comes from Update_dt_utc.
            SetAttributeIfNotNull(runtimeDataElement, FirstAccessDateAttribute, NullableDateTime.GetISO8601String(FirstAccessUtc));
            SetAttributeIfNotNull(runtimeDataElement, LastAccessDateAttribute, NullableDateTime.GetISO8601String(new NullableDateTime(Update_dt_utc)));
            SetAttributeIfNotNull(runtimeDataElement, CompletedDateAttribute, NullableDateTime.GetISO8601String(CompletedUtc));
            // An empty or null suspended activity leaves the attribute off rather than writing an
            // empty value.
            if (!string.IsNullOrEmpty(SuspendedActivity))
                runtimeDataElement.SetAttribute("SuspendedActivityId", this.SuspendedActivity);

            runTimeXml.AppendChild(runtimeDataElement);

            foreach (Activity activty in Activities)
            {
                runtimeDataElement.AppendChild(activty.ToXmlElement(runTimeXml));
            }

            // The null checks cover arrays that a caller set to null through the public fields;
            // the constructors never leave them null.
            if (GlobalObjectives != null)
            {
                foreach (GlobalObjective objective in GlobalObjectives)
                {
                    runtimeDataElement.AppendChild(objective.ToXmlElement(runTimeXml));
                }
            }

            if (SharedData != null)
            {
                foreach (SharedData data in SharedData)
                {
                    runtimeDataElement.AppendChild(data.ToXmlElement(runTimeXml));
                }
            }

            return runTimeXml;
        }


        private void SetAttributeIfNotNull(XmlElement element, string name, string value)
        {
            if (value != null)
                element.SetAttribute(name, value);
        }

        /// <summary>
        /// Writes without an external registration id or configuration; this class itself ignores
        /// both arguments in the three-argument overload.
        /// </summary>
        public System.Xml.XmlElement ToXmlElement(System.Xml.XmlDocument doc)
        {
            return ToXmlElement(doc, null, null);
        }

        /// <summary>
        /// Produces the stored form that InitializeFromXML reads back: scalar attributes followed
        /// by the activities, attemptHistory, objectives, sspbuckets and allshareddata child lists.
        /// Every list element is written even when empty, and the round trip depends on the
        /// attribute and element names staying identical in both methods.
        /// </summary>
        public virtual System.Xml.XmlElement ToXmlElement(System.Xml.XmlDocument doc, ExternalRegistrationId externalRegistrationId, ExternalConfiguration externalConfig)
        {
            System.Xml.XmlElement registration = doc.CreateElement("registration");

            registration.SetAttribute("scorm_registration_id", this.Id);
            registration.SetAttribute("scorm_package_id", this.Package.Id);
            // Booleans are written with bool.ToString, giving "True" or "False", which
            // CommonFunctions.ConvertStringToBoolean reads back.
            registration.SetAttribute("trackingEnabled", this.TrackingEnabled.ToString());

            if (CreatedForCredit != null)
                registration.SetAttribute("createdForCredit", CreatedForCredit.Value.ToString());

            registration.SetAttribute("lessonMode", ((int)LessonMode.Value).ToString());
            // The "u" format does no time zone conversion, so Update_dt_utc must already hold UTC
            // for the trailing Z to be correct; Update_dt is converted first for that reason.
            registration.SetAttribute("updateDt_utc", Update_dt_utc.ToString("u"));
            registration.SetAttribute("updateDt", Update_dt.ToUniversalTime().ToString("u")); //just in case

            registration.SetAttribute("globalObjectiveScope", GlobalObjectiveScope);   

            // The suspended activity is written only if it matches one of the activities, so a
            // stale id that no longer matches any activity is dropped on save.
            string suspendedActivityId = null;
            System.Xml.XmlElement activities = doc.CreateElement("activities");
            
            foreach (Activity activity in this.Activities)
            {
                if (suspendedActivity != null && suspendedActivity != String.Empty && suspendedActivity == activity.DatabaseIdentifier.ToString())
                {
                    suspendedActivityId = activity.DatabaseIdentifier;
                }

                activities.AppendChild(activity.ToXmlElement(doc));
            }

            registration.AppendChild(activities);

            if (suspendedActivityId != null)
            {
                registration.SetAttribute("suspendedActivity", suspendedActivityId);
            }

            System.Xml.XmlElement attemptHistory = doc.CreateElement("attemptHistory");
            foreach (Activity activity in this.AttemptHistory)
            {
                attemptHistory.AppendChild(activity.ToXmlElement(doc));
            }
            registration.AppendChild(attemptHistory);

            System.Xml.XmlElement objectives = doc.CreateElement("objectives");
            
            foreach (GlobalObjective objective in GlobalObjectives)
            {
                objectives.AppendChild(objective.ToXmlElement(doc));
            }

            registration.AppendChild(objectives);

            System.Xml.XmlElement sspbuckets = doc.CreateElement("sspbuckets");
            foreach (SSPBucket bucket in this.SSPBuckets)
            {
                sspbuckets.AppendChild(bucket.ToXmlElement(doc));
            }
            registration.AppendChild(sspbuckets);

            System.Xml.XmlElement allshareddata = doc.CreateElement("allshareddata");
            foreach (SharedData data in SharedData)
            {
                allshareddata.AppendChild(data.ToXmlElement(doc));
            }

            registration.AppendChild(allshareddata);

            return registration;
        }

        /// <summary>
        /// Walks from startActivity up through each ancestor, recomputing every parent from its
        /// current children with the package's score and status rollup modes. It returns the start
        /// activity followed by each ancestor in order, which is the list GenerateUpdateData
        /// expects. Parents are changed in place, and each higher level sees the values just
        /// written below it.
        /// </summary>
        public ArrayList RollupActivityState(Activity startActivity, bool ignoreObjectiveChildren)
        {
			ArrayList changedActivites = new ArrayList();
            changedActivites.Add(startActivity);

            Activity parentActivity = GetParentActivity(startActivity);
            
            // Only the direct parent inherits the child's start timestamp, and only if the parent
            // has none yet.
            if (parentActivity != null && startActivity.ActivityStartTimestampUtc.Value != ScormTime.UNDEFINED && parentActivity.ActivityStartTimestampUtc.Value == ScormTime.UNDEFINED)
                parentActivity.ActivityStartTimestampUtc = startActivity.ActivityStartTimestampUtc;

            while (parentActivity != null)
            {
                // Children are resolved against the current Activities array; a child learning
                // object with no activity makes GetChildActivities throw, which aborts the whole
                // rollup.
                ArrayList childActivities = GetChildActivities(parentActivity, ignoreObjectiveChildren);

                // Each "all" or "no" flag starts true and is ANDed with the per-child value
                // through x ? y : false, so a single false child clears it for good. If every
                // child is skipped, as objective-type children can be, the flags all stay true.
                bool oneChildAttempted = true;
                bool allChildrenComplete = true;
                bool allChildrenSatisfied = true;
                bool noChildrenFailed = true;
                bool allChildrenFailed = true;
                bool allChildrenCompletedAndNotFailed = true;

                bool atLeastOneActivityMarkedCompleted = false;
                int activityWithMeasureCount = 0;
                int activityWithNonZeroMeasureCount = 0;
                // double.MinValue marks "no child has a measure"; the first measured child resets
                // it to 0 before adding, so score rollup runs only if at least one child was
                // measured.
                double rawScore = System.Double.MinValue;
                double childScore = 0;
                double activityNormalizedMeasure = 0;
                long totalExperiencedDuration = 0;
                double sumCompletionAmounts = 0;

                foreach (Activity childActivity in childActivities)
                {
                    bool childAttemptprogressed = childActivity.AttemptProgressStatus;
                    bool childSuccessProgressed = childActivity.GetPrimaryObjective().ProgressStatus;
                    bool childSatisfied = childActivity.IsSatisfied();
                    // A child counts as failed only when its primary objective has progress status
                    // and is not satisfied; a child with no success status is neither satisfied
                    // nor failed.
                    bool childFailed = childSuccessProgressed && !childSatisfied;
                    bool childCompleted = childActivity.IsCompleted();
                    // Despite its name, this is false only for a child that is completed but lacks
                    // attempt progress, and it feeds noChildrenFailed.
                    bool childNotCompletedOrIsProgressed = (childCompleted ? childAttemptprogressed : true);
                    bool childCompletedAndNotFailed = childCompleted && (!childFailed);
                    bool childCompletionAmountProgressed = childActivity.AttemptCompletionAmountStatus;

                    oneChildAttempted = (oneChildAttempted || childAttemptprogressed);
                    allChildrenFailed = (allChildrenFailed ? childFailed : false);
                    allChildrenCompletedAndNotFailed = (allChildrenCompletedAndNotFailed ? childCompletedAndNotFailed : false);
                    allChildrenComplete = (allChildrenComplete ? childCompleted : false);
                    allChildrenSatisfied = (allChildrenSatisfied ? childSatisfied : false);
                    noChildrenFailed = (noChildrenFailed ? childNotCompletedOrIsProgressed : false);
                    // Set when any child is completed or reports a completion amount; it decides
                    // whether the parent's completion amount is rewritten.
                    atLeastOneActivityMarkedCompleted = atLeastOneActivityMarkedCompleted || childCompleted || childCompletionAmountProgressed;

                    // activityNormalizedMeasure is overwritten for every child, and set to 0 for
                    // an unmeasured one, so after the loop it is the last child's measure;
                    // LAST_SCO_SCORE relies on that.
                    ActivityObjective objective = childActivity.GetPrimaryObjective();
                    if (objective.MeasureStatus)
                    {
                        activityNormalizedMeasure = objective.NormalizedMeasure;
                        activityWithMeasureCount++;
                        if (objective.NormalizedMeasure != 0)
                        {
                            activityWithNonZeroMeasureCount++;
                        }
                        
                        // For children measuring 0.8, 0 and unmeasured, rawScore ends at 0.8,
                        // activityWithMeasureCount at 2 and activityWithNonZeroMeasureCount at 1.
                        if (rawScore == System.Double.MinValue)
                        {
                            rawScore = 0;
                        }
                        rawScore += objective.NormalizedMeasure;
                    }
                    else
                    {
                        activityNormalizedMeasure = 0;
                    }

                    // Only positive reported durations are summed; null or zero values contribute
                    // nothing.
                    if (childActivity.ActivityExperiencedDurationReported != null
                        && childActivity.ActivityExperiencedDurationReported.Value > 0)
                    {
                        totalExperiencedDuration += childActivity.ActivityExperiencedDurationReported.Value;
                    }

                    // A completed child counts as 1 regardless of its reported amount; an
                    // incomplete child contributes its amount only if it has one. Children
                    // completed, at 0.5, and with no amount sum to 1.5.
                    if (childCompleted)
                    {
                        sumCompletionAmounts++;
                    }
                    else if (childCompletionAmountProgressed)
                    {
                        sumCompletionAmounts += childActivity.AttemptCompletionAmount;
                    }
                }

                #region Roll up Score

                // For the example above, 0.8 measured over 3 children, the modes give:
                // course-provided 0.8, average of all 0.2667, average of scored children 0.4, and
                // average of non-zero scores 0.8.
                if (rawScore != System.Double.MinValue)
                {
                    switch (Package.Properties.ScoreRollupMode.Value)
                    {
                        case ScoreRollupMethodValue.SCORE_PROVIDED_BY_COURSE:
                            childScore = rawScore;
                            break;
                        case ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS:
                            childScore = rawScore / childActivities.Count;
                            break;
                        case ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES:
                            childScore = rawScore / activityWithMeasureCount;
                            break;
                        case ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES:
                            // Divides only by children with a non-zero measure. When there are
                            // none, the score is 0.
                            childScore = activityWithNonZeroMeasureCount > 0 ? rawScore / activityWithNonZeroMeasureCount : 0;
                            break;
                        // Divides the measured sum by the package's fixed count of scoring
                        // objects, so a sum of 1.6 with a count of 4 gives 0.4 whatever the number
                        // of children.
                        case ScoreRollupMethodValue.FIXED_AVERAGE:
                            if (GetParentActivity(parentActivity) == null)
                            {
                                double scoreScaledSum = 0;
                                foreach (Activity a in Activities)
                                {
                                    if (a.RunTime != null && a.ActivityObjectives[0].MeasureStatus)
                                        scoreScaledSum += a.RunTime.ScoreScaled;
                                }

                            }
                            childScore = rawScore / Package.Properties.ScoreRollupMode.NumberOfScoringObjects;
                            break;
                        // Uses the measure left by the last child in the list, which is 0 when
                        // that child had no measure even if earlier children did.
                        case ScoreRollupMethodValue.LAST_SCO_SCORE:
                            childScore = activityNormalizedMeasure;
                            break;
                        default:
                            //Shouldn't be a possible state, this is just to make this complete and safe.
                            throw new ScormContentPlayerApplicationException("Invalid Score Rollup Mode Detected-" + Package.Properties.ScoreRollupMode);
                    }

                    // Rounding to 7 decimals keeps results such as 0.26666666666666666 stable as
                    // 0.2666667 when stored and compared with thresholds.
                    childScore = Math.Round(childScore, 7);

                    // Index 0 of ActivityObjectives is treated as the parent's primary objective
                    // for every score and success write in this method.
                    parentActivity.ActivityObjectives[0].MeasureStatus = true;
                    parentActivity.ActivityObjectives[0].NormalizedMeasure = childScore;
                }

                #endregion Roll up Score

                #region Roll up Progress Status

                // Sets both progress flags on the parent whenever oneChildAttempted holds after
                // the loop.
                if (oneChildAttempted)
                {
                    parentActivity.AttemptProgressStatus = true;
                    parentActivity.ActivityProgressStatus = true;
                }

                #endregion Roll up Progress Status

                #region Roll up Completion Amount

                // The parent's amount is the per-child average over all children, unskipped ones
                // included, so 1.5 over 2 children gives 0.75.
                if (atLeastOneActivityMarkedCompleted)
                {
                    parentActivity.AttemptCompletionAmountStatus = true;
                    parentActivity.AttemptCompletionAmount = sumCompletionAmounts / childActivities.Count;
                }

                #endregion Roll up Completion Amount

                #region Roll up completion

                // The completion status is reset to false here and is only made true again by one
                // of the mode branches below, so a mode that does not match leaves the parent
                // incomplete.
                if (noChildrenFailed || oneChildAttempted)
                {
                    parentActivity.AttemptProgressStatus = true;
                    parentActivity.AttemptCompletionStatus = false; //unknown.
                }

                // When true, the status branches below also set the parent's success; when false,
                // success is derived after the switch only from all-failed or all-satisfied
                // children.
                bool applyRollupToSuccess = Package.Properties.ApplyRollupStatusToSuccess.ToBoolean();

                switch (Package.Properties.StatusRollupMode.Value)
                {
                    case StatusRollupMethodValue.STATUS_PROVIDED_BY_COURSE:
                        if (allChildrenComplete)
                        {
                            parentActivity.AttemptProgressStatus = true;
                            parentActivity.AttemptCompletionStatus = true;
                            if (applyRollupToSuccess)
                            {
                                parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                            }
                        }
                        break;

                    // Fires when every child is complete, every child is satisfied, or every child
                    // failed. With all failed and a configured completion status for failed
                    // success that is not Unknown, completion mirrors allChildrenComplete and
                    // success follows it.
                    case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE:
                        if (allChildrenComplete || allChildrenSatisfied || allChildrenFailed)
                        {
                            parentActivity.AttemptProgressStatus = true;
                            
                            if (allChildrenFailed && 
                                Package.Properties.CompletionStatOfFailedSuccessStat.Value != CompletionStatusValue.Unknown)
                            {
                                parentActivity.AttemptCompletionStatus = allChildrenComplete;
                                
                                //only change the attempt success values if specified
                                if (applyRollupToSuccess)
                                {
                                    if (allChildrenComplete)
                                    {
                                        parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                        parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                                    }
                                    else
                                    {
                                        parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                        parentActivity.ActivityObjectives[0].SatisfiedStatus = false;
                                    }
                                }
                            }
                            else
                            {
                                // Under this mode, a parent reached through "all complete" or "all
                                // satisfied" is marked satisfied when rollup applies to success, as
                                // the threshold mode below does in the same branch.
                                parentActivity.AttemptCompletionStatus = true;

                                //only change the attempt success values if specified
                                if (applyRollupToSuccess)
                                {
                                    parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                    parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                                }
                            }
                        }
                        break;

                    // Requires every child to be both completed and not failed, so one unsatisfied
                    // child with success status blocks completion.
                    case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED:
                        if (allChildrenCompletedAndNotFailed)
                        {
                            parentActivity.AttemptProgressStatus = true;
                            parentActivity.AttemptCompletionStatus = true;
                            if (applyRollupToSuccess)
                            {
                                parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                            }
                        }
                        break;

                    // childScore is 0 when no child had a measure, so a threshold of 0 is met even
                    // without scores; with threshold 0.7, a rolled-up score of 0.75 completes the
                    // parent.
                    case StatusRollupMethodValue.COMPLETE_WHEN_THRESHOLD_SCORE_IS_MET:
                        if (childScore >= Package.Properties.StatusRollupMode.ThresholdScore)
                        {
                            parentActivity.AttemptProgressStatus = true;
                            parentActivity.AttemptCompletionStatus = true;
                            if (applyRollupToSuccess)
                            {
                                parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                            }
                        }
                        break;

                    // Combines the "all units" test with the score threshold: both must hold
                    // before any status changes, and the inner branches then act as in the
                    // all-complete mode.
                    case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_THRESHOLD_SCORE_IS_MET:
                        if (allChildrenComplete || allChildrenSatisfied || allChildrenFailed)
                        {
                            if (childScore >= Package.Properties.StatusRollupMode.ThresholdScore)
                            {
                                parentActivity.AttemptProgressStatus = true;

                                if (allChildrenFailed &&
                                    Package.Properties.CompletionStatOfFailedSuccessStat.Value != CompletionStatusValue.Unknown)
                                {
                                    parentActivity.AttemptCompletionStatus = allChildrenComplete;
                                    
                                    //only change the attempt success values if specified
                                    if (applyRollupToSuccess)
                                    {
                                        if (allChildrenComplete)
                                        {
                                            parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                            parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                                        }
                                        else
                                        {
                                            parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                            parentActivity.ActivityObjectives[0].SatisfiedStatus = false;
                                        }
                                    }
                                }
                                else
                                {
                                    parentActivity.AttemptCompletionStatus = true;
                                    
                                    //only change the attempt success values if specified
                                    if (applyRollupToSuccess)
                                    {
                                        parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                        parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                                    }
                                }
                            }
                        }
                        break;

                    // Needs only every child satisfied; their completion status is not consulted.
                    case StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_ARE_PASSED:
                        if (allChildrenSatisfied)
                        {
                            parentActivity.AttemptProgressStatus = true;
                            parentActivity.AttemptCompletionStatus = true;
                            if (applyRollupToSuccess)
                            {
                                parentActivity.ActivityObjectives[0].ProgressStatus = true;
                                parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                            }
                        }
                        break;
                    default:
                        //Shouldn't be a possible state, this is just to make this complete and safe.
                        throw new ScormContentPlayerApplicationException("Invalid Status Rollup Mode Detected-" + Package.Properties.StatusRollupMode);
                }

                // Success is always rewritten here when rollup does not apply to it: failed when
                // all children failed, passed when all are satisfied, otherwise unknown by
                // clearing both flags.
                if (!applyRollupToSuccess)
                {
                    if (allChildrenFailed)
                    {
                        parentActivity.ActivityObjectives[0].ProgressStatus = true;
                        parentActivity.ActivityObjectives[0].SatisfiedStatus = false;
                    }
                    else if (allChildrenSatisfied)
                    {
                        parentActivity.ActivityObjectives[0].ProgressStatus = true;
                        parentActivity.ActivityObjectives[0].SatisfiedStatus = true;
                    }
                    else
                    {                
                        parentActivity.ActivityObjectives[0].ProgressStatus = false;
                        parentActivity.ActivityObjectives[0].SatisfiedStatus = false;
                    }
                }

                #endregion roll up completion

                // The parent's reported duration is replaced by the sum of its children's positive
                // durations; if none is positive, the previous value stays.
                if (totalExperiencedDuration > 0)
                {
                    parentActivity.ActivityExperiencedDurationReported = new ScormTimeSpan(totalExperiencedDuration);
                }

                // Each ancestor is appended after it is updated, then the walk moves one level up;
                // the loop ends at the activity with no parent.
                changedActivites.Add(parentActivity);
                parentActivity = GetParentActivity(parentActivity);
            }

            return changedActivites;
        }

        /// <summary>
        /// Returns the activities for parentActivity's child learning objects in their definition
        /// order, matched by DatabaseIdentifier, optionally skipping objective-type children; each
        /// lookup scans the whole Activities array.
        /// </summary>
        private ArrayList GetChildActivities(Activity parentActivity, bool ignoreObjectiveChildren)
        {
            ArrayList childActivities = new ArrayList();
			
            foreach (LearningObject def in parentActivity.ScormObject.Children)
            {
                if (ignoreObjectiveChildren && def.Type.Value.Equals(ScormTypeValue.OBJECTIVE))
                    continue;

                Activity childActivity = null;

                foreach (Activity act in Activities)
                {
                    if (act.ScormObject.DatabaseIdentifier == def.DatabaseIdentifier)
                    {
                        childActivity = act;
                        break;
                    }
                }

                // A child definition with no matching activity is treated as an inconsistent
                // registration and throws rather than being skipped.
                if (childActivity != null)
                    childActivities.Add(childActivity);
                else
                    throw new ScormContentPlayerApplicationException("Child activity not found");
            }

            return childActivities;
        }

        /// <summary>
        /// Finds the activity whose learning object lists this activity's learning object as a
        /// child; returns null for a top-level activity, which ends the rollup loop.
        /// </summary>
        private Activity GetParentActivity(Activity activity)
        {
            foreach (Activity a in Activities)
            {
                foreach (LearningObject child in a.ScormObject.Children)
                {
                    if (child.DatabaseIdentifier == activity.ScormObject.DatabaseIdentifier)
                    {
                        return a;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Serializes every activity with the suspended activity, launch history id and tracking
        /// attributes, then compresses the XML text into a byte array for storage.
        /// </summary>
        public byte[] GenerateRuntimeClob()
        {
            return SqlUtilities.CompressTextToBlob(GenerateRuntimeUpdateData(true, Activities).OuterXml);
        }

        /// <summary>
        /// Writes only the given activities, usually the list returned by RollupActivityState,
        /// without the suspended activity, launch history or tracking attributes, and tags the root
        /// with the package's learning standard.
        /// </summary>
        public XmlDocument GenerateUpdateData(ArrayList updatedActivities)
        {
            Activity[] activitiesArray = updatedActivities.ToArray(typeof(Activity)) as Activity[];
            XmlDocument updateDataDoc = GenerateRuntimeUpdateData(false, activitiesArray);
            updateDataDoc.DocumentElement.SetAttribute("LearningStandard", Package.LearningStandard.ToString());
            return updateDataDoc;
        }
        
        /// <summary>
        /// The root RunTimeData element always carries RegistrationId. addAttributes adds
        /// SuspendedActivityId, LaunchHistoryId and TrackingEnabled, and one element per given
        /// activity is appended in order.
        /// </summary>
        private XmlDocument GenerateRuntimeUpdateData(bool addAttributes, Activity[] activitiesToAdd)
        {
            XmlDocument runTimeXmlDoc = XmlSafety.CreateXmlDocumentForWriting();

            runTimeXmlDoc.CreateXmlDeclaration("1.0", "UTF-16", null);

            XmlNode runTimeDataNode = runTimeXmlDoc.CreateElement("RunTimeData");
            XmlAttribute registrationIdAttribute = runTimeXmlDoc.CreateAttribute("RegistrationId");
            registrationIdAttribute.Value = id.ToString();
            runTimeDataNode.Attributes.Append(registrationIdAttribute);
            if (addAttributes)
            {
                XmlAttribute suspendedActivityIdAttribute = runTimeXmlDoc.CreateAttribute("SuspendedActivityId");
                suspendedActivityIdAttribute.Value = SuspendedActivity;
                runTimeDataNode.Attributes.Append(suspendedActivityIdAttribute);

                // currentLaunchHistoryId is set only by Update(XmlDocument), so before any such
                // update this attribute is written with a null value.
                XmlAttribute launchHistoryIdAttribute = runTimeXmlDoc.CreateAttribute("LaunchHistoryId");
                launchHistoryIdAttribute.Value = this.currentLaunchHistoryId;
                runTimeDataNode.Attributes.Append(launchHistoryIdAttribute);

                XmlAttribute trackingEnabledAttribute = runTimeXmlDoc.CreateAttribute("TrackingEnabled");
                trackingEnabledAttribute.Value = this.trackingEnabled.ToString();
                runTimeDataNode.Attributes.Append(trackingEnabledAttribute);
            }
            runTimeXmlDoc.AppendChild(runTimeDataNode);

            foreach (Activity activity in activitiesToAdd)
            {
                runTimeDataNode.AppendChild(activity.ToXmlElement(runTimeXmlDoc));
            }

            return runTimeXmlDoc;
        }
		
		/// <summary>
		/// Returns the first activity in array order with no parent, or null when Activities is
		/// empty; each candidate check scans every activity.
		/// </summary>
		public Activity GetRootActivity()
        {
            Activity rootActivity = null;

            foreach (Activity lookupActivity in Activities)
            {
                if (GetParentActivity(lookupActivity) == null)
                {
                    rootActivity = lookupActivity;
                    break;
                }
            }

            return rootActivity;
        }

        public string GlobalObjectiveScope
        {
            get
            {
                return globalObjectiveScope;
            }
            set
            {
                globalObjectiveScope = value;
            }
        }

        public string SuspendedActivity
        {
            get
            {
                return suspendedActivity;
            }
            set
            {
                suspendedActivity = value;
            }
        }
        
        public string Id
        {
            set
            {
                id = value;
            }
            get
            {
                return id;
            }
        }
		
        public Package Package
        {
            get
            {
                return package;
            }
            set
            {
                package = value;
            }
        }

        public Mode LessonMode
        {
            set
            {
                lessonMode = value;
            }
            get
            {
                return lessonMode;
            }
        }

        public bool TrackingEnabled
        {
            set
            {
                trackingEnabled = value;
            }

            get
            {
                return trackingEnabled;
            }
        }

        /// <summary>
        /// Null when the stored XML lacked createdForCredit; ToXmlElement then omits the attribute.
        /// </summary>
        public NullableBoolean CreatedForCredit { get; set; }
        public DateTime Update_dt { get; set; }

        public DateTime Update_dt_utc { get; set; }

        public NullableDateTime CreatedUtc { get; set; }

        public NullableDateTime FirstAccessUtc { get; set; }

        public NullableDateTime CompletedUtc { get; set; }

        /// <summary>
        /// True only after the package constructor clobbed the activities; the XML constructors
        /// leave it false, and only this class can set it.
        /// </summary>
        public bool IsClobbed { get; private set; }

        /// <summary>
        /// Carries a global objective's measure to GetRegistrationSummary; normalizedMeasure stays
        /// double.MinValue when no readable measured objective was found.
        /// </summary>
        private struct GlobalObjectiveMeasureInfo
        {
            public double normalizedMeasure;
            public bool satisfiedByMeasure;
            public double minNormalizedMeasure;
        }

        /// <summary>
        /// Later entries replace earlier ones with the same InteractionIndex, so merging stored
        /// interactions and then incoming ones makes the incoming data win on each shared index;
        /// null entries are skipped.
        /// </summary>
        private static void MergeInteractions(Dictionary<int, ActivityRunTimeInteraction> combinedInteractions, ActivityRunTimeInteraction[] interactions)
        {
            foreach (ActivityRunTimeInteraction interaction in interactions)
            {
                if (interaction != null)
                    combinedInteractions[interaction.InteractionIndex] = interaction;
            }
        }

        /// <summary>
        /// Places each interaction at its own index, so the indexes must be exactly 0 to count
        /// minus 1. With indexes 0, 1 and 3 the count is 3, and index 3 exceeds the last slot, 2,
        /// so it throws.
        /// </summary>
        private static ActivityRunTimeInteraction[] InteractionsToArray(ICollection<ActivityRunTimeInteraction> interactions)
        {
            var interactionsArr = new ActivityRunTimeInteraction[interactions.Count];

            foreach (ActivityRunTimeInteraction runTimeInteraction in interactions)
            {
                if (runTimeInteraction.InteractionIndex > interactionsArr.Length - 1)
                {
                    throw new System.InvalidOperationException("InteractionsToArray expects a packed set of interactions");
                }
                interactionsArr[runTimeInteraction.InteractionIndex] = runTimeInteraction;
            }

            return interactionsArr;
        }

        /// <summary>
        /// Merges client runtime XML into the registration: each Activity element replaces the
        /// stored activity with the same DatabaseIdentifier, keeping its learning object link and
        /// merging interactions by index. Global objectives are replaced by identifier, shared data
        /// values copied, and SSP buckets replaced or added. Any activity, objective or shared data
        /// element with no match throws partway through, leaving earlier replacements applied.
        /// </summary>
        public void Update(XmlDocument runtimeXmlDoc)
        {
            XmlElement dataElement = runtimeXmlDoc.DocumentElement;

            string suspendedActivityId = XmlFunctions.GetStringAttribute(dataElement, "SuspendedActivityId");
            currentLaunchHistoryId = XmlFunctions.GetStringAttribute(dataElement, "LaunchHistoryId");

            SuspendedActivity = suspendedActivityId;
            Update_dt = DateTime.Now;
            Update_dt_utc = DateTime.UtcNow;
            // The temp variables refer to the same arrays as the public fields, so assigning an
            // element replaces it directly inside Activities, GlobalObjectives and the others.
            Activity[] tempActivities = Activities;

            XmlNodeList runtimeActivityElements = runtimeXmlDoc.SelectNodes("RunTimeData/Activity");

            foreach (XmlElement runtimeActivityElement in runtimeActivityElements)
            {
                bool activityFound = false;
                // The incoming activity is parsed without learning objects; the stored activity's
                // ScormObject and ScormObjectId are copied onto it below, so rollup and lookups
                // keep working after replacement.
                Activity runtimeActivity = new Activity(runtimeActivityElement, null);

                string runTimeActivityId = runtimeActivity.DatabaseIdentifier;

                for (int i = 0; i < Activities.Length;i++)
                {
                    if (tempActivities[i].DatabaseIdentifier.Equals(runTimeActivityId))
                    {
                        // Stored interactions are captured before the activity is swapped out,
                        // because the replacement may carry only some interactions. Stored indexes
                        // 0 to 4 merged with incoming 2 and 5 give six interactions, with 2 taken
                        // from the client.
                        var interactions = new Dictionary<int, ActivityRunTimeInteraction>();
                        if (tempActivities[i].RunTime != null && tempActivities[i].RunTime.Interactions != null)
                        {
                            MergeInteractions(interactions, tempActivities[i].RunTime.Interactions);
                        }
                        runtimeActivity.ScormObject = tempActivities[i].ScormObject;
                        runtimeActivity.ScormObjectId = tempActivities[i].ScormObjectId;
                        tempActivities[i] = runtimeActivity;
                        activityFound = true;
                        if (tempActivities[i].RunTime != null && interactions.Count > 0)
                        {
                            if (tempActivities[i].RunTime.Interactions == null)
                            {
                                tempActivities[i].RunTime.Interactions = new ActivityRunTimeInteraction[]{};
                            }
                            MergeInteractions(interactions, tempActivities[i].RunTime.Interactions);
                            // InteractionsToArray throws if the merged indexes are not contiguous
                            // from 0, which would leave this activity replaced but its
                            // interactions only as the client sent them.
                            tempActivities[i].RunTime.Interactions = InteractionsToArray(interactions.Values);
                        }
                        break;
                    }
                }

                if (!activityFound)
                {
                    throw new ScormContentPlayerApplicationException("An Activity being updated does not exist for registration with scorm_registration_id: " + Id);
                }
            }

            // This fallback runs only when no Activity elements were present, and it replaces only
            // the RunTime of the matching activity, matched by ScormActivityId.
            if (runtimeActivityElements.Count == 0)
            {
                // Note: No Activity Element, we must be pre-AICC upgrade, so iterate ActivityRunTimeElements directly

                XmlNodeList runtimeActivityRunTimeElements = runtimeXmlDoc.SelectNodes("//ActivityRunTime");
                foreach (XmlElement runtimeActivityRuntimeElement in runtimeActivityRunTimeElements)
                {
                    bool activityFound = false;
                    ActivityRunTime runtimeActivityRunTime = new ActivityRunTime(runtimeActivityRuntimeElement);

                    var runTimeActivityId = runtimeActivityRunTime.ScormActivityId;
                    for (int actIndex = 0; actIndex < Activities.Length; actIndex++)
                    {
                        if (tempActivities[actIndex].DatabaseIdentifier.Equals(runTimeActivityId))
                        {
                            tempActivities[actIndex].RunTime = runtimeActivityRunTime;
                            activityFound = true;
                            break;
                        }
                    }

                    if (!activityFound)
                    {
                        throw new ScormContentPlayerApplicationException("An ActivityRuntime was returned from the client for an activity that does not exist for registration with scorm_registration_id: " + Id);
                    }
                }
            }

            // Incoming objectives replace stored ones by Identifier in place; their position and
            // count in the array never change here.
            GlobalObjective[] tempGlobalObjectived = GlobalObjectives;
            XmlNodeList globalObjectiveElements = runtimeXmlDoc.SelectNodes("RunTimeData/GlobalObjective");

            foreach (XmlElement globalObjectiveElement in globalObjectiveElements)
            {
                bool objectiveFound = false;
                GlobalObjective globalObjective = new GlobalObjective(globalObjectiveElement);
                string globalObjectiveId = globalObjective.Identifier;

                for (int i = 0; i < tempGlobalObjectived.Length; i++)
                {
                    if (tempGlobalObjectived[i].Identifier.Equals(globalObjectiveId))
                    {
                        tempGlobalObjectived[i] = globalObjective;
                        objectiveFound = true;
                        break;
                    }
                }

                if (!objectiveFound)
                {
                    throw new ScormContentPlayerApplicationException("A GlobalObjective was returned from the client that does not exist for registration with scorm_registration_id: " + Id);
                }
            }

            // Shared data is matched on SharedDataValId here, unlike
            // Update(RegistrationSummarySchema), which matches on SharedDataId; only Data is
            // copied, so the stored entry's other fields stay.
            SharedData[] tempSharedData = SharedData;
            XmlNodeList sharedDataElements = runtimeXmlDoc.SelectNodes("RunTimeData/SharedData");
            if (sharedDataElements.Count > 0) // Skip this bit if there's no data to parse, otherwise we could be overwriting non-"eligibleForRestore" shared data?
            {
                foreach (XmlElement sharedDataElement in sharedDataElements)
                {
                    bool objectiveFound = false;
                    SharedData sharedData = new SharedData(sharedDataElement);

                    for (int i = 0; i < tempSharedData.Length; i++)
                    {
                        if (tempSharedData[i].SharedDataValId.Equals(sharedData.SharedDataValId))
                        {
                            tempSharedData[i].Data = sharedData.Data;
                            objectiveFound = true;
                            break;
                        }
                    }

                    if (!objectiveFound)
                    {
                        throw new ScormContentPlayerApplicationException("A SharedData item was returned from the client that does not exist for registration with scorm_registration_id: " + Id);
                    }
                }
            }

            // Buckets are searched anywhere in the document. One whose index is within the current
            // maximum replaces the first stored bucket with the same identifier; if none matches
            // it is silently ignored.
            SSPBucket[] tempSspBuckets = SSPBuckets;
            XmlNodeList sspBucketElements = runtimeXmlDoc.SelectNodes("//SSPBucket");
            // Returns -1 when there are no buckets, so every incoming bucket, index 0 included,
            // takes the new-bucket path.
            int curMaxId = MaxSSPBucketId();
            foreach (XmlElement sspBucketElement in sspBucketElements)
            {
                SSPBucket bucket = new SSPBucket(sspBucketElement);
                string bucketId = bucket.Identifier;
                int bucketIndex = bucket.BucketIndex;
                if (bucketIndex <= curMaxId)
                {
                    for (int i = 0; i < tempSspBuckets.Length; i++)
                    {
                        if (tempSspBuckets[i].Identifier.Equals(bucketId))
                        {
                            tempSspBuckets[i] = new SSPBucket(sspBucketElement);
                            break;
                        }
                    }
                }
                else //This is a session scoped bucket
                {
                    // A new bucket is keyed by a fresh number above the current maximum instead of
                    // an item identifier; with a maximum of 2, the next two new buckets use "3"
                    // and "4". They go only into sspBucketBuilder, not into SSPBuckets.
                    SSPBucketDefinition newBucket = new SSPBucketDefinition(sspBucketElement);
                    int orderKey = ++curMaxId;
                    AddSSPBucketIfNotPresent(newBucket, orderKey.ToString());
                }
            }
        }

        /// <summary>
        /// Applies a summary schema: the suspended activity, the dates, each activity in the detail
        /// tree matched by ItemIdentifier, the global objectives by identifier, and the shared data
        /// values by id. Any unmatched entry throws ArgumentException after earlier entries have
        /// already been applied.
        /// </summary>
        public void Update(RegistrationSummarySchema src)
        {
            SuspendedActivity = src.SuspendedActivityId;
            Update_dt = DateTime.Now;
            Update_dt_utc = DateTime.UtcNow;

            // Both update times are first set to now, then replaced by the schema's Updated value
            // when it parses; the UTC copy comes from converting that value.
            NullableDateTime src_updated = NullableDateTime.FromIso8601String(src.Updated);
            if (src_updated != null)
            {
                Update_dt = src_updated.Value;
                Update_dt_utc = src_updated.Value.ToUniversalTime();
            }

            // All three dates are overwritten, with null when the schema field is missing or does
            // not parse.
            CreatedUtc = NullableDateTime.FromIso8601String(src.CreatedDate);
            CompletedUtc = NullableDateTime.FromIso8601String(src.CompletedDate);
            FirstAccessUtc = NullableDateTime.FromIso8601String(src.FirstAccessDate);

            var tempActivities = Activities;
            var activitySchemaList = new List<ActivityResultSchema>();

            // The schema tree is flattened root first and then depth-first through its children,
            // so each node is matched to an activity once.
            if (src.ActivityDetails != null)
            {
                activitySchemaList.Add(src.ActivityDetails);
                AddDescendantActivities(src.ActivityDetails, activitySchemaList);
            }
            foreach (var activitySchema in activitySchemaList)
            {
                bool activityFound = false;

                for (int curActIndex = 0; curActIndex < Activities.Length; curActIndex++)
                {
                    if (tempActivities[curActIndex].ItemIdentifier.Equals(activitySchema.Id))
                    {
                        tempActivities[curActIndex].Update(activitySchema);
                        activityFound = true;
                        break;
                    }
                }

                if (!activityFound)
                {
                    throw new ArgumentException(String.Format("Activity '{0}' does not exist in registration", activitySchema.Id), "act");
                }
            }

            var tempGlobalObjectived = GlobalObjectives;
            if (src.GlobalObjectives != null)
            {
                for (int curIndex = 0; curIndex < src.GlobalObjectives.Count; curIndex++)
                {
                    var objectiveFound = false;
                    // Each incoming objective is built with its position in the schema list as its
                    // index and this registration's id before it replaces the stored objective
                    // with the same identifier.
                    var globalObjective = new GlobalObjective(src.GlobalObjectives[curIndex], this.Id,curIndex);
                    var globalObjectiveId = globalObjective.Identifier;

                    for (int curObjIndex = 0; curObjIndex < tempGlobalObjectived.Length; curObjIndex++)
                    {
                        if (tempGlobalObjectived[curObjIndex].Identifier.Equals(globalObjectiveId))
                        {
                            tempGlobalObjectived[curObjIndex] = globalObjective;
                            objectiveFound = true;
                            break;
                        }
                    }

                    if (!objectiveFound)
                    {
                        throw new ArgumentException(String.Format("GlobalObjective '{0}' does not exist in registration", globalObjectiveId), "act");
                    }
                }
            }

            if (src.SharedData != null)
            {
                foreach (SharedDataEntrySchema sharedData in src.SharedData)
                {
                    var objectiveFound = false;

                    for (int curObjIndex = 0; curObjIndex < this.SharedData.Length; curObjIndex++)
                    {
                        // Only the Data value is replaced, wrapped as a BinaryString; the entry
                        // itself stays in place.
                        if (this.SharedData[curObjIndex].SharedDataId.Equals(sharedData.Id))
                        {
                            this.SharedData[curObjIndex].Data = new BinaryString(sharedData.Value);
                            objectiveFound = true;
                            break;
                        }
                    }

                    if (!objectiveFound)
                    {
                        throw new ArgumentException(String.Format("Shared Data '{0}' does not exist in registration", sharedData.Id), "act");
                    }
                }
            }

        }

        /// <summary>
        /// Appends every descendant in pre-order: a child, then all of its descendants, then its
        /// next sibling.
        /// </summary>
        private void AddDescendantActivities(ActivityResultSchema act, IList<ActivityResultSchema> activities)
        {
            if (act.Children != null)
            {
                foreach (var childAct in act.Children)
                {
                    activities.Add(childAct);
                    AddDescendantActivities(childAct, activities);
                }
            }
        }

        /// <summary>
        /// Returns the largest BucketIndex among the stored buckets, or -1 when there are none.
        /// </summary>
        private int MaxSSPBucketId()
        {
            int maxId = -1;
            foreach (SSPBucket bucket in SSPBuckets)
            {
                if (bucket.BucketIndex > maxId)
                {
                    maxId = bucket.BucketIndex;
                }
            }

            return maxId;
        }

        /// <summary>
        /// Returns the schema to be posted to the client
        /// </summary>
        public virtual RegistrationSummary GetRegistrationSummary()
        {
            #region Get the key ActivityObjective & progress data elements
            //There may be multiple objectives since we allow for specifying
            //alternate ids for the root objective.
            Activity a = Activities[0];
            // The first activity is read as the root, so this throws when Activities is empty; its
            // primary objective supplies the base success and score.
            ActivityObjective actObj = a.GetPrimaryObjective();
            
            bool setProgress = a.AttemptProgressStatus;
            bool setCompletion = a.AttemptCompletionStatus;
            bool setProgressMeasure = actObj.ProgressStatus;
            bool setSuccess = actObj.SatisfiedStatus;
            bool setScore = actObj.MeasureStatus;
            double score = actObj.NormalizedMeasure;
            #endregion

            RegistrationSummary summary = new RegistrationSummary();
            summary.Updated = this.Update_dt_utc;

            summary.LastAccessDateUTC = new NullableDateTime(this.Update_dt_utc);
            if (CreatedUtc != null)
                summary.CreationDateUTC = CreatedUtc;
            if (CompletedUtc != null)
                summary.CompletedDateUTC = CompletedUtc;
            if (FirstAccessUtc != null)
                summary.FirstAccessDateUTC = FirstAccessUtc;

            // No attempt progress gives unknown; otherwise the completion flag chooses complete or
            // incomplete. Success follows the same pattern from the objective's progress and
            // satisfied flags.
            summary.CompletionStatus = (setProgress ? (setCompletion ? Completion.COMPLETE : Completion.INCOMPLETE) : Completion.UNKNOWN);
            summary.SuccessStatus = (setProgressMeasure ? (setSuccess ? Success.PASSED : Success.FAILED) : Success.UNKNOWN);
            summary.ScoreIsKnown = setScore;

            // If the root has neither tracked nor reported time, the totals are rebuilt by summing
            // runtime times over the first learning object's subtree.
            long root_reported_total = a.ActivityExperiencedDurationReported.Value;
            long root_tracked_total = a.ActivityExperiencedDurationTracked.Value;
            if (root_reported_total <= 0 && root_tracked_total <= 0)
            {
                LearningObject lo = Package.LearningObjects[0];
                root_reported_total = GetTotalTime(lo);
                root_tracked_total = GetTotalTimeTracked(lo);
            }

            // Tracked time is preferred when positive; the total is divided by 100 with integer
            // division, so 12345 becomes 123.
            long totalSeconds = (root_tracked_total > 0 ? root_tracked_total : root_reported_total);
            summary.TotalSecondsTracked = totalSeconds / 100;

            #region Apply global objective content
            // For SCORM 2004 3rd edition and later, global objective values override the root's
            // own success and score when present. For 2nd edition they only fill in success or
            // score that is still unknown.
            LearningStandard learningStandard = Package.LearningStandard;
            if (learningStandard.Is20043rdOrGreater())
            {
                Success globalObjectiveSuccess = GetGlobalObjSuccessStatusFromReg();
                GlobalObjectiveMeasureInfo globalObjectiveScore = GetGlobalObjectiveScore();

                // A readable global satisfied status replaces the root's success outright, even
                // when the root had already passed or failed.
                if (globalObjectiveSuccess != Success.UNKNOWN)
                {
                    summary.SuccessStatus = globalObjectiveSuccess;
                }

                if (globalObjectiveScore.normalizedMeasure != System.Double.MinValue)
                {
                    summary.ScoreIsKnown = true;
                    score = globalObjectiveScore.normalizedMeasure;
                }

                // When the root's primary objective is satisfied by measure, success is recomputed
                // from the global measure against its minimum: 0.65 against 0.7 gives failed, and
                // an unknown score gives unknown.
                if (globalObjectiveScore.satisfiedByMeasure)
                {
                    if (summary.ScoreIsKnown)
                    {
                        if (globalObjectiveScore.normalizedMeasure >= globalObjectiveScore.minNormalizedMeasure)
                            summary.SuccessStatus = Success.PASSED;
                        else
                            summary.SuccessStatus = Success.FAILED;
                    }

                    else
                        summary.SuccessStatus = Success.UNKNOWN;
                }
            }
            //Note:  Do not merge this 2 other ifs.  Done to keep code intent separate.
            else if (learningStandard.Value == LearningStandardValue.SCORM_2004_2ND_EDITION)
            {                
                // Success is taken from the global objective only when the root left it unknown.
                if (summary.SuccessStatus == Success.UNKNOWN)
                {
                    summary.SuccessStatus = GetGlobalObjSuccessStatusFromReg();
                }

                GlobalObjectiveMeasureInfo globalObjectiveScore = GetGlobalObjectiveScore();

                // Here the global measure is used only when the root had no score, and the later
                // pass or fail test compares whichever score was kept.
                if (!summary.ScoreIsKnown)
                {
                    score = globalObjectiveScore.normalizedMeasure;
                    if (score != System.Double.MinValue)
                    {
                        summary.ScoreIsKnown = true;
                    }
                }

                if (globalObjectiveScore.satisfiedByMeasure)
                {
                    if (summary.ScoreIsKnown)
                    {
                        if (score >= globalObjectiveScore.minNormalizedMeasure)
                            summary.SuccessStatus = Success.PASSED;
                        else
                            summary.SuccessStatus = Success.FAILED;
                    }
                    else
                    {
                        summary.SuccessStatus = Success.UNKNOWN;
                    }

                }
            }
            #endregion

            // The normalized score is scaled by 100, so 0.85 becomes 85; when no score is known
            // the stored measure is scaled the same way.
            summary.Score = score * 100;

            return summary;
        }

        /// <summary>
        /// Uses only the first learning object's primary objective and the first of its maps that
        /// reads satisfied status. It returns passed or failed from the first matching global
        /// objective that has MeasureStatus set, and unknown otherwise, since the outer loop stops
        /// after that first map.
        /// </summary>
        private Success GetGlobalObjSuccessStatusFromReg()
        {
            LearningObject learningObject = Package.LearningObjects[0];
            if (learningObject != null && learningObject.SequencingData != null)
            {
                SequencingObjective objective = learningObject.SequencingData.PrimaryObjective;
                if (objective != null)
                {
                    foreach (SequencingObjectiveMap map in objective.Maps)
                    {
                        if (map.ReadSatisfiedStatus)
                        {
                            foreach (GlobalObjective regObj in GlobalObjectives)
                            {
                                if (regObj.Identifier.Equals(map.TargetObjectiveId))
                                {
                                    if (regObj.MeasureStatus)
                                    {
                                        return regObj.SatisfiedStatus ? Success.PASSED : Success.FAILED;
                                    }
                                }
                            }

                            break;
                        }
                    }
                }
            }
            return Success.UNKNOWN;
        }

        /// <summary>
        /// Like GetGlobalObjSuccessStatusFromReg, this reads only the first map that reads the
        /// normalized measure. When several global objectives share its target id, the last
        /// measured one wins because the inner loop does not stop.
        /// </summary>
        private GlobalObjectiveMeasureInfo GetGlobalObjectiveScore() 
        {
            GlobalObjectiveMeasureInfo measureInfo;
            measureInfo.normalizedMeasure = double.MinValue;
            measureInfo.minNormalizedMeasure = 0.0;
            measureInfo.satisfiedByMeasure = false;
            

            LearningObject learningObject = Package.LearningObjects[0];
            if (learningObject != null && learningObject.SequencingData != null)
            {
                SequencingObjective objective = learningObject.SequencingData.PrimaryObjective;
                if (objective != null)
                {
                    foreach (SequencingObjectiveMap map in objective.Maps)
                    {
                        if (map.ReadNormalizedMeasure)
                        {
                            foreach (GlobalObjective regObj in GlobalObjectives)
                            {
                                if (regObj.Identifier.Equals(map.TargetObjectiveId))
                                {
                                    if (regObj.MeasureStatus)
                                    {
                                        measureInfo.normalizedMeasure = regObj.NormalizedMeasure;
                                        measureInfo.minNormalizedMeasure = objective.MinNormalizedMeasure;
                                        measureInfo.satisfiedByMeasure = objective.SatisfiedByMeasure;                                        
                                    }
                                }
                            }

                            break;
                        }
                    }
                }
            }
            return measureInfo;

        }

        /// <summary>
        /// Sums RunTime.TotalTime over a learning object and its descendants; an object with no
        /// activity contributes 0 and its subtree is not visited.
        /// </summary>
        private long GetTotalTime(LearningObject lo)
        {
            long result = 0;
            Activity act = GetActivityFromLearningObject(lo);
            if (act == null)
            {
                return 0;
            }
            if (act.RunTime != null)
            {
                result += act.RunTime.TotalTime.Value;
            }
            foreach (LearningObject child in lo.Children)
            {
                result += GetTotalTime(child);
            }
            return result;
        }

        /// <summary>
        /// Same recursion as GetTotalTime, but over TotalTimeTracked, which GetRegistrationSummary
        /// prefers when positive.
        /// </summary>
        private long GetTotalTimeTracked(LearningObject lo)
        {
            long result = 0;
            Activity act = GetActivityFromLearningObject(lo);
            if (act == null)
            {
                return 0;
            }
            if (act.RunTime != null)
            {
                result += act.RunTime.TotalTimeTracked.Value;
            }
            foreach (LearningObject child in lo.Children)
            {
                result += GetTotalTimeTracked(child);
            }
            return result;
        }

        /// <summary>
        /// Matches on ItemIdentifier and returns the first match, or null when no activity has that
        /// identifier.
        /// </summary>
        public Activity GetActivityFromLearningObject(LearningObject lo)
        {
            Activity result = null;
            foreach (Activity act in Activities)
            {
                if (act.ItemIdentifier.Equals(lo.ItemIdentifier))
                {
                    result = act;
                    break;
                }
            }

            return result;
        }

        private bool isScoreMeaningfulSet = false;
        /// <summary>
        /// Set from the LaunchHistoryId attribute on each Update(XmlDocument) and written back by
        /// GenerateRuntimeClob.
        /// </summary>
        private string currentLaunchHistoryId;

        /// <summary>
        /// The first read asks the configured Integration implementation and caches its answer,
        /// false included, for the life of this object; there is no setter to refresh it.
        /// </summary>
        public bool IsScoreMeaningful
        {
            get
            {
                if (!isScoreMeaningfulSet)
                {
                    isScoreMeaningful = Integration.Implementation.IsScoreMeaningful(this);
                    isScoreMeaningfulSet = true;
                }
                return isScoreMeaningful;
            }
        }

        /// <summary>
        /// Decides whether the activities may be renumbered. SCORM packages qualify only with no
        /// global objectives, shared data or SSP buckets; TinCan and LTI always qualify; AICC
        /// qualifies when the system setting stores its runtime data as a large object.
        /// </summary>
        private bool IsClobbable()
        {
            LearningStandard standard = Package.LearningStandard;
            if (standard.IsScorm() && this.GlobalObjectives.Length == 0 && this.SharedData.Length == 0 && this.SSPBuckets.Length == 0)
            {
                return true;
            }

            if (standard.IsTinCan() || standard.IsLti())
            {
                return true;
            }
            
            if (standard.IsAICC() && ConfigurationManager.GetSystemSettings().X_StoreAICCRuntimeDataAsLob)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Attribute names used by GetRuntimeXml for the date attributes of the RunTimeData
        /// element.
        /// </summary>
        public const string FirstAccessDateAttribute = "FirstAccessDate";
        public const string LastAccessDateAttribute = "LastAccessDate";
        public const string CompletedDateAttribute = "CompletedDate";
    }
}
