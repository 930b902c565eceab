// Stand-in for the package Nancy (1.x): modules, their routes and their Before/After hooks.
using System;
using System.Collections.Generic;
using Nancy.Bootstrapper;

namespace Nancy
{
    public interface INancyModule
    {
        string ModulePath { get; }

        NancyContext Context { get; set; }

        Request Request { get; }
    }

    public abstract class NancyModule : INancyModule
    {
        private readonly List<Route> routes = new List<Route>();

        protected NancyModule() : this(string.Empty)
        {
        }

        protected NancyModule(string modulePath)
        {
            ModulePath = modulePath ?? string.Empty;
            Before = new BeforePipeline();
            After = new AfterPipeline();
        }

        public string ModulePath { get; protected set; }

        public NancyContext Context { get; set; }

        public Request Request
        {
            // Gives null when no context is set, where Nancy's module reads Context.Request
            // directly and so throws.
            get { return Context == null ? null : Context.Request; }
            set { Context.Request = value; }
        }

        public IResponseFormatter Response
        {
            // Builds a new formatter from the context's serializers on each read; in Nancy this is
            // a settable property that the framework fills from its formatter factory.
            get { return new DefaultResponseFormatter(Context == null ? null : Context.Serializers, Context); }
        }

        /// <summary>Runs before the chosen route of this module; a response that is not null ends the request there.</summary>
        public BeforePipeline Before { get; set; }

        /// <summary>Runs after the chosen route of this module.</summary>
        public AfterPipeline After { get; set; }

        public IEnumerable<Route> Routes { get { return routes; } }

        public RouteBuilder Get { get { return new RouteBuilder("GET", this); } }

        public RouteBuilder Post { get { return new RouteBuilder("POST", this); } }

        public RouteBuilder Put { get { return new RouteBuilder("PUT", this); } }

        public RouteBuilder Delete { get { return new RouteBuilder("DELETE", this); } }

        public RouteBuilder Patch { get { return new RouteBuilder("PATCH", this); } }

        public RouteBuilder Options { get { return new RouteBuilder("OPTIONS", this); } }

        public RouteBuilder Head { get { return new RouteBuilder("HEAD", this); } }

        public class RouteBuilder
        {
            private readonly string method;
            private readonly NancyModule module;

            public RouteBuilder(string method, NancyModule module)
            {
                this.method = method;
                this.module = module;
            }

            /// <summary>
            /// Only a bare path is taken here; Nancy's route builder also takes a route name, a
            /// condition, and async handlers.
            /// </summary>
            public Func<dynamic, dynamic> this[string path]
            {
                set { module.routes.Add(new Route(method, RoutePattern.Combine(module.ModulePath, path), value)); }
            }
        }
    }

    public class Route
    {
        public Route(string method, string path, Func<dynamic, dynamic> action)
        {
            Method = method;
            Path = path;
            Action = action;
            Pattern = new RoutePattern(path);
        }

        public string Method { get; private set; }

        public string Path { get; private set; }

        public Func<dynamic, dynamic> Action { get; private set; }

        internal RoutePattern Pattern { get; private set; }
    }
}
