using System;

namespace TorsaNor.ScormContentPlayer.Util.Exceptions
{
  /// <summary>
  /// Carries a validation failure message.
  /// </summary>
  public class ValidationException : Exception
  {
    public ValidationException(string message) : base(message)
    {
      // Overriding the default constructor so we can set our own message.
    }
  }
}
