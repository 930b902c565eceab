using System;

namespace TorsaNor.ScormContentPlayer.DataHelp {
    /// <summary>
    /// A database error that may succeed when tried again (deadlock, serialization failure, lost connection).
    /// </summary>
    [Serializable]
    public class RetryableException : DataHelpException {
        public RetryableException(string message)
            : base(message) {
        }

        public RetryableException(string message, Exception inner)
            : base(message, inner) {
        }
    }
}
