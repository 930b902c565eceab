using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.DeduplicateExternalKeys
{
    /// <summary>
    /// The deduplication phase's batch payload: the table's metadata and the duplicate groups found in the batch.
    /// </summary>
    public class DeduplicationPayload
    {
        public DeduplicationPayload(DeduplicationMetadata metadata)
        {
            Metadata = metadata;
            Duplicates = new List<DeduplicationResult>();
        }

        public DeduplicationMetadata Metadata { get; private set; }

        public IList<DeduplicationResult> Duplicates { get; private set; }
    }
}
