/*
 * Contracts used with JsonConverter. Unpacking and reduction each exist as a delegate and as a
 * strategy interface with the same signature, IJsonTypeConverter bundles both for one target
 * class, and subclass lookup maps a declared type name to a Type.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public delegate object UnpackingDelegate(object input, JsonConverter converter);

    public delegate object ReductionDelegate(object input, JsonConverter converter);

    public interface IJsonTypeConverter
    {
        System.Type GetTargetClass();

        object Unpack(object value, JsonConverter converter);

        object Reduce(object value, JsonConverter converter);
    }

    public interface ISubclassLookupStrategy
    {
        System.Type ResolveSubclass(string declaredType);
    }

    public interface IUnpackingStrategy
    {
        object Unpack(object input, JsonConverter converter);
    }

    public interface IReductionStrategy
    {
        object Reduce(object input, JsonConverter converter);
    }
}
