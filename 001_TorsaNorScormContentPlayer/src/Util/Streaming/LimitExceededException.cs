using System;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    /// <summary>
    /// Raised when a stream holds more data than the reader allows.
    /// </summary>
    public class LimitExceededException : Exception {
        public LimitExceededException(String msg)
            : base(msg) {
        }
    }
}
