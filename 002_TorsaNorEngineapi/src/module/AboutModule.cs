/*
 * Serves two tenant-scoped GET endpoints under the versioned API root. Every request first passes
 * an authentication filter. Each route then builds a configuration from the tenant and an optional
 * configuration query value, and returns the implementation's result as JSON with status 200.
 */
using Nancy;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.model;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;

namespace TorsaNor.Engine.api.module
{
	public class AboutModule: NancyModule
	{
		private IAbout _implementation = new implementation.AboutImplementation();

		public AboutModule() : base(NancyHelper.ApiRoot + "v1"){
			// In Nancy, a non-null response from a Before hook ends the request before any route
			// runs, so this filter can reject requests.
			this.Before += ctx => {
				return Authentication.AuthFilter(this, ctx);
			};
			Get["/{tenant}/about"] = parameters => {
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				// Stays empty when the query omits configuration, so the parser receives only the
				// tenant.
				string externalConfiguration = "";
				if(Request.Query.configuration.HasValue){
					externalConfiguration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
				}
				var configuration = ExternalIdHelper.ParseExternalConfiguration(externalConfiguration, tenant);
				return Response.AsJson(_implementation.getAbout(configuration),HttpStatusCode.OK);
			};

			Get["/{tenant}/about/userCount"] = parameters => {
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				string externalConfiguration = "";
				if(Request.Query.configuration.HasValue){
					externalConfiguration = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
				}
				// Absent since or before values are passed on as empty strings, not null.
				string since = "";
				if(Request.Query.since.HasValue){
					since = NancyHelper.GetStringValueOrFirstValue(Request.Query.since, "since");
				}
				string before = "";
				if(Request.Query.before.HasValue){
					before = NancyHelper.GetStringValueOrFirstValue(Request.Query.before, "before");
				}
				var configuration = ExternalIdHelper.ParseExternalConfiguration(externalConfiguration, tenant);
				// The argument order is before, configuration, since.
				return Response.AsJson(_implementation.getAboutUserCount(before, configuration, since),HttpStatusCode.OK);
			};

		}
	}
}
