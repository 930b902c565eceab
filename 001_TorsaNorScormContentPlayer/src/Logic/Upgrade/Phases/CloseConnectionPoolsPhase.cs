/*
 * Upgrade phase whose Execute body is empty; running it performs no work and contributes only its
 * Name.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases
{
    public class CloseConnectionPoolsPhase
        : IUpgradePhase
    {
        public string Name
        {
            get { return "Close Java Connection Pools"; }
        }

        public void Execute()
        {
        }
    }
}
