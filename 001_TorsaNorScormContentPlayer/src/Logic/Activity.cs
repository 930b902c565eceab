/*
 * Holds the tracking state of one activity: attempt counters, progress and completion flags,
 * timestamps, durations, its objectives and optional runtime data. It converts that state between
 * several forms. An instance can be built empty, copied, derived from a LearningObject, or read
 * from an XML element. It can then be refreshed from an ActivityResultSchema or another XML
 * element, written back to XML, or rendered as a JavaScript constructor call.
 * TransferRteDataToActivity copies runtime results into the primary objective and the attempt
 * flags, and CreateNewAttempt clones the activity with its attempt-level fields reset. Most
 * objective logic needs an objective marked primary, and runtime updates need RunTime to be
 * present.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Web;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable()]
	public class Activity : ScormContentPlayerObject
	{
		/// <summary>
		/// Shared by all instances; it is used only to record an ItemIdentifier that fails the
		/// lookup in the XML constructor.
		/// </summary>
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ScormContentPlayerObject));

		private string databaseIdentifier;
		private string itemIdentifier;
		private string scormRegistrationId;
		private string scormObjectId;
		private LearningObject scormObject;
		private bool activityProgressStatus;
		private int activityAttemptCount;
		/// <summary>
		/// Starts as true, so an empty or copied Activity counts as the latest attempt unless XML
		/// or an update says otherwise.
		/// </summary>
		private bool isLatestAttempt = true;
		private bool attemptProgressStatus;
		private bool attemptCompletionAmountStatus;
		private double attemptCompletionAmount;
		private bool attemptCompletionStatus;
		private bool active;
		private bool suspended;
		/// <summary>
		/// Starts as true; the XML constructor overrides it only when an Included attribute is
		/// present.
		/// </summary>
		private bool included = true;
		private int ordinal;
		private bool selectedChildren;
		private bool randomizedChildren;
		private bool prevAttemptProgressStatus;
		private bool prevAttemptCompletionStatus;
		private bool attemptedDuringThisAttempt;
		/// <summary>
		/// A public array field that is replaced, never resized: AddObjective and every loader
		/// build a new array and assign it. The primary objective is found by its Primary flag, not
		/// by its position.
		/// </summary>
		public ActivityObjective[] ActivityObjectives = new ActivityObjective[] { };
		/// <summary>
		/// The three timestamps start from NullConstants.NullDateTime here. The XML constructor
		/// instead uses ScormTime.UNDEFINED when an attribute is missing, and that is the value
		/// ToXmlElement and TransferRteDataToActivity test against.
		/// </summary>
		private ScormTime firstCompletionTimestampUtc = new ScormTime(NullConstants.NullDateTime);
		private ScormTime activityStartTimestampUtc = new ScormTime(NullConstants.NullDateTime);
		private ScormTime attemptStartTimestampUtc = new ScormTime(NullConstants.NullDateTime);
		private ScormTimeSpan activityAbsoluteDuration = new ScormTimeSpan(0);
		private ScormTimeSpan attemptAbsoluteDuration = new ScormTimeSpan(0);
		private ScormTimeSpan activityExperiencedDurationTracked = new ScormTimeSpan(0);
		private ScormTimeSpan attemptExperiencedDurationTracked = new ScormTimeSpan(0);
		private ScormTimeSpan activityExperiencedDurationReported = new ScormTimeSpan(0);
		private ScormTimeSpan attemptExperiencedDurationReported = new ScormTimeSpan(0);
		private ActivityRunTime runTime;
		private AiccSession aiccSession;
		private string aiccSessionId;
		/// <summary>
		/// -1 marks "never set". ToXmlElement omits the attribute for -1, and the XML constructor
		/// leaves the field at -1 when the attribute is absent.
		/// </summary>
		private long mostRecentLti13Timestamp = -1;

		#region Constructors

		/// <summary>
		/// Leaves every field at its initializer: no objectives, no RunTime, and Included and
		/// IsLatestAttempt both true.
		/// </summary>
		public Activity()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="other">The other.</param>
		public Activity(Activity other)
		{
			// Scalar flags and counters are copied through their properties. IsLatestAttempt,
			// MostRecentLti13Timestamp and AiccSession are not assigned here, so the copy keeps
			// their field defaults (true, -1 and null).
			DatabaseIdentifier = other.DatabaseIdentifier;
			ItemIdentifier = other.ItemIdentifier;
			ActivityProgressStatus = other.ActivityProgressStatus;
			ActivityAttemptCount = other.ActivityAttemptCount;
			AttemptProgressStatus = other.AttemptProgressStatus;
			AttemptCompletionAmountStatus = other.AttemptCompletionAmountStatus;
			AttemptCompletionAmount = other.AttemptCompletionAmount;
			AttemptCompletionStatus = other.AttemptCompletionStatus;
			Active = other.Active;
			Suspended = other.Suspended;
			Included = other.Included;
			Ordinal = other.Ordinal;
			SelectedChildren = other.SelectedChildren;
			RandomizedChildren = other.RandomizedChildren;
			PrevAttemptProgressStatus = other.PrevAttemptProgressStatus;
			PrevAttemptCompletionStatus = other.PrevAttemptCompletionStatus;
			AttemptedDuringThisAttempt = other.AttemptedDuringThisAttempt;

			// Each time and duration value is rebuilt through its copy constructor rather than
			// assigned, so the copy is not tied to the source's instances.
			firstCompletionTimestampUtc = new ScormTime(other.firstCompletionTimestampUtc);
			activityStartTimestampUtc = new ScormTime(other.activityStartTimestampUtc);
			attemptStartTimestampUtc = new ScormTime(other.attemptStartTimestampUtc);
			activityAbsoluteDuration = new ScormTimeSpan(other.activityAbsoluteDuration);
			attemptAbsoluteDuration = new ScormTimeSpan(other.attemptAbsoluteDuration);
			activityExperiencedDurationTracked = new ScormTimeSpan(other.activityExperiencedDurationTracked);
			attemptExperiencedDurationTracked = new ScormTimeSpan(other.attemptExperiencedDurationTracked);
			activityExperiencedDurationReported = new ScormTimeSpan(other.activityExperiencedDurationReported);
			attemptExperiencedDurationReported = new ScormTimeSpan(other.attemptExperiencedDurationReported);
			ScormObject = other.ScormObject;
			ScormObjectId = other.ScormObjectId;
			ScormRegistrationId = other.ScormRegistrationId;
			AiccSessionId = other.AiccSessionId;

			// Objectives are copied one by one into a new array of the same length and order, so
			// changes to the copy's objectives do not touch the source's.
			ActivityObjectives = new ActivityObjective[other.ActivityObjectives.Length];
			for (int i = 0; i < other.ActivityObjectives.Length; i++)
			{
				ActivityObjectives[i] = new ActivityObjective(other.ActivityObjectives[i]);
			}
			// A source without runtime data gives a copy without runtime data; CreateNewAttempt
			// relies on this when it checks RunTime for null.
			if (other.RunTime != null)
			{
				RunTime = new ActivityRunTime(other.RunTime);
			}
		}

		/// <summary>
		/// Constructs a new Activity from the given scorm object
		/// </summary>
		/// <param name="learningObject">the scorm object that this activity is derived from</param>
		/// <param name="forCredit">whether or not for credit</param>
		/// <param name="isLaunchable">whether or not the scorm object represents a launchable learning object</param>
		public Activity(LearningObject learningObject, bool forCredit, bool isLaunchable)
		{
			// The learning object is a required argument: its DatabaseIdentifier and
			// SequencingData are read right away.
			ScormObject = learningObject;
			ScormObjectId = learningObject.DatabaseIdentifier;

			ActivityObjective obj;
			ArrayList objectives = new ArrayList();
			// The primary objective is always added first, so index 0 holds the primary objective.
			// If the sequencing data declares none, an empty primary objective is created, so
			// GetPrimaryObjective cannot fail on an activity built this way.
			if (learningObject.SequencingData.PrimaryObjective != null)
			{
				obj = new ActivityObjective(learningObject.SequencingData.PrimaryObjective, true);
				objectives.Add(obj);
			}
			else
			{
				obj = new ActivityObjective(true);
				objectives.Add(obj);
			}
			// Secondary objectives follow in their sequencing order, each flagged as non-primary.
			foreach (SequencingObjective so in learningObject.SequencingData.Objectives)
			{
				obj = new ActivityObjective(so, false);
				objectives.Add(obj);
			}
			ActivityObjectives = (ActivityObjective[]) objectives.ToArray(typeof (ActivityObjective));
			// Only launchable objects get runtime data, and that runtime receives the same
			// objective array and the credit flag. Non-launchable activities keep RunTime null,
			// which TransferRteDataToActivity treats as "nothing to transfer".
			if (isLaunchable)
			{
				RunTime = new ActivityRunTime(ActivityObjectives, forCredit);
			}
			ItemIdentifier = learningObject.ItemIdentifier;
		}

		/// <summary>
		/// Rebuilds an activity from the element written by ToXmlElement. Every attribute is
		/// optional: a missing one leaves the field at its initializer. A null element yields an
		/// empty Activity. lom maps item identifiers to LearningObjects and may be null.
		/// </summary>
		public Activity(XmlElement elActivity, Hashtable lom)
		{
			if (elActivity != null)
			{
				if (elActivity.HasAttribute("dbid"))
				{
					DatabaseIdentifier = elActivity.GetAttribute("dbid");
				}
				if (elActivity.HasAttribute("ItemIdentifier"))
				{
					ItemIdentifier = elActivity.GetAttribute("ItemIdentifier");
				}
				if (elActivity.HasAttribute("ActivityProgressStatus"))
				{
					// Booleans are written as "1"/"0" by ToXmlElement and are decoded here through
					// CommonFunctions.ConvertStringToBoolean.
					ActivityProgressStatus = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("ActivityProgressStatus"));
				}
				if (elActivity.HasAttribute("ActivityAttemptCount"))
				{
					ActivityAttemptCount = int.Parse(elActivity.GetAttribute("ActivityAttemptCount"));
				}
				if (elActivity.HasAttribute("IsLatestAttempt"))
				{
					IsLatestAttempt = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("IsLatestAttempt"));
				}
				if (elActivity.HasAttribute("AttemptProgressStatus"))
				{
					AttemptProgressStatus = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("AttemptProgressStatus"));
				}
				if (elActivity.HasAttribute("AttemptCompletionAmountStatus"))
				{
					AttemptCompletionAmountStatus = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("AttemptCompletionAmountStatus"));
				}
				if (elActivity.HasAttribute("AttemptCompletionAmount"))
				{
					// new NumberFormatInfo() is culture-independent, so "0.75" parses as 0.75 on
					// any server locale. This matches the InvariantCulture formatting ToXmlElement
					// uses for this value.
					AttemptCompletionAmount = double.Parse(elActivity.GetAttribute("AttemptCompletionAmount"), NumberStyles.Any, new NumberFormatInfo());
				}
				if (elActivity.HasAttribute("AttemptCompletionStatus"))
				{
					AttemptCompletionStatus = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("AttemptCompletionStatus"));
				}
				if (elActivity.HasAttribute("Active"))
				{
					Active = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("Active"));
				}
				if (elActivity.HasAttribute("Suspended"))
				{
					Suspended = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("Suspended"));
				}
				if (elActivity.HasAttribute("Included"))
				{
					Included = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("Included"));
				}
				if (elActivity.HasAttribute("Ordinal"))
				{
					Ordinal = int.Parse(elActivity.GetAttribute("Ordinal"));
				}
				if (elActivity.HasAttribute("SelectedChildren"))
				{
					SelectedChildren = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("SelectedChildren"));
				}
				if (elActivity.HasAttribute("RandomizedChildren"))
				{
					RandomizedChildren = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("RandomizedChildren"));
				}
				if (elActivity.HasAttribute("PrevAttemptProgressStatus"))
				{
					PrevAttemptProgressStatus = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("PrevAttemptProgressStatus"));
				}
				if (elActivity.HasAttribute("PrevAttemptCompletionStatus"))
				{
					PrevAttemptCompletionStatus = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("PrevAttemptCompletionStatus"));
				}
				if (elActivity.HasAttribute("AttemptedDuringThisAttempt"))
				{
					AttemptedDuringThisAttempt = CommonFunctions.ConvertStringToBoolean(elActivity.GetAttribute("AttemptedDuringThisAttempt"));
				}
				// A missing timestamp becomes ScormTime.UNDEFINED. ToXmlElement omits timestamps
				// that hold this marker, so a missing timestamp survives the round trip.
				if (elActivity.HasAttribute("FirstCompletionTimestampUtc"))
				{
					firstCompletionTimestampUtc = new ScormTime(elActivity.GetAttribute("FirstCompletionTimestampUtc"));
				}
				else
				{
					firstCompletionTimestampUtc = new ScormTime(ScormTime.UNDEFINED);
				}
				if (elActivity.HasAttribute("ActivityStartTimestampUtc"))
				{
					activityStartTimestampUtc = new ScormTime(elActivity.GetAttribute("ActivityStartTimestampUtc"));
				}
				else
				{
					activityStartTimestampUtc = new ScormTime(ScormTime.UNDEFINED);
				}
				if (elActivity.HasAttribute("AttemptStartTimestampUtc"))
				{
					attemptStartTimestampUtc = new ScormTime(elActivity.GetAttribute("AttemptStartTimestampUtc"));
				}
				else
				{
					attemptStartTimestampUtc = new ScormTime(ScormTime.UNDEFINED);
				}


				string durStr;
				if (elActivity.HasAttribute("ActivityAbsoluteDuration"))
				{
					// Durations may be stored with a fractional part. Only the digits before the
					// point are parsed, so "1500.75" becomes 1500, and a value without a point,
					// such as "1500", is parsed as is.
					durStr = truncateDecimal(elActivity.GetAttribute("ActivityAbsoluteDuration"));
					activityAbsoluteDuration = new ScormTimeSpan(long.Parse(durStr));
				}
				if (elActivity.HasAttribute("AttemptAbsoluteDuration"))
				{
					durStr = truncateDecimal(elActivity.GetAttribute("AttemptAbsoluteDuration"));
					attemptAbsoluteDuration = new ScormTimeSpan(long.Parse(durStr));
				}
				if (elActivity.HasAttribute("ActivityExperiencedDurationTracked"))
				{
					durStr = truncateDecimal(elActivity.GetAttribute("ActivityExperiencedDurationTracked"));
					activityExperiencedDurationTracked = new ScormTimeSpan(long.Parse(durStr));
				}
				if (elActivity.HasAttribute("AttemptExperiencedDurationTracked"))
				{
					durStr = truncateDecimal(elActivity.GetAttribute("AttemptExperiencedDurationTracked"));
					attemptExperiencedDurationTracked = new ScormTimeSpan(long.Parse(durStr));
				}
				if (elActivity.HasAttribute("ActivityExperiencedDurationReported"))
				{
					durStr = truncateDecimal(elActivity.GetAttribute("ActivityExperiencedDurationReported"));
					activityExperiencedDurationReported = new ScormTimeSpan(long.Parse(durStr));
				}
				if (elActivity.HasAttribute("AttemptExperiencedDurationReported"))
				{
					durStr = truncateDecimal(elActivity.GetAttribute("AttemptExperiencedDurationReported"));
					attemptExperiencedDurationReported = new ScormTimeSpan(long.Parse(durStr));
				}
				// An empty AiccSessionId attribute is ignored and the property stays null;
				// ToXmlElement likewise skips null or empty ids.
				if (elActivity.HasAttribute("AiccSessionId") && !string.IsNullOrEmpty(elActivity.GetAttribute("AiccSessionId")))
				{
					AiccSessionId = elActivity.GetAttribute("AiccSessionId");
				}

				if (elActivity.HasAttribute("MostRecentLti13Timestamp"))
				{
					// Without this attribute the timestamp stays at its -1 initializer.
					MostRecentLti13Timestamp = long.Parse(elActivity.GetAttribute("MostRecentLti13Timestamp"));
				}
				// Without a lookup table, ScormObject and ScormObjectId stay null. With a table,
				// an unknown ItemIdentifier gives null from the Hashtable indexer. A null
				// ItemIdentifier makes the indexer throw; that exception is caught and logged at
				// debug level, so construction carries on with no ScormObject.
				if (lom != null)
				{
					try
					{
						ScormObject = (LearningObject) lom[ItemIdentifier];
					}
					catch (Exception e)
					{
						Logger.Debug("Invalid ItemIdentifier: " + ItemIdentifier, e);
					}
					// ScormObjectId always follows the resolved object, so it is null whenever the
					// lookup found nothing.
					ScormObjectId = (ScormObject != null) ? ScormObject.DatabaseIdentifier : null;
				}
				// The registration id is not stored in the element, so it starts out null and must
				// be assigned by the caller.
				ScormRegistrationId = null;

				//Read in objectives
				ArrayList retObs = XmlFunctions.GetImmediateChildrenByName(elActivity, "ActivityObjective");
				// The list is pre-filled with nulls so that each objective can be dropped into the
				// slot named by its ActivityObjectiveId. Objectives therefore come out ordered by
				// id, not by document order.
				ArrayList objs = new ArrayList(retObs.Count);
				for (int i = 0; i < retObs.Count; i++)
				{
					objs.Add(null);
				}

				ActivityObjective obj;
				int objID = 0;
				foreach (XmlElement elObj in retObs)
				{
					obj = new ActivityObjective(elObj);
					objID = int.Parse(elObj.GetAttribute("ActivityObjectiveId"));
					// Ids are used directly as list positions, so they are expected to run from 0
					// to count-1. For three objectives with ids 2, 0 and 1, the result is ordered
					// 0, 1, 2.
					objs[objID] = obj;
				}
				ActivityObjectives = (ActivityObjective[]) objs.ToArray(typeof (ActivityObjective));

				//Read in runtime data
				XmlElement elRT = XmlFunctions.GetImmediateChildByName(elActivity, "ActivityRunTime");
				// Runtime data is built only when a child ActivityRunTime element exists;
				// otherwise RunTime stays null.
				if (elRT != null)
				{
					RunTime = new ActivityRunTime(elRT);
				}
			}
		}

		/// <summary>
		/// Updates this Activity from an instance of the ActivityResultSchema.
		/// </summary>
		/// <param name="src">The src.</param>
		public void Update(Engine.api.model.ActivityResultSchema src)
		{
			// Overwrites every tracked field from the schema. Objectives are matched by position,
			// and the runtime is updated in place. The activity must already hold one objective
			// for each schema objective, and it must have a RunTime whenever the schema carries
			// runtime data.
			if (src == null)
			{
				throw new ArgumentNullException("src");
			}

			ActivityProgressStatus = src.ActivityProgressKnown;
			ActivityAttemptCount = src.Attempts;
			IsLatestAttempt = true;
			// Progress counts as known unless the completion value's text is "unknown" (compared
			// without case). Completion is true only for "completed". "incomplete", for example,
			// gives progress true and completion false.
			AttemptProgressStatus = !string.Equals(src.ActivityCompletion.ToString(), "unknown", StringComparison.OrdinalIgnoreCase);
			AttemptCompletionAmountStatus = (src.CompletionAmount != null);
			// Scaled is divided by 100, so a scaled completion amount of 75 is stored as 0.75. An
			// absent amount gives 0 with AttemptCompletionAmountStatus false.
			AttemptCompletionAmount = (src.CompletionAmount == null) ? 0 : (src.CompletionAmount.Scaled / 100d);
			AttemptCompletionStatus = string.Equals(src.ActivityCompletion.ToString(), "completed", StringComparison.OrdinalIgnoreCase);
			Active = src.Active;
			Suspended = src.Suspended;
			Included = src.Included;
			Ordinal = src.Ordinal;
			SelectedChildren = src.SelectedChildren;
			RandomizedChildren = src.RandomizedChildren;
			// The previous attempt's status is decoded the same way as the current one: known
			// unless "unknown", and completed only for "completed".
			PrevAttemptProgressStatus = !string.Equals(src.PreviousAttemptCompletion.ToString(), "unknown", StringComparison.OrdinalIgnoreCase);
			PrevAttemptCompletionStatus = string.Equals(src.PreviousAttemptCompletion.ToString(), "completed", StringComparison.OrdinalIgnoreCase);
			AttemptedDuringThisAttempt = src.AttemptedDuringThisAttempt;

			FirstCompletionTimestampUtc = new ScormTime(src.FirstCompletionTime);
			ActivityStartTimestampUtc = new ScormTime(src.ActivityStartTime);
			AttemptStartTimestampUtc = new ScormTime(src.AttemptStartTime);
			// When the schema has no activity duration, it is taken from the runtime's tracked
			// time, or from its total time if no tracked time exists. This writes the value back
			// into src, so the caller's schema object is changed.
			if (src.ActivityAbsoluteDuration == null && src.Runtime != null)
			{
				src.ActivityAbsoluteDuration = src.Runtime.TimeTracked ?? src.Runtime.TotalTime;
			}
			// The attempt duration falls back to the activity duration whenever the schema gives
			// none.
			ActivityAbsoluteDuration = new ScormTimeSpan(src.ActivityAbsoluteDuration, true);
			if (src.AttemptAbsoluteDuration != null)
			{
				AttemptAbsoluteDuration = new ScormTimeSpan(src.AttemptAbsoluteDuration, true);
			}
			else
			{
				// If atempt duration is not set use the activity duration
				AttemptAbsoluteDuration = ActivityAbsoluteDuration;
			}

			// These are deprecated, setting them to absolute duration
			ActivityExperiencedDurationTracked = ActivityAbsoluteDuration;
			// The tracked and reported experienced durations are not read from the schema; each
			// mirrors the matching absolute duration.
			AttemptExperiencedDurationTracked = AttemptAbsoluteDuration;
			ActivityExperiencedDurationReported = ActivityAbsoluteDuration;
			AttemptExperiencedDurationReported = AttemptAbsoluteDuration;
	
			// The n-th schema objective (counting from 0) updates the objective whose
			// ScormActivityObjectiveId is n. The search covers the whole array, so array order
			// does not matter.
			int scormActivityObjectiveId = 0;
			if (src.Objectives != null)
			{
				foreach (Engine.api.model.ObjectiveSchema objectiveSchema in src.Objectives)
				{
					bool found = false;
					foreach (ActivityObjective ao in ActivityObjectives)
					{
						if (ao.ScormActivityObjectiveId == scormActivityObjectiveId)
						{
							ao.Update(objectiveSchema);
							found = true;
							break;
						}
					}
					if (!found)
					{
						// Throwing mid-loop leaves the objectives before the missing one updated,
						// along with all scalar fields already assigned above.
						throw new ArgumentException("An ActivityObjective being updated does not exist for activity with activityId: " + DatabaseIdentifier);
					}

					scormActivityObjectiveId++;
				}
			}
			// RunTime must already exist here; this path updates the existing runtime and does not
			// create one.
			if (src.Runtime != null)
			{
				RunTime.Update(src.Runtime);
			}
		}

		#endregion

		/// <summary>
		/// Cuts a numeric string at its first '.', keeping the sign and integer digits: "-3.9"
		/// gives "-3" and "42" stays "42". Null or empty input is returned unchanged.
		/// </summary>
		protected string truncateDecimal(string number)
		{
			if (!string.IsNullOrEmpty(number))
			{
				int pos = number.IndexOf('.');
				if (pos >= 0)
				{
					return number.Substring(0, pos);
				}
			}
			return number;
		}

		/// <summary>
		/// Produces the source of a JavaScript "new Activity(...)" call with positional arguments,
		/// so the order of the appends below must match the parameter order of the script-side
		/// constructor. tabPrefix is deepened one tab for the argument lines.
		/// </summary>
		public override string ToJavaScriptObject(string tabPrefix)
		{
			StringBuilder str = new StringBuilder();
			str.Append("new Activity (\r\n");
			tabPrefix = tabPrefix + "\t";
			str.Append(tabPrefix + JavaScript.Write(DatabaseIdentifier) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(ItemIdentifier) + ", \r\n");
			// ScormObject must be set before this call, because its DatabaseIdentifier is read
			// directly rather than through ScormObjectId.
			str.Append(tabPrefix + JavaScript.Write(ScormObject.DatabaseIdentifier) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(ActivityProgressStatus) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(ActivityAttemptCount) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptProgressStatus) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptCompletionAmountStatus) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptCompletionAmount) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptCompletionStatus) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(Active) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(Suspended) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(Included) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(Ordinal) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(SelectedChildren) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(RandomizedChildren) + ", \r\n");
			// The collection writer receives the prefix itself, so no tabPrefix is prepended on
			// this line.
			str.Append(JavaScript.WriteCollectionAsArray(ActivityObjectives, tabPrefix) + ", \r\n");
			// An activity without runtime data passes a literal null in the runtime position.
			string rtstr = "null";
			if (RunTime != null)
			{
				rtstr = RunTime.ToJavaScriptObject(tabPrefix);
			}
			str.Append(tabPrefix + rtstr + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(PrevAttemptProgressStatus) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(PrevAttemptCompletionStatus) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptedDuringThisAttempt) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(FirstCompletionTimestampUtc) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(ActivityStartTimestampUtc) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptStartTimestampUtc) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(ActivityAbsoluteDuration) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptAbsoluteDuration) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(ActivityExperiencedDurationTracked) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptExperiencedDurationTracked) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(ActivityExperiencedDurationReported) + ", \r\n");
			str.Append(tabPrefix + JavaScript.Write(AttemptExperiencedDurationReported) + ", \r\n");

			// In case we are in the middle of an aicc launch upgrade we need to use the AiccSessionId because if they exit the registration it won't have
			// a hub session id bound to it to use to rebind the session
			if (AiccSession != null && AiccSession.LegacyAiccSessionId != null)
			{
				// The last argument has no trailing comma. A legacy AICC session id on the
				// attached session takes priority over the stored AiccSessionId.
				str.Append(tabPrefix + JavaScript.Write(AiccSession.LegacyAiccSessionId) + "\r\n");
			}
			else
			{
				str.Append(tabPrefix + JavaScript.Write(AiccSessionId) + "\r\n");
			}
			str.Append(tabPrefix + ")");
			return str.ToString();
		}

		/// <summary>
		/// Serializes the activity to the element shape that the XML constructor and
		/// Update(XmlElement) read. DatabaseIdentifier and ItemIdentifier must be non-null, because
		/// ToString is called on both.
		/// </summary>
		public XmlElement ToXmlElement(XmlDocument doc)
		{
			XmlElement el = doc.CreateElement("Activity");
			el.SetAttribute("dbid", DatabaseIdentifier.ToString());
			el.SetAttribute("ItemIdentifier", ItemIdentifier.ToString());
			// Booleans are written as "1"/"0". Update(XmlElement) reads them back as integers, and
			// any non-zero value counts as true.
			el.SetAttribute("ActivityProgressStatus", (ActivityProgressStatus) ? "1" : "0");
			el.SetAttribute("ActivityAttemptCount", ActivityAttemptCount.ToString());
			el.SetAttribute("IsLatestAttempt", (IsLatestAttempt) ? "1" : "0");
			el.SetAttribute("AttemptProgressStatus", (AttemptProgressStatus) ? "1" : "0");
			el.SetAttribute("AttemptCompletionAmountStatus", (AttemptCompletionAmountStatus) ? "1" : "0");
			// Written with the invariant culture so that the culture-independent parse in the XML
			// constructor can read it back regardless of server locale.
			el.SetAttribute("AttemptCompletionAmount", AttemptCompletionAmount.ToString(CultureInfo.InvariantCulture));
			el.SetAttribute("AttemptCompletionStatus", (AttemptCompletionStatus) ? "1" : "0");
			el.SetAttribute("Active", (Active) ? "1" : "0");
			el.SetAttribute("Suspended", (Suspended) ? "1" : "0");
			el.SetAttribute("Included", (Included) ? "1" : "0");
			el.SetAttribute("Ordinal", Ordinal.ToString());
			el.SetAttribute("SelectedChildren", (SelectedChildren) ? "1" : "0");
			el.SetAttribute("RandomizedChildren", (RandomizedChildren) ? "1" : "0");
			el.SetAttribute("PrevAttemptProgressStatus", (PrevAttemptProgressStatus) ? "1" : "0");
			el.SetAttribute("PrevAttemptCompletionStatus", (PrevAttemptCompletionStatus) ? "1" : "0");
			el.SetAttribute("AttemptedDuringThisAttempt", (AttemptedDuringThisAttempt) ? "1" : "0");
			// Timestamps still at ScormTime.UNDEFINED are left out, and the XML constructor maps a
			// missing attribute back to UNDEFINED.
			if (FirstCompletionTimestampUtc.Value != (ScormTime.UNDEFINED))
				el.SetAttribute("FirstCompletionTimestampUtc", FirstCompletionTimestampUtc.ToString());
			if (ActivityStartTimestampUtc.Value != (ScormTime.UNDEFINED))
				el.SetAttribute("ActivityStartTimestampUtc", ActivityStartTimestampUtc.ToString());
			if (AttemptStartTimestampUtc.Value != (ScormTime.UNDEFINED))
				el.SetAttribute("AttemptStartTimestampUtc", AttemptStartTimestampUtc.ToString());
			// Durations are written as the raw numeric Value of each time span; the XML
			// constructor parses them back as longs.
			el.SetAttribute("ActivityAbsoluteDuration", ActivityAbsoluteDuration.Value.ToString());
			el.SetAttribute("AttemptAbsoluteDuration", AttemptAbsoluteDuration.Value.ToString());
			el.SetAttribute("ActivityExperiencedDurationTracked", ActivityExperiencedDurationTracked.Value.ToString());
			el.SetAttribute("AttemptExperiencedDurationTracked", AttemptExperiencedDurationTracked.Value.ToString());
			el.SetAttribute("ActivityExperiencedDurationReported", ActivityExperiencedDurationReported.Value.ToString());
			el.SetAttribute("AttemptExperiencedDurationReported", AttemptExperiencedDurationReported.Value.ToString());
			if (!string.IsNullOrEmpty(AiccSessionId))
			{
				el.SetAttribute("AiccSessionId", AiccSessionId);
			}
			// The -1 "never set" marker is not written.
			if (MostRecentLti13Timestamp != -1)
			{
				el.SetAttribute("MostRecentLti13Timestamp", MostRecentLti13Timestamp.ToString());
			}

			// Each objective receives its 0-based position in the array along with the activity's
			// id.
			int count = 0;
			foreach (ActivityObjective ao in ActivityObjectives)
			{
				el.AppendChild(ao.ToXmlElement(doc, DatabaseIdentifier, count++));
			}

			// The runtime element is appended only when runtime data exists, matching the optional
			// ActivityRunTime child in both readers.
			if (RunTime != null)
			{
				el.AppendChild(RunTime.ToXmlElement(doc, DatabaseIdentifier));
			}
			return el;
		}

		/// <summary>
		/// Copies results reported by the content at runtime into sequencing state: success into
		/// the primary objective's progress and satisfaction, score into its measure, and
		/// completion into the attempt flags. Does nothing when RunTime is null. packageProperties
		/// is read only when the scaled score is exactly 0.
		/// </summary>
		public void TransferRteDataToActivity(PackageProperties packageProperties)
		{
			if (RunTime == null)
			{
				return;
			}

			// Throws ScormContentPlayerApplicationException if no objective is primary, and does
			// so before any field is changed.
			ActivityObjective primaryObjective = GetPrimaryObjective();
			switch (RunTime.SuccessStatus.Value)
			{
				case SuccessStatusValue.Failed:
					primaryObjective.ProgressStatus = true;
					primaryObjective.SatisfiedStatus = false;
					break;
				case SuccessStatusValue.Passed:
					primaryObjective.ProgressStatus = true;
					primaryObjective.SatisfiedStatus = true;
					break;
				// An unknown success status clears only the progress flag and leaves
				// SatisfiedStatus as it was. IsSatisfied still returns false, because it requires
				// both flags.
				case SuccessStatusValue.Unknown:
					primaryObjective.ProgressStatus = false;
					break;
			}

			// A value of double.MinValue indicates that an activities measure has not been set.

			// When a registration has the ScoreRollupMode set to AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES,
			// the engine should ignore scores of 0 and responses with scores of 0 do not set the activity's measure.
			if (RunTime.ScoreScaled == double.MinValue || (RunTime.ScoreScaled == 0f && packageProperties.ScoreRollupMode.Value == ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_NONZERO_SCORES))
			{
				// double.MinValue means no scaled score was reported. A reported 0 is also treated
				// as "no measure" under the nonzero-average rollup mode: for example, ScoreScaled
				// 0 with that mode sets MeasureStatus false and leaves NormalizedMeasure at its
				// previous value.
				primaryObjective.MeasureStatus = false;
			}
			else
			{
				primaryObjective.MeasureStatus = true;
				primaryObjective.NormalizedMeasure = RunTime.ScoreScaled;
				// Raw, min and max are copied only when reported, so an unreported value leaves
				// the objective's earlier value in place.
				if (RunTime.ScoreRaw != double.MinValue)
				{
					primaryObjective.ScoreRaw = RunTime.ScoreRaw;
				}
				if (RunTime.ScoreMin != double.MinValue)
				{
					primaryObjective.ScoreMin = RunTime.ScoreMin;
				}
				if (RunTime.ScoreMax != double.MinValue)
				{
					primaryObjective.ScoreMax = RunTime.ScoreMax;
				}
			}

			// Browsed, incomplete and not-attempted all count as known but not completed. Only an
			// unknown status clears AttemptProgressStatus, and it leaves AttemptCompletionStatus
			// untouched.
			switch (RunTime.CompletionStatus.Value)
			{
				case CompletionStatusValue.Browsed:
					AttemptProgressStatus = true;
					AttemptCompletionStatus = false;
					break;
				case CompletionStatusValue.Completed:
					AttemptProgressStatus = true;
					AttemptCompletionStatus = true;
					// The first-completion time is stamped only once, with the current UTC time.
					// Later completions keep the original timestamp until it is reset to
					// UNDEFINED.
					if (FirstCompletionTimestampUtc.Value == ScormTime.UNDEFINED)
					{
                        FirstCompletionTimestampUtc = new ScormTime(DateUtil.GetUtcDateNow());
					}
					break;
				case CompletionStatusValue.Incomplete:
					AttemptProgressStatus = true;
					AttemptCompletionStatus = false;
					break;
				case CompletionStatusValue.Not_Attempted:
					AttemptProgressStatus = true;
					AttemptCompletionStatus = false;
					break;
				case CompletionStatusValue.Unknown:
					AttemptProgressStatus = false;
					break;
			}
		}


		/// <summary>
		/// Returns the first objective flagged Primary, searching in array order. Throws
		/// ScormContentPlayerApplicationException when none is flagged, as can happen with an
		/// activity built empty or from XML without objectives.
		/// </summary>
		public ActivityObjective GetPrimaryObjective()
		{
			foreach (ActivityObjective ao in ActivityObjectives)
			{
				if (ao.Primary)
				{
					return ao;
				}
			}
			throw new ScormContentPlayerApplicationException("Could not find the primary objective.");
		}

		/// <summary>
		/// Both flags are needed: ProgressStatus false means satisfaction is unknown, so a leftover
		/// SatisfiedStatus of true does not count.
		/// </summary>
		public bool IsSatisfied()
		{
			ActivityObjective primaryObjective = GetPrimaryObjective();
			return (primaryObjective.ProgressStatus && primaryObjective.SatisfiedStatus);
		}

		/// <summary>
		/// Completion counts only when progress is known; AttemptCompletionStatus alone is not
		/// enough.
		/// </summary>
		public bool IsCompleted()
		{
			return (AttemptProgressStatus && AttemptCompletionStatus);
		}

		/// <summary>
		/// Always marks progress as known, so SetCompleted(false) records "known not completed"
		/// rather than "unknown".
		/// </summary>
		public void SetCompleted(bool completed)
		{
			AttemptProgressStatus = true;
			AttemptCompletionStatus = completed;
		}

		/// <summary>
		/// Like SetCompleted, this always marks the primary objective's progress as known. It
		/// throws if no primary objective exists.
		/// </summary>
		public void SetSatisfied(bool satisfied)
		{
			ActivityObjective primaryObj = GetPrimaryObjective();
			primaryObj.ProgressStatus = true;
			primaryObj.SatisfiedStatus = satisfied;
		}

		/// <summary>
		/// Appends at the end of a new array. Because Update matches objectives by
		/// ScormActivityObjectiveId, the new objective's id determines which incoming data it
		/// receives.
		/// </summary>
		public void AddObjective(ActivityObjective o)
		{
			ArrayList objs = new ArrayList(ActivityObjectives);
			objs.Add(o);
			ActivityObjectives = objs.ToArray(typeof(ActivityObjective)) as ActivityObjective[];
		}

		/// <summary>
		/// Overwrites this activity's fields from an XML element in the shape ToXmlElement writes.
		/// Flags are read as integers, where non-zero means true. Objectives are matched by id, not
		/// rebuilt. Unlike the XML constructor, the identifiers, ScormObject, AiccSessionId and
		/// MostRecentLti13Timestamp are left unchanged.
		/// </summary>
		public void Update(XmlElement xmlAct)
		{
			ActivityProgressStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "ActivityProgressStatus"));
			ActivityAttemptCount = XmlFunctions.GetIntAttribute(xmlAct, "ActivityAttemptCount");
			IsLatestAttempt = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "IsLatestAttempt"));
			AttemptProgressStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "AttemptProgressStatus"));
			AttemptCompletionAmount = XmlFunctions.GetDoubleAttribute(xmlAct, "AttemptCompletionAmount");
			AttemptProgressStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "AttemptProgressStatus"));
			AttemptCompletionAmountStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "AttemptCompletionAmountStatus"));
			AttemptCompletionStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "AttemptCompletionStatus"));
			Active = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "Active"));
			Suspended = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "Suspended"));
			Included = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "Included"));
			Ordinal = XmlFunctions.GetIntAttribute(xmlAct, "Ordinal");
			SelectedChildren = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "SelectedChildren"));
			RandomizedChildren = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "RandomizedChildren"));
			PrevAttemptProgressStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "PrevAttemptProgressStatus"));
			PrevAttemptCompletionStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "PrevAttemptCompletionStatus"));
			AttemptedDuringThisAttempt = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlAct, "AttemptedDuringThisAttempt"));
			// Timestamps and durations are read through the XmlFunctions helpers. How those
			// helpers handle a missing or fractional attribute decides the resulting values.
			FirstCompletionTimestampUtc = new ScormTime(XmlFunctions.GetDateTimeAttribute(xmlAct, "FirstCompletionTimestampUtc"));
			ActivityStartTimestampUtc = new ScormTime(XmlFunctions.GetDateTimeAttribute(xmlAct, "ActivityStartTimestampUtc"));
			AttemptStartTimestampUtc = new ScormTime(XmlFunctions.GetDateTimeAttribute(xmlAct, "AttemptStartTimestampUtc"));
			ActivityAbsoluteDuration = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlAct, "ActivityAbsoluteDuration"));
			AttemptAbsoluteDuration = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlAct, "AttemptAbsoluteDuration"));
			ActivityExperiencedDurationTracked = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlAct, "ActivityExperiencedDurationTracked"));
			AttemptExperiencedDurationTracked = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlAct, "AttemptExperiencedDurationTracked"));
			ActivityExperiencedDurationReported = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlAct, "ActivityExperiencedDurationReported"));
			AttemptExperiencedDurationReported = new ScormTimeSpan(XmlFunctions.GetLongAttribute(xmlAct, "AttemptExperiencedDurationReported"));

			//Read in objectives
			XmlNodeList retObs = xmlAct.SelectNodes("ActivityObjective");
			// Only direct ActivityObjective children are selected. Each updates the existing
			// objective whose ScormActivityObjectiveId equals its ActivityObjectiveId attribute,
			// so the element may carry a subset of the objectives in any order.
			foreach (XmlElement elObj in retObs)
			{
				bool foundAO = false;
				int scormActivityObjectiveId = XmlFunctions.GetIntAttribute(elObj, "ActivityObjectiveId");
				foreach (ActivityObjective ao in ActivityObjectives)
				{
					if (ao.ScormActivityObjectiveId == scormActivityObjectiveId)
					{
						ao.Update(elObj);
						foundAO = true;
						break;
					}
				}
				// An id with no matching objective stops the update with an exception. Objectives
				// processed before it, and all scalar fields, have already been overwritten.
				if (!foundAO)
				{
					throw new ScormContentPlayerApplicationException("An ActivityObjective being updated does not exist for activity with activityId: " + DatabaseIdentifier);
				}
			}

			//Read in runtime data
			XmlElement elRT = (XmlElement) xmlAct.SelectSingleNode("ActivityRunTime");
			// A runtime child updates the existing RunTime in place, so RunTime must already be
			// non-null when the element carries runtime data.
			if (elRT != null)
			{
				RunTime.Update(elRT);
			}
		}

		/// <summary>
		/// Returns a new Activity for the next attempt and leaves this one unchanged. The clone
		/// counts one more attempt, stores the ending attempt's progress and completion as the
		/// previous-attempt status, and resets the attempt-level flags and durations.
		/// Activity-level fields, objectives and fields not reset below keep the copied values.
		/// </summary>
		public Activity CreateNewAttempt()
		{
			Activity a = new Activity(this);
			a.ActivityAttemptCount = ActivityAttemptCount + 1;
			// For example, an activity at attempt count 2 with progress true and completion false
			// yields a clone with count 3, previous progress true and previous completion false.
			a.PrevAttemptProgressStatus = AttemptProgressStatus;
			a.PrevAttemptCompletionStatus = AttemptCompletionStatus;
			// Only attempt-level durations are reset; activity-level totals keep accumulating
			// across attempts.
			a.AttemptAbsoluteDuration = new ScormTimeSpan(0);
			a.AttemptCompletionAmount = 0;
			a.AttemptCompletionStatus = false;
			a.AttemptedDuringThisAttempt = false;
			a.AttemptExperiencedDurationReported = new ScormTimeSpan(0);
			a.AttemptExperiencedDurationTracked = new ScormTimeSpan(0);
			a.AttemptProgressStatus = false;
			// The runtime is reset to a fresh start: entry becomes ab initio, statuses become
			// unknown, scores and progress go back to the double.MinValue "not set" marker, and
			// suspend data is dropped. ScoreMin and ScoreMax are not reset.
			if (a.RunTime != null)
			{
				a.RunTime.Entry = new Entry(EntryTypeValue.AbInitio);
				a.RunTime.CompletionStatus = new CompletionStatus(CompletionStatusValue.Unknown);
				a.RunTime.ProgressMeasure = double.MinValue;
				a.RunTime.ScoreRaw = double.MinValue;
				a.RunTime.ScoreScaled = double.MinValue;
				a.RunTime.SuccessStatus = new SuccessStatus(SuccessStatusValue.Unknown);
				a.RunTime.SuspendData = null;
			}

			return a;

		}

		#region Properties

		public string DatabaseIdentifier
		{
			get { return databaseIdentifier; }
			set { databaseIdentifier = value; }
		}

		public string ItemIdentifier
		{
			get { return itemIdentifier; }
			set { itemIdentifier = value; }
		}

		public LearningObject ScormObject
		{
			get { return scormObject; }
			set { scormObject = value; }
		}

		public bool ActivityProgressStatus
		{
			get { return activityProgressStatus; }
			set { activityProgressStatus = value; }
		}

		public int ActivityAttemptCount
		{
			get { return activityAttemptCount; }
			set { activityAttemptCount = value; }
		}

		/// <summary>
		/// Defaults to true. Update(ActivityResultSchema) always sets it back to true.
		/// </summary>
		public bool IsLatestAttempt
		{
			get { return isLatestAttempt; }
			set { isLatestAttempt = value; }
		}

		public bool AttemptProgressStatus
		{
			get { return attemptProgressStatus; }
			set { attemptProgressStatus = value; }
		}

		public bool AttemptCompletionAmountStatus
		{
			get { return attemptCompletionAmountStatus; }
			set { attemptCompletionAmountStatus = value; }
		}

		public double AttemptCompletionAmount
		{
			get { return attemptCompletionAmount; }
			set { attemptCompletionAmount = value; }
		}

		public bool AttemptCompletionStatus
		{
			get { return attemptCompletionStatus; }
			set { attemptCompletionStatus = value; }
		}

		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		public bool Suspended
		{
			get { return suspended; }
			set { suspended = value; }
		}

		/// <summary>
		/// Defaults to true and is read from or written to XML as "1"/"0" like the other flags.
		/// </summary>
		public bool Included
		{
			get { return included; }
			set { included = value; }
		}

		public int Ordinal
		{
			get { return ordinal; }
			set { ordinal = value; }
		}

		public bool SelectedChildren
		{
			get { return selectedChildren; }
			set { selectedChildren = value; }
		}

		public bool RandomizedChildren
		{
			get { return randomizedChildren; }
			set { randomizedChildren = value; }
		}

		/// <summary>
		/// Null for non-launchable activities. Update(ActivityResultSchema) and Update(XmlElement)
		/// call into it without creating it, so it must exist before runtime data arrives.
		/// </summary>
		public ActivityRunTime RunTime
		{
			get { return runTime; }
			set { runTime = value; }
		}

		public bool PrevAttemptProgressStatus
		{
			get { return prevAttemptProgressStatus; }
			set { prevAttemptProgressStatus = value; }
		}

		public bool PrevAttemptCompletionStatus
		{
			get { return prevAttemptCompletionStatus; }
			set { prevAttemptCompletionStatus = value; }
		}

		public bool AttemptedDuringThisAttempt
		{
			get { return attemptedDuringThisAttempt; }
			set { attemptedDuringThisAttempt = value; }
		}

		/// <summary>
		/// Compared against ScormTime.UNDEFINED to decide whether completion has been recorded yet
		/// and whether to write the attribute to XML.
		/// </summary>
		public ScormTime FirstCompletionTimestampUtc
		{
			get { return firstCompletionTimestampUtc; }
			set { firstCompletionTimestampUtc = value; }
		}

		public ScormTime ActivityStartTimestampUtc
		{
			get { return activityStartTimestampUtc; }
			set { activityStartTimestampUtc = value; }
		}

		public ScormTime AttemptStartTimestampUtc
		{
			get { return attemptStartTimestampUtc; }
			set { attemptStartTimestampUtc = value; }
		}

		public ScormTimeSpan ActivityAbsoluteDuration
		{
			get { return activityAbsoluteDuration; }
			set { activityAbsoluteDuration = value; }
		}

		public ScormTimeSpan AttemptAbsoluteDuration
		{
			get { return attemptAbsoluteDuration; }
			set { attemptAbsoluteDuration = value; }
		}

		public ScormTimeSpan ActivityExperiencedDurationTracked
		{
			get { return activityExperiencedDurationTracked; }
			set { activityExperiencedDurationTracked = value; }
		}

		public ScormTimeSpan AttemptExperiencedDurationTracked
		{
			get { return attemptExperiencedDurationTracked; }
			set { attemptExperiencedDurationTracked = value; }
		}

		public ScormTimeSpan ActivityExperiencedDurationReported
		{
			get { return activityExperiencedDurationReported; }
			set { activityExperiencedDurationReported = value; }
		}

		public ScormTimeSpan AttemptExperiencedDurationReported
		{
			get { return attemptExperiencedDurationReported; }
			set { attemptExperiencedDurationReported = value; }
		}

		public string ScormRegistrationId
		{
			get { return scormRegistrationId; }
			set { scormRegistrationId = value; }
		}

		public string ScormObjectId
		{
			get { return scormObjectId; }
			set { scormObjectId = value; }
		}

		/// <summary>
		/// Not serialized to XML and not copied. When its LegacyAiccSessionId is set,
		/// ToJavaScriptObject emits that id instead of AiccSessionId.
		/// </summary>
		public AiccSession AiccSession
		{
			get { return aiccSession; }
			set { aiccSession = value; }
		}

		/// <summary>
		/// Read from XML only when non-empty, and written only when non-empty.
		/// </summary>
		public string AiccSessionId
		{
			get { return aiccSessionId; }
			set { aiccSessionId = value; }
		}

		/// <summary>
		/// -1 means unset. This value is written to XML and read back by the XML constructor, but
		/// Update(XmlElement) does not change it.
		/// </summary>
		public long MostRecentLti13Timestamp
		{
			get { return mostRecentLti13Timestamp; }
			set { mostRecentLti13Timestamp = value; }
		}

		#endregion
	}
}
