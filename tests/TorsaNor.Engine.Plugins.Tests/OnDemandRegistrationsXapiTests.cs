using System;
using System.Collections;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    [Collection("Engine database")]
    public class OnDemandRegistrationsXapiTests
    {
        [Fact]
        public void StatementsFromAnUnknownActivityCreateARegistration()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            string id = "ondemand-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            new PluginConfigurationRepository(config).CreatePluginConfiguration(new PluginConfiguration(id, "ContentConnector.OnDemandRegistrationsXapi",
                "{\"xapiFilters\":[{\"activity\":{\"activityId\":{\"pattern\":\"^http://courses\\\\.example/\"}}}]}", null, config, true));
            XapiPluginHelper.ClearCache();

            string activity = "http://courses.example/" + Guid.NewGuid().ToString("N");
            var statement = (V10_Statement)TinCanJsonConverter.Instance.DeserializeJSON(
                "{\"id\":\"" + Guid.NewGuid() + "\",\"actor\":{\"mbox\":\"mailto:ada@example.com\",\"name\":\"Ada\"}," +
                "\"verb\":{\"id\":\"http://adlnet.gov/expapi/verbs/completed\"}," +
                "\"object\":{\"id\":\"" + activity + "\",\"definition\":{\"name\":{\"en-US\":\"Forklift basics\"}}}," +
                "\"context\":{\"registration\":\"" + Guid.NewGuid() + "\"}}", typeof(V10_Statement));
            TCAPIContext context = Integration.Implementation.TinCanBuildContextForRegistrationStatementStorage(
                Integration.Implementation.TinCanBuildContext(config, true), false);

            StatementBatchDisposition batch = XapiPluginHelper.FilterAndSortStatements(context, new ArrayList { statement });

            StatementDispositionsForReg forReg = Assert.Single(batch.Values);
            Assert.True(forReg.RegistrationToBeCreated);
            Assert.True(Delivery.Implementation.DoesRegistrationExist(forReg.Registration, config));
        }

        private static IStatementFilter Create(string userConfig)
        {
            var plugin = (EnginePlugin)Activator.CreateInstance(EnginePluginManager.GetPluginType("ContentConnector.OnDemandRegistrationsXapi"));
            var config = new PluginConfiguration("xapi-test", "ContentConnector.OnDemandRegistrationsXapi", userConfig, null, null, true);
            return plugin.GetConfiguredImplementation<IStatementFilter>(typeof(IStatementFilter), config);
        }

        [Fact]
        public void AcceptsFilterWithActivityPatternAndCallback()
        {
            Assert.NotNull(Create("{\"xapiFilters\":[{\"activity\":{\"activityId\":{\"pattern\":\"^https://courses\\\\.example/\",\"caseSensitive\":false}}," +
                "\"ids\":{\"learner\":{\"idTemplate\":\"${Actor}\",\"callbackUrl\":\"http://127.0.0.1:18472/xapi/ids\",\"shouldHashId\":false}}}]}"));
        }

        [Theory]
        [InlineData("{\"xapiFilters\":[]}")]
        [InlineData("{\"xapiFilters\":[{\"ids\":{}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"onlyMatchObject\":true}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"activityType\":{\"pattern\":\"([\"}}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"activityType\":{\"pattern\":\"x\"}},\"ids\":{\"course\":{\"callbackUrl\":\"relative/ids\"}}}]}")]
        [InlineData("{\"xapiFilters\":[{\"activity\":{\"activityType\":{\"pattern\":\"x\"}},\"Unknown\":1}]}")]
        public void RefusesInvalidConfiguration(string userConfig)
        {
            Assert.ThrowsAny<ArgumentException>(() => Create(userConfig));
        }
    }
}
