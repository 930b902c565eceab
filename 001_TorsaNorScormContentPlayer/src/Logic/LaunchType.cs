/*
 * Maps between a launch-type enum and its manifest words, which name a frameset or a new window
 * with optional click and toolbar variants. Integers are checked against the enum's declared
 * members, and words are matched after lowercasing and trimming. ToString returns exactly the
 * lowercase words the string constructor accepts, so printed values parse back.
 */
using System;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct LaunchType
    {
        public LaunchTypeValue Value;

        public LaunchType(LaunchTypeValue value)
        {
            Value = value;
        }

        public LaunchType(int value)
        {

            // Any integer that is not a declared member raises the application exception instead
            // of being stored.
            if (Enum.IsDefined(typeof(LaunchTypeValue), (value)))
            {
                Value = (LaunchTypeValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "Launch Type" }));
            }

        }

        public LaunchType(string vocab)
        {
            // Only outer whitespace is trimmed, and the commas must stand without spaces. For
            // example, "new window, after click" falls to the default and raises
            // ManifestFormatException.
            switch (vocab.ToLowerInvariant().Trim())
            {
                case "frameset":
                    Value = LaunchTypeValue.FRAMESET;
                    break;
                case "new window":
                    Value = LaunchTypeValue.NEW_WINDOW;
                    break;
                case "new window,after click":
                    Value = LaunchTypeValue.NEW_WINDOW_AFTER_CLICK;
                    break;
                case "new window without browser toolbar":
                    Value = LaunchTypeValue.NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR;
                    break;
                case "new window,after click,without browser toolbar":
                    Value = LaunchTypeValue.NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR;
                    break;
                default:
                    throw new ManifestFormatException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "Launch Type" }));
            }

        }

        public override string ToString()
        {
            switch (Value)
            {
                case LaunchTypeValue.FRAMESET:
                    return "frameset";
                case LaunchTypeValue.NEW_WINDOW:
                    return "new window";
                case LaunchTypeValue.NEW_WINDOW_AFTER_CLICK:
                    return "new window,after click";
                case LaunchTypeValue.NEW_WINDOW_WITHOUT_BROWSER_TOOLBAR:
                    return "new window without browser toolbar";
                case LaunchTypeValue.NEW_WINDOW_AFTER_CLICK_WITHOUT_BROWSER_TOOLBAR:
                    return "new window,after click,without browser toolbar";
                default:
                    // Reached when Value holds a number none of the five cases name, for instance
                    // one assigned straight to the public field.
                    throw new ScormContentPlayerApplicationException(Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "Launch Type" }));
            }
        }
    }
}
