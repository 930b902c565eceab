/*
 * Pairs a document's stored DocumentInfo with its recalculated one. It also keeps the tenant id
 * and xAPI version needed to open that tenant's object store and the document id used when
 * resolving index conflicts.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.FixDocumentStoreHashes
{
    public class DocumentInfoPair
    {
        public DocumentInfoPair(int tenantId,
            TinCanVersion xapiVersion,
            string documentId,
            DocumentInfo original,
            DocumentInfo updated)
        {
            if (original == null) { throw new ArgumentNullException("original"); }
            if (updated == null) { throw new ArgumentNullException("updated"); }

            // Only the two entries are checked for null; the tenant id, version and document id
            // are stored exactly as given.
            TenantId = tenantId;
            XapiVersion = xapiVersion;
            DocumentId = documentId;
            OriginalEntry = original;
            UpdatedEntry = updated;
        }

        public int TenantId { get; private set; }
        public TinCanVersion XapiVersion { get; private set; }
        public string DocumentId { get; private set; }
        public DocumentInfo OriginalEntry { get; private set; }
        public DocumentInfo UpdatedEntry { get; private set; }
    }
}
