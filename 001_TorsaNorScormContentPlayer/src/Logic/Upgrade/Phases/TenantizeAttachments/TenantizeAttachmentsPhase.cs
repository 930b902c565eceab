/*
 * Assigns xAPI attachment files to tenants by walking the statements table. CheckPreconditions
 * lets the phase run only when an xAPI files path is configured, file store migrations are not
 * skipped, and at least one "<path>/tincan/attachments" store holds files. Batches read statements
 * in version family 1.0.x. Three workers handle each batch in order: determine statement ids,
 * fetch attachment metadata, then tenantize the file-store attachments. After execution, if
 * CleanUpFileStore is set, every attachments store is cleared.
 */
using System.Collections.Generic;
using System.IO;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.TenantizeAttachments
{
    public class TenantizeAttachmentsPhase : BatchedUpgradePhase<TenantizeAttachmentsPayload>
    {
        public override string Name
        {
            get
            {
                return "Determine Attachment Tenant";
            }
        }

        /// <summary>
        /// Returns true at the first non-empty attachments store. For example, with two paths where
        /// the first is empty and the second has files, it returns true on the second. It returns
        /// false when no path is configured, migrations are skipped, or every store is empty.
        /// </summary>
        public override bool CheckPreconditions()
        {
            var systemSettings = ConfigurationManager.GetSystemSettingsAtBaseLevel();
            var upgradeSettings = ConfigurationManager.GetUpgradeSettings();

            // skip this if there's nothing to do...
            // if we're migrating attachments even when we don't
            // have to, then we're in a pickle!
            if (systemSettings.IsXapiFilesPathProvided && !upgradeSettings.SkipXapiFileStoreMigrations)
            {
                var pathsToCheck = ConfigurationSettings.GetAllTinCanFilesPaths();
                foreach (var filePath in pathsToCheck)
                {
                    // Path.Combine joins the three parts with the platform's separator, so the
                    // checked directory is "<path>/tincan/attachments" on each path.
                    var checkPath = Path.Combine(filePath, "tincan", "attachments");
                    var fileStore = UpgradeFacilities.Instance.StreamingFileStore.CreateAlternateFileStore(checkPath);
                    if (!fileStore.IsEmpty)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override string GenerateProgressId(string tableName)
        {
            // The id is fixed because only the statements table is batched.
            return "attachment_tenant";
        }

        protected override TenantizeAttachmentsPayload CreatePayload(string table)
        {
            return new TenantizeAttachmentsPayload();
        }

        public override string[] TablesToBatch()
        {
            return new string[] { TinCanConstants.STATEMENTS_TABLE };
        }

        protected override bool Deferred
        {
            get { return true; }
        }

        protected override RowFetcher CreateRowFetcher(string tableName)
        {
            var retVal = (KeyOrderedRowFetcher)base.CreateRowFetcher(tableName);
            // Only statements in version family 1.0.x are fetched. Other statements are never
            // passed to the workers.
            retVal.AddWhereCondition("version_family = @version_family", new EngineSPParam("version_family", TinCanVersionFamily.V1_0_x));
            return retVal;
        }

        protected override void PostExecutionHook()
        {
            var upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            var pathsToCheck = ConfigurationSettings.GetAllTinCanFilesPaths();
            foreach (var filePath in pathsToCheck)
            {
                // With CleanUpFileStore off, the old attachments stay in place on every path.
                if (upgradeSettings.CleanUpFileStore)
                {
                    var checkPath = Path.Combine(filePath, "tincan", "attachments");
                    var fileStore = UpgradeFacilities.Instance.StreamingFileStore;
                    var ciFileStore = fileStore.CreateAlternateFileStore(checkPath);
                    // Empties the "<path>/tincan/attachments" store for this path after batch
                    // processing has run.
                    ciFileStore.Clear();
                }
            }
        }

        protected override IList<AbstractBatchWorker<TenantizeAttachmentsPayload>> CreateProcessingSteps()
        {
            IList<AbstractBatchWorker<TenantizeAttachmentsPayload>> processingSteps = new List<AbstractBatchWorker<TenantizeAttachmentsPayload>>();
            // Order matters: each worker receives the payload as left by the one before it.
            processingSteps.Add(new DetermineStatementIdsWorker());
            processingSteps.Add(new FetchAttachmentMetdataWorker());
            processingSteps.Add(new TenantizeFileStoreAttachmentsWorker());
            return processingSteps;
        }
    }
}
