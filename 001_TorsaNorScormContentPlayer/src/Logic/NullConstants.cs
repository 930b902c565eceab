using System;
using System.Data.SqlTypes;
using NodaTime;

namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// This class exists to centralize our method for determining null values.
	/// Null are Sql Server nvarchar, DateTime and floating point.
    /// Also includes null values for commonly available value types.
	/// </summary>
	public class NullConstants
	{
		/// <summary>
        /// 01/01/1900 is NULL
		/// </summary>
        public static DateTime NullDateTime = new DateTime(1900, 1, 1);

        /// <summary>
        /// Minimum values serve as null markers, so those real values cannot be stored and read
        /// back as themselves.
        /// </summary>
        public const int NullInt = int.MinValue;

        public const long NullLong = long.MinValue;

        public const double NullDouble = Double.MinValue;

        /// <summary>
        /// Zero means an undefined enum, matching the checks in JavaScript.Write.
        /// </summary>
        public const int UndefinedEnum = 0;
        
	}
}
