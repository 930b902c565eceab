using System.IO;

namespace TorsaNor.ScormContentPlayer.Util.Streaming{
    public class FileOutputStream : OutputStream {

        /// <summary>
        /// OpenOrCreate does not truncate, so old bytes past the new end remain in an existing
        /// file.
        /// </summary>
        public FileOutputStream(string filePath)
            : base(new FileStream(filePath, FileMode.OpenOrCreate))
        { 

        }
    }
}
