/*
 * Saves every tracked upgrade progress record through SaveAll on the shared progress collection.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class SaveAllProgressPhase : IUpgradePhase
    {
        #region implementation of IUpgradePhase

        public string Name
        {
            get { return "Save Upgrade Progress"; }
        }

        public void Execute()
        {
            UpgradeFacilities.Instance.Progress.SaveAll();
        }
        #endregion
    }
}
