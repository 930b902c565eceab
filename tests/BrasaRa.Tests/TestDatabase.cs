using System;
using BrasaRa.DataObjects;
using Npgsql;

namespace BrasaRa.Tests
{
    /// <summary>
    /// The tests' own LMS database on the PostgreSQL server named by BRASARA_TEST_PG, provisioned once through the data layer.
    /// </summary>
    public class TestDatabase
    {
        private static readonly object LockObject = new object();
        private static bool _provisioned;

        public static string ConnectionString()
        {
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            if (string.IsNullOrEmpty(server))
            {
                throw new InvalidOperationException("Set BRASARA_TEST_PG to a PostgreSQL connection string, e.g. Host=127.0.0.1;Username=postgres;Password=postgres;Database=x");
            }
            return new NpgsqlConnectionStringBuilder(server) { Database = "brasara_tests" }.ConnectionString;
        }

        /// <summary>Points the data layer at the tests' database, made anew for this run.</summary>
        public static void Use()
        {
            lock (LockObject)
            {
                Database.ConnectionString = ConnectionString();
                if (!_provisioned)
                {
                    new DatabaseProvisioning().ProvisionDatabase(true, false);
                    Migrations.Run();
                    _provisioned = true;
                }
            }
        }
    }
}
