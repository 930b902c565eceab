/*
 * Counts the bytes read through the wrapped stream and throws LimitExceededException once the
 * running total passes the limit. The check comes after the read, so the bytes of the read that
 * crosses the limit are already in the caller's buffer. With a limit of 100, reads of 60 and 60
 * reach 120, and the second read throws.
 */
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    public class LimitingInputStream : InputStream
    {
        private long _totalBytesRead;
        private long _maxTotalNumberOfBytesAllowedToBeRead;

        public LimitingInputStream(long readLimit, Stream originalStream) : base(originalStream)
        {
            _maxTotalNumberOfBytesAllowedToBeRead = readLimit;
        }

        public override int Read(byte[] buffer, int offset, int count) {
            int bytesRead = base.Read(buffer, offset, count);
            _totalBytesRead += bytesRead;
            if (_totalBytesRead > _maxTotalNumberOfBytesAllowedToBeRead) {
                throw new LimitExceededException("Content length exceeds specified limit of " + _maxTotalNumberOfBytesAllowedToBeRead + " bytes");
            }

            return bytesRead;
        }
    }
}
