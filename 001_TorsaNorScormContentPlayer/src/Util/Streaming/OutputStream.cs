/*
 * A write-only Stream decorator. Writes, flushes, length changes and position changes go straight
 * to the wrapped stream, while Read and Seek throw InvalidOperationException and CanRead reports
 * false. Subclasses reach the wrapped stream through the protected Wrapped property.
 */
using System;
using System.IO;
namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    public class OutputStream : Stream {

        private Stream wrapped;
        protected Stream Wrapped { get { return this.wrapped; } }

        public OutputStream(Stream stream) {
            this.wrapped = stream;
            
        }

        public override void Write(byte[] buff, int offset, int count) {
            this.wrapped.Write(buff, offset, count);
        }

        /// <summary>
        /// Flushing is skipped when the wrapped stream no longer accepts writes, so Close can call
        /// Flush even after the wrapped stream has been closed.
        /// </summary>
        public override void Flush() {
            if (this.wrapped.CanWrite) {
                this.wrapped.Flush();
            }
        }

        public override void Close()
        {
            Flush();
            this.wrapped.Close();
        }

        /// <summary>
        /// Disposes the wrapped stream whatever the disposing flag is, so disposing this decorator
        /// also disposes the stream it wraps.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.wrapped.Dispose();
        }

        public override bool CanWrite {
            get {
                return this.wrapped.CanWrite;
            }
        }

        public override long Length {
            get {
                return this.wrapped.Length;
            }
        }

        public override long Position {
            get {
                return this.wrapped.Position;
            }
            set {
                this.wrapped.Position = value;
            }
        }

        public override void SetLength(long value) {
            this.wrapped.SetLength(value);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new InvalidOperationException();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new InvalidOperationException();
        }

        public override bool CanRead
        {
            get { return false; }
        }

        public override bool CanSeek
        {
            get { throw new NotImplementedException(); }
        }
    }
}
