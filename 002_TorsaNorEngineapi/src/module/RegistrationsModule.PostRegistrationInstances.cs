/*
 * Creates a new instance of an existing registration from an HTTP request and answers with an
 * empty 204 response. Route values give the registration id and tenant, and optional query values
 * give forCredit and a configuration string. The configuration is parsed first, because parsing
 * the registration id needs it.
 */
using Nancy;

using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using NodaTime;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        private dynamic PostRegistrationInstances(dynamic parameters)
        {
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // When forCredit is absent from the query it stays true, so omitting it counts the
            // instance for credit.
            bool forCredit = true;
            if (Request.Query.forCredit.HasValue)
            {
                // The dynamic query value is converted to bool by this assignment.
                forCredit = Request.Query.forCredit;
            }
            string configuration = "";
            if (Request.Query.configuration.HasValue)
            {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            ExternalConfiguration config = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // The id is parsed in Resource mode against the tenant-aware configuration from the
            // line above.
            ExternalRegistrationId extRegId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, config, ExternalIdHelper.Mode.Resource);
            
            _implementation.postRegistrationInstances(config, forCredit, extRegId);
            // No body is returned. The status alone signals that the call succeeded.
            return HttpStatusCode.NoContent;
        }
    }
}
