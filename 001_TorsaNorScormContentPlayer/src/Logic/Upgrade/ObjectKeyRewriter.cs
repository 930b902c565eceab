using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    /// <summary>
    /// Translates old (2014) data model object store keys to their modern (2015) equivalents.
    /// </summary>
    public class ObjectKeyRewriter
    {
        public const string Prefix2014 = "tincan";
        public const string DomainSeparator = "/";
        
        public const string ScormCloudPrefix = "object-storage/scorm-com/";

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (ObjectKeyMapper));
        private static readonly ICollection<Regex> SkippableRowRegexes = new List<Regex>();
        private readonly ITenancyHelper _tenancyHelper;

        static ObjectKeyRewriter()
        {
            // Keys that end in ":PROGRESS", or start with one of these prefixes, are treated as
            // rows the key conversion can skip.
            string[] patterns = { ":PROGRESS$", "^UploadToken", "^CourseManifest", "^ImportJob",
                                "^dispatch/pipeurl/", "^dispatch/redirect/"};
            foreach (string pattern in patterns)
            {
                SkippableRowRegexes.Add(new Regex(pattern));
            }
        }

        public static bool IsSkippableLwsOr20141DispatchRow(string objectKey)
        {
            foreach (Regex regex in SkippableRowRegexes)
            {
                if(regex.IsMatch(objectKey))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// The old location is the "tincan" prefix followed by the attachment key parts joined with
        /// "/".
        /// </summary>
        public static string Get2014AttachmentKey(string attachmentId)
        {
            string[] parts = ObjectKeyMapper.AttachmentKeyParts(attachmentId);
            return Prefix2014 + DomainSeparator + string.Join("/", parts);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tenancyHelper">A reference to the tenancy repository to look up tenant names</param>
        public ObjectKeyRewriter(ITenancyHelper tenancyHelper)
        {
            _tenancyHelper = tenancyHelper;
        }

        /// <summary>
        /// Returns the appropriate modern object key for a 2014-generated key.
        /// </summary>
        /// <param name="currentTenantId"></param>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        public ObjectKeyInfo ConvertToModernKey(int currentTenantId, string objectKey)
        {
            if (string.IsNullOrEmpty(objectKey))
            {
                // Both null and empty keys throw here.
                throw new ArgumentNullException("objectKey");
            }

            if (objectKey.StartsWith("okm-2015/") || objectKey.StartsWith("sokm/2016/"))
            {
                // we already have it in the new format, we're all done
                return new ObjectKeyInfo(currentTenantId, objectKey);
            }

            // The prefix is stripped first so that the checks below also match prefixed keys.
            if (objectKey.StartsWith(ScormCloudPrefix))
            {
                objectKey = objectKey.Substring(ScormCloudPrefix.Length);
            }

            ObjectKeyInfo keyInfo;
            if (objectKey.StartsWith("tincan/"))
            {
                // Splitting into at most 3 parts keeps any further slashes inside the third
                // component. For example, "tincan/acme/a/b" gives "tincan", "acme", "a/b".
                string[] components = objectKey.Split(new [] { "/" }, 3, StringSplitOptions.None);
                if (components.Length >= 3)
                {
                    // 2014 xAPI, convert it
                    if (components[1] == "attachments")
                    {
                        // xapi attachment, need to special case
                        string attachmentId = components[2].Substring(3);
                        keyInfo = new ObjectKeyInfo(currentTenantId, new ObjectKeyMapper().AttachmentKey(attachmentId));
                    }
                    else
                    {
                        // standard statement or agent profile 
                        if (components[1].Length > _tenancyHelper.TenantRepository.MaxTenantNameLength)
                        {
                            // Clearly not a valid tenant name. Log it and return
                            Logger.WarningFormat("Could not convert {0} to tenant name because it is too large. It is likely an invalid tenant name.", objectKey);
                            return new ObjectKeyInfo(currentTenantId, objectKey);
                        }
                        
                        int tenantId = currentTenantId;
                        // An empty tenant segment, as in "tincan//x", falls back to the current
                        // tenant.
                        if (!string.IsNullOrEmpty(components[1])) 
                        {
                            //if we've got a tenant name look up the id
                            tenantId = _tenancyHelper.GetTenantIdFromTenantName(components[1]);
                        }
                        
                        keyInfo = new ObjectKeyInfo(tenantId, ObjectKeyMapper.GenerateXapiKey(components[2]));
                    }
                    return keyInfo;
                }
                // otherwise we don't know what to do
            }

            const string scormPkgPrefixLegacy = "ScormPkgTinCanActivityID-";
            if (objectKey.StartsWith(scormPkgPrefixLegacy))
            {
                string id = objectKey.Substring(scormPkgPrefixLegacy.Length);
                // it's sometimes current tenant (e.g., 2014.3.0 multi-tenant) and sometimes not (single tenant)
                int tenantId = currentTenantId != 0 && currentTenantId != -2 ? currentTenantId : _tenancyHelper.GetTenantIdFromScormPackageId(id);

                return new ObjectKeyInfo(tenantId, objectKey);
            }

            string[] keyParts = objectKey.Split('|');
            // The "launch" match ignores case. For example, "acme|123|LAUNCH" gives tenant acme
            // and a launch-link key for 123.
            if (keyParts.Length == 3 && keyParts[2].ToLowerInvariant() == "launch")
            {
                int tenantId = _tenancyHelper.GetTenantIdFromTenantName(keyParts[0]);
                return new ObjectKeyInfo(tenantId, new ObjectKeyMapper().LaunchLinkKey(keyParts[1]));
            }

            Logger.WarningFormat("Could not convert {0} to modern object store data model", objectKey);
            return new ObjectKeyInfo(currentTenantId, objectKey);  // Return what was given
        }

        /// <summary>
        /// Returns the appropriate modern object key for a 2014-generated key, unless no
        /// associated tenant can be determined, in which case it returns null.
        /// </summary>
        /// <param name="objectKey"></param>
        /// <returns></returns>
        public ObjectKeyInfo ConvertToModernKey(string objectKey)
        {
            // Uses -2 as a tenant id no lookup returns, so the result is null only when no step
            // resolved a tenant. Keys whose tenant comes from a lookup return non-null.
            ObjectKeyInfo info = ConvertToModernKey(-2, objectKey); // -2 as a default wouldn't and couldn't happen
            return (info.TenantId != -2) ? info : null;
        }
    }

    /// <summary>
    /// simple pair type for our result type
    /// </summary>
    public class ObjectKeyInfo
    {
        public string Key;
        public int TenantId;
        
        public ObjectKeyInfo(int tenantId, string key)
        {
            TenantId = tenantId;
            // Keys are always lower-cased here, so callers compare them in lower case. A null key
            // throws at this point.
            Key = key.ToLowerInvariant();
        }
    }
}
