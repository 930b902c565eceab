/*
 * Exposes version-1 xAPI statement pipe operations by converting v1 schemas to v2, delegating to
 * the v2 xAPI service, and converting results back to v1. Updates turn the v2 boolean into an HTTP
 * status code instead of returning a body.
 */
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.implementation
{
    public class XapiPipesImplementation : IXapiPipes
    {
        /// <summary>
        /// Created with each instance and used by every method of that instance.
        /// </summary>
        private XapiServiceImplementation v2Implementation = new XapiServiceImplementation();

        public StringResultSchema postXapiPipes(ExternalConfiguration configuration, XapiPipePostSchema entity)
        { 
            return StringResultSchemaConversionHelper.ToV1(v2Implementation.CreateStatementPipe(configuration, XapiPipePostSchemaConversionHelper.ToV2(entity)));
        }

        public XapiPipeListSchema getXapiPipes(ExternalConfiguration configuration)
        {
            return XapiPipeListSchemaConversionHelper.ToV1(v2Implementation.GetStatementPipes(configuration));
        }

        public int putXapiPipe(ExternalConfiguration configuration, XapiPipeSchema entity, string XapiPipeId)
        {
            // The request body goes through the put-specific conversion rather than the one used
            // for posting.
            var xapiPipeCreated = v2Implementation.CreateOrUpdate(configuration, XapiPipeId, XapiPipeSchemaConversionHelper.ToV2Put(entity), false);
            // True becomes 201 Created and false becomes 204 No Content, the same mapping the
            // credential endpoints use.
            return xapiPipeCreated ? 201 : 204;
        }

        public void deleteXapiPipe(ExternalConfiguration configuration, string XapiPipeId)
        {
            v2Implementation.DeleteStatementPipe(configuration, XapiPipeId);
        }

        public XapiPipeSchema getXapiPipe(ExternalConfiguration configuration, string XapiPipeId)
        {
            return XapiPipeSchemaConversionHelper.ToV1(v2Implementation.GetStatementPipe(configuration, XapiPipeId));
        }
    }
}
