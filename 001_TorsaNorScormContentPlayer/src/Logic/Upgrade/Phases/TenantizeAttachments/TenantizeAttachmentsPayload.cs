/*
 * Data carried through the tenantize-attachments batch: statement IDs grouped by tenant as input,
 * and attachments grouped by tenant, filled in by FetchAttachmentMetdataWorker. Both lists are
 * created in the constructor and have private setters, so workers add to them but never replace
 * them.
 */
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.TenantizeAttachments
{
    public class TenantizeAttachmentsPayload
    {
        public TenantizeAttachmentsPayload()
        {
            AttachmentsByTenantId = new TenantizedList<Attachment>();
            StatementIdsByTenantId = new TenantizedList<string>();
        }

        public TenantizedList<string> StatementIdsByTenantId { get; private set; }
        public TenantizedList<Attachment> AttachmentsByTenantId { get; private set; }
    }
}
