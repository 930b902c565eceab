/*
 * Declares a single Validate call for objects that check their own state.
 */
namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{
    public interface IValidatable
    {
        void Validate();
    }
}
