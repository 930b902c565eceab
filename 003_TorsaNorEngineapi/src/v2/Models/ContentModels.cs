/*
 * Plain data classes for course content in API v2: course metadata, metadata sent with a media
 * file import, LTI link metadata with its context and custom parameters, plugin version and
 * information, a course's activity tree, item/value pairs, a permission set and an LTI 1.3
 * platform configuration. The classes only hold data; none validates or fills in its values, and
 * every value-typed member is nullable. CourseActivitySchema nests itself through Children, and
 * LtiLinkMetadataSchema composes a context and a list of ItemValuePairSchema.
 */
using System.Collections.Generic;

namespace TorsaNor.Engine.api.v2.Models
{
    /// <summary>Course metadata as the API reports it (from the package's or a connector's metadata).</summary>
    public class MetadataSchema
    {
        public string Title { get; set; }

        public string TitleLanguage { get; set; }

        public string Description { get; set; }

        public string DescriptionLanguage { get; set; }

        public string Duration { get; set; }

        public string TypicalTime { get; set; }

        public List<string> Keywords { get; set; }

        /// <summary>
        /// Typed object, so its shape is whatever the producer puts in, and readers must inspect it
        /// at run time.
        /// </summary>
        public object PluginSpecificMetadata { get; set; }
    }

    /// <summary>Metadata sent with a media file (or fetched file) import; the importer fills defaults for the missing values.</summary>
    public class MediaFileMetadataSchema
    {
        public string Title { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable, so null marks a duration that was not given.
        /// </summary>
        public int? EstimatedDuration { get; set; }

        public string ContentLanguage { get; set; }

        public string MoveOn { get; set; }

        public string ActivityType { get; set; }

        public string Cmi5PublisherId { get; set; }

        public string XAPIActivityId { get; set; }
    }

    public class LtiLinkMetadataSchema
    {
        public string Description { get; set; }

        public LtiLinkMetadataSchemaContext Context { get; set; }

        /// <summary>
        /// A list of pairs rather than a dictionary, so order is kept and the same Item may appear
        /// more than once.
        /// </summary>
        public List<ItemValuePairSchema> CustomParameters { get; set; }
    }

    /// <summary>The LTI context (course) a link is launched in.</summary>
    public class LtiLinkMetadataSchemaContext
    {
        public string ContextId { get; set; }

        /// <summary>
        /// A list, so one context can carry several type values.
        /// </summary>
        public List<string> ContextType { get; set; }

        public string ContextTitle { get; set; }

        public string ContextLabel { get; set; }
    }

    public class PluginVersionSchema
    {
        public string Plugin { get; set; }

        public string Engine { get; set; }
    }

    public class PluginInformationSchema
    {
        public PluginVersionSchema Version { get; set; }

        /// <summary>
        /// Typed object, like PluginSpecificMetadata, with no fixed shape.
        /// </summary>
        public object Info { get; set; }

        public string PluginType { get; set; }

        /// <summary>
        /// Nullable, so an unreported state is distinct from false.
        /// </summary>
        public bool? Installed { get; set; }
    }

    /// <summary>One activity of a course's activity tree.</summary>
    public class CourseActivitySchema
    {
        public string Href { get; set; }

        public string ExternalIdentifier { get; set; }

        public string ItemIdentifier { get; set; }

        public string ResourceIdentifier { get; set; }

        public ActivityTypeEnum? ActivityType { get; set; }

        /// <summary>
        /// A string here, while the v2 StaticPropertiesSchema holds the passing score as double?.
        /// </summary>
        public string ScaledPassingScore { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Nests this same class; a leaf may hold null or an empty list.
        /// </summary>
        public List<CourseActivitySchema> Children { get; set; }
    }

    public class ItemValuePairSchema
    {
        public string Item { get; set; }

        public string Value { get; set; }
    }

    public class PermissionsSchema
    {
        /// <summary>
        /// Scopes is a list of strings; the tenant, registration and course ids beside it are
        /// separate optional strings that the class does not check against each other.
        /// </summary>
        public List<string> Scopes { get; set; }

        public string TenantName { get; set; }

        public string RegistrationId { get; set; }

        public string CourseId { get; set; }
    }

    public class Lti13PlatformConfigurationSchema
    {
        /// <summary>
        /// Every LTI 1.3 value, the URLs and endpoint included, is a plain string with no format
        /// check here.
        /// </summary>
        public string ClientId { get; set; }

        public string PlatformIssuerIdentifier { get; set; }

        public string DeploymentId { get; set; }

        public string JsonWebKeySetUrl { get; set; }

        public string OidcAuthorizationEndpoint { get; set; }

        public string AccessTokenUrl { get; set; }
    }
}
