using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.StatementPipe
{
    /// <summary>
    /// The statements of one batch that go to one destination of a pipe, and whether the whole
    /// pipe run fails when sending them fails.
    /// </summary>
    public class StatementDestinationFilterResult
    {
        public StatementDestinationFilterResult(StatementPipeEndpoint endpoint, IList<string> statementIds, bool pipeShouldFailIfBatchFails)
        {
            Endpoint = endpoint;
            StatementIds = statementIds;
            PipeShouldFailIfBatchFails = pipeShouldFailIfBatchFails;
        }

        public StatementPipeEndpoint Endpoint { get; private set; }

        public IList<string> StatementIds { get; private set; }

        public bool PipeShouldFailIfBatchFails { get; private set; }
    }

    /// <summary>
    /// The multipart body being built for one destination: its statements, the hashes of the
    /// attachments they use, and the stream the parts are written to.
    /// </summary>
    public class DestinationBatchHelper
    {
        private readonly System.IO.MemoryStream buffer = new System.IO.MemoryStream();

        public DestinationBatchHelper(StatementDestinationFilterResult filterResult)
        {
            FilterResult = filterResult;
            AttachmentHashes = new HashSet<string>();
            RequestStream = new Util.Streaming.MultipartOutputStream(System.Guid.NewGuid().ToString("N"), new Util.Streaming.OutputStream(buffer));
        }

        public StatementDestinationFilterResult FilterResult { get; private set; }

        public Statement[] StatementList { get; set; }

        public HashSet<string> AttachmentHashes { get; private set; }

        public Util.Streaming.MultipartOutputStream RequestStream { get; private set; }

        /// <summary>
        /// Collects the SHA-2 of every attachment of the batch's statements.
        /// </summary>
        public void SetAttachmentHashesFromStatements()
        {
            AttachmentHashes.Clear();
            if (StatementList == null)
            {
                return;
            }
            foreach (var statement in StatementList)
            {
                var v10 = statement as V10.V10_Statement;
                if (v10 == null || v10.Attachments == null)
                {
                    continue;
                }
                foreach (var attachment in v10.Attachments)
                {
                    if (attachment != null && attachment.Sha2 != null)
                    {
                        AttachmentHashes.Add(attachment.Sha2);
                    }
                }
            }
        }

        public byte[] getStreamBytes()
        {
            RequestStream.Flush();
            return buffer.ToArray();
        }
    }
}
