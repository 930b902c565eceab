/*
 * Handles a request to delete one configuration setting of a registration at its own level. It
 * reads the setting, registration and tenant from the route parameters and an optional instance
 * and configuration from the query string. It resolves these into external identifiers, hands the
 * deletion to the shared implementation and answers with 204 No Content.
 */
using System.Linq.Expressions;
using Nancy;
using Nancy.Security;
using NodaTime;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.util;
using logic = TorsaNor.ScormContentPlayer.Logic;


namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;
        // Delete registration configuration - at this level
        
            private object DeleteRegistrationConfiguration(dynamic parameters)

            { 
                string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
                string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                // Stays -1 when the query has no instance, and that value is passed on unchanged.
                long instance = -1;
                if (Request.Query.instance.HasValue) {
                    instance = Request.Query.instance;
                }
string configuration = "";
                if (Request.Query.configuration.HasValue) {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                // The configuration must be parsed first because registration-id parsing takes its
                // result, in Resource mode.
                logic.ExternalConfiguration extConf = implementation.ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
logic.ExternalRegistrationId extRegId = implementation.ExternalIdHelper.ParseExternalRegistrationId(registrationId, extConf, implementation.ExternalIdHelper.Mode.Resource);
                

this._implementation.deleteRegistrationConfigurationAtThisLevel(extConf, instance, extRegId, settingId);
                // No body is returned, so success is signalled by the status alone.
                return HttpStatusCode.NoContent;
            }
    }
}
