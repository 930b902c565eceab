/*
 * Request and response shapes for the v2 service endpoints. They cover ping and about data, user
 * counts, launch links and launch history, and setting listings with their metadata. They also
 * cover the LTI reporter and LTI 1.3 tool configuration, key sets, dispatch, connector and tenant
 * updates, tokens, PII deletion jobs and player results. Every type only holds values and nests
 * others where a response groups them, as AboutSchema holds AboutPlayerSchema and
 * SettingListSchema holds SettingItem and SettingMetadata. Nullable value types let a field be
 * absent rather than zero or false. Single-value types such as StringResultSchema or
 * LaunchLinkSchema wrap one string in an object with a named member.
 */
using System.Collections.Generic;
using NodaTime;

namespace TorsaNor.Engine.api.v2.Models
{
    public class PingSchema
    {
        public string ApiMessage { get; set; }

        /// <summary>
        /// A string, unlike the ZonedDateTime times used elsewhere here, so its format is whatever
        /// the producer writes.
        /// </summary>
        public string CurrentTime { get; set; }

        public string DatabaseMessage { get; set; }
    }

    public class PlayerInfoSchema
    {
        public string Version { get; set; }

        public string ExportedHash { get; set; }

        public string Path { get; set; }
    }

    public class AboutPlayerSchema
    {
        public PlayerInfoSchema Legacy { get; set; }

        public PlayerInfoSchema Modern { get; set; }
    }

    public class AboutSchema
    {
        public string Version { get; set; }

        public string Platform { get; set; }

        public string Distribution { get; set; }

        public string Integration { get; set; }

        public AboutPlayerSchema Player { get; set; }

        public List<string> ValidScopes { get; set; }

        public List<PluginInformationSchema> Plugins { get; set; }

        public List<ConnectorTypeSchema> ContentConnectorTypes { get; set; }
    }

    /// <summary>
    /// Serves both as the combined figure and as each tenant's entry in UserCountSummarySchema.
    /// </summary>
    public class UserCountDetailSchema
    {
        public string TenantName { get; set; }

        public int? Total { get; set; }

        public int? Dispatched { get; set; }

        public int? NonDispatched { get; set; }
    }

    public class UserCountSummarySchema
    {
        public UserCountDetailSchema CombinedTenants { get; set; }

        public List<UserCountDetailSchema> ByTenant { get; set; }
    }

    public class StringResultSchema
    {
        public string Result { get; set; }
    }

    public class TitleSchema
    {
        public string Title { get; set; }
    }

    public class LaunchLinkSchema
    {
        public string LaunchLink { get; set; }
    }

    public class LaunchPageResponseSchema
    {
        public string LaunchUrl { get; set; }
    }

    /// <summary>
    /// ExitTime and LastRuntimeUpdate are nullable, so a launch lacking them holds null instead of
    /// a default date.
    /// </summary>
    public class LaunchHistorySchema
    {
        public string Id { get; set; }

        public int? Instance { get; set; }

        public string LaunchHistoryId { get; set; }

        public ZonedDateTime? LaunchTime { get; set; }

        public ZonedDateTime? ExitTime { get; set; }

        public CompletionStatusEnum? CompletionStatus { get; set; }

        public SuccessStatusEnum? SuccessStatus { get; set; }

        public ScoreSchema Score { get; set; }

        public double? TotalSecondsTracked { get; set; }

        public string HistoryLog { get; set; }

        public ZonedDateTime? LastRuntimeUpdate { get; set; }
    }

    public class LaunchHistoryListSchema
    {
        public List<LaunchHistorySchema> LaunchHistory { get; set; }
    }

    /// <summary>One setting with the value in force at the level asked about.</summary>
    public class SettingItem
    {
        public string Id { get; set; }

        public string EffectiveValue { get; set; }

        public EffectiveValueSourceEnum? EffectiveValueSource { get; set; }

        public string EffectiveValueSourceLevel { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The definition's type, default, fallback, level and allowed values, kept apart from the
        /// effective value above.
        /// </summary>
        public SettingMetadata Metadata { get; set; }
    }

    /// <summary>What the engine's setting definition says about a setting.</summary>
    public class SettingMetadata
    {
        public string DataType { get; set; }

        public string Default { get; set; }

        public string Fallback { get; set; }

        public string Level { get; set; }

        public string SettingDescription { get; set; }

        /// <summary>
        /// SettingValidValue.ToString joins value and description: Value "true" with
        /// ValueDescription "Enabled" gives "true: Enabled".
        /// </summary>
        public List<SettingValidValue> ValidValues { get; set; }

        public List<string> LearningStandards { get; set; }
    }

    public class SettingListSchema
    {
        public List<SettingItem> SettingItems { get; set; }
    }

    public class OAuthCredentialsSchema
    {
        public string ConsumerKey { get; set; }

        public string SharedSecret { get; set; }
    }

