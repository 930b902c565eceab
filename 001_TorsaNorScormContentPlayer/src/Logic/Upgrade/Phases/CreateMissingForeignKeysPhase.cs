namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using DataAccess.Schema;

    /// <summary>
    /// This creates any missing foreign keys by iterating over all the foreign
    /// keys in the ideal target database and creating any foreign keys missing
    /// on the actual database.
    /// </summary>
    public class CreateMissingForeignKeysPhase : IUpgradePhase
    {
        public string Name => "Create Missing Foreign Keys";

        /// <summary>
        /// Only keys whose source table is being upgraded are touched, and a key is created only if
        /// the actual schema lacks one of that name; a same-named key with other columns is left
        /// alone.
        /// </summary>
        public void Execute()
        {
            foreach (ForeignKeyInfo idealFK in SchemaInfo.Current.ForeignKeys)
            {
                if (SingleSchemaUpgradeHelper.ShouldUpgradeTable(idealFK.FromTable))
                {
                    SchemaUpgradeEnvironment target = UpgradeFacilities.Instance.Target.ForTable(idealFK.FromTable);
                    if (!target.ActualSchema.HasForeignKey(idealFK.Name))
                    {
                        target.CreateDdlExecutor().CreateForeignKey(idealFK);
                    }
                }
            }
        }
    }
}
