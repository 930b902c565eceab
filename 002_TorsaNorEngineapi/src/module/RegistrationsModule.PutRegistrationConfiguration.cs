/*
 * Stores a setting on a registration: it binds the request body, reads route values and optional
 * query values, resolves the external configuration and registration id, passes them to
 * _implementation and answers 204 No Content.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;
    
        private dynamic PutRegistrationConfiguration(dynamic parameters) 
        {
            SettingSchema model = this.Bind();
            string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // Stays -1 when the query has no instance; otherwise the dynamic query value is
            // assigned to the long.
            long instance = -1;
            if (Request.Query.instance.HasValue)
            {
                instance = Request.Query.instance;
            }

            // Left empty when no configuration is given, and passed to the parser unchanged.
            string config = "";
            if (Request.Query.configuration.HasValue)
            {
                config = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }

            // The parsed configuration is also an input to the registration id parse, so it must
            // be built first.
            var extConfig = ExternalIdHelper.ParseExternalConfiguration(config, tenant);
            var extRegId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, extConfig, ExternalIdHelper.Mode.Resource);
            _implementation.putRegistrationConfiguration(extConfig, model, instance, extRegId, settingId);

            return HttpStatusCode.NoContent;
        }
    }
}
