// Stand-in for the package Nancy (1.x): a stream wrapper whose Close leaves the inner stream open.
using System.IO;

namespace Nancy.IO
{
    public class UnclosableStreamWrapper : Stream
    {
        private readonly Stream baseStream;

        public UnclosableStreamWrapper(Stream baseStream)
        {
            this.baseStream = baseStream;
        }

        public Stream BaseStream { get { return baseStream; } }

        public override bool CanRead { get { return baseStream.CanRead; } }
        public override bool CanSeek { get { return baseStream.CanSeek; } }
        public override bool CanWrite { get { return baseStream.CanWrite; } }
        public override long Length { get { return baseStream.Length; } }

        public override long Position
        {
            get { return baseStream.Position; }
            set { baseStream.Position = value; }
        }

        public override void Flush() { baseStream.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { return baseStream.Read(buffer, offset, count); }
        public override long Seek(long offset, SeekOrigin origin) { return baseStream.Seek(offset, origin); }
        public override void SetLength(long value) { baseStream.SetLength(value); }
        public override void Write(byte[] buffer, int offset, int count) { baseStream.Write(buffer, offset, count); }

        public override void Close()
        {
            // The inner stream belongs to someone else: flush it, keep it open.
            baseStream.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            baseStream.Flush();
        }
    }
}
