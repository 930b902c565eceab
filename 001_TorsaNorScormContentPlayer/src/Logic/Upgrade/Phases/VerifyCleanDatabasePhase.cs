/*
 * Upgrade phase that walks every table in the current schema definition, limited to the system or
 * tenant tables selected for upgrade. It stops with an error at the first such table that already
 * exists in the target database.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class VerifyCleanDatabasePhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Verify Database is Empty"; }
        }

        public void Execute()
        {
            foreach (string tableName in SchemaInfo.Current.TableNames)
            {
                // Only check for tables in our schema upgrade subset
                if (SingleSchemaUpgradeHelper.ShouldUpgradeTable(tableName))
                {
                    // ForTable picks each table's own target environment before discovery, so the
                    // existence check runs against that environment.
                    var discoverer = UpgradeFacilities.Instance.Target.ForTable(tableName).CreateSchemaDiscoverer();
                    var exists = discoverer.DoesTableExist(tableName);
                    if (exists)
                    {
                        var message = "Install tool expects a clean database, but table {0} already exists. " +
                                                                "Did you mean to run the upgrade tool instead? " +
                                                                "Run the executable with the executable with " +
                                                                "the `-h` or `-help` options for more info on running " +
                                                                "the tool in upgrade and install modes.";
                        UpgradeFacilities.Instance.StopForError(message, tableName);
                        // Returning ends the scan at the first existing table, so only that table
                        // is named in the error.
                        return;
                    }
                }
            }
        }
    }
}
