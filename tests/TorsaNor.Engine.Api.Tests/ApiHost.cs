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
                    var bootstrapper = (INancyBootstrapper)Activator.CreateInstance(EngineType("TorsaNor.Engine.api.util.ApiBootstrapper"));
                    bootstrapper.Initialise();
                    engine = bootstrapper.GetEngine();
                }
                return engine;
            }
        }

        internal static ApiReply Send(string method, string pathAndQuery, string body = null, string contentType = null, string authorization = null)
        {
            var url = new Uri("http://127.0.0.1" + pathAndQuery);
            HttpContext.Current = new HttpContext(
                new HttpRequest("", url.GetLeftPart(UriPartial.Path), url.Query.TrimStart('?')),
                new HttpResponse(new StringWriter()));
            var headers = new Dictionary<string, IEnumerable<string>>();
            if (contentType != null)
            {
                headers["Content-Type"] = new[] { contentType };
            }
            if (authorization != null)
            {
                headers["Authorization"] = new[] { authorization };
            }
            var bytes = body == null ? null : new MemoryStream(Encoding.UTF8.GetBytes(body));
            var context = Engine.HandleRequest(new Request(method, url, bytes, headers, "127.0.0.1"));
            var output = new MemoryStream();
            context.Response.Contents(output);
            return new ApiReply((int)context.Response.StatusCode, context.Response.Headers, Encoding.UTF8.GetString(output.ToArray()));
        }

        internal static string Basic(string key, string secret)
        {
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(key + ":" + secret));
        }
    }

    internal class ApiReply
    {
        public ApiReply(int status, IDictionary<string, string> headers, string body)
        {
            Status = status;
            Headers = headers;
            Body = body;
        }

        public int Status { get; private set; }

        public IDictionary<string, string> Headers { get; private set; }

        public string Body { get; private set; }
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
