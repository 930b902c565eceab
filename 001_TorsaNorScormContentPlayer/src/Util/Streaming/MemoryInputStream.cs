/*
 * Reads a byte array as an InputStream by wrapping it in a MemoryStream.
 */
using System.IO;

namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    public class MemoryInputStream : InputStream {

        public MemoryInputStream(byte[] buffer)
            : base(new MemoryStream(buffer))
        {

        }
    }
}
