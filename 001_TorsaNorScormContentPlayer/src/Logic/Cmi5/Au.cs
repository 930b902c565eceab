/*
 * Models one cmi5 assignable unit. It is built either from an au XML element of a course structure
 * or, when a course is generated automatically, from just a publisher id and a URL. Both
 * constructors mark it as a SCO and use the publisher id as its resource identifier. Both also
 * build an LMS-side id from the system homepage, the hex SHA-1 of the publisher id and a new GUID,
 * so two Au objects built from the same XML still get different ids. The XML constructor also
 * reads the optional launchMethod, masteryScore, moveOn and activityType attributes and the
 * optional launchParameters and entitlementKey children. Any that are missing or empty keep the
 * field initialiser defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Cmi5;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class Au : Cmi5Activity, ICmi5ObjectiveHolder
    {
        private string id;
        private string publisherId;
        /// <summary>
        /// Default launch method; the XML constructor replaces it only when the launchMethod
        /// attribute is non-empty.
        /// </summary>
        private LaunchMethod launchMethod = new LaunchMethod("AnyWindow");
        /// <summary>
        /// Default moveOn criterion; it is replaced only by a non-empty moveOn attribute.
        /// </summary>
        private MoveOn moveOn = new MoveOn("NotApplicable");
        private string activityType;
        private string url;
        private string launchParameters;
        /// <summary>
        /// Stays null unless an entitlementKey child element with non-empty text is present.
        /// </summary>
        private EntitlementKey entitlementKey = null;
        /// <summary>
        /// Starts empty and is handed out as the same live list by ObjectiveWrappers, so callers
        /// attach objectives by adding to it.
        /// </summary>
        List<Cmi5ObjectiveWrapper> objectiveWrappers = new List<Cmi5ObjectiveWrapper>();

        public Au(XmlNode node, ExternalConfiguration cfg)
            : base(node)
        {
            // The direct cast throws InvalidCastException if the node is not an element, for
            // example a text or comment node.
            XmlElement elem = (XmlElement)node;

            Type = new ScormType(ScormTypeValue.SCO);
            PublisherId = XmlFunctions.GetStringAttribute(elem, "id");
            ResourceIdentifier = PublisherId;
            Url = XmlFunctions.GetElementText(XmlFunctions.GetImmediateChildByName(node, "url"));
            Href = Url.ToString();
            string systemHomepage = Integration.Implementation.GetSystemHomepageUrl(cfg);
            // Guarantees exactly one separator before the fixed path, so a homepage ending in
            // "lms" yields "lms/cmi5/lms-id/…" rather than "lmscmi5/lms-id/…".
            if (!systemHomepage.EndsWith("/"))
            {
                systemHomepage += "/";
            }
            // The hash part is stable for a given publisher id, but the trailing GUID makes every
            // constructed Au unique. Code that matches AUs must therefore use PublisherId or
            // ResourceIdentifier, not Id.
            Id = systemHomepage + "cmi5/lms-id/" + EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(PublisherId)) + "/" + Guid.NewGuid().ToString();
            // The same generated id also serves as the item and external identifier, and
            // Session.ActivityId later returns it as ItemIdentifier.
            ItemIdentifier = Id;
            ExternalIdentifier = Id;

            string lm = XmlFunctions.GetStringAttribute(elem, "launchMethod");
            if (!string.IsNullOrEmpty(lm))
            {
                LaunchMethod = new LaunchMethod(lm);
            }
            
            
            string masteryScore = XmlFunctions.GetStringAttribute(elem, "masteryScore");
            if (!string.IsNullOrEmpty(masteryScore))
            {
                // A new NumberFormatInfo is culture-independent, so "0.8" parses to 0.8 on any
                // server locale. Text that is not a number throws FormatException and aborts
                // construction.
                MasteryScore = Double.Parse(masteryScore, NumberStyles.Any, new NumberFormatInfo());
            }
            else
            {
                // double.MinValue marks that no mastery score was given.
                MasteryScore = double.MinValue;
             }

            string moveOn = XmlFunctions.GetStringAttribute(elem, "moveOn");
            if (!string.IsNullOrEmpty(moveOn))
            {
                MoveOn = new MoveOn(moveOn);
            }
            activityType = XmlFunctions.GetStringAttribute(elem, "activityType");
            // The attribute is optional, but a non-empty value that is not an absolute URI rejects
            // the whole AU with a ValidationException. The field is written directly above because
            // the ActivityType property has no setter.
            if (!String.IsNullOrEmpty(ActivityType) && !AbsoluteUri.IsValid(ActivityType))
            {
                throw new Util.Exceptions.ValidationException("Invalid AU metadata: activityType not an absolute URI");
            }
            // This local, like entitlementKey below, shadows the field of the same name, which is
            // why the value is stored through the property.
            XmlElement launchParameters = XmlFunctions.GetImmediateChildByName(elem, "launchParameters");
            if (launchParameters != null)
            {
                LaunchParameters = XmlFunctions.GetElementText(launchParameters);
                // The launch parameters are also copied into DataFromLms on the base activity.
                DataFromLms = LaunchParameters;
            }
            XmlElement entitlementKey = XmlFunctions.GetImmediateChildByName(elem, "entitlementKey");
            if (entitlementKey != null)
            {
                string ek = XmlFunctions.GetElementText(entitlementKey);
                if (!String.IsNullOrEmpty(ek))
                {
                    EntitlementKey = new EntitlementKey(ek, null);
                }
            }
        }

        // For use when auto-generating a course, allowing us to non-authoritatively
        // create LearningObjects without the server-side factory
        public Au(string publisherId, string url, ExternalConfiguration cfg) : base()
        {
            // Performs the same identity setup as the XML constructor but reads no optional
            // metadata, so launch method, moveOn, activity type and entitlement key keep their
            // initialiser values.
            Type = new ScormType(ScormTypeValue.SCO);
            PublisherId = publisherId;
            ResourceIdentifier = PublisherId;
            Url = url;
            Href = Url.ToString();
            string systemHomepage = Integration.Implementation.GetSystemHomepageUrl(cfg);
            if (!systemHomepage.EndsWith("/"))
            {
                systemHomepage += "/";
            }
            Id = systemHomepage + "cmi5/lms-id/" + EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(PublisherId)) + "/" + Guid.NewGuid().ToString();
            ItemIdentifier = Id;
            ExternalIdentifier = Id;
        }

        public override String Id
        {
            get { return id; }
            set
            {
                this.id = value;
            }
        }

        public String PublisherId
        {
            get
            {
                return this.publisherId;
            }
            set
            {
                this.publisherId = value;
            }
        }

        public LaunchMethod LaunchMethod
        {
            get
            {
                return this.launchMethod;
            }

            set { this.launchMethod = value; }
        }

        public MoveOn MoveOn
        {
            get
            {
                return this.moveOn;
            }
            set { this.moveOn = value; }
        }

        /// <summary>
        /// Read-only; it returns whatever the activityType attribute read produced, which is used
        /// only after the URI check above.
        /// </summary>
        public override String ActivityType
        {
            get
            {
                return activityType;
            }
        }

        public String Url
        {
            get
            {
                return this.url;
            }

            set {
                this.url = value;
            }
        }

        public String LaunchParameters
        {
            get
            {
                return this.launchParameters;
            }
            set { this.launchParameters = value; }
        }

        public EntitlementKey EntitlementKey
        {
            get
            {
                return this.entitlementKey;
            }
            set { this.entitlementKey = value; }
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<Cmi5ObjectiveWrapper> ObjectiveWrappers
        {
            get
            {
                return objectiveWrappers;
            }
        }
    }
}
