using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Dispatcher;
using System.Web.Http.ExceptionHandling;
using System.Web.Http.Routing;
using Microsoft.Web.Http.Routing;
using Newtonsoft.Json.Serialization;
using WebApiThrottle;

namespace BrasaRa
{
  /// <summary>
  /// Web API routes of the site: the attribute routes of the SDK and xAPI controllers (013) with their
  /// {version:apiVersion} constraint, and the conventional action routes of the learner (009) and manager (010) APIs.
  /// </summary>
  public static class WebApiConfig
  {
    /// <summary>The assemblies of the site (BrasaRa*) that hold its Web API controllers.</summary>
    private class SiteAssembliesResolver : DefaultAssembliesResolver
    {
      public override ICollection<Assembly> GetAssemblies()
      {
        return base.GetAssemblies().Where(a => a.GetName().Name.StartsWith("BrasaRa", StringComparison.Ordinal)).ToList();
      }
    }

    public static void Register(HttpConfiguration config)
    {
      // Controllers are looked for in the site's own assemblies only: scanning every assembly in bin fails under Mono,
      // where some types of third-party assemblies (e.g. Microsoft.Graph's) cannot be loaded.
      config.Services.Replace(typeof(IAssembliesResolver), new SiteAssembliesResolver());

      var constraintResolver = new DefaultInlineConstraintResolver();
      constraintResolver.ConstraintMap.Add("apiVersion", typeof(ApiVersionRouteConstraint));
      config.MapHttpAttributeRoutes(constraintResolver);
      config.AddApiVersioning();

      // [EnableThrottling] limits on the SDK controller (per client, per action).
      config.Filters.Add(new ThrottlingFilter());

      config.Services.Add(typeof(IExceptionLogger), new App_Start.UnhandledExceptionLogger());

      // JSON in camelCase by default; controllers marked [CamelCasingOptOut] keep the property names as declared.
      config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();

      // The learner (009) and manager (010) APIs route by action name ({controller}/{action}) under each single-page
      // app's folder (the site's /api/ belongs to the engine's REST API); an id-only URL goes to the action named by
      // the HTTP verb (Get).
      foreach (var root in new[] { "learner/api", "manager/api" })
      {
        config.Routes.MapHttpRoute(
          name: "ActionApi " + root,
          routeTemplate: root + "/{controller}/{action}/{id}",
          defaults: new { id = RouteParameter.Optional },
          constraints: new { action = @"[A-Za-z_]\w*" });

        config.Routes.MapHttpRoute(
          name: "DefaultApi " + root,
          routeTemplate: root + "/{controller}/{id}",
          defaults: new { id = RouteParameter.Optional });
      }
    }
  }
}
