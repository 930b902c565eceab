/*
 * Wraps a TimingValue read from the enum, an int, or manifest text, and ToString gives title-cased
 * words. The text parser accepts the words with or without spaces, and the ToString output parses
 * back after lowercasing. A bad int throws ScormContentPlayerApplicationException and bad text
 * throws ManifestFormatException.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct Timing
    {
        public TimingValue Value;

        public Timing(TimingValue value)
        {
            Value = value;
        }

        /// <summary>
        /// Any int the enum does not define throws instead of being cast.
        /// </summary>
        public Timing(int value)
        {
            if(Enum.IsDefined(typeof(TimingValue), value))
            {
                Value = (TimingValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "Timing Value"));
            }
        }

        /// <summary>
        /// Comparison is on the lowercased, trimmed text, so "OnEachNewAttempt" and "On Each New
        /// Attempt" both give ON_EACH_NEW_ATTEMPT.
        /// </summary>
        public Timing(string vocab)
        {
            switch(vocab.ToLowerInvariant().Trim())
            {
                case "never":
                    Value = TimingValue.NEVER;
                    break;
                case "once":
                    Value = TimingValue.ONCE;
                    break;
                case "oneachnewattempt":
                    Value = TimingValue.ON_EACH_NEW_ATTEMPT;
                    break;
                case "on each new attempt":
                    Value = TimingValue.ON_EACH_NEW_ATTEMPT;
                    break;
                default:
                    throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Timing Value"));
            }
        }

        /// <summary>
        /// Title case such as "On Each New Attempt" still round-trips, since the string constructor
        /// lowercases and accepts the spaced form; an unnamed Value throws.
        /// </summary>
        public override string ToString()
        {

            switch(Value)
            {
                case TimingValue.NEVER:
                    return "Never";
                case TimingValue.ONCE:
                    return "Once";
                case TimingValue.ON_EACH_NEW_ATTEMPT:
                    return "On Each New Attempt";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Timing Value"));
            }
        }

    }
}
