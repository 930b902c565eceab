/*
 * Checks that UuidUtility.Create gives a fixed, repeatable UUID for a given namespace and name.
 */
using TorsaNor.ScormContentPlayer.Util.Encryption;
using Xunit;

namespace TorsaNor.Engine.Tests.Util
{
    public class UuidUtilityTests
    {
        [Fact]
        public void NameBasedUuidFollowsRfc4122Version5()
        {
            Assert.Equal("2ed6657d-e927-568b-95e1-2665a8aea6a2", UuidUtility.Create(UuidUtility.DnsNamespace, "www.example.com"));
        }
    }
}
