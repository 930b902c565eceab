/*
 * Batch worker that copies each xAPI attachment file in a batch from its older shared file-store
 * key to a per-tenant location. For every tenant that has attachments, it builds that tenant's
 * configuration once. For each attachment, it derives the old key with
 * ObjectKeyRewriter.Get2014AttachmentKey and the new key with ObjectKeyMapper, then prefixes the
 * new key with "tenant" and the engine tenant ID. A missing source file is logged and skipped
 * rather than failing the batch.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.TenantizeAttachments
{
    public class TenantizeFileStoreAttachmentsWorker
        : AbstractBatchWorker<TenantizeAttachmentsPayload>
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof (TenantizeFileStoreAttachmentsWorker));

        public override WorkerType Type
        {
            get { return WorkerType.AccessesFilesystem; }
        }

        public override void ProcessBatch(Batch<TenantizeAttachmentsPayload> batch)
        {
            TenantizedList<Attachment> tenantizedAttachments = batch.Payload.AttachmentsByTenantId;
            foreach (int tenantId in tenantizedAttachments.TenantIdsWithItems)
            {
                ExternalConfiguration config = ExternalConfiguration.Create(tenantId);
                foreach (Attachment attachment in tenantizedAttachments.GetItems(tenantId))
                {
                    FixFileStore(config, attachment);
                }
            }
        }
        
        private void FixFileStore(ExternalConfiguration config, Attachment attachment)
        {
            // The hash is lowercased before both keys are built, so the old and new locations come
            // from the same form whatever the case in the statement.
            string shaRaw = attachment.Sha2.ToLowerInvariant();

            string originalLocation = ObjectKeyRewriter.Get2014AttachmentKey(shaRaw); // The old location of the file

            // With an engine tenant ID of 7, the destination becomes "tenant7/" followed by this
            // key.
            string newKey = new ObjectKeyMapper().AttachmentKey(shaRaw);

            //set the new file location based on the tenant and the new key
            string target = "tenant" + config.EngineTenant.Id + "/" + newKey;

            //this is a bit weird but we get easy access to a streaming file store by doing run with source file store 
            var fileStore = UpgradeFacilities.Instance.StreamingFileStore;
            if(!fileStore.Exists(originalLocation))
            {
                Logger.WarningFormat("Skipping missing attachment {0}", shaRaw);
                return;
            }
            Logger.DebugFormat("Copying {0} to {1}", originalLocation, target);
            // This is a copy, not a move: the file stays at its original location, so several
            // tenants that reference the same hash each get their own copy.
            fileStore.Copy(originalLocation, target);
        }
    }
}
