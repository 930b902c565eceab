/*
 * Exposes tenant-scoped HTTP routes to create, read, list, replace and delete xAPI pipes, under
 * the API root plus "v1". Every request first passes an authentication hook. Each route then reads
 * the tenant from the path and an optional "configuration" query value, and turns both into a
 * tenant external configuration. It passes that configuration, with any id or bound body, to a
 * single IXapiPipes implementation and maps the result to an HTTP response.
 */
using Nancy;
using Nancy.ModelBinding;
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.util;

namespace TorsaNor.Engine.api.module
{
    public class XapiPipesModule : NancyModule
    {
        /// <summary>
        /// All five routes delegate to this one object, so the module itself only translates
        /// between HTTP and these calls.
        /// </summary>
        private IXapiPipes _implementation = new implementation.XapiPipesImplementation();
        
        public XapiPipesModule() : base(NancyHelper.ApiRoot + "v1")
        {
            // Runs before every route in this module; if AuthFilter returns a response, Nancy
            // sends that instead of running the route.
            Before += p => Authentication.AuthFilter(this, p);                        

            Post["/{tenant}/xapiPipes"] = parameters => 
            {
                // Create binds the request into the POST-specific schema, while replace binds into
                // XapiPipeSchema.
                var model = this.Bind<Engine.api.model.XapiPipePostSchema>();                                
                string tenantName = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                // When the query has no configuration value, the empty string is what
                // ParseExternalConfiguration receives along with the tenant name.
                string configString = "";
                
                if (Request.Query.configuration.HasValue) {
                    var val = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                    configString = (string)val;
                }
                
                // The same tenant-plus-configuration parsing is repeated in every route, so a
                // change to how tenants are resolved must be made in all five.
                var tenantExternalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configString, tenantName);
                
                // Create answers 200 with the implementation's result serialized as JSON, not 201.
                return Response.AsJson(_implementation.postXapiPipes(tenantExternalConfiguration, model), HttpStatusCode.OK);                
                
            };
            
            Get["/{tenant}/xapiPipes/{xapiPipeId}"] = parameters => 
            {
                string xapiPipeId = NancyHelper.GetStringValueOrFirstValue(parameters.xapiPipeId, "xapiPipeId");                                
                string tenantName = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                string configString = "";
                
                if (Request.Query.configuration.HasValue) {
                    var val = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                    configString = (string)val;
                }
                
                var tenantExternalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configString, tenantName);
                
                // A single pipe is returned as JSON with status 200, whatever object getXapiPipe
                // produces.
                return Response.AsJson(_implementation.getXapiPipe(tenantExternalConfiguration, xapiPipeId), HttpStatusCode.OK);                
                                              
            };    
            
            Get["/{tenant}/xapiPipes"] = parameters =>
            {
                string tenantName = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                string configString = "";
                
                if (Request.Query.configuration.HasValue) {
                    var val = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                    configString = (string)val;
                }
                
                var tenantExternalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configString, tenantName);
                
                // The list route takes no pipe id and returns the whole collection for the
                // resolved tenant.
                return Response.AsJson(_implementation.getXapiPipes(tenantExternalConfiguration), HttpStatusCode.OK);
            };
            
            Put["/{tenant}/xapiPipes/{xapiPipeId}"] = parameters =>
            {
                var model = this.Bind<Engine.api.model.XapiPipeSchema>();
                string xapiPipeId = NancyHelper.GetStringValueOrFirstValue(parameters.xapiPipeId, "xapiPipeId");
                string tenantName = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                string configString = "";
                
                if (Request.Query.configuration.HasValue) {
                    var val = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                    configString = (string)val;
                }
                
                var tenantExternalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configString, tenantName);              
                // The implementation's return value is cast directly to the response status code,
                // so a result of 204 becomes No Content, with no body.
                return (HttpStatusCode)_implementation.putXapiPipe(tenantExternalConfiguration, model, xapiPipeId);
            };
            
            Delete["/{tenant}/xapiPipes/{xapiPipeId}"] = parameters =>
            {
                string xapiPipeId = NancyHelper.GetStringValueOrFirstValue(parameters.xapiPipeId, "xapiPipeId");
                string tenantName = NancyHelper.GetStringValueOrFirstValue(parameters.tenant, "tenant");
                string configString = "";
                
                if (Request.Query.configuration.HasValue) {
                    var val = NancyHelper.GetStringValueOrFirstValue(Request.Query.configuration, "configuration");
                    configString = (string)val;
                }
                
                var tenantExternalConfiguration = ExternalIdHelper.ParseExternalConfiguration(configString, tenantName);
                // The outcome of the delete call is not inspected; only an exception stops the
                // route from continuing.
                _implementation.deleteXapiPipe(tenantExternalConfiguration, xapiPipeId);
                
                // A delete that completes without throwing always answers 204 No Content.
                return HttpStatusCode.NoContent;
            };
        }
    }
}
