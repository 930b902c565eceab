using TorsaNor.ScormContentPlayer.Logic.Plugins;

namespace TorsaNor.Engine.Plugins.Lti13Plugin
{
    /// <summary>
    /// The API service the LTI 1.3 plugin registers with the engine; its full type name is the
    /// service name the plugin manager stores it under.
    /// </summary>
    public interface PluginApiService : APIExtender
    {
    }
}
