/*
 * Wraps a CreditTypeValue so it can be built from the enum, from its integer code or from a
 * vocabulary word, and turned back into one word. Input that matches no value throws
 * ScormContentPlayerApplicationException with a localized message.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public struct Credit
	{
		public CreditTypeValue Value;

		public Credit(CreditTypeValue value)
		{
			this.Value = value;
		}

		public Credit(int value)
		{
			// Enum.IsDefined rejects any integer that is not a declared member, so the cast below
			// never produces an unnamed value.
			if(Enum.IsDefined(typeof(CreditTypeValue), value))
			{
				Value = (CreditTypeValue) value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "Credit" }));
			}
		}

		public Credit(string vocab)
		{
			// Case and outer spaces are ignored, so " No_Credit " gives NoCredit; a null vocab
			// throws before the switch is reached.
			switch(vocab.ToLowerInvariant().Trim())
			{
				case "credit":
					this.Value = CreditTypeValue.Credit;
					break;
				case "no_credit":
				case "nocredit":
				case "no-credit":
					this.Value = CreditTypeValue.NoCredit;
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "Credit" }));
			}		
		}


		public override string ToString()
		{
			string str;

			switch(this.Value)
			{
				case CreditTypeValue.Credit:
					str = "credit";
					break;
				// NoCredit is written as "no-credit" whichever of the three accepted spellings it
				// was read from.
				case CreditTypeValue.NoCredit:
					str = "no-credit";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { this.Value, "Credit" }));					
			}
			return str;
		}
	}
}
