/*
 * Carries the runtime state of one objective of an activity: identifier, success and completion
 * status, four scores, progress measure and description. It can be built from a sequencing
 * objective, a RuntimeObjectiveSchema record or a stored XML element, and written out to XML or to
 * a JavaScript constructor string. Each numeric field uses Double.MinValue as its unset value. The
 * XML writer omits such scores, and the reader restores Double.MinValue when the attribute is
 * absent. Numbers are written with the invariant culture and read back with culture-independent
 * formatting.
 */
using System;
using System.Xml;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{

	[Serializable]
	public class ActivityRunTimeObjective : ScormContentPlayerObject
	{
		private string scormActivityId = null;
		private int objectiveIndex = 0;
		private string identifier = null;
		/// <summary>
		/// Unknown statuses and Double.MinValue mark unset values. ToXmlElement skips any score
		/// equal to Double.MinValue but always writes both statuses.
		/// </summary>
		private SuccessStatus successStatus = new SuccessStatus(SuccessStatusValue.Unknown);
		private CompletionStatus completionStatus = new CompletionStatus(CompletionStatusValue.Unknown);
		private double scoreScaled = Double.MinValue;
		private double scoreRaw = Double.MinValue;
		private double scoreMax = Double.MinValue;
		private double scoreMin = Double.MinValue;
		private double progressMeasure = Double.MinValue;
		private BinaryString description = null;

		public ActivityRunTimeObjective()
		{
		}

		/// <summary>
		/// Statuses are rebuilt from their Value, so the copy holds its own status objects.
		/// </summary>
		public ActivityRunTimeObjective(ActivityRunTimeObjective other)
		{
			Identifier = other.Identifier;
			SuccessStatus = new SuccessStatus(other.SuccessStatus.Value);
			CompletionStatus = new CompletionStatus(other.CompletionStatus.Value);
			ScoreScaled = other.ScoreScaled;
			ScoreRaw = other.ScoreRaw;
			ScoreMax = other.ScoreMax;
			ScoreMin = other.ScoreMin;
			ProgressMeasure = other.ProgressMeasure;
			Description = other.Description;
		}

		/// <summary>
		/// Only the identifier is taken from the sequencing objective; statuses and scores keep
		/// their unset defaults.
		/// </summary>
		public ActivityRunTimeObjective(ActivityObjective sequencingObjective)
		{
			identifier = sequencingObjective.Identifier;
		}

		public ActivityRunTimeObjective(XmlElement elObj)
		{
			SetActivityRunTimeObjectiveValues(elObj, false);
		}

		public ActivityRunTimeObjective(XmlElement elObj, bool withIndex)
		{
			SetActivityRunTimeObjectiveValues(elObj, withIndex);
		}

		/// <summary>
		/// Statuses are built from the schema enum names through the string constructors, and
		/// Double.MinValue is the fallback for each number.
		/// </summary>
		public ActivityRunTimeObjective(RuntimeObjectiveSchema obj, int index)
		{
			Identifier = obj.Id;
			ObjectiveIndex = index;
			ProgressMeasure = NullableDouble.GetDoubleFromObjectOrNull(obj.ProgressMeasure, Double.MinValue);
			SuccessStatus = new SuccessStatus(obj.SuccessStatus.ToString());
			CompletionStatus = new CompletionStatus(obj.CompletionStatus.ToString());
			ScoreRaw = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreRaw, Double.MinValue);
			ScoreMin = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreMin, Double.MinValue);
			ScoreMax = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreMax, Double.MinValue);
			ScoreScaled = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreScaled, Double.MinValue);
			Description = new BinaryString(obj.Description);
		}

		/// <summary>
		/// Reads what ToXmlElement writes, and takes Index only when withIndex is true. A missing
		/// Identifier resets it to null, but a missing status attribute leaves the current status
		/// in place, which for a new object is Unknown.
		/// </summary>
		private void SetActivityRunTimeObjectiveValues(XmlElement elObj, bool withIndex)
		{
			if (elObj != null)
			{
				if (withIndex)
				{
					ObjectiveIndex = XmlFunctions.GetIntAttribute(elObj, "Index");
				}

				if (elObj.HasAttribute("Identifier"))
				{
					Identifier = elObj.GetAttribute("Identifier");
				}
				else
				{
					Identifier = null;
				}

				if (elObj.HasAttribute("SuccessStatus"))
				{
					// Statuses are stored as integers, so a non-numeric value makes Int32.Parse
					// throw FormatException.
					SuccessStatus = new SuccessStatus(Int32.Parse(elObj.GetAttribute("SuccessStatus")));
				}
				if (elObj.HasAttribute("CompletionStatus"))
				{
					CompletionStatus = new CompletionStatus(Int32.Parse(elObj.GetAttribute("CompletionStatus")));
				}

				if (elObj.HasAttribute("ScoreRaw"))
				{
					// A fresh NumberFormatInfo parses with culture-independent symbols, so "0.75"
					// reads the same under any thread culture, matching the invariant writer.
					ScoreRaw = Double.Parse(elObj.GetAttribute("ScoreRaw"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}
				else
				{
					ScoreRaw = Double.MinValue;
				}
				if (elObj.HasAttribute("ScoreMin"))
				{
					ScoreMin = Double.Parse(elObj.GetAttribute("ScoreMin"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}
				else
				{
					ScoreMin = Double.MinValue;
				}
				if (elObj.HasAttribute("ScoreMax"))
				{
					ScoreMax = Double.Parse(elObj.GetAttribute("ScoreMax"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}
				else
				{
					ScoreMax = Double.MinValue;
				}
				if (elObj.HasAttribute("ScoreScaled"))
				{
					ScoreScaled = Double.Parse(elObj.GetAttribute("ScoreScaled"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}
				else
				{
					ScoreScaled = Double.MinValue;
				}
				if (elObj.HasAttribute("ProgressMeasure"))
				{
					ProgressMeasure = Double.Parse(elObj.GetAttribute("ProgressMeasure"), System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
				}
				else
				{
					ProgressMeasure = Double.MinValue;
				}

				// A missing or whitespace-only description becomes BinaryString.NULL.
				String attr = XmlFunctions.GetStringAttribute(elObj, "Description");
				if (attr != null && !attr.Trim().Length.Equals(0))
				{
					Description = new BinaryString(attr);
				}
				else
				{
					Description = BinaryString.NULL;
				}
			}
		}

		/// <summary>
		/// Builds a positional JavaScript constructor call in which statuses are passed as their
		/// ToString text. Unset scores are passed through as the Double.MinValue sentinel rather
		/// than dropped.
		/// </summary>
		public override System.String ToJavaScriptObject(System.String tabPrefix)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("new ActivityRunTimeObjective (\r\n");
			tabPrefix = tabPrefix + "\t";
			sb.Append(tabPrefix + JavaScript.Write(Identifier) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(SuccessStatus.ToString()) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(CompletionStatus.ToString()) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(ScoreScaled) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(ScoreRaw) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(ScoreMax) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(ScoreMin) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write(ProgressMeasure) + ", \r\n");
			sb.Append(tabPrefix + JavaScript.Write((String)Description) + "\r\n");

			sb.Append(tabPrefix + ")");

			return sb.ToString();
		}

		/// <summary>
		/// Index comes from the parameter rather than from ObjectiveIndex. Identifier is omitted
		/// when null, so reading the element back gives null again.
		/// </summary>
		public XmlNode ToXmlElement(XmlDocument doc, string activityId, int objectiveIndex)
		{
			XmlElement elObj = doc.CreateElement("ActivityRunTimeObjective");
			elObj.SetAttribute("ActivityId", activityId);
			elObj.SetAttribute("Index", objectiveIndex.ToString());

			if (Identifier != null)
			{
				elObj.SetAttribute("Identifier", Identifier.ToString());
			}
			elObj.SetAttribute("SuccessStatus", ((int)SuccessStatus.Value).ToString());
			elObj.SetAttribute("CompletionStatus", ((int)CompletionStatus.Value).ToString());
			if (ScoreScaled != Double.MinValue)
			{
				// Invariant ToString writes a period decimal, matching the invariant parser, for
				// example "0.5".
				elObj.SetAttribute("ScoreScaled", ScoreScaled.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (ScoreRaw != Double.MinValue)
			{
				elObj.SetAttribute("ScoreRaw", ScoreRaw.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (ScoreMax != Double.MinValue)
			{
				elObj.SetAttribute("ScoreMax", ScoreMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (ScoreMin != Double.MinValue)
			{
				elObj.SetAttribute("ScoreMin", ScoreMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			if (ProgressMeasure != Double.MinValue)
			{
				elObj.SetAttribute("ProgressMeasure", ProgressMeasure.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			// Description is written only when its text is non-empty, so an empty description is
			// left out and reads back as BinaryString.NULL.
			if (Description != null && Description.ToString() != null && Description.ToString().Length > 0)
			{
				elObj.SetAttribute("Description", Description.ToXmlSafeString());
			}

			return elObj;
		}

		public string Identifier
		{
			get
			{
				return identifier;
			}

			set
			{
				identifier = value;
			}
		}

		public SuccessStatus SuccessStatus
		{
			get
			{
				return successStatus;
			}

			set
			{
				successStatus = value;
			}
		}

		public CompletionStatus CompletionStatus
		{
			get
			{
				return completionStatus;
			}

			set
			{
				completionStatus = value;
			}
		}

		public double ScoreScaled
		{
			get
			{
				return scoreScaled;
			}

			set
			{
				scoreScaled = value;
			}
		}

		public double ScoreRaw
		{
			get
			{
				return scoreRaw;
			}

			set
			{
				scoreRaw = value;
			}
		}

		public double ScoreMax
		{
			get
			{
				return scoreMax;
			}

			set
			{
				scoreMax = value;
			}
		}

		public double ScoreMin
		{
			get
			{
				return scoreMin;
			}

			set
			{
				scoreMin = value;
			}
		}

		public double ProgressMeasure
		{
			get
			{
				return progressMeasure;
			}

			set
			{
				progressMeasure = value;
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

		public int ObjectiveIndex
		{
			get
			{
				return objectiveIndex;
			}

			set
			{
				objectiveIndex = value;
			}
		}
	}

}
