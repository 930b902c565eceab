/*
 * Passes reads through to the wrapped InputStream and feeds the Hasher only the bytes each read
 * actually returned, from offset up to offset plus the count read. The digest therefore covers
 * exactly what the caller consumed, and it is complete only after the stream has been read to the
 * end.
 */
using TorsaNor.ScormContentPlayer.Util.Encryption;
namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    public class HashingInputStream : InputStream{

        private Hasher hasher;
        public Hasher Hasher { get { return this.hasher; } }

        public HashingInputStream(HasherAlgorithm hasherAlgorithm, InputStream input)
            : this(new Hasher(hasherAlgorithm), input)
        { }

        public HashingInputStream(Hasher hasher, InputStream input)
            : base(input)
        {
            this.hasher = hasher;
        }

        public override int Read(byte[] buff, int offset, int count) {
            int bytesRead = base.Read(buff, offset, count);
            if (bytesRead > 0) {
                this.hasher.Digest(buff, offset, bytesRead);
            }
            return bytesRead;
        }
    }
}
