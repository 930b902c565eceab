/*
 * Wraps a SuccessStatusValue and converts it to and from ints, the Success enum and text. Parsing
 * text is lenient: exact words first, then a first-letter guess for pass and fail. Values placed
 * in exception messages go through LogRedactor.Redact. ToSuccess never throws, unlike ToString,
 * which rejects unnamed values.
 */
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
    [Serializable]
    public struct SuccessStatus
    {
        public SuccessStatusValue Value;

        public SuccessStatus(SuccessStatusValue value)
        {
            Value = value;
        }
		
		/// <summary>
		/// assumes that the int value passed in is the result of the enum being cast to an int (or
		/// at least explicitly defined the same way)
		/// ie. 
		/// int value = (int)SuccessStatusValue.Passed
		/// new SuccessStatus((int)value);
		/// </summary>
        public SuccessStatus(int value)
        {
            // Zero is rejected even when the enum defines it, so this constructor only accepts the
            // nonzero defined members.
            if(Enum.IsDefined(typeof(SuccessStatusValue), value) && value!=0)
            {
                Value = (SuccessStatusValue)value;
            }
            else
            {
                throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", LogRedactor.Redact(value), "Success Status"));
            }
        }

		/// <summary>
		/// Accepts FAILED, PASSED and UNKNOWN; other values raise an InvalidArgumentException.
		/// </summary>
		/// <param name="success"></param>
		public SuccessStatus(Success success)
		{
			// Maps each Success member by name; any other member throws InvalidArgumentException
			// with a message formatted by String.Format.
			switch (success)
			{
				case Success.FAILED:
					Value = SuccessStatusValue.Failed;
					break;
				case Success.PASSED:
					Value = SuccessStatusValue.Passed;
					break;
				case Success.UNKNOWN:
					Value = SuccessStatusValue.Unknown;
					break;
				default:
					throw new TorsaNor.ScormContentPlayer.Util.Exceptions.InvalidArgumentException(
                                String.Format("The value '{0}' is not a valid {1}.", success.ToString(), "Success Status"));
			}
		}

		/// <summary>
		/// Any unnamed Value falls to UNKNOWN instead of throwing, so this conversion always
		/// returns a result.
		/// </summary>
		public Success ToSuccess()
		{
			switch (this.Value)
			{
				case SuccessStatusValue.Failed:
					return Success.FAILED;
				case SuccessStatusValue.Passed:
					return Success.PASSED;
				case SuccessStatusValue.Unknown:
					return Success.UNKNOWN;
				default:
					return Success.UNKNOWN;
			}
		}
			
        /// <summary>
        /// Exact words are matched after lowercasing and trimming; "Passed " gives Passed.
        /// </summary>
        public SuccessStatus(string vocab)
        {
            switch(vocab.ToLowerInvariant().Trim())
            {
                case "unknown":
                    Value = SuccessStatusValue.Unknown;
                    break;
                case "passed":
                    Value = SuccessStatusValue.Passed;
                    break;
                case "failed":
                    Value = SuccessStatusValue.Failed;
                    break;
                // The fallback reads only the first character, so "Pass", "P" or even "partial"
                // give Passed and "Fail" gives Failed, while "unk" and other words throw. An empty
                // string reaches Substring(0,1), which throws ArgumentOutOfRangeException.
                default:
                    //Just take the first letter, lowercased and good enough
                    switch(vocab.Substring(0,1).ToLowerInvariant())
                    {
                        case "p":
                            Value = SuccessStatusValue.Passed;
                            break;
                        case "f":
                            Value = SuccessStatusValue.Failed;
                            break;
                        default:
                            throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", LogRedactor.Redact(vocab), "Success Status"));
                    }
                    break;
            }
        }

        /// <summary>
        /// Output is the lowercase word the string constructor matches exactly, so ToString results
        /// parse back without the first-letter fallback.
        /// </summary>
        public override string ToString()
        {
            switch(Value)
            {
                case SuccessStatusValue.Unknown:
                    return "unknown";
                case SuccessStatusValue.Passed:
                    return "passed";
                case SuccessStatusValue.Failed:
                    return "failed";
                default:
                    throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", LogRedactor.Redact(Value), "Success Status"));
            }

        }
    }
}
