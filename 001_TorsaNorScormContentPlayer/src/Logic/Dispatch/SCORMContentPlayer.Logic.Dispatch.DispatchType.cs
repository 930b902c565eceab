using System;
using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
    /// <summary>
    /// Value object for representing a dispatch type.  Note that this class is an exposed type - 
    /// it is returned as part of data objects in public APIs.
    /// </summary>
    public struct DispatchType
    {
        /// <summary>
        /// Convenience constructor to allow construction by a dispatch type enum. 
        /// </summary>
        /// <param name="value">The dispatch type value.</param>
        public DispatchType(DispatchTypeValue value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Convenience constructor to allow construction by a dispatch type enum value. 
        /// </summary>
        /// <param name="value">The dispatch type enum value.</param>
        public DispatchType(int value)
        {
            // Enum.IsDefined rejects integers outside the declared members, so only declared
            // values are stored.
            if (Enum.IsDefined(typeof(DispatchTypeValue), value))
            {
                this.Value = (DispatchTypeValue)value;
                return;
            }

            throw new ScormContentPlayerApplicationException(
                Implementation.GetString("The value '{0}' is not a valid {1}.",
                                         value.ToString(), "Dispatch Type"));
        }

        public DispatchTypeValue Value;

        /// <summary>
        /// Convenience constructor to allow construction by the vocabularized version of a dispatch type enum value. 
        /// </summary>
        /// <param name="vocab"></param>
        public DispatchType(string vocab)
        {
            // Matching ignores case, surrounding whitespace and underscores: " SCORM_12 " becomes
            // "scorm12". Hyphens are kept, so "scorm2004-3rd" needs its hyphen. A null vocab
            // throws NullReferenceException.
            switch (vocab.ToLowerInvariant().Trim().Replace("_", ""))
            {
                case "scorm12":
                    this.Value = DispatchTypeValue.SCORM12;
                    return;
                case "scorm2004-3rd":
                    this.Value = DispatchTypeValue.SCORM20043RDEDITION;
                    return;
                case "aicc":
                    this.Value = DispatchTypeValue.AICC;
                    return;
                default:
                    break;
            }

            throw new ScormContentPlayerApplicationException(
                Implementation.GetString("The value '{0}' is not a valid {1}.",
                                         vocab, "Dispatch Type"));
        }

        public override string ToString()
        {
            // Output from ToString is accepted back by the string constructor for SCORM12,
            // SCORM2004-3RD and AICC only. "Unknown" is rejected there.
            switch (Value)
            {
                case DispatchTypeValue.SCORM12:
                    return "SCORM12";
                case DispatchTypeValue.SCORM20043RDEDITION:
                    return "SCORM2004-3RD";
                case DispatchTypeValue.AICC:
                    return "AICC";
                case DispatchTypeValue.UNKNOWN:
                    return "Unknown";
                default:
                    throw new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Dispatch Type"));
            }
        }
    }
}
