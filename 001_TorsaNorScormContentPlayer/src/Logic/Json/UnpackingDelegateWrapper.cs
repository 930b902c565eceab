/*
 * Adapts an UnpackingDelegate to IUnpackingStrategy so it can be plugged into JsonTypeConverter.
 * Unpack forwards both arguments unchanged.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class UnpackingDelegateWrapper : IUnpackingStrategy
    {
        private readonly UnpackingDelegate _wrapped;

        public UnpackingDelegateWrapper(UnpackingDelegate wrapped)
        {
            _wrapped = wrapped;
        }

        public object Unpack(object input, JsonConverter converter)
        {
            return _wrapped(input, converter);
        }
    }
}
