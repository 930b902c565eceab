using System;
using System.IO;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    /// <summary>
    /// Copies one stream into another.
    /// </summary>
    public static class Copier {
        private const int BufferSize = 81920;

        /// <summary>
        /// Copies everything; returns the number of bytes copied.
        /// </summary>
        public static long Copy(Stream input, Stream output) {
            return Copy(input, output, long.MaxValue, false);
        }

        /// <summary>
        /// Copies at most limit bytes and returns how many were copied. When throwOnLimit is set and
        /// the input holds more than limit bytes, a LimitExceededException is raised.
        /// </summary>
        public static long Copy(Stream input, Stream output, long limit, bool throwOnLimit) {
            byte[] buffer = new byte[BufferSize];
            long total = 0;
            while (total < limit) {
                int wanted = (int)Math.Min(buffer.Length, limit - total);
                int read = input.Read(buffer, 0, wanted);
                if (read <= 0) {
                    return total;
                }
                output.Write(buffer, 0, read);
                total += read;
            }
            if (throwOnLimit && input.Read(buffer, 0, 1) > 0) {
                throw new LimitExceededException("Content length exceeds specified limit of " + limit + " bytes");
            }
            return total;
        }
    }
}
