/*
 * Serves a request for one registration. It reads the registration id and tenant from the route,
 * and optional configuration and instance values from the query string. It parses these into an
 * external configuration and a registration id, fetches the registration through _implementation,
 * and returns it as JSON with status 200.
 */
using Nancy.ModelBinding;
using TorsaNor.Engine.api.definition;
using System.Web;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using Nancy;
using Newtonsoft.Json;
using NodaTime;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        dynamic GetRegistration(dynamic parameters)
        {
            string regToken = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Stays empty when the query has no configuration value.
            var configToken = "";
            if (Request.Query.configuration.HasValue)
            {
                configToken = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration,
                    "configuration");
            }
            // Stays -1 when the query has no instance value.
            var instance = -1L;

            if (Request.Query.instance.HasValue)
            {
                instance = Request.Query.instance;
            }

            var ec = ExternalIdHelper.ParseExternalConfiguration(configToken, tenant);
            // Parsing the registration id needs the parsed configuration, so it must come after
            // the configuration is parsed.
            var er = ExternalIdHelper.ParseExternalRegistrationId(regToken, ec,
                ExternalIdHelper.Mode.Resource);

            var registration = _implementation.getRegistration(ec, instance, er);
            return Response.AsJson(registration, HttpStatusCode.OK);
        }
    }
}
