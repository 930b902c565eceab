/*
 * Sorts every table of SchemaInfo.Current into an upgrade strategy held on UpgradeFacilities:
 * erase and recreate, cross-database row copy, in-place row copy, or in-place alter, with a
 * separate deferred list alongside. Because it reads SchemaInfo.Current, the ideal schema must
 * already be defined before this runs. The progress table is never classified, excluded tables are
 * only noted as ignored, and tables absent from the source are only noted as missing. Afterwards
 * it warns about row-copy tables lacking a primary key and logs every decision at debug level.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class IdentifyUpgradeableTablesPhase : IUpgradePhase {
        public string Name {
            get { return "Identify Upgradeable Tables"; }
        }

        public void Execute() {
            IList<string> missingTables = new List<string>();

            IUpgradeSettings whyMustYouBeSoUgly = ConfigurationManager.GetUpgradeSettings();
            IList<string> ignoredTables = new List<string>();

            foreach (TableInfo targetTable in SchemaInfo.Current.Tables) {
                SchemaUpgradeEnvironment targetEnv = UpgradeFacilities.Instance.Source.ForTable(targetTable);

                if (targetTable.Name.Equals("UpgradeProgress")) {
                    continue;
                }

                if (!SingleSchemaUpgradeHelper.ShouldUpgradeTable(targetTable.Name)) {
                    ignoredTables.Add(targetTable.Name);
                    continue;
                }

                // Deferral is checked, with true, before the source-existence check. A table can
                // therefore be deferred even when it has no source table, and a deferred table can
                // also land in one of the lists below.
                if (UpgradeFacilities.Instance.Migrations.TableHasRequiredConversions(targetTable.Name, true)) {
                    UpgradeFacilities.Instance.DeferredTables.Add(targetTable.Name);
                }

                // A table with no source copy has nothing to migrate, so it is recorded as missing
                // and gets no strategy.
                if (!targetEnv.ActualSchema.HasTable(targetTable.Name)) {
                    missingTables.Add(targetTable.Name);
                    continue;
                }

                TableInfo sourceTable = targetEnv.ActualSchema.GetTable(targetTable.Name);

                // The branches are exclusive and checked in order: erasing wins over
                // cross-database copy, which wins over the two local strategies.
                if (UpgradeFacilities.Instance.Migrations.ShouldTableBeErased(targetTable.Name)) {
                    UpgradeFacilities.Instance.ErasableTables.Add(targetTable.Name);
                } else if (!UpgradeFacilities.Instance.IsLocalUpgrade(targetTable.IsSystemTable)) {
                    UpgradeFacilities.Instance.CrossDbRowCopyTables.Add(targetTable.Name);
                } else {
                    bool hasRequiredConversions =
                        UpgradeFacilities.Instance.Migrations.TableHasRequiredConversions(targetTable.Name, false);

                    DdlExecutor ddlExecutor = targetEnv.CreateDdlExecutor();
                    bool canBeAltered = ddlExecutor.CanTransform(sourceTable, targetTable);

                    // In online mode, a transform the DDL executor would carry out through an
                    // internal copy is handled as an explicit row copy instead.
                    bool onlineModeForcesCopy = (whyMustYouBeSoUgly.OnlineMode
                                                 && ddlExecutor.TransformationRequiresInternalCopy(sourceTable,
                                                                                                    targetTable));

                    //deduplicating external keys is extremely fragile - if left enabled, this upgrade phase
                    //should always be performed in-place
                    bool deduplicateExternalKeysEnabled = 
                        (string.Equals(targetTable.Name, "ScormPackage",
                                       System.StringComparison.OrdinalIgnoreCase)
                         || string.Equals(targetTable.Name, "ScormRegistration",
                                          System.StringComparison.OrdinalIgnoreCase))
                        && (whyMustYouBeSoUgly.DeduplicateExternalKeysMode == DeduplicateExternalKeyMode.DELETE );

                    // Any one reason forces an in-place row copy. For example, an alterable table
                    // with no required conversions, no online-mode copy and no DELETE
                    // deduplication on package or registration is altered in place.
                    if (hasRequiredConversions || !canBeAltered || onlineModeForcesCopy || deduplicateExternalKeysEnabled) {
                        UpgradeFacilities.Instance.InPlaceRowCopyTables.Add(targetTable.Name);
                    } else {
                        UpgradeFacilities.Instance.InPlaceAlterTables.Add(targetTable.Name);
                    }
                }
            }

            // The primary key is checked on the source table, and a missing key only produces a
            // warning; classification is unchanged.
            foreach (string tableName in UpgradeFacilities.Instance.AllRowCopyTables) {
                if (UpgradeFacilities.Instance.Source.ForTable(tableName).GetTable(tableName).PrimaryKey == null) {
                    Logger.WarningFormat("Table {0} has no primary key; upgrade of this table may fail.", tableName);
                }
            }

            foreach (string missingTable in missingTables) {
                Logger.DebugFormat("No source table found for {0}; nothing to upgrade.", missingTable);
            }
            foreach (string inPlaceRowCopyTable in UpgradeFacilities.Instance.InPlaceRowCopyTables) {
                Logger.DebugFormat("Selected table {0} for in-place row copy upgrade.", inPlaceRowCopyTable);
            }
            foreach (string crossDbRowCopyTable in UpgradeFacilities.Instance.CrossDbRowCopyTables) {
                Logger.DebugFormat("Selected table {0} for cross-DB row copy upgrade.", crossDbRowCopyTable);
            }
            foreach (string inPlaceAlterTable in UpgradeFacilities.Instance.InPlaceAlterTables) {
                Logger.DebugFormat("Selected table {0} for in-place alter upgrade.", inPlaceAlterTable);
            }
            foreach (string replaceTable in UpgradeFacilities.Instance.ErasableTables)
            {
                Logger.DebugFormat("Selected table {0} for drop/re-create upgrade.", replaceTable);
            }
            foreach (string deferredTable in UpgradeFacilities.Instance.DeferredTables) {
                Logger.DebugFormat("Selected table {0} for deferred processing.", deferredTable);
            }
            foreach (string ignoreTable in ignoredTables) {
                Logger.DebugFormat("Ignoring table {0} completely.", ignoreTable);
            }
        }

		/// <summary>
		/// The logger is obtained for TransformTablesPhase, so these messages appear under that
		/// type's logger.
		/// </summary>
		private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TransformTablesPhase));
    }
}
