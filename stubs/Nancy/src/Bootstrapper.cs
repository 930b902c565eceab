// Stand-in for the package Nancy (1.x): the bootstrapper that finds modules, start-up tasks, serializers and body
// deserializers in the loaded assemblies, and the engine that runs one request through the pipelines.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Nancy.Bootstrapper;
using Nancy.Diagnostics;
using Nancy.ModelBinding;
using Nancy.ModelBinding.DefaultBodyDeserializers;
using Nancy.Responses;
using Nancy.Routing;
using Nancy.TinyIoc;

namespace Nancy
{
    public class DefaultNancyBootstrapper : INancyBootstrapper
    {
        private readonly object sync = new object();
        private NancyEngine engine;

        protected virtual DiagnosticsConfiguration DiagnosticsConfiguration
        {
            get { return new DiagnosticsConfiguration(); }
        }

        /// <summary>Called once at start, after the discovered <see cref="IApplicationStartup"/> tasks.</summary>
        protected virtual void ApplicationStartup(TinyIoCContainer container, IPipelines pipelines)
        {
        }

        protected virtual void ConfigureApplicationContainer(TinyIoCContainer container)
        {
        }

        public TinyIoCContainer ApplicationContainer { get; private set; }

        public IPipelines ApplicationPipelines { get; private set; }

        public void Initialise()
        {
            lock (sync)
            {
                if (engine != null)
                {
                    return;
                }
                var container = new TinyIoCContainer();
                var pipelines = new Pipelines();
                ConfigureApplicationContainer(container);
                var types = AppDomainAssemblyTypeScanner.Types;
                // This stub runs only start-up tasks that have a parameterless constructor. Nancy
                // 1.x resolves them from the container, so constructor dependencies work there.
                foreach (var startupType in types.Where(t => typeof(IApplicationStartup).IsAssignableFrom(t) && IsCreatable(t)))
                {
                    ((IApplicationStartup)Activator.CreateInstance(startupType)).Initialize(pipelines);
                }
                ApplicationStartup(container, pipelines);
                if (!container.CanResolve<IDiagnostics>())
                {
                    container.Register<IDiagnostics>(new DefaultDiagnostics(DiagnosticsConfiguration));
                }

                // The application's own serializers and body deserializers come before the built-in ones.
                var serializers = Own<ISerializer>(types).ToList();
                serializers.Add(new DefaultJsonSerializer());
                var deserializers = Own<IBodyDeserializer>(types).ToList();
                deserializers.Add(new JsonBodyDeserializer());
                var modules = types.Where(t => typeof(NancyModule).IsAssignableFrom(t) && IsCreatable(t)).ToList();

                ApplicationContainer = container;
                ApplicationPipelines = pipelines;
                engine = new NancyEngine(pipelines, modules, serializers, deserializers);
            }
        }

        public INancyEngine GetEngine()
        {
            Initialise();
            return engine;
        }

        private static IEnumerable<T> Own<T>(IEnumerable<Type> types)
        {
            return types.Where(t => typeof(T).IsAssignableFrom(t) && IsCreatable(t) && t.Assembly != typeof(NancyModule).Assembly)
                .Select(t => (T)Activator.CreateInstance(t));
        }

        internal static bool IsCreatable(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.ContainsGenericParameters && type.GetConstructor(Type.EmptyTypes) != null;
        }
    }

    /// <summary>The types of the loaded assemblies that refer to this one, and of the site's bin folder.</summary>
    public static class AppDomainAssemblyTypeScanner
    {
        private static List<Type> types;

        public static IEnumerable<Type> Types
        {
            get
            {
                if (types == null)
                {
                    types = Scan();
                }
                return types;
            }
        }

        /// <summary>Forgets what was found, so the next use scans again.</summary>
        public static void Reset()
        {
            types = null;
        }

        private static List<Type> Scan()
        {
            var nancyName = typeof(NancyModule).Assembly.GetName().Name;
            LoadBinAssemblies(nancyName);
            var found = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                {
                    continue;
                }
                var name = assembly.GetName().Name;
                if (name != nancyName && !assembly.GetReferencedAssemblies().Any(r => r.Name == nancyName))
                {
                    continue;
                }
                Type[] assemblyTypes;
                try
                {
                    assemblyTypes = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    assemblyTypes = e.Types.Where(t => t != null).ToArray();
                }
                found.AddRange(assemblyTypes);
            }
            return found;
        }

