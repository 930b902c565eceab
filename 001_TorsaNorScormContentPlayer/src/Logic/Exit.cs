/*
 * Wraps an ExitTypeValue read from the enum, its integer code or a vocabulary word, and writes it
 * back as one word. The word parser tries exact words first and then falls back to the first
 * letter, so it accepts loose input.
 */
using System;
using TorsaNor.ScormContentPlayer;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.ScormContentPlayer.Logic
{	
	[Serializable]
	public struct Exit
	{
		
		public ExitTypeValue Value;

		public Exit(ExitTypeValue value)
		{
			this.Value = value;
		}

		public Exit(int value)
		{
			if(Enum.IsDefined(typeof(ExitTypeValue), value))
			{
				Value = (ExitTypeValue) value;
			}
			else
			{
				throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { value.ToString(), "Exit" }));
			}
		}

		public Exit(string vocab)
		{
			switch (vocab.ToLowerInvariant().Trim())
			{
				case "unknown":
                // Text that trims to empty is Unknown, and ToString writes Unknown back as an
                // empty string.
                case "":
					this.Value = ExitTypeValue.Unknown;
					break;
				case "timeout":
				case "time-out":
					this.Value = ExitTypeValue.TimeOut;
					break;
				case "suspend":
					this.Value = ExitTypeValue.Suspend;
					break;
				case "logout":
					this.Value = ExitTypeValue.Logout;
					break;
				case "normal":
					this.Value = ExitTypeValue.Normal;
					break;
				default:
					// This fallback uses the first character of the untrimmed text: "Suspended"
					// gives Suspend and "log-off" gives Logout. Leading spaces before an unlisted
					// word, or any other first letter, reach the exception.
					switch (vocab.Substring(0, 1).ToLowerInvariant())
					{
						case "t":
							this.Value = ExitTypeValue.TimeOut;
							break;
						case "s":
							this.Value = ExitTypeValue.Suspend;
							break;
						case "l":
							this.Value = ExitTypeValue.Logout;
							break;
						case "n":
							this.Value = ExitTypeValue.Normal;
							break;
						default:
							throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { vocab, "Exit" }));
					}
					break;
			}
		}

		public override string ToString()
		{
			string str;

			switch(this.Value)
			{
				case ExitTypeValue.Unknown:
					str = "";
					break;
				case ExitTypeValue.TimeOut:
					str = "time-out";
					break;
				case ExitTypeValue.Suspend:
					str = "suspend";
					break;
				case ExitTypeValue.Logout:
					str = "logout";
					break;
				case ExitTypeValue.Normal:
					str = "normal";
					break;
				// Override has no word of its own; it is written as "suspend" and so reads back as
				// Suspend.
				case ExitTypeValue.Override:
					str = "suspend";
					break;
				default:
					throw new ScormContentPlayerApplicationException(Integration.Implementation.GetString("The value '{0}' is not a valid {1}.", new object[] { Value, "Exit" }));	
			}
			return str;
		}
	}
}
