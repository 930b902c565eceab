/*
 * An application exception that carries either a plain message or one combined with an inner
 * exception's message.
 */
using System;
using System.Runtime.Serialization;

namespace TorsaNor.ScormContentPlayer.DataHelp {
    [Serializable]
    public class DataHelpException : ApplicationException {
        public DataHelpException(string message)
            : base(message) {
        }

        /// <summary>
        /// The final message is the inner exception's message, then " Details: ", then this
        /// message, so inner must not be null.
        /// </summary>
        public DataHelpException(string message, Exception inner)
            : base(inner.Message + " Details: " + message, inner) {
        }

        protected DataHelpException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
        }
    }
}
