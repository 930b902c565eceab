/*
 * Wraps an InternetExplorerCompatibilityModeValue in a serializable struct and converts it to and
 * from the token vocabulary used for Internet Explorer compatibility settings. Values come in
 * through three constructors: the enum itself, an integer checked against the enum's defined
 * members, or a case-insensitive string token. ToString maps each value back to its token. Both
 * string directions use the same nine tokens, so a value written by ToString can be read back by
 * the string constructor.
 */
using System;
using System.Text;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct InternetExplorerCompatibilityMode
    {
        //The enum value of the corresponding compatibility mode.
        public InternetExplorerCompatibilityModeValue Value;

        #region construction

        public InternetExplorerCompatibilityMode(InternetExplorerCompatibilityModeValue value)
        {
            Value = value;
        }

        /// <summary>
        /// Accepts only integers that name a member of the enum, as checked by Enum.IsDefined. Any
        /// other number throws ScormContentPlayerApplicationException with the number in the
        /// message, so the cast never yields an out-of-range Value.
        /// </summary>
        public InternetExplorerCompatibilityMode(int value)
        {
            if (Enum.IsDefined(typeof(InternetExplorerCompatibilityModeValue), value))
            {
                Value = (InternetExplorerCompatibilityModeValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new Object[] { value.ToString(), "Internet Explorer Compatibility Mode Value" }));
            }
        }

        /// <summary>
        /// Parses a manifest token. The input is lowercased and trimmed first, so " EmulateIE7 "
        /// becomes "emulateie7" and maps to EMULATE_IE7. Unknown tokens throw
        /// ManifestFormatException quoting the input as given, which is a different exception type
        /// from the int constructor's. A null vocab fails on the ToLowerInvariant call.
        /// </summary>
        public InternetExplorerCompatibilityMode(string vocab)
        {
            string v = vocab.ToLowerInvariant().Trim();

            switch (v)
            {
                // select-able values
                case "none":
                    Value = InternetExplorerCompatibilityModeValue.NONE;
                    break;
                case "emulateie7":
                    Value = InternetExplorerCompatibilityModeValue.EMULATE_IE7;
                    break;
                case "7":
                    Value = InternetExplorerCompatibilityModeValue.IE7;
                    break;
                case "emulateie8":
                    Value = InternetExplorerCompatibilityModeValue.EMULATE_IE8;
                    break;
                case "8":
                    Value = InternetExplorerCompatibilityModeValue.IE8;
                    break;
                case "emulateie9":
                    Value = InternetExplorerCompatibilityModeValue.EMULATE_IE9;
                    break;
                case "9":
                    Value = InternetExplorerCompatibilityModeValue.IE9;
                    break;
                case "10":
                    Value = InternetExplorerCompatibilityModeValue.IE10;
                    break;
                case "edge":
                    Value = InternetExplorerCompatibilityModeValue.EDGE;
                    break;

                default:
                    throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new Object[] { vocab, "Internet Explorer Compatibility Mode Value" }));
            }
        }

        /// <summary>
        /// Inverse of the string constructor. Mixed-case tokens such as "EmulateIE8" still
        /// round-trip, because parsing lowercases them. The default branch is reached only when the
        /// public Value field holds a number that matches none of the nine cases.
        /// </summary>
        public override string ToString()
        {
            string strVal;
            switch (Value)
            {
                case InternetExplorerCompatibilityModeValue.NONE:
                    strVal = "none";
                    break;
                case InternetExplorerCompatibilityModeValue.EMULATE_IE7:
                    strVal = "EmulateIE7";
                    break;
                case InternetExplorerCompatibilityModeValue.IE7:
                    strVal = "7";
                    break;
                case InternetExplorerCompatibilityModeValue.EMULATE_IE8:
                    strVal = "EmulateIE8";
                    break;
                case InternetExplorerCompatibilityModeValue.IE8:
                    strVal = "8";
                    break;
                case InternetExplorerCompatibilityModeValue.EMULATE_IE9:
                    strVal = "EmulateIE9";
                    break;
                case InternetExplorerCompatibilityModeValue.IE9:
                    strVal = "9";
                    break;
                case InternetExplorerCompatibilityModeValue.IE10:
                    strVal = "10";
                    break;
                case InternetExplorerCompatibilityModeValue.EDGE:
                    strVal = "edge";
                    break;
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new Object[] { Value, "Internet Explorer Compatibility Mode Value" }));
            }

            return strVal;
        }

        #endregion construction
    }
}
