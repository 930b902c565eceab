// Stand-in for the package Microsoft.Owin.Host.SystemWeb (no registry here serves it): the HTTP module that runs the
// application's OWIN start once (at the first request, where the request's context exists) and passes each request
// through the OWIN pipeline after authorization. A request that no middleware answers goes on to ASP.NET.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Compilation;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public class OwinHttpModule : IHttpModule
    {
        public const string AppStartupSetting = "owin:appStartup";
        public const string AutomaticAppStartupSetting = "owin:AutomaticAppStartup";
        private const string PassedThroughKey = "Microsoft.Owin.Host.SystemWeb.PassedThrough";

        private static readonly object startLock = new object();
        private static volatile bool started;
        private static AppFunc application;

        public void Init(HttpApplication context)
        {
            if (string.Equals(ConfigurationManager.AppSettings[AutomaticAppStartupSetting], "false", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
            context.BeginRequest += (sender, e) => EnsureStarted();
            context.PostAuthorizeRequest += (sender, e) => Run(((HttpApplication)sender).Context);
        }

        public void Dispose()
        {
        }

        /// <summary>Runs Startup.Configuration(IAppBuilder) once; an exception leaves the site without the pipeline and is rethrown.</summary>
        public static void EnsureStarted()
        {
            if (started)
            {
                return;
            }
            lock (startLock)
            {
                if (started)
                {
                    return;
                }
                started = true;

                var builder = new AppBuilder();
                builder.Properties["host.AppName"] = System.Web.Hosting.HostingEnvironment.SiteName ?? "site";
                // The disposing token here never fires, unlike Katana, where it is cancelled when
                // the application shuts down.
                builder.Properties["host.OnAppDisposing"] = CancellationToken.None;
                builder.Properties["owin.Version"] = "1.0";
                builder.Properties["builder.DefaultApp"] = new AppFunc(environment =>
                {
                    environment[PassedThroughKey] = true;
                    return Task.FromResult(0);
                });

                Type startupType = FindStartupType();
                if (startupType == null)
                {
                    // With no start class found, requests simply go on to ASP.NET, unlike Katana,
                    // which fails with an error listing the startup classes it looked for.
                    return;
                }
                MethodInfo configuration = startupType.GetMethod("Configuration", new[] { typeof(IAppBuilder) });
                if (configuration == null)
                {
                    throw new MissingMethodException(startupType.FullName, "Configuration(IAppBuilder)");
                }
                object instance = configuration.IsStatic ? null : Activator.CreateInstance(startupType);
                try
                {
                    configuration.Invoke(instance, new object[] { builder });
                }
                catch (TargetInvocationException ex)
                {
                    application = (AppFunc)builder.Build(typeof(AppFunc));
                    throw ex.InnerException ?? ex;
                }
                application = (AppFunc)builder.Build(typeof(AppFunc));
            }
        }

        /// <summary>The type named by the appSetting owin:appStartup ("Namespace.Type, Assembly"), else a class named Startup.</summary>
        private static Type FindStartupType()
        {
            string name = ConfigurationManager.AppSettings[AppStartupSetting];
            if (!string.IsNullOrWhiteSpace(name))
            {
                Type named = Type.GetType(name.Trim(), false);
                if (named != null)
                {
                    return named;
                }
                foreach (Assembly assembly in ReferencedAssemblies())
                {
                    named = assembly.GetType(name.Trim(), false);
                    if (named != null)
                    {
                        return named;
                    }
                }
                throw new TypeLoadException("The OWIN start type '" + name + "' (appSetting " + AppStartupSetting + ") was not found.");
            }

            // No [OwinStartup] attribute is consulted here, unlike Katana, which looks for one
            // before falling back to the Startup naming convention.
            foreach (Assembly assembly in ReferencedAssemblies())
            {
                Type conventional = assembly.GetType(assembly.GetName().Name + ".Startup", false);
                if (conventional != null && conventional.GetMethod("Configuration", new[] { typeof(IAppBuilder) }) != null)
                {
                    return conventional;
                }
            }
            return null;
        }

        private static IEnumerable<Assembly> ReferencedAssemblies()
        {
            try
            {
                return BuildManager.GetReferencedAssemblies().Cast<Assembly>();
            }
            catch (Exception)
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }
        }

        private static void Run(HttpContext context)
        {
            AppFunc app = application;
            if (app == null)
            {
                return;
            }

            var environment = CreateEnvironment(context);
            app(environment).GetAwaiter().GetResult();
            if (environment.ContainsKey(PassedThroughKey))
            {
                return;
            }

            HttpResponse response = context.Response;
            response.StatusCode = environment.ContainsKey("owin.ResponseStatusCode") ? Convert.ToInt32(environment["owin.ResponseStatusCode"]) : 200;
            object reason;
            if (environment.TryGetValue("owin.ResponseReasonPhrase", out reason) && reason != null)
            {
                response.StatusDescription = reason.ToString();
            }
            foreach (var header in (IDictionary<string, string[]>)environment["owin.ResponseHeaders"])
            {
                if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    response.ContentType = string.Join(",", header.Value);
                }
                else if (!string.Equals(header.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (string value in header.Value)
                    {
                        response.AppendHeader(header.Key, value);
                    }
                }
            }
            // The whole body is buffered and written only after the pipeline finishes, with
            // Content-Length dropped above, unlike Katana, which writes to the ASP.NET response as
            // the middleware writes.
            var body = (MemoryStream)environment["owin.ResponseBody"];
            if (body.Length > 0)
            {
                // (Mono's response stream refuses a write of an empty buffer.)
                response.OutputStream.Write(body.GetBuffer(), 0, (int)body.Length);
            }
            context.ApplicationInstance.CompleteRequest();
        }

        private static IDictionary<string, object> CreateEnvironment(HttpContext context)
        {
            HttpRequest request = context.Request;
            var requestHeaders = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            foreach (string key in request.Headers.AllKeys)
            {
                requestHeaders[key] = request.Headers.GetValues(key);
            }

            string pathBase = request.ApplicationPath == null || request.ApplicationPath == "/" ? string.Empty : request.ApplicationPath.TrimEnd('/');
            string path = request.Path.Substring(Math.Min(pathBase.Length, request.Path.Length));
            if (path.Length == 0)
            {
                path = "/";
            }

            // owin.CallCancelled is never signalled here, unlike Katana, which cancels it when the
            // client disconnects.
            return new Dictionary<string, object>(StringComparer.Ordinal)
            {
                { "owin.Version", "1.0" },
                { "owin.CallCancelled", CancellationToken.None },
                { "owin.RequestMethod", request.HttpMethod },
                { "owin.RequestScheme", request.Url.Scheme },
                { "owin.RequestPathBase", pathBase },
                { "owin.RequestPath", path },
                { "owin.RequestQueryString", request.Url.Query.TrimStart('?') },
                { "owin.RequestProtocol", request.ServerVariables["SERVER_PROTOCOL"] ?? "HTTP/1.1" },
                { "owin.RequestHeaders", requestHeaders },
                { "owin.RequestBody", request.InputStream },
                { "owin.ResponseHeaders", new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase) },
                { "owin.ResponseBody", new MemoryStream() },
                { "owin.ResponseStatusCode", 200 },
                { "server.RemoteIpAddress", request.UserHostAddress },
                { "server.LocalIpAddress", request.ServerVariables["LOCAL_ADDR"] },
                { "server.IsLocal", request.IsLocal },
                { "server.User", context.User },
                { "System.Web.HttpContextBase", new HttpContextWrapper(context) },
            };
        }
    }
}
