/*
 * Adapts a ReductionDelegate to IReductionStrategy so it can be plugged into JsonTypeConverter.
 * Reduce forwards both arguments unchanged.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class ReductionDelegateWrapper : IReductionStrategy
    {
        private readonly ReductionDelegate _wrapped;
        public ReductionDelegateWrapper(ReductionDelegate wrapped)
        {
            _wrapped = wrapped;
        }
        public object Reduce(object input, JsonConverter converter)
        {
            return _wrapped(input, converter);
        }
    }
}
