/*
 * Wraps a four-value enum (always, if attempted, if not skipped, if not suspended). It is parsed
 * from an integer or from those phrases, and ToString prints title-cased phrases.
 */
using System;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct RequiredFor
    {
        public RequiredForValue Value;

        public RequiredFor(RequiredForValue value)
        {
            Value = value;
        }

        public RequiredFor(int value)
        {

            // Any integer that is not a declared member raises the application exception instead
            // of being stored.
            if (Enum.IsDefined(typeof(RequiredForValue), (value)))
            {
                Value = (RequiredForValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(
                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                        new object[] { value.ToString(), "Required For Value" }));
            }

        }

        public RequiredFor(string vocab)
        {
            // All plain spaces are removed and case is ignored, so "If Not Skipped",
            // "ifnotskipped" and "IF NOT SKIPPED" all match. "if_not_skipped" keeps its
            // underscores and throws ManifestFormatException, and tabs are not removed either.
            switch (vocab.ToLowerInvariant().Replace(" ", ""))
            {
                case "always":
                    Value = RequiredForValue.ALWAYS;
                    break;
                case "ifattempted":
                    Value = RequiredForValue.IF_ATTEMPTED;
                    break;
                case "ifnotskipped":
                    Value = RequiredForValue.IF_NOT_SKIPPED;
                    break;
                case "ifnotsuspended":
                    Value = RequiredForValue.IF_NOT_SUSPENDED;
                    break;
                default:
                    throw new ManifestFormatException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                            new object[] { vocab, "Required For Value" }));
            }

        }

        public override string ToString()
        {
            // The title-cased output collapses to the constructor's keys once spaces are dropped,
            // so "If Attempted" parses back to IF_ATTEMPTED.
            switch (Value)
            {
                case RequiredForValue.ALWAYS:
                    return "Always";
                case RequiredForValue.IF_ATTEMPTED:
                    return "If Attempted";
                case RequiredForValue.IF_NOT_SKIPPED:
                    return "If Not Skipped";
                case RequiredForValue.IF_NOT_SUSPENDED:
                    return "If Not Suspended";
                // Reached when Value holds a number outside the four cases.
                default:
                    throw new ScormContentPlayerApplicationException(Implementation.GetString("The value '{0}' is not a valid {1}.",
                                new object[] { Value, "Required For Value" }));
            }
        }
    }
}
