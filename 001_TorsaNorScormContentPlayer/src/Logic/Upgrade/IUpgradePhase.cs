/*
 * Declares one unit of an upgrade: a named step that runs through Execute.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade
{
    public interface IUpgradePhase
    {
        string Name { get; }

        void Execute();
    }
}
