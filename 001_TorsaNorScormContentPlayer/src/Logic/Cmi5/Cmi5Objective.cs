using System;
using System.Xml;
using System.Xml.XPath;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5 {
    /// <summary>
    /// An objective gets its Id the same way as an aggregator: base URI plus the SHA1 of the
    /// publisher id plus a new Guid.
    /// </summary>
    public class Cmi5Objective : Cmi5Activity {
        private string id;
        private string publisherId;

        public Cmi5Objective(XmlNode node, ExternalConfiguration cfg) : base(node) {

            XmlElement element = (XmlElement) node;

            Type = new ScormType(ScormTypeValue.OBJECTIVE);
            PublisherId = XmlFunctions.GetStringAttribute(element, "id");
            ResourceIdentifier = PublisherId;

            string homepageUrl = (Integration.Implementation.GetSystemHomepageUrl(cfg));
            if(!homepageUrl.EndsWith("/")){
                homepageUrl += "/";
            }
            // Per cmi5 def, "To support uniquely identifying aggregated Activities, the id attribute MUST be an absolute
            // URI and have the following format:
            //     <Base>cmi5/lms-id/<SHA1>/<UUID>
            // where the <Base> is the beginning of the URI which MUST come from systems wide constant,
            // state storage key, registration, etc. and the <SHA1> keys off of the global identifier."

            Id = homepageUrl + "cmi5/lms-id/" + EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(PublisherId))
                + "/" + Guid.NewGuid().ToString();
            ItemIdentifier = Id;
            ExternalIdentifier = Id;
        }

        public override string ActivityType { get { return Constants.URI_ACTIVITY_TYPE_OBJECTIVE; } }

        public override string Id { 
            get { return id; }
            set { id = value; }
        }

        public string PublisherId {
            get { return publisherId; }
            set { publisherId = value; }
        }
    }
}
