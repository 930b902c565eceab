/*
 * Holds one completion status value and converts it to and from an int, the Completion enum and
 * vocabulary text. Text parsing accepts the lowercase terms that ToString writes, plus a
 * first-letter fallback, so ToString output parses back to the same value. Completion maps both
 * ways for its three members, while Browsed and Not_Attempted fold to UNKNOWN when converted back.
 */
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
	///<summary>Represents the Completion Status</summary>
	[Serializable]
	public struct CompletionStatus
	{
		/// <summary>
		/// The underlying CompletionStatus value.
		/// </summary>
		public CompletionStatusValue Value;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">The CompletionStatus value</param>
		public CompletionStatus(CompletionStatusValue value)
		{
			Value = value;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">The java int value corresponding to an instance of CompletionStatus</param>
		public CompletionStatus(int value)
		{
			// Enum.IsDefined rejects ints that have no matching member, so this path never stores
			// an undefined number in Value.
			if(Enum.IsDefined(typeof(CompletionStatusValue), value))
			{
				Value = (CompletionStatusValue)value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value, "Completion Status"));
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="completion">Completion instance</param>
		public CompletionStatus(Completion completion)
		{
			switch(completion)
			{
				case Completion.COMPLETE:
					Value = CompletionStatusValue.Completed;
					break;
				case Completion.INCOMPLETE:
					Value = CompletionStatusValue.Incomplete;
					break;
				case Completion.UNKNOWN:
					Value = CompletionStatusValue.Unknown;
					break;
				default:
					// Any Completion member other than the three above fails here with an argument
					// exception, not the application exception that the other constructors throw.
					throw new Util.Exceptions.InvalidArgumentException(
						string.Format("The value '{0}' is not a valid {1}.", completion, "Completion Status"));
			}
		}

		/// <summary>
		/// Translate the completion status back into the Completion enum
		/// </summary>
		/// <returns>Completion</returns>
		public Completion ToCompletion()
		{
			switch (Value)
			{
				case CompletionStatusValue.Completed:
					return Completion.COMPLETE;
				case CompletionStatusValue.Incomplete:
					return Completion.INCOMPLETE;
				case CompletionStatusValue.Unknown:
					return Completion.UNKNOWN;
				// Browsed and Not_Attempted have no Completion counterpart and come back as
				// UNKNOWN, so converting them to Completion and back loses them.
				default:
					return Completion.UNKNOWN;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="vocab">The vocabulary term corresponding to an instance of CompletionStatus</param>
		public CompletionStatus(string vocab)
		{
			// Case and outer spaces are ignored, so " Completed " matches "completed".
			var normalized = vocab.ToLowerInvariant().Trim();
			switch (normalized)
			{
				case ("unknown"):
					Value = CompletionStatusValue.Unknown;
					break;
				case ("completed"):
					Value = CompletionStatusValue.Completed;
					break;
				case ("incomplete"):
					Value = CompletionStatusValue.Incomplete;
					break;
				case ("browsed"):
					Value = CompletionStatusValue.Browsed;
					break;
				case ("not attempted"):
				case ("not_attempted"):
					Value = CompletionStatusValue.Not_Attempted;
					break;
				default:
					// Support the old style Completion type strings
					switch (vocab.Substring(0, 1).ToLowerInvariant())
					{
						case ("c"):
							Value = CompletionStatusValue.Completed;
							break;
						case ("i"):
							Value = CompletionStatusValue.Incomplete;
							break;
						case ("b"):
							Value = CompletionStatusValue.Browsed;
							break;
						case ("n"):
							Value = CompletionStatusValue.Not_Attempted;
							break;
						default:
							throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Completion Status"));
					}
					break;
			}
		}

		/// <summary>
		/// ToString override
		/// </summary>
		/// <returns>The String representation of the completion status.</returns>
		public override string ToString()
		{
			string retVal;
			switch(Value)
			{
				case CompletionStatusValue.Unknown:
					retVal = "unknown";
					break;
				case CompletionStatusValue.Completed:
					retVal = "completed";
					break;
				case CompletionStatusValue.Incomplete:
					retVal = "incomplete";
					break;
				case CompletionStatusValue.Browsed:
					retVal = "browsed";
					break;
				case CompletionStatusValue.Not_Attempted:
					// Written with a space; the string constructor accepts both this form and
					// "not_attempted".
					retVal = "not attempted";
					break;
				default:
					// Reached only when Value holds a number outside the enum, for example after
					// direct assignment to the public field.
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Completion Status"));
			}
			return retVal;
		}
	}
}
