using System.Net;
using Nancy;
using Nancy.Extensions;
using Newtonsoft.Json.Linq;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;


namespace TorsaNor.Engine.api.module
{
	public partial class RegistrationsModule : NancyModule
	{
		// (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;
		/// <summary>
		/// Handles the registration progress request: route values give the registration id and
		/// tenant, the query may add an instance number and a configuration string, and the
		/// response is the progress detail as JSON with status 200.
		/// </summary>
		private dynamic GetRegistrationProgressDetail(dynamic parameters)
		{
			string registrationIdStringVal = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
			string tenantValue = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");

			// -1 stands for no instance given in the query.
			long instance = -1;
			if (Request.Query.instance.HasValue)
			{
				instance = Request.Query.instance;
			}
			string configuration = "";
			if (Request.Query.configuration.HasValue)
			{
				configuration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
			}
			// Configuration is parsed before the registration id, because the id is parsed against
			// it.
			var externalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configuration, tenantValue);
			var regId = ExternalIdHelper.ParseExternalRegistrationId(registrationIdStringVal, externalConfiguration,
				ExternalIdHelper.Mode.Resource);
			return Response.AsJson(_implementation.getRegistrationProgressDetail(externalConfiguration, instance, regId), Nancy.HttpStatusCode.OK);
		}
	}
}
