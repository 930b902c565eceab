// Stand-in for the package Owin (no registry here serves it): the OWIN application builder interface,
// with only the members this program and Hangfire call.
using System;
using System.Collections.Generic;

namespace Owin
{
    /// <summary>Builds an OWIN pipeline: the host hands it to the application's Startup.Configuration.</summary>
    public interface IAppBuilder
    {
        /// <summary>Properties the host and the middleware share (e.g. "host.AppName", "builder.DefaultApp").</summary>
        IDictionary<string, object> Properties { get; }

        /// <summary>Adds a middleware: a Func&lt;AppFunc, AppFunc&gt;, or a type whose constructor takes the next AppFunc (and args).</summary>
        IAppBuilder Use(object middleware, params object[] args);

        /// <summary>Builds the pipeline as an object of the given delegate type (usually the AppFunc).</summary>
        object Build(Type returnType);

        /// <summary>A new builder sharing these properties, for a branch of the pipeline.</summary>
        IAppBuilder New();
    }
}
