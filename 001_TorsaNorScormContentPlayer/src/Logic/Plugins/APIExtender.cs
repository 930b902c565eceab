/*
 * Declares a plugin kind that names an API service, registers its scopes and supplies the
 * service's implementation.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Plugins
{
    public interface APIExtender : IEnginePluginImpl
    {

        string GetApiServiceName();

        void RegisterApiScopes();

        IEnginePluginImpl GetApiServiceImplementation();

    }

}
