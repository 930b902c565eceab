using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.FixDocumentStoreHashes;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LearnerInformationMigration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationConfiguration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationInstancing;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.RowCopy;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.StatementTargeting;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.TenantizeAttachments;
using System;

using dispatch = TorsaNor.ScormContentPlayer.Logic.Dispatch.DispatchManager;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {
    /// <summary>
    /// Factory for creating particular upgrade execution pipelines
    /// </summary>
    public static class UpgradeFactory {
        /// <summary>
        /// Types of upgrades that may be suit different needs
        /// </summary>
        public enum UpgradeType {
            /// <summary>
            /// Unspecified
            /// </summary>
            Undefined = 0,

            /// <summary>
            /// Create all new tables
            /// </summary>
            Install = 10,

            /// <summary>
            /// (Legacy) Performs all upgrade actions in one fell swoop. May take a long time.
            /// </summary>
            FullUpgrade = 20,

            /// <summary>
            /// Performs fast, safe, online, additive changes to the database. New indexes are created on the original tables, and new stored procedures are created with new parameters that default to unspecified.
            /// </summary>
            IndexUpgrade = 30,

            /// <summary>
            /// Copies extant data from the original tables to upgraded renamed copies of the original tables (which have all the new columns).
            /// </summary>
            RowCopyUpgrade = 40,

            /// <summary>
            /// Finalizes changes of original tables, such as populating default values, removing unneeded tables, constraining columns that are no longer actually nullable.
            /// </summary>
            FinalizeSchemaUpgrade = 50,

            /// <summary>
            /// Optionally upgrades certain features that may not be necessary during minor upgrades. Making these changes later can free up resources for performing a speder upgrade.
            /// </summary>
            DeferredUpgrade = 60,
        }

        /// <summary>
        /// Creates an upgrade based on the specified upgrade type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static UpgradeExecutor CreateUpgrade(UpgradeType type) {
            // Undefined and any unlisted value fall to the default branch and throw, so every new
            // enum member needs its own case here.
            switch (type) {
                case UpgradeType.Install:
                    return CreateInstallTool();
                case UpgradeType.FullUpgrade:
                    return CreateFullUpgrade();
                case UpgradeType.IndexUpgrade:
                    return CreateIndexUpgrade();
                case UpgradeType.RowCopyUpgrade:
                    return CreateRowCopyUpgrade();
                case UpgradeType.FinalizeSchemaUpgrade:
                    return CreateFinalizeSchemaUpgrade();
                case UpgradeType.DeferredUpgrade:
                    return CreateDeferredUpgrade();
                default:
                    throw new ArgumentOutOfRangeException("type", type, "Unrecognized "
                            + "enum value");
            }
        }

        /// <summary>
        /// Factory method for creating an installation tool
        /// </summary>
        /// <returns></returns>
        public static UpgradeExecutor CreateInstallTool() {
            // The install pipeline takes no stage flags. It always builds every table from scratch
            // and never copies rows.
            UpgradeExecutor installTool = new UpgradeExecutor("Installation");

            installTool.AddPhase(new ValidateAndLogConfigurationSettingsPhase());

            installTool.AddPhase(new VerifyCleanDatabasePhase());

            // False here, where the upgrade pipeline passes true to the same phase.
            installTool.AddPhase(new ConfigureExternalKeysPhase(false));

            installTool.AddPhase(new DefineIdealSchemaPhase());
            installTool.AddPhase(new DefineExternalKeysPhase());

            // Tables are created in two passes around the zero tenant: the true pass runs before
            // CreateZeroTenantPhase and the false pass after it. Keep CreateZeroTenantPhase
            // between them.
            installTool.AddPhase(new CreateMissingTablesPhase(true));
            installTool.AddPhase(new CreateZeroTenantPhase());
            installTool.AddPhase(new CreateMissingTablesPhase(false));

            installTool.AddPhase(new CreateMissingForeignKeysPhase());

            installTool.AddPhase(new RecordUpgradedSchemaPhase());

            // The discovered schema is invalidated after the tables and keys are recorded, so
            // SchemaAuditPhase checks the database as it now stands.
            installTool.AddPhase(new InvalidateDiscoveredSchemaPhase(true));
            installTool.AddPhase(new SchemaAuditPhase());

            return installTool;
        }
        
        /// <summary>
        /// Creates an upgrade to run all the tasks in upgrade in order.
        /// </summary>
        /// <returns></returns>
        public static UpgradeExecutor CreateFullUpgrade() {
            // Only this stage and the deferred stage turn on deferredFlag. A full upgrade is every
            // staged flag set at once.
            return CreateUpgradeTool("Full Offline Upgrade", indexingFlag: true,
                rowCopyFlag: true, alterTableFlag: true, deferredFlag: true);
        }

        /// <summary>
        /// Creates an upgrade to run only the indexing phases of an upgrade, which are called prior
        /// to upgrading the stored procedures. The indexing is a simple, fast, and additive process
        /// that does not require a maintenance window.
        /// </summary>
        /// <returns></returns>
        public static UpgradeExecutor CreateIndexUpgrade() {
            // The stages build on each other: indexing alone, then indexing plus row copy, then
            // both plus alter table. Each later stage repeats the work of the earlier ones.
            return CreateUpgradeTool("Upgrade Indexing Stage", indexingFlag: true,
                rowCopyFlag: false, alterTableFlag: false, deferredFlag: false);
        }

        /// <summary>
        /// Creates an upgrade to run only the row copying phase of an upgrade, which copies the
        /// rows from all the tables that need to be reshaped or changed in some way.
        /// </summary>
        /// <returns></returns>
        public static UpgradeExecutor CreateRowCopyUpgrade() {
            return CreateUpgradeTool("Upgrade Row Copy Stage", indexingFlag: true,
                rowCopyFlag: true, alterTableFlag: false, deferredFlag: false);
        }

        /// <summary>
        /// Creates an upgrade to run only the final stage of an upgrade, wherein tables are altered
        /// to accommodate any additional columns, drop any obsolete columns, etc.
        /// </summary>
        /// <returns></returns>
        public static UpgradeExecutor CreateFinalizeSchemaUpgrade() {
            return CreateUpgradeTool("Upgrade Alter Schema Stage", indexingFlag: true,
                rowCopyFlag: true, alterTableFlag: true, deferredFlag: false);
        }

        /// <summary>
        /// Creates an upgrade to run the deferrable stages of an upgrade, which are optional but
        /// recommended to be included if the upgrade process otherwise goes swimmingly.
        /// </summary>
        /// <returns></returns>
        public static UpgradeExecutor CreateDeferredUpgrade() {
            // Only the deferred stage runs without indexing and row copy. It relies on an earlier
            // stage having left the renamed copies in place.
            return CreateUpgradeTool("Upgrade Deferred Stage", indexingFlag: false,
                rowCopyFlag: false, alterTableFlag: false, deferredFlag: true);
        }

        /// <summary>
        /// Every stage shares one fixed phase order. The flags only decide which phases are
        /// scheduled and which indexers they register with, so reordering here changes every stage.
        /// </summary>
        private static UpgradeExecutor CreateUpgradeTool(string name, bool indexingFlag, bool rowCopyFlag, bool alterTableFlag, bool deferredFlag) {
            UpgradeExecutor upgradeTool = new UpgradeExecutor(name);

            //this should be one of the first phases
            upgradeTool.AddPhase(new ValidateAndLogConfigurationSettingsPhase());

            upgradeTool.AddPhase(new ValidateUseGuidAsObjectIdSettingPhase());
            upgradeTool.AddPhase(new ValidateEngineTenantIdLengthPhase());
            upgradeTool.AddPhase(new ValidateFileStoreSettingsPhase());
            upgradeTool.AddPhase(new DetectLwsUpgradePhase());

            upgradeTool.AddPhase(new ConfigureExternalKeysPhase(true));

            upgradeTool.AddPhase(new DefineIdealSchemaPhase());
            upgradeTool.AddPhase(new DefineExternalKeysPhase());
            upgradeTool.AddPhase(new AddHeuristicPackagePropertiesPhase());
            upgradeTool.AddPhase(new ValidateIdealSchemaPhase());

            upgradeTool.AddPhase(new AccommodateEngineTenantIdDefaultsPhase());

            upgradeTool.AddPhase(new DetectExternalForeignKeyPhase());

            upgradeTool.AddPhase(new InvalidateDiscoveredSchemaPhase(true));

            upgradeTool.AddPhase(new BootstrapProgressTablePhase());
            upgradeTool.AddPhase(new CreateMissingTablesPhase(true));

            //this is transactional and required during fresh installs
            upgradeTool.AddPhase(new ApplyDefaultTenantSettingsPhase());

            upgradeTool.AddPhase(new CreateZeroTenantPhase());


            // these tables need to be created prior to indexing. Any new tables that
            // require indexes should be included here.
            upgradeTool.AddPhase(new CreateMissingTablesPhase(false));

            //if a renamed copy has been left orphaned (but not obsolete) they must be renamed back
            upgradeTool.AddPhase(new RepairOrphanedRenamedCopies());
            // The renamed-copy phases run in this order: repair orphans, pick tables, prepare
            // copies, then drop copies that are not needed. The schema is invalidated right after,
            // because these phases change it.
            upgradeTool.AddPhase(new IdentifyUpgradeableTablesPhase());
            upgradeTool.AddPhase(new PrepareRenamedCopiesPhase());
            upgradeTool.AddPhase(new CleanupUnneededRenamedCopiesPhase());

            upgradeTool.AddPhase(new InvalidateDiscoveredSchemaPhase(true));

            // This is built even when indexingFlag is false. The row-copy phases below still
            // register with it, but it only runs if it was added here.
            PrepareTablesPhase prepareIndexes = new PrepareTablesPhase(deferred: false);
            AddPhase(upgradeTool, prepareIndexes, indexingFlag);

            CountUpgradeableRowsPhase countRows = new CountUpgradeableRowsPhase();
            // Added whenever any row-copy or deferred phase may run, since those phases register
            // themselves with it to have their rows counted.
            AddPhase(upgradeTool, countRows, rowCopyFlag || deferredFlag);

            // Each batched phase is passed both rowCopyFlag and indexingFlag. The indexes it needs
            // are prepared whenever indexing runs, even in a stage that skips the copy itself.
            AddPhase(upgradeTool, new PreloadAppIdsPhase(), countRows, prepareIndexes, rowCopyFlag, indexingFlag);
            AddPhase(upgradeTool, new LearnerInformationMigrationPhase(), countRows, prepareIndexes, rowCopyFlag, indexingFlag);
            AddPhase(upgradeTool, new LwsRegistrationInstancingPhase(), countRows, prepareIndexes, rowCopyFlag, indexingFlag);
            AddPhase(upgradeTool, new DeduplicateExternalKeysPhase(), countRows, prepareIndexes, rowCopyFlag, indexingFlag);

            // Progress is saved after the preload and migration phases and before the row copy.
            upgradeTool.AddPhase(new SaveAllProgressPhase());

            AddPhase(upgradeTool, new RowCopyPhase(false), countRows, prepareIndexes, rowCopyFlag, indexingFlag);

            // dispatch those steps which should be done BEFORE upgrading the renamed copies, but AFTER
            // filling the old tables
            foreach (IUpgradePhase dispatchPhase in dispatch.Implementation.DispatchOnlineUpgradeSteps) {
                // Dispatch steps register their indexes with prepareIndexes whenever
                // indexingFlag is set, like the other row-copy phases.
                AddPhase(upgradeTool, dispatchPhase, countRows, prepareIndexes, rowCopyFlag, indexingFlag);
            }

            //this needs to be as close as possible to the rowcopy phase since successive upgrades may add column values that we don't want to
            //lowercase but that are case sensitive when finding an existing config, such as engineoptions keys
            AddPhase(upgradeTool, new LowercaseConfigurationSettingsPhase(), rowCopyFlag);

            // The row count audit comes after every row-copy phase and before any foreign key is
            // dropped or copy committed.
            AddPhase(upgradeTool, new RowCountAuditPhase(), rowCopyFlag);

            // Foreign keys are dropped before copies are committed and erasable tables replaced.
            // They are recreated only after orphaned rows are deleted.
            AddPhase(upgradeTool, new DropForeignKeysPhase(), alterTableFlag);

            AddPhase(upgradeTool, new ReplaceErasableTablesPhase(), alterTableFlag);

            AddPhase(upgradeTool, new CommitRenamedCopiesPhase(), alterTableFlag);

            // dispatch steps that depend on the upgraded tables
            AddPhase(upgradeTool, new TransformTablesPhase(), alterTableFlag);

            AddPhase(upgradeTool, new ValidateScormPackageTitleColumnsPhase(), alterTableFlag);

            AddPhase(upgradeTool, new LwsRegistrationConfigurationPhase(), alterTableFlag);

            AddPhase(upgradeTool, new DeleteOrphanedRowsPhase(), alterTableFlag);
            AddPhase(upgradeTool, new CreateMissingForeignKeysPhase(), alterTableFlag);
            AddPhase(upgradeTool, new DropObsoleteTablesPhase(), alterTableFlag);

            AddPhase(upgradeTool, new RecordUpgradedSchemaPhase(), alterTableFlag);

            AddPhase(upgradeTool, new InvalidateDiscoveredSchemaPhase(true), alterTableFlag);
            AddPhase(upgradeTool, new SchemaAuditPhase(), alterTableFlag);

            // indexes for renamed copies.
            PrepareTablesPhase prepareCopyIndexes = new PrepareTablesPhase(deferred: true);
            // Indexes on the renamed copies can be prepared only after the copies are committed,
            // so this set is separate from prepareIndexes. The deferred phases below register with
            // it only when alterTableFlag is set.
            AddPhase(upgradeTool, prepareCopyIndexes, alterTableFlag);

            //this needs to remain non-transactional
            AddPhase(upgradeTool, new TenantizeAttachmentsPhase(), countRows, prepareCopyIndexes,
                deferredFlag, alterTableFlag);

            //this needs to remain non-transactional
            AddPhase(upgradeTool, new RepairFileStorePhase(), deferredFlag);

            // In the deferred-only stage alterTableFlag is false, so these phases run without
            // prepareCopyIndexes having run in the same stage.
            AddPhase(upgradeTool, new FixDocumentStorePhase(), countRows, prepareCopyIndexes, deferredFlag, alterTableFlag);
            AddPhase(upgradeTool, new StatementTargetingPhase(),
                countRows, prepareCopyIndexes,
                deferredFlag, alterTableFlag);
            
            //this needs to be the last copy to happen
            AddPhase(upgradeTool, new RowCopyPhase(true), countRows, prepareCopyIndexes,
                deferredFlag, alterTableFlag);

            // Cleanup phases run even after an error stops the main phases, so progress is saved
            // and the connection pools closed on failure too.
            upgradeTool.AddCleanupPhase(new SaveAllProgressPhase());

            upgradeTool.AddCleanupPhase(new CloseConnectionPoolsPhase());

            return upgradeTool;
        }

        /// <summary>
        /// Used for phases that do no batched row reading, which need no indexer or row counter.
        /// </summary>
        private static void AddPhase(UpgradeExecutor executor, IUpgradePhase phase, bool shouldAdd) {
            if (shouldAdd) {
                executor.AddPhase(phase);
            }
        }

        /// <summary>
        /// Index registration depends only on shouldIndex, so a phase can have its indexes prepared
        /// in a stage that does not run it. Its rows are counted only when the phase itself is
        /// added. Phases that do not implement IIndexablePhase are only added.
        /// </summary>
        private static void AddPhase(UpgradeExecutor executor, IUpgradePhase phase, CountUpgradeableRowsPhase rowCounter, PrepareTablesPhase indexer, bool shouldAdd, bool shouldIndex) {
            Batching.IIndexablePhase iPhase = phase as Batching.IIndexablePhase;
            
            if (shouldIndex && iPhase != null) {
                indexer.AddIndexablePhase(iPhase);
            }

            if (shouldAdd) {
                if (iPhase != null) {
                    rowCounter.AddIndexablePhase(iPhase);
                }
                executor.AddPhase(phase);
            }
        }
    }
}
