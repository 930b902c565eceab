using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestCollectionOrderer("TorsaNor.Engine.Plugins.Tests.YouTubeFirstOrderer", "TorsaNor.Engine.Plugins.Tests")]

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// Under Mono, the first use of System.Web's URL decoding (the engine does it when it parses an external id) swaps in
    /// the web configuration system, after which this test assembly's appSettings (YouTubeApiRoot) read as empty. So the
    /// YouTube connector's tests (a collection of their own) run first; the
    /// assembly runs one collection at a time (AssemblyInfo.cs).
    /// </summary>
    public class YouTubeFirstOrderer : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(c => c.DisplayName.Contains("YouTube connector") ? 0 : 1).ThenBy(c => c.DisplayName).ToList();
        }
    }

    [CollectionDefinition("YouTube connector")]
    public class YouTubeConnectorCollection
    {
    }
}
