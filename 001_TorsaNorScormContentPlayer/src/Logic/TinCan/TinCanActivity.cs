/*
 * Represents an xAPI activity: an absolute-URI id plus an optional definition, which becomes an
 * InteractionDefinition when its type is the CMI interaction type. Identity rests on the id alone,
 * so Update and MergeIntoDictionary fold the definitions of duplicate activities into one instance
 * keyed by id. An activity can be built from an XML node, can fetch a launch link from its
 * activity profile, and can strip itself down to its id, which also hides its object type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan {
    /// <summary>
    /// A TinCan Activity class
    /// </summary>
    public class TinCanActivity : StatementTarget, IValidatable {
        public static readonly string OBJECT_TYPE = "Activity";
        /// <summary>
        /// Holds whatever objectType was supplied through the setter, only so that Validate can
        /// reject a wrong value; the getter never returns it.
        /// </summary>
        private string _dummyObjectType;
        private string id;
        private ActivityDefinition definition;
        private object __previousVersionObject;
        private bool idMode = false;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TinCanActivity() { /* for serialization */ }

        /// <summary>
        /// Create an activity from an xml node.
        /// </summary>
        /// <param name="activityNode">The XmlNode to use.</param>
        /// <param name="provider">The provider to use to
        /// fetch the links.</param>
        public TinCanActivity(System.Xml.XmlNode activityNode,
            ActivityProvider provider) {
            Id = XmlFunctions.GetStringAttribute(
                (System.Xml.XmlElement)activityNode, "id");
            Definition = new ActivityDefinition(activityNode, provider);

            // The definition is first read as a plain one to learn its type, then rebuilt from the
            // same node as an interaction definition when that type is the CMI interaction.
            if (ADLActivityTypes.CMI_Interaction.Equals(Definition.Type)) {
                Definition = new Logic.TinCan.Interactions.Cmi.InteractionDefinition(activityNode, provider);
            }
        }

        public TinCanActivity(string uri) {
            Id = uri;
            Validate();
        }

        public override bool Equals(object obj) {
            TinCanActivity o = obj as TinCanActivity;
            if (o == null)
                return false;

            // Only the id is compared; a null id makes this throw NullReferenceException, and
            // GetHashCode throws the same way.
            return Id.Equals(o.Id);
        }

        public override int GetHashCode() {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Returns true when the incoming definition was adopted or changed this one; a null
        /// incoming definition changes nothing, and the id is never touched.
        /// </summary>
        public bool Update(TinCanActivity activity) {
            bool hasUpdate = false;
            // Update definition
            if (activity.Definition != null) {
                if (Definition == null) {
                    Definition = new ActivityDefinition(activity.Definition);
                    hasUpdate = true;
                }
                else {
                    // When the incoming type is the CMI interaction, the existing definition is
                    // promoted to an interaction definition before merging.
                    if (ADLActivityTypes.CMI_Interaction.Equals(activity.Definition.Type)) {
                        Definition = new Logic.TinCan.Interactions.Cmi.InteractionDefinition(Definition);
                    }
                    if (Definition.Update(activity.Definition)) {
                        hasUpdate = true;
                    }
                }
            }
            return hasUpdate;
        }

        public void MergeIntoDictionary(IDictionary<string, TinCanActivity> activities) {
            // An existing entry absorbs this activity's definition; otherwise this instance itself
            // is stored, so later changes to it show up in the dictionary.
            if (activities.ContainsKey(Id)) {
                activities[Id].Update(this);
            } else {
                activities.Add(Id, this);
            }
        }

        public static string GetLaunchLink(string activityId, string[] langPreferences, TCAPIContext ctx) {
            Dictionary<string, string> retDoc; //raw doc
            DocumentContext dc = new ActivityProfileContext(activityId);

            // Reads the "LMS" activity profile document through the context's implementation; its
            // "launch" entry is itself JSON for a language map, resolved against the caller's
            // language preferences.
            Document doc = ctx.TinCanImplementation.GetDocument(ctx, dc, "LMS");

            retDoc = (Dictionary<string, string>)doc.GetJSONContent(typeof(LangDictionary));
            //test for launch property
            if (retDoc.ContainsKey("launch")) {
                LangDictionary ld = (LangDictionary)Json.TinCanJsonConverter.Instance.DeserializeJSON(retDoc["launch"], typeof(LangDictionary));
                return ld.GetBestLanguageMatch(langPreferences, true).ToString();
            }
            // A document without a "launch" key ends in NotFoundException.
            throw new Util.Exceptions.NotFoundException("Launch link not found for activity: " + activityId);
        }

        public void Validate() {
            if (Id == null || !AbsoluteUri.IsValid(Id, true))
                throw new Util.Exceptions.ValidationException("Activity ID '" + Id + "' is not an absolute URI");
            if (Definition != null && Definition != null) {
                ((IValidatable)Definition).Validate();
            }
            // The comparison is case-sensitive, so a value of "activity" fails.
            if (_dummyObjectType != null && !_dummyObjectType.Equals(OBJECT_TYPE)) {
                throw new Util.Exceptions.ValidationException("Activity's object type must be 'Activity', found " + _dummyObjectType);
            }
        }

        /// <summary>
        /// Afterwards the ObjectType getter returns null and the definition is gone, leaving only
        /// the id.
        /// </summary>
        public void StripToId() {
            Definition = null;
            idMode = true;
        }

        public void ApplyLanguagePreferences(string[] languagePreferences) {
            if (Definition != null) {
                Definition.ApplyLanguagePreferences(languagePreferences);
            }
        }

        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public string ObjectType {
            get { return idMode ? null : OBJECT_TYPE; }
            set { _dummyObjectType = value; }
        }

        [Newtonsoft.Json.JsonConverter(typeof(JsonStrictConverter))]
        public string Id {
            get { return id; }
            set { id = value; }
        }

        public ActivityDefinition Definition {
            get { return definition; }
            set { definition = value; }
        }

        public object __PreviousVersionObject {
            get { return __previousVersionObject; }
            set { __previousVersionObject = value; }
        }
    }

}
