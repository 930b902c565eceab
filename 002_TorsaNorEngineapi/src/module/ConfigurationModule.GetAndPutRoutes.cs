/*
 * Serves GET and PUT on /configuration as Nancy routes registered in the constructor. Both
 * handlers read a tenant parameter and an optional configuration query value, turn them into an
 * ExternalConfiguration, and pass it to the shared IConfiguration. GET returns that
 * implementation's result as JSON with status 200. PUT binds the request onto a SettingSchema,
 * stores it under settingId and answers 204.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
    public partial class ConfigurationModule : NancyModule
    {
        /// <summary>
        /// Created with the module and used by both route handlers.
        /// </summary>
        private IConfiguration _implementation = new ConfigurationImp();

        public ConfigurationModule()
        {
            Get["/configuration"] = parameters =>
            {
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                // Stays empty when the query has no configuration value, and is still passed to
                // the parser with the tenant.
                string configuration = "";
                if (Request.Query.configuration.HasValue) {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                ExternalConfiguration config = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);

                return Response.AsJson(_implementation.getConfiguration(config), HttpStatusCode.OK);
            };

            Put["/configuration"] = parameters =>
            {
                // Nancy model binding fills SettingSchema from the incoming request.
                SettingSchema setting = this.Bind();
                string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
                string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                string configuration = "";
                if (Request.Query.configuration.HasValue) {
                    configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                }
                ExternalConfiguration config = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);

                _implementation.putConfiguration(config, setting, settingId);

                // Returns no body, only the status code.
                return HttpStatusCode.NoContent;
            };
        }
    }
}
