/*
 * Reports a required argument that was absent, for example "Missing required argument: action",
 * and keeps the name in ArgumentName. It derives from Exception, not ArgumentException.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
    public class MissingArgumentException : Exception
    {
        private readonly string argumentName;
        public MissingArgumentException(string argumentName)
            : base("Missing required argument: " + argumentName)
        {
            this.argumentName = argumentName;
        }

        public string ArgumentName
        {
            get { return argumentName; }
        }
    }
}
