/*
 * Declares, inside the partial settings class, the interface that lists the settings of an upgrade
 * run as readable and writable properties. The members describe shape only: paired source and
 * target database settings, batch and thread tuning, schema and external-key column lists,
 * deduplication queries and indexes, audit, cleanup and drop switches, and phase skipping. No
 * defaults or validation appear here, so whatever implements it decides storage and checking for
 * each value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public partial class GeneratedUpgradeConfigurationSettings : BaseConfigurationSettings
    {
        /// <summary>
        /// Every member has both get and set, so an implementer must accept assignment after
        /// construction as well as reads.
        /// </summary>
        public interface IUpgradeSettings
        {
            /// <summary>
            /// The source group and the target group mirror each other member for member: engine,
            /// system and tenant connection strings, schema, and a data helper's assembly and class
            /// names.
            /// </summary>
            string SourceDataPersistenceEngine { get; set; }
            string SourceSystemDatabaseConnectionString { get; set; }
            string SourceTenantDatabaseConnectionString { get; set; }
            string SourceDatabaseSchema { get; set; }
            string SourceDataHelperAssemblyName { get; set; }
            string SourceDataHelperClassName { get; set; }
            string TargetDataPersistenceEngine { get; set; }
            string TargetSystemDatabaseConnectionString { get; set; }
            string TargetTenantDatabaseConnectionString { get; set; }
            string TargetDatabaseSchema { get; set; }
            string TargetDataHelperAssemblyName { get; set; }
            string TargetDataHelperClassName { get; set; }
            string TargetTenant { get; set; }
            string PackageToTenantQuery { get; set; }
            int TenantIdCacheSize { get; set; }
            string ZeroTenantOverride { get; set; }
            bool UpgradeSystemTables { get; set; }
            bool UpgradeTenantTables { get; set; }
            int BatchSize { get; set; }
            /// <summary>
            /// A keyed map of int values sits beside the single BatchSize; how keys are matched is
            /// not fixed by this interface.
            /// </summary>
            IDictionary<string,int> BatchSizeOverrides { get; set; }
            int MaxProcessingQueueSize { get; set; }
            /// <summary>
            /// Thread counts follow the same pattern of a map of keyed values next to a multiplier
            /// and per-stage counts.
            /// </summary>
            IDictionary<string,int> ThreadCountOverrides { get; set; }
            int ThreadCountMultiplier { get; set; }
            int DatabaseReadThreads { get; set; }
            int ProcessingThreads { get; set; }
            int DatabaseWriteThreads { get; set; }
            int FilesystemThreads { get; set; }
            bool OnlineIndexingSupported { get; set; }
            NullableDateTime RowCopyStartAfter { get; set; }
            string AwsSecretKey { get; set; }
            string AwsSecretId { get; set; }
            string S3BucketName { get; set; }
            string S3RegionName { get; set; }
            bool FailOnMissingXapiStatements { get; set; }
            bool CleanUpFileStore { get; set; }
            bool SkipXapiSandboxes { get; set; }
            bool DropObsoleteTables { get; set; }
            string CustomTargetSchema { get; set; }
            bool DropExternalForeignKeys { get; set; }
            /// <summary>
            /// Column lists are string arrays, so null and an empty array are distinct values an
            /// implementer may receive.
            /// </summary>
            string[] ExternalPackageKeyColumns { get; set; }
            string[] ExternalRegistrationKeyColumns { get; set; }
            string[] ExtraPackageColumns { get; set; }
            string[] ExtraRegistrationColumns { get; set; }
            bool HaltOnSchemaValidationErrors { get; set; }
            bool IncludeApiIntegration { get; set; }
            bool ValidateIntegrationColumns { get; set; }
            string IntegrationToApiRegistrationIdQuery { get; set; }
            string IntegrationToApiCourseIdQuery { get; set; }
            string RegistrationToApiLearnerQuery { get; set; }
            bool DropXapiTables { get; set; }
            bool DropLaunchHistory { get; set; }
            bool SkipXapiFileStoreMigrations { get; set; }
            string[] SkippedPhases { get; set; }
            bool MigrateLwsPostbackConfig { get; set; }
            /// <summary>
            /// The mode is an enum from the Upgrade namespace, grouped with a per-duplicate cap and
            /// separate package and registration queries and index column lists.
            /// </summary>
            DeduplicateExternalKeyMode DeduplicateExternalKeysMode { get; set; }
            int MaxCasualtiesPerDuplicate { get; set; }
            string ScormPackageDeduplicationQuery { get; set; }
            string ScormRegistrationDeduplicationQuery { get; set; }
            string[] ScormPackageDeduplicationIndex { get; set; }
            string[] ScormRegistrationDeduplicationIndex { get; set; }
            bool AsynchronousEnabled { get; set; }
            bool SkipRowCountAudit { get; set; }
            bool IgnoreRowCountAudit { get; set; }
            /// <summary>
            /// This is the only double setting, so a fractional threshold can be expressed.
            /// </summary>
            double OrphanRowThreshold { get; set; }
            string UpgradeDefinitionFile { get; set; }
            bool OnlineMode { get; set; }
            bool LimitRowsByStartTime { get; set; }
            bool AllowUnrecognizedSettings { get; set; }
            /// <summary>
            /// Being an int, this interval holds whole seconds only.
            /// </summary>
            int SaveProgressIntervalSeconds { get; set; }
            bool SkipPreTransformationRowCount { get; set; }
            bool SkipOrphanRowCleanup { get; set; }
            bool UpsertUsingExternalKeys { get; set; }
            string ProgressTag { get; set; }
            string[] CtasTables { get; set; }
            bool LwsEnabled { get; set; }
        }
    }
}
