/*
 * Serves a request for one setting's configuration: it reads settingId and tenant from the route,
 * reads an optional configuration value from the query, parses that into a schema for the tenant,
 * and returns the implementation's lookup as JSON.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    public partial class ConfigurationModule : NancyModule
    {
        #region Members

        // (declared once, in ConfigurationModule.cs) private IConfiguration _implementation;

        #endregion

        #region Gets

        private dynamic GetConfiguration(dynamic parameters)
        {
            string settingId = NancyHelper
                .GetStringValueOrFirstValue(parameters.settingId, "settingId");

            string tenant =  NancyHelper
                .GetStringValueOrFirstValue(parameters.tenant, "tenant");

            // When the query has no configuration value, the empty string is still passed to the
            // parser along with the tenant.
            var configuration = "";
            if (Request.Query.configuration.HasValue)
                configuration = NancyHelper
                    .GetStringValueOrFirstValue(Request.Query.configuration, "configuration");

            var configurationSchema = TorsaNor.Engine.api.implementation.ExternalIdHelper
                .ParseExternalConfiguration(configuration, tenant);

            return  Response.AsJson(_implementation
                .getConfiguration(configurationSchema, settingId));
        }

        #endregion
    }
}
