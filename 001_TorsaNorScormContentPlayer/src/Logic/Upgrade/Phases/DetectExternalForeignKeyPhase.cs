namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using System.Collections.Generic;
    using Configuration;
    using DataAccess.Schema;

    /// <summary>
    /// This is a sanity check to ensure that we don't proceed with an upgrade that might
    /// destroy foreign key constraints.
    /// </summary>
    public class DetectExternalForeignKeyPhase : IUpgradePhase
    {
        public string Name => "Detect External Foreign Keys";

        /// <summary>
        /// Determines if any foreign keys involving unknown tables exist
        /// in the source database; if so, it stops the upgrade unless such
        /// foreign keys are configured to be dropped.
        /// </summary>
        public void Execute()
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            SchemaInfo actualSchema = UpgradeFacilities.Instance.Source.CombinedSchema;
            MultiSchema allSchemas = new MultiSchema(SchemaInfo.LoadHistoricalSchemas(UpgradeFacilities.Instance.IsLws, false));

            foreach (ForeignKeyInfo foreignKey in actualSchema.ForeignKeys)
            {
                // A key is flagged when either of its tables is absent from every historical
                // schema, so a table that existed in any past version counts as known.
                if (!allSchemas.TableEverExisted(foreignKey.ToTable) || !allSchemas.TableEverExisted(foreignKey.FromTable))
                {
                    string message = "Found foreign key involving unrecognized table: " + foreignKey;
                    // With DropExternalForeignKeys set, this phase only warns, and the key is
                    // dropped by another phase. Without it, the upgrade stops.
                    if(upgradeSettings.DropExternalForeignKeys)
                    {
                        message = message + ". Foreign key will be dropped";
                        UpgradeFacilities.Instance.ReportWarning(message);
                    }
                    else
                    {
                        UpgradeFacilities.Instance.StopForError(message);
                    }
                }
            }
        }

        /// <summary>
        /// Answers whether a table name appears in any schema in the list it is given.
        /// </summary>
        private class MultiSchema
        {
            private readonly IList<SchemaInfo> schemas;

            public MultiSchema(IList<SchemaInfo> schema)
            {
                schemas = schema;
            }


            public bool TableEverExisted(string tableName)
            {
                foreach (SchemaInfo historicalSchema in schemas)
                {
                    if (historicalSchema.HasTable(tableName)) return true;
                }

                return false;
            }
        }
    }
}
