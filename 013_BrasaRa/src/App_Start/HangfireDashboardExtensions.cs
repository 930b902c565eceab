using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Hangfire;
using Hangfire.Dashboard;
using Owin;

namespace BrasaRa
{
  using AppFunc = Func<IDictionary<string, object>, Task>;

  /// <summary>
  /// Mounts Hangfire's dashboard middleware in the OWIN pipeline under a path. (Hangfire's own IAppBuilder extension is
  /// compiled against the strong-named Owin assembly, which the Owin stand-in cannot be; its middleware is used as is.)
  /// </summary>
  public static class HangfireDashboardExtensions
  {
    public static IAppBuilder UseHangfireDashboard(this IAppBuilder app, string pathMatch, DashboardOptions options)
    {
      if (string.IsNullOrEmpty(pathMatch) || !pathMatch.StartsWith("/", StringComparison.Ordinal))
      {
        throw new ArgumentException("The path must start with '/'.", nameof(pathMatch));
      }
      pathMatch = pathMatch.TrimEnd('/');

      Func<AppFunc, AppFunc> dashboard = MiddlewareExtensions.UseHangfireDashboard(options, JobStorage.Current, DashboardRoutes.Routes, null);

      Func<AppFunc, AppFunc> map = next =>
      {
        AppFunc branch = dashboard(next);
        return environment =>
        {
          string path = (string)environment["owin.RequestPath"];
          if (!path.Equals(pathMatch, StringComparison.OrdinalIgnoreCase)
            && !path.StartsWith(pathMatch + "/", StringComparison.OrdinalIgnoreCase))
          {
            return next(environment);
          }

          // Inside the branch the path is relative to the mount point, as Hangfire's routes expect.
          string pathBase = (string)environment["owin.RequestPathBase"];
          environment["owin.RequestPathBase"] = pathBase + pathMatch;
          environment["owin.RequestPath"] = path.Substring(pathMatch.Length);
          return branch(environment).ContinueWith(t =>
          {
            environment["owin.RequestPathBase"] = pathBase;
            environment["owin.RequestPath"] = path;
            return t;
          }).Unwrap();
        };
      };

      app.Use(map);
      return app;
    }
  }
}
