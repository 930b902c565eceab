/*
 * Exception wrapping a failure while unpacking a JSON value. The message quotes the value's
 * ToString with its type name, or says "null".
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class JsonUnpackException : Exception
    {
        private static string GenerateMessage(object obj)
        {
            var representation = obj == null ? "null" : ("\"" + obj + "\" of type " + obj.GetType().Name);
            return "Error encountered while unpacking object (" + representation + ") from JSON";
        }

        public JsonUnpackException(object obj, Exception inner) : base(GenerateMessage(obj), inner) {}
    }
}
