/*
 * Holds an export result for download: an open input stream, the zip file name, and its length in
 * bytes, all set once by the constructor.
 */
using System;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic 
{
    public class DownloadInfo {
        public InputStream Stream { get; private set; }
        public String ZipName { get; private set; }
        public long ContentLength { get; private set; }

        public DownloadInfo(InputStream stream, String zipName, long contentLength) {
            Stream = stream;
            ZipName = zipName;
            ContentLength = contentLength;
        }
    }
}
