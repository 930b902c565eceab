/*
 * Wraps an enum of nine timing conditions: never, or a condition on the existing registration's
 * state, on a newer package version existing, or on both. Values are parsed from an integer or
 * from an exact phrase. Parsing lowercases the input and turns underscores into spaces, so
 * ToString output parses back, and so does the same phrase written in upper case with underscores.
 */
using System;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct RegistrationInstanceIncrementTiming
    {
        public RegistrationInstanceIncrementTimingValue Value;

        public RegistrationInstanceIncrementTiming(RegistrationInstanceIncrementTimingValue value)
        {
            Value = value;
        }

        public RegistrationInstanceIncrementTiming(int value)
        {
            // Only declared enum members are accepted. Any other integer raises the application
            // exception.
            if (Enum.IsDefined(typeof(RegistrationInstanceIncrementTimingValue), (value)))
            {
                Value = (RegistrationInstanceIncrementTimingValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(
                    Implementation.GetString("The value '{0}' is not a valid {1}.",
                        new object[] { value.ToString(), "Registration Instance Increment Timing" }));
            }

        }
        public RegistrationInstanceIncrementTiming(string vocab)
        {
            // Nothing is trimmed, and each underscore becomes a single space.
            // "When_Newer_Package_Version_Exists" matches, but "never " with a trailing space, or
            // a double space between words, throws ManifestFormatException.
            var lowerVocabLessUnderscores = vocab.ToLowerInvariant().Replace("_", " ");
            switch (lowerVocabLessUnderscores)
            {
                case "never":
                    Value = RegistrationInstanceIncrementTimingValue.NEVER;
                    break;
                // The phrases spell out "registration" while the enum names say "REG". So member
                // names such as "WHEN_EXISTING_REG_IS_COMPLETE" do not parse here; only "NEVER"
                // and "WHEN_NEWER_PACKAGE_VERSION_EXISTS" do.
                case "when existing registration is complete":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_COMPLETE;
                    break;
                case "when existing registration is satisfied":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_SATISFIED;
                    break;
                case "when existing registration is failed":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_FAILED;
                    break;
                case "when newer package version exists":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_NEWER_PACKAGE_VERSION_EXISTS;
                    break;
                // Each combined condition is a separate member with its own exact phrase. Word
                // order matters, so "newer package version exists and existing registration is
                // complete" fails.
                case "when existing registration is complete and newer package version exists":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS;
                    break;
                case "when existing registration is satisfied and newer package version exists":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS;
                    break;
                // The incomplete state appears only combined with a newer package version, so
                // "when existing registration is incomplete" alone throws.
                case "when existing registration is incomplete and newer package version exists":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS;
                    break;
                case "when existing registration is failed and newer package version exists":
                    Value = RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS;
                    break;
                default:
                    // The error echoes the original vocab, not the lowercased form.
                    throw new ManifestFormatException(Implementation.GetString("The value '{0}' is not a valid {1}.",
                        new object[] { vocab, "Registration Instance Increment Timing" }));
            }
        }

        public override string ToString()
        {
            // Each case returns the exact lowercase phrase the string constructor matches, so
            // printing and then parsing gives the same value.
            switch (Value)
            {
                case RegistrationInstanceIncrementTimingValue.NEVER:
                    return "never";
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_COMPLETE:
                    return "when existing registration is complete";
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_SATISFIED:
                    return "when existing registration is satisfied";
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_FAILED:
                    return "when existing registration is failed";
                case RegistrationInstanceIncrementTimingValue.WHEN_NEWER_PACKAGE_VERSION_EXISTS:
                    return "when newer package version exists";
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return "when existing registration is complete and newer package version exists";
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return "when existing registration is satisfied and newer package version exists";
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return "when existing registration is incomplete and newer package version exists";
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return "when existing registration is failed and newer package version exists";
                // A Value outside the nine cases throws, for example a number assigned straight to
                // the public field.
                default:
                    throw new ScormContentPlayerApplicationException(
                        Implementation.GetString("The value '{0}' is not a valid {1}.",
                            new object[] { Value, "Registration Instance Increment Timing" }));
            }
        }
    }
}
