/*
 * Exception that only passes a message and an optional inner exception on to Exception; it adds no
 * state and is not marked serializable.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    public class UpdateConditionException : Exception
    {
        public UpdateConditionException(string message) : base(message) { }
       public UpdateConditionException(string message, Exception innerException) : base(message, innerException) { }
    }
}
