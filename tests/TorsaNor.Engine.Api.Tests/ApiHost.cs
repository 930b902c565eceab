using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using Nancy;
using Nancy.Bootstrapper;
using Xunit;

namespace TorsaNor.Engine.Api.Tests
{
    /// <summary>
    /// The engine API as the site serves it: the project's ApiBootstrapper (found in the TorsaNor.Engine assembly),
    /// its discovered modules, start-up tasks, serializer and body deserializer. Each request gets an ASP.NET
    /// HttpContext, as the API keeps the caller's credential there.
    /// </summary>
    internal static class ApiHost
    {
        internal const string EngineAssembly = "TorsaNor.Engine";
        private static INancyEngine engine;

        internal static Type EngineType(string fullName)
        {
            return Type.GetType(fullName + ", " + EngineAssembly, false);
        }

        private static INancyEngine Engine
        {
            get
            {
                if (engine == null)
                {
                    EngineDatabase.Use();
                    var bootstrapper = (INancyBootstrapper)Activator.CreateInstance(EngineType("TorsaNor.Engine.api.util.ApiBootstrapper"));
                    bootstrapper.Initialise();
                    engine = bootstrapper.GetEngine();
                }
                return engine;
            }
        }

        internal static ApiReply Send(string method, string pathAndQuery, string body = null, string contentType = null, string authorization = null)
        {
            return Send(method, pathAndQuery, body == null ? null : Encoding.UTF8.GetBytes(body), contentType, authorization);
        }

        internal static ApiReply Send(string method, string pathAndQuery, byte[] body, string contentType, string authorization)
        {
            // ASP.NET's configuration system reads the application's paths from the AppDomain, as a host sets them.
            if (AppDomain.CurrentDomain.GetData(".appPath") == null)
            {
                AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
                AppDomain.CurrentDomain.SetData(".appVPath", "/");
            }
            // The engine starts outside of any request, as the site's first request would find it.
            HttpContext.Current = null;
            var nancy = Engine;
            var url = new Uri("http://127.0.0.1" + pathAndQuery);
            // v2 takes the tenant from this header; every request here is for the default tenant.
            var headers = new Dictionary<string, IEnumerable<string>> { { "engineTenantName", new[] { "default" } } };
            if (contentType != null)
            {
                headers["Content-Type"] = new[] { contentType };
            }
            if (authorization != null)
            {
                headers["Authorization"] = new[] { authorization };
            }
            HttpContext.Current = new HttpContext(new WorkerRequest(method, url, headers));
            var bytes = body == null ? null : new MemoryStream(body);
            var context = nancy.HandleRequest(new Request(method, url, bytes, headers, "127.0.0.1"));
            var output = new MemoryStream();
            context.Response.Contents(output);
            return new ApiReply((int)context.Response.StatusCode, context.Response.Headers, output.ToArray());
        }

        internal static string Basic(string key, string secret)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(key + ":" + secret));
        }
    }

    /// <summary>The ASP.NET side of one request (path, query, method and headers), as the site's handler sees it.</summary>
    internal class WorkerRequest : System.Web.Hosting.SimpleWorkerRequest
    {
        private readonly string _method;
        private readonly IDictionary<string, IEnumerable<string>> _headers;
        private readonly byte[] _body;

        public WorkerRequest(string method, Uri url, IDictionary<string, IEnumerable<string>> headers, byte[] body = null)
            : base(url.AbsolutePath.TrimStart('/'), url.Query.TrimStart('?'), new StringWriter())
        {
            _method = method;
            _headers = headers;
            _body = body;
        }

        /// <summary>A posted form, for the pages the site serves beside the API (as ASP.NET reads it).</summary>
        public override byte[] GetPreloadedEntityBody()
        {
            return _body;
        }

        public override bool IsEntireEntityBodyIsPreloaded()
        {
            return _body != null;
        }

        public override string GetHttpVerbName()
        {
            return _method;
        }

        public override string GetKnownRequestHeader(int index)
        {
            IEnumerable<string> values;
            return _headers.TryGetValue(GetKnownRequestHeaderName(index), out values) ? string.Join(",", values) : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return _headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0)
                .Select(h => new[] { h.Key, string.Join(",", h.Value) }).ToArray();
        }
    }

    internal class ApiReply
    {
        public ApiReply(int status, IDictionary<string, string> headers, byte[] bytes)
        {
            Status = status;
            Headers = headers;
            Bytes = bytes;
            Body = Encoding.UTF8.GetString(bytes);
        }

        public int Status { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

        public string Body { get; private set; }

        /// <summary>The body as sent (downloads).</summary>
        public byte[] Bytes { get; private set; }
    }

    /// <summary>
    /// A test of one API module: skipped while that module (or the API's bootstrapper) is not yet part of the
    /// TorsaNor.Engine build, run as soon as it is.
    /// </summary>
    internal sealed class ApiFactAttribute : FactAttribute
    {
        public ApiFactAttribute(params string[] moduleTypes)
        {
            var missing = moduleTypes.Concat(new[] { "TorsaNor.Engine.api.util.ApiBootstrapper" })
                .Where(name => ApiHost.EngineType(name) == null).ToList();
            if (missing.Count > 0)
            {
                Skip = "not yet in the TorsaNor.Engine build: " + string.Join(", ", missing);
            }
        }
    }
}
