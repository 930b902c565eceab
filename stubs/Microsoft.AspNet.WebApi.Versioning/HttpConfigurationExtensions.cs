// Stand-in for the package Microsoft.AspNet.WebApi.Versioning (no registry here serves it): turning versioning on.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using Microsoft.Web.Http;

namespace System.Web.Http
{
    public static class HttpConfigurationExtensions
    {
        /// <summary>
        /// A controller that declares [ApiVersion] answers only the versions it declares: a request whose route value
        /// "version" names another version gets 400 UnsupportedApiVersion.
        /// </summary>
        public static void AddApiVersioning(this HttpConfiguration configuration)
        {
            configuration.Filters.Add(new ApiVersionFilter());
        }

        private class ApiVersionFilter : ActionFilterAttribute
        {
            public override void OnActionExecuting(HttpActionContext actionContext)
            {
                var declared = actionContext.ActionDescriptor.GetCustomAttributes<ApiVersionAttribute>(false)
                    .Concat(actionContext.ControllerContext.ControllerDescriptor.GetCustomAttributes<ApiVersionAttribute>(false))
                    .Select(a => a.Version).ToList();
                object requested;
                if (declared.Count == 0 || !actionContext.ControllerContext.RouteData.Values.TryGetValue("version", out requested) || requested == null)
                {
                    return;
                }

                Version version;
                if (!ApiVersionAttribute.TryParse(requested.ToString(), out version) || !declared.Contains(version))
                {
                    actionContext.Response = actionContext.Request.CreateErrorResponse(HttpStatusCode.BadRequest,
                        "UnsupportedApiVersion: The HTTP resource that matches the request URI '" + actionContext.Request.RequestUri + "' does not support the API version '" + requested + "'.");
                }
            }
        }
    }
}
