/*
 * Exception wrapping a failure while reducing an object to a JSON-compatible value. The message
 * shows the object's ToString in quotes with its type name, or "null".
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    public class JsonReduceException : Exception
    {
        private static string GenerateMessage(object obj)
        {
            var representation = obj == null ? "null" : ("\"" + obj + "\" of type " + obj.GetType().Name);
            return "Error encountered while reducing object (" + representation + ") to JSON-compatibile object";
        }

        public JsonReduceException(object obj, Exception inner) : base(GenerateMessage(obj), inner) { }
    }
}
