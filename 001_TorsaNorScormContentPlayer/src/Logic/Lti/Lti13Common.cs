/*
 * Holds the claim names, message type, version string and sizes shared by the LTI 1.3 code, plus
 * two small field-only classes shaped like the launch-presentation and tool-platform claims. All
 * of these fields are public static but not readonly, so any code can reassign them.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Lti
{
    public class Lti13Common
    {
        #region constructor and constants
        /// <summary>
        /// The LTI-specific claims are keyed by full URIs, while the standard JWT claims further
        /// down use short names. A lookup only matches when it uses the exact string.
        /// </summary>
        public static string LAUNCH_PRESENTATION_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/launch_presentation";
        public static string RESOURCE_LINK_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/resource_link";
        public static string DEPLOYMENT_ID_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/deployment_id";
        public static string URL_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/target_link_uri";
        public static string CONTEXT_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/context";
        public static string LTI_VERSION_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/version";
        public static string LTI_MESSAGE_TYPE_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/message_type";
        public static string PLATFORM_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/tool_platform";
        public static string ROLES_CLAIM = "https://purl.imsglobal.org/spec/lti/claim/roles";
        public static string CUSTOM_CLAIMS = "https://purl.imsglobal.org/spec/lti/claim/custom";
        /// <summary>
        /// Unlike the keys around it, this one is a bare name rather than a URI.
        /// </summary>
        public static string CULTURE_CODE = "locale";
        public static string GRADING_CLAIM = "https://purl.imsglobal.org/spec/lti-ags/claim/endpoint";

        public static string RESOURCE_LINK_REQUEST = "LtiResourceLinkRequest";
        public static string LTI_13_VERSION = "1.3.0";

        /// <summary>
        /// These are the registered JWT claim names: issuer, audience, subject, expiry, issued-at,
        /// authorized party and nonce.
        /// </summary>
        public static string ISSUER_IDENTIFIER_CLAIM = "iss";
        public static string AUDIENCE_CLAIM = "aud";
        public static string SUBJECT_IDENTIFIER_CLAIM = "sub";
        public static string EXPIRY_CLAIM = "exp";
        public static string ISSUED_AT_CLAIM = "iat";
        public static string AUTHORIZED_PARTY_CLAIM = "azp";
        public static string NONCE_CLAIM = "nonce";

        /// <summary>
        /// These are OpenID Connect profile claim names that carry the learner's name.
        /// </summary>
        public static string LEARNER_FIRST_NAME = "given_name";
        public static string LEARNER_LAST_NAME = "family_name";
        public static string LEARNER_FULL_NAME = "name";

        public static int DEFAULT_KEY_SIZE = 2048;
        public static int STATE_PARAM_BYTES = 16;

        #endregion

        #region Lti13 Classes

        /// <summary>
        /// The field names follow the claim's JSON member spelling, such as return_url, rather than
        /// C# casing.
        /// </summary>
        public class LaunchPresentationClaimInfo
        {
            public string return_url;
        }

        public class PlatformInstanceClaimInfo
        {
            public string guid;
            public string contact_email;
            public string description;
            public string name;
            public string url;
            public string product_family_code;
            public string version;
        }

        #endregion
    }
}
