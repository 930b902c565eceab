/*
 * Serializable subclass of InvalidOperationException with message, message-plus-inner-exception
 * and deserialization constructors, so handlers for InvalidOperationException also catch it.
 */
using System;
using System.Runtime.Serialization;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public class ScormContentPlayerPostbackAfterExitException : InvalidOperationException
    {
        public ScormContentPlayerPostbackAfterExitException(string message) : base(message)
        {
        }

        public ScormContentPlayerPostbackAfterExitException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Used by runtime serialization to rebuild an instance from SerializationInfo; protected
        /// so only serialization and subclasses call it.
        /// </summary>
        protected ScormContentPlayerPostbackAfterExitException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
