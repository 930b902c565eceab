/*
 * Upgrade phase that stops the upgrade when xAPIFilesPath is not configured even though xAPI
 * documents or statements exist. It does not stop when the xAPI tables are being dropped, when
 * file-store migrations are skipped, or when tenant tables are not being upgraded.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class ValidateFileStoreSettingsPhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Validate xAPI File Store settings"; }
        }

        public void Execute()
        {
            IUpgradeSettings upgradeSettings = ConfigurationManager.GetUpgradeSettings();
            ISystemSettings settings = ConfigurationManager.GetSystemSettingsAtBaseLevel();

            // Do not actually stop on missing properties, if not upgrading tenant tables
            bool shouldNotStop = upgradeSettings.DropXapiTables || upgradeSettings.SkipXapiFileStoreMigrations
                || !SingleSchemaUpgradeHelper.ShouldUpgradeTenantSchema;

            // Checking the settings first means HasXApiDocumentsOrStatements runs only when the
            // path is missing and no bypass condition holds.
            if (!settings.IsXapiFilesPathProvided && !shouldNotStop)
            {
                // if we're using a file store, make sure the settings have been specified
                if (XApiFileStoreHelper.HasXApiDocumentsOrStatements())
                {
                    UpgradeFacilities.Instance.StopForError("No configuration value found for {0} even though there " +
                                                            "are xAPI statements and/or documents", "xAPIFilesPath");
                }
            }
        }
    }
}
