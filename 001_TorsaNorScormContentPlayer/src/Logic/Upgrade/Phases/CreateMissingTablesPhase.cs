namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using DataAccess.Schema;

    /// <summary>
    /// Creates any missing tables that are in the target schema.  There may be
    /// more tables in the source schema than in the target schema, in which
    /// case this phase won't touch these; it only cares about matching the
    /// target schema as exactly as possible.
    /// </summary>
    public class CreateMissingTablesPhase : IUpgradePhase
    {
        public CreateMissingTablesPhase(bool system)
        {
            System = system;
        }

        public bool System { get; private set; }

        public string Name => "Create Missing Tables (" + (System ? "System" : "Tenant") + ")";

        public void Execute()
        {
            // Each instance handles either the system tables or the tenant tables, so two
            // instances are needed to cover both schemas.
            if (!SingleSchemaUpgradeHelper.ShouldUpgradeSchema(System)) return;

            foreach (TableInfo idealTable in SchemaInfo.Current.Tables)
            {
                if (idealTable.IsSystemTable != System) continue;

                SchemaUpgradeEnvironment target = UpgradeFacilities.Instance.Target.ForTable(idealTable);

                // Tables listed as erasable are never created here, even when they are missing.
                if (!target.ActualSchema.HasTable(idealTable.Name) && !UpgradeFacilities.Instance.ErasableTables.Contains(idealTable.Name))
                {
                    target.CreateDdlExecutor().CreateTable(idealTable);

                    // Record a copy of the new table in the ACTUAL schema of the target and, for a
                    // local upgrade, in the ACTUAL schema of the source as well, since it is no
                    // longer expected to be missing.
                    TableInfo targetTable = new TableInfo(idealTable);
                    // Both the target and, for a local upgrade, the source read from the same new
                    // TableInfo object, so a change made through one schema shows in the other.
                    target.ActualSchema.AddTable(targetTable);

                    if (UpgradeFacilities.Instance.IsLocalUpgrade(targetTable.IsSystemTable))
                    {
                        SchemaUpgradeEnvironment source = UpgradeFacilities.Instance.Source.ForTable(targetTable.Name);
                        source.ActualSchema.AddTable(targetTable);
                    }
                }
            }
        }
    }
}
