/*
 * Fixes the letter case of file names in the xAPI file store and moves each file under a
 * per-tenant key prefix. Execute returns early when SkipXapiFileStoreMigrations is set or no xAPI
 * files path is configured. Otherwise it calls FixFileStore once for each configured path.
 * FixFileStore wraps "<path>/tincan" in a lower-casing store and repairs case first, so keys are
 * read in one consistent form. It then maps each old key to a tenant with ObjectKeyRewriter and
 * moves or copies the file to its tenant-prefixed key.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class RepairFileStorePhase : IUpgradePhase
    {
        
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(RepairFileStorePhase));

        #region implementation of IUpgradePhase

        public string Name
        {
            get { return "Repair xAPI File Store"; }
        }

        public void Execute()
        {
            if (ConfigurationManager.GetUpgradeSettings().SkipXapiFileStoreMigrations)
            {
                Logger.InfoFormat("Skipping xAPI File Store Repair ({0} = true)", "SkipxAPIFileStoreMigrations");
                return;
            }

            if (!ConfigurationManager.GetSystemSettingsAtBaseLevel().IsXapiFilesPathProvided)
            {
                Logger.InfoFormat("Skipping xAPI File Store Repair ({0} not provided)", "xAPIFilesPath");
                return;
            }

            var pathsToProcess = ConfigurationSettings.GetAllTinCanFilesPaths();
            foreach (var filePath in pathsToProcess)
            {
                Logger.InfoFormat("Repairing file store at {0}", filePath);
                FixFileStore(filePath);
            }
        }

        private void FixFileStore(string filePath)
        {
            // find all the files with variations in case
            var storeRoot = System.IO.Path.Combine(filePath, "tincan");
            // The cast needs CreateAlternateFileStore to return a ToLowerFileStoreWrapper; any
            // other type throws InvalidCastException.
            var ciStore = (ToLowerFileStoreWrapper) UpgradeFacilities.Instance.StreamingFileStore.CreateAlternateFileStore(storeRoot);
            ciStore.RepairCase();

            // move the files in to tenant-subdirectory-based key structure
            var rewriter = new ObjectKeyRewriter(UpgradeFacilities.Instance.TenancyHelper);
            foreach (var keyPath in ciStore.AsEnumerable())
            {
                var key = keyPath;
                // Only one leading separator is stripped. For example, "/abc/x" becomes "abc/x",
                // and oldKey becomes "tincan/abc/x".
                if (keyPath.StartsWith(ciStore.DirectorySeparator))
                {
                    key = keyPath.Substring(1);
                }
                var oldKey = "tincan/" + key;
                var rewrittenKey = rewriter.ConvertToModernKey(oldKey);
                // This return leaves only the current path. Execute still goes on to the next
                // configured path.
                if (rewrittenKey == null)
                {
                    // currently no tenants; this shouldn't be possible outside the test environment
                    return;
                }
                var config = ExternalConfiguration.Create(rewrittenKey.TenantId);
                // The prefix comes from the tenant's external configuration id. If that id is 3
                // and the rewritten key is "a/b", newKey is "tenant3/a/b".
                var newKey = "tenant" + config.EngineTenant.Id + "/" + rewrittenKey.Key;
                // Move leaves nothing under the old "tincan/" key. Copy keeps the original next to
                // the new one.
                if (ConfigurationManager.GetUpgradeSettings().CleanUpFileStore)
                {
                    UpgradeFacilities.Instance.StreamingFileStore.Move(oldKey, newKey);
                }
                else
                {
                    UpgradeFacilities.Instance.StreamingFileStore.Copy(oldKey, newKey);
                }
            }

        }
        #endregion

        
    }
}
