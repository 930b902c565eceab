using System;
using System.Runtime.Serialization;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// The engine's general application error: a message for the caller and, where there is one, the error beneath it.
    /// </summary>
    [Serializable]
    public class ScormContentPlayerApplicationException : ApplicationException
    {
        public ScormContentPlayerApplicationException(string message) : base(message)
        {
        }

        public ScormContentPlayerApplicationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ScormContentPlayerApplicationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
