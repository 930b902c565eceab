/*
 * Wraps an InteractionTypeValue and converts it to and from the forms it is stored and exchanged
 * in: enum numbers, loosely written vocabulary strings, database nulls, and the hyphenated words
 * ToString writes back. Every constructor that can receive an unknown value routes to the int or
 * string constructor. Those two throw ScormContentPlayerApplicationException with text obtained
 * through Integration.Implementation.GetString.
 */
using System;

namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// The type of a runtime interaction (cmi.interactions.n.type), as its InteractionTypeValue.
	/// </summary>
	[Serializable]
	public struct InteractionType
	{
		public InteractionTypeValue Value;

		public InteractionType(InteractionTypeValue value)
		{
			this.Value = value;
		}

		public InteractionType(int value)
		{
			// Only numbers that are named members of InteractionTypeValue are accepted; any other
			// number throws instead of being kept as an unnamed enum value.
			if (Enum.IsDefined(typeof(InteractionTypeValue), value))
			{
				Value = (InteractionTypeValue) value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "InteractionType" }));
			}
		}

		/// <summary>
		/// Reads a stored value: an enum number, a vocabulary string, or null (Undefined).
		/// </summary>
		public InteractionType(object value)
		{
			if (value == null || value is DBNull)
			{
				Value = InteractionTypeValue.Undefined;
			}
			else if (value is string)
			{
				Value = new InteractionType((string) value).Value;
			}
			else
			{
				// Any other value, such as a boxed long or short, goes through Convert.ToInt32 and
				// then the checking int constructor.
				Value = new InteractionType(Convert.ToInt32(value)).Value;
			}
		}

		/// <summary>
		/// Reads a vocabulary string; when strict is false an unknown word gives Undefined instead of
		/// an error.
		/// </summary>
		public InteractionType(string vocab, bool strict)
		{
			try
			{
				Value = new InteractionType(vocab).Value;
			}
			catch (ScormContentPlayerApplicationException)
			{
				if (strict)
				{
					throw;
				}
				Value = InteractionTypeValue.Undefined;
			}
		}

		public static explicit operator int(InteractionType type)
		{
			return (int) type.Value;
		}

		public InteractionType(string vocab)
		{
			// Input is lower-cased, trimmed and stripped of '-' and '_', so 'True-False',
			// 'true_false' and ' TRUEFALSE ' all give TrueFalse, and null or blank gives
			// Undefined. Spaces inside the word are kept, so 'fill in' is refused.
			switch ((vocab ?? "").ToLowerInvariant().Trim().Replace("-", "").Replace("_", ""))
			{
				case "":
				case "undefined":
					Value = InteractionTypeValue.Undefined;
					break;
				case "truefalse":
					Value = InteractionTypeValue.TrueFalse;
					break;
				case "choice":
					Value = InteractionTypeValue.Choice;
					break;
				case "fillin":
					Value = InteractionTypeValue.FillIn;
					break;
				case "longfillin":
					Value = InteractionTypeValue.LongFillIn;
					break;
				case "likert":
					Value = InteractionTypeValue.Likert;
					break;
				case "matching":
					Value = InteractionTypeValue.Matching;
					break;
				case "performance":
					Value = InteractionTypeValue.Performance;
					break;
				case "sequencing":
					Value = InteractionTypeValue.Sequencing;
					break;
				case "numeric":
					Value = InteractionTypeValue.Numeric;
					break;
				case "other":
					Value = InteractionTypeValue.Other;
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "InteractionType" }));
			}
		}

		public override string ToString()
		{
			// Writes the hyphenated vocabulary words, which the string constructor reads back to
			// the same value, e.g. FillIn gives 'fill-in', normalized to 'fillin', giving FillIn
			// again. Undefined becomes the empty string, which also reads back as Undefined.
			switch (Value)
			{
				case InteractionTypeValue.Undefined: return "";
				case InteractionTypeValue.TrueFalse: return "true-false";
				case InteractionTypeValue.Choice: return "choice";
				case InteractionTypeValue.FillIn: return "fill-in";
				case InteractionTypeValue.LongFillIn: return "long-fill-in";
				case InteractionTypeValue.Likert: return "likert";
				case InteractionTypeValue.Matching: return "matching";
				case InteractionTypeValue.Performance: return "performance";
				case InteractionTypeValue.Sequencing: return "sequencing";
				case InteractionTypeValue.Numeric: return "numeric";
				case InteractionTypeValue.Other: return "other";
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "InteractionType" }));
			}
		}
	}
}
