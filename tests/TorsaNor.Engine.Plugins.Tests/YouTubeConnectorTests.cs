/*
 * Runs the YouTube content connector against a local HTTP service host seeded with videos. xUnit
 * builds a new instance for each test, so the constructor starts a fresh host with seven matching
 * videos and one unrelated video, and Dispose stops it. Most tests build the connector straight
 * from the plugin with an API key and then search, page, import or look up a missing video. One
 * test instead stores the connector through the service layer, runs a refresh job and searches the
 * stored content list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LocalServices;
using TorsaNor.Engine.api.implementation;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Plugins;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// The connector reaches the local YouTube Data API stand-in through the base setting YouTubeApiRoot (EngineDatabase).
    /// </summary>
    [Collection("YouTube connector")]
    public class YouTubeConnectorTests : IDisposable
    {
        /// <summary>
        /// A fixed port, so only one host can run at a time. Tests of one collection run one after
        /// another, and Dispose frees the port before the next test starts.
        /// </summary>
        private const int StandInPort = 18471;
        /// <summary>
        /// The same key is given to the host and to the connector's configuration.
        /// </summary>
        private const string Key = "test-api-key";
        private readonly LocalServiceHost host;

        public YouTubeConnectorTests()
        {
            EngineDatabase.Use();
            host = new LocalServiceHost(StandInPort);
            host.YouTube.ApiKey = Key;
            // Seven videos, from vid1 to vid7, whose titles all contain "Forklift safety part"
            // followed by their number, each published on a different day.
            for (int i = 1; i <= 7; i++)
            {
                host.YouTube.Videos.Add(new YouTubeDataApi.Video
                {
                    Id = "vid" + i,
                    Title = "Forklift safety part " + i,
                    Description = "Lesson " + i,
                    PublishedAt = new DateTime(2021, 1, i, 10, 0, 0, DateTimeKind.Utc),
                    ChannelId = "channel-1",
                    ChannelTitle = "Warehouse Training"
                });
            }
            // Matches no forklift search, but the refresh job counts it and the "PASTA" search
            // finds it by its description.
            host.YouTube.Videos.Add(new YouTubeDataApi.Video { Id = "other", Title = "Cooking", Description = "Pasta", PublishedAt = DateTime.UtcNow });
        }

        public void Dispose()
        {
            host.Dispose();
        }

        /// <summary>
        /// Builds the connector with no stored configuration, passing the key through the user
        /// configuration JSON.
        /// </summary>
        private static IContentConnector Connector()
        {
            var plugin = (EnginePlugin)Activator.CreateInstance(EnginePluginManager.GetPluginType("ContentConnector.YouTube"));
            var config = new PluginConfiguration("youtube-test", "ContentConnector.YouTube", "{\"Key\":\"" + Key + "\"}", null, null, true);
            return plugin.GetConfiguredImplementation<IContentConnector>(typeof(IContentConnector), config);
        }

        private static FindContentRequest Search(string text)
        {
            return new FindContentRequest(new ConnectorContentSearchSchema { Search = text });
        }

        [Fact]
        public void SearchesAndImportsVideo()
        {
            var connector = Connector();

            FindContentResponse found = connector.FindContent(Search("forklift"));

            var first = found.Items.First().Item;
            Assert.Equal("vid1", first.Id);
            Assert.Equal("Forklift safety part 1", first.Title);
            Assert.Equal("Lesson 1", first.Metadata.Description);

            // The import request takes a video id and produces a media file reference to the
            // video's watch page, with its title fetched from the service.
            ImportRequestSchema import = connector.BuildImportRequest("vid3");

            Assert.Equal("https://www.youtube.com/watch?v=vid3", import.MediaFileReferenceRequest.Url);
            Assert.Equal("youtube", import.MediaFileReferenceRequest.ContentType);
            Assert.Equal("Forklift safety part 3", import.MediaFileReferenceRequest.MediaFileMetadata.Title);
        }

        [Fact]
        public void PagesThroughResultsWithMoreToken()
        {
            var connector = Connector();

            // Seven videos match. The first page holds five of them and carries a token because
            // more remain.
            FindContentResponse page1 = connector.FindContent(Search("forklift"));
            Assert.Equal(5, page1.Items.Count);
            Assert.NotNull(page1.MoreToken);

            var next = Search("forklift");
            next.MoreToken = page1.MoreToken;
            FindContentResponse page2 = connector.FindContent(next);

            // The second page holds the remaining two. No token comes back because nothing is
            // left.
            Assert.Equal(new[] { "vid6", "vid7" }, page2.Items.Select(i => i.Item.Id).ToArray());
            Assert.Null(page2.MoreToken);
        }

        [Fact]
        public void SearchesForEveryWordOfAMultiWordSearch()
        {
            // The words reach the API once encoded, not as the literal text "safety%20part".
            FindContentResponse found = Connector().FindContent(Search("safety part 7"));

            // vid1 to vid6 contain "safety part" but not "7". Only vid7 has all three words, so
            // every word is required.
            Assert.Equal(new[] { "vid7" }, found.Items.Select(i => i.Item.Id).ToArray());
        }

        [Fact]
        public void RefreshJobCompletesAndItsVideosAreFoundByTheContentListSearch()
        {
            ExternalConfiguration config = EngineDatabase.Use();
            var service = new ContentConnectorsServiceImplementation();
            // Stores a real connector through the service. .Result blocks until its id is known.
            string connectorId = service.CreateConnector(new CreateConnectorSchema
            {
                ContentConnectorType = "ContentConnector.YouTube",
                Configuration = new Dictionary<string, string> { { "Key", Key } }
            }, config).Result;

            string jobId = service.RefreshConnectorContentListJob(config, connectorId).Result;
            RefreshConnectorResultSchema result = null;
            // Polls up to 60 times, 500 ms apart (about 30 seconds). It keeps going while no
            // status exists yet or the status is SUBMITTED or RUNNING, and stops on any other
            // status.
            for (int i = 0; i < 60 && (result == null || result.RefreshStatus == RefreshStatusEnum.SUBMITTED || result.RefreshStatus == RefreshStatusEnum.RUNNING); i++)
            {
                Thread.Sleep(500);
                try
                {
                    result = service.GetRefreshJobStatus(jobId, config).Results.Single();
                }
                catch (NotFoundException)
                {
                    // The job has not stored its first status yet.
                }
            }

            Assert.NotNull(result);
            // The message is part of the failure text, so a failed job shows why it failed.
            Assert.True(result.RefreshStatus == RefreshStatusEnum.COMPLETE, result.RefreshStatus + ": " + result.Message);
            // Eight items: the seven forklift videos plus the unrelated one.
            Assert.Equal(8, result.UpdatedItems);
            // The stored list is searched by title and description, whatever their case.
            ConnectorContentListSchema found = service.GetConnectorContentList(config, connectorId, null, null, false, "PASTA", false);
            // Only "other" has "Pasta" in its description, and the upper-case search still finds
            // it.
            Assert.Equal(new[] { "other" }, found.ContentEntries.Select(e => e.Details.Id).ToArray());
        }

        [Fact]
        public void ImportOfUnknownVideoFails()
        {
            // The videos endpoint answers no item for an unknown id, which the client refuses.
            Assert.Throws<InvalidOperationException>(() => Connector().BuildImportRequest("no-such-video"));
        }
    }
}
