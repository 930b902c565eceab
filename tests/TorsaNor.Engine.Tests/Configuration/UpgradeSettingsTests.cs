/*
 * Reads an upgrade configuration XML into a key-value store and checks the typed UpgradeSettings
 * built from it. These cover a key alias, a list, the src section and the default timeout. It also
 * checks that EngineUpgradeManager accepts each command-line setting once and refuses a second set
 * or a bad value.
 */
using System;
using System.Xml;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade;
using Xunit;

namespace TorsaNor.Engine.Tests.Configuration
{
    /// <summary>
    /// The installer's settings: an upgrade configuration file read into the typed settings (aliases, defaults,
    /// lists, the src section), and the checks on settings given on the command line.
    /// </summary>
    public class UpgradeSettingsTests
    {
        [Fact]
        public void UpgradeConfigurationFileFeedsTheTypedSettings()
        {
            var document = new XmlDocument();
            // Uses the element forms the reader takes: add with a value attribute, entry with text
            // content, and a nested src section whose keys become source settings.
            document.LoadXml(
                "<configuration>" +
                "  <add key=\"DataPersistenceEngine\" value=\"postgresql\" />" +
                "  <entry key=\"CommandTimeout\">90</entry>" +
                "  <add key=\"SkippedPhases\" value=\"RowCopyPhase,SchemaAuditPhase\" />" +
                "  <src><add key=\"SystemDatabaseConnectionString\" value=\"Host=127.0.0.1;Database=old\" /></src>" +
                "</configuration>");
            var store = new SimpleKeyValueStore("Base");

            ConfigurationFile.ReadUpgradeConfigurationFileIntoStore(store, document.DocumentElement);
            var settings = new UpgradeSettings(store);

            Assert.Equal("postgresql", settings.DataPersistenceEngine);
            // The CommandTimeout key feeds DatabaseTimeoutSeconds.
            Assert.Equal(90, settings.DatabaseTimeoutSeconds);
            // A comma-separated value is split into a list in its given order.
            Assert.Equal(new[] { "RowCopyPhase", "SchemaAuditPhase" }, settings.SkippedPhases);
            Assert.Equal("Host=127.0.0.1;Database=old", settings.SourceSystemDatabaseConnectionString);
            // An empty store gives a timeout of 60 seconds.
            Assert.Equal(60, new UpgradeSettings(new SimpleKeyValueStore("Base")).DatabaseTimeoutSeconds);
        }

        [Fact]
        public void CommandLineSettingsAreValidatedAndNeverReplaced()
        {
            using (var manager = new EngineUpgradeManager(new SimpleKeyValueStore("Base")))
            {
                manager.SafeConfigurationSet("DatabaseTimeoutSeconds", "120");

                Assert.Equal(120, manager.Settings.DatabaseTimeoutSeconds);
                // A setting given once cannot be set again, even to another valid value.
                Assert.Throws<InvalidOperationException>(() => manager.SafeConfigurationSet("DatabaseTimeoutSeconds", "60"));
                // "sometimes" is not a valid value for a boolean setting. The refused value is not
                // recorded as provided.
                Assert.ThrowsAny<Exception>(() => manager.SafeConfigurationSet("UpgradeSystemTables", "sometimes"));
                Assert.False(manager.Settings.IsSettingProvided("UpgradeSystemTables"));
            }
        }
    }
}
