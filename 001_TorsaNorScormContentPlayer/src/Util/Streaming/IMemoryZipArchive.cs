/*
 * Declares a disposable zip archive built in memory. Entries are added from text, or from a stream
 * with optional compression, then Finish and GetStream complete the archive and return it as a
 * CRC-tracking stream.
 */
namespace TorsaNor.ScormContentPlayer.Util.Streaming
{
    public interface IMemoryZipArchive : System.IDisposable
    {
        void AddEntry(string entryName, string entryContents);

        void AddEntry(string entryName, InputStream entryContents, bool compress);

        void Finish();

        CrcMemoryInputStream GetStream();
    }
}
