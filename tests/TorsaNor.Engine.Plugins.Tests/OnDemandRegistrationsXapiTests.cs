using System;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    public class OnDemandRegistrationsXapiTests
    {
        private static IStatementFilter Create(string userConfig)
        {
            var plugin = (EnginePlugin)Activator.CreateInstance(EnginePluginManager.GetPluginType("ContentConnector.OnDemandRegistrationsXapi"));
            var config = new PluginConfiguration("xapi-test", "ContentConnector.OnDemandRegistrationsXapi", userConfig, null, null, true);
            return plugin.GetConfiguredImplementation<IStatementFilter>(typeof(IStatementFilter), config);
        }

        [Fact]
        public void AcceptsFilterWithActivityPatternAndCallback()
        {
            Assert.NotNull(Create("{\"XapiFilters\":[{\"Activity\":{\"ActivityId\":{\"Pattern\":\"^https://courses\\\\.example/\",\"CaseSensitive\":false}}," +
                "\"Ids\":{\"Learner\":{\"IdTemplate\":\"${Actor}\",\"CallbackUrl\":\"http://127.0.0.1:18472/xapi/ids\",\"ShouldHashId\":false}}}]}"));
        }

        [Theory]
        [InlineData("{\"XapiFilters\":[]}")]
        [InlineData("{\"XapiFilters\":[{\"Ids\":{}}]}")]
        [InlineData("{\"XapiFilters\":[{\"Activity\":{\"OnlyMatchObject\":true}}]}")]
        [InlineData("{\"XapiFilters\":[{\"Activity\":{\"ActivityType\":{\"Pattern\":\"([\"}}}]}")]
        [InlineData("{\"XapiFilters\":[{\"Activity\":{\"ActivityType\":{\"Pattern\":\"x\"}},\"Ids\":{\"Course\":{\"CallbackUrl\":\"/relative/ids\"}}}]}")]
        [InlineData("{\"XapiFilters\":[{\"Activity\":{\"ActivityType\":{\"Pattern\":\"x\"}},\"Unknown\":1}]}")]
        public void RefusesInvalidConfiguration(string userConfig)
        {
            Assert.Throws<ArgumentException>(() => Create(userConfig));
        }
    }
}
