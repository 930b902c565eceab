using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorsaNor.Engine.api.v2.Modules
{
    /// <summary>
    /// Version two of the about contract; here times are typed NodaTime values instead of strings.
    /// </summary>
    public interface AboutService
    {
        /// <summary>
        /// Get information about the SCORM Engine application
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        AboutSchema GetAbout(ExternalConfiguration configuration );


        /// <summary>
        /// Get information about the users of the system
        /// </summary>
        [ExcludeFromCodeCoverage] // Totally generated interface
        UserCountSummarySchema GetUserCount(ExternalConfiguration configuration, System.Nullable<NodaTime.ZonedDateTime> since  = null, System.Nullable<NodaTime.ZonedDateTime> until  = null );

    }
}
