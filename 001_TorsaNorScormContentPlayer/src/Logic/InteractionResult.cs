/*
 * Holds an interaction result: either one of the fixed words, or a real number kept in
 * NumericValue with Value set to Real. Text is parsed as a word first, then as a number, then by
 * its first letter. ToString writes the word or the number, and the int cast gives the enum code.
 * Values shown in error messages pass through LogRedactor.Redact.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public struct InteractionResult
	{
		public InteractionResultValue Value;
		public double NumericValue;

		public InteractionResult(InteractionResult other)
		{
			this.Value = other.Value;
			this.NumericValue = other.NumericValue;
		}

		public InteractionResult(InteractionResultValue value, double numericValue)
		{
			this.Value = value;
			this.NumericValue = numericValue;
		}

		public InteractionResult(int value, double numericValue)
		{
			if(Enum.IsDefined(typeof(InteractionResultValue), value))
			{
				Value = (InteractionResultValue) value;
				NumericValue = numericValue;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { LogRedactor.Redact((object)value), "Interaction Result" }));
			}
		}

		/// <summary>
		/// A stored result whose parts may be absent: no value reads as 0, no numeric value as 0.
		/// </summary>
		public InteractionResult(int? value, double? numericValue)
			: this(value ?? 0, numericValue ?? 0)
		{
		}

		public InteractionResult(string vocab)
		{
			// Word results keep Double.MinValue here as a marker that no number was given; only a
			// numeric string replaces it.
			this.NumericValue = Double.MinValue;
			switch (vocab.ToLowerInvariant().Trim())
			{
				case "correct":
					this.Value = InteractionResultValue.Correct;
					break;
				case "incorrect":
					this.Value = InteractionResultValue.Incorrect;
					break;
				case "unanticipated":
					this.Value = InteractionResultValue.Unanticipated;
					break;
				case "neutral":
					this.Value = InteractionResultValue.Neutral;
					break;
				default:
					// A new NumberFormatInfo is culture-independent, so "0.75" gives Real with
					// 0.75 whatever the thread culture. NumberStyles.Any also admits signs,
					// exponents and group separators.
					if(ParserUtil.IsValidDouble(vocab, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo()))
					{
						this.Value = InteractionResultValue.Real;
						this.NumericValue = Double.Parse(vocab, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo());
					}
					else
					{
						// As a last resort this uses the first character of the untrimmed text:
						// "wrong" maps to Incorrect through "w", and "Correctly" maps to Correct.
						// Any other first letter throws.
						switch (vocab.Substring(0,1).ToLowerInvariant())
						{
							case "c":
								this.Value = InteractionResultValue.Correct;
								break;
							case "w":
								this.Value = InteractionResultValue.Incorrect;
								break;
							case "u":
								this.Value = InteractionResultValue.Unanticipated;
								break;
							case "n":
								this.Value = InteractionResultValue.Neutral;
								break;
							default:
								throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { LogRedactor.Redact(vocab), "Interaction Result" }));
						}
					}
					break;
			}
		}

		public override string ToString()
		{
			string str;
			switch(this.Value)
			{
				case InteractionResultValue.Correct:
					str = "correct";
					break;
				case InteractionResultValue.Incorrect:
					str = "incorrect";
					break;
				case InteractionResultValue.Unanticipated:
					str = "unanticipated";
					break;
				case InteractionResultValue.Neutral:
					str = "neutral";
					break;
				case InteractionResultValue.Real:
					// Invariant culture keeps the decimal point, so 0.75 is written as "0.75" and
					// parses back through the numeric branch.
					str = this.NumericValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
					break;
				case InteractionResultValue.Undefined:
					str = "";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { LogRedactor.Redact((object)this.Value), "Interaction Result" }));
			}
			return str;
		}

		/// <summary>
		/// Undefined maps to int.MinValue; every other result gives its enum code, so for Real the
		/// number itself is dropped.
		/// </summary>
		public static explicit operator int(InteractionResult ir)
		{
			return ir.Value == InteractionResultValue.Undefined ? int.MinValue : (int)ir.Value;
		}
	}
}
