/*
 * Wraps an int in a reference type so that a missing value can be null while present values still
 * compare by value. Equal instances share a hash code, which is the int itself.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class NullableInteger
    {
        public int Value;

        public NullableInteger(int Value)
        {
            this.Value = Value;
        }

        public override bool Equals(object obj)
        {
            NullableInteger other = obj as NullableInteger;
            if (other == null) return false;
            return other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value;
        }

        public override string ToString()
        {
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
