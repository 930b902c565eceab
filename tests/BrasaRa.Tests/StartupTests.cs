/*
 * Provisions a separate database from scratch, then runs the migrations twice to show that the
 * second run applies nothing new. It then checks a seeded status row, and uses a plain Npgsql
 * query to check that the DataImportUsers table exists.
 */
using System.Linq;
using BrasaRa.DataObjects;
using Npgsql;
using Xunit;

namespace BrasaRa.Tests
{
    [Collection("database")]
    public class StartupTests
    {
        [Fact]
        public void ProvisioningCreatesTheDatabaseAndTablesAndMigrationsRunOnce()
        {
            // A database name of its own keeps this provisioning away from the shared test
            // database; the connection string stays set until another test's TestDatabase.Use
            // resets it.
            Database.ConnectionString = new NpgsqlConnectionStringBuilder(TestDatabase.ConnectionString()) { Database = "brasara_tests_provision" }.ConnectionString;
            new DatabaseProvisioning().ProvisionDatabase(true, false);
            DatabaseProvisioning.TestConnectionString();
            Migrations.Run();
            int applied;
            using (var dc = Database.DataContext())
            {
                applied = dc.SystemMigrations.Count();
            }
            Migrations.Run();

            using (var dc = Database.DataContext())
            {
                Assert.True(applied >= 3);
                // An unchanged count shows that migrations already recorded are not run again.
                Assert.Equal(applied, dc.SystemMigrations.Count());
                Assert.Contains(dc.TrainingCourseCompletionStatuses, s => s.ID == 101);
            }
            using (var connection = new NpgsqlConnection(Database.ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand("SELECT count(*) FROM information_schema.tables WHERE table_schema = 'public' AND table_name = 'DataImportUsers'", connection))
                {
                    // count(*) returns a PostgreSQL bigint, hence the long cast, and the table
                    // name is compared exactly, case included.
                    Assert.Equal(1L, (long)command.ExecuteScalar());
                }
            }
        }
    }
}
