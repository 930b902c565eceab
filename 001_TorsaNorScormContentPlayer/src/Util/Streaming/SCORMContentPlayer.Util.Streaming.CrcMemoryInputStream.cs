using ICSharpCode.SharpZipLib.Checksum;

namespace TorsaNor.ScormContentPlayer.Util.Streaming
{
    public class CrcMemoryInputStream : MemoryInputStream
    {
        private long crc;
        /**
         * Create a MemoryInputStream around a buffer.
         *
         * @param buffer the data to stream
         */
        public CrcMemoryInputStream(byte[] buffer) : base(buffer)
        {
            // CRC is computed once over the whole buffer at construction. Later changes to the
            // array are not reflected.
            Crc32 chk = new Crc32();
            chk.Update(buffer);
            crc = chk.Value;
        }

        public long Crc32
        {
            get
            {
                return crc;
            }
        }
    }
}
