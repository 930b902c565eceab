/*
 * Wraps a StatusDisplayValue read from the enum, an int, or one of five manifest phrases, and
 * ToString turns it back into that phrase. The two text directions use the same lowercase words,
 * so a value written out can be parsed again unchanged. A bad int throws
 * ScormContentPlayerApplicationException and bad text throws ManifestFormatException.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct StatusDisplay
    {
        public StatusDisplayValue Value;
        public StatusDisplay(StatusDisplayValue value)
        {
            Value = value;
        }

        /// <summary>
        /// Only ints the enum defines are accepted; anything else throws rather than yielding an
        /// unnamed value.
        /// </summary>
        public StatusDisplay(int value)
        {
            if(Enum.IsDefined(typeof(StatusDisplayValue), value))
            {
                Value = (StatusDisplayValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "Status Display"));
            }
        }

        /// <summary>
        /// Input is lowercased and trimmed before matching, so "Success Only" works but
        /// "success-only" or "successonly" do not; the single inner space is part of each phrase.
        /// </summary>
        public StatusDisplay(string vocab)
        {
            switch(vocab.ToLowerInvariant().Trim())
            {
                case "success only":
                    Value = StatusDisplayValue.SUCCESS_ONLY;
                    break;
                case "completion only":
                    Value = StatusDisplayValue.COMPLETION_ONLY;
                    break;
                case "separate":
                    Value = StatusDisplayValue.SEPARATE;
                    break;
                case "combined":
                    Value = StatusDisplayValue.COMBINED;
                    break;
                case "none":
                    Value = StatusDisplayValue.NONE;
                    break;
                default:
                    throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Status Display"));
            }
        }

        /// <summary>
        /// A Value outside the five named members throws instead of returning text, so a struct set
        /// from an unchecked cast fails here.
        /// </summary>
        public override string ToString()
        {
            switch(Value)
            {
                case StatusDisplayValue.SUCCESS_ONLY:
                    return "success only";
                case StatusDisplayValue.COMPLETION_ONLY:
                    return "completion only";
                case StatusDisplayValue.SEPARATE:
                    return "separate";
                case StatusDisplayValue.COMBINED:
                    return "combined";
                case StatusDisplayValue.NONE:
                    return "none";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Status Display"));
            }
        }
    }
}
