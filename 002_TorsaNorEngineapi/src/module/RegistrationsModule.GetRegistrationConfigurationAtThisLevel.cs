/*
 * Serves a request for one registration's configuration at a single level: it reads the setting,
 * registration and tenant from the route and optional instance and configuration values from the
 * query. It turns these into external identifiers and returns the implementation's result as JSON.
 * A separate helper hands authentication to the shared filter.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

        private Response ApplyAuthFilter(NancyContext p)
        {
            // Passes this module and the request context to the shared authentication filter and
            // returns its response unchanged.
            return Authentication.AuthFilter(this, p);
        }

        private dynamic GetRegistrationConfigurationAtThisLevel(dynamic parameters)
        {
            string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // Stays -1 when the query has no instance value.
            long instance = -1L;
            if (Request.Query.instance.HasValue)
                instance = Request.Query.instance;
            // Stays empty when the query has no configuration value, and is still parsed together
            // with the tenant.
            string configuration = "";
            if (Request.Query.configuration.HasValue)
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            // The configuration is parsed first because parsing the registration id needs it.
            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            ExternalRegistrationId externalRegistrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, externalConfiguration,
                ExternalIdHelper.Mode.Resource);
            // Whatever the implementation returns is sent with status 200.
            return Response.AsJson(_implementation.getRegistrationConfigurationAtThisLevel(externalConfiguration, instance, externalRegistrationId, settingId), HttpStatusCode.OK);
        }
    }
}
