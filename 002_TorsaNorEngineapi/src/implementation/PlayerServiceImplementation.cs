/*
 * Serves the player endpoints of the API. It exports and deletes a packaged player zip, builds the
 * launch configuration for either a registration or a course, and accepts runtime results the
 * player posts back. Each method creates its helpers per call, and no state is kept between calls
 * apart from the logger field. Configuration building resolves the package and registration
 * identifiers through ScormEngineManager before handing a DeliverRequest to the code generator.
 * Configuration building and result posting both read the current HTTP request and response
 * through HttpUtil.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Nancy;
using TorsaNor.Engine.api.v2;
using TorsaNor.Engine.api.v2.Models;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.Engine.api.implementation
{
    public class PlayerServiceImplementation : PlayerApiService, v2.Modules.PlayerService
    {
        ILogger logger = LoggingFacade.GetLogger(typeof(PlayerServiceImplementation));

        public bool IsGlobalConfigAllowed => true;

        /// <summary>
        /// Reports the one API service interface this class serves, by its full type name.
        /// </summary>
        public List<string> GetApiServiceNames()
        {
            return new List<string>()
            {
                typeof(PlayerApiService).FullName
            };
        }
        
        /// <summary>
        /// The Content-Length header is set on the current response from the export info, so the
        /// response carries the archive size alongside the streamed zip.
        /// </summary>
        public DownloadResponse GetPlayerZip(ExternalConfiguration configuration, string player)
        {
            Exporter exporter = new Exporter();
            DownloadInfo downloadInfo = exporter.ExportPlayer(configuration, player);

            HttpUtil.AddResponseHeader(HttpUtil.GetCurrentResponse(), "Content-Length", downloadInfo.ContentLength.ToString());
            
            return new DownloadResponse(downloadInfo.ZipName, "application/zip", downloadInfo.Stream);
        }

        public void DeletePlayerZip(ExternalConfiguration configuration, string player)
        {
            Exporter exporter = new Exporter();
            exporter.DeletePlayerZip(configuration, player);
        }
        

        /// <summary>
        /// Exactly one of RegistrationId and CourseId must be non-empty; supplying both or neither
        /// throws InvalidArgumentException before any lookup runs.
        /// </summary>
        public PlayerConfigurationResultsSchema BuildPlayerConfiguration(ExternalConfiguration configuration,
            PlayerConfigurationSchema playerConfig)
        {
            if (!string.IsNullOrEmpty(playerConfig.RegistrationId) && !string.IsNullOrEmpty(playerConfig.CourseId))
            {
                throw new InvalidArgumentException("Cannot supply both registrationId and courseId");
            }
            
            if (string.IsNullOrEmpty(playerConfig.RegistrationId) && string.IsNullOrEmpty(playerConfig.CourseId))
            {
                throw new InvalidArgumentException("Need to supply either a registrationId or courseId");
            }

            ExternalRegistrationId externalRegistrationId = null;
            ExternalPackageId externalPackageId = null;
            // Stays -1 on the course path, which is how the result later decides whether to report
            // a registration instance.
            int registrationInstance = -1;

            if (!string.IsNullOrEmpty(playerConfig.RegistrationId))
            {
                externalRegistrationId = ExternalRegistrationId.Create(playerConfig.RegistrationId, true);
                // An explicit Instance takes precedence; otherwise the highest existing instance
                // is used. For example, with no Instance and a maximum of 3, the instance is 3,
                // and 3 is also returned in RegistrationInstance.
                var instance = playerConfig.Instance != null ? (int)playerConfig.Instance : ScormEngineManager
                    .Implementation.GetMaxInstanceId(externalRegistrationId, configuration);
                externalRegistrationId.InstanceId = instance;
                registrationInstance = instance;
                // On this path the package, and so the course version reported below, is derived
                // from the registration rather than supplied by the caller.
                externalPackageId = externalRegistrationId.GetExternalPackageId(configuration);
            }
            else if(!string.IsNullOrEmpty(playerConfig.CourseId))
            {
                externalPackageId = ExternalPackageId.Create(playerConfig.CourseId, true);
                if (!externalPackageId.IsVersionInitialized)
                {
                    //find max version if there isn't one
                    externalPackageId.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(externalPackageId, configuration);
                }
            }

            var playerConfigRequest = new DeliverRequest(configuration,
                playerConfig,
                externalPackageId, 
                externalRegistrationId, 
                HttpUtil.GetCurrentRequest(),
                HttpUtil.GetCurrentResponse());

            var resultSchema = new PlayerConfigurationResultsSchema();
            resultSchema.LegacyData = new DeliverScpRequiredCodeGenerator(playerConfigRequest).GenerateScpRequiredCode();
            if (registrationInstance != -1)
            {
                resultSchema.RegistrationInstance = registrationInstance;
            }
            // Set on both paths, since externalPackageId is non-null after either branch.
            resultSchema.CourseVersion = externalPackageId.VersionId;
            return resultSchema;
        }

        /// <summary>
        /// Instance is required, because Instance.Value on a missing value throws
        /// InvalidOperationException. A missing Sequence becomes -1 and a missing IsExitPlayer
        /// becomes false.
        /// </summary>
        public void PostPlayerResults(ExternalConfiguration configuration, PlayerResultsSchema playerResultsSchema)
        {
            ExternalRegistrationId externalRegistrationId =
                Integration.Implementation.GetExternalRegistrationIdObject();
            externalRegistrationId.ParseFromString(playerResultsSchema.RegistrationId);
            externalRegistrationId.InstanceId = playerResultsSchema.Instance.Value;
            var sequence = playerResultsSchema.Sequence != null ? playerResultsSchema.Sequence.Value : -1;
            ScormRuntimeUpdateRequest runtimeUpdateRequest = new ScormRuntimeUpdateRequest();
            bool isExitPlayer = (playerResultsSchema.IsExitPlayer != null  ? playerResultsSchema.IsExitPlayer.Value : false);
            
            // The text payload is encoded as UTF-8 bytes and wrapped in a stream because Process
            // reads its input as a stream; a null LegacyData makes GetBytes throw
            // ArgumentNullException.
            byte[] byteArray = Encoding.UTF8.GetBytes(playerResultsSchema.LegacyData);
            runtimeUpdateRequest.Process(new MemoryInputStream(byteArray), isExitPlayer, externalRegistrationId, configuration, sequence
                , HttpUtil.GetCurrentRequest(),
                    HttpUtil.GetCurrentResponse(), true
                );
        }
    }
}
