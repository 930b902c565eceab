/*
 * Answers a registration-progress request by parsing the route's registration and tenant values
 * and optional instance and configuration query values into external identifiers, then returning
 * the registrations implementation's result as JSON.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module {
    public partial class RegistrationsModule : NancyModule {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        private dynamic GetRegistrationProgress(dynamic parameters) {
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // Stays -1 when the query has no instance value, and is passed on unchanged.
            long instance = -1;
            if (Request.Query.instance.HasValue) {
                instance = Request.Query.instance;
            }

            // Stays empty when the query has no configuration value, and is still parsed together
            // with the tenant.
            string configuration = "";
            if (Request.Query.configuration.HasValue) {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Takes the configuration parsed above, so the two parses cannot swap order.
            ExternalRegistrationId externalRegistrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, externalConfiguration, ExternalIdHelper.Mode.Resource);

            // The implementation's return value becomes the JSON response body.
            return Response.AsJson(_implementation.getRegistrationProgress(externalConfiguration, instance, externalRegistrationId));
        }
    }
}
