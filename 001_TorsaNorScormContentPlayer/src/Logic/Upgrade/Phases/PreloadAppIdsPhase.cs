/*
 * Non-deferred batched phase that, in multi-tenant upgrades, reads the two xAPI app-id tables and
 * registers their ids with the tenancy helper, without tracking progress. Its single worker looks
 * at the first row of each batch to tell which table layout the batch holds, then passes every row
 * to the matching handler. App-id rows register a surrogate key, and rows in the older sandbox
 * layout register a skipped app id. Rows in the newer sandbox layout register a skipped surrogate
 * key only when sandboxes are set to be skipped.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class PreloadAppIdsPhase : BatchedUpgradePhase<NullBatchPayload> {
        public override string Name {
            get { return "Load AppIDs as Tenant IDs"; }
        }

        protected override bool Deferred {
            get { return false; }
        }

        protected override NullBatchPayload CreatePayload(string table) {
            return new NullBatchPayload();
        }

        protected override bool TrackProgress {
            get {
                return false;
            }
        }

        protected override string GenerateProgressId(string tableName) {
            return "tincanappids-" + tableName;
        }

        public override string[] TablesToBatch() {
            // For a single-tenant upgrade the empty array means no tables are batched, so the
            // worker has nothing to process.
            bool preload = UpgradeFacilities.Instance.IsMultiTenantUpgrade;
            return preload
                ? new string[] {
                                   "TinCanSandboxAppIds",
                                   "TinCanAppId",
                               }
                : new string[0];
        }

        protected override IList<AbstractBatchWorker<NullBatchPayload>> CreateProcessingSteps() {
            IList<AbstractBatchWorker<NullBatchPayload>> steps = new List<AbstractBatchWorker<NullBatchPayload>>();
            steps.Add(new PreloadAppIdWorker());
            return steps;
        }

        private class PreloadAppIdWorker : AbstractBatchWorker<NullBatchPayload> {
            public override WorkerType Type {
                get { return WorkerType.WritesToTarget; }
            }

            public override void ProcessBatch(Batch<NullBatchPayload> batch) {
                // An empty batch has no first row to inspect, so the method returns before reading
                // index 0.
                if (batch.SourceRows.Count == 0) {
                    return;
                }
                DbRow firstRow = batch.SourceRows[0];
                IDictionary<string, object> cols = firstRow.ToIDictionary();

                // The layout is decided once from the first row, assuming all rows in a batch come
                // from one table. sdh_item_name marks the 2013 sandbox layout, sandbox_app_id
                // without it marks the 2014 sandbox layout, and anything else is treated as the
                // app-id table.
                if (cols.ContainsKey("sdh_item_name")) {
                    foreach (DbRow row in batch.SourceRows) {
                        Process2013SandboxTable(row);
                    }
                } else if (cols.ContainsKey("sandbox_app_id")) {
                    foreach (DbRow row in batch.SourceRows) {
                        Process2014SandboxTable(row);
                    }
                } else {
                    foreach (DbRow row in batch.SourceRows) {
                        Process2014AppIdTable(row);
                    }
                }
            }

            private void Process2014AppIdTable(DbRow row) {
                string appId = row.GetString("app_id");
                string id = row.GetString("id");
                // The surrogate id is passed first and the app id second.
                UpgradeFacilities.Instance.TenancyHelper.RegisterAppIdSurrogateKey(id, appId);
            }

            private void Process2013SandboxTable(DbRow row) {
                string appId = row.GetString("sandbox_app_id");
                UpgradeFacilities.Instance.TenancyHelper.RegisterSkippedAppId(appId);
            }

            private void Process2014SandboxTable(DbRow row) {
                string appId = row.GetString("sandbox_app_id");
                // When SkipXapiSandboxes is off, 2014 sandbox rows are read but nothing is
                // registered. The setting is fetched again for each row.
                if (ConfigurationManager.GetUpgradeSettings().SkipXapiSandboxes) {
                    UpgradeFacilities.Instance.TenancyHelper.RegisterSkippedAppIdSurrogateKey(appId);
                }
            }
        }
    }
}
