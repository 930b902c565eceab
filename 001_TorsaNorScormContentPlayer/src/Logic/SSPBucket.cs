/*
 * Represents one shared storage bucket as a plain set of properties and moves it between forms. A
 * bucket can be built from a definition, parsed from a bucket XML element, cloned, written back to
 * XML, or emitted as a JavaScript constructor call. In the XML form, identity and persistence are
 * attributes of the bucket element, sizes and allocation status sit on a size child, and the
 * payload is in a data child. Parsing and writing must agree on those names. Update changes only
 * the allocation status and data, read from capitalized attributes of a separate element.
 */
#region Using directives

using System.Xml;
using System.Text;

#endregion

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// A shared storage bucket.
    /// </summary>
    public class SSPBucket : ScormContentPlayerObject
    {
        /// <summary>
        /// Starts at int.MinValue, and neither the empty nor the definition constructor sets it.
        /// Such a bucket keeps that value through Clone, XML and JavaScript output until a caller
        /// assigns an index.
        /// </summary>
        private int bucketIndex = int.MinValue;
        private string identifier = "";
        private string bucketType = "";
        private SSPPersistence persistence = new SSPPersistence(SSPPersistenceValue.LEARNER);
        private long sizeMin;
        private long sizeRequested;
        private bool reducible;
        private string localActivityId = "";
        private SSPAllocationSuccess allocationSuccess = new SSPAllocationSuccess(SSPAllocationSuccessValue.NOT_ATTEMPTED);
        private string data = "";

        /// <summary>
        /// Basic Constructor
        /// </summary>
        public SSPBucket()
        {
        }

        /// <summary>
        /// Constructor taking Definition.
        /// </summary>
        /// <param name="definition"></param>
        public SSPBucket(SSPBucketDefinition definition)
        {
            // Copies the declared settings from the definition, but not the index, local activity
            // id or data, which keep their field defaults.
            Identifier = definition.Identifier;
            BucketType = definition.BucketType;
            Persistence = definition.Persistence;
            SizeMin = definition.SizeMin;
            SizeRequested = definition.SizeRequested;
            Reducible = definition.Reducible;
            
            // A bucket made from a definition always starts as NOT_ATTEMPTED, whatever the field
            // initializer holds.
            AllocationSuccess = new SSPAllocationSuccess(SSPAllocationSuccessValue.NOT_ATTEMPTED);
        }

        public SSPBucket Clone()
        {
            // Starts from the empty constructor, so every value comes from the copy below; a new
            // property must be added there or clones lose it.
            SSPBucket newBucket = new SSPBucket();
            CopyPropertiesFromOneObjectToAnother(newBucket, this);
            return newBucket;
        }

        /// <summary>
        /// The target comes first and the source second; swapping the arguments would overwrite the
        /// original with defaults.
        /// </summary>
        private static void CopyPropertiesFromOneObjectToAnother(SSPBucket to, SSPBucket from)
        {
            to.BucketIndex = from.BucketIndex;
            to.Identifier = from.Identifier;
            to.BucketType = from.BucketType;
            to.Persistence = from.Persistence;
            to.SizeMin = from.SizeMin;
            to.SizeRequested = from.SizeRequested;
            to.Reducible = from.Reducible;
            to.LocalActivityId = from.LocalActivityId;
            to.AllocationSuccess = from.AllocationSuccess;
            to.Data = from.Data;
        }

        #region EXML section

        private const string EXML_METHOD_NAME = "new SSPBucket";

        public override string ToJavaScriptObject(string tabPrefix)
        {
            StringBuilder returnCode = new StringBuilder();
            // Ten positional arguments follow; the last, Data, has no trailing comma, so appending
            // another value means adding one to it.
            returnCode.Append(EXML_METHOD_NAME + " (\r\n");

            tabPrefix += "\t";

            returnCode.Append(tabPrefix + JavaScript.Write(this.BucketIndex) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.Identifier) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.BucketType) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.Persistence.ToString()) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.SizeMin) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.SizeRequested) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.Reducible) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.LocalActivityId) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.AllocationSuccess.ToString()) + ", \r\n");
            returnCode.Append(tabPrefix + JavaScript.Write(this.Data) + "\r\n");
            returnCode.Append(tabPrefix + ")");

            return returnCode.ToString();
        }

        #endregion

        #region Parsing Code

        public SSPBucket(XmlElement elBucket)
        {
            // GetAttribute returns an empty string for a missing attribute, so int.Parse throws
            // FormatException when bucketIndex is absent.
            BucketIndex = int.Parse(elBucket.GetAttribute("bucketIndex"));
            Identifier = elBucket.GetAttribute("bucketID");
            BucketType = elBucket.GetAttribute("bucketType");
            Persistence = new SSPPersistence(elBucket.GetAttribute("persistence"));
			LocalActivityId = elBucket.GetAttribute( "localActivityId");

            // The minimum and requested sizes, the reducible flag and the allocation status are
            // read from this size child, not from the bucket element.
            XmlElement el = XmlFunctions.GetImmediateChildByName(elBucket, "size");
            SizeMin = long.Parse(el.GetAttribute("minimum"));
            SizeRequested = long.Parse(el.GetAttribute("requested"));
            Reducible = CommonFunctions.ConvertStringToBoolean(el.GetAttribute("reducible"));
            AllocationSuccess = new SSPAllocationSuccess(el.GetAttribute("allocationSuccess"));

            XmlElement dataEl = XmlFunctions.GetImmediateChildByName(elBucket, "data");

            // InnerText also reads back the CDATA section that ToXmlElement writes.
            Data = dataEl.InnerText;
        }

        public XmlElement ToXmlElement(XmlDocument doc)
        {
            // The second argument of CreateElement is the namespace URI, so the element's local
            // name stays bucket.
            XmlElement bucketEl = doc.CreateElement("bucket", "imsssp");
            bucketEl.SetAttribute("bucketIndex", BucketIndex.ToString());
            bucketEl.SetAttribute("bucketID", Identifier);
            bucketEl.SetAttribute("bucketType", BucketType);
            bucketEl.SetAttribute("persistence", Persistence.ToString());
            bucketEl.SetAttribute("localActivityId", LocalActivityId.ToString());

            XmlElement sizeEl = doc.CreateElement("size", "imsssp");
            sizeEl.SetAttribute("minimum", SizeMin.ToString());
            sizeEl.SetAttribute("requested", SizeRequested.ToString());
            sizeEl.SetAttribute("reducible", Reducible.ToString());
            sizeEl.SetAttribute("allocationSuccess", AllocationSuccess.ToString());

            XmlElement dataEl = doc.CreateElement("data");
            // CDATA carries the payload text without entity escaping.
            XmlNode cdata = doc.CreateCDataSection(this.data);
            dataEl.AppendChild(cdata);

            bucketEl.AppendChild(sizeEl);
            bucketEl.AppendChild(dataEl);
            
            return bucketEl;
        }

        #endregion


        #region RSPXR Parsing Code

        /// <summary>
        /// Only the allocation status and data change; the index, identifier, sizes and persistence
        /// keep their parsed values.
        /// </summary>
        public void Update(XmlElement sspBucketXml)
        {
            // Make sure these don't try to update read-only values!
            AllocationSuccess = new SSPAllocationSuccess(XmlFunctions.GetIntAttribute(sspBucketXml, "AllocationSuccess"));
            Data = XmlFunctions.GetStringAttribute(sspBucketXml, "Data");
        }

        #endregion

        public int BucketIndex
        {
            get { return bucketIndex; }
            set { bucketIndex = value; }
        }

        public string Identifier
        {
            get { return identifier; }
            set { identifier = value; }
        }

        public SSPPersistence Persistence
        {
            get { return persistence; }
            set { persistence = value; }
        }

        public string BucketType
        {
            get { return bucketType; }
            set { bucketType = value; }
        }

        public long SizeMin
        {
            get { return sizeMin; }
            set { sizeMin = value; }
        }

        public long SizeRequested
        {
            get { return sizeRequested; }
            set { sizeRequested = value; }
        }

        public bool Reducible
        {
            get { return reducible; }
            set { reducible = value; }
        }

        public string LocalActivityId
        {
            get { return localActivityId; }
            set { localActivityId = value; }
        }

        public SSPAllocationSuccess AllocationSuccess
        {
            get { return allocationSuccess; }
            set { allocationSuccess = value; }
        }

        public string Data
        {
            get { return data; }
            set { data = value; }
        }

    }
}
