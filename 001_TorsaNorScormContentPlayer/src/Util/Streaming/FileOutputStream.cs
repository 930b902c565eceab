using System.IO;

namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    public class FileOutputStream : OutputStream {

        /// <summary>
        /// Create truncates an existing file, so no old bytes remain past the new end of the
        /// file.
        /// </summary>
        public FileOutputStream(string filePath)
            : base(new FileStream(filePath, FileMode.Create))
        { 

        }
    }
}
