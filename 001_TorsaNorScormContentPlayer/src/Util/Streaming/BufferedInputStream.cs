using System;
using System.Linq;
using System.IO;

namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    /// <summary>
    ///  An input stream that buffers from a wrapped input stream, and allows
    ///  peeking ahead.  Intended to be used for smallish amounts of look-ahead, ie. 
    ///  input stream scanning.  By default, buffers up to 32k of data at a time,
    ///  so it will not work with the look-ahead window size is increased beyond
    ///  this.
    /// </summary>
    public class BufferedInputStream : IDisposable{

        /// <summary>
        /// The ring holds 32 KB; each refill adds up to 16 KB and happens only below 1 KB buffered,
        /// so it never overflows.
        /// </summary>
        CircularBuffer cb;
        byte[] workingBuff;
        Stream stream;

        public BufferedInputStream(Stream stream) {
            this.cb = new CircularBuffer(32768);
            this.workingBuff = new byte[16384];
            this.stream = stream;
        }

        /// <summary>
        /// Reads data from the buffered input stream.  If not enough data
        /// is available in the buffer to fulfill the request, this will block and 
        /// try to read more data from the wrapped input stream until either the data
        /// is available, or no more data will be read from the stream.
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int Read(byte[] buff, int count) {

            // Performs at most one read from the wrapped stream, so fewer than count bytes can be
            // returned before the end of the stream.
            MakeAvailable();
            if (!this.cb.Empty) {
                return this.cb.Read(buff, count);
            } else {
                // Zero means the buffer is empty and the wrapped stream gave nothing more, which
                // normally signals the end.
                return 0;
            }
        }

        /// <summary>
        /// Peek at data from the buffered input stream.  If not enough data
        /// is available in the buffer to fulfill the request, this will block and 
        /// try to read more data from the wrapped input stream until either the data
        /// is available, or no more data will be read from the stream.
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int Peek(byte[] buff, int count) {
            MakeAvailable();
            if (!this.cb.Empty) {
                // Peeking does not consume the data, so the look-ahead window stays limited by
                // what is buffered.
                return this.cb.Peek(buff, count);
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Skip bytes in the buffered input stream.  If not enough data
        /// is available in the buffer to fulfill the request, this will block and 
        /// try to read more data  from the wrapped input stream until either the data
        /// is available, or no more data will be read from the stream.
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public int Skip(int count) {

            MakeAvailable();
            if (!this.cb.Empty) {
                return this.cb.Skip(count);
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Ensure that there is some data buffered and available to read.  If not enough data
        /// is available in the buffer this will block and try to read more data from the wrapped
        /// input stream until either the data is available, or no more data will be read from the 
        /// stream.  Returns the number of bytes made available.
        /// </summary>
        /// <returns></returns>
        public int MakeAvailable() {
            int bytesCopied = 0;
            // Refills only when under 1 KB remains; for example, with 1,000 bytes buffered a 16 KB
            // read raises the total to at most 17,384 bytes.
            if (this.cb.Count < 1024) {
                bytesCopied = stream.Read(this.workingBuff, 0, this.workingBuff.Length);
                if (bytesCopied > 0) {
                    this.cb.Write(this.workingBuff, bytesCopied);
                }
            }

            return bytesCopied;
        }


        /// <summary>
        /// Disposing this also disposes the wrapped stream.
        /// </summary>
        public void Dispose(){
            if (stream != null) {
                stream.Dispose();
            }
        }
    }
}
