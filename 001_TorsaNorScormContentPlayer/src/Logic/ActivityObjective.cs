/*
 * Holds the tracked state of one objective of a sequencing activity and moves that state between
 * several forms: progress and satisfaction flags, a normalized measure, their previous values, a
 * first success time and first measure, raw/min/max scores, completion flags and a progress
 * measure. An instance can be built empty, copied from another, seeded from a SequencingObjective,
 * or read from an XmlElement carrying the attributes that ToXmlElement writes. ToJavaScriptObject
 * emits the same state as a constructor call whose arguments come in a fixed order. The two Update
 * overloads overwrite the state in place, from an XML element or from an engine API
 * ObjectiveSchema. Scores and the progress measure use double.MinValue to mean "no value", and
 * ToXmlElement leaves those attributes out.
 */
namespace TorsaNor.ScormContentPlayer.Logic
{
    using System;
    using System.Text;
    using System.Xml;

    [Serializable]
    public class ActivityObjective : ScormContentPlayerObject
    {
        /// <summary>
        /// Starts as an empty string, so Identifier stays non-null unless a caller assigns null;
        /// the SequencingObjective constructor keeps this default when the given ID is null or
        /// empty.
        /// </summary>
        private string identifier = "";
        private string scormActivityId;
        /// <summary>
        /// Filled from the "ActivityObjectiveId" attribute by the XML constructor; ToXmlElement
        /// writes the index it is given into that attribute, not this field.
        /// </summary>
        private int scormActivityObjectiveId;
        /// <summary>
        /// Update(ObjectiveSchema) sets this true whenever the success state is anything but
        /// "unknown"; satisfiedStatus is only true for "passed", so the pair tells unknown, passed
        /// and other states apart.
        /// </summary>
        private bool progressStatus;
        private bool satisfiedStatus;
        /// <summary>
        /// Tells whether normalizedMeasure holds a real score; Update(ObjectiveSchema) sets it
        /// false and the measure to 0 when the schema has no score.
        /// </summary>
        private bool measureStatus;
        private double normalizedMeasure;
        private bool primary;
        /// <summary>
        /// The four prev* fields follow the same flag/value pairing as the current ones, filled
        /// from the schema's previous success state and previous scaled score.
        /// </summary>
        private bool prevProgressStatus;
        private bool prevSatisfiedStatus;
        private bool prevMeasureStatus;
        private double prevNormalizedMeasure;
        /// <summary>
        /// Starts at NullConstants.NullDateTime, but the XML constructor sets ScormTime.UNDEFINED
        /// when the attribute is missing, and ToXmlElement only writes the attribute when the value
        /// is not UNDEFINED.
        /// </summary>
        private ScormTime firstSuccessTimestampUtc = new ScormTime(NullConstants.NullDateTime);

        // This retains the normalized measure of the first attempt of this objective.
        private double firstNormalizedMeasure;
        /// <summary>
        /// double.MinValue marks "no score"; ToXmlElement omits the attribute for these three
        /// fields while they hold it, and Update(ObjectiveSchema) restores it for null scores.
        /// </summary>
        private double scoreRaw = double.MinValue;
        private double scoreMax = double.MinValue;
        private double scoreMin = double.MinValue;
        /// <summary>
        /// Tells whether completion is known; completionStatusValue is then true only for
        /// "completed", as set in Update(ObjectiveSchema).
        /// </summary>
        private bool completionStatus;
        private bool completionStatusValue;

        /// <summary>
        /// Flags whether progressMeasure holds a value; progressMeasure itself uses double.MinValue
        /// when unset, like the scores.
        /// </summary>
        private bool progressMeasureStatus;
        private double progressMeasure = double.MinValue;

