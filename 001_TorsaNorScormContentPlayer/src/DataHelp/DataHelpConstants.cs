using System;
using System.Resources;
using System.Web;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.DataHelp
{
    /// <summary>
    /// This constants class is used to specify some constants that are used widely in the code for special meaning.
    /// Both int and string constants are defined here.
    /// </summary>
    public class DataHelpConstants
    {
        //value used to indicate null in the int database attribute. This value is the min_int value in C#.
        public const int NullInt = int.MinValue;

        /// <summary>
        /// Marks a missing long value. long.MinValue cannot be stored as a real value.
        /// </summary>
        public const long NullLong = long.MinValue;

        /// <summary>
        /// Marks a missing double value. double.MinValue cannot be stored as a real value.
        /// </summary>
        public const double NullDouble = double.MinValue;

        /// <summary>
        /// This is a static field rather than a const, so it can be reassigned at runtime.
        /// </summary>
        public static DateTime NullDateTime = Logic.NullConstants.NullDateTime;

        /// <summary>
        /// An enum value of zero is treated as undefined.
        /// </summary>
        public const int UndefinedEnum = 0;

        /// <summary>
        /// The format in which date+time values are passed to web service methods.
        /// </summary>
        public const String ISO8601_DATE_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffZ";
    }
}
