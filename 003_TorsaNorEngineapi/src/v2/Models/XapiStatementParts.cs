/*
 * Classes that mirror the parts of an xAPI statement: the actor as agent or group, its account,
 * activities with their definitions, attachments, and the context with its context activities.
 * They also include the shape for posting a new xAPI credential. They only hold values, and
 * XapiContext points to XapiAgentGroup for instructor and team and to XapiActivity lists through
 * XapiContextActivity. Language maps are string-to-string dictionaries and extensions are
 * string-to-object dictionaries, so any extension value fits.
 */
using System.Collections.Generic;

namespace TorsaNor.Engine.api.v2.Models
{
    /// <summary>
    /// An xAPI actor: an agent, or a group with members. Filled by XapiStatementsHelper.ConvertActor.
    /// </summary>
    public class XapiAgentGroup
    {
        /// <summary>
        /// An enum here, whereas XapiActivity.ObjectType is a plain string.
        /// </summary>
        public ObjectTypeEnum? ObjectType { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Mbox, MboxSha1sum, Openid and Account are alternative identifiers in xAPI; nothing in
        /// this class requires exactly one of them.
        /// </summary>
        public string Mbox { get; set; }

        public string MboxSha1sum { get; set; }

        public string Openid { get; set; }

        public XapiAccount Account { get; set; }

        /// <summary>
        /// Self-referencing, so group members use this same type.
        /// </summary>
        public List<XapiAgentGroup> Member { get; set; }
    }

    public class XapiAccount
    {
        public string HomePage { get; set; }

        public string Name { get; set; }
    }

    public class XapiActivity
    {
        public string ObjectType { get; set; }

        public string Id { get; set; }

        public XapiActivityDefinition Definition { get; set; }
    }

    public class XapiActivityDefinition
    {
        /// <summary>
        /// Language maps are keyed by language tag, for example "en-US" mapped to the display text.
        /// </summary>
        public Dictionary<string, string> Name { get; set; }

        public Dictionary<string, string> Description { get; set; }

        public string Type { get; set; }

        public string MoreInfo { get; set; }

        public Dictionary<string, object> Extensions { get; set; }

        public string InteractionType { get; set; }

        /// <summary>
        /// Which of the component lists below apply depends on InteractionType in xAPI; all of them
        /// start null.
        /// </summary>
        public List<string> CorrectResponsesPattern { get; set; }

        public List<XapiInteractionComponent> Choices { get; set; }

        public List<XapiInteractionComponent> Scale { get; set; }

        public List<XapiInteractionComponent> Source { get; set; }

        public List<XapiInteractionComponent> Target { get; set; }

        public List<XapiInteractionComponent> Steps { get; set; }
    }

    public class XapiAttachment
    {
        public string UsageType { get; set; }

        public Dictionary<string, string> Display { get; set; }

        public Dictionary<string, string> Description { get; set; }

        public string ContentType { get; set; }

        /// <summary>
        /// An int?, so a length can be at most int.MaxValue bytes.
        /// </summary>
        public int? Length { get; set; }

        public string Sha2 { get; set; }

        public string FileUrl { get; set; }
    }

    public class XapiContext
    {
        public string Registration { get; set; }

        public XapiAgentGroup Instructor { get; set; }

        public XapiAgentGroup Team { get; set; }

        /// <summary>
        /// Parent, Grouping, Category and Other each hold a list of activities.
        /// </summary>
        public XapiContextActivity ContextActivities { get; set; }

        public string Revision { get; set; }

        public string Platform { get; set; }

        public string Language { get; set; }

        public XapiStatementReference Statement { get; set; }

        public Dictionary<string, object> Extensions { get; set; }
    }

    public class XapiContextActivity
    {
        public List<XapiActivity> Parent { get; set; }

        public List<XapiActivity> Grouping { get; set; }

        public List<XapiActivity> Category { get; set; }

        public List<XapiActivity> Other { get; set; }
    }

    /// <summary>Wraps the credential's authentication type; set by name through EnumUtilities.SetEnum.</summary>
    public class XapiCredentialAuthTypeSchema
    {
        public XapiCredentialAuthTypeEnum? XapiCredentialAuthType { get; set; }
    }

    /// <summary>Wraps the credential's permission level; set by name through EnumUtilities.SetEnum.</summary>
    public class XapiCredentialPermissionsLevelSchema
    {
        public XapiCredentialPermissionsLevelEnum? XapiCredentialPermissionsLevel { get; set; }
    }

    /// <summary>A new xAPI credential as posted; the read-back shape is XapiCredentialSchema.</summary>
    public class XapiCredentialPostSchema
    {
        public string Name { get; set; }

        public string Info { get; set; }

        public string Secret { get; set; }

        public bool? IsEnabled { get; set; }

        /// <summary>
        /// Auth and PermissionsLevel are wrapper objects around the enums, so each arrives as a
        /// nested object.
        /// </summary>
        public XapiCredentialAuthTypeSchema Auth { get; set; }

        public XapiCredentialPermissionsLevelSchema PermissionsLevel { get; set; }
    }
}
