/*
 * Declares a callback that receives a ProgressInfo for a batch.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching.Observers
{
    public interface IBatchCommitObserver
    {
        void Notify(ProgressInfo batch);
    }
}
