/*
 * Throws ArgumentException carrying the caller's message when the given argument is null.
 */
namespace TorsaNor.Engine.api.implementation{
  public class Preconditions  {
    public static void IsNotNull(object parameter, string message){
      if (parameter == null)
      {
        throw new System.ArgumentException(message);
      }
    }

  }

}
