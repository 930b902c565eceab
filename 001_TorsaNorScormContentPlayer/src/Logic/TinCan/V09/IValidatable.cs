/*
 * Declares the version 0.9 counterpart of the single Validate call.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    public interface IValidatable
    {
        void Validate();
    }
}
