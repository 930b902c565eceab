/*
 * An Exception subclass whose one constructor takes only a message.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Util.Streaming {
    public class MalformedMultipartStreamException : Exception {
        public MalformedMultipartStreamException(String msg)
            : base(msg) {
            }
    }
}
