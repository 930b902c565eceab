/*
 * Declares a background worker with a Start call and a Cleanup call.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Utilities
{
    public interface IBackgroundProcessor
    {
        void Start();
        void Cleanup();
    }
}
