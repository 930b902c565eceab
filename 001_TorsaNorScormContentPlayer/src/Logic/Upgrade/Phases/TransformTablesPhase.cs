using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Modification;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    /// <summary>
    /// Transform tables in-place with ALTER statements.
    /// </summary>
    public class TransformTablesPhase : IUpgradePhase {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(TransformTablesPhase));

        public string Name {
            get { return "Transform Tables In-Place"; }
        }

        /// <summary>
        /// Each table listed for in-place alteration is transformed against the current specified
        /// schema. Tables named in the CTAS setting use a copy-replace transform, all others are
        /// altered incrementally.
        /// </summary>
        public void Execute() {
            var settings = ConfigurationManager.GetUpgradeSettings();
            // Table names in the CTAS list match case-insensitively, and a "*" entry forces
            // copy-replace for every table.
            var ctasTables = new HashSet<string>(new List<string>(settings.CtasTables), StringComparer.OrdinalIgnoreCase);
            var forceCtas = ctasTables.Contains("*");
            foreach (var tableName in UpgradeFacilities.Instance.InPlaceAlterTables) {
                var sourceTable = SchemaInfo.Current.GetTable(tableName);
                var sourceEnv = UpgradeFacilities.Instance.Target.ForTable(sourceTable);
                // Counting rows scans the whole table, so it runs only when debug logging is on
                // and the skip setting is off.
                if (Logger.IsDebugEnabled && !settings.SkipPreTransformationRowCount) {
                    var origSize = sourceEnv.CreateDataHelper().ExecuteSQLReturnInt("SELECT COUNT(*) FROM " + sourceEnv.Config.SchemaPrefix + sourceTable.Name, new System.Collections.ArrayList());
                    Logger.DebugFormat("Table {0} has {1} rows", sourceTable.Name, origSize);
                }
                var ddlExec = sourceEnv.CreateDdlExecutor();
                // The live table as discovered in the database is the source, and the specified
                // schema is the target, so the transform works from what actually exists.
                var actualSource = sourceEnv.ActualSchema.GetTable(sourceTable.Name);
                var specifiedTarget = SchemaInfo.Current.GetTable(sourceTable.Name);
                if (forceCtas || ctasTables.Contains(sourceTable.Name)) {
                    Logger.InfoFormat("Transforming {0} with CTAS.", sourceTable.Name);
                    ddlExec.CopyReplaceTransform(actualSource, specifiedTarget);
                } else {
                    Logger.InfoFormat("Transforming {0} incrementally.", sourceTable.Name);
                    ddlExec.IncrementalTransform(actualSource, specifiedTarget);
                }
            }
        }

    }
}