    /// <summary>
    /// Credentials nests OAuthCredentialsSchema, whose key and secret are plain strings.
    /// </summary>
    public class LtiReporterSchema
    {
        public string SourcedId { get; set; }

        public string Version { get; set; }

        public string OutcomeUrl { get; set; }

        public OAuthCredentialsSchema Credentials { get; set; }
    }

    public class LtiReporterIdSchema
    {
        public string LtiReporterId { get; set; }
    }

    public class Lti13ToolConfigurationSchema
    {
        public string PublicKey { get; set; }

        public string JsonWebKeySetUrl { get; set; }

        public string OidcLoginInitiationsUrl { get; set; }

        public string RedirectUri { get; set; }
    }

    /// <summary>
    /// One entry of JsonWebKeySetSchema.Keys; every member is a string.
    /// </summary>
    public class JsonWebKeySetSchemaKeys
    {
        public string Alg { get; set; }

        public string E { get; set; }

        public string Kid { get; set; }

        public string Kty { get; set; }

        public string N { get; set; }

        public string Use { get; set; }
    }

    public class JsonWebKeySetSchema
    {
        public List<JsonWebKeySetSchemaKeys> Keys { get; set; }
    }

    public class RotateKeysSchema
    {
        public ZonedDateTime? Expiry { get; set; }
    }

    /// <summary>
    /// Every member is nullable, so a request can carry any subset of them.
    /// </summary>
    public class UpdateDispatchSchema
    {
        public bool? AllowNewRegistrations { get; set; }

        public bool? Instanced { get; set; }

        public int? RegistrationCap { get; set; }

        public ZonedDateTime? ExpirationDate { get; set; }

        public bool? Enabled { get; set; }
    }

    public class UpdateConnectorSchema
    {
        /// <summary>
        /// Typed object, so any configuration shape binds here; this type checks none of it.
        /// </summary>
        public object Configuration { get; set; }

        public bool? Enabled { get; set; }
    }

    public class RefreshConnectorResultSchema
    {
        public string ConnectorId { get; set; }

        public string ConnectorPluginName { get; set; }

        public RefreshStatusEnum? RefreshStatus { get; set; }

        public int? UpdatedItems { get; set; }

        public string Message { get; set; }
    }

    public class RefreshConnectorResultListSchema
    {
        public List<RefreshConnectorResultSchema> Results { get; set; }
    }

    public class TenantSchema
    {
        public string Name { get; set; }

        public bool? Active { get; set; }
    }

    public class TenantListSchema
    {
        public List<TenantSchema> Tenants { get; set; }
    }

    /// <summary>
    /// Same three members as TokenInfoSchema: permissions, an optional expiry and extra item-value
    /// pairs.
    /// </summary>
    public class TokenRequestSchema
    {
        public PermissionsSchema Permissions { get; set; }

        public ZonedDateTime? Expiry { get; set; }

        public List<ItemValuePairSchema> AdditionalValues { get; set; }
    }

    public class TokenInfoSchema
    {
        public PermissionsSchema Permissions { get; set; }

        public ZonedDateTime? Expiry { get; set; }

        public List<ItemValuePairSchema> AdditionalValues { get; set; }
    }

    public class PIIDeletionRequestSchema
    {
        public List<string> LearnerIds { get; set; }

        /// <summary>
        /// Agents are untyped objects, while learners are named by string ids.
        /// </summary>
        public List<object> Agents { get; set; }
    }

    /// <summary>
    /// Carries only the JobId; PIIDeletionResultSchema pairs a JobId with a message and a
    /// JobStatus.
    /// </summary>
    public class PIIDeletionRequestResultSchema
    {
        public string JobId { get; set; }
    }

    public class PIIDeletionResultSchema
    {
        public string JobId { get; set; }

        public string Message { get; set; }

        public JobStatusEnum? JobStatus { get; set; }
    }

    public class PlayerConfigurationResultsSchema
    {
        public string LegacyData { get; set; }

        public int? RegistrationInstance { get; set; }

        public int? CourseVersion { get; set; }
    }

    /// <summary>
    /// Names its registration by id, instance and sequence, and carries LegacyData as a string, as
    /// PlayerConfigurationResultsSchema does.
    /// </summary>
    public class PlayerResultsSchema
    {
        public string RegistrationId { get; set; }

        public int? Instance { get; set; }

        public int? Sequence { get; set; }

        public bool? IsExitPlayer { get; set; }

        public string LegacyData { get; set; }
    }
}

namespace TorsaNor.Engine.api.v2.Models
{
    /// <summary>How an imported asset file may replace a stored one (ApiImportAsset reads the lower-cased name).</summary>
    public enum UpdatePolicy
    {
        /// <summary>
        /// Member names are lower case, so each reads as its own policy string; renaming one
        /// changes the name ApiImportAsset reads.
        /// </summary>
        reject,
        strict,
        lax
    }
}
