using System.IO;

// ReSharper disable once CheckNamespace

namespace TorsaNor.ScormContentPlayer.Util.Streaming
{
    /// <summary>
    /// An <see cref="InputStream"/> that is created with a file path rather than
    /// an existing stream
    /// </summary>
    public class FileInputStream : InputStream
    {
        /// <summary>
        /// FileMode.Open throws if the file is missing; the file is opened for reading only,
        /// and other readers are allowed.
        /// </summary>
        public FileInputStream(string filePath): base(new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)){}
    }
}
