using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Util.Collections
{
    /// <summary>
    /// A set of unique values, in the style of a Java Set.
    /// </summary>
    public class Set<T> : HashSet<T>
    {
        public Set()
        {
        }

        public Set(IEnumerable<T> items) : base(items)
        {
        }

        public Set(IEqualityComparer<T> comparer) : base(comparer)
        {
        }

        public bool IsEmpty
        {
            get { return Count == 0; }
        }

        public void AddAll(IEnumerable<T> items)
        {
            UnionWith(items);
        }

        public void AddRange(IEnumerable<T> items)
        {
            UnionWith(items);
        }

        /// <summary>
        /// Copies the values into a new array whose element type is elementType.
        /// </summary>
        public Array ToArray(Type elementType)
        {
            Array result = Array.CreateInstance(elementType, Count);
            int i = 0;
            foreach (T item in this)
            {
                result.SetValue(item, i++);
            }
            return result;
        }

        public T[] ToArray()
        {
            T[] result = new T[Count];
            CopyTo(result);
            return result;
        }
    }
}
