/*
 * Phase that calls InvalidateActualSchema on the target environment when constructed with true, or
 * on the source otherwise; its name reports which one.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases {
    public class InvalidateDiscoveredSchemaPhase : IUpgradePhase {
        private readonly bool _target;

        public InvalidateDiscoveredSchemaPhase(bool target) {
            _target = target;
        }

        public string Name {
            get { return "Invalidate Discovered " + (_target ? "Target" : "Source") + " Schema"; }
        }

        public void Execute() {
            UpgradeFacilities.Instance.Current(_target).InvalidateActualSchema();
        }
    }
}
