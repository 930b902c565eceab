using System;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.implementation
{
	/// <summary>
	/// Converts between nullable values and the MinValue sentinels the Engine uses to mean "no
	/// value".
	/// </summary>
	public static class NullableHelper
	{
		/// <summary>
		/// This is a wrapper for the Nancy API to get around the issue of not being able to handle "bad" parameters.
		/// In order to get called at all, it has to be declared as non-nullable.
		/// This design assumes each internal API has a method that enforces the required behavior.
		/// These API methods should use this wrapper.
		/// </summary>
		/// <param name="nullableValue">value - possibly supplied by client</param>
		/// <param name="parameterName">this will be used in the exception message</param>
		/// <param name="reason">
		/// If you have defined a default for the actual method parameter, use NonNullReason::HasDefault.
		/// If you *want* an exception, use: NonNullReason::IsRequired.
		/// This will create a consistent error message to the API caller. 
		/// </param>
		public static T GetValue<T>(this Nullable<T> nullableValue, string parameterName, NonNullReason reason)
			where T : struct
		{
			// Only a missing value throws; the reason argument just picks the error message.
			if (!nullableValue.HasValue)
			{
				switch (reason)
				{
					case NonNullReason.HasDefault:
						throw new ArgumentException(parameterName
						                            + " is defined with a default value, so it should not be null.",
							parameterName);
					case NonNullReason.IsRequired:
						throw new ArgumentException(parameterName + " is required, so it should not be null.", parameterName);
					default:
						// An unknown reason still throws, so a null value is never passed through
						// as the type's default.
						throw new ArgumentException("reason");
				}
			}
			return nullableValue.Value;
		}

		/// <summary>
		/// This is a special method to help process the int? datatype output from various API methods.
		/// The Engine C# Server API uses a special value of Int.MinValue to indicate no value was supplied.
		/// This method will translate the Nullable value to Int.MinValue as necessary.
		/// </summary>
		public static int GetEngineInt(this Nullable<int> src)
		{
			// For example, null becomes -2147483648 and FromEngineInt turns that back into null,
			// so a real MinValue cannot make the round trip.
			if (!src.HasValue)
			{
				return Int32.MinValue;
			}
			return src.Value;
		}

		public static Int64 GetEngineLong(this Nullable<Int64> src)
		{
			if (!src.HasValue)
			{
				return Int64.MinValue;
			}
			return src.Value;
		}

		public static double GetEngineDouble(this Nullable<double> src)
		{
			if (!src.HasValue)
			{
				return Double.MinValue;
			}
			return src.Value;
		}

		public static Nullable<int> FromEngineInt(this int src)
		{
			if (src == int.MinValue)
			{
				return null;
			}
			return src;
		}

		public static Nullable<double> FromEngineDouble(this double src)
		{
			// The comparison is exact; a computed value close to Double.MinValue but not equal to
			// it stays a number.
			if (src == Double.MinValue)
			{
				return null;
			}
			return src;
		}

		public static Nullable<Int64> FromEngineLong(this long src)
		{
			if (src == Int64.MinValue)
			{
				return null;
			}
			return src;
		}
	}
}
