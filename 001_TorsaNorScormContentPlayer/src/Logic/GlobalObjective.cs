/*
 * Represents one global objective of a SCORM registration, with its progress, satisfaction, score,
 * completion and progress-measure state. Instances are built from stored XML, from an API
 * ObjectiveSchema or from an identifier and index. ToXmlElement stores them, Update refreshes the
 * state from XML, and ToJavaScriptObject emits the state as a client-side constructor call. The
 * three scores and ProgressMeasure use double.MinValue to mean not set, and ToXmlElement leaves
 * those attributes out while they hold it.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
	using System;
    using System.Globalization;
    using TorsaNor.Engine.api.model;

	[Serializable]
	public class GlobalObjective : ScormContentPlayerObject
	{
		public GlobalObjective() { }
		/// <summary>
		/// Sets only the identity; every flag starts false, NormalizedMeasure starts at 0 and the
		/// optional numbers start as not set.
		/// </summary>
		public GlobalObjective(string identifier, int index) 
		{
			this.Identifier = identifier;
			this.Index = index;
		}
		public GlobalObjective(System.Xml.XmlElement elObjective) 
		{
			// A null element yields the same defaults as the parameterless constructor. Each
			// attribute is optional and a missing one keeps its field default, so omitted score
			// attributes stay at double.MinValue.
			if (elObjective != null) 
			{
				if (elObjective.HasAttribute("RegistrationId")) 
				{
					this.ScormRegistrationId = elObjective.GetAttribute("RegistrationId");
				}
				if (elObjective.HasAttribute("Identifier")) 
				{
					this.Identifier = elObjective.GetAttribute("Identifier");
				}
				if (elObjective.HasAttribute("RegistrationObjectiveId")) 
				{
					// Throws if the attribute is not a valid int.
					this.Index = int.Parse(elObjective.GetAttribute("RegistrationObjectiveId"));
				}
				if (elObjective.HasAttribute("ProgressStatus")) 
				{
					this.ProgressStatus = CommonFunctions.ConvertStringToBoolean(elObjective.GetAttribute("ProgressStatus"));
				}
				if (elObjective.HasAttribute("SatisfiedStatus")) 
				{
					this.SatisfiedStatus = CommonFunctions.ConvertStringToBoolean(elObjective.GetAttribute("SatisfiedStatus"));
				}
				if (elObjective.HasAttribute("MeasureStatus")) 
				{
					this.MeasureStatus = CommonFunctions.ConvertStringToBoolean(elObjective.GetAttribute("MeasureStatus"));
				}
				if (elObjective.HasAttribute("NormalizedMeasure")) 
				{
					// A new NumberFormatInfo is culture-independent, so '.' is the decimal point
					// whatever the server culture; NumberStyles.Any also lets signs, exponents,
					// currency symbols and ',' group separators through.
					this.NormalizedMeasure = double.Parse(elObjective.GetAttribute("NormalizedMeasure"), NumberStyles.Any, new NumberFormatInfo());
				}
				if (elObjective.HasAttribute("ScoreRaw")) {
                    ScoreRaw = double.Parse(elObjective.GetAttribute("ScoreRaw"), NumberStyles.Any, new NumberFormatInfo());
                }
				if (elObjective.HasAttribute("ScoreMin")) {
                    ScoreMin = double.Parse(elObjective.GetAttribute("ScoreMin"), NumberStyles.Any, new NumberFormatInfo());
				}
                if (elObjective.HasAttribute("ScoreMax")) {
                    ScoreMax = double.Parse(elObjective.GetAttribute("ScoreMax"), NumberStyles.Any, new NumberFormatInfo());
				}
				if (elObjective.HasAttribute("CompletionStatus")) 
				{
					this.CompletionStatus = CommonFunctions.ConvertStringToBoolean(elObjective.GetAttribute("CompletionStatus"));
				}
				if (elObjective.HasAttribute("CompletionStatusValue")) 
				{
					this.CompletionStatusValue = CommonFunctions.ConvertStringToBoolean(elObjective.GetAttribute("CompletionStatusValue"));
				}
				if (elObjective.HasAttribute("ProgressMeasureStatus")) 
				{
					this.ProgressMeasureStatus = CommonFunctions.ConvertStringToBoolean(elObjective.GetAttribute("ProgressMeasureStatus"));
				}
				if (elObjective.HasAttribute("ProgressMeasure")) 
				{
					this.ProgressMeasure = double.Parse(elObjective.GetAttribute("ProgressMeasure"), NumberStyles.Any, new NumberFormatInfo());
				}
			}
		}

	    /// <summary>
	    /// Maps an API objective into this form. Each status flag records whether a value is known,
	    /// and the paired value flag records whether it is the positive one.
	    /// </summary>
	    public GlobalObjective(ObjectiveSchema obj, string scormRegistrationId, int index)
	    {
	        ScormRegistrationId = scormRegistrationId;
	        Index = index;
	        Identifier = obj.Id;
	        // ObjectiveSuccess is compared by its text, ignoring case: "unknown" gives false for
	        // both ProgressStatus and SatisfiedStatus, "passed" gives true for both, and any other
	        // text gives true and false.
	        ProgressStatus = !obj.ObjectiveSuccess.ToString().Equals("unknown", StringComparison.OrdinalIgnoreCase);
            SatisfiedStatus = obj.ObjectiveSuccess.ToString().Equals("passed", StringComparison.OrdinalIgnoreCase);
            MeasureStatus = obj.Score != null;
	        // With no score object, NormalizedMeasure is 0 and MeasureStatus false, and Scaled is
	        // never read.
	        NormalizedMeasure = obj.Score == null ? 0 : obj.Score.Scaled/100;
	        // double.MinValue is passed as the second argument; it is the same not-set marker used
	        // by the field defaults and ToXmlElement.
	        ScoreRaw = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreRaw, double.MinValue);
	        ScoreMin = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreMin, double.MinValue);
	        ScoreMax = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreMax, double.MinValue);
	        // Completion follows the same pattern: "unknown" clears both flags, "completed" sets
	        // both, and any other text sets only CompletionStatus.
	        CompletionStatus = !obj.ObjectiveCompletion.ToString().Equals("unknown", StringComparison.OrdinalIgnoreCase);
            CompletionStatusValue = obj.ObjectiveCompletion.ToString().Equals("completed", StringComparison.OrdinalIgnoreCase);
            ProgressMeasure = NullableDouble.GetDoubleFromObjectOrNull(obj.ProgressMeasure, double.MinValue);
            // Derived from the raw API value, so it is true whenever that value is non-null.
            ProgressMeasureStatus = (obj.ProgressMeasure != null);
	    }

        /// <summary>
        /// Emits a constructor call with thirteen positional arguments, one per line and indented
        /// one tab deeper than tabPrefix. The order is index, identifier, the three status flags,
        /// normalized measure, raw, min and max score, the two completion flags, then
        /// progress-measure status and value; any reader of this output depends on that order.
        /// ScormRegistrationId is not emitted, and only the last argument has no trailing comma.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix)
        {
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            buf.Append("new GlobalObjective (\r\n");
			tabPrefix += "\t";
			buf.Append(tabPrefix + JavaScript.Write(this.Index) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.Identifier) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.ProgressStatus) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.SatisfiedStatus) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.MeasureStatus) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(NormalizedMeasure) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.ScoreRaw) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.ScoreMin) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.ScoreMax) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.CompletionStatus) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.CompletionStatusValue) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.ProgressMeasureStatus) + ", \r\n");
			buf.Append(tabPrefix + JavaScript.Write(this.ProgressMeasure) + "\r\n");
            // The closing parenthesis uses the already deepened prefix, so it lines up with the
            // arguments.
            buf.Append(tabPrefix + ")");
            return buf.ToString();
        }

		/// <summary>
		/// Flags are written as "1" or "0", and the four optional numbers are skipped while they
		/// hold double.MinValue, so the XML constructor reads them back as not set.
		/// </summary>
		public System.Xml.XmlElement ToXmlElement(System.Xml.XmlDocument doc) 
		{
			System.Xml.XmlElement elGlobObjective = doc.CreateElement("GlobalObjective");
			elGlobObjective.SetAttribute("RegistrationId", this.ScormRegistrationId);
			elGlobObjective.SetAttribute("Identifier", this.Identifier);
			elGlobObjective.SetAttribute("RegistrationObjectiveId", this.Index.ToString());
			elGlobObjective.SetAttribute("ProgressStatus", this.ProgressStatus ? "1" : "0");
			elGlobObjective.SetAttribute("SatisfiedStatus", this.SatisfiedStatus ? "1" : "0");
			elGlobObjective.SetAttribute("MeasureStatus", this.MeasureStatus ? "1" : "0");
			// Numeric values are written with the invariant culture, matching the XML constructor,
			// which parses with "." as the decimal point.
			elGlobObjective.SetAttribute("NormalizedMeasure", this.NormalizedMeasure.ToString(CultureInfo.InvariantCulture));
			if (this.ScoreRaw != double.MinValue) 
			{
				elGlobObjective.SetAttribute("ScoreRaw", this.ScoreRaw.ToString(CultureInfo.InvariantCulture));
			}
			if (this.ScoreMin != double.MinValue) 
			{
				elGlobObjective.SetAttribute("ScoreMin", this.ScoreMin.ToString(CultureInfo.InvariantCulture));
			}
			if (this.ScoreMax != double.MinValue) 
			{
				elGlobObjective.SetAttribute("ScoreMax", this.ScoreMax.ToString(CultureInfo.InvariantCulture));
			}
			elGlobObjective.SetAttribute("CompletionStatus", this.CompletionStatus ? "1" : "0");
			elGlobObjective.SetAttribute("CompletionStatusValue", this.CompletionStatusValue ? "1" : "0");
			elGlobObjective.SetAttribute("ProgressMeasureStatus", this.ProgressMeasureStatus ? "1" : "0");
			if (this.ProgressMeasure != double.MinValue) 
			{
				elGlobObjective.SetAttribute("ProgressMeasure", this.ProgressMeasure.ToString(CultureInfo.InvariantCulture));
			}
			return elGlobObjective;
		}

		/// <summary>
		/// Refreshes only the state fields; Identifier, Index and ScormRegistrationId keep their
		/// values, so the element is expected to describe the same objective.
		/// </summary>
		public void Update(System.Xml.XmlElement xmlGlobObj) 
		{
			this.ProgressStatus = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlGlobObj, "ProgressStatus"));
			this.SatisfiedStatus = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlGlobObj, "SatisfiedStatus"));
			this.MeasureStatus = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlGlobObj, "MeasureStatus"));
			// Doubles here are read through XmlFunctions.GetDoubleAttribute rather than the
			// double.Parse calls the XML constructor uses.
			this.NormalizedMeasure = XmlFunctions.GetDoubleAttribute(xmlGlobObj, "NormalizedMeasure");
			this.ScoreRaw = XmlFunctions.GetDoubleAttribute(xmlGlobObj, "ScoreRaw");
			this.ScoreMin = XmlFunctions.GetDoubleAttribute(xmlGlobObj, "ScoreMin");
			this.ScoreMax = XmlFunctions.GetDoubleAttribute(xmlGlobObj, "ScoreMax");
			this.CompletionStatus = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlGlobObj, "CompletionStatus"));
			this.CompletionStatusValue = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlGlobObj, "CompletionStatusValue"));
			// The attribute name read here matches the ProgressMeasureStatus name that
			// ToXmlElement writes.
			this.ProgressMeasureStatus = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlGlobObj, "ProgressMeasureStatus"));
			this.ProgressMeasure = XmlFunctions.GetDoubleAttribute(xmlGlobObj, "ProgressMeasure");
		}

		/// <summary>
		/// Stored as the RegistrationObjectiveId attribute and emitted first in the JavaScript
		/// call.
		/// </summary>
		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		public string Identifier
		{
			get { return identifier; }
			set { identifier  = value; }
		}

		public bool ProgressStatus 
		{
			get { return progressStatus; }
			set { progressStatus = value; }
		}

		public bool SatisfiedStatus 
		{
			get { return satisfiedStatus; }
			set { satisfiedStatus = value; }
		}

		public bool MeasureStatus 
		{
			get { return measureStatus; }
			set { measureStatus = value; }
		}

		public double NormalizedMeasure 
		{
			get { return normalizedMeasure; }
			set { normalizedMeasure = value; }
		}

		public double ScoreRaw
		{
			get { return scoreRaw; }
			set { scoreRaw = value; }
		}

		public double ScoreMax
		{
			get { return scoreMax; }
			set { scoreMax = value; }
		}

		public double ScoreMin
		{
			get { return scoreMin; }
			set { scoreMin = value; }
		}

		public string ScormRegistrationId 
		{
			get { return scormRegistrationId;}
			set { scormRegistrationId = value;}
		}

		public bool CompletionStatus 
		{
			get {return completionStatus; }
			set { completionStatus = value;}
		}

		public bool CompletionStatusValue 
		{
			get {return completionStatusValue; }
			set { completionStatusValue = value;}
		}

		public bool ProgressMeasureStatus 
		{
			get {return progressMeasureStatus; }
			set { progressMeasureStatus = value;}
		}

		public double ProgressMeasure 
		{
			get { return progressMeasure;}
			set { progressMeasure = value;}
            }

	    private string scormRegistrationId;
		private int index;
		/// <summary>
		/// Defaults to empty rather than null for objectives built without an identifier.
		/// </summary>
		private string identifier = "";
		private bool progressStatus;
		private bool satisfiedStatus;
		private bool measureStatus;
		private double normalizedMeasure;
		/// <summary>
		/// double.MinValue marks these three scores and ProgressMeasure as not set.
		/// NormalizedMeasure has no such marker and defaults to 0, and MeasureStatus tells whether
		/// that value counts.
		/// </summary>
		private double scoreRaw = double.MinValue;
		private double scoreMax = double.MinValue;
		private double scoreMin = double.MinValue;
		private bool completionStatus;
		private bool completionStatusValue;
		private bool progressMeasureStatus;
		private double progressMeasure = double.MinValue;
	}
}
