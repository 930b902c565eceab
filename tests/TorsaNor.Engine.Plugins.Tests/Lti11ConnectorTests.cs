/*
 * Loads the built-in LTI 1.1 content connector by its plugin type name and configures it from JSON
 * user configurations. With a key and a sharedSecret, the connector's importer turns url and title
 * metadata into an LTI 1.1 link request, and its credentials interface returns that key and secret
 * with version "1.1". A configuration that lacks either field, adds an unknown field, or is empty
 * is refused with ArgumentException as soon as a configured implementation is asked for. An import
 * that names a connector content id is refused as well.
 */
using System;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    public class Lti11ConnectorTests
    {
        /// <summary>
        /// Activator builds a new instance on each call, so the tests share no plugin state.
        /// </summary>
        private static EnginePlugin LoadPlugin()
        {
            // The engine finds the built-in connector by this name, in its own assembly.
            return (EnginePlugin)Activator.CreateInstance(EnginePluginManager.GetPluginType("ContentConnector.Lti11"));
        }

        private static PluginConfiguration Config(string userConfig)
        {
            // The id "lti11-test" is only a label here, because these tests never store the
            // configuration.
            return new PluginConfiguration("lti11-test", "ContentConnector.Lti11", userConfig, null, null, true);
        }

        [Fact]
        public void ImportsLinkAndFetchesCredentials()
        {
            var plugin = LoadPlugin();
            var config = Config("{\"key\":\"consumer-key\",\"sharedSecret\":\"consumer-secret\"}");

            var importer = plugin.GetConfiguredImplementation<IImportMetadataContentConnector>(typeof(IImportMetadataContentConnector), config);
            // A null connector content id is passed. RefusesConnectorContentIdOnImport shows that
            // a non-null one is refused.
            ImportRequestSchema request = importer.BuildImportRequest(null,
                "{\"url\":\"https://tool.example/launch\",\"title\":\"Tool activity\"}");

            Assert.Equal("https://tool.example/launch", request.Lti11LinkReferenceRequest.Url);
            Assert.Equal("Tool activity", request.Lti11LinkReferenceRequest.Title);

            var credentials = plugin.GetConfiguredImplementation<ILtiCredentialsContentConnector>(typeof(ILtiCredentialsContentConnector), config);
            // The credentials come back as an array of two strings: the key first, then the shared
            // secret.
            Assert.Equal(new[] { "consumer-key", "consumer-secret" }, credentials.FetchCredentials());
            Assert.Equal("1.1", credentials.GetLtiVersion());
        }

        /// <summary>
        /// The cases are: only a key, only a sharedSecret, both plus an unknown "secret" field, and
        /// an empty string. Each must throw when the base IContentConnector is requested, so the
        /// configuration is checked at that request and not at a later call.
        /// </summary>
        [Theory]
        [InlineData("{\"key\":\"k\"}")]
        [InlineData("{\"sharedSecret\":\"s\"}")]
        [InlineData("{\"key\":\"k\",\"sharedSecret\":\"s\",\"secret\":\"x\"}")]
        [InlineData("")]
        public void RefusesIncompleteOrUnknownConfiguration(string userConfig)
        {
            Assert.Throws<ArgumentException>(() =>
                LoadPlugin().GetConfiguredImplementation<IContentConnector>(typeof(IContentConnector), Config(userConfig)));
        }

        [Fact]
        public void RefusesConnectorContentIdOnImport()
        {
            var importer = LoadPlugin().GetConfiguredImplementation<IImportMetadataContentConnector>(typeof(IImportMetadataContentConnector),
                Config("{\"key\":\"k\",\"sharedSecret\":\"s\"}"));

            // The metadata here is valid, so the exception can only come from the non-null content
            // id "content-1".
            Assert.Throws<ArgumentException>(() => importer.BuildImportRequest("content-1", "{\"url\":\"https://tool.example/launch\",\"title\":\"t\"}"));
        }
    }
}
