using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
  /// <summary>
  /// Carries a conflict message to the caller.
  /// </summary>
  public class ConflictException : Exception
  {
    public ConflictException(string message) : base(message)
    {
      // Overriding the default constructor so we can set our own message.
    }
  }
}
