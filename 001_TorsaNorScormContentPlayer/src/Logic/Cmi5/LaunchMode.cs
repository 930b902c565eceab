/*
 * Wraps a LaunchModeValue and converts it to and from its integer form and the cmi5 vocabulary
 * strings. An unrecognised value in any direction throws ScormContentPlayerApplicationException
 * with a localised message. The string constructor and ToString are exact inverses over the four
 * defined modes.
 */
namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    [System.SerializableAttribute]
    public struct LaunchMode
    {
        public LaunchModeValue Value;

        public LaunchMode(LaunchModeValue value)
        {
            this.Value = value;
        }

        /// <summary>
        /// Enum.IsDefined rejects any integer that is not a declared LaunchModeValue, so
        /// out-of-range stored values fail here instead of producing an undefined enum.
        /// </summary>
        public LaunchMode(int value)
        {
            if (System.Enum.IsDefined(typeof (LaunchModeValue), value))
            {
                this.Value = (LaunchModeValue) value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "cmi5 Launch Mode"));
            }
        }

        public LaunchMode(string vocab)
        {
            // Surrounding whitespace is trimmed, but matching is case-sensitive: " Normal " is
            // accepted and "normal" throws. A null vocab string throws from Trim.
            switch (vocab.Trim())
            {
                case "!NonLaunch":
                    this.Value = LaunchModeValue.NONLAUNCH;
                    break;
                case "Normal":
                    this.Value = LaunchModeValue.NORMAL;
                    break;
                case "Browse":
                    this.Value = LaunchModeValue.BROWSE;
                    break;
                case "Review":
                    this.Value = LaunchModeValue.REVIEW;
                    break;
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "cmi5 Launch Mode"));
            }
        }

        /// <summary>
        /// Because Value is a public field, it can hold an undefined enum number. Such a value
        /// reaches the default branch and throws instead of producing text.
        /// </summary>
        public override string ToString()
        {
            string result;
            switch (this.Value)
            {
                case LaunchModeValue.NONLAUNCH:
                    result = "!NonLaunch";
                    break;
                case LaunchModeValue.NORMAL:
                    result = "Normal";
                    break;
                case LaunchModeValue.BROWSE:
                    result = "Browse";
                    break;
                case LaunchModeValue.REVIEW:
                    result = "Review";
                    break;
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", this.Value, "cmi5 Launch Mode"));
            }
            return result;
        }
    }
}
