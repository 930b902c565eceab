/*
 * Runs the engine's handlers in-process. WorkerRequest feeds ASP.NET a verb, a header dictionary
 * and a preloaded body, and records the status and headers the handler sends into an Exchange. The
 * body goes to a StringWriter that callers copy into the Exchange after flushing. Send wraps all
 * this for the LRS handler, TCAPIHandler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using TorsaNor.ScormContentPlayer.Util;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// Requests to the engine's HTTP handlers as ASP.NET gives them (a worker request with headers
    /// and a body), and the status, headers and body they answer with.
    /// </summary>
    internal static class HttpHarness
    {
        /// <summary>
        /// Status stays 0 until the response sends one; header names are compared without regard to
        /// case.
        /// </summary>
        internal class Exchange
        {
            public int Status;
            public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public string Body;
        }

        /// <summary>
        /// A SimpleWorkerRequest rooted at virtual path / over the test's base directory, answering
        /// ASP.NET's questions about the request from its fields.
        /// </summary>
        internal class WorkerRequest : SimpleWorkerRequest
        {
            private readonly string verb;
            private readonly IDictionary<string, string> headers;
            private readonly byte[] body;
            private readonly Exchange exchange;

            public WorkerRequest(string page, string query, TextWriter output, string verb, IDictionary<string, string> headers, byte[] body, Exchange exchange)
                : base("/", AppDomain.CurrentDomain.BaseDirectory, page, query, output)
            {
                this.verb = verb;
                this.headers = headers;
                this.body = body;
                this.exchange = exchange;
            }

            public override string GetHttpVerbName() { return verb; }

            /// <summary>
            /// ASP.NET asks for known headers by index; the index is turned into the header's name
            /// and looked up in the dictionary, giving null when absent.
            /// </summary>
            public override string GetKnownRequestHeader(int index)
            {
                string value;
                return headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
            }

            /// <summary>
            /// Every dictionary header that has no known-header index is passed on as a name and
            /// value pair.
            /// </summary>
            public override string[][] GetUnknownRequestHeaders()
            {
                var result = new List<string[]>();
                foreach (var header in headers)
                {
                    if (GetKnownRequestHeaderIndex(header.Key) < 0)
                    {
                        result.Add(new[] { header.Key, header.Value });
                    }
                }
                return result.ToArray();
            }

            public override byte[] GetPreloadedEntityBody() { return body; }

            /// <summary>
            /// The whole body is reported as preloaded, so ASP.NET reads it from
            /// GetPreloadedEntityBody and asks for no more.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override void SendStatus(int statusCode, string statusDescription) { exchange.Status = statusCode; }

            public override void SendKnownResponseHeader(int index, string value) { exchange.Headers[GetKnownResponseHeaderName(index)] = value; }

            public override void SendUnknownResponseHeader(string name, string value) { exchange.Headers[name] = value; }
        }

        /// <summary>
        /// Copies the headers into a case-insensitive dictionary, leaving the caller's dictionary
        /// unchanged, and sets Content-Length from the UTF-8 body when there is one; a null body
        /// sends no bytes and no length.
        /// </summary>
        internal static Exchange Send(string verb, string path, string query, IDictionary<string, string> headers, string body)
        {
            var exchange = new Exchange();
            var output = new StringWriter();
            byte[] bytes = body == null ? new byte[0] : Encoding.UTF8.GetBytes(body);
            var requestHeaders = new Dictionary<string, string>(headers ?? new Dictionary<string, string>(), StringComparer.OrdinalIgnoreCase);
            if (body != null)
            {
                requestHeaders["Content-Length"] = bytes.Length.ToString();
            }
            var worker = new WorkerRequest(path.TrimStart('/'), query ?? "", output, verb, requestHeaders, bytes, exchange);
            var context = new HttpContext(worker);
            // RequestUrl holds the path with ?query appended when the query is non-empty, e.g.
            // /lrs/statements?limit=1.
            context.Items["RequestUrl"] = path + (string.IsNullOrEmpty(query) ? "" : "?" + query);
            new TCAPIHandler().ProcessRequest(context);
            context.Response.Flush();
            exchange.Body = output.ToString();
            // Falls back to the response's status code when SendStatus was never called.
            if (exchange.Status == 0)
            {
                exchange.Status = context.Response.StatusCode;
            }
            return exchange;
        }
    }
}
