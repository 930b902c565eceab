namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
    using TorsaNor.ScormContentPlayer.Logic.Logging;

    /// <summary>
    /// This phase replaces the old copies of row copy tables with the
    /// newly renamed table versions, including all foreign keys, indices,
    /// and constraints.
    /// </summary>
    public class CommitRenamedCopiesPhase : IUpgradePhase
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(CommitRenamedCopiesPhase));
        public string Name => "Replace Original Tables with Copies";

        public void Execute()
        {
            // Each table in the in-place copy set is swapped over one at a time; the ideal schema
            // must define every name in that set, since its table info drives the rename.
            foreach (string tableName in UpgradeFacilities.Instance.InPlaceRowCopyTables)
            {
                SchemaUpgradeEnvironment target = UpgradeFacilities.Instance.Target.ForTable(tableName);
                TableInfo idealTargetTable = SchemaInfo.Current.GetTable(tableName);
                Logger.InfoFormat("{0} was copied in-place; renaming it.", idealTargetTable.Name);

                // Row-copy progress for this table is cleared before the swap, so nothing keeps
                // reporting copy progress for a table that no longer exists under its copy name.
                UpgradeFacilities.Instance.Progress.ClearProgress(UpgradeFacilities.RowCopyProgressId(idealTargetTable.Name));

                target.CreateDdlExecutor().ReplaceOriginalWithCopy(idealTargetTable);
                // The name mapping is dropped only after the swap, because until then the copy is
                // reached through that mapping.
                target.DeregisterTableNameMapping(idealTargetTable.Name);
            }
        }
    }
}
