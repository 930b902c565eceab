/*
 * Wraps a menu-item action enum so it can be built from the enum, from a checked integer or from
 * manifest text, and printed back as a display word. The string constructor and ToString use the
 * same three words, so ToString output parsed again gives the same value.
 */
using System;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]    
    public struct InvalidMenuItemAction
    {
        public InvalidMenuItemActionValue Value;

        public InvalidMenuItemAction(InvalidMenuItemActionValue value)
        {
            Value = value;
        }

        public InvalidMenuItemAction(int value)
        {

            // Enum.IsDefined rejects any integer that is not a declared member, so a cast can
            // never store an unnamed value here. A failure raises the application exception, not
            // the manifest one the string constructor uses.
            if (Enum.IsDefined(typeof(InvalidMenuItemActionValue), (value)))
            {
                Value = (InvalidMenuItemActionValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "Invalid Menu Item Action" }));
            }

        }

        public InvalidMenuItemAction(string vocab)
        {
            // Matching ignores case and surrounding whitespace, so " Hide " gives HIDE. A null
            // vocab throws before the switch is reached.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "show":
                    Value = InvalidMenuItemActionValue.SHOW;
                    break;
                case "hide":
                    Value = InvalidMenuItemActionValue.HIDE;
                    break;
                case "disable":
                    Value = InvalidMenuItemActionValue.DISABLE;
                    break;
                default:
                    throw new ManifestFormatException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "Invalid Menu Item Action" }));
            }

        }

        public override string ToString()
        {
            switch (Value)
            {
                case InvalidMenuItemActionValue.SHOW:
                    return "Show";
                case InvalidMenuItemActionValue.HIDE:
                    return "Hide";
                case InvalidMenuItemActionValue.DISABLE:
                    return "Disable";
                default:
                    throw new ScormContentPlayerApplicationException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "Invalid Menu Item Action" }));
            }
        }
    }
}
