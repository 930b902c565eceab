/*
 * Holds a destination's LTI 1.3 configuration as plain settable properties; DestinationDAO
 * deserializes it from a destination's decrypted additional-info JSON when that JSON carries its
 * LTI 1.3 configuration key.
 */
using System;
using NodaTime;

namespace com.torsanor.scormengine.dispatch {
    public class Lti13DestinationPersistedConfiguration {
        public const String Type = "Lti13ToolConfig";

        public string ClientId { get; set; }

        public string PlatformIssuer { get; set; }

        public string DeploymentId { get; set; }

        public string PlatformJsonWebKeySetUrl { get; set; }

        public string PlatformOpenIdConnectAuthorizationUrl { get; set; }

        public string PlatformAccessTokenUrl { get; set; }

        public string PrivateKey { get; set; }

        public string PublicKey { get; set; }

        public string OldPrivateKey { get; set; }

        public string OldPublicKey { get; set; }

        /// <summary>
        /// Nullable, so a configuration with no old key expiry deserializes with null here.
        /// </summary>
        public ZonedDateTime? OldKeyExpiry { get; set; }
    }
}
