using System;

namespace TorsaNor.ScormContentPlayer.Logic.Dispatch
{
	/// <summary>
	/// Carries no message or data; the exception type alone signals the condition.
	/// </summary>
	[Serializable]
	public class DispatchClosedException : ApplicationException
	{
		public DispatchClosedException() { }
	}
}
