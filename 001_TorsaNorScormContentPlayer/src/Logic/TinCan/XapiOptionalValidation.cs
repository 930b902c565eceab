/*
 * Runs a condition check that either throws a prepared exception or only logs it, depending on
 * whether one named xAPI validation is enabled. The settings constructor looks the validation up
 * in the tenant's XapiValidations and passes the result to the bool constructor. Callers then call
 * Check as often as needed.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan
{

    /// <summary>
    /// If the validation described by `validation` has not been explicitly
    ///         disabled by the partner's settings, then throw failureException
    /// </summary>
    public class XapiOptionalValidation
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(XapiOptionalValidation));

        private bool enabled;
        private XapiValidation validation;
        private Exception failureException;

        /// <summary>
        /// Enabled is true only when this validation is set in the tenant's XapiValidations.
        /// </summary>
        public XapiOptionalValidation(ITenantSettings settings, XapiValidation validation, Exception failureException) 
            : this(settings.XapiValidations.IsSet(validation), validation, failureException) { }

        public XapiOptionalValidation(bool enabled, XapiValidation validation, Exception failureException)
        {
            this.enabled = enabled;
            this.validation = validation;
            this.failureException = failureException;
        }

        public void Check(bool condition)
        {
            if (!condition)
            {
                if (enabled)
                {
                    // The caller builds the exception once, so every failed check throws that same
                    // instance.
                    throw failureException;
                }
                else
                {
                    // When the validation is disabled, a failed check is only logged at debug
                    // level and execution continues.
                    Logger.Debug(string.Format("XApiOptionalValidationHandler suppressed check {0}, would have failed with: {1}", validation, failureException.Message), failureException);
                }
            }
        }            
    }
}
