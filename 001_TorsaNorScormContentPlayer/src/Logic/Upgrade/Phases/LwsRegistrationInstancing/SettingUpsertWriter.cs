using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp.Upserts;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LwsRegistrationInstancing {
	/// <summary>
	/// Writes the setting upserts that PrepareSettingUpsertsWorker collected, to the
	/// SystemProperties table only, without deferral.
	/// </summary>
	public class SettingUpsertWriter : WritingBatchWorker<IList<UpsertOperation>> {
		public SettingUpsertWriter(UpgradeEnvironment targetEnvironment) : base(targetEnvironment, false) {
		}

		/// <summary>
		/// The payload is already a list of upserts built by the preparer, so it is returned as is.
		/// </summary>
		protected override IList<UpsertOperation> GetUpsertsFromBatch(Batch<IList<UpsertOperation>> batch) {
			return batch.Payload;
		}

		protected override IList<string> GetWritableTables(string sourceTable) {
			IList<string> writableTables = new List<string>();
			writableTables.Add(LwsRegistrationInstancingPhase.TargetSettingTable);
			return writableTables;
		}
	}
}
