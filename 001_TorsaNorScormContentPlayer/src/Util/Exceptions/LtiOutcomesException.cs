using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
  /// <summary>
  /// Carries a message for LTI outcomes failures.
  /// </summary>
  internal class LtiOutcomesException : Exception
  {
    public LtiOutcomesException(string message) : base(message)
    {
      // Overriding the default constructor so we can set our own message.
    }
  }
}
