/*
 * Feeds argument arrays to ConsoleAppArguments.Parse and checks the upgrade type, the
 * configuration file and the SettingOverrides dictionary it returns, whose values here are all
 * strings. Positional arguments fill settings in order, switches beginning with a dash adjust
 * them, and malformed lines raise ArgumentException.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace TorsaNor.Engine.Tests.Upgrade
{
    /// <summary>
    /// How the installer's command line turns into an upgrade type and setting overrides.
    /// </summary>
    public class ConsoleAppArgumentsTests
    {
        [Fact]
        public void EngineAndConnectionStringMakeAnInstall()
        {
            // Three positional values map, in order, to the persistence engine, the system
            // connection string and the schema; no configuration file is set.
            var parsed = ConsoleAppArguments.Parse(new[] { "postgresql", "Host=127.0.0.1;Database=e", "engine" });

            Assert.Equal(UpgradeFactory.UpgradeType.Install, parsed.UpgradeType);
            Assert.Equal("postgresql", parsed.SettingOverrides["DataPersistenceEngine"]);
            Assert.Equal("Host=127.0.0.1;Database=e", parsed.SettingOverrides["SystemDatabaseConnectionString"]);
            Assert.Equal("engine", parsed.SettingOverrides["DatabaseSchema"]);
            Assert.Null(parsed.ConfigurationFile);
        }

        [Fact]
        public void SystemAndTenantSwitchesChooseTheTables()
        {
            // -system turns the system tables on and the tenant tables off.
            var system = ConsoleAppArguments.Parse(new[] { "postgresql", "conn", "-system" });
            Assert.Equal("true", system.SettingOverrides["UpgradeSystemTables"]);
            Assert.Equal("false", system.SettingOverrides["UpgradeTenantTables"]);

            // With four values, the third becomes the tenant connection string and the fourth the
            // target tenant.
            var tenant = ConsoleAppArguments.Parse(new[] { "postgresql", "sys", "ten", "acme", "-tenant" });
            Assert.Equal("ten", tenant.SettingOverrides["TenantDatabaseConnectionString"]);
            Assert.Equal("acme", tenant.SettingOverrides["TargetTenant"]);
            Assert.Equal("true", tenant.SettingOverrides["UpgradeTenantTables"]);
        }

        [Fact]
        public void NoApiExcludesTheApiTablesOnlyForAnInstall()
        {
            var install = ConsoleAppArguments.Parse(new[] { "postgresql", "conn", "-noapi" });
            Assert.Equal("false", install.SettingOverrides["IncludeApiIntegration"]);

            // A configuration file on its own makes an upgrade rather than an install, so -noapi
            // is refused there.
            Assert.Throws<ArgumentException>(() => ConsoleAppArguments.Parse(new[] { "upgrade.config", "-noapi" }));
        }

        [Fact]
        public void AConfigurationFileAloneMakesAFullUpgradeAndSettingsMayReplaceIt()
        {
            var file = ConsoleAppArguments.Parse(new[] { "upgrade.config" });
            Assert.Equal(UpgradeFactory.UpgradeType.FullUpgrade, file.UpgradeType);
            Assert.Equal("upgrade.config", file.ConfigurationFile);

            // With no positional values, -setting takes a name and a value, and the result is
            // still a full upgrade.
            var settingsOnly = ConsoleAppArguments.Parse(new[] { "-setting", "DataPersistenceEngine", "postgresql" });
            Assert.Equal(UpgradeFactory.UpgradeType.FullUpgrade, settingsOnly.UpgradeType);
            Assert.Equal("postgresql", settingsOnly.SettingOverrides["DataPersistenceEngine"]);
        }

        [Fact]
        public void BadArgumentsAreRejected()
        {
            // Empty input, an unknown switch and six positional values before -tenant are each
            // refused.
            Assert.Throws<ArgumentException>(() => ConsoleAppArguments.Parse(new string[0]));
            Assert.Throws<ArgumentException>(() => ConsoleAppArguments.Parse(new[] { "postgresql", "conn", "-bogus" }));
            Assert.Throws<ArgumentException>(() => ConsoleAppArguments.Parse(new[] { "a", "b", "c", "d", "e", "f", "-tenant" }));
        }
    }
}
