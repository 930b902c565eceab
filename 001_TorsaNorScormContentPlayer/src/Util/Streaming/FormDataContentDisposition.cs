/*
 * Extracts the filename from a Content-Disposition header value. The header is split on ';' and
 * each part on '='. The first part whose trimmed key is "filename" and whose value is non-empty
 * after removing quotes wins, so form-data; name="f"; filename="a.zip" yields a.zip. FileName
 * stays null when no such part exists, and FromDerivedFileName sets it directly.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    public class FormDataContentDisposition {
        public static FormDataContentDisposition FromDerivedFileName(string filename) {
            FormDataContentDisposition contentDisposition = new FormDataContentDisposition("");
            contentDisposition.FileName = filename;

            return contentDisposition;
        }

        public string FileName { get; private set; }

        public FormDataContentDisposition(string header) {
            string[] parts = header.Split(new char[] { ';' });
            //p[0] = form-data, p[1] = file=<dataInfo>

            foreach (string part in parts) {
                string[] pair = part.Split(new char[] { '=' });
                if (pair[0].Trim().Equals("filename")) {
                    //trim any quotes around the file name, get <dataInfo>
                    string value = pair[1].Replace("\"", "");

                    if (!String.IsNullOrEmpty(value)) {
                        this.FileName = value;
                        return;
                    }
                }
            }
            return;
        }
    }
}
