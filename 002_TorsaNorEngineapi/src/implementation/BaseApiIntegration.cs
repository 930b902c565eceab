using System;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.Engine.api.model;

namespace TorsaNor.Engine.api.implementation
{
    /// <summary>
    /// Intended as a common base for any ApiIntegration implementation that expects many or all of the API functions 
    /// These functions are all functions that have no need to know anything about the external system
    /// </summary>
    /// <remarks>
    /// This integration does not by itself provide a meaningful integration for the Content Player.  It is intended as a base class
    /// from which other integrations can derive.
    /// </remarks>
    public abstract class BaseApiIntegration : DefaultIntegration
    {
        #region Startup Helpers

        /// <summary>
        /// Background queue processors run only when the system database is enabled; without it,
        /// rollup and import postback tasks queued below would have nothing to drain them.
        /// </summary>
        public override void AfterIntegrationLoaded()
        {
            if ( SystemDataAccess.Enabled )
            {
                Integration.StartBackgroundProcessor( new RollupRegistrationQueueProcessor() );
                Integration.StartBackgroundProcessor( new ImportPostbackQueueProcessor() );
            }
        }

        #endregion // Startup Helpers

        #region Rollup Registration Helpers

        /// <summary>
        /// Failures are logged and swallowed so a postback problem never propagates into the rollup
        /// that triggered it.
        /// </summary>
        public override void RollupRegistration( RollupRegistrationData rollup )
        {
            try
            {
                SendRollupRegistration( rollup );
            }
            catch ( Exception e )
            {
                Logger.Error( "Failed to send rollup registration", e );
            }
        }

        // Send Rollup Registration
        // --------------
        private void SendRollupRegistration( RollupRegistrationData rollup )
        {
            var settings = rollup.ExternalReg.GetSettings( rollup.ExternalConfig );

            // An empty URL or the value "noop" in any letter case disables rollup postbacks
            // entirely.
            if ( string.IsNullOrEmpty( settings.ApiRollupRegistrationPostBackUrl ) ||
                 settings.ApiRollupRegistrationPostBackUrl.Equals( "noop", StringComparison.OrdinalIgnoreCase ) )
            {
                return;
            }

            // Mid-session rollups (IsExit false) are skipped unless during-session postbacks are
            // enabled; a null IsExit is treated like an exit and still posts.
            if ( !settings.ApiRollupRegistrationDuringSession && rollup.IsExit != null
                                                              && !rollup.IsExit.Value )
            {
                return;
            }
            // The registration id is stored as its persisted string form so the queued entry can
            // be rebuilt later without the live object.
            var task = new RollupRegistrationQueueEntry
                       {
                           ExternalConfig = rollup.ExternalConfig,
                           ExternalRegistrationId = rollup.ExternalReg.PersistToString( false )
                       };

            // The synchronous setting decides whether the task is processed now or left for the
            // background processor.
            RollupRegistrationQueueProcessor.SubmitTask( task, settings.ApiRollupRegistrationSynchronous );
        }

        #endregion // Rollup Registration Helpers

        #region PENS Helpers
        
        public override void PensPerformPostImportActions( PensPostImportInfo info, ExternalConfiguration config )
        {
            var importResult = new ImportHelper.ImportHelperResult(info.Result);

            ExternalPackageId externalPackageId = null;

            // A package id object is built only when the import produced a serialized one;
            // otherwise null is reported.
            if ( !string.IsNullOrEmpty( importResult.SerializedExternalPackageId ) )
            {
                externalPackageId = GetExternalPackageIdObject();
                externalPackageId.ParseFromString( importResult.SerializedExternalPackageId );
            }

            // The import is reported under a "PENS-" prefix plus the collect request id, for
            // example "PENS-42" for request 42.
            ApiImport.ReportNonApiImportResult(importResult,  "PENS-" + info.CollectRequest.Id, config, externalPackageId);
        }

        #endregion // PENS Helpers

        #region Private Members

        private static readonly ILogger Logger = LoggingFacade.GetLogger( typeof ( ApiIntegration ) );

        #endregion // Private Members
    }
}