        /// <summary>
        /// Leaves every field at its initializer, including the double.MinValue sentinels and a
        /// NullDateTime first success time.
        /// </summary>
        public ActivityObjective()
        {
            
        }
        /// <summary>
        /// Creates a new activity objective as a copy of the given one
        /// </summary>
        /// <param name="other"></param>
        public ActivityObjective(ActivityObjective other)
        {
            // Requires a non-null source; every field is copied, including both database-style
            // ids, so the copy can stand in for the original in persistence code.
            this.ScormActivityId = other.ScormActivityId;
            this.ScormActivityObjectiveId = other.ScormActivityObjectiveId;
            this.Identifier = other.Identifier;
            this.ProgressStatus = other.ProgressStatus;
            this.SatisfiedStatus = other.SatisfiedStatus;
            this.MeasureStatus = other.MeasureStatus;
            this.NormalizedMeasure = other.NormalizedMeasure;
            this.Primary = other.Primary;
            this.PrevProgressStatus = other.PrevProgressStatus;
            this.PrevSatisfiedStatus = other.PrevSatisfiedStatus;
            this.PrevMeasureStatus = other.PrevMeasureStatus;
            this.PrevNormalizedMeasure = other.PrevNormalizedMeasure;
            // Builds a new ScormTime from the source's value instead of assigning the source's
            // instance, so later changes to one object's timestamp object do not reach the other.
            this.FirstSuccessTimestampUtc = new ScormTime(other.FirstSuccessTimestampUtc);
            this.FirstNormalizedMeasure = other.FirstNormalizedMeasure;
            this.CompletionStatus = other.CompletionStatus;
            this.CompletionStatusValue = other.CompletionStatusValue;
            this.ScoreRaw = other.ScoreRaw;
            this.ScoreMin = other.ScoreMin;
            this.ScoreMax = other.ScoreMax;
            this.ProgressMeasureStatus = other.ProgressMeasureStatus;
            this.ProgressMeasure = other.ProgressMeasure;
        }

        /// <summary>
        /// Creates a new activity objective, and sets the Identifier from the given ID
        /// </summary>
        /// <param name="sequencingObjective"></param>
        /// <param name="isPrimary"></param>
        public ActivityObjective(SequencingObjective sequencingObjective, bool isPrimary)
        {
            // Primary is set even when sequencingObjective is null, which is how the bool-only
            // constructor creates an objective with just that flag.
            Primary = isPrimary;

            // A null or empty ID is skipped, so Identifier keeps its empty-string default rather
            // than becoming null.
            if (sequencingObjective != null && sequencingObjective.ID != null && sequencingObjective.ID.Length > 0) {
                Identifier = sequencingObjective.ID;
            }
        }

        /// <summary>
        /// Constructor for compatibility in DB retrieval layer 
        /// </summary>
        /// <param name="isPrimary"></param>
        public ActivityObjective(bool isPrimary) : this(null, isPrimary)
        {

        }

