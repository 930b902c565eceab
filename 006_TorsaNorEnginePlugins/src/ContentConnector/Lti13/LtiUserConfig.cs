/*
 * Plain settable property holders for LTI 1.3 data: tool settings, platform key material with a
 * slot for a previous key pair and its expiry, per-instance platform endpoints and identifiers,
 * and a link to import with its title and metadata. They hold no logic, so each value is whatever
 * the caller assigns, null included.
 */
using System;

namespace TorsaNor.Engine.Plugins.ContentConnector.Lti13
{
    public class LtiUserConfig
    {
        public String ToolPublicKey { get; set; }
        public String ToolOidcLoginInitiationsEndpoint { get; set; }
        public String[] ToolOidcLaunchRedirectUris { get; set; }
    }

    public class LtiInternalConfig
    {
        public String PlatformPrivateKey { get; set; }
        public String PlatformPublicKey { get; set; }
        public String OldPlatformPrivateKey { get; set; }
        public String OldPlatformPublicKey { get; set; }
        /// <summary>
        /// Nullable, so null means no expiry is set for the old key pair.
        /// </summary>
        public NodaTime.ZonedDateTime? OldKeyExpiry { get; set; }
        public String ToolClientId { get; set; }
    }

    public class LtiInstanceConfig
    {
        public String ToolClientId { get; set; }
        public String OidcAuthorizationUrl { get; set; }
        public String JwksEndpoint { get; set; }
        public String Issuer { get; set; }
        public String DeploymentId { get; set; }
        public String AccessTokenUrl { get; set; }
    }

    public class LtiLinkImportInfo
    {
        public String Url { get; set; }
        public String Title { get; set; }
        public TorsaNor.Engine.api.v2.Models.LtiLinkMetadataSchema LtiMetadata { get; set; }
    }
}
