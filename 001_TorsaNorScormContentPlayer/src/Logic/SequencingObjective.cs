/*
 * Builds a sequencing objective from a manifest objective element: its ID, the
 * satisfied-by-measure flag, a minimum normalized measure and an array of SequencingObjectiveMap
 * entries. Bad input is reported as parser warnings instead of failing. The constructor parses the
 * attributes, then the measure, then builds a map for each mapInfo child. It then revisits every
 * mapInfo child to merge its ADL extension settings into the map with the same target ID, and
 * finally calls Rollup on each map again. Clone copies the parsed values with cloned maps, and
 * ToJavaScriptObject and ToXmlElement write the same values back out as script text or XML.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic {
    [Serializable]
    public class SequencingObjective : ScormContentPlayerObject {
        /// <summary>
        /// Empty until an objectiveID attribute is read; the constructor's final check treats
        /// length zero as having no ID.
        /// </summary>
        private string id = "";
        private bool satisfiedByMeasure;
        /// <summary>
        /// Stays 1.0 when the measure element is absent, is not a number, or falls outside the
        /// accepted range.
        /// </summary>
        private double minNormalizedMeasure = 1.0;
        private string scormObjectId;
        private int sequencingObjectiveId;

        /// <summary>
        /// Neither set by the XML constructor nor copied by Clone; only the property changes it.
        /// </summary>
        private bool isPrimary=false;

        /// <summary>
        /// Starts as an empty array so Length and foreach work on objectives with no maps; the
        /// constructor and AddMap replace it with a new array rather than growing it.
        /// </summary>
        public SequencingObjectiveMap[] Maps = new SequencingObjectiveMap[0];

        public SequencingObjective() {
        }

        public SequencingObjective(XmlElement elObjective) {
            // A value the converter rejects becomes a warning and leaves the flag false.
            if (elObjective.HasAttribute("satisfiedByMeasure")) {
                try {
                    SatisfiedByMeasure = CommonFunctions.ConvertStringToBoolean(elObjective.GetAttribute("satisfiedByMeasure"));
                } catch (ScormContentPlayerApplicationException ex) {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "Satisfied By Measure Attribute", ex.Message));
                }
            }
            if (elObjective.HasAttribute("objectiveID")) {
                ID = XmlFunctions.GetIdentifierStringAttribute(elObjective, "objectiveID");
            }

            XmlElement elMinNormalizedMeasure = XmlFunctions.GetImmediateChildByName(elObjective, "minNormalizedMeasure");
            if (elMinNormalizedMeasure != null)
            {
                // A freshly constructed NumberFormatInfo is culture-independent, so the decimal
                // separator is '.' whatever the current culture is.
                if (ParserUtil.IsValidDouble(elMinNormalizedMeasure.InnerText.Trim(), System.Globalization.NumberStyles.Any, new NumberFormatInfo()))
                {
                    double minNormMeasure = double.Parse(elMinNormalizedMeasure.InnerText.Trim(), System.Globalization.NumberStyles.Any, new NumberFormatInfo());
                    // Values in [-1, 1] are kept as they are. Values beyond that but under 100 in
                    // size are read as percentages and divided by 100 with a warning, so 85
                    // becomes 0.85 and -40 becomes -0.4. Exactly 100, -100 or anything larger in
                    // size is rejected with a warning, and the default 1.0 stays.
                    if (minNormMeasure > 1 || minNormMeasure < -1) {
                        if (minNormMeasure < 100 && minNormMeasure > -100)
                        {
                            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MinNormalizedValue100PointRangeError), "Min Normalized Measure", minNormMeasure,
                                minNormMeasure / 100));
                            MinNormalizedMeasure = minNormMeasure / 100;
                        }
                        else
                        {
                            AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MinNormalizedValueInvalidRangeError), "Min Normalized Measure", minNormMeasure));
                        }
                    } else {
                        MinNormalizedMeasure = minNormMeasure;
                    }
                }
                else
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidDoubleError), "Min Normalized Measure",elMinNormalizedMeasure.InnerText));
                }
            }
            else if (XmlFunctions.HasChildNodeByName(elObjective, "minNormalizedMeasure"))
            {
                // Reached when no child element came back even though a child node with that name
                // exists, which is reported as a missing value.
                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MinNormalizedValueMissingValueError)));
            }

            ArrayList mapList = new ArrayList();
            // A mapInfo child whose map constructor throws, such as one without targetObjectiveID,
            // is warned about and left out of Maps. Each map that is built is passed to Rollup at
            // once.
            foreach (XmlElement elMapInfo in XmlFunctions.GetImmediateChildrenByName(elObjective, "mapInfo")) {
                try {
                    SequencingObjectiveMap map = new SequencingObjectiveMap(elMapInfo);
                    mapList.Add(map);
                    Rollup(map);
                } catch (ManifestFormatException ex) {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "objective map", ex.Message));
                }
            }
            Maps = (SequencingObjectiveMap[])mapList.ToArray(typeof(SequencingObjectiveMap));

            // Second pass over the same children. Each child with a targetObjectiveID has its ADL
            // extension attributes merged into the first map already holding that ID, so the
            // matching map must exist from the pass above. A child with no match only adds a
            // warning.
            foreach (XmlElement elMapInfo in XmlFunctions.GetImmediateChildrenByName(elObjective, "mapInfo"))
            {
                try
                {
                    if (elMapInfo.Attributes["targetObjectiveID"] == null)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MapInfoWithoutTargetIdError)));
                        continue;
                    }
                    string targetObjId = elMapInfo.Attributes["targetObjectiveID"].Value;
                    bool foundExistingSequencingObjectMap = false;
                    foreach (SequencingObjectiveMap mapElement in Maps)
                    {
                        if (mapElement.TargetObjectiveId == targetObjId)
                        {
                            foundExistingSequencingObjectMap = true;
                            mapElement.AddAdlExtensionMapInfo(elMapInfo);
                            break; //no need to check further
                        }
                    }
                    if (!foundExistingSequencingObjectMap)
                    {
                        AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.MapInfoNotPreviouslyDefined), targetObjId));
                    }
                }
                catch (ManifestFormatException ex)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError), "objective map (adlseq:mapInfo)", ex.Message));
                }

            }

            // Rollup runs again for every kept map now that the ADL extension settings have been
            // merged.
            foreach (SequencingObjectiveMap map in Maps)
            {
                Rollup(map);
            }

            // Maps on an objective with an empty ID produce a warning, but they are kept.
            if ((ID.Length == 0) && (Maps.Length > 0)) {
                AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.ObjectiveMapWithoutObjectiveIdError)));
            }
        }

        public string ID {
            get { return id; }
            set { id = value; }
        }

        public bool SatisfiedByMeasure {
            get { return satisfiedByMeasure; }
            set { satisfiedByMeasure = value; }
        }

        public double MinNormalizedMeasure {
            get { return minNormalizedMeasure; }
            set { minNormalizedMeasure = value; }
        }

        public string ScormObjectId {
            get { return scormObjectId; }
            set { scormObjectId = value; }
        }

        public int SequencingObjectiveId {
            get { return sequencingObjectiveId; }
            set { sequencingObjectiveId = value; }
        }

        public bool IsPrimary {
            get { return isPrimary; }
            set { isPrimary = value; }
        }

        /// <summary>
        /// ScormObjectId, SequencingObjectiveId and IsPrimary are not copied, so the clone has
        /// their defaults.
        /// </summary>
        public SequencingObjective Clone() {
            SequencingObjective clone = new SequencingObjective();
            CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }

        private static void CopyPropertiesFromOneObjectToAnother(SequencingObjective to, SequencingObjective from) {
            to.ID = from.ID;
            to.SatisfiedByMeasure = from.SatisfiedByMeasure;
            to.MinNormalizedMeasure = from.MinNormalizedMeasure;
            ArrayList mapList = new ArrayList();
            // Each map is cloned, so changes to the clone's maps do not reach this objective's
            // maps.
            foreach (SequencingObjectiveMap map in from.Maps) {
                mapList.Add(map.Clone());
            }
            to.Maps = (SequencingObjectiveMap[])mapList.ToArray(typeof(SequencingObjectiveMap));
        }

        /// <summary>
        /// Arguments are positional: ID, satisfied flag, measure, then the maps as an array.
        /// Reordering these lines changes which value each argument receives.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix) {
            StringBuilder sb = new StringBuilder();
            sb.Append("new SequencingObjective (\r\n");
            tabPrefix += "\t";
            sb.Append(tabPrefix + JavaScript.Write(id) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(satisfiedByMeasure) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(minNormalizedMeasure) + ", \r\n");
            // No prefix is added here; WriteCollectionAsArray receives the indented prefix
            // instead.
            sb.Append(JavaScript.WriteCollectionAsArray(Maps, tabPrefix) + "\r\n");
            sb.Append(tabPrefix + ")");
            return sb.ToString();
        }

        /// <summary>
        /// The minNormalizedMeasure child is created with namespace URI "imsss", and its value uses
        /// the invariant culture's ToString.
        /// </summary>
        public XmlElement ToXmlElement(string elName, string ns, XmlDocument doc) {
            XmlElement elOb = doc.CreateElement(elName, ns);
            // bool.ToString writes "True" or "False".
            elOb.SetAttribute("satisfiedByMeasure", SatisfiedByMeasure.ToString());
            elOb.SetAttribute("objectiveID", ID);

            XmlElement elMinNormalizeMeasure = doc.CreateElement("minNormalizedMeasure", "imsss");
            XmlText minNormText = doc.CreateTextNode(MinNormalizedMeasure.ToString(CultureInfo.InvariantCulture));
            elMinNormalizeMeasure.AppendChild(minNormText);
            elOb.AppendChild(elMinNormalizeMeasure);

            foreach (SequencingObjectiveMap map in this.Maps)
            {
                elOb.AppendChild(map.ToXmlElement(doc));
            }
            return elOb;
        }

        /// <summary>
        /// Copies the current array, appends the map and assigns a new array, so anyone holding the
        /// old Maps array still sees the old contents.
        /// </summary>
        public void AddMap(SequencingObjectiveMap map) {
            ArrayList mapList = new ArrayList(this.Maps);
            mapList.Add(map);
            this.Maps = mapList.ToArray(typeof(SequencingObjectiveMap)) as SequencingObjectiveMap[];
        }


    }
}
