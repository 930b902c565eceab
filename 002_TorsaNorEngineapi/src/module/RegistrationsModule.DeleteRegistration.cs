/*
 * Handles a delete-registration request by reading the registration id and tenant from the route
 * and an optional configuration from the query string, converting them to external identifiers and
 * passing both to the implementation.
 */
using Nancy;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.definition;
using Nancy.ModelBinding;

namespace TorsaNor.Engine.api.module {
    public partial class RegistrationsModule : NancyModule {
        //implementation setup
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        private dynamic DeleteRegistration(dynamic parameters) {
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Stays empty when the query has no configuration value, so the parse below still
            // receives a string together with the tenant.
            string configuration = "";
            if (Request.Query.configuration.HasValue) {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            var externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // Depends on the parsed configuration, so this must run after it.
            var externalRegistrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, externalConfiguration,
                ExternalIdHelper.Mode.Resource);

            _implementation.deleteRegistration(externalConfiguration,externalRegistrationId);
            // Returns 204 with no body once the call returns.
            return HttpStatusCode.NoContent;
        }
    }
}
