/*
 * Exposes tenant-scoped HTTP endpoints for reading, writing, deleting and re-encrypting
 * configuration settings through Nancy. Every handler follows the same path: it reads the tenant
 * from the route and an optional "configuration" query value, and turns both into an
 * ExternalConfiguration with ExternalIdHelper.ParseExternalConfiguration. It then hands that
 * object, plus any setting id or bound body, to the shared _implementation object. Write routes
 * answer 204 No Content, and read routes serialize the result as JSON with 200 OK.
 */
using TorsaNor.Engine.api.model;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module
{
	public partial class ConfigurationModule : NancyModule
	{
		/// <summary>
		/// Each route below is relative to the module path, which joins NancyHelper.ApiRoot and
		/// "v1".
		/// </summary>
		public ConfigurationModule() : base(NancyHelper.ApiRoot + "v1")
		{
			// The filter is registered here, before any route is added, so it applies to every
			// route in this module; if Nancy's Before hook returns a response, that response is
			// sent instead of running the route.
			base.Before += ctx => Authentication.AuthFilter(this, ctx);
			Post["/{tenant}/configuration"] = parameters =>
			{
				// The request body is bound to SettingsPostSchema before the tenant or query are
				// read, so a body that fails to bind stops the handler before any parsing or
				// storage call.
				var configuration = this.Bind<SettingsPostSchema>();
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				// With no "configuration" query value, the parser still runs, on an empty string
				// and the tenant.
				string configurationString = "";
				if (Request.Query["configuration"].HasValue)
				{
					configurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");
				}
				// The same tenant and query parsing is repeated in every handler, so a change to
				// how a configuration is identified must be made in all seven routes.
				TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configurationParsed = ExternalIdHelper.ParseExternalConfiguration(configurationString, tenant);
				_implementation.postConfiguration(configurationParsed, configuration);
				return HttpStatusCode.NoContent;
			};
			Delete["/{tenant}/configuration/{settingId}/atThisLevel"] = parameters =>
			{
				string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				string configurationString = "";
				if (Request.Query["configuration"].HasValue)
				{
					configurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");
				}
				TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configurationParsed = ExternalIdHelper.ParseExternalConfiguration(configurationString, tenant);
				// Only the parsed configuration and the setting id are passed in; no body is read
				// for a delete.
				_implementation.deleteConfigurationAtThisLevel(configurationParsed, settingId);
				return HttpStatusCode.NoContent;
			};
			Get["/{tenant}/configuration/{settingId}/atThisLevel"] = parameters =>
			{
				string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				string configurationString = "";
				if (Request.Query["configuration"].HasValue)
				{
					configurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");
				}
				TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configurationParsed = ExternalIdHelper.ParseExternalConfiguration(configurationString, tenant);
				return Response.AsJson(_implementation.getConfigurationAtThisLevel(configurationParsed, settingId), HttpStatusCode.OK);
			};
			// This literal path exists only for POST; a GET or PUT to the same path falls through
			// to the {settingId} routes, with "updateEncryptedSettings" as the setting id.
			Post["/{tenant}/configuration/updateEncryptedSettings"] = parameters =>
			{
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				string configurationString = "";
				if (Request.Query["configuration"].HasValue)
				{
					configurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");
				}
				TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configurationParsed = ExternalIdHelper.ParseExternalConfiguration(configurationString, tenant);
				// The call takes only the parsed configuration; the request body is never bound
				// here.
				_implementation.postConfigurationUpdateEncryptedSettings(configurationParsed);
				return HttpStatusCode.NoContent;
			};
			Get["/{tenant}/configuration"] = parameters =>
			{
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				string configurationString = "";
				if (Request.Query["configuration"].HasValue)
				{
					configurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");
				}
				TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configurationParsed = ExternalIdHelper.ParseExternalConfiguration(configurationString, tenant);
				// This overload takes no setting id, while the route at the end passes one.
				return Response.AsJson(_implementation.getConfiguration(configurationParsed), HttpStatusCode.OK);
			};
			Put["/{tenant}/configuration/{settingId}"] = parameters =>
			{
				// Binds a single SettingSchema, unlike the SettingsPostSchema bound by the
				// collection POST.
				var setting = this.Bind<SettingSchema>();
				string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				string configurationString = "";
				if (Request.Query["configuration"].HasValue)
				{
					configurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");
				}
				TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configurationParsed = ExternalIdHelper.ParseExternalConfiguration(configurationString, tenant);
				_implementation.putConfiguration(configurationParsed, setting, settingId);
				return HttpStatusCode.NoContent;
			};
			Get["/{tenant}/configuration/{settingId}"] = parameters =>
			{
				string settingId = NancyHelper.GetStringValueOrFirstValue(parameters.settingId, "settingId");
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				string configurationString = "";
				if (Request.Query["configuration"].HasValue)
				{
					configurationString = NancyHelper.GetStringValueOrFirstValue(Request.Query["configuration"], "configuration");
				}
				TorsaNor.ScormContentPlayer.Logic.ExternalConfiguration configurationParsed = ExternalIdHelper.ParseExternalConfiguration(configurationString, tenant);
				return Response.AsJson(_implementation.getConfiguration(configurationParsed, settingId), HttpStatusCode.OK);
			};
		}
	}
}
