/*
 * Wraps the lookahead sequencer mode enum. It is parsed from an integer or from one of three
 * lowercase words, and ToString prints those same words back.
 */
using System;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]    
    public struct LookaheadSequencerMode
    {
        public LookaheadSequencerModeValue Value;

        public LookaheadSequencerMode(LookaheadSequencerModeValue value)
        {
            Value = value;
        }

        public LookaheadSequencerMode(int value)
        {

            // Any declared member is accepted, UNDEFINED included.
            if (Enum.IsDefined(typeof(LookaheadSequencerModeValue), (value)))
            {
                Value = (LookaheadSequencerModeValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "Scorm Type" }));
            }

        }

        public LookaheadSequencerMode(string vocab)
        {
            // An unknown word does not throw. Anything other than the three words after trimming
            // and lowercasing, including "", becomes UNDEFINED.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "disabled":
                    Value = LookaheadSequencerModeValue.DISABLED;
                    break;
                case "enabled":
                    Value = LookaheadSequencerModeValue.ENABLED;
                    break;
                case "realtime":
                    Value = LookaheadSequencerModeValue.REALTIME;
                    break;
                default:
                    Value = LookaheadSequencerModeValue.UNDEFINED;
                    break;

            }

        }

        public override string ToString()
        {
            // UNDEFINED, or any other number outside the three cases, reaches the default and
            // throws. So a value parsed from an unrecognized word cannot be printed.
            switch (Value)
            {
                case LookaheadSequencerModeValue.DISABLED:
                    return "disabled";
                case LookaheadSequencerModeValue.ENABLED:
                    return "enabled";
                case LookaheadSequencerModeValue.REALTIME:
                    return "realtime";
                default:
                    throw new ScormContentPlayerApplicationException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "Lookahead Sequencer Mode" }));

            }
        }
    }
}
