/*
 * Serves a registration's launch history: it reads the registration and tenant from the route,
 * plus optional includeHistoryLog, configuration and instance query values, parses them into
 * external configuration and registration ids, and returns the implementation's result as JSON
 * with status 200.
 */
using Nancy;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;
using Nancy.Security;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.module
{
	public partial class RegistrationsModule : NancyModule
	{
		// (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

		private object GetRegistrationLaunchHistory(dynamic parameters)
		{
			string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
			string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
			// Stays false unless the query carries includeHistoryLog.
			bool includeLog = false;
			if ((Request.Query.includeHistoryLog).HasValue)
			{
				includeLog = Request.Query.includeHistoryLog;
			}
			string configurationText = "";
			if ((Request.Query.configuration).HasValue)
			{
				configurationText = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
			}
			// Stays -1 when no instance is given and is passed on unchanged.
			long instance = -1;
			if ((Request.Query.instance).HasValue)
			{
				instance = (long)Request.Query.instance;
			}
			ExternalConfiguration configuration = ExternalIdHelper.ParseExternalConfiguration(configurationText, tenant);
			// Parsed after the configuration because parsing the id takes it as input.
			ExternalRegistrationId id = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource);
			return Response.AsJson<LaunchHistoryListSchema>(_implementation.getRegistrationLaunchHistory(configuration, includeLog, instance, id), HttpStatusCode.OK);
		}
	}
}
