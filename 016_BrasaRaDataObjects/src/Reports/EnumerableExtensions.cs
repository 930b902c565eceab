/*
 * Adds a lazy DistinctBy that yields an element only when its key has not been seen yet. It keeps
 * the first element of each key in source order and drops later duplicates.
 */
using System;
using System.Collections.Generic;

namespace BrasaRa.DataObjects.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>The first element of each key, in order.</summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
        {
            var seen = new HashSet<TKey>();
            foreach (T item in source)
            {
                // HashSet.Add returns false for a key already present; keys compare by their
                // default equality.
                if (seen.Add(key(item)))
                {
                    yield return item;
                }
            }
        }
    }
}
