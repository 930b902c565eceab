using System.IO;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic.Streaming;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    /// <summary>
    /// Utilities for working with streams.
    /// </summary>
    public static class StreamUtil {
        /// <summary>
        /// Read all data from the inputStream.
        /// </summary>
        /// <remarks>
        /// WARNING: This method is very resource intensive and should only be
        /// used for small streams.
        /// </remarks>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string ReadAsString(InputStream input) {
            var outcome = new MemoryOutputStream();
            // Copies until end of stream into memory with no size cap.
            Copier.Copy(input, outcome);
            return outcome.GetAsString();
        }

        /// <summary>
        /// Read a string and return it as an inputstream.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static InputStream GetStringAsStream(string str) {
            // UTF-8 is the default encoding.
            return GetStringAsStream(str, "UTF-8");
        }

        /// <summary>
        /// Wraps the .NET stream in an instance of this class.
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public static InputStream WrapInputStream(this Stream inStream) {
            return new InputStream(inStream);
        }

        /// <summary>
        /// Read a string with an encoding and return it as an inputstream.
        /// </summary>
        /// <param name="str"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static InputStream GetStringAsStream(string str, string encoding) {
            // Encoding.GetEncoding throws for an unknown encoding name. The whole string is
            // encoded in memory first.
            return new InputStream(new MemoryStream(Encoding.GetEncoding(encoding).GetBytes(str)));
        }

		/// <summary>
		/// Check whether the length can be obtained for a stream (known)
		/// or not (unknown).
		/// </summary>
		/// <param name="inStream"></param>
		/// <returns></returns>
		public static bool CanDetermineLength(Stream inStream) {
			try {
				// Length throws NotSupportedException on streams that cannot seek. Any exception
				// is treated as unknown length, and no data is read from the stream.
				long length = inStream.Length;
				return true;
			} catch (System.Exception e) {
				return false;
			}
		}
	}
}
