/*
 * Holds one objective map: a target objective ID plus fourteen read/write flags, four taken from
 * IMS mapInfo attributes and ten from ADL extension attributes, along with three ID fields that
 * the parsing code here never sets. The XML constructor checks attribute names, applies
 * prefix-based read defaults, requires targetObjectiveID and reads the IMS flags, then hands the
 * same element to AddAdlExtensionMapInfo. SequencingObjective calls AddAdlExtensionMapInfo again
 * with each mapInfo element that shares the target. Bad boolean values become parser warnings and
 * keep the previous flag; a missing or mismatched target ID throws ManifestFormatException. Clone,
 * ToJavaScriptObject and ToXmlElement copy or write out the ID and flags.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util.Collections;


namespace TorsaNor.ScormContentPlayer.Logic {
    [Serializable]
    public class SequencingObjectiveMap : ScormContentPlayerObject {
        /// <summary>
        /// Empty until the constructor reads targetObjectiveID; AddAdlExtensionMapInfo compares
        /// every later element against it.
        /// </summary>
        private string targetObjectiveId = "";

        #region IMS Attributes
        /// <summary>
        /// All IMS flags start false; an imsss-prefixed element turns the two read flags on before
        /// any explicit attributes are applied.
        /// </summary>
        private bool readSatisfiedStatus = false;
        private bool readNormalizedMeasure = false;
        private bool writeSatisfiedStatus = false;
        private bool writeNormalizedMeasure = false;
        #endregion

        #region ADL Attributes
        /// <summary>
        /// The ADL read flags start false, and all five become true for an adlseq-prefixed element
        /// unless that element's own attributes set them otherwise.
        /// </summary>
        private bool readRawScore = false;
        private bool readMinScore = false;
        private bool readMaxScore = false;
        private bool readCompletionStatus = false;
        private bool readProgressMeasure = false;

        /// <summary>
        /// The ADL write flags change only through an explicit attribute or a setter; no prefix
        /// default touches them.
        /// </summary>
        private bool writeRawScore = false;
        private bool writeMinScore = false;
        private bool writeMaxScore = false;
        private bool writeCompletionStatus = false;
        private bool writeProgressMeasure = false;
        #endregion

        #region db primary keys
        /// <summary>
        /// Not read from XML and not copied by Clone; only their properties set them.
        /// </summary>
        private string scormObjectId;
        private int sequencingObjectiveId;
        private int sequencingObjectiveMapId;
        #endregion

        public SequencingObjectiveMap() {
        }

        /// <summary>
        /// Throws ManifestFormatException when targetObjectiveID is absent, so callers must catch
        /// it; by then the unrecognized-attribute warning has already been added.
        /// </summary>
        public SequencingObjectiveMap(XmlElement elMapInfo) {

            AddParserWarningForAnyUnrecognizedAttributes(elMapInfo);
            
            //in IMS SS 1.0, begin map to IMS SS attributes
            if (elMapInfo.Name.ToLowerInvariant().StartsWith("imsss"))
            {
                // Name is the qualified name, so the test sees a prefix such as "imsss:mapInfo",
                // compared case-insensitively. An explicit attribute below overrides these
                // defaults, so readSatisfiedStatus="false" on such an element still ends up false.
                readSatisfiedStatus = true;
                readNormalizedMeasure = true;        
            }
            // The ID is stored before any flags are read so that AddAdlExtensionMapInfo, called
            // last, can compare against it.
            if (elMapInfo.HasAttribute("targetObjectiveID"))
            {
                TargetObjectiveId = XmlFunctions.GetIdentifierStringAttribute(elMapInfo, "targetObjectiveID");
            }
            else
            {
                // SequencingObjective catches this, adds a warning and leaves the map out of its
                // Maps array.
                throw new ManifestFormatException("Objective Map is missing the required targetObjectiveId attribute.");
            }
            
            // Each IMS flag is set only when its attribute is present. A value GetBooleanAttribute
            // rejects adds a warning naming the attribute and leaves the flag at its default or
            // prefix value.
            if (elMapInfo.HasAttribute("readSatisfiedStatus"))
            {
                try
                {
                    ReadSatisfiedStatus = XmlFunctions.GetBooleanAttribute(elMapInfo, "readSatisfiedStatus");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Read Satisfied Status Attribute", ex.Message));
                }
            }
            
            // For an imsss-prefixed element, this attribute is the only way to turn the read
            // default back off.
            if (elMapInfo.HasAttribute("readNormalizedMeasure"))
            {
                try
                {
                    ReadNormalizedMeasure = XmlFunctions.GetBooleanAttribute(elMapInfo, "readNormalizedMeasure");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Read Normalized Measure Attribute", ex.Message));
                }
            }
            // Write flags have no prefix default, so they stay false unless the attribute is
            // present and parses.
            if (elMapInfo.HasAttribute("writeSatisfiedStatus"))
            {
                try
                {
                    WriteSatisfiedStatus = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeSatisfiedStatus");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Write Satisifed Status Measure", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("writeNormalizedMeasure"))
            {
                try
                {
                    WriteNormalizedMeasure = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeNormalizedMeasure");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Write Normalized Measure Attribute", ex.Message));
                }
            }
            //end IMS SS 1.0 mappings

            //begin adlseq mappings
            AddAdlExtensionMapInfo(elMapInfo);
        }

        /// <summary>
        /// Adds one warning listing every attribute whose qualified name is not among the five IMS
        /// names, joined by commas and ending with a period; with attributes a and b the text ends
        /// "a,b.". Names are compared case-sensitively. Namespace declarations and the ADL read and
        /// write attribute names are not in the set, so they are listed too.
        /// </summary>
        private void AddParserWarningForAnyUnrecognizedAttributes(XmlElement elMapInfo) {
            HashSet<string> recognizedAttributes = new HashSet<string>();
            recognizedAttributes.Add("targetObjectiveID");
            recognizedAttributes.Add("readSatisfiedStatus");
            recognizedAttributes.Add("readNormalizedMeasure");
            recognizedAttributes.Add("writeSatisfiedStatus");
            recognizedAttributes.Add("writeNormalizedMeasure");


            var unrecognizedAttributes = new List<string>();
            foreach (XmlAttribute attribute in elMapInfo.Attributes)
            {
                if (!recognizedAttributes.Contains(attribute.Name))
                {
                    unrecognizedAttributes.Add(attribute.Name);
                }
            }
            if (unrecognizedAttributes.Count > 0)
            {
                string[] unrecognizedAttributesStringArray =
                    CollectionUtils.ToArray<string>(unrecognizedAttributes, typeof(string));
                AddParserWarning(ImportHelper.GetError(ErrorCodes.MapInfoElementsNotRecognizedAttribute) + string.Join(",", unrecognizedAttributesStringArray) + ".");
            }
        }

        /// <summary>
        /// Merges one element's ADL settings into this map. The map constructor calls it last, and
        /// SequencingObjective calls it again for each mapInfo element whose target matches. It
        /// throws when the element lacks targetObjectiveID or names a different target. Only
        /// attributes present on the element change flags, so applying the same element twice gives
        /// the same flags.
        /// </summary>
        public void AddAdlExtensionMapInfo(XmlElement elMapInfo)
        {
            // The prefix defaults are set before the target check, so they stay true even if that
            // check throws.
            if (elMapInfo.Name.ToLowerInvariant().StartsWith("adlseq"))
            {
                readRawScore = true;
                readMinScore = true;
                readMaxScore = true;
                readCompletionStatus = true;
                readProgressMeasure = true;
            }

            // When called from the constructor this is the same attribute just stored, so the IDs
            // match. A mismatch arises only when a caller passes an element for another target.
            if (elMapInfo.HasAttribute("targetObjectiveID"))
            {
                string thisTargetObjectiveID =
                    XmlFunctions.GetIdentifierStringAttribute(elMapInfo, "targetObjectiveID");
                if (thisTargetObjectiveID != targetObjectiveId)
                {
                    // SequencingObjective catches this in its merge pass and reports it as an
                    // objective map warning.
                    throw new ManifestFormatException(
                        "The mapInfo targetObjectiveId does not match this object's targetObjectiveId");
                }
            }
            else
            {
                throw new ManifestFormatException(
                    "adlseq Objective Map is missing the required targetObjectiveId attribute.");
            }


            // Each explicit attribute overrides the prefix default. For example, adlseq:mapInfo
            // with readRawScore="false" ends with readRawScore false and the other four reads
            // true.
            if (elMapInfo.HasAttribute("readRawScore"))
            {
                try
                {
                    ReadRawScore = XmlFunctions.GetBooleanAttribute(elMapInfo, "readRawScore");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Read Raw Score Attribute", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("readMinScore"))
            {
                try
                {
                    ReadMinScore = XmlFunctions.GetBooleanAttribute(elMapInfo, "readMinScore");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Read Min Score Attribute", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("readMaxScore"))
            {
                try
                {
                    ReadMaxScore = XmlFunctions.GetBooleanAttribute(elMapInfo, "readMaxScore");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Read Max Score Attribute", ex.Message));
                }
            }
            // Completion status and progress measure follow the same rule as the score flags: the
            // adlseq prefix sets the default and the attribute overrides it.
            if (elMapInfo.HasAttribute("readCompletionStatus"))
            {
                try
                {
                    ReadCompletionStatus = XmlFunctions.GetBooleanAttribute(elMapInfo, "readCompletionStatus");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Read Completion Status Attribute", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("readProgressMeasure"))
            {
                try
                {
                    ReadProgressMeasure = XmlFunctions.GetBooleanAttribute(elMapInfo, "readProgressMeasure");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Read Progress Measure Attribute", ex.Message));
                }
            }

            // Write flags have no prefix default, so they become true only from an attribute. A
            // later call without the attribute keeps the value set by an earlier one.
            if (elMapInfo.HasAttribute("writeRawScore"))
            {
                try
                {
                    WriteRawScore = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeRawScore");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Write Raw Score Attribute", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("writeMinScore"))
            {
                try
                {
                    WriteMinScore = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeMinScore");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Write Min Score Attribute", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("writeMaxScore"))
            {
                try
                {
                    WriteMaxScore = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeMaxScore");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Write Max Score Attribute", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("writeCompletionStatus"))
            {
                try
                {
                    WriteCompletionStatus = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeCompletionStatus");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Write Completion Status Attribute", ex.Message));
                }
            }
            if (elMapInfo.HasAttribute("writeProgressMeasure"))
            {
                try
                {
                    WriteProgressMeasure = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeProgressMeasure");
                }
                catch (ScormContentPlayerApplicationException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Write Progress Measure Attribute", ex.Message));
                }
            }
        }

        /// <summary>
        /// The three ID fields are left at their defaults in the clone.
        /// </summary>
        public SequencingObjectiveMap Clone() {
            SequencingObjectiveMap clone = new SequencingObjectiveMap();
            CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }

        /// <summary>
        /// Copies the target ID and all fourteen flags through their properties.
        /// </summary>
        private static void CopyPropertiesFromOneObjectToAnother(SequencingObjectiveMap to, SequencingObjectiveMap from) {
            to.TargetObjectiveId = from.TargetObjectiveId;
            to.ReadSatisfiedStatus = from.ReadSatisfiedStatus;
            to.ReadNormalizedMeasure = from.ReadNormalizedMeasure;
            to.WriteSatisfiedStatus = from.WriteSatisfiedStatus;
            to.WriteNormalizedMeasure = from.WriteNormalizedMeasure;
            to.ReadRawScore = from.ReadRawScore;
            to.ReadMinScore = from.ReadMinScore;
            to.ReadMaxScore = from.ReadMaxScore;
            to.ReadCompletionStatus = from.ReadCompletionStatus;
            to.ReadProgressMeasure = from.ReadProgressMeasure;
            to.WriteRawScore = from.WriteRawScore;
            to.WriteMinScore = from.WriteMinScore;
            to.WriteMaxScore = from.WriteMaxScore;
            to.WriteCompletionStatus = from.WriteCompletionStatus;
            to.WriteProgressMeasure = from.WriteProgressMeasure;
        }

        /// <summary>
        /// Arguments are positional: target ID, the two IMS reads, the five ADL reads, the two IMS
        /// writes, then the five ADL writes. This differs from the field order, and reordering
        /// changes which value each argument receives. The last value has no trailing comma.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix) {
            StringBuilder sb = new StringBuilder();
            sb.Append("new SequencingObjectiveMap (\r\n");
            // Inner values are indented one tab deeper, and the closing parenthesis uses that
            // deeper prefix too.
            tabPrefix += "\t";
            sb.Append(tabPrefix + JavaScript.Write(targetObjectiveId) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(readSatisfiedStatus) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(readNormalizedMeasure) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(readRawScore) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(readMinScore) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(readMaxScore) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(readCompletionStatus) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(readProgressMeasure) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(writeSatisfiedStatus) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(writeNormalizedMeasure) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(writeRawScore) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(writeMinScore) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(writeMaxScore) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(writeCompletionStatus) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(writeProgressMeasure) + "\r\n");
            sb.Append(tabPrefix + ")");
            return sb.ToString();
        }

        public XmlElement ToXmlElement(XmlDocument doc) {
            // Writes every flag as an attribute, ADL ones included, on a single mapInfo element in
            // the "imsss" namespace URI. bool.ToString gives "True" or "False", and false flags
            // are written as well.
            XmlElement elMapInfo = doc.CreateElement("mapInfo", "imsss");
            elMapInfo.SetAttribute("targetObjectiveID", TargetObjectiveId);
            elMapInfo.SetAttribute("readSatisfiedStatus", ReadSatisfiedStatus.ToString());
            elMapInfo.SetAttribute("readNormalizedMeasure", ReadNormalizedMeasure.ToString());
            elMapInfo.SetAttribute("readRawScore", ReadRawScore.ToString());
            elMapInfo.SetAttribute("readMinScore", ReadMinScore.ToString());
            elMapInfo.SetAttribute("readMaxScore", ReadMaxScore.ToString());
            elMapInfo.SetAttribute("readCompletionStatus", ReadCompletionStatus.ToString());
            elMapInfo.SetAttribute("readProgressMeasure", ReadProgressMeasure.ToString());
            elMapInfo.SetAttribute("writeSatisfiedStatus", WriteSatisfiedStatus.ToString());
            elMapInfo.SetAttribute("writeNormalizedMeasure", WriteNormalizedMeasure.ToString());
            elMapInfo.SetAttribute("writeRawScore", WriteRawScore.ToString());
            elMapInfo.SetAttribute("writeMinScore", WriteMinScore.ToString());
            elMapInfo.SetAttribute("writeMaxScore", WriteMaxScore.ToString());
            elMapInfo.SetAttribute("writeCompletionStatus", WriteCompletionStatus.ToString());
            elMapInfo.SetAttribute("writeProgressMeasure", WriteProgressMeasure.ToString());
            return elMapInfo;
        }

        public string TargetObjectiveId {
            get { return targetObjectiveId; }
            set { targetObjectiveId = value; }
        }

        public bool ReadSatisfiedStatus {
            get { return readSatisfiedStatus; }
            set { readSatisfiedStatus = value; }
        }

        public bool ReadNormalizedMeasure {
            get { return readNormalizedMeasure; }
            set { readNormalizedMeasure = value; }
        }

        public bool WriteSatisfiedStatus {
            get { return writeSatisfiedStatus; }
            set { writeSatisfiedStatus = value; }
        }

        public bool WriteNormalizedMeasure {
            get { return writeNormalizedMeasure; }
            set { writeNormalizedMeasure = value; }
        }

        public bool ReadRawScore {
            get { return readRawScore; }
            set { readRawScore = value; }
        }

        public bool ReadMinScore {
            get { return readMinScore; }
            set { readMinScore = value; }
        }

        public bool ReadMaxScore {
            get { return readMaxScore; }
            set { readMaxScore = value; }
        }

        public bool ReadCompletionStatus {
            get { return readCompletionStatus; }
            set { readCompletionStatus = value; }
        }

        public bool ReadProgressMeasure {
            get { return readProgressMeasure; }
            set { readProgressMeasure = value; }
        }

        public bool WriteRawScore {
            get { return writeRawScore; }
            set { writeRawScore = value; }
        }

        public bool WriteMinScore {
            get { return writeMinScore; }
            set { writeMinScore = value; }
        }

        public bool WriteMaxScore {
            get { return writeMaxScore; }
            set { writeMaxScore = value; }
        }

        public bool WriteCompletionStatus {
            get { return writeCompletionStatus; }
            set { writeCompletionStatus = value; }
        }
        
        public bool WriteProgressMeasure {
            get { return writeProgressMeasure; }
            set { writeProgressMeasure = value; }
        }

        public string ScormObjectId {
            get { return scormObjectId; }
            set { scormObjectId = value; }
        }

        public int SequencingObjectiveId {
            get { return sequencingObjectiveId; }
            set { sequencingObjectiveId = value; }
        }

        public int SequencingObjectiveMapId {
            get { return sequencingObjectiveMapId; }
            set { sequencingObjectiveMapId = value; }
        }

        /// <summary>
        /// True when any of the four IMS flags is set, whether by attribute, prefix default or
        /// setter.
        /// </summary>
        public bool HasIMSMappings {
            get { return readSatisfiedStatus || readNormalizedMeasure || writeSatisfiedStatus || writeNormalizedMeasure; }
        }

        /// <summary>
        /// True when any of the ten ADL read or write flags is set; an adlseq-prefixed element
        /// alone makes it true through the read defaults.
        /// </summary>
        public bool HasADLMappings {
            get { return readRawScore || writeRawScore || readMinScore || writeMinScore || readMaxScore || writeMaxScore || readCompletionStatus || writeCompletionStatus || readProgressMeasure || writeProgressMeasure; }
        }

    }
}
