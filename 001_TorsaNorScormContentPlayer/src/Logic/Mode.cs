/*
 * Wraps the mode enum (browse, normal, review). It accepts a full word or, failing that, just its
 * first letter, and ToString prints the full lowercase word.
 */
using System;
using System.Text;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]    
    public struct Mode
    {
        public ModeValue Value;

        public Mode(ModeValue value)
        {
            Value = value;
        }

        public Mode(int value)
        {
            // An integer outside the enum's declared members throws the application exception
            // instead of being stored.
            if (Enum.IsDefined(typeof(ModeValue), (value)))
            {
                Value = (ModeValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(
                    Implementation.GetString("The value '{0}' is not a valid {1}.", 
                        new object[] { value, "Mode" }));
            }

        }

        public Mode(string vocab)
        {
            // Exact words are tried first, after trimming and lowercasing. Anything else is judged
            // by its first character alone.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "browse":
                    Value = ModeValue.Browse;
                    break;
                case "normal":
                    Value = ModeValue.Normal;
                    break;
                case "review":
                    Value = ModeValue.Review;
                    break;
                default:
                    // This step uses the untrimmed input. "Rev" and "n/a" match on "r" and "n",
                    // but " b" fails because its first character is a space. An empty string makes
                    // Substring throw ArgumentOutOfRangeException.
                    switch (vocab.Substring(0,1).ToLowerInvariant())
                    {
                        case "b":
                            Value = ModeValue.Browse;
                            break;
                        case "n":
                            Value = ModeValue.Normal;
                            break;
                        case "r":
                            Value = ModeValue.Review;
                            break;
                        default:
                            throw new ScormContentPlayerApplicationException(
                                Implementation.GetString("The value '{0}' is not a valid {1}.", 
                                    new object[] { vocab, "Mode" }));
                    }
                    break;
            }

        }

        public override string ToString()
        {
            // Only the full word is printed, so a value parsed from "Rev" comes back as "review".
            // An undeclared number in Value throws.
            switch (Value)
            {
                case ModeValue.Browse:
                    return "browse";
                case ModeValue.Normal:
                    return "normal";
                case ModeValue.Review:
                    return "review";
                default:
                    throw new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.", 
                            new object[] { Value, "Mode" }));
            }
        }
    }
}
