/*
 * An ArgumentException created only from a message and an optional inner exception, so its
 * ParamName stays null.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
    public class InvalidArgumentException : ArgumentException
    {
        public InvalidArgumentException(String message) : base(message) { }

        public InvalidArgumentException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
