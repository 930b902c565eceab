// Stand-in for the package Nancy.Hosting.Aspnet (1.x), kept in the Nancy stand-in's assembly: the ASP.NET handler
// that hands the site's requests to the application's bootstrapper.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Nancy.Bootstrapper;

namespace Nancy.Hosting.Aspnet
{
    /// <summary>
    /// Register in Web.config for the API's path. The bootstrapper is the application's class derived from
    /// <see cref="DefaultNancyBootstrapper"/> (the most derived one found), else the default one.
    /// </summary>
    public class NancyHttpRequestHandler : IHttpHandler
    {
        private static readonly object Sync = new object();
        private static INancyEngine engine;

        public bool IsReusable { get { return true; } }

        public static INancyEngine Engine
        {
            get
            {
                lock (Sync)
                {
                    if (engine == null)
                    {
                        var bootstrapper = LocateBootstrapper();
                        bootstrapper.Initialise();
                        engine = bootstrapper.GetEngine();
                    }
                    return engine;
                }
            }
        }

        private static INancyBootstrapper LocateBootstrapper()
        {
            var candidates = AppDomainAssemblyTypeScanner.Types
                .Where(t => typeof(INancyBootstrapper).IsAssignableFrom(t) && DefaultNancyBootstrapper.IsCreatable(t)
                    && t.Assembly != typeof(NancyModule).Assembly)
                .ToList();
            var chosen = candidates.FirstOrDefault(t => !candidates.Any(other => other != t && t.IsAssignableFrom(other)));
            return chosen == null ? new DefaultNancyBootstrapper() : (INancyBootstrapper)Activator.CreateInstance(chosen);
        }

        public void ProcessRequest(HttpContext context)
        {
            var request = ToNancyRequest(context.Request);
            var nancyContext = Engine.HandleRequest(request);
            WriteResponse(context.Response, nancyContext.Response);
        }

        private static Request ToNancyRequest(HttpRequest request)
        {
            var headers = new Dictionary<string, IEnumerable<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in request.Headers.AllKeys)
            {
                headers[name] = request.Headers.GetValues(name);
            }
            // The path below the application's folder, so routes do not depend on where the site is installed.
            var path = request.AppRelativeCurrentExecutionFilePath.TrimStart('~') + request.PathInfo;
            request.InputStream.Position = 0;
            return new Request(request.HttpMethod, request.Url, request.InputStream, headers, request.UserHostAddress, path);
        }

        private static void WriteResponse(HttpResponse response, Response nancyResponse)
        {
            response.TrySkipIisCustomErrors = true;
            // The API answers 401 itself; forms authentication must not turn it into a redirect to the login page.
            response.SuppressFormsAuthenticationRedirect = true;
            response.StatusCode = (int)nancyResponse.StatusCode;
            if (!string.IsNullOrEmpty(nancyResponse.ReasonPhrase))
            {
                response.StatusDescription = nancyResponse.ReasonPhrase;
            }
            if (nancyResponse.ContentType != null)
            {
                response.ContentType = nancyResponse.ContentType;
            }
            foreach (var header in nancyResponse.Headers)
            {
                response.AppendHeader(header.Key, header.Value);
            }
            response.BufferOutput = false;
            nancyResponse.Contents(response.OutputStream);
            response.OutputStream.Flush();
        }
    }
}
