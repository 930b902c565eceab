/*
 * Subclass of InvalidOperationException that carries only a message and has a protected
 * serialization constructor, so handlers for the base type also catch it.
 */
using System;
using System.Runtime.Serialization;

namespace TorsaNor.ScormContentPlayer.Logic.Exceptions
{
    public class DataCorruptException : InvalidOperationException
    {
        public DataCorruptException(string message)
            : base(message)
        {
        }

        protected DataCorruptException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
