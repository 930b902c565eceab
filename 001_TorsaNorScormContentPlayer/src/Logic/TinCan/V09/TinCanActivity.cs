/*
 * Represents a 0.9 activity and converts it to and from the 1.0 activity. UpConvert adds the
 * prefix to ids that are not absolute URIs, and the implicit conversion removes it again, so a
 * plain id such as "quiz1" comes back unchanged. MergeIntoDictionary and Update combine
 * definitions of activities that share an id. Equality and hashing use the id alone. GetLaunchLink
 * reads the activity's profile document through the storage in the context and picks a
 * language-matched link from it.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V09.Documents;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    /// <summary>
    /// A 0.9 activity. 0.9 activity ids need not be URIs; on up-conversion such an id gets
    /// UPCONVERT_URI_PREFIX in front, and a 1.0 activity converts back by losing it.
    /// </summary>
    public class TinCanActivity : StatementTarget, IValidatable
    {
        public static readonly string OBJECT_TYPE = "Activity";

        public const string UPCONVERT_URI_PREFIX = "urn:x-tincan-0.9:activity:";

        public TinCanActivity()
        {
        }

        public TinCanActivity(string id)
        {
            Id = id;
        }

        public string Id { get; set; }

        public ActivityDefinition Definition { get; set; }

        public string ObjectType
        {
            get { return OBJECT_TYPE; }
            private set { }
        }

        public static implicit operator TinCanActivity(TinCan.TinCanActivity newer)
        {
            if (newer == null)
            {
                return null;
            }
            string id = newer.Id;
            // The comparison is ordinal, so the prefix must match exactly, case included. An id
            // without the prefix is kept as is.
            if (id != null && id.StartsWith(UPCONVERT_URI_PREFIX, StringComparison.Ordinal))
            {
                id = id.Substring(UPCONVERT_URI_PREFIX.Length);
            }
            // Only the id and the definition are carried back.
            return new TinCanActivity(id) { Definition = newer.Definition };
        }

        /// <summary>
        /// Merges this activity's definition into the one already in the map, or adds it.
        /// </summary>
        public void MergeIntoDictionary(IDictionary<string, TinCanActivity> activities)
        {
            // When the id is already a key, the stored activity keeps its place and this one only
            // adds to its definition; otherwise this instance itself is stored.
            if (activities.ContainsKey(Id))
            {
                activities[Id].Update(this);
            }
            else
            {
                activities.Add(Id, this);
            }
        }

        /// <summary>
        /// Returns whether the stored definition may have changed. It returns false when the
        /// incoming activity has no definition and true when an empty definition is filled.
        /// Otherwise it returns what the definition's own Update reports.
        /// </summary>
        public bool Update(TinCanActivity activity)
        {
            if (activity.Definition == null)
            {
                return false;
            }
            if (Definition == null)
            {
                Definition = activity.Definition;
                return true;
            }
            return Definition.Update(activity.Definition);
        }

        public void Validate()
        {
            // Rejects both null and empty ids.
            if (string.IsNullOrEmpty(Id))
            {
                throw new ValidationException("Activity must have an id");
            }
            if (Definition != null)
            {
                Definition.Validate();
            }
        }

        public TinCan.TinCanActivity UpConvert()
        {
            string id = Id;
            // A null id stays null, and an id that is already an absolute URI is kept unchanged.
            if (id != null && !AbsoluteUri.IsValid(id, true))
            {
                id = UPCONVERT_URI_PREFIX + id;
            }
            var newer = new TinCan.TinCanActivity(id);
            newer.Definition = Definition == null ? null : Definition.UpConvert();
            // Keeps the 0.9 activity reachable from the converted one.
            newer.__PreviousVersionObject = this;
            return newer;
        }

        public static TinCan.TinCanActivity[] UpConvert(TinCanActivity[] activities)
        {
            if (activities == null)
            {
                return null;
            }
            var result = new TinCan.TinCanActivity[activities.Length];
            for (int i = 0; i < activities.Length; i++)
            {
                result[i] = activities[i] == null ? null : activities[i].UpConvert();
            }
            return result;
        }

        public TinCan.StatementTarget UpConvertTarget()
        {
            return UpConvert();
        }

        /// <summary>
        /// The launch link kept in the activity's "LMS" profile document, in the language that
        /// best fits the preferences.
        /// </summary>
        public static string GetLaunchLink(string activityId, string[] langPreferences, TCAPIContext ctx)
        {
            // Reads the profile document through the context's implementation, so this depends on
            // ctx holding that implementation.
            Document doc = ctx.TinCanImplementation.GetDocument(ctx, new ActivityProfileContext(activityId), TCAPI.LMS_ACTIVITY_PROFILE);
            var content = (LangDictionary)Json.TinCanJsonConverter.NonStrictInstance.DeserializeJSON(doc.ToString(), typeof(LangDictionary));
            string launch;
            // The launch entry holds JSON text, which is parsed a second time as a language map
            // before a language is chosen.
            if (content != null && content.TryGetValue(TCAPI.LMS_ACTIVITY_PROFILE_LAUNCH, out launch))
            {
                var links = (LangDictionary)Json.TinCanJsonConverter.NonStrictInstance.DeserializeJSON(launch, typeof(LangDictionary));
                return links.GetBestLanguageMatch(langPreferences, true).ToString();
            }
            // Reached when the content is null or has no launch entry.
            throw new NotFoundException("Launch link not found for activity: " + activityId);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TinCanActivity;
            // Only ids are compared and definitions are ignored, so two activities with null ids
            // are equal.
            return other != null && string.Equals(Id, other.Id);
        }

        public override int GetHashCode()
        {
            // Agrees with Equals: equal ids give equal hashes, and a null id gives 0.
            return Id == null ? 0 : Id.GetHashCode();
        }
    }
}