        /// <summary>
        /// A null element yields an object with all field defaults; otherwise each attribute is
        /// read only if present, and a missing one leaves the field at its initializer.
        /// </summary>
        public ActivityObjective(XmlElement elActivityObj) {
            if (elActivityObj != null) {
                if (elActivityObj.HasAttribute("Identifier")) {
                    Identifier = elActivityObj.GetAttribute("Identifier");
                }
                if (elActivityObj.HasAttribute("ProgressStatus")) {
                    ProgressStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("ProgressStatus"));
                }
                if (elActivityObj.HasAttribute("SatisfiedStatus")) {
                    SatisfiedStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("SatisfiedStatus"));
                }
                if (elActivityObj.HasAttribute("MeasureStatus")) {
                    MeasureStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("MeasureStatus"));
                }
                // A fresh NumberFormatInfo is culture-independent, so "0.75" parses as 0.75
                // whatever the thread culture, matching the invariant-culture text ToXmlElement
                // writes; malformed text makes Double.Parse throw.
                if (elActivityObj.HasAttribute("NormalizedMeasure")) {
                    NormalizedMeasure = Double.Parse(elActivityObj.GetAttribute("NormalizedMeasure"),
                        System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                if (elActivityObj.HasAttribute("Primary")) {
                    Primary = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("Primary"));
                }
                if (elActivityObj.HasAttribute("PrevProgressStatus")) {
                    PrevProgressStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("PrevProgressStatus"));
                }
                if (elActivityObj.HasAttribute("PrevSatisfiedStatus")) {
                    PrevSatisfiedStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("PrevSatisfiedStatus"));
                }
                if (elActivityObj.HasAttribute("PrevMeasureStatus")) {
                    PrevMeasureStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("PrevMeasureStatus"));
                }
                if (elActivityObj.HasAttribute("PrevNormalizedMeasure")) {
                    PrevNormalizedMeasure = Double.Parse(elActivityObj.GetAttribute("PrevNormalizedMeasure"),
                        System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }

                // A missing attribute becomes ScormTime.UNDEFINED, which ToXmlElement recognizes
                // and omits again, so a round trip keeps the timestamp absent.
                if (elActivityObj.HasAttribute("FirstSuccessTimestampUtc")) {
                    firstSuccessTimestampUtc = new ScormTime(elActivityObj.GetAttribute("FirstSuccessTimestampUtc"));
                } else {
                    firstSuccessTimestampUtc = new ScormTime(ScormTime.UNDEFINED);
                }

                if (elActivityObj.HasAttribute("FirstNormalizedMeasure")) {
                    FirstNormalizedMeasure = Double.Parse(elActivityObj.GetAttribute("FirstNormalizedMeasure"),
                        System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }

                // Missing score attributes leave the double.MinValue sentinel in place, which is
                // the state ToXmlElement produced when it omitted them.
                if (elActivityObj.HasAttribute("ScoreRaw")) {
                    ScoreRaw = Double.Parse(elActivityObj.GetAttribute("ScoreRaw"),
                        System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                if (elActivityObj.HasAttribute("ScoreMin")) {
                    ScoreMin = Double.Parse(elActivityObj.GetAttribute("ScoreMin"),
                        System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                if (elActivityObj.HasAttribute("ScoreMax")) {
                    ScoreMax = Double.Parse(elActivityObj.GetAttribute("ScoreMax"),
                        System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                if (elActivityObj.HasAttribute("CompletionStatus")) {
                   CompletionStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("CompletionStatus"));
                }
                if (elActivityObj.HasAttribute("CompletionStatusValue"))
                {
                    CompletionStatusValue = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("CompletionStatusValue"));
                }
                if (elActivityObj.HasAttribute("ProgressMeasureStatus")) {
                    ProgressMeasureStatus = CommonFunctions.ConvertStringToBoolean(elActivityObj.GetAttribute("ProgressMeasureStatus"));
                }
                if (elActivityObj.HasAttribute("ProgressMeasure")) {
                    ProgressMeasure = Double.Parse(elActivityObj.GetAttribute("ProgressMeasure"),
                        System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
                }
                // Int32.Parse throws on non-integer text; without this attribute the id stays 0.
                if (elActivityObj.HasAttribute("ActivityObjectiveId")) {
                    ScormActivityObjectiveId = Int32.Parse(elActivityObj.GetAttribute("ActivityObjectiveId"));
                }
            }
        }
        
        /// <summary>
        /// Similar to the ToString, but prints out the object suitible for being in a JavaScript array
        /// </summary>
        /// <returns></returns>
        public override String ToJavaScriptObject(string tabPrefix) {

            // The argument order below must match the parameter order of the JavaScript
            // ActivityObjective constructor; ScormActivityId and ScormActivityObjectiveId are not
            // emitted.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("new ActivityObjective (\r\n");
            // Arguments are indented one tab deeper than the caller's prefix; the closing
            // parenthesis reuses that deeper prefix.
            tabPrefix += "\t";
            stringBuilder.Append(tabPrefix + JavaScript.Write(Identifier) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(ProgressStatus) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(SatisfiedStatus) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(MeasureStatus) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(NormalizedMeasure) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(Primary) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(PrevProgressStatus) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(PrevSatisfiedStatus) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(PrevMeasureStatus) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(PrevNormalizedMeasure) + ", \r\n");
            // The fields are passed directly here, while the lines around them go through the
            // properties; both return the same values.
            stringBuilder.Append(tabPrefix + JavaScript.Write(firstSuccessTimestampUtc) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(firstNormalizedMeasure) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(ScoreRaw) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(ScoreMin) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(ScoreMax) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(CompletionStatus) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(CompletionStatusValue) + ", \r\n");
            stringBuilder.Append(tabPrefix + JavaScript.Write(ProgressMeasureStatus) + ", \r\n");
            // The last argument has no trailing comma so the generated call stays valid
            // JavaScript.
            stringBuilder.Append(tabPrefix + JavaScript.Write(ProgressMeasure) + "\r\n");
            stringBuilder.Append(tabPrefix + ")");

            return stringBuilder.ToString();
        }
        
        /// <summary>
        /// Serializes the objective as one "ActivityObjective" element; the caller supplies the
        /// activity id and the position that become ActivityId and ActivityObjectiveId.
        /// </summary>
        public XmlElement ToXmlElement(XmlDocument doc, string activityId, int index) {
            XmlElement elActivityObj = doc.CreateElement("ActivityObjective");

            elActivityObj.SetAttribute("ActivityId", activityId.ToString());
            elActivityObj.SetAttribute("ActivityObjectiveId", index.ToString());

            elActivityObj.SetAttribute("Identifier", Identifier);
            // Booleans are written as "1" or "0", and doubles with the invariant culture, so 0.75
            // is always written as "0.75" and never as "0,75".
            elActivityObj.SetAttribute("ProgressStatus", ProgressStatus ? "1" : "0");
            elActivityObj.SetAttribute("SatisfiedStatus", SatisfiedStatus ? "1" : "0");
            elActivityObj.SetAttribute("MeasureStatus", MeasureStatus ? "1" : "0");
            elActivityObj.SetAttribute("NormalizedMeasure", NormalizedMeasure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            elActivityObj.SetAttribute("Primary", Primary ? "1" : "0");
            elActivityObj.SetAttribute("PrevProgressStatus", PrevProgressStatus ? "1" : "0");
            elActivityObj.SetAttribute("PrevSatisfiedStatus", PrevSatisfiedStatus ? "1" : "0");
            elActivityObj.SetAttribute("PrevMeasureStatus", PrevMeasureStatus ? "1" : "0");
            elActivityObj.SetAttribute("PrevNormalizedMeasure", PrevNormalizedMeasure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Leaving the attribute out when undefined lets the XML constructor restore UNDEFINED
            // on read.
            if (firstSuccessTimestampUtc.Value != ScormTime.UNDEFINED) {
                elActivityObj.SetAttribute("FirstSuccessTimestampUtc", firstSuccessTimestampUtc.ToString());
            }
            elActivityObj.SetAttribute("FirstNormalizedMeasure", firstNormalizedMeasure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Sentinel values are left out instead of writing double.MinValue as text; the reader
            // then keeps its own MinValue default.
            if (ScoreRaw != double.MinValue) {
                elActivityObj.SetAttribute("ScoreRaw", ScoreRaw.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (ScoreMin != double.MinValue) {
                elActivityObj.SetAttribute("ScoreMin", ScoreMin.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            if (ScoreMax != double.MinValue) {
                elActivityObj.SetAttribute("ScoreMax", ScoreMax.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            elActivityObj.SetAttribute("CompletionStatus", CompletionStatus ? "1" : "0");
            elActivityObj.SetAttribute("CompletionStatusValue", CompletionStatusValue ? "1" : "0");
            elActivityObj.SetAttribute("ProgressMeasureStatus", ProgressMeasureStatus ? "1" : "0");
            if (ProgressMeasure != double.MinValue) {
                elActivityObj.SetAttribute("ProgressMeasure", 
                    ProgressMeasure.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            return elActivityObj;
        }

        /// <summary>
        /// Unlike the XML constructor, this assigns every field whether or not the attribute
        /// exists, using whatever XmlFunctions returns for a missing one; Identifier and the two
        /// ids are left unchanged.
        /// </summary>
        public void Update(XmlElement xmlObj) {
            // The first eight flags are read as integers and turned into booleans by
            // Convert.ToBoolean, so any nonzero value gives true; the completion and
            // progress-measure flags further down are read as strings instead.
            ProgressStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlObj, "ProgressStatus"));
            SatisfiedStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlObj, "SatisfiedStatus"));
            MeasureStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlObj, "MeasureStatus"));
            NormalizedMeasure = XmlFunctions.GetDoubleAttribute(xmlObj, "NormalizedMeasure");
            Primary = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlObj, "Primary"));
            PrevProgressStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlObj, "PrevProgressStatus"));
            PrevSatisfiedStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlObj, "PrevSatisfiedStatus"));
            PrevMeasureStatus = Convert.ToBoolean(XmlFunctions.GetIntAttribute(xmlObj, "PrevMeasureStatus"));
            PrevNormalizedMeasure = XmlFunctions.GetDoubleAttribute(xmlObj, "PrevNormalizedMeasure");
            // The timestamp is read as a DateTime and wrapped in a new ScormTime, replacing the
            // previous instance.
            FirstSuccessTimestampUtc = new ScormTime(XmlFunctions.GetDateTimeAttribute(xmlObj, "FirstSuccessTimestampUtc"));
            FirstNormalizedMeasure = XmlFunctions.GetDoubleAttribute(xmlObj, "FirstNormalizedMeasure");
            ScoreRaw = XmlFunctions.GetDoubleAttribute(xmlObj, "ScoreRaw");
            ScoreMin = XmlFunctions.GetDoubleAttribute(xmlObj, "ScoreMin");
            ScoreMax = XmlFunctions.GetDoubleAttribute(xmlObj, "ScoreMax");
            CompletionStatus = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlObj, "CompletionStatus"));
            CompletionStatusValue = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlObj, "CompletionStatusValue"));
            ProgressMeasureStatus = CommonFunctions.ConvertStringToBoolean(XmlFunctions.GetStringAttribute(xmlObj, "ProgressMeasureStatus"));
            ProgressMeasure = XmlFunctions.GetDoubleAttribute(xmlObj, "ProgressMeasure");
        }

        public void Update(TorsaNor.Engine.api.model.ObjectiveSchema obj) {
            // The schema must describe this same objective; a mismatched Id throws before any
            // field changes, so a failed call leaves the object as it was.
            if (Identifier != obj.Id) {
                throw new ArgumentException(string.Format("Tried to update objective '{0}' with objective '{1}'", Identifier,
                    obj.Id), "obj");
            }

            // The success state is compared by its ToString text, ignoring case: "unknown" gives
            // false/false, "passed" gives true/true, and any other state, for example a failed
            // one, gives ProgressStatus true and SatisfiedStatus false.
            ProgressStatus= !string.Equals(obj.ObjectiveSuccess.ToString(), "unknown", StringComparison.OrdinalIgnoreCase);
            SatisfiedStatus = string.Equals(obj.ObjectiveSuccess.ToString(), "passed", StringComparison.OrdinalIgnoreCase);
            MeasureStatus = obj.Score != null;
            // The schema's scaled score is divided by 100, so a Scaled value of 80 becomes a
            // NormalizedMeasure of 0.8; with no score the measure is 0 and MeasureStatus false.
            NormalizedMeasure = obj.Score == null ?0: obj.Score.Scaled / 100.0;
            Primary = obj.Primary;
            PrevProgressStatus = !string.Equals(obj.PreviousObjectiveSuccess.ToString(), "unknown", StringComparison.OrdinalIgnoreCase);
            PrevSatisfiedStatus = string.Equals(obj.PreviousObjectiveSuccess.ToString(), "passed", StringComparison.OrdinalIgnoreCase);
            // The previous and first scaled scores are taken as given, not divided by 100, and
            // fall back to 0 when null.
            PrevMeasureStatus = obj.PreviousScoreScaled != null;
            PrevNormalizedMeasure = NullableDouble.GetDoubleFromObjectOrNull(obj.PreviousScoreScaled, 0);
            FirstSuccessTimestampUtc = new ScormTime(obj.FirstSuccessTimeStamp);
            FirstNormalizedMeasure = NullableDouble.GetDoubleFromObjectOrNull(obj.FirstScoreScaled, 0);
            // Null scores fall back to double.MinValue, the same "no score" sentinel the field
            // initializers use, so ToXmlElement omits them.
            ScoreRaw = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreRaw, Double.MinValue);
            ScoreMin = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreMin, double.MinValue);
            ScoreMax = NullableDouble.GetDoubleFromObjectOrNull(obj.ScoreMax, double.MinValue);
            // Completion follows the same three-way split as success: "unknown" gives false/false,
            // "completed" gives true/true, and any other state gives true/false.
            CompletionStatus = !string.Equals(obj.ObjectiveCompletion.ToString(), "unknown", StringComparison.OrdinalIgnoreCase);  
            CompletionStatusValue = string.Equals(obj.ObjectiveCompletion.ToString(), "completed", StringComparison.OrdinalIgnoreCase);
            ProgressMeasure = NullableDouble.GetDoubleFromObjectOrNull(obj.ProgressMeasure, double.MinValue);
            // The flag is derived from the same null check that made ProgressMeasure fall back to
            // double.MinValue above.
            ProgressMeasureStatus = obj.ProgressMeasure != null;
        }

        public string Identifier {
            get { return identifier; }
            set { identifier = value; }
        }
        public bool ProgressStatus {
            get { return progressStatus; }
            set { progressStatus = value; }
        }
        public bool SatisfiedStatus {
            get { return satisfiedStatus; }
            set { satisfiedStatus = value; }
        }
        public bool MeasureStatus {
            get { return measureStatus; }
            set { measureStatus = value; }
        }
        public double NormalizedMeasure {
            get { return normalizedMeasure; }
            set { normalizedMeasure = value; }
        }
        public bool Primary {
            get { return primary; }
            set { primary = value; }
        }
        public bool PrevProgressStatus {
            get { return prevProgressStatus; }
            set { prevProgressStatus = value; }
        }
        public bool PrevSatisfiedStatus {
            get { return prevSatisfiedStatus; }
            set { prevSatisfiedStatus = value; }
        }
        public bool PrevMeasureStatus {
            get { return prevMeasureStatus; }
            set { prevMeasureStatus = value; }
        }
        public double PrevNormalizedMeasure {
            get { return prevNormalizedMeasure; }
            set { prevNormalizedMeasure = value; }
        }
        public ScormTime FirstSuccessTimestampUtc {
            get { return firstSuccessTimestampUtc; }
            set { firstSuccessTimestampUtc = value; }
        }
        public double FirstNormalizedMeasure
        {
            get { return firstNormalizedMeasure; }
            set { firstNormalizedMeasure = value; }
        }
        /// <summary>
        /// Set only by the copy constructor within this class; ToXmlElement writes the activityId
        /// argument instead, and the XML constructor never reads ActivityId.
        /// </summary>
        public String ScormActivityId {
            get { return scormActivityId; }
            set { scormActivityId = value; }
        }
        /// <summary>
        /// The XML constructor fills this from "ActivityObjectiveId", but ToXmlElement writes its
        /// index argument there, so the value read back is whatever index the writer used.
        /// </summary>
        public int ScormActivityObjectiveId {
            get { return scormActivityObjectiveId; }
            set { scormActivityObjectiveId = value; }
        }


        /// <summary>
        /// True only when completion is known; read CompletionStatusValue only while this is true.
        /// </summary>
        public bool CompletionStatus {
            get { return completionStatus; }
            set
            {
                completionStatus = value;
            }
        }

        public bool CompletionStatusValue {
            get { return completionStatusValue; }
            set
            {
                completionStatusValue = value;
            }
        }


        /// <summary>
        /// double.MinValue means no raw score; callers comparing scores should check for it before
        /// using the value.
        /// </summary>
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

        public bool ProgressMeasureStatus
        {
            get { return progressMeasureStatus; }
            set { progressMeasureStatus = value; }
        }
        /// <summary>
        /// double.MinValue means unset, alongside ProgressMeasureStatus being false after
        /// Update(ObjectiveSchema).
        /// </summary>
        public double ProgressMeasure
        {
            get { return progressMeasure; }
            set { progressMeasure = value; }
        }
    }
}
