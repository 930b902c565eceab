using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// Version two health check returning a ping schema.
    /// </summary>
    public interface PingService
    {
        /// <summary>
        /// Ping the SCORM Engine Application with a GET request
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        PingSchema Ping(ExternalConfiguration configuration );

    }
}
