/*
 * Wraps an SSPAllocationSuccessValue so it can be built from the enum, from an int, or from
 * manifest vocabulary text, and turned back into that vocabulary with ToString. A bad int raises
 * ScormContentPlayerApplicationException, while bad text raises ManifestFormatException, which
 * keeps a bad number from code apart from a malformed manifest.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct SSPAllocationSuccess
    {
        public SSPAllocationSuccessValue Value;
        public SSPAllocationSuccess(SSPAllocationSuccessValue value)
        {
            Value = value;
        }

        /// <summary>
        /// Only numbers the enum defines are accepted; any other int throws instead of being cast
        /// into an unnamed enum value.
        /// </summary>
        public SSPAllocationSuccess(int value)
        {
            if(Enum.IsDefined(typeof(SSPAllocationSuccessValue), value))
            {
                Value = (SSPAllocationSuccessValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "SSP Allocation Success Value"));
            }
        }

        /// <summary>
        /// Matching ignores case and surrounding whitespace, so " Not Attempted " gives
        /// NOT_ATTEMPTED, but the inner space must be there. A null vocab fails on ToLowerInvariant
        /// with a NullReferenceException.
        /// </summary>
        public SSPAllocationSuccess(string vocab)
        {
            // minimum
            // requested
            // failure
            // not attempted
            switch(vocab.ToLowerInvariant().Trim())
            {
                case "minimum": Value = SSPAllocationSuccessValue.MINIMUM;
                    break;
                case "requested": Value = SSPAllocationSuccessValue.REQUESTED;
                    break;
                case "failure": Value = SSPAllocationSuccessValue.FAILURE;
                    break;
                case "not attempted": Value = SSPAllocationSuccessValue.NOT_ATTEMPTED;
                    break;
                default: throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "SSP Allocation Success"));
            }
        }

        /// <summary>
        /// Returns the same lowercase words the string constructor reads, so a value survives a
        /// round trip through text; a Value outside the four named cases throws.
        /// </summary>
        public override string ToString()
        {
            switch(Value)
            {
                case SSPAllocationSuccessValue.MINIMUM:
                    return "minimum";
                case SSPAllocationSuccessValue.REQUESTED:
                    return "requested";
                case SSPAllocationSuccessValue.FAILURE:
                    return "failure";
                case SSPAllocationSuccessValue.NOT_ATTEMPTED:
                    return "not attempted";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "SSP Allocation Success"));
            }
        }
    }
}
