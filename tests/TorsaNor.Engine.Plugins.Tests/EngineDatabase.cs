using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace TorsaNor.Engine.Plugins.Tests
{
    /// <summary>
    /// The one engine database of this test assembly, on the MariaDB/MySQL server BRASARA_TEST_MYSQL names, installed
    /// once per run by the engine's installer with the engine name "mysql" (so through part 004). The engine keeps its
    /// settings store and integration for the whole process, so every test that touches the engine calls Use() first.
    /// The database is named after the build tag (the folder the test assembly runs from).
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
                    string server = Environment.GetEnvironmentVariable("BRASARA_TEST_MYSQL");
                    Assert.False(string.IsNullOrEmpty(server), "Set BRASARA_TEST_MYSQL");
                    string tag = Path.GetFileName(Path.GetDirectoryName(typeof(EngineDatabase).Assembly.Location));
                    string databaseName = "engine_plugins_" + Regex.Replace(tag.ToLowerInvariant(), "[^a-z0-9_]", "_");
                    using (var connection = new MySqlConnection(server))
                    {
                        connection.Open();
                        using (var drop = new MySqlCommand("DROP DATABASE IF EXISTS " + databaseName, connection))
                        {
                            drop.ExecuteNonQuery();
                        }
                        using (var create = new MySqlCommand("CREATE DATABASE " + databaseName, connection))
                        {
                            create.ExecuteNonQuery();
                        }
                    }
                    string engine = new MySqlConnectionStringBuilder(server) { Database = databaseName }.ConnectionString;

                    var parsed = ConsoleAppArguments.Parse(new List<string> { "mysql", engine });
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
                    Integration.ClearImplementation();
                    integration = Integration.Implementation;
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
                { "DataPersistenceEngine", "mysql" },
                { "SystemDatabaseConnectionString", connectionString },
                { "TenantDatabaseConnectionString", connectionString },
                { "SystemHomepageUrl", "http://127.0.0.1/" },
                { "LtiBaseUrl", "http://127.0.0.1/api/" },
                { "ApiTokenSecret", "h8-plugin-tests-token-secret" },
                { "LtiPlatformIssuer", "https://127.0.0.1/" },
                { "RemoteDeliverPageUrl", "http://127.0.0.1/defaultui/" },
                // Imported LTI links (Lti13LaunchAndScoreTests) and the launch's return page.
                { "WebPathToContentRoot", "http://127.0.0.1/courses" },
                { "RedirectOnExitUrl", "http://127.0.0.1/exit.html" },
                { "LtiConsumerIdentifier", "6f1d2a8e-h8-plugin-tests" },
                // The local YouTube Data API stand-in YouTubeConnectorTests start.
                { "YouTubeApiRoot", "http://127.0.0.1:18471/youtube/v3/" },
            }, "Base");
        }
    }

    /// <summary>The test classes that use the engine database share it (and run one after the other).</summary>
    [CollectionDefinition("Engine database")]
    public class EngineDatabaseCollection
    {
    }
}
