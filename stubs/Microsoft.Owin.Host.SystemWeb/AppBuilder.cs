// Stand-in for the package Microsoft.Owin.Host.SystemWeb (no registry here serves it): the IAppBuilder the host
// hands to Startup.Configuration; it composes the middleware into one OWIN application function.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Owin;

namespace Microsoft.Owin.Host.SystemWeb
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    /// <summary>
    /// Records each Use call in order, then on Build wraps the "builder.DefaultApp" (or a function
    /// that answers 404) with the entries from last to first, so the first one registered runs
    /// outermost; New shares this builder's properties dictionary.
    /// </summary>
    public class AppBuilder : IAppBuilder
    {
        private readonly List<Tuple<object, object[]>> middleware = new List<Tuple<object, object[]>>();
        private readonly IDictionary<string, object> properties;

        public AppBuilder() : this(new Dictionary<string, object>(StringComparer.Ordinal)) { }

        private AppBuilder(IDictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public IDictionary<string, object> Properties
        {
            get { return properties; }
        }

        public IAppBuilder Use(object middleware, params object[] args)
        {
            if (middleware == null)
            {
                throw new ArgumentNullException(nameof(middleware));
            }
            this.middleware.Add(Tuple.Create(middleware, args ?? new object[0]));
            return this;
        }

        public IAppBuilder New()
        {
            return new AppBuilder(properties);
        }

        /// <summary>
        /// Composes the middleware, last first, around the "builder.DefaultApp" (or an application that answers 404).
        /// A middleware is a Func&lt;AppFunc, AppFunc&gt;, or a type constructed with (next, args...) that has an
        /// Invoke(IDictionary&lt;string, object&gt;) method returning a Task.
        /// </summary>
        public object Build(Type returnType)
        {
            // This stub builds only the OWIN application function (or object) and throws for any
            // other type, whereas the library's builder tries to convert the composed application
            // to the requested type.
            if (returnType != typeof(AppFunc) && returnType != typeof(object))
            {
                throw new NotSupportedException("Only the OWIN application function can be built: " + returnType);
            }

            object defaultApp;
            AppFunc app = properties.TryGetValue("builder.DefaultApp", out defaultApp) && defaultApp is AppFunc
                ? (AppFunc)defaultApp
                : environment => { environment["owin.ResponseStatusCode"] = 404; return Task.FromResult(0); };

            foreach (var entry in Enumerable.Reverse(middleware))
            {
                app = Wrap(entry.Item1, entry.Item2, app);
            }
            return app;
        }

        private static AppFunc Wrap(object middleware, object[] args, AppFunc next)
        {
            var func = middleware as Func<AppFunc, AppFunc>;
            if (func != null)
            {
                return func(next);
            }

            var type = middleware as Type;
            if (type != null)
            {
                object instance = Activator.CreateInstance(type, new object[] { next }.Concat(args).ToArray());
                MethodInfo invoke = type.GetMethod("Invoke", new[] { typeof(IDictionary<string, object>) });
                if (invoke == null || !typeof(Task).IsAssignableFrom(invoke.ReturnType))
                {
                    throw new NotSupportedException("The middleware type " + type + " has no Invoke(IDictionary<string, object>) returning Task.");
                }
                return environment => (Task)invoke.Invoke(instance, new object[] { environment });
            }

            var other = middleware as Delegate;
            if (other != null)
            {
                // A delegate of another shape, e.g. Func<Func<IDictionary<string,object>,Task>, Func<IDictionary<string,object>,Task>> typed differently.
                var result = other.DynamicInvoke(next) as AppFunc;
                if (result != null)
                {
                    return result;
                }
            }
            throw new NotSupportedException("Unsupported OWIN middleware: " + middleware.GetType());
        }
    }
}
