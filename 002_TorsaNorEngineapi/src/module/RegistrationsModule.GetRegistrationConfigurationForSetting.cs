/*
 * Serves one registration's configuration: route parameters and optional query values are read,
 * the configuration query value and tenant are parsed into an external configuration, the
 * registration id is parsed against it, and the implementation's result is sent back as JSON.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module
{
    public partial class RegistrationsModule : NancyModule
    {
        // (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;
        /// <summary>
        /// Route handler returning a registration's configuration settings as JSON with status 200.
        /// </summary>
        dynamic get_registrationConfiguration(dynamic parameters)
        {
            string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
            string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
            string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
            // When the query has no instance value, -1 is passed on to the implementation.
            long instance = -1;
            if (Request.Query.instance.HasValue) {
                instance = Request.Query.instance;
            }
            string configuration = "";
            if (Request.Query.configuration.HasValue) {
                configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
            }
            ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
            // This parse takes the configuration from the line above, so the configuration must be
            // parsed first.
            ExternalRegistrationId externalRegistrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, externalConfiguration, ExternalIdHelper.Mode.Resource);
            // Status 200 is set on every response this handler returns.
            return this.Response.AsJson(this._implementation.getRegistrationConfiguration(externalConfiguration, instance, externalRegistrationId, settingId), HttpStatusCode.OK);

        }
    }}
