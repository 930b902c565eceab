namespace Velviro.DataAccess
{
    /// <summary>The application's log under the name Startup and the start code use (see Profiscience.DataAccess.Logger).</summary>
    public class Logger : Profiscience.DataAccess.Logger
    {
    }
}
