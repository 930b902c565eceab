// Stand-in for the package Nancy (1.x): the incoming request, its headers, query, form, body and uploaded files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Nancy
{
    public class Request
    {
        private readonly RequestHeaders headers;

        /// <param name="method">HTTP method.</param>
        /// <param name="url">Full address of the request.</param>
        /// <param name="body">Request body (may be null).</param>
        /// <param name="headers">Request headers (may be null).</param>
        /// <param name="ip">Address of the client.</param>
        /// <param name="path">Path below the site's root; defaults to the address's path.</param>
        public Request(string method, Uri url, Stream body = null, IDictionary<string, IEnumerable<string>> headers = null, string ip = null, string path = null)
        {
            // A null method becomes GET here, while Nancy's Request throws for a null or empty
            // method.
            Method = (method ?? "GET").ToUpperInvariant();
            // The address is a System.Uri here; Nancy's Request takes and exposes its own Url
            // type.
            Url = url;
            Path = string.IsNullOrEmpty(path) ? Uri.UnescapeDataString(url.AbsolutePath) : path;
            UserHostAddress = ip;
            this.headers = new RequestHeaders(headers ?? new Dictionary<string, IEnumerable<string>>());
            // The whole body is copied into memory, whereas Nancy wraps it in a RequestStream that
            // can move a large body to a temporary file.
            var buffered = new MemoryStream();
            if (body != null)
            {
                body.CopyTo(buffered);
            }
            buffered.Position = 0;
            Body = buffered;
            Query = FormParser.ParseUrlEncoded(url.Query.TrimStart('?'));
            Form = new DynamicDictionary();
            Files = new List<HttpFile>();
            FormParser.ParseBody(this);
            Body.Position = 0;
        }

        public string Method { get; private set; }

        public Uri Url { get; private set; }

        public string Path { get; private set; }

        public string UserHostAddress { get; private set; }

        public RequestHeaders Headers { get { return headers; } }

        public dynamic Query { get; set; }

        public dynamic Form { get; set; }

        public Stream Body { get; private set; }

        public IEnumerable<HttpFile> Files { get; internal set; }
    }

    public class RequestHeaders : IEnumerable<KeyValuePair<string, IEnumerable<string>>>
    {
        private readonly Dictionary<string, IEnumerable<string>> headers;

        public RequestHeaders(IDictionary<string, IEnumerable<string>> headers)
        {
            this.headers = new Dictionary<string, IEnumerable<string>>(headers, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>All values of a header; empty when it is absent.</summary>
        public IEnumerable<string> this[string name]
        {
            get
            {
                IEnumerable<string> values;
                return headers.TryGetValue(name, out values) ? values : Enumerable.Empty<string>();
            }
        }

        public IEnumerable<string> Keys { get { return headers.Keys; } }

        private string First(string name)
        {
            return this[name].FirstOrDefault();
        }

        public string Authorization { get { return First("Authorization"); } }

        /// <summary>
        /// A plain string here; in Nancy's RequestHeaders, ContentType is a MediaRange.
        /// </summary>
        public string ContentType { get { return First("Content-Type"); } }

        public string UserAgent { get { return First("User-Agent"); } }

        public string Host { get { return First("Host"); } }

        public IEnumerator<KeyValuePair<string, IEnumerable<string>>> GetEnumerator()
        {
            return headers.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One uploaded file of a multipart body.</summary>
    public class HttpFile
    {
        public HttpFile(string contentType, string name, Stream value, string key)
        {
            ContentType = contentType;
            Name = name;
            Value = value;
            Key = key;
        }

        public string ContentType { get; private set; }

        /// <summary>The file name the client sent.</summary>
        public string Name { get; private set; }

        /// <summary>The form field the file came in.</summary>
        public string Key { get; private set; }

        public Stream Value { get; private set; }
    }

    internal static class FormParser
    {
        /// <summary>name=value&amp;… into a bag; a repeated name keeps its values joined by commas.</summary>
        internal static DynamicDictionary ParseUrlEncoded(string text)
        {
            var bag = new DynamicDictionary();
            var collected = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            var order = new List<string>();
            foreach (var pair in (text ?? "").Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var at = pair.IndexOf('=');
                var name = Decode(at < 0 ? pair : pair.Substring(0, at));
                var value = at < 0 ? "" : Decode(pair.Substring(at + 1));
                List<string> list;
                if (!collected.TryGetValue(name, out list))
                {
                    collected[name] = list = new List<string>();
                    order.Add(name);
                }
                list.Add(value);
            }
            foreach (var name in order)
            {
                bag[name] = string.Join(",", collected[name]);
            }
            return bag;
        }

        private static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        internal static void ParseBody(Request request)
        {
            var contentType = request.Headers.ContentType;
            if (string.IsNullOrEmpty(contentType) || request.Body.Length == 0)
            {
                return;
            }
            var mediaType = contentType.Split(';')[0].Trim().ToLowerInvariant();
            if (mediaType == "application/x-www-form-urlencoded")
            {
                var text = new StreamReader(request.Body, Encoding.UTF8).ReadToEnd();
                request.Form = ParseUrlEncoded(text);
            }
            else if (mediaType.StartsWith("multipart/form-data"))
            {
                var boundary = Parameter(contentType, "boundary");
                if (boundary != null)
                {
                    ParseMultipart(request, boundary);
                }
            }
        }

        private static string Parameter(string headerValue, string name)
        {
            foreach (var part in headerValue.Split(';').Skip(1))
            {
                var at = part.IndexOf('=');
                if (at > 0 && string.Equals(part.Substring(0, at).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(at + 1).Trim().Trim('"');
                }
            }
            return null;
        }

        private static void ParseMultipart(Request request, string boundary)
        {
            var data = ((MemoryStream)request.Body).ToArray();
            var delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            var files = new List<HttpFile>();
            var form = (DynamicDictionary)request.Form;
            var start = IndexOf(data, delimiter, 0);
            while (start >= 0)
            {
                var partStart = start + delimiter.Length;
                if (partStart + 1 < data.Length && data[partStart] == '-' && data[partStart + 1] == '-')
                {
                    break; // closing delimiter
                }
                partStart = SkipLineBreak(data, partStart);
                var next = IndexOf(data, delimiter, partStart);
                if (next < 0)
                {
                    break;
                }
                var partEnd = next;
                // The line break before a delimiter belongs to the delimiter.
                if (partEnd >= 2 && data[partEnd - 2] == '\r' && data[partEnd - 1] == '\n')
                {
                    partEnd -= 2;
                }
                else if (partEnd >= 1 && data[partEnd - 1] == '\n')
                {
                    partEnd -= 1;
                }
                ReadPart(data, partStart, partEnd, form, files);
                start = next;
            }
            request.Files = files;
        }

        private static void ReadPart(byte[] data, int start, int end, DynamicDictionary form, List<HttpFile> files)
        {
            var headerEnd = IndexOf(data, new byte[] { 13, 10, 13, 10 }, start);
            var separatorLength = 4;
            if (headerEnd < 0 || headerEnd > end)
            {
                headerEnd = IndexOf(data, new byte[] { 10, 10 }, start);
                separatorLength = 2;
            }
            if (headerEnd < 0 || headerEnd > end)
            {
                return;
            }
            var headerText = Encoding.UTF8.GetString(data, start, headerEnd - start);
            string disposition = null, partType = null;
            foreach (var line in headerText.Split('\n'))
            {
                var at = line.IndexOf(':');
                if (at <= 0)
                {
                    continue;
                }
                var name = line.Substring(0, at).Trim();
                var value = line.Substring(at + 1).Trim();
                if (name.Equals("Content-Disposition", StringComparison.OrdinalIgnoreCase))
                {
                    disposition = value;
                }
                else if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    partType = value;
                }
            }
            if (disposition == null)
            {
                return;
            }
            var fieldName = Parameter(disposition, "name");
            var fileName = Parameter(disposition, "filename");
            var bodyStart = headerEnd + separatorLength;
            var length = Math.Max(0, end - bodyStart);
            if (fileName != null)
            {
                files.Add(new HttpFile(partType ?? "application/octet-stream", fileName,
                    new MemoryStream(data, bodyStart, length, false), fieldName));
            }
            else if (fieldName != null)
            {
                form[fieldName] = Encoding.UTF8.GetString(data, bodyStart, length);
            }
        }

        private static int SkipLineBreak(byte[] data, int at)
        {
            if (at < data.Length && data[at] == '\r')
            {
                at++;
            }
            if (at < data.Length && data[at] == '\n')
            {
                at++;
            }
            return at;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (var i = from; i <= data.Length - pattern.Length; i++)
            {
                var j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
