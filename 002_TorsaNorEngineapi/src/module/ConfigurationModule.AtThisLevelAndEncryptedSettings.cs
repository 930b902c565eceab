/*
 * Exposes configuration over HTTP as Nancy routes that hand the actual work to an IConfiguration
 * implementation. Both routes read the tenant and an optional configuration query value, then turn
 * them into an ExternalConfiguration through ExternalIdHelper. GET returns the settings at this
 * level as JSON, and POST updates the encrypted settings.
 */
using Nancy;
using Nancy.Extensions;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.info;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.apiModel;

namespace TorsaNor.Engine.api.module
{
    public partial class ConfigurationModule : NancyModule
    {
        private IConfiguration _implementation;

        /// <summary>
        /// The parameterless constructor chains to the injecting one with the concrete
        /// Configuration, so the routes are registered in one place only.
        /// </summary>
        public ConfigurationModule()
            : this(new TorsaNor.Engine.api.implementation.Configuration())
        { }

        public ConfigurationModule(IConfiguration implementation)
        {
            _implementation = implementation;

            Get["/configuration"] = parameters =>
            {
                string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

                // This stays empty when the query string has no configuration value, and it is
                // still parsed along with the tenant.
                string externalConfigurationId = "";
                if (Request.Query.configuration.HasValue)
                {
                    externalConfigurationId = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }

                TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configuration = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(externalConfigurationId, tenant);

                // settingId narrows the lookup, and the result is serialized with status 200.
                return Response.AsJson(_implementation.getConfigurationAtThisLevel(configuration, settingId), HttpStatusCode.OK);
            };

            Post["/configuration"] = parameters =>
            {
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

                string externalConfigurationId = "";
                if (Request.Query.configuration.HasValue)
                {
                    externalConfigurationId = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }

                TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configuration = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(externalConfigurationId, tenant);
                // The update finishes before the reply, which is 204 No Content with no body.
                _implementation.postConfigurationUpdateEncryptedSettings(configuration);

                return HttpStatusCode.NoContent;
            };
        }
    }
}
