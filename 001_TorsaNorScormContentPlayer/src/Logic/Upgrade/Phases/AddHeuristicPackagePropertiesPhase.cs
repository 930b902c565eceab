/*
 * Upgrade phase that adds five BIT columns, each defaulting to 1, to the current schema definition
 * of ScormPackageProperties when HeuristicPackagePropertiesEnabled is on. Execute runs the
 * validation first: if the source database already has these columns but the setting was never
 * given, the upgrade stops rather than proceeding on the setting's default value. Each name in the
 * public HeuristicColumnNames array is checked against any existing definition before it is added.
 */
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class AddHeuristicPackagePropertiesPhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Add White-listed Columns"; }
        }

        private const string ScormPackageProperties = "ScormPackageProperties";
        
        /// <summary>
        /// Returns without checking when the setting is explicitly provided, whatever its value.
        /// </summary>
        public void ValidateHeuristicColumnSettings()
        {
            IBaseSettings settings = ConfigurationManager.GetBaseSettings();
            if (settings.IsSettingProvided("HeuristicPackagePropertiesEnabled")) return;
            
            SchemaInfo schema = UpgradeFacilities.Instance.Source.ForTable(ScormPackageProperties).ActualSchema;
            // Only the first entry, is_completion_tracked, is looked for, so its presence alone
            // counts as having the heuristic columns.
            bool hasHeuristicColumns = schema.HasTable(ScormPackageProperties) && schema.GetTable(ScormPackageProperties).HasColumn(HeuristicColumnNames[0]);
            if (hasHeuristicColumns)
            {
                // StopForError receives a format string and the setting name as its argument.
                UpgradeFacilities.Instance.StopForError("Detected heuristic package property columns. You must specify an explicit preference for the {0} configuration setting in order to proceed.",
                                                        "HeuristicPackagePropertiesEnabled");
            }
        }

        public void Execute()
        {
            // Validation must run before the setting is read, so a source that already has the
            // columns but no explicit preference stops here instead of falling through to the
            // default.
            ValidateHeuristicColumnSettings();
            IBaseSettings settings = ConfigurationManager.GetBaseSettings();
            if (!settings.HeuristicPackagePropertiesEnabled) return;
            
            // This changes the TableInfo held by SchemaInfo.Current and issues no DDL itself.
            AddHeuristicColumnsToTable(SchemaInfo.Current.GetTable(ScormPackageProperties));
        }

        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (AddHeuristicPackagePropertiesPhase));
        
        public static readonly string[] HeuristicColumnNames = new [] {
            "is_completion_tracked",
            "is_satisfaction_tracked",
            "is_score_tracked",
            "is_incomplete_score_meaningful",
            "is_incomplete_satis_meaningful",
        };

        /// <summary>
        /// Adds columns for heuristic package properties. This operation is idempotent.
        /// </summary>
        /// <param name="table">the @see TableInfo to be updated</param>
        public static void AddHeuristicColumnsToTable(TableInfo table)
        {
            // Running this twice adds nothing the second time, because a name already present with
            // a matching definition is skipped.
            foreach (string columnName in HeuristicColumnNames)
            {
                AddHeuristicColumn(table, columnName);
            }
        }

        /// <summary>
        /// Adds the given column to the given table definition. Stops the program if
        /// the column currently exists but is defined differently.
        /// </summary>
        /// <param name="table">the table that which will get a new column</param>
        /// <param name="columnName">the name of the new column</param>
        private static void AddHeuristicColumn(TableInfo table, string columnName)
        {
            // Logged for every name, including ones that already exist and are left unchanged.
            Logger.InfoFormat("Adding optional column {0}.{1} to target schema.",
                              table.Name,
                              columnName);

            // The expected definition is BIT with default "1"; an existing column must be equal
            // under ColumnInfo.Equals or the upgrade stops.
            var column = new ColumnInfo(columnName, SPParamType.BIT).SetDefaultValue("1");
            if (table.HasColumn(columnName))
            {
                ColumnInfo existingColumn = table.GetColumn(columnName);
                if (!column.Equals(existingColumn))
                {
                    UpgradeFacilities.Instance.StopForError("Found conflicting definitions for {0}.{1}",
                                                            ScormPackageProperties,
                                                            columnName);
                }
            }
            else
            {
                table.AddColumn(column);
            }
        }
    }
}
