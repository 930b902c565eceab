/*
 * Answers a registration-configuration request by reading the route's registrationId and tenant
 * and the optional query values instance and configuration, then parsing them into a configuration
 * and identification and returning the implementation's result as JSON.
 */
using System;
using System.Dynamic;
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.util;
using TorsaNor.ScormContentPlayer.Logic;


namespace TorsaNor.Engine.api.module
{
	public partial class RegistrationsModule : NancyModule
	{
		/// <summary>
		/// Handles the registration requests that this module routes.
		/// </summary>
		// (declared once, in RegistrationsModule.cs) private IRegistrations _implementation;

		private Object GetRegistrationConfiguration(dynamic parameters)
		{
			string registrationId = NancyHelper.GetStringValueOrFirstValue(parameters.registrationId, "registrationId");
			string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
			// Stays -1 when the query has no instance value.
			long instance = -1;
			if(Request.Query.instance.HasValue)
			{
				instance = Request.Query.instance;
			}

			// With no configuration query value, this empty string goes to the parser along with
			// the tenant.
			string configData = "";
			if(Request.Query.configuration.HasValue)
			{
				configData = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
			}

			var configuration = ExternalIdHelper.ParseExternalConfiguration(configData, tenant);
			// The id is parsed against the configuration built above, so that parse must run
			// first.
			var identification = ExternalIdHelper.ParseExternalRegistrationId(registrationId, configuration, ExternalIdHelper.Mode.Resource);
			return Response.AsJson(_implementation.getRegistrationConfiguration(configuration, instance, identification));
		}
	}
}
