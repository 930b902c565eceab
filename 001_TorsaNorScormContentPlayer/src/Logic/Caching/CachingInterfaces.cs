/*
 * Declares a keyed cache of reference-type values, which can be invalidated per key or cleared,
 * and a computation that produces such a value from a key.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Caching
{
    public interface ICache<TKey, TValue> where TValue : class
    {
        TValue this[TKey key] { get; set; }

        void Invalidate(TKey key);

        void Clear();
    }

    public interface IComputation<TKey, TValue> where TValue : class
    {
        TValue Execute(TKey key);
    }
}
