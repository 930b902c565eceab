// Stand-in for the package Microsoft.AspNet.WebApi.Versioning (no registry here serves it): the {version:apiVersion} route constraint.
using System.Collections.Generic;
using System.Net.Http;
using System.Web.Http.Routing;

namespace Microsoft.Web.Http.Routing
{
    /// <summary>Matches a route value that is a well-formed API version; register it under the name "apiVersion".</summary>
    public class ApiVersionRouteConstraint : IHttpRouteConstraint
    {
        public bool Match(HttpRequestMessage request, IHttpRoute route, string parameterName, IDictionary<string, object> values, HttpRouteDirection routeDirection)
        {
            object value;
            System.Version version;
            return values.TryGetValue(parameterName, out value) && value != null && ApiVersionAttribute.TryParse(value.ToString(), out version);
        }
    }
}
