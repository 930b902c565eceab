/*
 * Serves zipped dispatch packages as file downloads through two authenticated GET routes under the
 * v1 API root: one for a single dispatch, one for all dispatches of a destination. Each route
 * reads the tenant and id from the path and builds an external configuration and a dispatch type
 * from the query string. It then asks the dispatch service for the zip and streams it back with
 * the service's content type and file name.
 */
using Nancy;
using Nancy.Responses;
using TorsaNor.Engine.api.util;
using TorsaNor.Engine.api.implementation;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Dispatch;

namespace TorsaNor.Engine.api.module
{
	public class ZipModule : NancyModule
	{
		/// <summary>
		/// Both routes call the dispatch service through this one field.
		/// </summary>
		private DispatchServiceImplementation v2Implementation = new DispatchServiceImplementation();

		public ZipModule()
			: base(NancyHelper.ApiRoot + "v1")
		{	
			// Runs before either route; if the filter returns a response, Nancy sends it and skips
			// the route, while null lets the route run.
			Before += ctx =>
			{
				return Authentication.AuthFilter(this, ctx);
			};
			Get["/{tenant}/dispatches/{dispatchId}/zip"] = parameters =>
			{
				string dispatchId = NancyHelper.GetStringValueOrFirstValue(parameters.dispatchId, "dispatchId");
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				ExternalConfiguration configuration = GetExternalConfiguration(Request.Query, tenant);
				DispatchType type = GetDispatchType(Request.Query);
			
				var rsZippedDispatch = v2Implementation.GetDispatchZip(configuration, dispatchId, type.ToString());
			
				// The lambda defers reading the stream until Nancy writes the body, and
				// AsAttachment tells the browser to save it under the returned file name.
				return new StreamResponse(() => rsZippedDispatch.ContentStream, rsZippedDispatch.ContentType).AsAttachment(rsZippedDispatch.FileName);
				
			};
			
			Get["/{tenant}/destinations/{destinationId}/dispatches/zip"] = parameters =>
			{
				string destinationId = NancyHelper.GetStringValueOrFirstValue(parameters.destinationId, "destinationId");
				string tenant = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
				ExternalConfiguration configuration = GetExternalConfiguration(Request.Query, tenant);
				DispatchType type = GetDispatchType(Request.Query);
			
				var rsZippedDispatch = v2Implementation.GetDestinationDispatchZip(configuration, destinationId, type.ToString());
			
				return new StreamResponse(() => rsZippedDispatch.ContentStream, rsZippedDispatch.ContentType).AsAttachment(rsZippedDispatch.FileName);
				
			};
		}	
	private static ExternalConfiguration GetExternalConfiguration(dynamic query, string tenant)
		{
		    // With no configuration in the query, an empty string is still parsed together with
		    // the tenant.
		    string config = "";
		    if(query.configuration.HasValue){
		        config = NancyHelper.GetStringValueOrFirstValue(query.configuration, "configuration");
		    }
		    return ExternalIdHelper.ParseExternalConfiguration(config, tenant);
		}
		
		private static DispatchType GetDispatchType(dynamic query)
		{
		    // With no type in the query, packages default to SCORM12.
		    if(query.type.HasValue){
		        string type = NancyHelper.GetStringValueOrFirstValue(query.type, "type");
		        return new DispatchType(type);
		    }else{
		        return new DispatchType(DispatchTypeValue.SCORM12);
		    }
		}
	}
}
