/*
 * Keeps in-memory progress records for table upgrades, keyed by progress id, and persists them
 * through an UpgradeProgressRepository. Initialize loads or creates the record for an id and binds
 * it to a table. The indexer, Save and SaveAll then read or write the loaded records, and
 * ClearProgress drops a record from memory and from the repository. Initialize and the indexer
 * lowercase ids, and both collections compare ids ignoring case.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.Schema;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade {
    public class UpgradeProgress {
        private readonly IDictionary<string, TableUpgradeInfo> _loaded =
                new Dictionary<string, TableUpgradeInfo>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Ids in this set are loaded but never written to the repository by Save. Nothing removes
        /// an id from the set once it is added.
        /// </summary>
        private readonly ICollection<string> _doNotTrack = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public UpgradeProgress(UpgradeProgressRepository repo) {
            if (repo == null) {
                throw new ArgumentNullException("repo");
            }
            this.Repository = repo;
        }

        public UpgradeProgressRepository Repository { get; private set; }

        public TableUpgradeInfo this[string progressId] {
            get {
                if (String.IsNullOrEmpty(progressId)) {
                    throw new ArgumentNullException("progressId");
                }
                return this._loaded[progressId.ToLowerInvariant()];
            }
        }

        public void Initialize(string progressId, bool includeUpdateDt, TableInfo table, bool shouldSave) {
            if (String.IsNullOrEmpty(progressId)) {
                throw new ArgumentNullException("progressId");
            }

            if (table == null) {
                throw new ArgumentNullException("table");
            }

            progressId = progressId.ToLowerInvariant();

            // Any record already loaded for the id is discarded, so the repository copy, when
            // there is one, is loaded again.
            if (_loaded.ContainsKey(progressId)) {
                _loaded.Remove(progressId);
            }

            TableUpgradeInfo progress = this.Repository.Load(progressId);
            // A stored record for a different table, compared ignoring case, raises an error
            // instead of being replaced.
            if (progress == null) {
                progress = new TableUpgradeInfo(progressId, table.Name);
            } else if (progress.TableName.ToLowerInvariant() != table.Name.ToLowerInvariant()) {
                throw new InvalidOperationException("Found progress for ID " + progressId + ", but for a table "
                        + progress.TableName + " instead of " + table.Name);
            }

            //otherwise, if there's no progress in the database, we start from scratch.
            //this can happen if an upgrade is terminated while preparing to convert a
            //particular table, which is a common occurrence.

            progress.OrderByTimestamp = includeUpdateDt;
            progress.__TableInfo = table;
            _loaded[progressId] = progress;
            if (!shouldSave) {
                _doNotTrack.Add(progressId);
            }
        }

        /// <summary>
        /// The repository entry is cleared even when the id was never loaded.
        /// </summary>
        public void ClearProgress(string progressId) {
            if (_loaded.ContainsKey(progressId)) {
                _loaded.Remove(progressId);
            }
            this.Repository.Clear(progressId);
        }

        public void SaveAll() {
            foreach (TableUpgradeInfo progress in _loaded.Values) {
                this.Save(progress.ProgressId);
            }
        }

        /// <summary>
        /// Throws for an id that was never initialized or has been cleared. Untracked ids return
        /// without a repository write.
        /// </summary>
        public void Save(string progressId) {
            if (!ContainsKey(progressId)) {
                throw new InvalidOperationException("Cannot save nonexistent key: "
                    + progressId);
            }

            if (!_doNotTrack.Contains(progressId)) {
                this.Repository.Save(this[progressId]);
            }
        }

        public IEnumerable<string> Keys { get { return _loaded.Keys; } }

        public bool ContainsKey(string key) { return _loaded.ContainsKey(key); }
    }
}
