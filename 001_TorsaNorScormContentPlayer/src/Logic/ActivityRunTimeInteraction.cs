/*
 * Holds one interaction reported for an activity: its id, type, timestamps, weighting, result,
 * latency, description, learner response, correct-response patterns and linked objective ids.
 * Instances come from a copy, a RuntimeInteractionSchema record, a stored XML element, or a Tin
 * Can V10 statement through FromStatement. FromStatement first checks that the statement's object
 * carries an InteractionDefinition. ToXmlElement and the XmlElement constructor form a pair:
 * correct responses and objectives are stored as child elements numbered by Index and rebuilt into
 * those slots. ToJavaScriptObject renders the same data as a JavaScript constructor call.
 */
using System;
using System.Xml;
using System.Collections;

using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Interactions.Cmi;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.Engine.api.model;

namespace TorsaNor.ScormContentPlayer.Logic
{

	[Serializable]
	public class ActivityRunTimeInteraction : ScormContentPlayerObject
	{

		private string scormActivityId = null;
		private int interactionIndex = 0;
		private string id = null;
		/// <summary>
		/// Unset values use sentinels rather than nulls: Undefined for type and result,
		/// Double.MinValue for weighting and the numeric result, and Int64.MinValue for latency.
		/// ToXmlElement checks these sentinels to decide which attributes to leave out.
		/// </summary>
		private InteractionType type = new InteractionType(InteractionTypeValue.Undefined);
		private ScormTime timestampUtc = new ScormTime(ScormTime.UNDEFINED);
		private string timestamp = null;
		private BinaryString description = null;
		private double weighting = Double.MinValue;
		private BinaryString learnerResponse = null;
		private InteractionResult result = new InteractionResult(InteractionResultValue.Undefined, Double.MinValue);
		private ScormTimeSpan latency = new ScormTimeSpan(Int64.MinValue);

		/// <summary>
		/// These public arrays are replaced as a whole rather than grown in place, and
		/// AddCorrectResponse and AddObjective build a new array on each call.
		/// </summary>
		public string[] CorrectResponses = new string[0];
		public string[] Objectives = new string[0];

		public ActivityRunTimeInteraction()
		{
		}

		/// <summary>
		/// Type, Result and Latency are rebuilt through their constructors, and both string arrays
		/// are copied element by element, so changing an array slot on the copy leaves the source
		/// untouched.
		/// </summary>
		public ActivityRunTimeInteraction(ActivityRunTimeInteraction other)
		{
			ScormActivityId = other.ScormActivityId;
			InteractionIndex = other.InteractionIndex;
			Id = other.Id;
			Type = new InteractionType(other.Type.Value);
			TimestampUtc = other.TimestampUtc;
			Timestamp = other.Timestamp;
			Weighting = other.Weighting;
			Result = new InteractionResult(other.Result);
			Latency = new ScormTimeSpan(other.Latency);
			Description = other.Description;
			LearnerResponse = other.LearnerResponse;
			CorrectResponses = new string[other.CorrectResponses.Length];
			for (int i = 0; i < other.CorrectResponses.Length; i++)
			{
				CorrectResponses[i] = other.CorrectResponses[i];
			}
			Objectives = new string[other.Objectives.Length];
			for (int i = 0; i < other.Objectives.Length; i++)
			{
				Objectives[i] = other.Objectives[i];
			}
		}

