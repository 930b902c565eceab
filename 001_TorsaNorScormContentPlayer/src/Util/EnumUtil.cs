/*
 * Returns an enum value's underlying number as an int through Convert.ToInt32.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util
{
    class EnumUtil
    {
        public static int OrdinalValue(System.Enum e)
        {
            return (int)Convert.ToInt32(e);
        }
    
    }
}
