using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    /// <summary>
    /// Reads a multipart body (RFC 2046) part by part: ReadBoundary (or SkipPreamble) moves to the
    /// next part, ReadHeaders reads its headers, then ReadBodyData or GetBodyStream gives its body.
    /// </summary>
    public class MultipartInputStream : InputStream {

        private readonly byte[] delimiter;
        private readonly int[] failure;
        private readonly Queue<byte> pushedBack = new Queue<byte>();
        private readonly Queue<byte> pendingBody = new Queue<byte>();
        private int matched;
        private bool atDelimiter;
        private bool finished;

        public MultipartInputStream(InputStream input, string boundary)
            : base(input) {
            if (string.IsNullOrEmpty(boundary)) {
                throw new MalformedMultipartStreamException("A multipart stream needs a boundary");
            }
            delimiter = Encoding.ASCII.GetBytes("\r\n--" + boundary);
            failure = BuildFailure(delimiter);
            // The first boundary may start the stream without a line break before it.
            pushedBack.Enqueue((byte)'\r');
            pushedBack.Enqueue((byte)'\n');
        }

        /// <summary>
        /// Skips everything before the first part; false when the stream holds no part.
        /// </summary>
        public bool SkipPreamble() {
            bool found = ReadBoundary();
            if (!found) {
                throw new MalformedMultipartStreamException("No multipart boundary was found");
            }
            return found;
        }

        /// <summary>
        /// Moves past the rest of the current part to the next boundary. True when another part
        /// follows, false at the closing boundary or the end of the stream.
        /// </summary>
        public bool ReadBoundary() {
            if (finished) {
                return false;
            }
            if (!atDelimiter) {
                while (ReadBodyByte() >= 0) {
                }
                pendingBody.Clear();
                if (!atDelimiter) {
                    finished = true;
                    return false;
                }
            }
            atDelimiter = false;
            int first = ReadRawByte();
            int second = ReadRawByte();
            if (first == '-' && second == '-') {
                finished = true;
                return false;
            }
            // Skip transport padding up to the end of the boundary line.
            while (!(first == '\r' && second == '\n')) {
                if (second < 0) {
                    throw new MalformedMultipartStreamException("The stream ended inside a boundary line");
                }
                first = second;
                second = ReadRawByte();
            }
            return true;
        }

        /// <summary>
        /// Reads the current part's headers, up to the empty line.
        /// </summary>
        public IDictionary<string, string> ReadHeaders() {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string line;
            while ((line = ReadLine()).Length > 0) {
                int colon = line.IndexOf(':');
                if (colon <= 0) {
                    throw new MalformedMultipartStreamException("Bad multipart header line: " + line);
                }
                headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return headers;
        }

        /// <summary>
        /// Copies the current part's body to output.
        /// </summary>
        public void ReadBodyData(Stream output) {
            byte[] buffer = new byte[8192];
            int read;
            while ((read = ReadBody(buffer, 0, buffer.Length)) > 0) {
                output.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// A stream over the current part's body; it ends at the next boundary.
        /// </summary>
        public InputStream GetBodyStream() {
            return new InputStream(new PartBodyStream(this));
        }

        private int ReadBody(byte[] buffer, int offset, int count) {
            int total = 0;
            while (total < count) {
                int b = ReadBodyByte();
                if (b < 0) {
                    break;
                }
                buffer[offset + total] = (byte)b;
                total++;
            }
            return total;
        }

        /// <summary>
        /// The next byte of the current part's body, or -1 at its end (the boundary is consumed).
        /// </summary>
        private int ReadBodyByte() {
            while (pendingBody.Count == 0) {
                if (atDelimiter || finished) {
                    return -1;
                }
                int b = ReadRawByte();
                if (b < 0) {
                    for (int i = 0; i < matched; i++) {
                        pendingBody.Enqueue(delimiter[i]);
                    }
                    matched = 0;
                    finished = true;
                    break;
                }
                while (matched > 0 && b != delimiter[matched]) {
                    int keep = failure[matched - 1];
                    for (int i = 0; i < matched - keep; i++) {
                        pendingBody.Enqueue(delimiter[i]);
                    }
                    matched = keep;
                }
                if (b == delimiter[matched]) {
                    matched++;
                    if (matched == delimiter.Length) {
                        matched = 0;
                        atDelimiter = true;
                    }
                } else {
                    pendingBody.Enqueue((byte)b);
                }
            }
            return pendingBody.Count > 0 ? pendingBody.Dequeue() : -1;
        }

        private string ReadLine() {
            var bytes = new List<byte>();
            while (true) {
                int b = ReadRawByte();
                if (b < 0) {
                    throw new MalformedMultipartStreamException("The stream ended inside the part headers");
                }
                if (b == '\n') {
                    break;
                }
                bytes.Add((byte)b);
            }
            if (bytes.Count > 0 && bytes[bytes.Count - 1] == '\r') {
                bytes.RemoveAt(bytes.Count - 1);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private int ReadRawByte() {
            if (pushedBack.Count > 0) {
                return pushedBack.Dequeue();
            }
            return Wrapped.ReadByte();
        }

        private static int[] BuildFailure(byte[] pattern) {
            int[] result = new int[pattern.Length];
            int k = 0;
            for (int i = 1; i < pattern.Length; i++) {
                while (k > 0 && pattern[i] != pattern[k]) {
                    k = result[k - 1];
                }
                if (pattern[i] == pattern[k]) {
                    k++;
                }
                result[i] = k;
            }
            return result;
        }

        public override int Read(byte[] buff, int offset, int count) {
            return ReadBody(buff, offset, count);
        }

        /// <summary>
        /// The body of one part, read through the owning multipart stream.
        /// </summary>
        private class PartBodyStream : Stream {
            private readonly MultipartInputStream owner;

            public PartBodyStream(MultipartInputStream owner) {
                this.owner = owner;
            }

            public override int Read(byte[] buffer, int offset, int count) {
                return owner.ReadBody(buffer, offset, count);
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position {
                get { throw new NotSupportedException(); }
                set { throw new NotSupportedException(); }
            }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
