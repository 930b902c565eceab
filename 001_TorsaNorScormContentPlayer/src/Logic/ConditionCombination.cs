using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace TorsaNor.ScormContentPlayer.Logic
{
	/// <summary>
	/// The Condition Combination element describes whether (true) or not (false) a sequencing rule 
	/// evaluates its set of conditions using either the Boolean ALL operator or the Boolean ANY operator.
	/// </summary>
	[Serializable]
	public struct ConditionCombination
	{
		/// <summary>
		/// The underlying ConditionCombination value.
		/// </summary>
		public ConditionCombinationValue Value;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">The ConditionCombination value</param>
		public ConditionCombination(ConditionCombinationValue value)
		{
			Value = value;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">The java int corresponding to an instance of ConditionCombination</param>
		public ConditionCombination(int value)
		{
			if(Enum.IsDefined(typeof(ConditionCombinationValue), value))
			{
				Value = (ConditionCombinationValue)value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value.ToString(), "Condition Combination"));
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="vocab">The vocabulary term corresponding to an instance of ConditionCombination</param>
		public ConditionCombination(string vocab)
		{
            // Only case and surrounding whitespace are normalized.
            switch (vocab.ToLowerInvariant().Trim())
			{
				case ("all"):
					Value = ConditionCombinationValue.ALL;
					break;
				case ("any"):
					Value = ConditionCombinationValue.ANY;
					break;
				default:
					throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Condition Combination"));
			}
		}

		/// <summary>
		/// ToString override
		/// </summary>
		/// <returns>The String representation of the condition combination.</returns>
		public override String ToString()
		{
			string retVal;
			switch(Value)
			{
				// The output is title case, and the string constructor reads it back
				// case-insensitively.
				case ConditionCombinationValue.ALL:
					retVal = "All";
					break;
				case ConditionCombinationValue.ANY:
					retVal = "Any";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Condition Combination"));
			}
			return retVal;
		}
	}
}
