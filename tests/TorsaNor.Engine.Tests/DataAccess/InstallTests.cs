/*
 * Each test creates its own empty PostgreSQL database through the server's "postgres" database and
 * runs the engine's upgrade manager against it in install or full-upgrade mode. It then checks the
 * outcome with single-value queries, and Dispose drops the database. The constructor first binds
 * the engine's per-process system object store to the shared test database, so that pointing the
 * engine at this database leaves that store alone. Each Run builds a fresh settings store, so only
 * the persistence engine, the connection string and an optional definition file reach the
 * installer.
 */
using System;
using System.IO;
using Npgsql;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace TorsaNor.Engine.Tests.DataAccess
{
    /// <summary>
    /// The installer on PostgreSQL: a fresh database gets the engine schema and the zero tenant; the upgrade run
    /// after it finds nothing to change; a second install refuses a database that is not empty.
    /// The server comes from BRASARA_TEST_PG; each test run creates its own database.
    /// </summary>
    public class InstallTests : IDisposable
    {
        private readonly string adminConnectionString;
        /// <summary>
        /// xUnit makes a new instance for each test, so each Fact gets its own database. The name
        /// is the fixed prefix plus the first 12 lowercase hex digits of a GUID in "N" form, so it
        /// can go unquoted into CREATE and DROP DATABASE.
        /// </summary>
        private readonly string databaseName = "h4_install_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        private readonly string engineConnectionString;

        public InstallTests()
        {
            // The engine makes its system object store once per process: make it on the other tests' database, not on this one.
            EngineDatabase.Use();
            TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage.ExpirableObjectStoreFactory.GetSystemObjectStore();
            string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
            Assert.False(string.IsNullOrEmpty(server), "BRASARA_TEST_PG must name a PostgreSQL server");
            // CREATE and DROP DATABASE run from the "postgres" database, since PostgreSQL cannot
            // drop the database a session is connected to.
            adminConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "postgres" }.ConnectionString;
            // With pooling off, each connection to the test database closes when disposed, so no
            // idle session stays open to block the drop in Dispose.
            engineConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = databaseName, Pooling = false }.ConnectionString;
            // Created empty here, which the install in each test requires.
            Execute(adminConnectionString, "CREATE DATABASE " + databaseName);
        }

        public void Dispose()
        {
            // Closes idle pooled connections so none remain on the database about to be dropped.
            NpgsqlConnection.ClearAllPools();
            // The engine's system repositories were made on this database: the other test classes make their own.
            TorsaNor.ScormContentPlayer.Logic.SystemDataAccess.ClearAll();
            Execute(adminConnectionString, "DROP DATABASE IF EXISTS " + databaseName);
        }

        /// <summary>
        /// Opens a new connection for each statement; it runs DDL against the admin database and
        /// the test row insert against the engine database.
        /// </summary>
        private static void Execute(string connectionString, string sql)
        {
            using (var connection = new NpgsqlConnection(connectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns the first column of the first row. COUNT(*) comes back as bigint, which is why
        /// callers convert with ToInt64.
        /// </summary>
        private object Scalar(string sql)
        {
            using (var connection = new NpgsqlConnection(engineConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    return command.ExecuteScalar();
                }
            }
        }

        /// <summary>
        /// Each call gets a new "Base" store and a new manager, which is disposed after the run, so
        /// no setting carries over from an earlier run.
        /// </summary>
        private UpgradeStatus Run(UpgradeFactory.UpgradeType type, string upgradeDefinitionFile = null)
        {
            var store = new SimpleKeyValueStore("Base");
            using (var manager = new EngineUpgradeManager(store))
            {
                manager.SafeConfigurationSet("DataPersistenceEngine", "postgresql");
                manager.SafeConfigurationSet("SystemDatabaseConnectionString", engineConnectionString);
                if (upgradeDefinitionFile != null)
                {
                    manager.SafeConfigurationSet("UpgradeDefinitionFile", upgradeDefinitionFile);
                }
                if (type != UpgradeFactory.UpgradeType.Install)
                {
                    // An upgrade is told which external keys the database uses; the install found that out itself.
                    manager.SafeConfigurationSet("IncludeApiIntegration", "true");
                }
                return manager.RunUpgrade(type);
            }
        }

        [Fact]
        public void InstallCreatesSchemaAndZeroTenantAndUpgradeThenFindsItCurrent()
        {
            UpgradeStatus install = Run(UpgradeFactory.UpgradeType.Install);
            Assert.False(install.HasErrors, string.Join("\n", install.Errors));

            Assert.Equal("default", Convert.ToString(Scalar("SELECT tenant_name FROM enginetenant WHERE engine_tenant_id = 0")));
            // After a fresh install the update log holds exactly one row.
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM scormenginedbupdates")));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM information_schema.tables WHERE table_name = 'scormregistration'")));

            // Column count taken before the upgrade. Matching counts at the end show the upgrade
            // added or removed no column, and a tenant count of one shows it added no tenant.
            long columns = Convert.ToInt64(Scalar("SELECT COUNT(*) FROM information_schema.columns WHERE table_schema = 'public'"));
            UpgradeStatus upgrade = Run(UpgradeFactory.UpgradeType.FullUpgrade);
            Assert.False(upgrade.HasErrors, string.Join("\n", upgrade.Errors));
            Assert.Equal(columns, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM information_schema.columns WHERE table_schema = 'public'")));
            Assert.Equal(1L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM enginetenant")));
        }

        [Fact]
        public void UpgradeErasesATableWhoseRuleAsksForAMissingTable()
        {
            Assert.False(Run(UpgradeFactory.UpgradeType.Install).HasErrors);
            // A tenant 0 property row gives the erase rule something to remove.
            Execute(engineConnectionString, "INSERT INTO tenantproperties (property_level, engine_tenant_id, property_name, property_scope, property_value) VALUES (1, 0, 'erased', 'test', 'x')");
            string definition = Path.Combine(Path.GetTempPath(), databaseName + "_migration.xml");
            // The rule erases TenantProperties when NoSuchTable is missing. That table does not
            // exist, so the condition holds, and the assertion at 114 expects zero rows.
            File.WriteAllText(definition, "<migrations><table name=\"TenantProperties\"><erase tableIsMissing=\"NoSuchTable\" /></table></migrations>");

            UpgradeStatus upgrade = Run(UpgradeFactory.UpgradeType.FullUpgrade, definition);

            Assert.False(upgrade.HasErrors, string.Join("\n", upgrade.Errors));
            Assert.Equal(0L, Convert.ToInt64(Scalar("SELECT COUNT(*) FROM tenantproperties")));
        }

        [Fact]
        public void InstallRefusesADatabaseThatAlreadyHasTheSchema()
        {
            Assert.False(Run(UpgradeFactory.UpgradeType.Install).HasErrors);

            // A second install on the database the first one filled.
            UpgradeStatus second = Run(UpgradeFactory.UpgradeType.Install);

            Assert.True(second.HasErrors);
            Assert.Contains(second.Errors, e => e.Contains("expects a clean database"));
        }
    }
}
