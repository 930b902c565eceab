using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// A value (an argument, a setting, a stored field) is not valid where it is used.
    /// </summary>
    public class ValueInvalidException : ScormContentPlayerApplicationException
    {
        public ValueInvalidException(string message) : base(message) { }

        public ValueInvalidException(string message, Exception innerException) : base(message, innerException) { }
    }
}
