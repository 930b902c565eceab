/*
 * Holds the process-wide state of one upgrade run: source and target environments, progress
 * tracking, shared error and warning state, sets of table names grouped by how they are upgraded,
 * and a batch commit observer. Initialize creates the single instance and refuses a second one
 * until Clear resets it. The constructor reads the upgrade settings to build the environments and
 * the progress repository. Migrations and the tenancy helper are created on first access, and the
 * file store is built anew on every access.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Tenancy;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Migrations;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public class UpgradeFacilities
    {
        /// <summary>
        /// Also serves as the lock object in Initialize.
        /// </summary>
        public const string CurrentSchemaVersion = "20.1";

        /// <summary>
        /// Set only by Initialize and reset by Clear; reading it before Initialize gives null.
        /// </summary>
        public static UpgradeFacilities Instance;

        public static void Clear()
        {
            Instance = null;
        }

        /// <summary>
        /// Throws InvalidOperationException whenever an instance already exists. The null check is
        /// repeated inside the lock, so two callers that pass the first check together cannot both
        /// construct; the second one throws.
        /// </summary>
        public static void Initialize()
        {
            if (null == Instance)
            {
                lock (CurrentSchemaVersion)
                {
                    if (null == Instance)
                    {
                        Instance = new UpgradeFacilities();
                    }
                    else
                    {
                        throw new InvalidOperationException("Upgrade already in progress.");
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Upgrade already in progress.");
            }
        }

        private UpgradeMigrations migrations;
        private ITenancyHelper tenancyHelper;

        private UpgradeFacilities()
        {
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            Source = new UpgradeEnvironment(settings.SourceDbConfiguration);
            Target = new UpgradeEnvironment(settings.TargetDbConfiguration);

            IsMultiTenantUpgrade = !settings.IsSingleTenantUpgrade;

            // Must run after Target is assigned, because ProgressTag reads Target.IsSingleDb and
            // the progress repository uses the target system factory.
            Progress = new UpgradeProgress(new UpgradeProgressRepository(Target.System.DataHelperFactory, ProgressTag));

            UpgradeState = new SharedUpgradeState();

            // Table-name sets compare without regard to case, so ScormPackage and scormpackage
            // count as one entry.
            CrossDbRowCopyTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            InPlaceRowCopyTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            InPlaceAlterTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            ErasableTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            DeferredTables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            LocalUpgradeStartTime = DateTime.Now;

            // The progress tracker is registered with the SaveProgressIntervalSeconds setting.
            CompositeBatchObserver = new SequencedBatchCommitObserver();
            CompositeBatchObserver.RegisterObserver(new ProgressTrackerBatchCommitObserver(Progress,
                                                                                           settings.
                                                                                               SaveProgressIntervalSeconds));

            TotalRowsToProcess = 0;
        }

        public UpgradeEnvironment Source { get; private set; }
        public UpgradeEnvironment Target { get; private set; }

        /// <summary>
        /// Callers get Source before cutover and Target after it.
        /// </summary>
        public UpgradeEnvironment Current(bool hasCutoverHappened)
        {
            if (hasCutoverHappened)
            {
                return Target;
            }
            return Source;
        }

        /// <summary>
        /// Local only when both sides use the same persistence engine and the matching connection
        /// strings are exactly equal under a case-sensitive comparison; a different engine returns
        /// false before any string is compared.
        /// </summary>
        public bool IsLocalUpgrade(bool forSystemTables)
        {
            if (Source.PersistenceEngine != Target.PersistenceEngine)
            {
                return false;
            }
            if (forSystemTables)
            {
                return Source.Config.SystemConnectionString.Equals(Target.Config.SystemConnectionString);
            }
            return Source.Config.TenantConnectionString.Equals(Target.Config.TenantConnectionString);
        }




        //lazy loaded
        public UpgradeMigrations Migrations
        {
            // Parsed once from the root element of UpgradeDefinitionDocument on first access and
            // reused afterwards.
            get
            {
                if (null == migrations)
                {
                    IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
                    MigrationXmlReader reader = new MigrationXmlReader();
                    migrations = reader.Load(settings.UpgradeDefinitionDocument.DocumentElement);
                }
                return migrations;
            }
        }

        public UpgradeProgress Progress { get; private set; }

        /// <summary>
        /// An explicit ProgressTag setting always wins. Otherwise a single target database uses
        /// system, a multi-database single-tenant upgrade uses the target tenant name, and a
        /// multi-database multi-tenant upgrade throws.
        /// </summary>
        private string ProgressTag
        {
            get
            {
                IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
                if (!String.IsNullOrEmpty(settings.ProgressTag))
                {
                    return settings.ProgressTag;
                }

                if (Target.IsSingleDb)
                {
                    return "system";
                }

                if (!settings.IsSingleTenantUpgrade)
                {
                    throw new Exception(
                        "Multi-DB, multi-tenant-per-DB upgrades require the ProgressTag setting to be specified");
                }

                return settings.TargetTenant;
            }
        }

        //lazy loaded
        public ITenancyHelper TenancyHelper
        {
            // Multi-tenant upgrades resolve tenants in the target system database from lookups in
            // the source tenant database, using its actual schema, the mapping query and the cache
            // size setting. Single-tenant upgrades bind everything to TargetTenant.
            get
            {
                if (null == tenancyHelper)
                {
                    IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
                    if (IsMultiTenantUpgrade)
                    {
                        tenancyHelper = new MultiTenantTenancyHelper(Target.System.DataHelperFactory,
                                                                     Source.Tenant.DataHelperFactory,
                                                                     Source.Tenant.ActualSchema,
                                                                     settings.PackageToTenantQuery,
                                                                     settings.TenantIdCacheSize);
                    }
                    else
                    {
                        tenancyHelper = new SingleTenantTenancyHelper(settings.TargetTenant,
                                                                      Target.System.DataHelperFactory);
                    }
                }
                return tenancyHelper;
            }
        }

        /// <summary>
        /// Builds a new store on each access. When xAPI file store migrations are skipped, a
        /// wrapped NullStreamingFileStore is returned without checking any path. Otherwise
        /// XapiFilesPath must be provided, and the S3 setting chooses between S3 storage and local
        /// storage rooted at that path.
        /// </summary>
        public ToLowerFileStoreWrapper StreamingFileStore
        {
            get
            {
                IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
                if (settings.SkipXapiFileStoreMigrations)
                {
                    return new ToLowerFileStoreWrapper(new NullStreamingFileStore());
                }
                ISystemSettings systemSettings = ConfigurationManager.GetSystemSettingsAtBaseLevel();
                if (!systemSettings.IsXapiFilesPathProvided)
                {
                    throw new InvalidOperationException(
                        "A StreamingFileStore was requested, but a XapiFilesPath has not been provided in the upgrade configuration.");
                }

                IStreamingFileStore fs;

                if (settings.S3FileStoreEnabled)
                {
                    fs = new S3StreamingFileStore(
                        settings.AwsSecretId,
                        settings.AwsSecretKey,
                        settings.S3RegionName,
                        settings.S3BucketName,
                        ((ConfigurationSettings)systemSettings).XapiFilesPath);
                }
                else
                {
                    fs = new LocalStreamingFileStore(((ConfigurationSettings)systemSettings).XapiFilesPath);
                }
                return new ToLowerFileStoreWrapper(fs);
            }
        }

        public bool IsMultiTenantUpgrade { get; private set; }

        public bool IsLws { get; set; }

        public SharedUpgradeState UpgradeState { get; private set; }

        /// <summary>
        /// Formats the message with String.Format and hands it to the shared upgrade state, as the
        /// other StopForError and ReportWarning overloads do.
        /// </summary>
        public void StopForError(string messageFormat, params object[] args)
        {
            StopForError(String.Format(messageFormat, args));
        }

        public void StopForError(string message)
        {
            UpgradeState.StopForError(message);
        }

        public void StopForError(Exception exception)
        {
            UpgradeState.StopForError(exception);
        }

        public void ReportWarning(string message)
        {
            UpgradeState.ReportWarning(message);
        }

        public void ReportWarning(string messageFormat, params object[] args)
        {
            ReportWarning(String.Format(messageFormat, args));
        }

        public DateTime LocalUpgradeStartTime { get; set; }
        public long TotalRowsToProcess { get; set; }

        public ICollection<string> CrossDbRowCopyTables { get; private set; }
        public ICollection<string> InPlaceRowCopyTables { get; private set; }

        /// <summary>
        /// Returns a new case-insensitive union of both row-copy sets on each access; changes to
        /// the result do not reach the underlying sets.
        /// </summary>
        public ICollection<string> AllRowCopyTables
        {
            get
            {
                ICollection<string> allSet = new HashSet<string>(CrossDbRowCopyTables, StringComparer.OrdinalIgnoreCase);
                foreach (string table in InPlaceRowCopyTables)
                {
                    allSet.Add(table);
                }
                return allSet;
            }
        }

        public ICollection<string> InPlaceAlterTables { get; private set; }
        public ICollection<string> ErasableTables { get; private set; }
        public ICollection<string> DeferredTables { get; private set; }

        public ICompositeBatchObserver CompositeBatchObserver { get; private set; }

        /// <summary>
        /// Progress IDs append a suffix to the table name, so ScormPackage becomes
        /// ScormPackage_rowcopy here and ScormPackage_deferred below, which keeps the two kinds of
        /// progress for one table apart.
        /// </summary>
        public static string RowCopyProgressId(string tableName)
        {
            return tableName + "_rowcopy";
        }

        public static string DeferredProgressId(string tableName)
        {
            return tableName + "_deferred";
        }
    }
}
