/*
 * Holds one shared data map entry: a target identifier plus two flags read from the readSharedData
 * and writeSharedData attributes. The XML constructor requires targetID and throws when it is
 * missing. Bad boolean values only add warnings and leave the flag at its default of true. The
 * entry can be cloned and written back out as a JavaScript constructor call or as a map element.
 */
using System;
using System.Text;
using System.Xml;

using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Helpers;

namespace TorsaNor.ScormContentPlayer.Logic {
    [Serializable]
    public class SharedDataMap : ScormContentPlayerObject {

        private string scormObjectId;

        private int sharedDataMapId;

        /// <summary>
        /// Both flags default to true, so an element that omits either attribute keeps true for
        /// that flag.
        /// </summary>
        private string targetId = "";
        private bool readSharedData = true;
        /// <summary>
        /// Backs the WriterSharedData property and is filled from the writeSharedData attribute.
        /// </summary>
        private bool writeSharedStatus = true;

        public SharedDataMap() { }

        public SharedDataMap(XmlElement elMapInfo)
        {
            // targetID is the only required attribute. Without it, a ManifestFormatException
            // leaves the constructor before either flag is read.
            if (elMapInfo.HasAttribute("targetID"))
            {
                this.TargetId = XmlFunctions.GetIdentifierStringAttribute(elMapInfo, "targetID");
            }
            else
            {
                throw new ManifestFormatException("Shared Data Map is missing the required targetID attribute.");
            }
            if (elMapInfo.HasAttribute("readSharedData"))
            {
                try
                {
                    // If GetBooleanAttribute rejects the value with
                    // ScormContentPlayerApplicationException, a warning is added and the flag
                    // keeps its previous value, true. The write flag below is handled the same
                    // way.
                    this.ReadSharedData = XmlFunctions.GetBooleanAttribute(elMapInfo, "readSharedData");
                }
                catch (ScormContentPlayerApplicationException e)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "readSharedData attribute",
                            e.Message)
                    );
                }
            }
            if (elMapInfo.HasAttribute("writeSharedData"))
            {
                try
                {
                    this.WriterSharedData = XmlFunctions.GetBooleanAttribute(elMapInfo, "writeSharedData");
                }
                catch (ScormContentPlayerApplicationException e)
                {
                    AddParserWarning(Integration.Implementation.GetString(ImportHelper.GetError(ErrorCodes.InvalidValueError),
                            "writeSharedData attribute",
                            e.Message)
                    );
                }
            }
        }

        /// <summary>
        /// The clone gets the target and both flags. ScormObjectId and SharedDataMapId stay at
        /// their defaults.
        /// </summary>
        public SharedDataMap Clone()
        {
            SharedDataMap clone = new SharedDataMap();
            SharedDataMap.CopyPropertiesFromOneObjectToAnother(clone, this);
            return clone;
        }

        private static void CopyPropertiesFromOneObjectToAnother(SharedDataMap to, SharedDataMap from)
        {
            to.TargetId = from.TargetId;
            to.ReadSharedData = from.ReadSharedData;
            to.WriterSharedData = from.WriterSharedData;
        }

        /// <summary>
        /// Writes the target, the read flag and the write flag as positional JavaScript arguments,
        /// one tab deeper than the prefix.
        /// </summary>
        public override string ToJavaScriptObject(string tabPrefix)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("new SharedDataMap (\r\n");
            tabPrefix += "\t"; // indent

            sb.Append(tabPrefix + JavaScript.Write(this.targetId) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.readSharedData) + ", \r\n");
            sb.Append(tabPrefix + JavaScript.Write(this.writeSharedStatus) + "\r\n");

            sb.Append(tabPrefix + ")");

            return sb.ToString();
        }

        public XmlElement ToXmlElement(XmlDocument doc)
        {
            // The element is created with "adlcp" as its namespace argument. Boolean.ToString
            // writes each flag as "True" or "False".
            XmlElement elInfo = doc.CreateElement("map", "adlcp");
            elInfo.SetAttribute("targetID", this.TargetId);
            elInfo.SetAttribute("readSharedData", this.ReadSharedData.ToString());
            elInfo.SetAttribute("writeSharedData", this.WriterSharedData.ToString());

            return elInfo;
        }

        public string TargetId
        {
            get { return targetId; }
            set { targetId = value; }
        }

        public bool ReadSharedData
        {
            get { return readSharedData; }
            set { readSharedData = value; }
        }

        public bool WriterSharedData
        {
            get { return writeSharedStatus; }
            set { writeSharedStatus = value; }
        }

        public string ScormObjectId
        {
            get { return scormObjectId; }
            set { scormObjectId = value; }
        }

        public int SharedDataMapId
        {
            get { return sharedDataMapId; }
            set { sharedDataMapId = value; }
        }
    }
}
