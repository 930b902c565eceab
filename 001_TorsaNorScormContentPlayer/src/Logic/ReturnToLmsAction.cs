/*
 * Wraps a ReturnToLmsActionValue built from the enum, its integer code or a vocabulary word, and
 * writes it back as that word. Unknown input throws ScormContentPlayerApplicationException.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{
	[Serializable]
	public struct ReturnToLmsAction
	{
		public ReturnToLmsActionValue Value;

		public ReturnToLmsAction(ReturnToLmsActionValue value)
		{
			this.Value = value;
		}

		public ReturnToLmsAction(int value)
		{
			// Enum.IsDefined keeps undeclared integers out, so ToString's default branch is
			// reached only through the public field or the enum constructor.
			if(Enum.IsDefined(typeof(ReturnToLmsActionValue), value))
			{
				Value = (ReturnToLmsActionValue) value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value, "ReturnToLmsAction" }));
			}
		}


		public ReturnToLmsAction(string vocab)
		{
			// Only the exact underscore forms match after lowering and trimming; "suspend-all" or
			// "SuspendAll" throws.
			switch (vocab.ToLowerInvariant().Trim())
			{
				case "legacy":
					this.Value = ReturnToLmsActionValue.Legacy;
					break;
				case "suspend_all":
					this.Value = ReturnToLmsActionValue.SuspendAll;
					break;
				case "exit_all":
					this.Value = ReturnToLmsActionValue.ExitAll;
					break;
				case "selectable":
					this.Value = ReturnToLmsActionValue.Selectable;
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "ReturnToLmsAction" }));
			}
		}

		public override string ToString()
		{
			string str;

			// Each word written here is one the string constructor accepts, so a round trip keeps
			// the value.
			switch(this.Value)
			{
				case ReturnToLmsActionValue.Legacy:
					str = "legacy";
					break;
				case ReturnToLmsActionValue.SuspendAll:
					str = "suspend_all";
					break;
				case ReturnToLmsActionValue.ExitAll:
					str = "exit_all";
					break;
				case ReturnToLmsActionValue.Selectable:
					str = "selectable";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "ReturnToLmsAction" }));
			}
			return str;
		}
	}
}
