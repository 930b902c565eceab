/*
 * Builds the string keys under which xapi objects are stored, by joining segments with "/" under
 * the leading segments "okm-2015/xapi". Actors, statements, continue tokens and launch links use
 * their id as given. Activity ids and metadata URLs are hashed with SHA-1 first. Documents use a
 * caller-supplied hash, and attachments add a two-character fan-out segment. Only activity keys
 * depend on the version family chosen at construction. Generated package activity ids are a bare
 * prefix plus id, outside the xapi root.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation
{
    /// <summary>
    /// This class specifies all of the ways by which one may compose an object key
    /// for storing/retrieving blobs from the Engine's persistence facility.
    /// 
    /// While the actual values we generate by this method may change in the future,
    /// this class should encapsulate the methods by which are generated or added to
    /// that key.
    /// </summary>
    public class ObjectKeyMapper
    {
        /// <summary>
        /// These two values lead every key made by GenerateXapiKey, so changing either moves the
        /// key of every object stored through this class.
        /// </summary>
        public const string VersionTag = "okm-2015";
        public const string RootXapiDomain = "xapi";
        public const string DomainSeparator = "/";

        public const string GeneratedActivityIdPrefix2014 = "ScormPkgTinCanActivityID-";

        private static string Join(params string[] parts)
        {
            return string.Join(DomainSeparator, parts);
        }

        /// <summary>
        /// Example: GenerateXapiKey("actors", "abc") joins "okm-2015", "xapi" and "actors/abc" into
        /// "okm-2015/xapi/actors/abc".
        /// </summary>
        public static string GenerateXapiKey(params string[] parts)
        {
            return Join(VersionTag, RootXapiDomain, Join(parts));
        }

        /// <summary>
        /// Set only by the constructors; ActivityObjectKey is the one method that reads it.
        /// </summary>
        public TinCanVersionFamily TinCanVersionFamily { get; private set; }
  
        public ObjectKeyMapper(TinCanVersionFamily versionFamily)
        {
            TinCanVersionFamily = versionFamily;
        }

        /// <summary>
        /// Without an argument, the family of the latest supported version is used.
        /// </summary>
        public ObjectKeyMapper()
            : this(TinCanVersionHelper.GetVersionFamily(TinCanVersionHelper.GetLatestVersion()))
        {
        }
        
        /// <summary>
        /// Takes the family of the version the request was made in, so activity keys follow the
        /// client's version.
        /// </summary>
        public ObjectKeyMapper(TCAPIContext context) : this(TinCanVersionHelper.GetVersionFamily(context.RequestVersion))
        { }

        #region Actors
        public string ActorObjectKey(string actorId)
        {
             return GenerateXapiKey("actors", actorId);
        }

        //This is used to bulk-convert multiple ids directly to object keys
        public IDictionary<string, string> ActorObjectKeyMap(Set<string> actorIds) {
            // Each id maps to its ActorObjectKey; Dictionary.Add throws if the same id is added
            // twice.
            IDictionary<string, string> objectKeyMap = new Dictionary<string, string>();
            foreach (var actorId in actorIds)
            {
                objectKeyMap.Add(actorId, ActorObjectKey(actorId));
            }
            return objectKeyMap;
        }

        #endregion

        #region Statements
        public string StatementObjectKey(string statementId)
        {
            return GenerateXapiKey("statements", statementId);
        }

        //Used to bulk convert multiple ids into object keys, a better choice may be possible
        public string[] StatementObjectKeys(string[] statementIds)
        {
            // The result has the same length and order as the input, one key per id.
            var objectKeys = new string[statementIds.Length];
            for (var i = 0; i < statementIds.Length; i++)
            {
                objectKeys[i] = StatementObjectKey(statementIds[i]);
            }
            return objectKeys;
        }

        #endregion

        #region Activity

        public static string ActivityObjectRoot
        {
            get { return GenerateXapiKey("activities"); }
        }


        /// <summary>
        /// For the V0_9 family, id "x" gives "okm-2015/xapi/activities/&lt;HASH&gt;"; every other
        /// family gets the V1_0_x version string inserted before the hash, not its own version
        /// string. A null id gives a null hash, which string.Join writes as an empty last segment.
        /// </summary>
        public string ActivityObjectKey(string activityId)
        {
            var activityIdHash = UriHash(activityId);
            if (TinCanVersionFamily == TinCanVersionFamily.V0_9) {
                return Join(ActivityObjectRoot, activityIdHash);
            } else {
                String versionString = TinCanVersionHelper.StringValue(TinCanVersionFamily.V1_0_x);
                return Join(ActivityObjectRoot, versionString, activityIdHash);
            }
        }

        //Used to bulk convert multiple activities, a better choice may be possible
        public IDictionary<string, string> ActivityObjectKeyMap(Set<string> activityIds)
        {
            // Same shape as ActorObjectKeyMap: one entry per id, and Add throws on a repeated id.
            IDictionary<string, string> objectKeyMap = new Dictionary<string, string>();
            foreach (var activityId in activityIds)
            {
                objectKeyMap.Add(activityId, ActivityObjectKey(activityId));
            }
            return objectKeyMap;
        }

        #endregion

        /// <summary>
        /// Hashing gives a fixed-length hex segment whatever characters the URI holds, so the URI
        /// never adds "/" separators to the key. Upper-casing makes the same URI always give the
        /// same text.
        /// </summary>
        private static string UriHash(string uri)
        {
            if (uri == null)
                return null;

            return EncryptUtils.ConvertDataToHexString(EncryptUtils.GetSha1Hash(uri)).ToUpperInvariant();
        }

        #region Documents

        public static string StateDocumentRoot
        {
            get { return GenerateXapiKey("state"); }
        }

        public static string ActivityProfileRoot
        {
            get { return GenerateXapiKey("profile", "activity"); }
        }

        public static string ActorProfileRoot
        {
            get { return GenerateXapiKey("profile", "actor"); }
        }

        /// <summary>
        /// The hash bytes are turned into hex as given, without the upper-casing UriHash applies.
        /// Types are matched exactly, so a subclass of one of the three contexts falls through to
        /// the ArgumentException.
        /// </summary>
        public string DocumentObjectKey(Type documentContextType, byte[] documentIdHash)
        {
            var objectKey = EncryptUtils.ConvertDataToHexString(documentIdHash);
            if (documentContextType == typeof(StateContext))
                return Join(StateDocumentRoot, objectKey);
            if (documentContextType == typeof(ActivityProfileContext))
                return Join(ActivityProfileRoot, objectKey);
            if (documentContextType == typeof(ActorProfileContext))
                return Join(ActorProfileRoot, objectKey);

            throw new ArgumentException("unrecognized document context type: "+documentContextType, "documentContextType");
        }

        public string DocumentObjectKey(Documents.DocumentContext documentContext, byte[] documentIdHash)
        {
            // Uses the runtime type, so only instances of exactly StateContext,
            // ActivityProfileContext or ActorProfileContext succeed.
            return DocumentObjectKey(documentContext.GetType(), documentIdHash);
        }

        public string DocumentObjectKey(V09.Documents.DocumentContext documentContext, byte[] documentIdHash)
        {
            // Maps the V09 context types onto the current ones, so documents from both versions
            // share one key space. Any type that is not the V09 state or activity profile context
            // is keyed as an actor profile.
            var type = documentContext.GetType();
            if (type == typeof (V09.Documents.StateContext))
                return DocumentObjectKey(typeof (StateContext), documentIdHash);
            if (type == typeof(V09.Documents.ActivityProfileContext))
                return DocumentObjectKey(typeof(ActivityProfileContext), documentIdHash);
            return DocumentObjectKey(typeof(ActorProfileContext), documentIdHash);
        }

        #endregion

        #region Attachment

        public string AttachmentKey(string attachmentId)
        {
            return GenerateXapiKey(AttachmentKeyParts(attachmentId));
        }

        public static string[] AttachmentKeyParts(string attachmentId)
        {
            // Shards by the first two characters: id "ab12" gives "attachments/ab/ab12". An id
            // shorter than two characters makes Substring throw ArgumentOutOfRangeException.
            return new[] { "attachments", attachmentId.Substring(0, 2), attachmentId };
        }
        #endregion

        #region Continue Token

        public string ContinueTokenObjectKey(string continueToken)
        {
            return GenerateXapiKey("continue-tokens", continueToken);
        }
        #endregion

        #region Metadata
        public static string MetadataFetchRecordRoot
        {
            get { return GenerateXapiKey("metadata-fetch-record"); }
        }
        public string MetadataFetchRecordKey(string metadataUrl)
        {
            // The URL is hashed like an activity id but gets no version segment, so this key does
            // not depend on TinCanVersionFamily.
            return Join(MetadataFetchRecordRoot, UriHash(metadataUrl));
        }

        #endregion

        #region Launch Link
        public string LaunchLinkKey(string scormPackageId)
        {
            return GenerateXapiKey("launch", scormPackageId);
        }
        #endregion

        #region Generated Package Activity Ids
        public string GeneratedActivityIdKey(string scormPackageId)
        {
            // Not under the xapi root: package id "p1" gives "ScormPkgTinCanActivityID-p1".
            return GeneratedActivityIdPrefix2014 + scormPackageId;
        }
        #endregion
    }

}