        private static void LoadBinAssemblies(string nancyName)
        {
            var folders = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
            if (!string.IsNullOrEmpty(AppDomain.CurrentDomain.RelativeSearchPath))
            {
                folders.AddRange(AppDomain.CurrentDomain.RelativeSearchPath.Split(';')
                    .Select(p => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, p)));
            }
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var folder in folders.Where(Directory.Exists).Distinct())
            {
                foreach (var file in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        var name = AssemblyName.GetAssemblyName(file);
                        if (loaded.Contains(name.Name))
                        {
                            continue;
                        }
                        var assembly = Assembly.Load(name);
                        loaded.Add(name.Name);
                        if (!assembly.GetReferencedAssemblies().Any(r => r.Name == nancyName))
                        {
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine("Nancy: skipped " + file + ": " + e.Message);
                    }
                }
            }
        }
    }

    /// <summary>Runs one request: BeforeRequest hooks, the route (module Before, handler, module After), AfterRequest hooks; OnError on an exception.</summary>
    public class NancyEngine : INancyEngine
    {
        private readonly IPipelines pipelines;
        private readonly List<Type> moduleTypes;
        private readonly List<ISerializer> serializers;
        private readonly List<IBodyDeserializer> deserializers;
        private readonly object sync = new object();
        private List<RouteEntry> routeCache;

        private class RouteEntry
        {
            public Type ModuleType;
            public int Index;
            public Route Route;
            public int Order;
        }

        public NancyEngine(IPipelines pipelines, IEnumerable<Type> moduleTypes, IEnumerable<ISerializer> serializers, IEnumerable<IBodyDeserializer> deserializers)
        {
            this.pipelines = pipelines;
            this.moduleTypes = moduleTypes.ToList();
            this.serializers = serializers.ToList();
            this.deserializers = deserializers.ToList();
        }

        /// <summary>Modules whose constructor failed while the route table was built, with the error.</summary>
        public IDictionary<Type, Exception> FailedModules { get; private set; }

        public NancyContext HandleRequest(Request request)
        {
            var context = new NancyContext
            {
                Request = request,
                Serializers = serializers,
                BodyDeserializers = deserializers
            };
            try
            {
                var response = pipelines.BeforeRequest.Invoke(context);
                context.Response = response ?? InvokeRoute(context);
                pipelines.AfterRequest.Invoke(context);
            }
            catch (Exception e)
            {
                Response handled = null;
                try
                {
                    handled = pipelines.OnError.Invoke(context, e);
                }
                catch (Exception inner)
                {
                    Trace.WriteLine("Nancy: OnError hook failed: " + inner);
                }
                // On an unhandled error this stub answers with the exception's message as plain
                // text. Nancy 1.x hands the 500 to its status-code handlers instead.
                context.Response = handled ?? new TextResponse(e.Message) { StatusCode = HttpStatusCode.InternalServerError };
            }
            if (context.Request.Method == "HEAD")
            {
                context.Response.Contents = stream => { };
            }
            return context;
        }

        private List<RouteEntry> Routes()
        {
            lock (sync)
            {
                if (routeCache != null)
                {
                    return routeCache;
                }
                var entries = new List<RouteEntry>();
                var failed = new Dictionary<Type, Exception>();
                foreach (var type in moduleTypes)
                {
                    NancyModule module;
                    try
                    {
                        module = (NancyModule)Activator.CreateInstance(type);
                    }
                    catch (TargetInvocationException e)
                    {
                        failed[type] = e.InnerException;
                        Trace.WriteLine("Nancy: module " + type.FullName + " not loaded: " + e.InnerException);
                        continue;
                    }
                    var index = 0;
                    foreach (var route in module.Routes)
                    {
                        entries.Add(new RouteEntry { ModuleType = type, Index = index++, Route = route, Order = entries.Count });
                    }
                }
                FailedModules = failed;
                routeCache = entries;
                return entries;
            }
        }

        private Response InvokeRoute(NancyContext context)
        {
            var request = context.Request;
            var matches = Routes()
                .Select(e => new { Entry = e, Captures = e.Route.Pattern.Match(request.Path) })
                .Where(m => m.Captures != null)
                .ToList();
            if (matches.Count == 0)
            {
                return new TextResponse("Not found: " + request.Path) { StatusCode = HttpStatusCode.NotFound };
            }
            var method = request.Method;
            // This stub serves HEAD from GET routes only when EnableHeadRouting is set. Nancy 1.x
            // does so when it is not set.
            var allowed = matches.Where(m => m.Entry.Route.Method == method
                || (method == "HEAD" && StaticConfiguration.EnableHeadRouting && m.Entry.Route.Method == "GET")).ToList();
            if (allowed.Count == 0)
            {
                var response = new TextResponse("Method not allowed: " + method) { StatusCode = HttpStatusCode.MethodNotAllowed };
                response.Headers["Allow"] = string.Join(", ", matches.Select(m => m.Entry.Route.Method).Distinct());
                return response;
            }
            var best = allowed
                .OrderByDescending(m => m.Entry.Route.Pattern.LiteralCount)
                .ThenBy(m => m.Entry.Route.Pattern.SegmentCount)
                .ThenBy(m => m.Entry.Order)
                .First();

            // A new module for every request, as its constructor reads the request's settings.
            var module = (NancyModule)Activator.CreateInstance(best.Entry.ModuleType);
            module.Context = context;
            context.Module = module;
            context.Parameters = best.Captures;
            var route = module.Routes.ElementAt(best.Entry.Index);

            var result = module.Before.Invoke(context);
            if (result == null)
            {
                object value = route.Action(best.Captures);
                result = ResultConverter.ToResponse(value, context);
            }
            context.Response = result;
            module.After.Invoke(context);
            return context.Response;
        }
    }
}

namespace Nancy.Routing
{
    public static class ResultConverter
    {
        /// <summary>What a route or hook returned, as a response: objects other than responses, codes and text become JSON.</summary>
        public static Response ToResponse(object result, NancyContext context)
        {
            if (result == null)
            {
                return new Response();
            }
            var response = result as Response;
            if (response != null)
            {
                return response;
            }
            if (result is HttpStatusCode)
            {
                return (HttpStatusCode)result;
            }
            if (result is int)
            {
                return (int)result;
            }
            var text = result as string;
            if (text != null)
            {
                return text;
            }
            var contents = result as Action<Stream>;
            if (contents != null)
            {
                return new Response { Contents = contents };
            }
            return new DefaultResponseFormatter(context.Serializers, context).AsJson(result);
        }
    }
}
