/*
 * Exception carrying a message and an optional inner cause, derived from ApplicationException and
 * marked serializable so it can cross serialization boundaries.
 */
using System;
using System.Runtime.Serialization;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable()]
    public class ManifestFormatException : System.ApplicationException
    {

        public ManifestFormatException(string message) : base(message) { }

        public ManifestFormatException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Deserialization calls this constructor to rebuild the exception from stored data; the
        /// base class restores the message and inner exception.
        /// </summary>
        protected ManifestFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
