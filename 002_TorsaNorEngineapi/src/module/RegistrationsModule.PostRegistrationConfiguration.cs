/*
 * Handles a request that posts configuration settings for one registration. It binds the request
 * body to settings, takes the registration id and tenant from route parameters, and reads the
 * optional instance and configuration from the query string. These are turned into external
 * identifiers and passed to the module's implementation, and the request is answered with no
 * content.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
	public partial class RegistrationsModule : NancyModule
	{
		// (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

		private object PostRegistrationConfiguration(dynamic parameters)
		{
			SettingsPostSchema settings = this.Bind<SettingsPostSchema>();
			string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
			string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
			// When the query has no instance value, -1 is passed on.
			long instance = -1L;
			if (Request.Query.instance.HasValue)
			{
				instance = (long)Request.Query.instance;
			}
			string configuration = "";
			if (Request.Query.configuration.HasValue)
			{
				configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
			}
			// The configuration is parsed first because parsing the registration id needs its
			// result.
			TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenant);
			TorsaNor.ScormContentPlayer.Logic.ExternalRegistrationId externalRegistrationId = ExternalIdHelper.ParseExternalRegistrationId(registrationId, externalConfiguration, ExternalIdHelper.Mode.Resource);
			this._implementation.postRegistrationConfiguration(externalConfiguration, settings, instance, externalRegistrationId);
			// On success the answer is 204 with an empty body.
			return HttpStatusCode.NoContent;
		}
	}
}
