using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic;
using Xunit;

namespace TorsaNor.Engine.Tests.Core
{
    /// <summary>External ids read back from a registration's row (ExternalRegistrationId.BuildFromDictionary's parse).</summary>
    public class ExternalIdTests
    {
        /// <summary>An integration's registration id with a flag, as the site's (VelreVioRegistrationId.Assigned).</summary>
        public class FlaggedRegistrationId : ExternalRegistrationId
        {
            public int UserId;
            public bool Assigned;
        }

        [Fact]
        public void BitColumnReadAsAnIntegerSetsABoolField()
        {
            // PostgreSQL keeps a bit column as an integer, so the row gives 1 or 0 where SQL Server gives True or False.
            var fromPostgres = new FlaggedRegistrationId();
            fromPostgres.ParseFromDictionary(new Dictionary<string, object> { { "user_id", 7 }, { "assigned", 1 }, { "instance_id", 0 } }, true);
            Assert.Equal(7, fromPostgres.UserId);
            Assert.True(fromPostgres.Assigned);

            var fromSqlServer = new FlaggedRegistrationId();
            fromSqlServer.ParseFromDictionary(new Dictionary<string, object> { { "user_id", 7 }, { "assigned", false } }, true);
            Assert.False(fromSqlServer.Assigned);
        }
    }
}
