/*
 * Writes multipart framing onto a wrapped OutputStream. A caller writes a boundary, then part
 * headers, then the part body through the inherited Write, repeats this for each part, and ends
 * with the terminator. Boundary lines start with CRLF, so the line break before each delimiter
 * belongs to the delimiter and not to the body.
 */
using System.Collections.Generic;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Util.Streaming
{
    public class MultipartOutputStream : OutputStream
    {
        /// <summary>
        /// The Content-Type parameter that names the boundary ("multipart/mixed;boundary=...").
        /// </summary>
        public const string BOUNDARY_OPT = "boundary=";

        private string boundary;
        private byte[] boundaryBytes;

        public MultipartOutputStream(string boundary, OutputStream wrapped)
            : base(wrapped)
        {
            this.boundary = boundary;
            // Encoded once as ASCII and reused by every WriteBoundary call.
            boundaryBytes = Encoding.ASCII.GetBytes("\r\n--" + boundary);
        }

        public void WriteBoundary()
        {
            Write(boundaryBytes, 0, boundaryBytes.Length);
        }

        public void WriteTerminator()
        {
            byte[] bytes = Encoding.ASCII.GetBytes("\r\n--" + boundary + "--");
            Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Headers are UTF-8 encoded as CRLF name:value with no space after the colon, followed by
        /// a blank line. For example, a Content-Type of text/xml gives
        /// "\r\nContent-Type:text/xml\r\n\r\n", where the leading CRLF ends the boundary line.
        /// </summary>
        public void WriteHeaders(IDictionary<string, string> headers)
        {
            StringBuilder buf = new StringBuilder();
            foreach (string name in headers.Keys)
            {
                buf.Append("\r\n" + name + ":" + headers[name]);
            }
            buf.Append("\r\n\r\n");
            byte[] bytes = Encoding.UTF8.GetBytes(buf.ToString());
            Write(bytes, 0, bytes.Length);
        }

        public string Boundary
        {
            get { return boundary; }
        }
    }
}
