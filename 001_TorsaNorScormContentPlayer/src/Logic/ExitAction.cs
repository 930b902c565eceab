/*
 * Wraps an ExitActionValue that is read from manifest vocabulary words, from an integer code or
 * from the enum, and writes it back as the same vocabulary.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{	
	[Serializable]
	public struct ExitAction
	{
		public ExitActionValue Value;

		public ExitAction(ExitActionValue value)
		{
			this.Value = value;
		}

		public ExitAction(int value)
		{
			if(Enum.IsDefined(typeof(ExitActionValue), value))
			{
				Value = (ExitActionValue) value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "Exit Action" }));
			}
		}

		public ExitAction(string vocab)
		{
			// Matching is exact after lowering and trimming the ends, so inner spacing counts:
			// "Exit,No Confirmation" matches, but "exit, no confirmation" with a space after the
			// comma does not.
			switch (vocab.ToLowerInvariant().Trim())
			{
				case "exit,no confirmation":
					this.Value = ExitActionValue.EXIT_COURSE;
					break;
				case "exit,confirmation":
					this.Value = ExitActionValue.EXIT_COURSE_AFTER_CONFIRM;
					break;
				case "continue":
					this.Value = ExitActionValue.GO_TO_NEXT_SCO;
					break;
				case "message page":
					this.Value = ExitActionValue.DISPLAY_MESSAGE;
					break;
				case "do nothing":
					this.Value = ExitActionValue.DO_NOTHING;
					break;
				default:
					// An unknown word is reported as a ManifestFormatException, while a bad
					// integer or enum value throws ScormContentPlayerApplicationException.
					throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "Exit Action" }));
			}
		}
		
		public override string ToString()
		{
			string str;

			// Each value maps to exactly one word and back, so parsing the result of ToString
			// returns the same value.
			switch(this.Value)
			{
				case ExitActionValue.EXIT_COURSE:
					str = "exit,no confirmation";
					break;
			
				case ExitActionValue.EXIT_COURSE_AFTER_CONFIRM:
					str = "exit,confirmation";
					break;
				case ExitActionValue.GO_TO_NEXT_SCO:
					str = "continue";
					break;
				case ExitActionValue.DISPLAY_MESSAGE:
					str = "message page";
					break;
				case ExitActionValue.DO_NOTHING:
					str = "do nothing";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "Exit Action" }));	
			}

			return str;
		}
	}
}