		/// <summary>
		/// ScormActivityId is not set here. Latency is replaced only when the schema carries a
		/// non-empty value, so an empty one keeps Int64.MinValue.
		/// </summary>
		public ActivityRunTimeInteraction(RuntimeInteractionSchema interaction, int index)
		{
			Id = interaction.Id;
			InteractionIndex = index;

			Type = new InteractionType(interaction.Type.ToString());

			if(!String.IsNullOrEmpty(interaction.Latency))
			{
				Latency = new ScormTimeSpan(interaction.Latency);
			}
			
			Description = new BinaryString(interaction.Description);
			LearnerResponse = new BinaryString(interaction.LearnerResponse);
			Timestamp = interaction.Timestamp;
			TimestampUtc = new ScormTime(interaction.TimestampUtc);
			// Double.MinValue is passed as the fallback, the same sentinel ToXmlElement uses to
			// skip Weighting.
			Weighting = NullableDouble.GetDoubleFromObjectOrNull(interaction.Weighting, Double.MinValue);

			// The comparison lowercases with the invariant culture, so "Undefined" and "UNDEFINED"
			// both keep the default Undefined result with no numeric value.
			if(!String.IsNullOrEmpty(interaction.Result) && interaction.Result.ToLowerInvariant() != "undefined")
			{
				Result = new InteractionResult(interaction.Result);
			}

			CorrectResponses = CollectionUtils.ToArray<string>(interaction.CorrectResponses, typeof(string));
			Objectives = CollectionUtils.ToArray<string>(interaction.Objectives, typeof(string));
		}

