/*
 * Serves the version-1 xAPI credential operations by converting each v1 schema to its v2 form,
 * calling the v2 xAPI service, and converting any result back to the v1 shape. One v2 service
 * instance is created per object and used by all of its methods.
 */
using TorsaNor.Engine.api.definition;
using TorsaNor.Engine.api.implementation.Conversion;
using TorsaNor.Engine.api.model;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.implementation
{
    internal class XAPICredentialsImplementation : ApiBaseImplementation, IXAPICredentials
    {
        private XapiServiceImplementation v2Implementation = new XapiServiceImplementation();

        public XapiCredentialsListSchema getXapiCredentials(ExternalConfiguration configuration, string more, string since)
        {
            return XapiCredentialsListSchemaConversionHelper.ToV1(v2Implementation.GetXapiCredentials(configuration,more));
        }

        public StringResultSchema postXapiCredentials(ExternalConfiguration configuration, XapiCredentialsPostSchema entity)
        {
            return StringResultSchemaConversionHelper.ToV1(v2Implementation.CreateXapiCredential(configuration, XapiCredentialsPostSchemaConversionHelper.ToV2(entity)));
        }

        public int putXapiCredentials(ExternalConfiguration configuration, XapiCredentialsSchema entity, string xapiCredentialsId)
        {
            // The v2 call's boolean result decides the HTTP status returned to the v1 caller.
            var credentialCreated = v2Implementation.CreateOrUpdateCredential(configuration, xapiCredentialsId, XapiCredentialsSchemaConversionHelper.ToV2(entity));
            // A false result becomes 204, a success with no content, and true becomes 201, the
            // status for a newly created resource.
            if (!credentialCreated)
            {
                return 204;
            }
            return 201;
        }

        public void deleteXapiCredentials(ExternalConfiguration configuration, string xapiCredentialsId)
        {
            v2Implementation.DeleteXapiCredential(configuration, xapiCredentialsId);
        }

        /// <summary>
        /// Differs from the listing overload above only in parameter count: one string id instead
        /// of two strings.
        /// </summary>
        public XapiCredentialsSchema getXapiCredentials(ExternalConfiguration configuration, string xapiCredentialsId)
        {
            return XapiCredentialsSchemaConversionHelper.ToV1(v2Implementation.GetXapiCredential(configuration, xapiCredentialsId));
        }
    }
}
