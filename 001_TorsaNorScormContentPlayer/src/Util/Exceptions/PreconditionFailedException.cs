using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
  /// <summary>
  /// Carries a failed precondition (e.g. a conditional update whose expected value did not match) to the caller.
  /// </summary>
  public class PreconditionFailedException : Exception
  {
    public PreconditionFailedException(string message) : base(message)
    {
      // Overriding the default constructor so we can set our own message.
    }
  }
}
