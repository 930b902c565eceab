/*
 * Declares a batch observer that also takes other observers through register and deregister calls.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers
{
    public interface ICompositeBatchObserver : IBatchCommitObserver
    {

        void RegisterObserver(IBatchCommitObserver observer);

        void DeregisterObserver(IBatchCommitObserver observer);
    }
}
