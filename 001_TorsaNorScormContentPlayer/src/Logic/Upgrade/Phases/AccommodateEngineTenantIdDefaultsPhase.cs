/*
 * Copies the engine_tenant_id default value from each locally upgraded table in the actual source
 * schema into the current schema model. Tables are skipped when they are absent from the source or
 * have no such column.
 */
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
	public class AccommodateEngineTenantIdDefaultsPhase : IUpgradePhase
	{
		public string Name {
			get {
				return "Set Default Tenant IDs if Necessary";
			}
		}

		public void Execute()
		{
			foreach (TableInfo tableInfo in SchemaInfo.Current.Tables) {
				if (!UpgradeFacilities.Instance.IsLocalUpgrade(tableInfo.IsSystemTable))
					continue;
				SchemaInfo actualSchema = UpgradeFacilities.Instance.Source.ForTable(tableInfo).ActualSchema;
				if (!actualSchema.HasTable(tableInfo.Name))
					continue;
				TableInfo table = actualSchema.GetTable(tableInfo.Name);
				if (!table.HasColumn("engine_tenant_id"))
					continue;
				ColumnInfo column = table.GetColumn("engine_tenant_id");
				// A null source default leaves the current model's default unchanged.
				if (column.DefaultValue != null)
					tableInfo.GetColumn("engine_tenant_id").DefaultValue = column.DefaultValue;
			}
		}
	}
}
