/*
 * Loads the engine plugins against the test database and checks that each of the four built-in
 * connectors can be found by its shorthand name. It also checks that the LTI 1.3 API service
 * resolves to that module's service type.
 */
using TorsaNor.Engine.Plugins.Lti13Plugin.Modules;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    [Collection("Engine database")]
    public class PluginLoadingTests
    {
        [Fact]
        public void LoadsBuiltInConnectorsAndTheLti13ApiService()
        {
            EngineDatabase.Use();
            EnginePluginManager.LoadPlugins();

            foreach (string name in new[] { "ContentConnector.YouTube", "ContentConnector.Lti11", "ContentConnector.Lti13", "ContentConnector.OnDemandRegistrationsXapi" })
            {
                EnginePlugin plugin = EnginePluginManager.GetPlugin(name);
                Assert.NotNull(plugin);
                // The shorthand name that found the plugin must be given back for its type, so
                // names and types map both ways.
                Assert.Equal(name, EnginePluginManager.GetPluginShorthandType(plugin.GetType()));
            }

            // The LTI 1.3 plugin extends the API with the service its module serves.
            APIExtender service = EnginePluginManager.GetApiServiceImplementation("TorsaNor.Engine.Plugins.Lti13Plugin.PluginApiService");
            Assert.IsAssignableFrom<Lti13Service>(service);
        }
    }
}
