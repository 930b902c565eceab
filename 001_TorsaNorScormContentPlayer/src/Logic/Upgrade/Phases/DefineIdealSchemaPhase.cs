/*
 * Builds the schema the upgrade aims for and publishes it as SchemaInfo.Current, where later
 * phases read it. A SchemaInfoReader is set up from base settings. It skips "api"-tagged
 * definitions unless API integration is included, and it is bound to the target persistence
 * engine. It then loads either the built-in current schema or the custom XML named in the
 * settings. Dispatch tables are added, the schema is made current, and the configured extra
 * columns are appended to the package and registration tables.
 */
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class DefineIdealSchemaPhase : IUpgradePhase {
        public string Name {
            get { return "Define Ideal Schema"; }
        }

        public void Execute() {
            IBaseSettings baseSettings = ConfigurationManager.GetBaseSettings();
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();

            SchemaInfoReader reader = new SchemaInfoReader(baseSettings.UseGuidAsObjectId,
                                                           baseSettings.TenantIdLength);
            if(!upgradeSettings.IncludeApiIntegration) {
                reader.AddExcludedTag("api");
            }
            reader.DbEngine = UpgradeFacilities.Instance.Target.PersistenceEngine;
            SchemaInfo schema;
            if(string.IsNullOrEmpty(upgradeSettings.CustomTargetSchema)) {
                schema = reader.LoadCurrentSchema();
            } else {
                schema = reader.LoadSchema(XmlSafety.LoadUntrustedXml(upgradeSettings.CustomTargetSchema));
            }
            Dispatch.DispatchManager.Implementation.AddDispatchTablesToSchema(reader, schema);
            SchemaInfo.Current = schema;
            // This runs after SchemaInfo.Current is assigned, so the extra columns land on the
            // same object that later phases read.
            AddSerializedColumnsToTable(SchemaInfo.Current.GetTable("ScormPackage"), upgradeSettings.ExtraPackageColumns);
            AddSerializedColumnsToTable(SchemaInfo.Current.GetTable("ScormRegistration"), upgradeSettings.ExtraRegistrationColumns);
        }

        private static void AddSerializedColumnsToTable(TableInfo table, string[] serializedColumns) {
            foreach(string s in serializedColumns) {
                // Each configured string is parsed into a column definition; an empty array adds
                // nothing.
                table.AddColumn(ColumnInfo.FromString(s));
            }
        }
    }
}
