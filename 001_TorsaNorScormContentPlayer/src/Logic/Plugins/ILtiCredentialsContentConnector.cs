namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    /// <summary>
    /// Some LTI tools require a connector to satisfy a credential fetch request.
    /// To support this, the connector can implement this interface and the engine will
    /// use this interface when it has to fetch credentials.
    /// </summary>
    public interface ILtiCredentialsContentConnector : IEnginePluginImpl
    {
        /// <summary>
        /// This calls out to the update connector implementation to give it a chance to update the credentials and secret key.
        /// The return value is the new key and secret.  Make sure the store of credentials is updated before returning so that
        /// this function will return the same credentials between multiple invocations if the credentials have not
        /// expired yet.
        /// </summary>
        string[] FetchCredentials();

        /// <summary>
        /// Produces the OIDC parameters as a serialized string for one registration and
        /// configuration.
        /// </summary>
        string GetSerializedOidcParameters(ExternalRegistrationId externalRegId, ExternalConfiguration externalConfig);

        /// <summary>
        /// Returns the LTI version this connector speaks.
        /// </summary>
        string GetLtiVersion();
    }
}
