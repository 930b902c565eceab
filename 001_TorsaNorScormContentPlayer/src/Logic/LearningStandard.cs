/*
 * Wraps the learning-standard enum, converts it to and from text, and provides predicates that
 * group its values into families. The string constructor strips case, spaces, dots and underscores
 * before matching, so it accepts the output of ToCodeString, ToString and ToStringForApi alike.
 * Both validating constructors throw ArgumentException, while the printing methods throw the
 * application exception for an unnamed value.
 */
using System;

using static TorsaNor.ScormContentPlayer.Logic.Integration;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]    
    public struct LearningStandard
    {
        public LearningStandardValue Value;

        public LearningStandard(LearningStandardValue value)
        {
            Value = value;
        }

        public LearningStandard(int value)
        {

            // Enum.IsDefined checks against declared members only, so a number outside them raises
            // ArgumentException naming the parameter "value" rather than storing an unnamed
            // standard.
            if (Enum.IsDefined(typeof(LearningStandardValue), (value)))
            {
                Value = (LearningStandardValue)value;
            }
            else
            {
                throw new ArgumentException(value + " is not a value LearningStandard.", "value");
            }

        }

        public LearningStandard(string vocab)
        {
            // Example: "SCORM 2004 3rd Edition" becomes "scorm20043rdedition", and "SCORM_1.2"
            // becomes "scorm12". Only plain spaces are removed, so a tab or a newline still fails
            // to match.
            switch (vocab.ToLowerInvariant().Replace(" ", "").Replace(".", "").Replace("_", ""))
            {
                case "scorm11":
                    Value = LearningStandardValue.SCORM_11;
                    break;
                case "scorm12":
                    Value = LearningStandardValue.SCORM_12;
                    break;
                // A bare "scorm2004" with no edition is read as the 3rd edition.
                case "scorm2004":
                case "scorm20043rdedition":
                    Value = LearningStandardValue.SCORM_2004_3RD_EDITION;
                    break;
                case "aicc":
                    Value = LearningStandardValue.AICC;
                    break;
                case "scorm20042ndedition":
                    Value = LearningStandardValue.SCORM_2004_2ND_EDITION;
                    break;
                case "scorm20044thedition":
                    Value = LearningStandardValue.SCORM_2004_4TH_EDITION;
                    break;
                // "xapi" and "tincan" both map to TINCAN. Printing gives back "tincan", "Tin Can"
                // or "XAPI", depending on the method.
                case "tincan":
                case "xapi":
                    Value = LearningStandardValue.TINCAN;
                    break;
                case "cmi5":
                    Value = LearningStandardValue.CMI5;
                    break;
                case "lti11":
                    Value = LearningStandardValue.LTI_11;
                    break;
                case "lti13":
                    Value = LearningStandardValue.LTI_13;
                    break;
                default:
                    throw new ArgumentException(vocab + " is not a valid LearningStandard.", "vocab");
            }
        }

        /// <summary>
        /// These compact lowercase codes are identical to the normalized keys the string
        /// constructor matches, so each code parses straight back.
        /// </summary>
        public string ToCodeString()
        {
            switch (Value)
            {
                case LearningStandardValue.SCORM_11:
                    return "scorm11";
                case LearningStandardValue.SCORM_12:
                    return "scorm12";
                case LearningStandardValue.SCORM_2004_3RD_EDITION:
                    return "scorm20043rdedition";
                case LearningStandardValue.AICC:
                    return "aicc";
                case LearningStandardValue.SCORM_2004_2ND_EDITION:
                    return "scorm20042ndedition";
                case LearningStandardValue.SCORM_2004_4TH_EDITION:
                    return "scorm20044thedition";
                case LearningStandardValue.TINCAN:
                    return "tincan";
                case LearningStandardValue.CMI5:
                    return "cmi5";
                case LearningStandardValue.LTI_11:
                    return "lti11";
                case LearningStandardValue.LTI_13:
                    return "lti13";
                default:
                    // Raised when Value, a public field, holds a number none of the ten cases
                    // name. ToString below does the same.
                    throw new ScormContentPlayerApplicationException(Implementation.GetString(@"The LearningStandard value ('{0}') is not recognized.", new object[] { Value }));
            }
        }

        /// <summary>
        /// Display names. Once the constructor strips spaces and dots, each one parses back to the
        /// same value, e.g. "LTI 1.3" becomes "lti13".
        /// </summary>
        public override string ToString()
        {
            switch (Value)
            {
                case LearningStandardValue.SCORM_11:
                    return "SCORM 1.1";
                case LearningStandardValue.SCORM_12:
                    return "SCORM 1.2";
                case LearningStandardValue.SCORM_2004_3RD_EDITION:
                    return "SCORM 2004 3rd Edition";
                case LearningStandardValue.AICC:
                    return "AICC";
                case LearningStandardValue.SCORM_2004_2ND_EDITION:
                    return "SCORM 2004 2nd Edition";
                case LearningStandardValue.SCORM_2004_4TH_EDITION:
                    return "SCORM 2004 4th Edition";
                case LearningStandardValue.TINCAN:
                    return "Tin Can";
                case LearningStandardValue.CMI5:
                    return "cmi5";
                case LearningStandardValue.LTI_11:
                    return "LTI 1.1";
                case LearningStandardValue.LTI_13:
                    return "LTI 1.3";
                default:
                    throw new ScormContentPlayerApplicationException(Implementation.GetString("The LearningStandard value ('{0}') is not recognized.", new object[] { Value }));
            }
        }

        /// <summary>
        /// Returns the enum member name, e.g. "SCORM_2004_4TH_EDITION", which the constructor reads
        /// after dropping underscores. TINCAN alone is renamed to "XAPI", which is also accepted
        /// there.
        /// </summary>
        public string ToStringForApi()
        {
            if (Value == LearningStandardValue.TINCAN)
                return "XAPI";

            return Value.ToString();
        }

        public bool IsAICC()
        {
            return Value == LearningStandardValue.AICC;
        }

        /// <summary>
        /// True for the five SCORM members: 1.1, 1.2 and the three 2004 editions. AICC, Tin Can,
        /// cmi5 and both LTI versions give false.
        /// </summary>
        public bool IsScorm()
        {
            if (Value == LearningStandardValue.SCORM_11 || Value == LearningStandardValue.SCORM_12 ||
                Value == LearningStandardValue.SCORM_2004_2ND_EDITION || Value == LearningStandardValue.SCORM_2004_3RD_EDITION || Value == LearningStandardValue.SCORM_2004_4TH_EDITION)
            {
                return true;
            }
            return false;
        }

        public bool IsScorm2004()
        {
            if (Value == LearningStandardValue.SCORM_2004_2ND_EDITION || Value == LearningStandardValue.SCORM_2004_3RD_EDITION || Value == LearningStandardValue.SCORM_2004_4TH_EDITION)
            {
                return true;
            }
            return false;
        }

        public bool IsScorm12()
        {
            return Value == LearningStandardValue.SCORM_12;
        }

        /// <summary>
        /// SCORM 1.1 gives false here; only 1.2 and the three 2004 editions pass.
        /// </summary>
        public bool Is12OrGreater()
        {
            return IsScorm12() || IsScorm2004();
        }

        /// <summary>
        /// Decided by explicit membership, not by comparing enum numbers: the 3rd and 4th editions
        /// pass, and the 2nd edition does not.
        /// </summary>
        public bool Is20043rdOrGreater()
        {
            if (Value == LearningStandardValue.SCORM_2004_3RD_EDITION || Value == LearningStandardValue.SCORM_2004_4TH_EDITION)
            {
                return true;
            }
            return false;
        }

        public bool Is20044thOrGreater()
        {
            if (Value == LearningStandardValue.SCORM_2004_4TH_EDITION)
            {
                return true;
            }
            return false;
        }

        public bool IsTinCan()
        {
            return Value == LearningStandardValue.TINCAN;
        }

        public bool IsCmi5()
        {
            return Value == LearningStandardValue.CMI5;
        }

        public bool IsLti11()
        {
            return Value == LearningStandardValue.LTI_11;
        }

        public bool IsLti13()
        {
            return Value == LearningStandardValue.LTI_13;
        }

        /// <summary>
        /// Either LTI 1.1 or LTI 1.3. IsScorm and IsLti are never both true for one value.
        /// </summary>
        public bool IsLti()
        {
            return IsLti13() || IsLti11();
        }
    }
}
