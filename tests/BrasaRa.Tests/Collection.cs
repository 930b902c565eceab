using Xunit;

namespace BrasaRa.Tests
{
    /// <summary>The tests that share the tests' database and HttpContext.Current run one at a time.</summary>
    [CollectionDefinition("database", DisableParallelization = true)]
    public class DatabaseCollection
    {
    }
}
