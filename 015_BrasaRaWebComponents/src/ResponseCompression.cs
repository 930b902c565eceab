/*
 * Compresses the response body when the request's Accept-Encoding allows it. gzip is preferred and
 * deflate is used otherwise. The current response filter is wrapped in the compression stream, and
 * the matching Content-Encoding header is added.
 */
using System;
using System.IO.Compression;
using System.Web;

namespace BrasaRa.WebComponents
{
    public class ResponseCompression
    {
        private static bool IsCompressionSupportedByBrowser()
        {
            var acceptEncoding = HttpContext.Current.Request.Headers["Accept-Encoding"];

            // A plain substring test on the header value.
            return !string.IsNullOrEmpty(acceptEncoding) && (acceptEncoding.Contains("gzip") || acceptEncoding.Contains("deflate"));
        }

        public static void EnableIfSupported()
        {
            if (!IsCompressionSupportedByBrowser())
            {
                return;
            }

            var response = HttpContext.Current.Response;

            if (HttpContext.Current.Request.Headers["Accept-Encoding"].Contains("gzip"))
            {
                // The compression stream wraps the existing filter, so earlier filters still run.
                // The header must name the same encoding that was chosen.
                response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "gzip");
            }
            else
            {
                response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "deflate");
            }
        }
    }
}
