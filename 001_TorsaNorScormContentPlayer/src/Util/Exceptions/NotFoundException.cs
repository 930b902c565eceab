using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
  /// <summary>
  /// Carries a "not found" message to the caller.
  /// </summary>
  public class NotFoundException : Exception
  {
    public NotFoundException(string message) : base(message)
    {
      // Overriding the default constructor so we can set our own message.
    }
  }
}
