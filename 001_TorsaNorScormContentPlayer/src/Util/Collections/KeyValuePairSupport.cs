/*
 * A mutable key and value pair whose equality and hash code come from both parts, for use in
 * hashed collections.
 */
using System;
using System.Collections.Generic;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// A key and a value that compare by value, so a pair can be used as a dictionary key.
    /// </summary>
    public class KeyValuePairSupport<TKey, TValue>
    {
        public KeyValuePairSupport(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as KeyValuePairSupport<TKey, TValue>;
            // Anything not of this exact generic type, including null, is unequal.
            if (other == null)
            {
                return false;
            }
            return EqualityComparer<TKey>.Default.Equals(Key, other.Key)
                && EqualityComparer<TValue>.Default.Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            // Null parts hash as 0, and the two hashes combine as key * 31 + value, so hashes 2
            // and 5 give 67. Changing Key or Value while the pair is in a hashed collection
            // changes this result, and the pair is then no longer found.
            int keyHash = Key == null ? 0 : EqualityComparer<TKey>.Default.GetHashCode(Key);
            int valueHash = Value == null ? 0 : EqualityComparer<TValue>.Default.GetHashCode(Value);
            return keyHash * 31 + valueHash;
        }

        public override string ToString()
        {
            return "[" + Key + ", " + Value + "]";
        }
    }
}
