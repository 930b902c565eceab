/*
 * Wraps an EntryTypeValue built from the enum, its integer code or a vocabulary word, and writes
 * it back as one word. Input matching no value throws ScormContentPlayerApplicationException.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public struct Entry
	{
		public EntryTypeValue Value;

		public Entry(EntryTypeValue value)
		{
			this.Value = value;
		}

		public Entry(int value)
		{
			if(Enum.IsDefined(typeof(EntryTypeValue), value))
			{
				Value = (EntryTypeValue) value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "Entry" }));
			}
		}

		public Entry(string vocab)
		{
			switch (vocab.ToLowerInvariant().Trim())
			{
				case "resume":
					this.Value = EntryTypeValue.Resume;
					break;
				// Three spellings of ab-initio are accepted; ToString writes only the hyphenated
				// one.
				case "ab-initio":
				case "ab_initio":
				case "abinitio":
					this.Value = EntryTypeValue.AbInitio;
					break;
				case "other":
                // Empty text, or text that trims to empty, counts as Other, which matches ToString
                // writing Other as an empty string.
                case "":
					this.Value = EntryTypeValue.Other;
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "Entry" }));
			}
		}

		public override string ToString()
		{
			string str;

			switch(this.Value)
			{
				case EntryTypeValue.AbInitio:
					str = "ab-initio";
					break;
				case EntryTypeValue.Resume:
					str = "resume";
					break;
				// As a result, "other" read in comes back out as "" and not as "other".
				case EntryTypeValue.Other:
					str = "";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "Entry" }));	
			}
			return str;
		}
	}
}
