using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// The YouTube connector's tests. The connector reads its API root (the local stand-in) from the engine's base
    /// settings store, which EngineDatabase sets, not from the appSettings: under Mono the first HttpUtility.UrlEncode
    /// of a character that needs %-escaping starts System.Web's HttpRuntime, which swaps in the web configuration
    /// system, after which this test assembly's appSettings read as empty, whichever test ran first.
    /// </summary>
    [CollectionDefinition("YouTube connector")]
    public class YouTubeConnectorCollection
    {
    }
}
