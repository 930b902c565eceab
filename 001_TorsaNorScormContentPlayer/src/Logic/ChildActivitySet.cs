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
	///<summary>Represents the Child Activity Set</summary>
	[Serializable]
	public struct ChildActivitySet
	{
		/// <summary>
		/// The underlying ChildActivitySet value.
		/// </summary>
		public ChildActivitySetValue Value;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">The ChildActivitySet value</param>
		public ChildActivitySet(ChildActivitySetValue value)
		{
			Value = value;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="value">The java int value corresponding to an instance of ChildActivitySet</param>
		public ChildActivitySet(int value)
		{
			// Rejects integers that do not match a defined enum member, so Value is never an
			// undefined number.
			if(Enum.IsDefined(typeof(ChildActivitySetValue), value))
			{
				Value = (ChildActivitySetValue)value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", value, "Child Activity Set"));
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="vocab">The vocabulary term corresponding to an instance of ChildActivitySet</param>
		public ChildActivitySet(string vocab)
		{
			// Case and spaces are ignored, so "At Least Count" and "atLeastCount" both match.
			switch(vocab.ToLowerInvariant().Replace(" ", ""))
			{
				case ("all"):
					Value = ChildActivitySetValue.ALL;
					break;
				case ("any"):
					Value = ChildActivitySetValue.ANY;
					break;
                case ("none"):
					Value = ChildActivitySetValue.NONE;
					break;
				case ("atleastcount"):
					Value = ChildActivitySetValue.AT_LEAST_COUNT;
					break;
				case ("atleastpercent"):
					Value = ChildActivitySetValue.AT_LEAST_PERCENT;
					break;
				default:
					// A bad vocabulary term throws ManifestFormatException, unlike the int
					// constructor above. Callers parsing manifests may catch only this type.
					throw new ManifestFormatException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", vocab, "Child Activity Set"));
			}
		}

		/// <summary>
		/// ToString override
		/// </summary>
		/// <returns>The String representation of the child activity set.</returns>
		public override String ToString()
		{
			// The output uses spaced title case, which the string constructor reads back to the
			// same value.
			string retVal;
			switch(Value)
			{
				case ChildActivitySetValue.ALL:
					retVal = "All";
					break;
				case ChildActivitySetValue.ANY:
					retVal = "Any";
					break;
                case ChildActivitySetValue.NONE:
					retVal = "None";
					break;
				case ChildActivitySetValue.AT_LEAST_COUNT:
					retVal = "At Least Count";
					break;
				case ChildActivitySetValue.AT_LEAST_PERCENT:
					retVal = "At Least Percent";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", Value, "Child Activity Set"));
			}
			return retVal;
		}
	}
}
