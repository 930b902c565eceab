/*
 * Sends requests through HttpHarness to the /lrs paths and checks the status code together with
 * the body or a response header. The constructor calls EngineDatabase.Use so the engine's settings
 * and integration are in place before each request.
 */
using System.Collections.Generic;
using Xunit;

namespace TorsaNor.Engine.Tests.TinCan
{
    /// <summary>
    /// The LRS endpoint as the site serves it: TCAPIHandler with the URL the TCAPIPreProcessor
    /// module keeps, answering the version a request's header asks for and refusing requests without
    /// credentials.
    /// </summary>
    public class LrsHttpTests
    {
        public LrsHttpTests()
        {
            EngineDatabase.Use();
        }

        [Fact]
        public void AboutListsTheVersionsWithoutCredentials()
        {
            var exchange = HttpHarness.Send("GET", "/lrs/about", null, null, null);
            Assert.True(200 == exchange.Status, exchange.Status + ": " + exchange.Body);
            Assert.Contains("1.0.3", exchange.Body);
            Assert.Contains("0.95", exchange.Body);
        }

        [Fact]
        public void StatementsWithoutCredentialsAreRefusedInEachVersion()
        {
            // Each supported version is tried in turn; the response must echo the requested
            // version in its header even on a 401.
            foreach (var version in new[] { "1.0.3", "0.95", "0.9" })
            {
                var exchange = HttpHarness.Send("GET", "/lrs/statements", null, new Dictionary<string, string> { { "X-Experience-API-Version", version } }, null);
                Assert.True(401 == exchange.Status, version + " " + exchange.Status + ": " + exchange.Body);
                Assert.Equal(version, exchange.Headers["X-Experience-API-Version"]);
            }
        }

        [Fact]
        public void AnUnknownVersionIsRefused()
        {
            // This request has no credentials yet must get 400 rather than 401, so the version
            // check comes before the credential check.
            var exchange = HttpHarness.Send("GET", "/lrs/statements", null, new Dictionary<string, string> { { "X-Experience-API-Version", "2.7" } }, null);
            Assert.True(400 == exchange.Status, exchange.Status + ": " + exchange.Body);
        }
    }
}
