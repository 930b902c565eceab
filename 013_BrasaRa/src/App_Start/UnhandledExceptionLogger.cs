/*
 * Passes each unhandled Web API exception, with its message or an empty string, to
 * ExceptionLogging.Log.
 */
using System.Web.Http.ExceptionHandling;
using BrasaRa.DataObjects;

namespace BrasaRa.App_Start
{
  public class UnhandledExceptionLogger : ExceptionLogger
  {
    public override void Log(ExceptionLoggerContext context)
    {
      ExceptionLogging.Log(context.Exception.Message ?? "", context.Exception);
    }
  }
}
