/*
 * Holds shared Type objects for the primitive value types, so callers can compare or pass a boxed
 * value's type without repeating typeof.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util
{
	/// <summary>
	/// Useful constants for passing boxed messages.
	/// </summary>
	public class BoxedTypes
	{
		public static readonly Type Byte = typeof(byte);
		public static readonly Type Short = typeof(short);
		public static readonly Type Integer = typeof(int);
		public static readonly Type Long = typeof(long);
		public static readonly Type Float = typeof(float);
		public static readonly Type Double = typeof(double);
		public static readonly Type Decimal = typeof(decimal);
		public static readonly Type Boolean = typeof(bool);
		public static readonly Type Character = typeof(char);
	}
}
