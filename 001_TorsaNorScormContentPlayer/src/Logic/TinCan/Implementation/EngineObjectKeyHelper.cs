/*
 * Normalizes object store keys to lower case. For keys that end in a SHA-1 hash under certain
 * roots, it also offers the same key with the hash upper-cased as an alternative lookup. Which
 * roots qualify depends on repair flags read from the system settings on each check.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation {
    public class EngineObjectKeyHelper : IObjectKeyHelper {
        /// <summary>
        /// Matches a final path segment of exactly 40 lowercase hex characters; keys are lowered
        /// before testing, so mixed-case hashes match too.
        /// </summary>
        private static readonly Regex EndsWithSha1Regex = new Regex("/[0-9a-f]{40}$");

        public string InvariantKey(string key) {
            return key.ToLowerInvariant();
        }

        private static bool CouldUpperCaseHashKeyExist(string invariantKey) {

            // Keys without a trailing hash return here, before the system settings are read.
            if (!EndsWithSha1Regex.IsMatch(invariantKey)) {
                return false;
            }

            ISystemSettings engineSettings = ConfigurationManager.GetSystemSettings();
            IFlags<ObjectKeyRepairTypes> repairs = engineSettings.XapiObjectStoreRepairs;

            //Metadata and Activities are both URI-hashed
            if (repairs.IsSet(ObjectKeyRepairTypes.UriHashCase)) {
                if (invariantKey.StartsWith(ObjectKeyMapper.ActivityObjectRoot) ||
                    invariantKey.StartsWith(ObjectKeyMapper.MetadataFetchRecordRoot)) {
                    return true;
                }
            }

            //State, Actor Profiles, Activity Profiles are all doc-hashed
            if (repairs.IsSet(ObjectKeyRepairTypes.DocumentHashCase)) {
                if (invariantKey.StartsWith(ObjectKeyMapper.StateDocumentRoot) ||
                    invariantKey.StartsWith(ObjectKeyMapper.ActivityProfileRoot) ||
                    invariantKey.StartsWith(ObjectKeyMapper.ActorProfileRoot)) {
                    return true;
                }
            }

            return false;
        }

        public IList<string> AlternativeKeys(string key) {
            IList<string> list = new List<string>();

            // Lowering first makes the regex test and the root prefix checks case-insensitive.
            key = InvariantKey(key);

            if (!CouldUpperCaseHashKeyExist(key)) {
                return list;
            }

            // Example: a key ending "/3fa9...c1" yields one alternative that is the same key
            // ending "/3FA9...C1"; only the last segment changes.
            var parts = key.Split('/');
            //grab the last part of the split string (the SHA1 hash) and 
            //convert that to upper case.
            parts[parts.Length - 1] = parts[parts.Length - 1].ToUpperInvariant();

            list.Add(string.Join("/", parts));

            return list;
        }
    }
}
