/*
 * Upgrade phase that checks the UseGuidAsObjectId setting against the existing databases. It takes
 * the type of pens_command_id from the system schema's PensCommand table or, if that table is
 * absent, the type of scorm_registration_id from the tenant schema's ScormRegistration table. If
 * neither table exists, nothing is checked. The upgrade stops when whether that type is
 * non-numeric disagrees with the setting.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema.Discovery;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ValidateUseGuidAsObjectIdSettingPhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Validate GUID ID Settings"; }
        }

        public void Execute()
        {
            IBaseSettings settings = ConfigurationManager.GetBaseSettings();
            // Despite the variable name, this holds the Source environment, so both tables are
            // looked up in the source databases.
            UpgradeEnvironment target = UpgradeFacilities.Instance.Source;
            ColumnInfo testColumn = GetColumnIfTableExists(target.System.CreateSchemaDiscoverer(),
                                                           "PensCommand",
                                                           "pens_command_id");
            if (testColumn == null)
            {
                testColumn = GetColumnIfTableExists(target.Tenant.CreateSchemaDiscoverer(),
                                                    "ScormRegistration",
                                                    "scorm_registration_id");
                if (testColumn == null)
                {
                    //doesn't exist in either schema, so nothing to check
                    return;
                }
            }

            // Any non-numeric type counts as GUID; for example, a numeric ID column with the
            // setting true stops with "Did not find GUID primary keys ... set to True".
            bool usingGuid = !SPParamTypeHelper.IsNumericType(testColumn.ParamType);
            if (usingGuid != settings.UseGuidAsObjectId)
            {
                string descriptor = usingGuid ? "Found" : "Did not find";
                UpgradeFacilities.Instance.StopForError("{0} GUID primary keys on existing tables, but {1} was set to {2}. Did you forget to add this setting to your configuration file?",
                                                        descriptor,
                                                        "UseGuidAsObjectId",
                                                        settings.UseGuidAsObjectId);
            }
        }

        private static ColumnInfo GetColumnIfTableExists(SchemaDiscoverer discoverer, string table, string column)
        {
            if (discoverer.DoesTableExist(table))
            {
                return discoverer.DiscoverTable(table).GetColumn(column);
            }
            return null;
        }
    }
}
