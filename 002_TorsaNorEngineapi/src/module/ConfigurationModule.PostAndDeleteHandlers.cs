/*
 * Handles configuration writes and deletions for a tenant. Each handler reads the tenant from the
 * route and an optional configuration query value, turns them into an ExternalConfiguration, and
 * passes that to the shared _implementation. Success returns 204 No Content.
 */
namespace TorsaNor.Engine.api.module
{
	using System;
	using Nancy;
	using Nancy.ModelBinding;

	using model;
	using definition;
	using util;

	public partial class ConfigurationModule : NancyModule
	{
		// (declared once, in ConfigurationModule.cs) IConfiguration _implementation;

		private Response AuthFilter(NancyContext ctx)
		{
			return Authentication.AuthFilter(this, ctx);
		}

		private dynamic postConfigurationHandler(dynamic parameters)
		{
			// The bound body goes to the implementation unchanged, together with the parsed
			// configuration scope.
			var model = this.Bind<SettingsPostSchema>();
			String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

			// Without a configuration query value, ParseExternalConfiguration receives the empty
			// string along with the tenant.
			String externalId = "";
			if (Request.Query.configuration.HasValue)
			{
				externalId = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
			}

			TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration externalConfiguration = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(externalId, tenant);
			_implementation.postConfiguration(externalConfiguration, model);
			// Any result of postConfiguration is ignored, so success always yields an empty 204
			// response.
			return HttpStatusCode.NoContent;
		}

		private dynamic deleteConfigurationAtThisLevelHandler(dynamic parameters)
		{
			// settingId comes from the route and selects which setting is deleted within the
			// parsed configuration scope.
			String settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
			String tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

			String externalId = "";
			if (Request.Query.configuration.HasValue)
			{
				externalId = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
			}
            TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration externalConfiguration = TorsaNor.Engine.api.implementation.ExternalIdHelper.ParseExternalConfiguration(externalId, tenant);
			_implementation.deleteConfigurationAtThisLevel(externalConfiguration, settingId);
			return HttpStatusCode.NoContent;
		}
	}
}
