using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Npgsql;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace TorsaNor.Engine.Tests
{
    /// <summary>
    /// The one engine database of this test assembly, on the PostgreSQL server BRASARA_TEST_PG names, installed once
    /// per run by the engine's installer. The engine keeps its settings store, integration and tenant cache for the
    /// whole process, so every test that touches the engine calls Use(), which puts back the same settings and the
    /// same integration object before the test runs. The database is named after the build tag (the folder the test
    /// assembly runs from), so helpers running the tests side by side don't drop each other's database.
    /// </summary>
    internal static class EngineDatabase
    {
        private static readonly object SyncRoot = new object();
        private static string connectionString;
        private static DefaultIntegration integration;

        internal static ExternalConfiguration Use()
        {
            lock (SyncRoot)
            {
                if (connectionString == null)
                {
                    string server = Environment.GetEnvironmentVariable("BRASARA_TEST_PG");
                    Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_PG");
                    string tag = Path.GetFileName(Path.GetDirectoryName(new Uri(typeof(EngineDatabase).Assembly.CodeBase).LocalPath));
                    string databaseName = "engine_tests_" + Regex.Replace(tag.ToLowerInvariant(), "[^a-z0-9_]", "_");
                    using (var connection = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(server) { Database = "postgres" }.ConnectionString))
                    {
                        connection.Open();
                        using (var drop = new NpgsqlCommand("DROP DATABASE IF EXISTS " + databaseName, connection))
                        {
                            drop.ExecuteNonQuery();
                        }
                        using (var create = new NpgsqlCommand("CREATE DATABASE " + databaseName, connection))
                        {
                            create.ExecuteNonQuery();
                        }
                    }
                    string engine = new NpgsqlConnectionStringBuilder(server) { Database = databaseName, Pooling = false }.ConnectionString;

                    var parsed = ConsoleAppArguments.Parse(new List<string> { "postgresql", engine });
                    using (var upgrade = new EngineUpgradeManager(new SimpleKeyValueStore("Base")))
                    {
                        foreach (string name in parsed.SettingOverrides.Keys)
                        {
                            upgrade.SafeConfigurationSet(name, parsed.SettingOverrides[name]);
                        }
                        var status = upgrade.RunUpgrade(parsed.UpgradeType);
                        Assert.False(status.HasErrors, "engine install failed: " + string.Join("; ", status.Errors));
                    }
                    connectionString = engine;
                    SetSettings();
                    // Another test class (InstallTests) may have left the engine's system repositories on its own database.
                    SystemDataAccess.ClearAll();
                    try
                    {
                        // The engine loads its configured integration and its built-in plugins on first use; a
                        // plugin assembly that is not built yet fails that load once, and the engine goes on without it.
                        Integration.ClearImplementation();
                        integration = Integration.Implementation;
                    }
                    catch (Exception)
                    {
                    }
                    if (integration == null)
                    {
                        integration = Integration.Implementation;
                    }
                }
                SetSettings();
                Integration.SetImplementation(integration, true);
                return integration.GetExternalConfigurationObject();
            }
        }

        private static void SetSettings()
        {
            __BaseConfigurationManager.BaseSettingsStore = new SimpleKeyValueStore(new Dictionary<string, string>
            {
                { "DataPersistenceEngine", "postgresql" },
                { "SystemDatabaseConnectionString", connectionString },
                { "TenantDatabaseConnectionString", connectionString },
                { "SystemHomepageUrl", "http://127.0.0.1/" },
                // Where imported content is served (the site's integration supplies it); LTI links are imported without a path of their own.
                { "WebPathToContentRoot", "http://127.0.0.1/courses" },
                // What an LTI 1.1 launch tells the tool about this consumer (the site's Web.config sets them too).
                { "LtiConsumerIdentifier", "brasara-lti-platform" },
                { "LtiBaseUrl", "http://127.0.0.1/api/" },
                // What the site's integration supplies: where a learner goes on exit.
                { "RedirectOnExitUrl", "http://127.0.0.1/Utilities/CloseCurrentBrowserWindow.htm" },
                // ... and which request types it allows: all of them, PENS collect too.
                { "AllowedRequests", string.Join(",", Enum.GetNames(typeof(SecureMethod))) },
                // Where zips are taken in (uploads, PENS downloads) and unpacked to, under this test run's own folder.
                { "FilePathToUploadedZippedPackage", Path.Combine(Path.GetTempPath(), "engine-tests", "Uploads") },
                { "FilePathToContentRoot", Path.Combine(Path.GetTempPath(), "engine-tests", "Courses") },
            }, "Base");
        }
    }

    /// <summary>The test classes that use the engine database share it (and run one after the other).</summary>
    [CollectionDefinition("Engine database")]
    public class EngineDatabaseCollection
    {
    }
}