		/// <summary>
		/// Reads what ToXmlElement writes. Present attributes go through Int32.Parse, Int64.Parse
		/// or Double.Parse, so a non-numeric value throws FormatException instead of falling back
		/// to a default.
		/// </summary>
		public ActivityRunTimeInteraction(XmlElement elInt)
		{
			if (elInt != null)
			{
				if (elInt.HasAttribute("Id"))
				{
					Id = elInt.GetAttribute("Id");
				}
				if (elInt.HasAttribute("Index"))
				{
					InteractionIndex = Int32.Parse(elInt.GetAttribute("Index"));
				}
				if (elInt.HasAttribute("Type"))
				{
					Type = new InteractionType(Int32.Parse(elInt.GetAttribute("Type")));
				}
				else
				{
					Type = new InteractionType(0);
				}
				if (elInt.HasAttribute("Latency"))
				{
					Latency = new ScormTimeSpan(Int64.Parse(elInt.GetAttribute("Latency")));
				}
				else
				{
					Latency = new ScormTimeSpan(Int64.MinValue);
				}


				String attr = XmlFunctions.GetStringAttribute(elInt, "Description");
				if (attr != null && !attr.Trim().Length.Equals(0))
				{
					Description = new BinaryString(attr);
				}
				else
				{
					Description = BinaryString.NULL;
				}

				String Attr = XmlFunctions.GetStringAttribute(elInt, "LearnerResponse");
				if (Attr != null && !Attr.Trim().Length.Equals(0))
				{
					LearnerResponse = new BinaryString(Attr);
				}
				else
				{
					LearnerResponse = BinaryString.NULL;
				}
				if (elInt.HasAttribute("Timestamp"))
				{
					Timestamp = elInt.GetAttribute("Timestamp");
				}
				else
				{
					Timestamp = null;
				}
				if (elInt.HasAttribute("TimestampUtc"))
				{
					TimestampUtc = new ScormTime(elInt.GetAttribute("TimestampUtc"));
				}
				else
				{
					TimestampUtc = new ScormTime(ScormTime.UNDEFINED);
				}
				if (elInt.HasAttribute("Weighting"))
				{
					// A new NumberFormatInfo has culture-independent symbols, so "0.5" parses as
					// one half under any thread culture, matching the invariant writer.
					Weighting = Double.Parse(elInt.GetAttribute("Weighting"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}
				else
				{
					Weighting = Double.MinValue;
				}
				// Without a Result attribute the integer 0 is passed, and without ResultNumeric
				// the numeric part stays Double.MinValue.
				int resultInt = 0;
				double resultNumeric = Double.MinValue;
				if (elInt.HasAttribute("Result"))
				{
					resultInt = Int32.Parse(elInt.GetAttribute("Result"));
				}
				if (elInt.HasAttribute("ResultNumeric"))
				{
					resultNumeric = Double.Parse(elInt.GetAttribute("ResultNumeric"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}
				Result = new InteractionResult(resultInt, resultNumeric);

				// Slots are filled by each child's Index attribute, not by document order. For
				// example, children with Index 1 then 0 and values "b" then "a" yield ["a","b"].
				// An Index outside 0 to count-1 makes the ArrayList indexer throw
				// ArgumentOutOfRangeException, and a repeated Index overwrites one slot and leaves
				// another null.
				ArrayList CorrectResponseElements = XmlFunctions.GetImmediateChildrenByName(elInt, "CorrectResponse");
				ArrayList CorrectResponseList = new ArrayList(CorrectResponseElements.Count);
				int i;
				// Pre-filling with nulls gives the list Count entries, which the indexed
				// assignment below needs.
				for (i = 0; i < CorrectResponseElements.Count; i++)
				{
					CorrectResponseList.Add(null);
				}
				int index;
				foreach (XmlElement elCresp in CorrectResponseElements)
				{
					index = Int32.Parse(elCresp.GetAttribute("Index"));
					CorrectResponseList[index] = elCresp.GetAttribute("value");
				}

				CorrectResponses = (String[])CorrectResponseList.ToArray(typeof(string));

				{
					// Objective children are rebuilt the same index-placed way, taking each
					// objective id from the Id attribute.
					ArrayList objectiveElements = XmlFunctions.GetImmediateChildrenByName(elInt, "Objective");
					ArrayList objectiveList = new ArrayList(objectiveElements.Count);
					{
						int i2;
						for (i2 = 0; i2 < objectiveElements.Count; i2++)
						{
							objectiveList.Add(null);
						}
						int index2;
						foreach (XmlElement elObjective in objectiveElements)
						{
							index2 = Int32.Parse(elObjective.GetAttribute("Index"));
							objectiveList[index2] = elObjective.GetAttribute("Id");
						}

						Objectives = (String[])objectiveList.ToArray(typeof(string));
					}
				}
			}
		}

		/// <summary>
		/// Reached only through FromStatement after IsInteractionStatment has passed, which is why
		/// the casts to TinCanActivity and InteractionDefinition are not null-checked here. Index
		/// and ScormActivityId stay unset.
		/// </summary>
		private ActivityRunTimeInteraction(V10_Statement statement)
		{
			TinCanActivity activity = statement.Object as TinCanActivity;
			InteractionDefinition tcIntDef = activity.Definition as InteractionDefinition;

			Id = activity.Id;
			Type = new InteractionType(activity.Definition.InteractionType, false);
			Timestamp = statement.Timestamp.Value.ToString();

			LangString desc = new LangString();	//start with turned off value for easier comparison
			// The definition's Description takes precedence, and Name is used only when there is
			// no description.
			if(tcIntDef.Description != null)
			{
				desc = activity.Definition.Description.GetBestLanguageMatch();
			}
			else if(tcIntDef.Name != null)
			{
				desc = activity.Definition.Name.GetBestLanguageMatch();
			}
			//if we found a lang string with a val, turn it on
			if(!desc.IsNull)
			{
				Description = new BinaryString(desc.ToString());
			}

			if ((tcIntDef.CorrectResponsesPattern != null) && 
				(tcIntDef.CorrectResponsesPattern.Count > 0))
			{
				CorrectResponses = CollectionUtils.ToArray<string>(tcIntDef.CorrectResponsesPattern, typeof(string));
			}
			// Success true maps to Correct and false to Incorrect, both with no numeric value; a
			// missing Success keeps the Undefined default.
			if (statement.Result != null)
			{
				if (statement.Result.Success != null)
				{
					if (statement.Result.Success.Value)
					{
						Result = new InteractionResult(InteractionResultValue.Correct, Double.MinValue);
					}
					else
					{
						Result = new InteractionResult(InteractionResultValue.Incorrect, Double.MinValue);
					}
				}
				if (statement.Result.Response != null)
				{
					LearnerResponse = new BinaryString(statement.Result.Response);
				}
				if (statement.Result.Duration != null)
				{
					Latency = new ScormTimeSpan(statement.Result.Duration);
				}
				// Weighting comes from a result extension keyed by this IRI. If its value cannot
				// be parsed, the exception is logged at info level and Weighting stays
				// Double.MinValue.
				if (statement.Result.Extensions != null &&
					statement.Result.Extensions.ContainsKey("http://id.tincanapi.com/extension/cmi-interaction-weighting"))
				{
					try
					{
						Weighting = Double.Parse(statement.Result.Extensions["http://id.tincanapi.com/extension/cmi-interaction-weighting"].ToString());
					}
					catch (Exception e)
					{
						//there's no easy way to check unmarshalling of a dynamic object except to just 
						//catch any exceptions that might arise
						Logger.InfoFormat("Unable to parse interaction weighting value '{0}' into double: {1}",
							statement.Result.Extensions["http://id.tincanapi.com/extension/cmi-interaction-weighting"], e.Message);
					}
				}
			}
		}

		/// <summary>
		/// Returns a run time interaction built from the statement if it appears to report one, null otherwise
		/// </summary>
		public static ActivityRunTimeInteraction FromStatement(V10_Statement statement)
		{
			// Null is checked here because IsInteractionStatment dereferences statement.Object.
			if (statement == null)
			{
				return null;
			}
			else
			{
				if (IsInteractionStatment(statement))
				{
					return new ActivityRunTimeInteraction(statement);
				}
				else
				{
					return null;
				}				
			}
		}

		public static bool IsInteractionStatment(V10_Statement statement)
		{
			return IsRunTimeInteractionCandidate(statement.Object as TinCanActivity);
		}

		/// <summary>
		/// Returns true only when the activity exists, has a definition, and that definition is an
		/// InteractionDefinition; any other case gives false.
		/// </summary>
		public static bool IsRunTimeInteractionCandidate(TinCanActivity tcActivity)
		{
			if ((tcActivity != null) &&
				(tcActivity.Definition != null) &&
				(tcActivity.Definition as InteractionDefinition) != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Builds a positional JavaScript constructor call with Id first and the two arrays last.
		/// The arrays are written by WriteCollectionAsArray, which gets tabPrefix as an argument
		/// instead of having it prepended. Index and activity id are not emitted.
		/// </summary>
		public override System.String ToJavaScriptObject(System.String tabPrefix)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("new ActivityRunTimeInteraction (\r\n");
			tabPrefix = tabPrefix + "\t";
			sb.Append(tabPrefix + JavaScript.Write(Id) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Type) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(TimestampUtc) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Timestamp) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Weighting) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Result) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(Latency) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write((String)Description) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write((String)LearnerResponse) + ", \r\n");
			sb.Append(JavaScript.WriteCollectionAsArray(CorrectResponses, tabPrefix) + ", \r\n");
			sb.Append(JavaScript.WriteCollectionAsArray(Objectives, tabPrefix) + "\r\n");

			sb.Append(tabPrefix + ")");

			return sb.ToString();
		}

		/// <summary>
		/// Id.ToString() is called without a check, so Id must be non-null before calling. Index
		/// comes from the parameter, not from InteractionIndex.
		/// </summary>
		public XmlNode ToXmlElement(XmlDocument doc, string activityId, int interactionIndex)
		{
			XmlElement elInt = doc.CreateElement("ActivityRunTimeInteraction");
			elInt.SetAttribute("ActivityId", activityId);
			elInt.SetAttribute("Index", interactionIndex.ToString());
			elInt.SetAttribute("Id", Id.ToString());
			// Type and Result are stored as their integer enum values and left out while
			// Undefined.
			if ((int)Type != (int)(InteractionTypeValue.Undefined))
			{
				elInt.SetAttribute("Type", (((int)Type.Value)).ToString());
			}
			if ((int)Result != (int)(InteractionResultValue.Undefined))
			{
				elInt.SetAttribute("Result", ((int)Result.Value).ToString());
			}
			// Latency is stored as the raw Int64 value that the reader passes back to the
			// ScormTimeSpan constructor, and Int64.MinValue marks it unset.
			if (Latency.Value != Int64.MinValue)
			{
				elInt.SetAttribute("Latency", Latency.Value.ToString());
			}
			if (Description != null)
			{
				elInt.SetAttribute("Description", Description.ToXmlSafeString());
			}
			if (LearnerResponse != null)
			{
				elInt.SetAttribute("LearnerResponse", LearnerResponse.ToXmlSafeString());
			}
			if (Timestamp != null && Timestamp.Length > 0)
			{
				elInt.SetAttribute("Timestamp", Timestamp.ToString());
			}
			if (TimestampUtc.Value != ScormTime.UNDEFINED)
			{
				elInt.SetAttribute("TimestampUtc", TimestampUtc.Value.ToString("s"));
			}
			if (Weighting != Double.MinValue)
			{
				elInt.SetAttribute("Weighting", Weighting.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if ((int)Result >= 0) {
				elInt.SetAttribute("Result", ((int)Result).ToString());
			}
			if (Result.NumericValue != Double.MinValue) {
				// This uses invariant symbols, matching the reader, so the value reads back the
				// same whatever the thread culture is.
				elInt.SetAttribute("ResultNumeric", Result.NumericValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}

			// Child Index attributes run 0, 1, 2 in array order, which is what lets the reader
			// place each child back into its slot.
			int i = 0;
			foreach (string resp in CorrectResponses)
			{
				XmlElement elCResp = doc.CreateElement("CorrectResponse");
				elCResp.SetAttribute("ActivityId", activityId);
				elCResp.SetAttribute("InteractionIndex", interactionIndex.ToString());
				elCResp.SetAttribute("Index", (i++).ToString());
				elCResp.SetAttribute("value", resp);
				elInt.AppendChild(elCResp);
			}
			{
				// The counter restarts at 0, so objective indices do not depend on how many
				// correct responses came before.
				i = 0;
				foreach (string objective in Objectives)
				{
					XmlElement elObjective = doc.CreateElement("Objective");
					elObjective.SetAttribute("ActivityId", activityId);
					elObjective.SetAttribute("InteractionIndex", interactionIndex.ToString());
					elObjective.SetAttribute("Index", (i++).ToString());
					elObjective.SetAttribute("Id", objective);
					elInt.AppendChild(elObjective);
				}
				return elInt;
			}
		}

		public string Id
		{
			get
			{
				return id;
			}

			set
			{
				id = value;
			}
		}

		public InteractionType Type
		{
			get
			{
				return type;
			}

			set
			{
				type = value;
			}
		}

		public ScormTime TimestampUtc
		{
			get
			{
				return timestampUtc;
			}

			set
			{
				timestampUtc = value;
			}
		}

		public string Timestamp
		{
			get
			{
				return timestamp;
			}

			set
			{
				timestamp = value;
			}
		}

		public double Weighting
		{
			get
			{
				return weighting;
			}

			set
			{
				weighting = value;
			}
		}

		public InteractionResult Result
		{
			get
			{
				return result;
			}

			set
			{
				result = value;
			}
		}

		public ScormTimeSpan Latency
		{
			get
			{
				return latency;
			}

			set
			{
				latency = value;
			}
		}

		public BinaryString Description
		{
			get
			{
				return description;
			}

			set
			{
				description = value;
			}
		}

		public BinaryString LearnerResponse
		{
			get
			{
				return learnerResponse;
			}

			set
			{
				learnerResponse = value;
			}
		}

		public string ScormActivityId
		{
			get
			{
				return scormActivityId;
			}

			set
			{
				scormActivityId = value;
			}
		}

		public int InteractionIndex
		{
			get
			{
				return interactionIndex;
			}

			set
			{
				interactionIndex = value;
			}
		}

		/// <summary>
		/// Copies the array into an ArrayList, appends, and converts back, so each call costs a
		/// full copy and earlier references to CorrectResponses keep the old array.
		/// </summary>
		public void AddCorrectResponse(string resp)
		{
			ArrayList temp = new ArrayList(CorrectResponses);
			temp.Add(resp);

			CorrectResponses = temp.ToArray(typeof(string)) as string[];
		}

		/// <summary>
		/// Same copy-and-append as AddCorrectResponse, for objective ids.
		/// </summary>
		public void AddObjective(string o)
		{
			ArrayList temp = new ArrayList(Objectives);
			temp.Add(o);

			Objectives = temp.ToArray(typeof(string)) as string[];
		}

        #region Logger
        /// <summary>
        /// Used by the statement constructor to report weighting values that cannot be parsed.
        /// </summary>
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(ActivityRunTimeInteraction));
        #endregion
    }

}
