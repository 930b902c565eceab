/*
 * Holds an xAPI activity definition and merges new information into a stored one. A definition is
 * built empty, copied from another, or read from an <activity> element together with the provider
 * that declared it. Update then folds later definitions in and reports whether any stored field
 * changed, while the provider map only grows. ApplyLanguagePreferences trims the language maps,
 * and Validate checks the URIs and maps before Extensible's own checks. UpConvert returns the
 * instance unchanged, and UpConvertTo gives a subclass the fields to pass on to a newer form.
 */
using System.Collections.Generic;
using System.Xml;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    /// <summary>
    /// The definition of an activity: name, description, type, more-info IRI and extensions. The
    /// providers that declared it (tincan.xml) and whether it came from the canonical source are
    /// kept aside ("__", "_meta_" members are never serialized).
    /// </summary>
    public class ActivityDefinition : Extensible, IValidatable
    {
        /// <summary>
        /// Keyed by provider id. Update adds or replaces entries but never removes any, and a
        /// provider change on its own does not count as a change.
        /// </summary>
        private IDictionary<string, ActivityProvider> __providers = new Dictionary<string, ActivityProvider>();

        public ActivityDefinition() { }

        /// <summary>
        /// Copies the base fields (not the providers) of another definition.
        /// </summary>
        public ActivityDefinition(ActivityDefinition source)
        {
            // Update runs against empty fields, so it takes every non-null field of source and
            // copies its language entries into new maps. It also adds source's provider entries to
            // this definition's map; _meta_FromCanonical is not taken.
            Update(source);
        }

        /// <summary>
        /// Reads an &lt;activity&gt; element of a tincan.xml: name, description, type attribute.
        /// </summary>
        public ActivityDefinition(XmlNode activityNode, ActivityProvider provider)
        {
            var element = (XmlElement)activityNode;
            var type = XmlFunctions.GetStringAttribute(element, "type");
            // An empty or missing type attribute is stored as null, so Update and Validate treat
            // it as absent.
            Type = string.IsNullOrEmpty(type) ? null : type;
            var names = XmlFunctions.GetImmediateChildrenByName(element, "name");
            // Name and Description stay null unless at least one matching child element exists.
            if (names.Count > 0)
            {
                Name = new LangDictionary(names);
            }
            var descriptions = XmlFunctions.GetImmediateChildrenByName(element, "description");
            if (descriptions.Count > 0)
            {
                Description = new LangDictionary(descriptions);
            }
            // A provider without an id is not recorded.
            if (provider != null && provider.Id != null)
            {
                __providers[provider.Id] = provider;
            }
        }

        public LangDictionary Name { get; set; }

        public LangDictionary Description { get; set; }

        public string Type { get; set; }

        public string MoreInfo { get; set; }

        /// <summary>
        /// Only an interaction definition has an interaction type.
        /// </summary>
        public virtual string InteractionType
        {
            get { return null; }
            // Assignments are discarded here, so a plain definition always reports no interaction
            // type.
            set { }
        }

        public IDictionary<string, ActivityProvider> __Providers
        {
            get { return __providers; }
            set { __providers = value; }
        }

        public bool _meta_FromCanonical { get; set; }

        public virtual ActivityDefinition UpConvert()
        {
            return this;
        }

        /// <summary>
        /// The same Name, Description, Extensions and provider objects are handed to the newer
        /// definition rather than copies, so a later change to one shows in both.
        /// </summary>
        protected virtual void UpConvertTo(ActivityDefinition newer)
        {
            newer.Name = Name;
            newer.Description = Description;
            newer.Type = Type;
            newer.MoreInfo = MoreInfo;
            newer.Extensions = Extensions;
            newer.__Providers = __Providers;
            newer._meta_FromCanonical = _meta_FromCanonical;
        }

        /// <summary>
        /// Merges the given definition into this one: its language entries are added or replace
        /// this one's, and its other set fields replace these. True when anything changed.
        /// </summary>
        public virtual bool Update(ActivityDefinition activityDef)
        {
            if (activityDef == null)
            {
                return false;
            }
            // A null field in the incoming definition leaves the stored one as it is; fields are
            // only added or overwritten, never cleared.
            var dirty = false;
            if (activityDef.Name != null)
            {
                dirty |= MergeLanguages(activityDef.Name, Name, v => Name = v);
            }
            if (activityDef.Description != null)
            {
                dirty |= MergeLanguages(activityDef.Description, Description, v => Description = v);
            }
            // Compared with case-sensitive string equality, so a change of case alone counts as a
            // change.
            if (activityDef.Type != null && !activityDef.Type.Equals(Type))
            {
                Type = activityDef.Type;
                dirty = true;
            }
            if (activityDef.MoreInfo != null && !activityDef.MoreInfo.Equals(MoreInfo))
            {
                MoreInfo = activityDef.MoreInfo;
                dirty = true;
            }
            if (activityDef.Extensions != null && activityDef.Extensions.Count > 0)
            {
                if (Extensions == null)
                {
                    Extensions = new Dictionary<string, object>();
                }
                foreach (var pair in activityDef.Extensions)
                {
                    object existing;
                    // Keys the incoming definition lacks are kept. For example, stored {a:1}
                    // merged with {a:1, b:2} adds b and marks dirty, and merging {a:1} again
                    // changes nothing.
                    if (!Extensions.TryGetValue(pair.Key, out existing) || !Equals(existing, pair.Value))
                    {
                        Extensions[pair.Key] = pair.Value;
                        dirty = true;
                    }
                }
            }
            // Provider entries are merged without touching dirty.
            if (activityDef.__Providers != null)
            {
                foreach (var pair in activityDef.__Providers)
                {
                    __providers[pair.Key] = pair.Value;
                }
            }
            return dirty;
        }

        private static bool MergeLanguages(LangDictionary incoming, LangDictionary current, System.Action<LangDictionary> set)
        {
            // With no current map, the incoming entries go into a new LangDictionary, so later
            // changes to the incoming map do not reach this one. An empty incoming map still
            // installs an empty map but reports no change.
            if (current == null)
            {
                var copy = new LangDictionary();
                foreach (var pair in incoming)
                {
                    copy[pair.Key] = pair.Value;
                }
                set(copy);
                return incoming.Count > 0;
            }
            var dirty = false;
            // Languages missing from incoming are kept. For example, current {en-US: Quiz} with
            // incoming {en-US: Quiz, de-DE: Test} adds de-DE and returns true.
            foreach (var pair in incoming)
            {
                string existing;
                if (!current.TryGetValue(pair.Key, out existing) || existing != pair.Value)
                {
                    current[pair.Key] = pair.Value;
                    dirty = true;
                }
            }
            return dirty;
        }

        public virtual void ApplyLanguagePreferences(string[] languagePreferences)
        {
            if (Name != null)
            {
                Name.ApplyLanguagePreferences(languagePreferences);
                // A map that the preferences leave empty is set to null so it counts as absent.
                if (Name.Count == 0) Name = null;
            }
            if (Description != null)
            {
                Description.ApplyLanguagePreferences(languagePreferences);
                if (Description.Count == 0) Description = null;
            }
        }

        /// <summary>
        /// Checks stop at the first failure, in this order: type, moreInfo, Name, Description, then
        /// Extensible's checks.
        /// </summary>
        public override void Validate()
        {
            if (Type != null && !AbsoluteUri.IsValid(Type, true))
            {
                throw new ValidationException("Activity definition type '" + Type + "' is not an absolute URI");
            }
            if (MoreInfo != null && !AbsoluteUri.IsValid(MoreInfo, true))
            {
                throw new ValidationException("Activity definition moreInfo '" + MoreInfo + "' is not an absolute URI");
            }
            if (Name != null) Name.Validate();
            if (Description != null) Description.Validate();
            base.Validate();
        }

        /// <summary>
        /// Providers and _meta_FromCanonical are ignored, so definitions declared by different
        /// providers can still be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ActivityDefinition;
            if (other == null)
            {
                return false;
            }
            return CommonFunctions.AreDictionariesEqual(Name, other.Name)
                   && CommonFunctions.AreDictionariesEqual(Description, other.Description)
                   && Equals(Type, other.Type) && Equals(MoreInfo, other.MoreInfo)
                   && CommonFunctions.AreDictionariesEqual(Extensions, other.Extensions);
        }

        /// <summary>
        /// Only Type and MoreInfo feed the hash, so definitions that Equals calls equal always hash
        /// alike whatever their language maps hold.
        /// </summary>
        public override int GetHashCode()
        {
            return CommonFunctions.GenerateHashCode(Type, MoreInfo);
        }
    }

    /// <summary>
    /// What the integration sees when an activity's stored definition would be updated.
    /// </summary>
    public class ActivityDefinitionUpdateInfo
    {
        public ActivityDefinitionUpdateInfo(TCAPIContext context, TinCanActivity existingActivity, TinCanActivity newActivity)
        {
            Context = context;
            ExistingActivity = existingActivity;
            NewActivity = newActivity;
        }

        public TCAPIContext Context { get; private set; }
        public TinCanActivity ExistingActivity { get; private set; }
        public TinCanActivity NewActivity { get; private set; }
    }
}
