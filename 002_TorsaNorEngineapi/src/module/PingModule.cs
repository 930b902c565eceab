/*
 * Serves a versioned per-tenant GET ping route: each request passes the authentication filter
 * first, then the route tenant and optional configuration query value are parsed into an external
 * configuration whose ping result is returned as JSON.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public class PingModule : NancyModule
    {
        private IPing _implementation = new implementation.PingImplementation();

        public PingModule() : base(NancyHelper.ApiRoot + "v1")
        {
            // In Nancy, a non-null response from a Before hook ends the request before the route
            // handler runs.
            Before += p => Authentication.AuthFilter(this, p);

            Get["/{tenant}/ping"] = parameters =>
            {
                string tenant = (string) NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

                // Stays empty when the request has no configuration query parameter.
                string config = "";
                if (Request.Query.configuration.HasValue)
                {
                    config = (string) NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }

                ExternalConfiguration ec = ExternalIdHelper.ParseExternalConfiguration(config, tenant);
                return Response.AsJson(_implementation.getPing(ec));
            };
        }
    }
}
