/*
 * Wraps a TimeLimitActionValue that pairs exit-or-continue with message-or-no-message. Text is
 * parsed from two comma-separated parts in either order by their first letters, and ToString
 * writes a canonical "action,message" form that parses back to the same value. Unlike the other
 * text conversions, ToString returns an empty string for unnamed values.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct TimeLimitAction
    {

        public TimeLimitActionValue Value;

        public TimeLimitAction(TimeLimitActionValue value)
        {
            Value = value;
        }

        public TimeLimitAction(int value)
        {
            if(Enum.IsDefined(typeof(TimeLimitActionValue), value))
            {
                Value = (TimeLimitActionValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "Time Limit Action"));
            }
        }

        public TimeLimitAction(string vocab)
        {
            // A missing comma is rejected up front, which keeps sa[1] below from indexing past a
            // one-element array.
            if(!vocab.Contains(","))
            {
                throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Time Limit Action"));
            }

            string s = vocab.ToLowerInvariant().Trim();
            string[] sa = s.Split(new char[]{','});
            // Only the first letter of each trimmed part counts, so "continue, no message" becomes
            // "c,n". An empty part such as in "exit," makes Substring throw
            // ArgumentOutOfRangeException, and parts after the second are ignored.
            string sFirst = sa[0].Trim().Substring(0,1);
            string sSecond = sa[1].Trim().Substring(0,1);

            //E = Exit, C = Continue, M = Message, N = No Message
            string sKey = sFirst + "," + sSecond;

            // Either order is accepted: "message,exit" builds "m,e" and gives ExitMessage, the
            // same as "exit,message".
            switch(sKey)
            {
                case "e,m":
                case "m,e":
                    Value = TimeLimitActionValue.ExitMessage;
                    break;
                case "c,m":
                case "m,c":
                    Value = TimeLimitActionValue.ContinueMessage;
                    break;
                case "e,n":
                case "n,e":
                    Value = TimeLimitActionValue.ExitNoMessage;
                    break;
                case "c,n":
                case "n,c":
                    Value = TimeLimitActionValue.ContinueNoMessage;
                    break;
                // Pairs of two actions or two message choices, such as "e,c", end up here and
                // throw ManifestFormatException.
                default:
                    throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Time Limit Action"));
            }
        }

        public override string ToString()
        {
            switch(Value)
            {
                case TimeLimitActionValue.ExitMessage:
                    return "exit,message";
                case TimeLimitActionValue.ContinueMessage:
                    return "continue,message";
                case TimeLimitActionValue.ExitNoMessage:
                    return "exit,no message";
                case TimeLimitActionValue.ContinueNoMessage:
                    return "continue,no message";
                default:
                    // Any unnamed Value yields an empty string rather than an exception.
                    return "";
            }
        }
    }
}
