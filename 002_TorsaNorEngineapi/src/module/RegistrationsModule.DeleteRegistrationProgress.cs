/*
 * Handles a request to delete a registration's progress. It reads the registration id and tenant
 * from the route and an optional configuration from the query string, turns them into external
 * configuration and registration id objects, passes both to the shared registrations
 * implementation, and replies with no content.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        object DeleteRegistrationProgress(dynamic parameters)
        {
                    string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
                    string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                    // When the query has no configuration, the empty string is what gets parsed
                    // together with the tenant.
                    string configuration = "";
                    if (Request.Query.configuration.HasValue)
                    {
                        configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                    }
                    // The configuration is parsed first because parsing the registration id needs
                    // it.
                    ExternalConfiguration external_configuration = ExternalIdHelper
                        .ParseExternalConfiguration(configuration, tenant);
                    
                    ExternalRegistrationId external_registrationId = ExternalIdHelper
                        .ParseExternalRegistrationId(registrationId, external_configuration, ExternalIdHelper.Mode.Resource);
                    
                    _implementation.deleteRegistrationProgress(external_configuration, external_registrationId);
                    
                    // 204 with no response body.
                    return HttpStatusCode.NoContent;
        }
    }
}
