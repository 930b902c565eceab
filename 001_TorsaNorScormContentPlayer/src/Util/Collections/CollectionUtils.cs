/*
 * Static helpers that copy sequences into arrays or lists and sort or reverse them in place.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Util.Collections
{
    /// <summary>
    /// Small helpers for moving between collections and arrays.
    /// </summary>
    public static class CollectionUtils
    {
        /// <summary>
        /// Casting to the non-generic IEnumerable routes this overload to the one below.
        /// </summary>
        public static T[] ToArray<T>(IEnumerable<T> items, Type elementType)
        {
            return ToArray<T>((IEnumerable)items, elementType);
        }

        public static T[] ToArray<T>(IEnumerable items, Type elementType)
        {
            // A null sequence gives null rather than an empty array. Each item is cast to T, so an
            // item of another type throws InvalidCastException.
            if (items == null)
            {
                return null;
            }
            var result = new List<T>();
            foreach (object item in items)
            {
                result.Add((T)item);
            }
            return result.ToArray();
        }

        public static ICollection<T> AsCollection<T>(IEnumerable<T> items)
        {
            // Copies into a new list, so later changes to the source don't show in the result.
            return items == null ? null : new List<T>(items);
        }

        public static void Sort<T>(List<T> items)
        {
            items.Sort();
        }

        public static void Reverse<T>(List<T> items)
        {
            items.Reverse();
        }

        public static void Sort<T>(T[] items)
        {
            Array.Sort(items);
        }

        public static void Reverse<T>(T[] items)
        {
            Array.Reverse(items);
        }

        /// <summary>
        /// Only the outer array is allocated; every inner byte array starts as null.
        /// </summary>
        public static byte[][] CreateBytesArray(int length)
        {
            return new byte[length][];
        }
    }
}
