/*
 * Describes one uploaded file, either parsed from a multipart body or assembled from parts the
 * caller has already split out. The parsing constructor skips the preamble, reads the first part's
 * headers and exposes that part's body as File. Content-Type and Content-Disposition are each left
 * null when their header is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic.Streaming {
    public class MultiPartFileInfo : IDisposable{
        private MultipartInputStream mis;

        /// <summary>
        /// Does NOT include the multipart metadata that was in the stream.    
        /// </summary>
        public InputStream File { get; private set; }
        public FormDataContentDisposition Disposition { get; private set; }
        public string InternalContentType { get; private set; }


        public MultiPartFileInfo(Stream multipartStream, string contentType) {
            mis = HttpUtilities.GetMultipartStream(new InputStream(multipartStream), contentType);

            try {
                mis.SkipPreamble();
                IDictionary<string, string> headers = mis.ReadHeaders();
                if (headers.ContainsKey("Content-Type")) {
                    InternalContentType = headers["Content-Type"];
                }
                if (headers.ContainsKey("Content-Disposition")) {
                    Disposition = new FormDataContentDisposition(headers["Content-Disposition"]);
                }
            }
            catch (Exception e) {
                // Any failure while reading the preamble or headers is rethrown as
                // ArgumentException, with the original as the inner exception. The body stream is
                // requested only after the headers parse.
                throw new ArgumentException("Bad multipart format", "fileStream", e);
            }

            File = mis.GetBodyStream();
        }

        public MultiPartFileInfo(InputStream fileStream, FormDataContentDisposition disposition, string contentType) {
            File = fileStream;
            Disposition = disposition;
            InternalContentType = contentType;
        }

        /// <summary>
        /// When the multipart reader exists, it produced File, so only the reader is disposed.
        /// Otherwise File came from the caller through the second constructor and is closed here.
        /// </summary>
        public void Dispose() {
            if (mis != null) {
                mis.Dispose();
                return;
            }

            if (File != null) {
                File.Close();
            }
        }
    }
}
