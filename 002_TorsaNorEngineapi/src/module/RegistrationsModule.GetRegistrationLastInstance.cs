/*
 * Serves a registration's last instance as JSON: route values and an optional query configuration
 * are resolved into external ids, then passed to the registrations implementation.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module {
    public partial class RegistrationsModule : NancyModule {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        private dynamic GetRegistrationLastInstance(dynamic parameters) {
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // Left empty when the query has no configuration value; the parser still receives it
            // along with the tenant.
            var configuration = "";
            if (Request.Query.configuration.HasValue) {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            var externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Uses the configuration parsed just above, so these two steps must keep this order.
            var externalRegistrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, externalConfiguration, ExternalIdHelper.Mode.Resource);

            return Response.AsJson(_implementation.getRegistrationLastInstance(externalConfiguration, externalRegistrationId), HttpStatusCode.OK);
        }
    }
}
