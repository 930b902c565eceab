/*
 * Runs a batched upgrade phase that finds source rows sharing the same external key columns in
 * ScormPackage and ScormRegistration, using the source tenant environment. Each table is fetched
 * by a DuplicateRowFetcher, and every batch gets a SurvivorSelectionWorker followed by one worker
 * chosen by the deduplication mode. The modes are error, delete-mark, reassign or SQL.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Util.Collections;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
  public class DeduplicateExternalKeysPhase : BatchedUpgradePhase<DeduplicationPayload>
  {
    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(DeduplicateExternalKeysPhase));

    private DeduplicationMetadata GetMetadata(string table)
    {
      return DeduplicationMetadata.ForTable(table);
    }

    public override string Name
    {
      get { return "External Key Deduplication"; }
    }

    protected override bool Deferred
    {
      get { return false; }
    }

    protected override int BatchSize
    {
      // Caps batches at 100: a base size of 500 gives 100, a base size of 40 stays 40.
      get { return Math.Min(base.BatchSize, 100); }
    }

    private SchemaUpgradeEnvironment GetEnvironment()
    {
      return UpgradeFacilities.Instance.Source.Tenant;
    }

    private IDataHelper GetSourceDataHelper()
    {
      return GetEnvironment().CreateDataHelper();
    }

    public override bool CheckPreconditions()
    {
      // When tenant schemas are not upgraded, the phase does nothing, since both processed tables
      // come from the tenant environment.
      if (!SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema)
      {
        Logger.Debug("Skipping external key deduplication because tenant tables are ignored.");
        return false;
      }

      return true;
    }

    /// <summary>
    /// A table is processed only if it exists in the actual source schema, has a primary key, and
    /// lacks a unique index found on its external key columns. A unique index already rules out
    /// duplicates.
    /// </summary>
    private bool ShouldProcessTable(string table)
    {
      var environment = GetEnvironment();
      if (!environment.ActualSchema.HasTable(table))
      {
        Logger.DebugFormat("Skipping deduplication for {0} because no such table exists.", table);
        return false;
      }
      var metadata = GetMetadata(table);

      if (!metadata.SourceDefinition.HasPrimaryKey)
      {
        Logger.DebugFormat("Skipping deduplication for {0} because table has no primary key.", table);
        return false;
      }
      var externalKeyColumns = metadata.SourceExternalKeyColumns;
      var index = metadata.SourceDefinition.FindIndex(externalKeyColumns, true, false);
      if (index != null && index.Unique)
      {
        Logger.DebugFormat("Skipping deduplication for {0} because index is already unique.", table);
        return false;
      }

      return true;
    }

    public override string[] TablesToBatch()
    {
      var result = new List<string>();

      if (ShouldProcessTable("ScormPackage"))
      {
        result.Add("ScormPackage");
      }
      if (ShouldProcessTable("ScormRegistration"))
      {
        result.Add("ScormRegistration");
      }

      return CollectionUtils.ToArray<string>(result, typeof(string));
    }

    protected override RowFetcher CreateRowFetcher(string tableName)
    {
      var mode = GetDeduplicationMode();
      // DELETE mode marks rows rather than removing them, so it throws unless the table is among
      // the row-copy tables.
      if(mode == DeduplicateExternalKeyMode.DELETE &&
        !UpgradeFacilities.Instance.AllRowCopyTables.Contains(tableName))
      {
        throw new InvalidOperationException("Cannot mark rows for deletion if table is not being copied");
      }

      var metadata = GetMetadata(tableName);
      // Duplicates are searched on the source external key columns from the table's metadata. The
      // flag column and its deleted value are passed as an ignore parameter.
      var fetcher = new DuplicateRowFetcher(UpgradeFacilities.Instance.Source.ForTable(metadata.TableName), metadata.TableName, metadata.SourceExternalKeyColumns);
      fetcher.AddIgnoreParam(new EngineSPParam(metadata.FlagColumn, metadata.FlagDeletedValue));
      return fetcher;
    }

    protected override string GenerateProgressId(string tableName)
    {
      // For example, "deduplication-ScormPackage".
      return "deduplication-" + tableName;
    }

    protected override DeduplicationPayload CreatePayload(string table)
    {
      return new DeduplicationPayload(GetMetadata(table));
    }

    private DeduplicateExternalKeyMode GetDeduplicationMode()
    {
      var upgradeSettings = ConfigurationManager.GetUpgradeSettings();

      // Slightly hacky way to update some default settings values at runtime
      if (UpgradeFacilities.Instance.IsLws && !upgradeSettings.IsSettingProvided("DeduplicateExternalKeysMode"))
      {
        return DeduplicateExternalKeyMode.REASSIGN;
      }

      return upgradeSettings.DeduplicateExternalKeysMode;
    }

    protected override IList<AbstractBatchWorker<DeduplicationPayload>> CreateProcessingSteps()
    {
      IList<AbstractBatchWorker<DeduplicationPayload>> result = new List<AbstractBatchWorker<DeduplicationPayload>>();
      var environment = GetEnvironment();
      // The survivor selection worker is listed first, ahead of the single mode-specific worker.
      result.Add(new SurvivorSelectionWorker(environment.DataHelperFactory));
      
      var mode = GetDeduplicationMode();
      switch(mode)
      {
        case DeduplicateExternalKeyMode.ERROR:
          result.Add(new DeduplicationErrorWorker());
          break;
        case DeduplicateExternalKeyMode.DELETE:
          result.Add(new MarkFlagIdIgnoredWorker(environment.DataHelperFactory));
          break;
        case DeduplicateExternalKeyMode.REASSIGN:
          result.Add(new ReassignFlagIdWorker(environment.DataHelperFactory));
          break;
        case DeduplicateExternalKeyMode.SQL:
          result.Add(new SqlDuplicateRowWorker(environment.DataHelperFactory));
          break;
        default:
          // Any mode value outside the four listed cases throws.
          throw new ArgumentOutOfRangeException();
      }

      return result;
    }
  }

}
