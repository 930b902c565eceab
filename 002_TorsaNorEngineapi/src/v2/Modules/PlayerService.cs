/*
 * Declares the v2 player operations: building a player configuration, posting player results, and
 * fetching or deleting a player zip named by a player string. Each of them takes the engine's
 * ExternalConfiguration first.
 */
using System;
using Newtonsoft.Json;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;

namespace TorsaNor.Engine.api.v2.Modules
{
    #region Service Interface

    public interface PlayerService
    {
        PlayerConfigurationResultsSchema BuildPlayerConfiguration(ExternalConfiguration configuration,
            PlayerConfigurationSchema PlayerConfigurationSchema);
        void DeletePlayerZip(ExternalConfiguration configuration,
            String player);
        implementation.DownloadResponse GetPlayerZip(ExternalConfiguration configuration,
            String player);
        void PostPlayerResults(ExternalConfiguration configuration,
            PlayerResultsSchema PlayerResultsSchema);
    }

    #endregion

}
