using System;
using System.Xml;
using System.Xml.XPath;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5 {
    /// <summary>
    /// Base for aggregating items. The manifest id is kept as PublisherId and ResourceIdentifier,
    /// and a fresh lms-id URI becomes Id, ItemIdentifier and ExternalIdentifier.
    /// </summary>
    public abstract class Cmi5Aggregator : Cmi5Activity {
        private string id;
        private string publisherId;

        public override string Id {
            get { return id; }
            set { id = value; }
        }

        public string PublisherId { 
            get { return publisherId; } 
            set { publisherId = value; } 
        }

        protected Cmi5Aggregator(XmlNode node, ExternalConfiguration cfg) : base(node) {
            XmlElement element = (XmlElement) node;

            Type = new ScormType(ScormTypeValue.AGGREGATION);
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
            // Id includes a new Guid, so parsing the same manifest twice gives different Ids while
            // the SHA1 part stays the same.
            ItemIdentifier = Id;
            ExternalIdentifier = Id;
        }

        /// <summary>
        /// Builds an aggregator from a publisher id alone, without XML, so the title and
        /// description lists stay unset.
        /// </summary>
        protected Cmi5Aggregator(string publisherId, ExternalConfiguration cfg) {
            Type = new ScormType(ScormTypeValue.AGGREGATION);
            PublisherId = publisherId;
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
    }
}
