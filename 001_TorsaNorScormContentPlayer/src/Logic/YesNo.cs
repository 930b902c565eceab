/*
 * Wraps a YesNoValue with conversions from ints, bools, a NullableBoolean with a fallback, and
 * text, plus conversions back to bool. Converting to bool, implicitly or with ToBoolean, throws
 * for any Value other than YES or NO instead of guessing. Text accepts yes/no and true/false, but
 * ToString always writes "yes" or "no".
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct YesNo
    {
        public YesNoValue Value;

        public YesNo(YesNoValue value)
        {
            Value = value;
        }
		
		/// <summary>
		/// Assumes value will be an int cast from a YesNoValue
		/// </summary>
		/// <param name="value"></param>
        public YesNo(int value)
        {
            // Only ints the enum defines are accepted; others throw
            // ScormContentPlayerApplicationException.
            if(Enum.IsDefined(typeof(YesNoValue), value))
            {
                Value = (YesNoValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}", value.ToString(), "Yes/No value."));
            }
        }

        /// <summary>
        /// Covers every bool, so this constructor cannot throw.
        /// </summary>
        public YesNo(bool value)
        {
            if(value)
            {
                Value = YesNoValue.YES;
            }
            else
            {
                Value = YesNoValue.NO;
            }
        }
		
		/// <summary>
		/// The nullable input is resolved by NullableBoolean.Default with defaultValue, and the
		/// result is passed on to the constructor overload that matches its type.
		/// </summary>
		public YesNo(NullableBoolean value, bool defaultValue) : this(NullableBoolean.Default(value, defaultValue))
		{ }

        /// <summary>
        /// "True" and "false" are accepted alongside "yes" and "no", case-insensitively and after
        /// trimming, so " TRUE " gives YES.
        /// </summary>
        public YesNo(string vocab)
        {
            switch(vocab.ToLowerInvariant().Trim())
            {
                case "yes":
                case "true":
                    Value = YesNoValue.YES;
                    break;
                case "no":
                case "false":
                    Value = YesNoValue.NO;
                    break;
                default:
                    throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Yes/No value"));
            }
        }

        /// <summary>
        /// Lets a YesNo be used directly in an if condition; a Value outside YES and NO makes that
        /// implicit conversion throw.
        /// </summary>
        public static implicit operator bool(YesNo value)
        {
            switch(value.Value)
            {
                case YesNoValue.YES:
                    return true;
                case YesNoValue.NO:
                    return false;
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.Value, "Yes/No value"));
            }
        }

        /// <summary>
        /// Explicit rather than implicit, so turning a bool into a YesNo needs a visible cast.
        /// </summary>
        public static explicit operator YesNo(bool value)
        {
            if(value)
            {
                return new YesNo(YesNoValue.YES);
            }
            else
            {
                return new YesNo(YesNoValue.NO);
            }
        }

        /// <summary>
        /// Always writes "yes" or "no", even when the value was parsed from "true" or "false".
        /// </summary>
        public override string ToString()
        {
            switch(Value)
            {
                case YesNoValue.YES:
                    return "yes";
                case YesNoValue.NO:
                    return "no";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Yes/No value"));
            }
        }
		
        /// <summary>
        /// Assumes YES equals true and NO equals false
        /// </summary>
        /// <returns></returns>
        public bool ToBoolean()
        {
			// Same mapping as the implicit bool conversion, including the exception for unnamed
			// values.
			switch(Value)
			{
				case YesNoValue.YES:
					return true;
				case YesNoValue.NO:
					return false;
				default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Yes/No value"));
			}
		}
    }
}
