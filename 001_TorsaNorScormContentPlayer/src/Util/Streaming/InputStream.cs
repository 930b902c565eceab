/*
 * Wraps another stream as read-only. Reads, seeks, position, length and closing go to the wrapped
 * stream, while every write path throws. Subclasses reach the inner stream through Wrapped.
 */
using System;
using System.IO;
namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    /// <summary>
    /// Read-only wrapper; writes throw, while reads, seeks and closing pass to the wrapped stream.
    /// The counterpart of OutputStream.
    /// </summary>
    public class InputStream : Stream {

        private Stream wrapped;
        protected Stream Wrapped { get { return this.wrapped; } }

        public InputStream(Stream stream) {
            this.wrapped = stream;
        }

        public override int Read(byte[] buff, int offset, int count) {
            return this.wrapped.Read(buff, offset, count);
        }

        /// <summary>
        /// Reads up to count bytes into the start of buff.
        /// </summary>
        public int Read(byte[] buff, int count) {
            // Fills buff from offset 0.
            return Read(buff, 0, count);
        }

        public override long Seek(long offset, SeekOrigin origin) {
            return this.wrapped.Seek(offset, origin);
        }

        /// <summary>
        /// Closing goes straight to the wrapped stream. Because Stream.Dispose calls Close,
        /// disposing this wrapper also closes the inner stream.
        /// </summary>
        public override void Close() {
            this.wrapped.Close();
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                this.wrapped.Dispose();
            }
        }

        public override bool CanRead {
            get { return this.wrapped.CanRead; }
        }

        public override bool CanSeek {
            get { return this.wrapped.CanSeek; }
        }

        public override bool CanWrite {
            // Always false, so callers that check CanWrite will not write; SetLength and Write
            // throw to match.
            get { return false; }
        }

        public override long Length {
            get { return this.wrapped.Length; }
        }

        public override long Position {
            get { return this.wrapped.Position; }
            set { this.wrapped.Position = value; }
        }

        /// <summary>
        /// Nothing is written or buffered here, so there is nothing to flush.
        /// </summary>
        public override void Flush() {
        }

        public override void SetLength(long value) {
            throw new NotSupportedException("An InputStream cannot be written");
        }

        public override void Write(byte[] buffer, int offset, int count) {
            throw new NotSupportedException("An InputStream cannot be written");
        }
    }
}
