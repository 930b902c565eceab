/*
 * Defines three web hook kinds and a plugin that adds authentication to an outgoing web hook
 * request. It is given the request parameters, the configuration, the hook kind and the raw body
 * bytes.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public enum WebHookType
    {
        RollupRegistration,
        ImportResult,
        OnDemandRegistrationId
    }

    public interface IWebHookAuth : IEnginePluginImpl
    {

        void ApplyAuthToRequest(HttpRequestParameters requestParameters, ExternalConfiguration config, WebHookType webHook,  byte[] webHookBody);

    }
}
