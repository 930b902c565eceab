/*
 * Collects written bytes in a MemoryStream and returns them as an array, a string or an
 * InputStream.
 */
using System.Linq;
using System.IO;

namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    public class MemoryOutputStream : OutputStream{
        public MemoryOutputStream()
            : base(new MemoryStream())
        { 

        }

        public byte[] GetAsArray() {
            return ((MemoryStream)this.Wrapped).ToArray();
        }

        /// <summary>
        /// Rewinds the stream to the start before reading, so the string covers every written byte
        /// whatever the current position was.
        /// </summary>
        public string GetAsString() {
            Wrapped.Position = 0;
            var reader = new StreamReader(Wrapped);
            return reader.ReadToEnd();
        }

        public InputStream GetInputStream() {
            InputStream stream = new InputStream(Wrapped);
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }
    }
}
