namespace TorsaNor.ScormContentPlayer.Logic.TinCan.Documents
{
    /// <summary>
    /// Told to the integration after a state, activity profile or agent profile document is
    /// stored: the request's context and the document as stored.
    /// </summary>
    public class DocumentStoredEvent
    {
        public DocumentStoredEvent(TCAPIContext context, Document document)
        {
            Context = context;
            Document = document;
        }

        public TCAPIContext Context { get; private set; }

        public Document Document { get; private set; }
    }
}
