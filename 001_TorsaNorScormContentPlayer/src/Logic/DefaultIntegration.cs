//Disable XML comment warnings
#pragma warning disable 1591
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using log4net;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Api;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage;
using TorsaNor.ScormContentPlayer.Logic.Encryption;
using TorsaNor.ScormContentPlayer.Logic.Helpers;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.OAuth;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Documents;
using TorsaNor.ScormContentPlayer.Logic.TinCan.EngineIntegration;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Implementation;
using TorsaNor.ScormContentPlayer.Logic.TinCan.OAuth;
using TorsaNor.ScormContentPlayer.Logic.TinCan.Permissions;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10;
using TorsaNor.ScormContentPlayer.Logic.Utilities;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Collections;
using TorsaNor.ScormContentPlayer.Util.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic
{
    /// <summary>
    /// This class defines the default behavior for an integration.
    /// </summary>
    public abstract class DefaultIntegration
    {
        #region Member Variables

        private const string scopeRequestPens = "pens:collect";

        /// <summary>
        /// Logging object
        /// </summary>
        private static readonly ILogger Logger;

        private string scriptsUrl;

        #endregion

        #region Creation and Destruction

        protected DefaultIntegration()
        {
        }

        private readonly ConcurrentDictionary<string, string> _defaultConfigValues = new ConcurrentDictionary<string, string>();

        static DefaultIntegration()
        {
            Logger = LoggingFacade.GetLogger(typeof(DefaultIntegration));
            AuthScopeHelper.StoreValidScope(scopeRequestPens);
        }

        #endregion

        #region Public Methods

        public abstract void RollupRegistration(RollupRegistrationData rollup);

        public abstract ExternalConfiguration GetExternalConfigurationObject();

        public abstract ExternalPackageId GetExternalPackageIdObject();

        public abstract ExternalRegistrationId GetExternalRegistrationIdObject();

        public virtual void AfterIntegrationLoaded()
        {

        }

        public virtual void ModifyRequestLoggingPayload(RequestLoggingPayload payload)
        {

        }

        public virtual bool SaveClientDebugLogs(ExternalConfiguration externalConfig)
        {
            return false;
        }

        public virtual string GetConnectionString(ExternalConfiguration externalConfig)
        {
            return externalConfig.Settings.TenantDatabaseConnectionString;
        }

        public virtual string GetString(string name, params object[] substitutionArgs)
        {
            return GetString(name, null, substitutionArgs);
        }

        public virtual string GetString(string name, ExternalConfiguration externalConfig, params object[] substitutionArgs)
        {
            var appStringsManager = GetAppStringsManager();
            if (appStringsManager == null)
            {
                return GetDefaultString(name, substitutionArgs);
            }

            var stringFromManager = appStringsManager.GetString(name);
            // An empty string from the custom manager is treated as missing, so the default
            // strings are used for it.
            if (stringFromManager == null || stringFromManager.Length == 0)
            {
                return GetDefaultString(name, substitutionArgs);
            }

            return GetStringFromManager(name, appStringsManager, substitutionArgs);
        }

        private string GetDefaultString(string name, params object[] substitutionArgs)
        {
            return GetStringFromManager(name, GetDefaultAppStringsManager(), substitutionArgs);
        }

        private static string GetStringFromManager(string name, ResourceManager manager, params object[] substitutionArgs)
        {
            var retval = manager.GetString(name);
            // A missing or empty resource falls back to the key itself, so the name doubles as the
            // default English text.
            if (retval == null || retval.Length == 0)
            {
                retval = name;
            }
            if (substitutionArgs != null)
            {
                for (var i = 0; i < substitutionArgs.Length; i++)
                {
                    // Placeholders are replaced by position, and a null argument is written as the
                    // text "null". For example, "{0} of {1}" with 3 and null gives "3 of null".
                    retval = retval.Replace("{" + i + "}", (substitutionArgs[i] ?? "null").ToString());
                }
            }
            return retval;
        }

        public virtual ResourceManager GetAppStringsManager()
        {
            return null;
        }

        private static ResourceManager defaultAppStringsManager;

        /// <summary>
        /// The double-checked lock creates the shared resource manager once even when several
        /// threads call this at the same time.
        /// </summary>
        private static ResourceManager GetDefaultAppStringsManager()
        {
            if (defaultAppStringsManager == null)
            {
                lock (typeof(DefaultIntegration))
                {
                    if (defaultAppStringsManager == null)
                    {
                        defaultAppStringsManager = new ResourceManager("TorsaNor.ScormContentPlayer.Logic.Resources.AppStrings",
                            Assembly.GetExecutingAssembly());
                    }
                }
            }

            return defaultAppStringsManager;
        }

        /// <summary>
        /// Sets the current thread's culture according to CultureHelper conventions
        /// </summary>
        /// <param name="request"></param>
        public virtual void SetCulture(HttpRequest request)
        {
            var helper = ParameterHelperFactory.Create(request, true, false, true);
            var thingy = helper.GetParamValue(HttpParameters.CC);
            var success = false;
            // The explicit culture code parameter takes precedence; if it is absent or invalid,
            // the first browser language is tried, and if that also fails the neutral culture is
            // used.
            if (thingy != null && thingy.Length > 0)
            {
                thingy = AppendDefaultCountryCodeIfNecessary(thingy);

                try
                {
                    CultureHelper.SetCurrentThreadToCultureCode(thingy);
                    success = true;
                }
                catch (Exception e)
                {
                    Logger.Info("Unable to use specified culture code, culture not set: " + thingy, e);
                    success = false;
                }
            }

            if (!success)
            {
                try
                {
                    var codes = HttpUtil.GetUserLanguages(request);
                    if (codes != null && codes.Length > 0)
                    {
                        thingy = codes[0];
                        thingy = AppendDefaultCountryCodeIfNecessary(thingy);
                        CultureHelper.SetCurrentThreadToCultureCode(thingy);
                    }
                    else
                    {
                        CultureHelper.SetCurrentThreadToNeutralCuture();
                    }
                }
                catch (Exception e)
                {
                    Logger.Info("Unable to determine / set culture", e);
                    CultureHelper.SetCurrentThreadToNeutralCuture();
                }
            }
        }

        protected static string AppendDefaultCountryCodeIfNecessary(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return code;
            }

            code = code.ToLowerInvariant();

            // Bare language codes are widened to a default region, and two Spanish regions map to
            // es-mx. The input is lowercased first, so "JA" gives "ja-jp".
            switch (code)
            {
                case "ar":
                    return "ar-sa";

                case "cy":
                    return "cy-gb";

                case "da":
                    return "da-dk";

                case "ja":
                    return "ja-jp";

                case "pt":
                    return "pt-br";

                case "sv":
                    return "sv-se";

                case "zh":
                    return "zh-cn";

                case "ind":
                    return "id-id";

                case "es-ar":
                case "es-co":
                    return "es-mx";

                default:
                    return code;
            }
        }
        /// <summary>
        /// Gets the value of the configuration setting.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        public virtual string GetConfigurationSetting(string settingName)
        {
            var value = ScormEngineConfiguration.GetSetting(settingName);

            if (value == null)
            {
                throw new FlowControlException(GetString("Could not find the configuration setting '{0}'. Check that it exists in all required configuration files for your platform (i.e. web.config for .NET and scormengine.properties for Java).", settingName));
            }

            return value;
        }
        /// <summary>
        /// Gets the value of the configuration setting or a default value.
        /// </summary>
        /// <param name="settingName">Name of the setting.</param>
        /// <param name="defaultValue">Default value that will be given if no setting can be found for the given name.</param>
        public string GetConfigurationSetting(string settingName,
                                                     string defaultValue)
        {
            if (settingName == null)
            {
                throw new ArgumentNullException("settingName");
            }

            if (defaultValue == null)
            {
                throw new ArgumentNullException("defaultValue");
            }

            // A cached default is returned without checking configuration again, so a setting
            // added later is not seen until the process restarts. Real values are not cached and
            // are looked up each time.
            if (_defaultConfigValues.ContainsKey(settingName))
            {
                return _defaultConfigValues[settingName];
            }

            string val;
            try
            {
                val = GetConfigurationSetting(settingName);
            }
            catch (ScormContentPlayerApplicationException)
            {
                _defaultConfigValues.GetOrAdd(settingName, defaultValue);
                return defaultValue;
            }
            return val;
        }



        /// <summary>
        /// Sends the provided set of name/value pairs in an email message to
        /// support.  Note that because this is intended for support, there is no
        /// direct path for a user to provide a name/value pair.
        /// </summary>
        public virtual void SendToSupport(IDictionary nameValuePairs, ExternalConfiguration externalConfig)
        {
            throw new NotImplementedException("Not Implemented in the default Integration.  Override this method in your own Integration class with functionality of your choice.");
        }

        #endregion

        #region LaunchSetting Defaults

        public virtual YesNo DefaultShowFinishButton(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return !singleSco ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultShowCloseItem(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            if (singleSco)
            {
                return new YesNo(YesNoValue.NO);
            }

            return learningStandard.IsCmi5() ? new YesNo(YesNoValue.NO) : new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultShowHelp(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return !singleSco ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultShowProgressBar(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return (singleSco || learningStandard.IsScorm2004() || learningStandard.IsAICC())
                ? new YesNo(YesNoValue.NO)
                : new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultUseMeasureProgressBar(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return learningStandard.Is20044thOrGreater()
                ? new YesNo(YesNoValue.YES)
                : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultShowCourseStructure(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return !singleSco ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultCourseStructureStartsOpen(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return !singleSco ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultShowNavBar(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return !singleSco ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultShowTitleBar(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return !singleSco ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultEnableFlowNav(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return (singleSco || learningStandard.IsAICC()) ? new YesNo(YesNoValue.NO) : new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultEnableChoiceNav(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return !singleSco ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual int DefaultDesiredWidth(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return singleSco ? 960 : 660;
        }

        public virtual int DefaultDesiredHeight(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return 600;
        }

        public virtual YesNo DefaultDesiredFullScreen(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual int DefaultCourseStructureWidth(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return singleSco ? 0 : 300;
        }

        public virtual LaunchType DefaultScoLaunchType(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return (singleSco || learningStandard.IsAICC())
                ? new LaunchType(LaunchTypeValue.NEW_WINDOW)
                : new LaunchType(LaunchTypeValue.FRAMESET);
        }

        public virtual LaunchType DefaultPlayerLaunchType(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new LaunchType(LaunchTypeValue.FRAMESET);
        }

        public virtual ExitAction DefaultIntermediateScoSatisfiedNormalExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.GO_TO_NEXT_SCO);
        }

        public virtual ExitAction DefaultIntermediateScoSatisfiedSuspendExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultIntermediateScoSatisfiedTimeoutExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultIntermediateScoSatisfiedLogoutExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.EXIT_COURSE_AFTER_CONFIRM);
        }

        public virtual ExitAction DefaultIntermediateScoNotSatisfiedNormalExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultIntermediateScoNotSatisfiedSuspendExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultIntermediateScoNotSatisfiedTimeoutExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultIntermediateScoNotSatisfiedLogoutExitAction(
            LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsScorm2004()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(ExitActionValue.EXIT_COURSE_AFTER_CONFIRM);
        }

        public virtual ExitAction DefaultFinalScoCourseSatisfiedNormalExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DISPLAY_MESSAGE); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultFinalScoCourseSatisfiedSuspendExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultFinalScoCourseSatisfiedTimeoutExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultFinalScoCourseSatisfiedLogoutExitAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.EXIT_COURSE);
        }

        public virtual ExitAction DefaultFinalScoCourseNotSatisfiedNormalExitAction(
            LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultFinalScoCourseNotSatisfiedSuspendExitAction(
            LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultFinalScoCourseNotSatisfiedTimeoutExitAction(
            LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.DISPLAY_MESSAGE);
        }

        public virtual ExitAction DefaultFinalScoCourseNotSatisfiedLogoutExitAction(
            LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC()) { return new ExitAction(ExitActionValue.DO_NOTHING); }
            return new ExitAction(singleSco ? ExitActionValue.EXIT_COURSE : ExitActionValue.EXIT_COURSE);
        }

        public virtual YesNo DefaultDisableRightClick(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultPreventWindowResize(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual StatusDisplay DefaultStatusDisplay(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return learningStandard.IsScorm2004()
                ? new StatusDisplay(StatusDisplayValue.SEPARATE)
                : new StatusDisplay(StatusDisplayValue.COMBINED);
        }

        public virtual ScoreRollupMethod DefaultScoreRollupMode(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            // Int32.MinValue and double.MinValue are passed alongside the rollup methods that use
            // no threshold.
            return new ScoreRollupMethod(ScoreRollupMethodValue.AVERAGE_SCORE_OF_ALL_UNITS_WITH_SCORES, Int32.MinValue);
        }

        public virtual StatusRollupMethod DefaultStatusRollupMode(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            if (learningStandard.IsAICC())
            {
                return new StatusRollupMethod(
                    StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE, double.MinValue);
            }
            return new StatusRollupMethod(StatusRollupMethodValue.COMPLETE_WHEN_ALL_UNITS_COMPLETE_AND_NOT_FAILED,
                                          double.MinValue);

        }

        public virtual YesNo DefaultApplyRollupStatusToSuccess(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultFirstScoIsPretest(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultWrapScoWindowWithApi(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return (singleSco) ? new YesNo(YesNoValue.NO) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultFinishCausesImmediateCommit(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual InternetExplorerCompatibilityMode DefaultInternetExplorerCompatibilityMode(
            LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
        {
            return new InternetExplorerCompatibilityMode(InternetExplorerCompatibilityModeValue.NONE);
        }

        public virtual DebugToCapture DefaultDebugToCapture(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            DebugToCapture retVal;
            retVal = new DebugToCapture();

            retVal.ControlAudit =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugControlAudit", "true"));
            retVal.ControlDetailed =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugControlDetailed", "true"));

            retVal.RteAudit =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugRteAudit", "true"));
            retVal.RteDetailed =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugRteDetailed", "true"));

            retVal.SequencingAudit =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugSequencingAudit", "true"));
            retVal.SequencingDetailed =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugSequencingDetailed", "true"));
            // 2004 4th edition and later allow tracking of only critical SEQ and NAV events
            if (learningStandard.Is20044thOrGreater())
            {
                try
                {
                    var temp = GetConfigurationSetting("DebugSequencingDetailed",
                        "true");
                    retVal.SequencingSimple = CommonFunctions.ConvertStringToBoolean(temp);
                }
                catch (ScormContentPlayerApplicationException)
                {
                    retVal.SequencingSimple = true;
                }

                if (retVal.SequencingSimple)
                {
                    // turn off the normal "detailed SEQ+NAV"
                    retVal.SequencingAudit = false;
                    retVal.SequencingDetailed = false;
                }
            }
            else
            {
                retVal.SequencingSimple = false;
            }

            retVal.LookAheadAudit =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugLookAheadAudit", "true"));
            retVal.LookAheadDetailed =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugLookAheadDetailed", "false"));

            retVal.IncludeTimestamps =
                CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugIncludeTimestamps", "true"));
            return retVal;
        }

        public virtual YesNo DefaultCaptureHistory(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultCaptureHistoryDetailed(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual int DefaultCommMaxFailedSubmissions(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return 2;
        }

        public virtual int DefaultCommCommitFrequency(LearningStandard learningStandard, bool singleSco, ExternalConfiguration externalConfig)
        {
            var packageSettings = ConfigurationManager.GetPackageSettings(new LearningStandardConfigurationScope(learningStandard.Value, singleSco, externalConfig));
            return packageSettings.DefaultCommCommitFrequency;
        }

        public virtual InvalidMenuItemAction DefaultInvalidMenuItemAction(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            return new InvalidMenuItemAction(InvalidMenuItemActionValue.DISABLE);
        }

        public virtual YesNo DefaultAlwaysFlowToFirstSco(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return singleSco || learningStandard.Value == LearningStandardValue.SCORM_12
                ? new YesNo(YesNoValue.YES)
                : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultLogoutCausesPlayerExit(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual ResetRunTimeDataTiming DefaultResetRunTimeData(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return learningStandard.IsScorm2004()
                ? new ResetRunTimeDataTiming(ResetRunTimeDataTimingValue.WHEN_EXIT_IS_NOT_SUSPEND)
                : new ResetRunTimeDataTiming(ResetRunTimeDataTimingValue.NEVER);
        }

        public virtual RsopSynchMode DefaultOfflineSynchMode(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new RsopSynchMode(RsopSynchModeType.Simple);
        }

        public virtual YesNo DefaultValidateInteractionResponses(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual LookaheadSequencerMode DefaultLookaheadSequencerMode(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            return learningStandard.IsScorm12()
                ? new LookaheadSequencerMode(LookaheadSequencerModeValue.REALTIME)
                : new LookaheadSequencerMode(LookaheadSequencerModeValue.ENABLED);
        }

        public virtual YesNo DefaultScoreOverridesStatus(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return learningStandard.IsAICC() ? new YesNo(YesNoValue.YES) : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultAllowCompleteStatusChange(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultScaleRawScore(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultRollupEmptySetToUnknown(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual ReturnToLmsAction DefaultReturnToLmsAction(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return learningStandard.Is20044thOrGreater()
                ? new ReturnToLmsAction(ReturnToLmsActionValue.Selectable)
                : new ReturnToLmsAction(ReturnToLmsActionValue.Legacy);
        }

        public virtual YesNo DefaultUseQuickLookaheadSequencer(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultForceDisableRootChoice(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultRollupRuntimeAtScoUnload(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return learningStandard.Value == LearningStandardValue.SCORM_12
                ? new YesNo(YesNoValue.YES)
                : new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultForceObjectiveCompletionSetByContent(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultInvokeRollupAtSuspendAll(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual CompletionStatus DefaultCompletionStatOfFailedSuccessStat(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            return new CompletionStatus(CompletionStatusValue.Unknown);
        }

        public virtual YesNo DefaultSatisfiedCausesCompletion(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultMakeStudentPrefsGlobalToCourse(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        public virtual YesNo DefaultLaunchCompletedRegsAsNoCredit(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultIsCompletionTracked(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultSatisfactionTracked(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultIsScoreTracked(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultIsIncompleteScoreMeaningful(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual YesNo DefaultIsIncompleteSatisfactionMeaningful(LearningStandard learningStandard,
            bool singleSco, ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.YES);
        }

        public virtual int DefaultSuspendDataMaxLength(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            // The suspend-data limit is 4000 for 2004 2nd edition, 4096 for AICC and SCORM 1.2,
            // and 64000 for every other standard.
            if (learningStandard.Value == LearningStandardValue.SCORM_2004_2ND_EDITION)
            {
                return 4000;
            }
            return (learningStandard.Value == LearningStandardValue.AICC
                    || learningStandard.Value == LearningStandardValue.SCORM_12)
                ? 4096
                : 64000;
        }

        public virtual int DefaultTimeLimit(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return 0;
        }

        public virtual YesNo DefaultIsAvailableOffline(LearningStandard learningStandard, bool singleSco,
            ExternalConfiguration externalConfig)
        {
            return new YesNo(YesNoValue.NO);
        }

        #endregion

        #region General Utilities

        /// <summary>
        /// Verifies whether a package with the given external ID currently exists in the engine.
        /// </summary>
        /// <param name="externalPackageId">External package ID to check.</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        public bool DoesPackageExist(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            Logger.Debug("Default DoesPackageExist() called - integration SQL invoked");
            var neededProps = new ArrayList();
            // When the id carries no version, the version column is left out of the where clause,
            // so any version of the package counts as a match.
            if (!externalPackageId.IsVersionInitialized)
            {
                neededProps.Add("VersionId");
            }

            var client = externalConfig.CreateDataHelper();
            var spp = externalPackageId.BuildSPParams(neededProps);
            spp.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var sql = "\r\n                SELECT count(*)\r\n" +
                      "                FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix +
                      "ScormPackage pkg\r\n" +
                      "                WHERE engine_tenant_id = @engine_tenant_id AND " +
                      externalPackageId.BuildWhereClause("pkg", neededProps);
            var count = client.ExecuteSQLReturnInt(sql, spp);
            return count > 0;
        }

        /// <summary>
        /// Verifies whether a registration with the given external ID currently exists in the engine.
        /// Will return true if all of the packages within the registration exist as well.
        /// </summary>
        /// <param name="externalRegistrationId">External registration ID to check.</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        public bool DoesRegistrationExist(ExternalRegistrationId externalRegistrationId,
                                          ExternalConfiguration externalConfig)
        {
            var cache = RequestCache.GetCache();

            var key = RequestCache.GetRegistrationExistsCacheKey(externalRegistrationId);

            // The registration-exists result is cached for the request under a per-registration
            // key, so a registration created later in the same request still reads as missing.
            var retObj = (bool?)cache[key];

            if (retObj == null)
            {
                Logger.Debug("Default DoesRegistrationExist() called - integration SQL invoked");
                var neededProps = new ArrayList();
                if (!externalRegistrationId.IsInstanceInitialized)
                {
                    neededProps.Add("InstanceId");
                }

                var client = externalConfig.CreateDataHelper();
                var spp = externalRegistrationId.BuildSPParams(neededProps);
                spp.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

                var sql = "\r\n                SELECT count(*)\r\n" +
                          "                FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix +
                          "ScormRegistration reg\r\n" +
                          "                WHERE engine_tenant_id = @engine_tenant_id AND " +
                          externalRegistrationId.BuildWhereClause("reg", neededProps);
                var count = client.ExecuteSQLReturnInt(sql, spp);
                retObj = (count > 0);
                cache[key] = retObj;
            }

            return retObj.Value;
        }

        /// <summary>
        /// Gets the id for the package with the given scorm package ID
        /// </summary>
        /// <param name="scormPackageId">package ID to find the id for</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public ExternalPackageId GetExternalPackageIdFromScormPackageId(string scormPackageId, ExternalConfiguration externalConfig)
        {
            // request cache
            var cacheKey = string.Concat("scormPackageIdCache_", scormPackageId);
            var cache = RequestCache.GetCache();
            var pkgId = (ExternalPackageId)(cache[cacheKey]);
            if (pkgId != null)
            {
                return pkgId;
            }

            pkgId = GetExternalPackageIdObject();
            var columns = pkgId.BuildColumnNames();

            var sql = string.Format(@"
                SELECT
                    {1}
                FROM
                    {0}ScormPackage
                WHERE
                    scorm_package_id = @scorm_package_id AND
                    engine_tenant_id = @engine_tenant_id
            ", ConfigurationManager.GetBaseSettings().SchemaPrefix, columns);


            var spParam = new ArrayList();
            spParam.Add(new EngineSPParam("@scorm_package_id", scormPackageId));
            spParam.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var client = externalConfig.CreateDataHelper();
            var dbRows = client.ExecuteSQLReturnDbRows(sql, spParam);

            // No matching row returns null and leaves the cache empty, so a repeated lookup
            // queries the database again.
            if (dbRows.Length == 0)
            {
                return null;
            }

            pkgId.ParseFromDictionary(dbRows[0].ToIDictionary());
            pkgId.CacheScormPackageId(scormPackageId);
            // request cache
            cache[cacheKey] = pkgId;
            return pkgId;
        }

        /// <summary>
        /// Gets the PackageId of the Package associated with a particular RegistrationId.
        /// </summary>
        /// <param name="externalPackageId">The unique id for a registration.</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns>The unique id for the Package associated with the specified registration.</returns>
        public string GetScormPackageIdFromExternalPackageId(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            var scormPackageId = externalPackageId.GetCachedScormPackageId();
            if (!String.IsNullOrEmpty(scormPackageId))
            {
                Logger.Debug(
                    "Default GetScormPackageIdFromExternalPackageId() called - cached id found, database bypassed");
                return scormPackageId;
            }

            // Without a version, more than one package row can match, so the lookup is refused
            // instead of picking one of them.
            if (!externalPackageId.IsVersionInitialized)
            {
                throw new ScormContentPlayerApplicationException(
                    "Cannot find scorm_package_id for unversioned external package ID");
            }

            Logger.Debug("Default GetScormPackageIdFromExternalPackageId() called - integration SQL invoked");
            var client = externalConfig.CreateDataHelper();

            var spParams = externalPackageId.BuildSPParams();

            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            object retVal;
            string sql;
            try
            {
                sql = "\r\n                SELECT scorm_package_id\r\n" +
                      "                FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix +
                      "ScormPackage sp\r\n" +
                      "                WHERE\r\n" +
                      "                    engine_tenant_id = @engine_tenant_id AND\r\n" +
                      "                    " + externalPackageId.BuildWhereClause("sp");
                retVal = client.ExecuteSQLReturnString(sql, spParams);
            }
            catch (DataHelpException e)
            {
                throw new ScormContentPlayerApplicationException(
                    "Unable to find the SCORM package with given external ID, most likely does not exist.   " +
                    "Serialized External Package ID is: " + externalPackageId + ". Error Message: " + e.Message);
            }
            if (retVal == null)
            {
                throw new ScormContentPlayerApplicationException(
                    "There is no row corresponding to the ExternalPackageId (" + externalPackageId + ")");
            }

            var stringVal = retVal.ToString();
            externalPackageId.CacheScormPackageId(stringVal);
            return stringVal;
        }

        public string GetScormRegistrationIdFromExternalRegistrationId(ExternalRegistrationId externalReg,
                                                                              ExternalConfiguration externalConfig)
        {
            if (externalReg.GetCachedScormRegistrationId() != null)
            {
                Logger.Debug(
                    "Default GetScormRegistrationIdFromExternalRegistrationId() called - cached id found, database bypassed");
                return externalReg.GetCachedScormRegistrationId();
            }

            if (!externalReg.IsInstanceInitialized)
            {
                throw new ScormContentPlayerApplicationException(
                    "Cannot find scorm_registration_id for uninstanced external registration ID");
            }


            Logger.Debug("Default GetScormRegistrationIdFromExternalRegistrationId() called - integration SQL invoked");
            var client = externalConfig.CreateDataHelper();

            var spParams = externalReg.BuildSPParams();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            object retVal = null;
            string sql;
            try
            {
                sql = "\r\n                    SELECT scorm_registration_id\r\n" +
                      "                    FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix +
                      "ScormRegistration reg\r\n" +
                      "                    WHERE engine_tenant_id = @engine_tenant_id AND " +
                      externalReg.BuildWhereClause("reg");

                retVal = client.ExecuteSQLReturnString(sql, spParams);
            }
            catch (DataHelpException e)
            {
                throw new ScormContentPlayerApplicationException(
                    "Unable to find the SCORM registration with given external ID, most likely does not exist.  " +
                    "Serialized External Registration ID is: " + externalReg +
                    ". Error Message: " + e.Message);
            }
            if (retVal == null)
            {
                throw new ScormContentPlayerApplicationException(
                    "There is no row corresponding to the ExternalRegistrationId (" + externalReg + ")");
            }

            var stringVal = retVal.ToString();
            externalReg.CacheScormRegistrationId(stringVal);
            return stringVal;
        }

        /// <summary>
        /// Gets a set of query string additions for a request that references the specified registration ID
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="registrationObject"></param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public virtual NameValue[] GetQuerystringAdditions(ExternalRegistrationId externalReg,
            Registration registrationObject, ExternalConfiguration externalConfig)
        {
            return new NameValue[0];
        }

        /// <summary>
        /// Gets a flag specifying whether or not a new registration should be dynamically created (via the CreateRegistration()
        /// function) if the registration is missing when requested.
        /// </summary>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <param name="externalReg"></param>
        /// <returns></returns>
        public virtual bool GetCreateRegistrationIfMissing(ExternalConfiguration externalConfig, ExternalRegistrationId externalReg)
        {
            return ConfigurationManager.GetBaseSettings().CreateRegistrationIfNeeded;
        }

        /// <summary>
        /// Gets the value of the ExternalPackageId associated with the ExternalRegistrationId given.
        /// If the registration doesn't exist and it's still uncreated, attempt to retrieve the external
        /// registration id from the DB.
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="mustExist">if true, the registration must already exist</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        public ExternalPackageId GetExternalPackageIdFromExternalRegId(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig, bool mustExist)
        {
            if (externalReg.GetCachedExternalPackageId() != null)
            {
                Logger.Debug(
                    "Default GetExternalPackageIdFromExternalRegId() called - cached id found, database bypassed");
                return externalReg.GetCachedExternalPackageId();
            }

            Logger.Debug("Default GetExternalPackageIdFromExternalRegId() called - integration SQL invoked");
            var externalPkg = GetExternalPackageIdObject();
            var client = externalConfig.CreateDataHelper();

            IDictionary<string, object> externalProps = new Dictionary<string, object>();

            var spParams = externalReg.BuildSPParams();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var prefix = ConfigurationManager.GetBaseSettings().SchemaPrefix;
            var sql =
                string.Format(
                    @"
                SELECT
                    "
                    + externalPkg.BuildColumnNames("pkg")
                    + @",
                    pkg.scorm_package_id
                FROM
                    {0}ScormPackage pkg
                INNER JOIN {0}ScormRegistration reg ON
                    reg.engine_tenant_id = pkg.engine_tenant_id AND
                    reg.scorm_package_id = pkg.scorm_package_id
                WHERE
                    pkg.engine_tenant_id = @engine_tenant_id AND
                    "
                    + externalReg.BuildWhereClause("reg"), prefix);

            var rows = client.ExecuteSQLReturnDbRows(sql, spParams);

            // For a missing registration, mustExist throws at once; otherwise the package id is
            // derived from the registration id itself, and the not-found error is raised only if
            // that derivation also fails.
            if (rows.Length == 0)
            {
                var notFoundExceptionThisReg =
                    new TorsaNor.ScormContentPlayer.Util.Exceptions.NotFoundException(
                        String.Format("ExternalRegistrationId {0} does not exist",
                                      externalReg.ToString()));
                if (mustExist)
                {
                    throw notFoundExceptionThisReg;
                }
                var idFromUnseatedReg = GetExternalPackageIdFromUncreatedRegistrationId(
                    externalReg, externalConfig);
                if (idFromUnseatedReg == null)
                {
                    throw notFoundExceptionThisReg;
                }
                return idFromUnseatedReg;
            }


            var columnNames = externalPkg.AllDatabaseColumns;
            foreach (var theName in columnNames)
            {
                externalProps.Add(theName.Trim(), rows[0].GetString(theName));
            }

            externalPkg.ParseFromDictionary(externalProps, false);
            externalPkg.CacheScormPackageId(rows[0].GetString("scorm_package_id"));
            externalReg.CacheExternalPackageId(externalPkg);
            return externalPkg;
        }
        
        /// <summary>
        ///     Allows an integration to specify a way to get the package ID given just the registration ID
        /// of an unseated registration.  Called by GetExternalPackageIdFromExternalRegId(), if 
        /// GetExternalPackageIdFromExternalRegId() could not find the registration in the engine database.  
        /// Default implementation simply extracts the necessary fields from the external registration ID object.
        /// </summary>
        /// <param name="externalReg"></param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public virtual ExternalPackageId GetExternalPackageIdFromUncreatedRegistrationId(
            ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            var retVal = GetExternalPackageIdObject();
            if (!retVal.IsAssignableFrom(externalReg))
            {
                return null;
            }
            retVal.AssignFrom(externalReg);
            return retVal;
        }

        public virtual string GetGlobalObjectiveScopeFromExternalRegId(ExternalRegistrationId externalReg,
                                                                              ExternalConfiguration externalConfig)
        {
            var allStrings = externalReg.GetAttributedValues(typeof(GlobalObjectiveScope));

            // With no scope-attributed values, the learner id is used directly and the
            // 100-character limit below is not applied.
            if (allStrings.Count == 0)
            {
                return externalReg.GetLearnerInformation(externalConfig).Id;
            }

            var scop = new StringBuilder();
            foreach (var o in allStrings)
            {
                scop.Append(o.ToString()).Append("|");
            }
            // The trailing separator is removed, so values a and b give "a|b".
            scop.Remove(scop.Length - 1, 1);
            var retVal = scop.ToString();
            if (retVal.Length > 100)
            {
                throw new ScormContentPlayerApplicationException(
                    "Global objective scope exceeds the maximum of 100 characters.  Could be an unexpectedly long learner id. Value: " + LogRedactor.Redact(retVal, "global_objective_scope"));
            }
            return retVal;
        }

        /// <summary>
        /// Get a string to be prepended to preset property owners to prevent collusion between
        /// someone who has the preset property id and someone that the remote system would consider
        /// a part of the integrating platform.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <returns></returns>
        public virtual string GetPackagePropertyPresetOwner(ExternalConfiguration externalConfig)
        {
            return "system";
        }

        /// <summary>
        ///     Retrieves the URL that the player will be redirected to by default when the
        /// player stops running.
        /// </summary>
        public virtual string GetRedirectOnExitUrl(ExternalRegistrationId externalReg,
                                                          ExternalConfiguration externalConfig)
        {
            return externalReg.GetSettings(externalConfig).RedirectOnExitUrl;
        }


        private static string GetPlayerName(string player, IRegistrationSettings settings)
        {
            // An empty player name falls back to the registration setting, and any other value
            // besides modern or legacy is rejected. Matching ignores case.
            if (string.IsNullOrEmpty(player))
            {
                // no string value means they just want to use whatever is in the settings
                player = settings.UseModernPlayer ? "modern" : "legacy";
            }
            if (player.ToLowerInvariant() != "modern" && player.ToLowerInvariant() != "legacy")
            {
                // if someone WAS passed in and it's invalid, then throw an exception
                throw new ArgumentException("player parameter must be unset, 'modern', or 'legacy'", "player");
            }
            return player.ToLowerInvariant();
        }
        /// <summary>
        ///     Retrieves the URL from which the remote system will call SCORM Engine
        /// in order to request that the given registration or package be launched
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <returns></returns>
        public virtual string GetUrlToRemoteLaunchPage(ExternalRegistrationId externalReg,
                                                              ExternalPackageId externalPackage,
                                                              HttpRequest requestContext,
                                                              ExternalConfiguration externalConfig)
        {
            if (externalReg != null && externalPackage == null)
            {
                externalPackage = GetExternalPackageIdFromExternalRegId(externalReg, externalConfig, true);
            }

            var settings = ConfigurationManager.GetLaunchSettings(externalReg, externalPackage, externalConfig);

            Cosmetics cInfo = null;
           
            if(externalReg != null)
            {
                cInfo = externalReg.GetCosmeticInfo(null, externalConfig);
            }
            else if(externalPackage != null)
            {
                var pkg = Delivery.Implementation.GetPackageInfoFromExternalPackageId(externalPackage, externalConfig);
                var reg = new Registration("", pkg, false, false);
                cInfo = GetCosmeticInfo(reg, externalConfig);
            }
            else
            {
                cInfo = GetCosmeticInfo(null, externalConfig);
            }

            var pars = ParameterHelperFactory.Create(requestContext, false);
            var player = GetPlayerName(pars.GetParamValue(HttpParameters.PLAYER) ?? "", settings);

            string playerPage;
            if (player == "legacy")
            {
                playerPage = cInfo.DeliverPage.PageHref + cInfo.DeliverPage.Parameters;
            }
            else
            {
                playerPage = cInfo.DeliverPage.PageHref.Replace("legacy", "modern") + cInfo.DeliverPage.Parameters;
            }

            string deliverUrl;
            string shortExplicitSetting;
            var remoteDeliverPageUrl = DetermineRemoteDeliverUrl(
                settings.RemoteDeliverPageUrl, settings.RemoteDeliverPageUrlMap,
                pars.GetParamValue(HttpParameters.REMOTE_URL_KEY));

            // situations:
            //          - no remote URL was sent by the client
            //          - remote URL was sent and it matched the endpoint
            //          - remote URL was sent and did NOT match (outside endpoint)
            // only in the third situation is the remote launch page used
            var lowerRemoteDeliver = "";
            // Only an absolute http(s) remote URL is considered. Its scheme and host are
            // lowercased and a trailing slash is added, so that it can be compared against the
            // engine's own player URL.
            if (!string.IsNullOrEmpty(remoteDeliverPageUrl) && remoteDeliverPageUrl.ToLowerInvariant().StartsWith("http"))
            {
                lowerRemoteDeliver = LowerCaseUrlPrefix(remoteDeliverPageUrl);
                if (!lowerRemoteDeliver.EndsWith("/"))
                {
                    lowerRemoteDeliver += "/";
                }
            }

            var engineReference = GetAbsoluteScormEngineUrl("defaultui/player/", requestContext);
            // A remote URL that equals the engine's own player path is treated as local, so the
            // remote launch page is used only for an outside endpoint.
            if (string.IsNullOrEmpty(lowerRemoteDeliver) || String.Equals(lowerRemoteDeliver, engineReference))
            {

                // nothing needs doing, things are fine
                deliverUrl = GetScormEngineUrl("RemoteLaunchPageUrl", "defaultui/player/");
                shortExplicitSetting = PlatformInfo.getCode();
            }
            else
            {
                // point to the remote launch page specified
                deliverUrl = remoteDeliverPageUrl;

                shortExplicitSetting = "r";
            }

            // enforce the shorthand settings
            playerPage = CommonFunctions.MergeQueryStrings(playerPage,
                "playerConfUrl=" + shortExplicitSetting);

            if (!deliverUrl.EndsWith("/"))
            {
                return deliverUrl + "/" + playerPage;
            }
            return deliverUrl + playerPage;
        }

        /// <summary>
        ///     Function to determine the remote deliver URL.
        ///     The given deliver page URL is returned unless the client passed in a remote key
        /// that's paired in the Deliver map; in that case, the URL paired with that key is returned.
        /// </summary>
        /// <param name="deliverPageUrl"></param>
        /// <param name="deliverUrlMaps"></param>
        /// <param name="urlMapKey"></param>
        /// <returns></returns>
        public static string DetermineRemoteDeliverUrl(string deliverPageUrl,
            string[] deliverUrlMaps, string urlMapKey)
        {
            if (!string.IsNullOrEmpty(urlMapKey))
            {
                // the client passed in as map key, which might point
                // to a different remote launch page URL
                string[] parts;
                foreach (var mapping in deliverUrlMaps)
                {
                    parts = mapping.Split('|');

                    // Every map entry is validated until a match is found, so a malformed entry
                    // placed after the matching key is never detected.
                    if (parts.Length != 2)
                    {
                        throw new InvalidOperationException("RemoteDeliverPageUrlMap was not in " +
                                                            "key1|url1, key2|url2... format");
                    }

                    if (String.Equals(urlMapKey, parts[0],
                        StringComparison.OrdinalIgnoreCase))
                    {
                        // we have found the REMOTE deliver page to use, instead
                        deliverPageUrl = parts[1];
                        break;
                    }
                }
            }
            return deliverPageUrl;
        }

        private string GetAbsoluteScormEngineUrl(string defaultPage, HttpRequest requestContext)
        {
            var settingResult = GetScormEngineUrl(defaultPage);
            if (!settingResult.ToLowerInvariant().StartsWith("http"))
            {
                var absoluteUrlPrefix = HttpUtilities.GetAbsoluteUrlPrefix(requestContext);
                if (!absoluteUrlPrefix.ToLowerInvariant().EndsWith("/")
                    && !settingResult.StartsWith("/"))
                {
                    absoluteUrlPrefix += "/";
                }

                settingResult = absoluteUrlPrefix.ToLowerInvariant() + settingResult;
            }
            return settingResult;
        }

        private string LowerCaseUrlPrefix(string url)
        {
            var parts = url.Split('/');
            var target = "";
            for (int i = 0; i < parts.Length; ++i)
            {
                if (i < 3)
                {
                    target += parts[i].ToLowerInvariant();
                }
                else
                {
                    target += parts[i];
                }

                if (i < parts.Length - 1)
                {
                    target += '/';
                }
            }
            return target;
        }

        /// <summary>
        ///     Gets the URL that the content may use to communicate to SCORM Engine, via the
        /// ScormEngineUtilsHelper component.
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public virtual string GetScormEngineUtilsUrl(ExternalConfiguration config)
        {
            return GetScormEngineUrl("EngineUtilsHelperUrl", "EngineUtilsHelper");
        }

        /// <summary>
        /// Returns a new playerPage with external parameters incorporated.
        /// </summary>
        /// <param name="playerPage"></param>
        /// <param name="externalParams"></param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public virtual string AppendParametersToRemoteLaunchPageUrl(string playerPage, string externalParams,
            ExternalConfiguration externalConfig)
        {
            return CommonFunctions.MergeQueryStrings(playerPage.ToString(), externalParams);
        }

        /// <summary>
        /// Returns a URL that will get the ProcessAiccRequest page.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <returns></returns>
        public virtual string GetUrlToAiccRequestProcessor(ExternalRegistrationId externalReg, HttpRequest requestContext,
            ExternalConfiguration externalConfig)
        {
            var val = GetScormEngineUrl("CentralAiccRequestProcessorUrl", "ProcessAiccRequest");
            if (!val.ToLowerInvariant().StartsWith("http"))
            {
                var host = HttpUtilities.GetAbsoluteUrlPrefix(requestContext);
                if (!val.ToLowerInvariant().StartsWith("/"))
                {
                    host += '/';
                }
                host += this.GetScormEngineUrl("CentralAiccRequestProcessorUrl", "ProcessAiccRequest");
                val = host;
            }
            return val;
        }

        /// <summary>
         /// Returns a URL that will get the RecordResults page.
         /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
         /// </summary>
         /// <returns></returns>
        public virtual string GetUrlToScormResultsProcessor(ExternalRegistrationId externalReg,
            HttpRequest requestContext, ExternalConfiguration externalConfig)
        {
            return GetScormEngineUrl("ScormResultProcessorUrl", "RecordResults");
        }

        public virtual string GetUrlToServerLoggerPage(ExternalRegistrationId externalReg,
            HttpRequest requestContext, ExternalConfiguration externalConfig)
        {
            return GetScormEngineUrl("ServerLoggerUrl", "Logger");
        }

        /// <summary>
        /// Returns a URL that will get the page that accepts debug logs to save that are too long
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <returns></returns>
        public virtual string GetUrlToDebugLogPersistPage(ExternalRegistrationId externalReg,
            HttpRequest requestContext, ExternalConfiguration externalConfig)
        {
            try
            {
                // if the setting is present, use it, otherwise, make it from the result > processor url setting
                return GetScormEngineUrl("DebugLogProcessorUrl", "defaultui/savedebuglog" +
                    PlatformInfo.getCosmeticPageExtension());
            }
            catch
            {
                // from GetUrlToScormResultsProcessor() -- replace the current page beyond
                // the path with our name
                var resDeal = GetUrlToScormResultsProcessor(externalReg, requestContext, externalConfig);
                var endPart = "RecordResults" + PlatformInfo.getCosmeticPageExtension();
                // The fallback assumes the results URL ends with "RecordResults" plus the page
                // extension, and swaps that ending for the debug-log page name.
                resDeal = resDeal.Substring(0, resDeal.Length - endPart.Length);

                return resDeal + "defaultui/savedebuglog" + PlatformInfo.getCosmeticPageExtension();
            }
        }

        /// <summary>
        /// Returns a URL that will bring up a support request page.   Null is returned if there is to be no
        /// page available for a support request;  need to modify the cosmetic configuration file to eliminate the 
        /// support option.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <returns></returns>
        public virtual string GetUrlToSupportForm(ExternalRegistrationId externalReg, HttpRequest requestContext,
            ExternalConfiguration externalConfig)
        {
            return "";
        }

        public virtual string GetUrlToStyleSheet(HttpRequest requestContext)
        {
            return GetConfigurationSetting("StylesheetUrl", "");
        }

        public virtual PositiveInteger GetNavBarHeight(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            return GetNavBarHeight(externalConfig);
        }

        public virtual PositiveInteger GetTitleBarHeight(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            return GetTitleBarHeight(externalConfig);
        }

        public virtual PositiveInteger GetPlayerHeightOverhead(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            return new PositiveInteger(124);
        }

        public virtual PositiveInteger GetPlayerWidthOverhead(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            // 14 for player sides, 14 for course structure pane
            return new PositiveInteger(28);
        }


        /// <summary>
        /// Get all cosmetic information relevant to the given registration ID.
        /// </summary>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public Cosmetics GetCosmeticInfo(ExternalRegistrationId externalReg, Registration reg,
            ExternalConfiguration externalConfig)
        {
            if (reg == null)
            {
                return GetCosmeticInfo(ScormEngineManager.Implementation.GetRegistration(externalReg, externalConfig), externalConfig);
            }
            return GetCosmeticInfo(reg, externalConfig);
        }

        public virtual Cosmetics GetCosmeticInfo(Registration reg, ExternalConfiguration externalConfig)
        {
            var courseStructureInfo = "";
            var allInfo =
                "configuration=" + HttpUtility.UrlEncode(externalConfig.PersistToString());
            var ieCompatMode = new InternetExplorerCompatibilityMode(InternetExplorerCompatibilityModeValue.NONE);

            //This logic lets you use this method when you can't know whether a registration exists, like on the Preview admin page.
            if (reg != null)
            {
                var enableFlow = true;
                var courseTitle = "";
                ieCompatMode = reg.Package.Properties.InternetExplorerCompatibilityMode;
                // The course title is taken from the first learning object, so a package must have
                // at least one of them.
                var learningObject = reg.Package.LearningObjects[0];
                courseTitle = learningObject.Title;

                if( !reg.Package.LearningStandard.IsScorm2004() )
                {
                    enableFlow = reg.Package.Properties.EnableFlowNav.ToBoolean();
                }

                allInfo += "&preventRightClick=" + reg.Package.Properties.PreventRightClick.ToBoolean();
                allInfo += "&cc=" + CultureHelper.GetCurrentThreadCultureCode();
                allInfo += "&ieCompatibilityMode=" + ieCompatMode;
                allInfo += "&cache=" + VersionHelper.GetScormContentPlayerVersion();

                courseStructureInfo = "courseTitle=" + HttpUtility.UrlEncode(courseTitle)
                                      + "&showFinish=" + reg.Package.Properties.ShowFinishButton.ToBoolean()
                                      + "&showClose=" + reg.Package.Properties.ShowCloseItem.ToBoolean()
                                      + "&showProgress=" + reg.Package.Properties.ShowProgressBar.ToBoolean()
                                      + "&useMeasureProgress=" + reg.Package.Properties.UseMeasureProgressBar.ToBoolean()
                                      + "&showHelp=" + reg.Package.Properties.ShowHelp.ToBoolean()
                                      + "&enableFlow=" + enableFlow
                                      + "&showNavBar=" + reg.Package.Properties.ShowNavBar.ToBoolean()
                                      + "&showTitleBar=" + reg.Package.Properties.ShowTitleBar.ToBoolean()
                                      + "&courseStructureWidth=" + reg.Package.Properties.CourseStructureWidth
                                      + "&showCourseStructure=" + reg.Package.Properties.ShowCourseStructure.ToBoolean()
                                      + "&" + allInfo;
            }

            var ci = new Cosmetics();
            // this one page has a place holder to put all the items
            ci.ContentFrame = new CosmeticPage(
                "ScormContent", "intermediate.html", allInfo);
            // A compatibility mode other than NONE adds its name to the page, so the deliver and
            // wrapper pages become "legacy-<mode>.html" and "apiwrapper-<mode>.html".
            ci.DeliverPage = new CosmeticPage("", "legacy" +
                (ieCompatMode.Value.Equals(InternetExplorerCompatibilityModeValue.NONE)
                ? "" : "-" + ieCompatMode) + ".html", allInfo);
            ci.IntermediatePage = new CosmeticPage("", "intermediate.html", allInfo);
            ci.PopupLauncherPage = new CosmeticPage("", "popuplauncher.html", allInfo);
            ci.WrapScoWithApiPage = new CosmeticPage("",
                "apiwrapper" + (ieCompatMode.Value.Equals(InternetExplorerCompatibilityModeValue.NONE)
                ? "" : "-" + ieCompatMode) + ".html", allInfo);
            ci.HelpPage = new CosmeticPage("", "help.html", allInfo);
            // these are the others
            ci.OtherPages = new CosmeticPage[3];
            ci.OtherPages[0] = new CosmeticPage("ScormTop", "legacy-top.html", courseStructureInfo);
            ci.OtherPages[1] = new CosmeticPage("ScormLeft", "legacy-left.html", allInfo);
            ci.OtherPages[2] = new CosmeticPage("exitFrame", "legacy-exit.html", allInfo);
            return ci;
        }

        public bool IsApiIntegration()
        {
            return (GetExternalConfigurationObject() is ApiExternalConfiguration);
        }

        public virtual string ScormEngineScriptsUrl
        {
            get
            {
                // The scripts URL is computed once per instance; the "_src" suffix chooses the
                // uncompressed scripts when compressed JavaScript is off.
                if (scriptsUrl == null)
                {
                    scriptsUrl = ConfigurationManager.GetBaseSettings().CyririoEngineScriptsUrl;
                    if (!ConfigurationManager.GetSystemSettings().UseCompressedJavascript)
                    {
                        scriptsUrl = scriptsUrl.TrimEnd(new char[] { '/' }) + "_src";
                    }
                }
                return scriptsUrl;
            }
        }

        public virtual DebugToCapture GetDebugToCapture(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            var dbg = new DebugToCapture()
            {
                ControlAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugControlAudit", "true")),
                ControlDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugControlDetailed", "true")),

                RteAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugRteAudit", "true")),
                RteDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugRteDetailed", "true")),

                SequencingAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugSequencingAudit", "true")),
                SequencingDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugSequencingDetailed", "true")),

                LookAheadAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugLookAheadAudit", "true")),
                LookAheadDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugLookAheadDetailed", "false")),

                IncludeTimestamps = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugIncludeTimestamps", "true"))
            };
            return dbg;
        }

        /// <summary>
        /// Get the URL to the javascript file that will wrap the SCOs API calls.  If your LMS
        /// requires a particular trick to find the API, you can specify the steps to take to
        /// make sure the other party can find the API in the SCO here. 
        /// </summary>
        /// <param name="requestInfo"></param>
        /// <returns></returns>
        public virtual string GetScoWrapperUrl(HttpRequest requestInfo)
        {
            return "";
        }

        public virtual void AssignSecurityCertificatePolicy(ExternalConfiguration externalConfig)
        {
        }

        public virtual bool IsManifestFileParsingEnabled()
        {
            return true;
        }

        public virtual bool IsManifestMetaDataParsingLevelEnabled(MetaDataLevelValue level)
        {
            if (level == MetaDataLevelValue.PACKAGE)
                return true;
            return false;
        }

        public virtual bool AreOfflinePlayerSettingsVisbleOnWebControls()
        {
            return false;
        }

        public virtual bool IsManifestResourceVerificationEnabled()
        {
            return false;
        }

        public virtual void CustomizeRegistration(Registration reg, ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            CustomizeRegistration(reg, externalConfig);
        }

        public virtual void CustomizeRegistration(Registration reg, ExternalConfiguration externalConfig)
        {
        }

        /// <summary>
        ///     Called right before a replay or initial launch of SCORM Engine will be performed.  The
        /// integration code has a chance to modify external configuration information, as well as access the
        /// initial request that's about to be made.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        public virtual void OnLaunch(HttpRequest request, ExternalRegistrationId externalReg,
            ExternalPackageId externalPkg, ExternalConfiguration externalConfig)
        {
        }

        /// <summary>
        ///     Sets the mastery score of every sco in the registration's package to the given value.
        /// This modifies a commonly-cached object!
        /// </summary>
        /// <param name="reg"></param>
        /// <param name="newScore"></param>
        protected void AssignNewMasterScoreToAllScos(Registration reg, double newScore)
        {
            foreach (var lo in reg.Package.LearningObjects)
            {
                lo.MasteryScore = newScore;
            }
        }

        public virtual int GetMaxSSPStorage(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            return ConfigurationManager.GetSystemSettings().SSPSizeAllocation;
        }

        public virtual bool IsPersistenceEncodedInLatinCharSet(ExternalConfiguration externalConfig)
        {
            return false;
        }

        /// <summary>
        /// Return false to block any request from being responsded to
        /// </summary>
        /// <param name="request"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public virtual bool IsAllowed(HttpRequest request, SecureMethod method)
        {
            var result = false;
            // The authenticator gate runs first; a method it rejects is denied before any
            // per-method check.
            if (!RequestAuthenticator.IsAllowed(method))
            {
                return false;
            }
            switch (method)
            {
                case SecureMethod.OAUTH_MANAGEMENT_API:
                    result = IsOAuthManagementApiRequestAllowed(request);
                    break;
                default:
                    result = true;
                    break;
            }
            return result;
        }

        public virtual bool? IsAllowed(OperationMetaData operation, string authHeader)
        {
            return null;
        }

        public virtual bool IsAllowed(string username, string password, ExternalConfiguration config, string method, string path)
        {

            // Special system tenants may serve only about, ping and configuration requests, and
            // the configuration request that updates encrypted settings is excluded from that set.
            bool isSpecialTenant = config.IsSpecialSystemTenant;
            // 'ping' is supported on all tenants, but 'about' is NOT supported on special tenants
            bool isAboutRequest = path.ToLowerInvariant().StartsWith("about");
            bool isPingRequest = path.ToLowerInvariant().StartsWith("ping");
            bool isConfigurationRequest = path.ToLowerInvariant().StartsWith("configuration");
            bool isUpdateEncryptedRequest = isConfigurationRequest && path.ToLowerInvariant().Contains("updateencryptedsettings");
            bool pingOrCurrent = isAboutRequest || isPingRequest || (isConfigurationRequest && !isUpdateEncryptedRequest);
            if (isSpecialTenant && !pingOrCurrent)
            {
                return false;
            }

            bool isUserCountRequest = isAboutRequest && string.Equals(path, "about/usercount", StringComparison.OrdinalIgnoreCase);
            // only check configured users when this is NOT a special tenant
            // OR if the request is for /usercount, which needs to be able to report on all tenants
            bool checkConfiguredUsers = !isSpecialTenant && !isUserCountRequest;
            var authorizer = ApiAccountAuthorizerFactory.Build(config, checkConfiguredUsers);
            bool retVal = authorizer.IsAllowed(username, password);

            Logger.DebugFormat("{0} user: '{1}' for access to ({2}) '{3}', with tenant: '{4}'",
                retVal ? "Allowed" : "Rejected", username, method, path,config.EngineTenantName);
            return retVal;
        }


        public virtual bool IsCreatingThisBaseTenantAllowed(ExternalConfiguration cfg)
        {
            var sys = ConfigurationManager.GetSystemSettings();
            if (!sys.TenancyEnabled)
            {
                return false;
            }
            if (!cfg.IsValidTenantName)
            {
                return false;
            }
            var regexStr = sys.AllowedTenantNameRegex;
            var tenants = sys.AllowedTenantNames;
            if ((tenants.Length == 0) && (string.IsNullOrEmpty(regexStr)))
            {
                // allowed to create ANY tenant (that's in our length + characters range, of course)
                return true;
            }
            var check = cfg.InvariantEngineTenantName;
            foreach (var tenant in tenants)
            {
                if (check == tenant.ToLowerInvariant())
                {
                    return true;
                }
            }
            return !String.IsNullOrEmpty(regexStr) && new Regex(regexStr).IsMatch(check);
        }

        /// <summary>
        /// Verify the Oauth authorization for management API requests.
        /// 1. Build the path and authorization header that Oauth will use for verification.
        /// 2. Use TinCan Authentication to verify request.
        /// 3. Use TinCan Asserter to gather OAuth credentials.
        /// 4. Verify request has root TinCan permissions.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        protected bool IsOAuthManagementApiRequestAllowed(HttpRequest request)
        {
            var authHeader = HttpUtil.GetRequestHeader(request, "Authorization");

            if (String.IsNullOrEmpty(authHeader))
            {
                return false;
            }

            // use TinCan's Authentication to validate credentials
            var tinCanAuth = new Authentication();
            tinCanAuth.AuthorizationHeader = authHeader;
            var externalConfig = GetExternalConfigurationObject();
            var externalConfigSpp = HttpUtil.GetParamValue(request, "externalConfiguration");
            // The external configuration is rebuilt from the request parameter before the context
            // is built, so authentication runs against the tenant named in the request.
            externalConfig.ParseFromString(externalConfigSpp);
            var tincanCtx = TinCanBuildContext(externalConfig, true);
            Actor actor;
            try
            {
                actor = TinCanGetAuthority(tincanCtx, tinCanAuth);
            }
            catch (UnauthorizedException)
            {
                actor = null;
            }
            // The request is allowed only when the header authenticates to an actor with root
            // authority; an unauthorized exception counts as a denial instead of propagating.
            return (actor != null && actor.__AuthorizationContext.RootAuthority);
        }

        public virtual string OAuthGetAuthorizationPage(ExternalConfiguration configuration)
        {
            return GetConfigurationSetting("OAuthAuthorizePage");
        }

        public virtual bool IsScoreMeaningful(Registration reg)
        {
            var score = false;
            var regInfo = new RegistrationInfo(reg);
            if (regInfo.IsScoreKnown)
            {
                var otherThingMet = false;

                // A score counts only when score tracking is on and either incomplete scores
                // count, or the registration is complete under completion tracking, or it passed
                // under satisfaction tracking, or satisfaction is not tracked at all.
                if ((reg.Package.Properties.IsCompletionTracked.ToBoolean())
                    && (regInfo.IsComplete))
                {
                    otherThingMet = true;
                }
                else
                {
                    if (reg.Package.Properties.IsSatisfactionTracked.ToBoolean())
                    {
                        if (regInfo.IsPassed)
                        {
                            otherThingMet = true;
                        }
                    }
                    else
                    {
                        otherThingMet = true;
                    }
                }

                if ((reg.Package.Properties.IsScoreTracked.ToBoolean())
                    && (reg.Package.Properties.IsIncompleteScoreMeaningful.ToBoolean()
                        || otherThingMet))
                {
                    score = true;
                }
            }
            return score;
        }

        /// <summary>
        ///     Retrieves the URL that the player will be redirected to by default when the
        /// player stops running.
        /// </summary>
        public virtual string GetRedirectOnExitUrl(ExternalConfiguration externalConfig)
        {
            return ((IRegistrationSettings)externalConfig.Settings).RedirectOnExitUrl;
        }

        public virtual PositiveInteger GetNavBarHeight(ExternalConfiguration externalConfig)
        {
            // 20 for navBar
            return new PositiveInteger(20);
        }

        public virtual PositiveInteger GetTitleBarHeight(ExternalConfiguration externalConfig)
        {
            // 35 for titleBar
            return new PositiveInteger(35);
        }

        public virtual Learner GetLearnerInfoForPreview(ExternalConfiguration externalConfig)
        {
            return new Learner { FirstName = "Preview", LastName = "Without Tracking", Id = "preview" };
        }

        public virtual string GetPathToPackage(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            var externalPackageId = GetExternalPackageIdFromExternalRegId(externalReg, externalConfig, true);

            return GetPathToPackage(externalPackageId, externalConfig);
        }

        public virtual string GetPathToPackage(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            return null;
        }

        /// <summary>
        /// Returns which debug messages should be sent (for the Logger).  The first boolean value is audit messages,
        /// the second is detailed messages, and the remaining two are the same, but for SEQ+NAV messages.  The third
        /// value is simple SEQ+NAV messages.  Remember that for an integration to reload, it needs to be
        /// re-compiled thanks to the logging setup in the template.
        /// </summary>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public virtual DebugToCapture GetDebugToCapture(ExternalConfiguration externalConfig)
        {
            var dbg = new DebugToCapture
            {
                ControlAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugControlAudit", "true")),
                ControlDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugControlDetailed", "true")),

                RteAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugRteAudit", "true")),
                RteDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugRteDetailed", "true")),

                SequencingAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugSequencingAudit", "true")),

                SequencingDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugSequencingDetailed", "true")),

                LookAheadAudit = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugLookAheadAudit", "true")),
                LookAheadDetailed = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugLookAheadDetailed", "false")),

                IncludeTimestamps = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("DebugIncludeTimestamps", "true"))
            };

            return dbg;
        }

        /// <summary>
        /// Gets a set of query string additions for a request that references the specified registration object
        /// </summary>
        /// <param name="registrationObject">This registration is potentially an unseated registration</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public virtual NameValue[] GetQuerystringAdditions(Registration registrationObject,
            ExternalConfiguration externalConfig)
        {
            return new NameValue[0];
        }

        #endregion

        #region Import/Export Utilities

        /// <summary>
        /// Gets the file path name of the directory (ending with a slash) where any uploaded zipped packages
        /// should be stored.  Default implementation returns the file path to the value specified by the
        /// ZippedCoursePath configuration setting, and ensures that the directory exists.
        /// </summary>
        public virtual string GetFilePathToUploadedZippedPackage(ExternalConfiguration externalConfig)
        {
            var filePath = externalConfig.Settings.FilePathToUploadedZippedPackage;

            if (ConfigurableImplementations.IsFileStoreEntryADirectory(filePath))
            {
                if (!filePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    filePath += Path.DirectorySeparatorChar;
                }

                // make sure it exists
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
            }

            return filePath;
        }

        /// <summary>
        /// Performing any actions that are required after an import has been performed.
        /// </summary>
        public virtual void PerformPostImportActions(ImportResult importResult, ExternalConfiguration externalConfig)
        {

        }

        /// <summary>
        /// Performing any actions that are required after an upload has been performed.
        /// </summary>
        public virtual void PerformPostUploadActions(string uploadedFilePath, List<ImportResult> importResultList, 
            ExternalConfiguration externalConfig)
        {

        }

        /// <summary>
        /// Gets the name and path (ending with a path separator character) to the directory that the course package should be
        /// placed within.   Expects that the directory ends with a path separator.
        /// Override to specify a custom directory for course packages.
        /// </summary>
        /// <param name="courseName">Name of the package.</param>
        public virtual string GetFilePathToContent(string courseName, ExternalConfiguration externalConfig)
        {
            var rootPath = externalConfig.Settings.FilePathToContentRoot;
            IStreamingFileStore sfs = new LocalStreamingFileStore(rootPath);
            var dir = StreamingFileStoreHelper.GetDirectoryUseDateToAvoidConflict(sfs, courseName);
            var retVal = Path.Combine(rootPath, dir.Replace('/', Path.DirectorySeparatorChar));
            if (!retVal.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                retVal += Path.DirectorySeparatorChar;
            }
            return retVal;
        }

        /// <summary>
        /// Gets the URL to the directory that the course package placed in the directory pointed to by GetFilePathToContent() is
        /// available via.   Note that the directory must end with a slash.
        /// </summary>
        /// <returns></returns>
        public virtual string GetWebPathToContent(string filePathToContent, ExternalConfiguration externalConfig)
        {
            var settings = externalConfig.Settings;

            var webPath = settings.WebPathToContentRoot;
            if (!webPath.EndsWith("/"))
            {
                webPath += "/";
            }

            var contentRoot = settings.FilePathToContentRoot;

            filePathToContent = filePathToContent.Replace('\\', '/');
            contentRoot = contentRoot.Replace('\\', '/');

            // The content path must lie under the content root, compared without case after
            // normalizing the slashes; the web path is the root URL plus the rest of the path.
            if (!filePathToContent.ToLowerInvariant().StartsWith(contentRoot.ToLowerInvariant()))
            {
                throw new ScormContentPlayerApplicationException("GetWebPathToContent: " +
                                                                 "Course was not stored below Configuration Setting FilePathToContentRoot. " +
                                                                 "[filePathToContent = " +
                                                                 filePathToContent.ToLowerInvariant() + ", filePathRoot = " +
                                                                 contentRoot.ToLowerInvariant() + "]");
            }

            string partialFilePath = filePathToContent.Substring(contentRoot.Length);
            partialFilePath = partialFilePath.Replace(Path.DirectorySeparatorChar, '/');
            return webPath + partialFilePath;
        }

        /// <summary>
        /// Gets the 'name' of the directory, relative to the content directory returned by
        /// <see cref="GetFilePathToContent"/> and GetWebPathToContent, that the content should be stored in. The
        /// implementation must ensure that the content goes to a separate directory for every package version 
        /// when package versioning is enabled. 
        /// 
        /// For local file stores, you may simply return {1}{2}{3}, or use <see cref="ExternalPackageId.BuildPackageDirectoryName()"/>.
        /// For cloud file stores, you must take into account the separator character configured via <see cref="IFileStore.DirectorySeparator"/>
        /// </summary>
        /// <param name="pkgId">The registration ID for which the directory name is needed for.</param>
        /// <param name="contentStore">The file store that the directory will be relative to (the directory root as
        /// provided by GetFilePathToContent() or GetWebPathToContent())</param>
        /// <param name="cfg">The configuration for the current tenant.</param>
        /// <returns>The name of the directory, relative to the file store specified via contentStore and the directory
        /// root implied by that file store.</returns>
        public virtual string GetContentDirectoryName(ExternalPackageId pkgId, IStreamingFileStore contentStore,
            ExternalConfiguration cfg)
        {            
            var badCharsPlatform = new Regex(@"[\\/<>:""?*]+");
            var endsFullOfDigits = new Regex(@"/\d+$");
            // calling CreateVersionlessCopy is probably unnecessary, but it is the safest here as the normal
            // IPId.PersistToString(false) does not _promise_ a versionless copy, just that it produces values useable
            // for indexing data in a database -- and because our persisted format is valuely-flexible
            // we can't afford unexpected changes
            var firstPart = pkgId.CreateVersionlessCopy().PersistToString(false)
                .Replace("|","_").Replace("!","_");

            // An id ending in a slash followed by digits only is rejected, because the version
            // number is appended the same way and the two could not be told apart.
            if (endsFullOfDigits.IsMatch(firstPart))
            {
                throw new InvalidOperationException("The course ID must not end with a forward " +
                        "slash followed by only digits");
            }
            if (badCharsPlatform.IsMatch(firstPart))
            {
                throw new InvalidOperationException("The directory name '" + firstPart + "' contains an " +
                    "invalid character.");
            }
            return firstPart + contentStore.DirectorySeparator + pkgId.VersionId;
        }

        /// <summary>
        ///     Gets tags that should be applied to a registration launch based off of sent in parameters.  An example of those parameters are as
        ///following:                
        ///                 <paramName>learnerTags</paramName>
        ///                 <paramValue>aTag,bTag,cTag</paramValue>
        /// </summary>
        /// <param name="requestContext"> the http request that hold's the parameters to check for tag values </param>
        /// <param name="externalRegistrationId">The external id of the registration.</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public virtual RegistrationTags GetTagsOnLaunch(HttpRequest requestContext, ExternalRegistrationId externalRegistrationId, ExternalConfiguration externalConfig)
        {
            ArrayList learnerTags = null;
            ArrayList courseTags = null;
            ArrayList registrationTags = null;

            var learnerTagParamValue = HttpUtil.GetParamValue(requestContext, "learnerTags");
            var courseTagParamValue = HttpUtil.GetParamValue(requestContext, "packageTags");
            var registrationTagParamValue = HttpUtil.GetParamValue(requestContext, "registrationTags");

            // Get the learner tags
            try
            {
                if (learnerTagParamValue != null)
                {
                    learnerTags = new ArrayList();

                    if (learnerTagParamValue.Length > 0)
                    {
                        Logger.InfoFormat("Got Learner Tags: {0}",
                            LogRedactor.Redact(learnerTagParamValue));

                        // A comma at index 0 is treated as no separator, so ",a" is stored as the
                        // single tag ",a". Split parts are not trimmed.
                        if (learnerTagParamValue.IndexOf(",") > 0)
                        {
                            learnerTags.AddRange(learnerTagParamValue.Split(','));
                        }
                        else
                        {
                            learnerTags.Add(learnerTagParamValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(GetString("Unable to parse comma-delimited list of learner tags.  " +
                    "Sent '{0}'.  Exception: {1}", LogRedactor.Redact(learnerTagParamValue), e.Message), e);
            }


            // Get the course tags
            try
            {
                if (courseTagParamValue != null)
                {
                    courseTags = new ArrayList();

                    if (courseTagParamValue.Length > 0)
                    {
                        Logger.InfoFormat("Got Package Tags: {0}",
                            LogRedactor.Redact(courseTagParamValue));

                        if (courseTagParamValue.IndexOf(",") > 0)
                        {
                            courseTags.AddRange(courseTagParamValue.Split(','));
                        }
                        else
                        {
                            courseTags.Add(courseTagParamValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(GetString("Unable to parse comma-delimited list of course tags.  " +
                    "Sent '{0}'.  Exception: {1}", LogRedactor.Redact(courseTagParamValue), e.Message), e);
            }

            // Get the registration tags
            try
            {
                if (registrationTagParamValue != null)
                {
                    registrationTags = new ArrayList();

                    if (registrationTagParamValue.Length > 0)
                    {
                        Logger.InfoFormat("Got Registration Tags: {0}",
                            LogRedactor.Redact(registrationTagParamValue));

                        if (registrationTagParamValue.IndexOf(",") > 0)
                        {
                            registrationTags.AddRange(registrationTagParamValue.Split(','));
                        }
                        else
                        {
                            registrationTags.Add(registrationTagParamValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(GetString("Unable to parse comma-delimited list of registration tags.  " +
                    "Sent '{0}'.  Exception: {1}", LogRedactor.Redact(registrationTagParamValue), e.Message), e);
            }

            // Get the existing persisted tags to merge against
            var persistedCourseTags = GetPackageTags(
                GetExternalPackageIdFromExternalRegId(externalRegistrationId, externalConfig, true), externalConfig);

            var persistedLearnerTags =
                GetLearnerTags(externalRegistrationId.GetLearnerInformation(externalConfig).Id, externalConfig);

            // Merge in the learner tags
            foreach (string newLearnerTag in persistedLearnerTags)
            {
                if (learnerTags == null)
                    learnerTags = new ArrayList();

                if (!learnerTags.Contains(newLearnerTag))
                    learnerTags.Add(newLearnerTag);
            }

            // Merge in the course tags
            foreach (string newCourseTag in persistedCourseTags)
            {
                if (courseTags == null)
                    courseTags = new ArrayList();

                if (!courseTags.Contains(newCourseTag))
                    courseTags.Add(newCourseTag);
            }

            return new RegistrationTags(learnerTags, courseTags, registrationTags);
        }

        // Proxy object for server utilities.
        public HttpHelper Server
        {
            get
            {
                return new HttpHelper();
            }
        }

        public string GetScormEngineUrl(string configurationPropertyName, string defaultPage)
        {
            var val = GetConfigurationSetting(configurationPropertyName, "");

            if (String.IsNullOrEmpty(val))
            {
                return GetScormEngineUrl(defaultPage);
            }
            return val;
        }

        public string GetScormEngineUrl(string defaultPage)
        {
            var retVal = ConfigurationManager.GetBaseSettings().CyririoEngineUrl;
            if (!retVal.EndsWith("/")) { retVal += "/"; }
            if (defaultPage.StartsWith("/")) { defaultPage = defaultPage.Substring(1); }
            retVal = retVal + defaultPage;

            // The page extension is added only when the last path segment has no dot and is not
            // empty, so "Logger" gains the extension while "a.html" and a trailing slash do not.
            var split = retVal.Split('/');
            var lastPart = split[split.Length - 1];

            if (!string.IsNullOrEmpty(lastPart) && !lastPart.Contains("."))
            {
                retVal += PlatformInfo.getCosmeticPageExtension();
            }

            return retVal;
        }

        /// <summary>
        /// Gets the versions of packages that are associated with the external package id.
        /// </summary>
        /// <param name="externalPackageId"></param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public int[] GetPackageVersionIds(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            Logger.Debug("Default GetPackageVersionIds() called - integration SQL invoked");

            var client = externalConfig.CreateDataHelper();
            var neededProps = new ArrayList();
            neededProps.Add("VersionId");

            var spp = externalPackageId.BuildSPParams(neededProps);
            spp.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var sql = "\r\n                SELECT version_id\r\n" +
                      "                    FROM " + ConfigurationManager.GetBaseSettings().SchemaPrefix +
                      "ScormPackage pkg\r\n" +
                      "                    WHERE engine_tenant_id = @engine_tenant_id AND " +
                      externalPackageId.BuildWhereClause("pkg", neededProps) + " ORDER BY pkg.version_id";
            var rows = client.ExecuteSQLReturnDbRows(sql, spp);

            var theVals = new ArrayList();
            foreach (var row in rows)
            {
                theVals.Add(row.GetInt(0));
            }
            return theVals.ToArray(typeof(int)) as int[];
        }

        /// <summary>
        /// Get the list of instance IDs associated with the given external registration (ignoring instance ID)
        /// </summary>
        /// <param name="externalReg">The external ID of the registration.</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// <returns></returns>
        public int[] GetRegistrationInstanceIds(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            Logger.Debug("Default GetRegistrationInstanceIds() called - integration SQL invoked");

            var client = externalConfig.CreateDataHelper();
            var neededProps = new ArrayList();
            neededProps.Add("InstanceId");

            var spp = externalReg.BuildSPParams(neededProps);
            spp.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));

            var sql = "\r\n                SELECT\r\n                    instance_id\r\n" +
                      "                FROM\r\n                    " +
                      ConfigurationManager.GetBaseSettings().SchemaPrefix + "ScormRegistration reg\r\n" +
                      "                WHERE\r\n                    engine_tenant_id = @engine_tenant_id AND\r\n                    " +
                      externalReg.BuildWhereClause("reg", neededProps) + "\r\n" +
                      "                ORDER BY reg.instance_id";
            var rows = client.ExecuteSQLReturnDbRows(sql, spp);

            var theVals = new ArrayList();
            foreach (var row in rows)
            {
                theVals.Add(row.GetInt(0));
            }
            return theVals.ToArray(typeof(int)) as int[];
        }
        
        /// <summary>
        /// Indicates whether or not a new package version should be created with the given learningObjectToImport.  To cause the 
        /// version to be zero, call ShouldCreateNewRegistrationInstance() with a registration ID built with the updated package ID.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <param name="newLearningObjectToImport"></param>
        /// <param name="externalPackage"></param>
        /// <returns></returns>
        public virtual bool ShouldCreateNewPackageVersion(LearningObject newLearningObjectToImport,
            ExternalPackageId externalPackage, ExternalConfiguration externalConfig)
        {
            return ConfigurationManager.GetBaseSettings().IsPackageVersioningEnabled;
        }

        public virtual bool ShouldNewPackageVersionInheritPreviousPackageProperties(ExternalPackageId externalPackage, ExternalConfiguration externalConfig)
        {
            return true;
        }

        /// <summary>
        ///     Indicates wether or not a new registration instance should be created from
        /// the pristine package, preseving no data from the existing current registration.
        /// If no instances currently exist, this method IS NOT called, because AcquireRegistration()
        /// acts just like create-registration, and creates a package with instance 0.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <returns></returns>
        public virtual bool ShouldCreateNewRegistrationInstance(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            var inc = new RegistrationInstanceIncrementTiming(externalReg.GetSettings(externalConfig).WhenToRestartRegistration);
            switch (inc.Value)
            {
                case RegistrationInstanceIncrementTimingValue.NEVER:
                    return false;
                // Each restart policy combines a newer-version check with a status check. An
                // unknown policy value throws instead of defaulting to never.
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_COMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return NewerPackageVersionExists(externalReg, externalConfig) && RegistrationIsComplete(externalReg, externalConfig);
                case RegistrationInstanceIncrementTimingValue.WHEN_NEWER_PACKAGE_VERSION_EXISTS:
                    return NewerPackageVersionExists(externalReg, externalConfig);
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_COMPLETE:
                    return RegistrationIsComplete(externalReg, externalConfig);
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_SATISFIED:
                    return SuccessStatusIs(externalReg, externalConfig, Success.PASSED);
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_SATISFIED_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return NewerPackageVersionExists(externalReg, externalConfig) && SuccessStatusIs(externalReg, externalConfig, Success.PASSED);
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_INCOMPLETE_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return NewerPackageVersionExists(externalReg, externalConfig) && !RegistrationIsComplete(externalReg, externalConfig);
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_FAILED:
                    return SuccessStatusIs(externalReg, externalConfig, Success.FAILED);
                case RegistrationInstanceIncrementTimingValue.WHEN_EXISTING_REG_IS_FAILED_AND_NEWER_PACKAGE_VERSION_EXISTS:
                    return NewerPackageVersionExists(externalReg, externalConfig) && SuccessStatusIs(externalReg, externalConfig, Success.FAILED);
                default:
                    throw new ScormContentPlayerApplicationException("Given RegistrationInstanceIncrementTimingValue not handled: " + inc);
            }
        }

        private bool NewerPackageVersionExists(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            var extPkg = GetExternalPackageIdFromExternalRegId(externalReg, externalConfig, true);
            // A newer version exists when the registration's package version is lower than the
            // highest version stored.
            return extPkg.VersionId < ScormEngineManager.Implementation.GetMaxVersionId(extPkg, externalConfig);
        }
        private static bool SuccessStatusIs(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig, Success success)
        {
            var summ = ScormEngineManager.Implementation.GetRegistrationSummary(externalReg, externalConfig);
            return summ.SuccessStatus == success;
        }
        private static bool RegistrationIsComplete(ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            var summ = ScormEngineManager.Implementation.GetRegistrationSummary(externalReg, externalConfig);
            return summ.CompletionStatus == Completion.COMPLETE;
        }

        #endregion

        #region Package / Learner / Registration Tag Utilities

        /// <summary>
        ///  Associates the package with the list of package tags.
        ///  <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <param name="tags">A list of strings that need to be associated with the package.  What each tag means
        /// is application dependent.</param>
        /// <param name="externalPackageId">The course ID for a course in a learning management system</param>
        /// <param name="updateBy">Anytime a tag is added or removed, this value must be persisted along with
        /// the tag on whatever object the tag is added.  This particular integration method call provides the 
        /// identifier/id of entity that the a tag is being saved on</param>
        public virtual void SavePackageTags(ArrayList tags, ExternalPackageId externalPackageId,
                                                   ExternalConfiguration externalConfig, string updateBy)
        {
        }

        /// <summary>
        /// Associates the learner with the list of learner tags.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <param name="tags">A list of strings that need to be associated with the learner.  What each tag means
        /// is application dependent.</param>
        /// <param name="learnerId">The albeit external unique identifier for a learner in the LMS.</param>
        /// <param name="updateBy">Anytime a tag is added or removed, this value must be persisted along with
        /// the tag on whatever object the tag is added.  This particular integration method call provides the 
        /// identifier/id of entity that the a tag is being saved on</param>
        public virtual void SaveLearnerTags(ArrayList tags, string learnerId, ExternalConfiguration externalConfig, string updateBy)
        {
        }

        /// <summary>
        /// Associates the registration with the list of registration tags.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <param name="tags">The tags that need to be associated with the registration.  What each tag means
        /// is application dependent.</param>
        /// <param name="externaRegistrationId">The external ID of the registration.</param>
        /// <param name="updateBy">Anytime a tag is added or removed, this value must be persisted along with
        /// the tag on whatever object the tag is added.  This particular integration method call provides the 
        /// identifier/id of entity that the a tag is being saved on</param>
        public virtual void SaveRegistrationTags(RegistrationTags tags, ExternalRegistrationId externaRegistrationId,
                                                        ExternalConfiguration externalConfig, string updateBy)
        {
        }

        /// <summary>
        /// Gets all tags associated with the Learner.
        /// This integration level method is probably not needed for future use.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <param name="learnerId">Identifier of a learner, string generally only has meaning in
        /// integrations with the remote system.</param>
        /// <returns></returns>
        public virtual ArrayList GetLearnerTags(string learnerId, ExternalConfiguration externalConfig)
        {
            return new ArrayList();
        }

        /// <summary>
        /// Gets all tags associated with the package.
        /// This integration level method is probably not needed for future use.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <param name="externalPackageId">The external unique identifier for a course known to an LMS or 
        /// other Engine client.</param>
        /// <returns></returns>
        public virtual ArrayList GetPackageTags(ExternalPackageId externalPackageId, ExternalConfiguration externalConfig)
        {
            return new ArrayList();
        }

        /// <summary>
        /// Gets all tags associated with the Registration.
        /// This integration level method is probably not needed for future use.
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <param name="externalRegistrationId">The external unique identifier for a registration known to an LMS or 
        /// other Engine client.</param>
        /// <returns></returns>
        public virtual RegistrationTags GetRegistrationTags(ExternalRegistrationId externalRegistrationId, ExternalConfiguration externalConfig)
        {
            return new RegistrationTags(new ArrayList(), new ArrayList(), new ArrayList());
        }

        #endregion

        #region Learner Utilities

        /// <summary>
        ///     Retrieves information about the learner.
        /// Note: This method must succeed for normal SCORM Engine activity to occur (i.e. create registration).
        /// Note: Integration may be forced to use the default values even if you return something: i.e. if two
        /// different registrations reference the same LearnerID, and the same Course ID, only one result may be
        /// returned for both calls to GetLearnerInformation()
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        /// </summary>
        /// <returns></returns>
        public virtual Learner GetLearnerInformation(ExternalRegistrationId externalReg,
            ExternalConfiguration externalConfig)
        {
            throw new NotImplementedException("GetLearnerInformation is not implemented");
        }

        /// <summary>
        /// Allows an LMS or other Integration to alter the name and other properties of an automatically created learner.
        /// This method only needs to be implemented if you intend to support a namespace of learners that do not need their information set explicitly.
        /// The default implementation only verifies that the given learner matches what GetLearnerInformation returns.
        /// </summary>
        /// <param name="learner">The default learner or the learner with the information to set in your systems.</param>
        /// <param name="externalReg">The registration being set</param>
        /// <param name="externalConfig">The global configuration for this specific instance of package playback</param>
        public virtual void SetLearnerInformation(Learner learner, ExternalRegistrationId externalReg, ExternalConfiguration externalConfig)
        {
            var actual = this.GetLearnerInformation(externalReg, externalConfig);
            if (!actual.Equals(learner))
            {
                throw new NotImplementedException("SetLearnerInformation must be implemented since the learner" +
                " information provided does not match that returned by GetLearnerInformation(externalReg, externalConfig)," +
                " and therefore needs to be stored.");
            }
        }

        #endregion

        #region Misc. Utilities

        /// <summary>
        ///     Allows an integration to modify the external config object in some way before
        /// it's used.
        /// </summary>
        /// <param name="config"></param>
        public virtual void CustomizeExternalConfigurationObject(ExternalConfiguration config)
        {
        }

        #endregion

        /// <summary>
        ///     Allows the integration to determine all tenants available for a system.
        /// This is not something normally required, as a new tenant is specified normally
        /// via a query string parameter.  This method is only expected to be used in
        /// offline rollups and system-level, multi-tenant operations.
        /// </summary>
        public virtual void AddMultiTenantExternalConfigurations(ICollection<ExternalConfiguration> externalConfigs)
        {

        }

        public virtual ExternalPackageId AddExternalPackage(Manifest manifest, string webPathToCourse, ExternalConfiguration externalConfig)
        {
            throw new NotImplementedException("AddExternalPackage is not implemented.");
        }

        #region PENS

        public virtual ExternalConfiguration PensLoadExternalConfiguration(PensCommand command)
        {
            var retVal = GetExternalConfigurationObject();
            retVal.ParseFromString(command.SerializedExternalConfiguration);
            return retVal;
        }

        public virtual ShouldProceed PensShouldAcceptCommand(PensCommand command, HttpRequest pensRequest, ExternalConfiguration config)
        {
            var supplied = command.SystemUserId;
            var suppliedSecret = command.SystemPassword;
            // Both the id and the secret must be present; a missing value is reported as not
            // authenticated before any credential lookup takes place.
            if (String.IsNullOrEmpty(supplied) || String.IsNullOrEmpty(suppliedSecret))
            {
                Logger.Info("PENS request did not contain system-user-id and system-password necessary for authentication");
                throw new PensException(PensError.Error.NOT_AUTHENTICATED, new Exception("authentication is required for this PENS endpoint"));
            }
            var authorization = CredentialRepository.GetCredential(supplied, config);
            // An unknown id and a wrong secret produce the same error, so the response does not
            // show which of the two was wrong.
            if (authorization == null || !PasswordHashing.Verify(suppliedSecret, authorization.HashedSecret))
            {
                Logger.InfoFormat("PENS request: invalid system-user-id '{0}' or system-password", supplied);
                throw new PensException(PensError.Error.NOT_AUTHENTICATED, new Exception("invalid authentication credentials provided"));
            }
            // The credential must hold the pens:collect scope, which the static constructor
            // registers as a valid scope.
            if (!authorization.IsOneOfGranted(CollectionUtils.AsCollection(new[] {scopeRequestPens})))
            {
                Logger.InfoFormat("PENS request: supplied credential for id {0} does not contain the {1} scope necessary", supplied, scopeRequestPens);
                throw new PensException(PensError.Error.NOT_AUTHENTICATED, new Exception("credentials provided do not have the proper scope"));
            }
            // A credential with no tenant name is accepted for every tenant; one bound to a tenant
            // must match the request's tenant, compared without regard to case.
            if (authorization.TenantName != null
                && !authorization.TenantName.Equals(config.EngineTenantName, StringComparison.OrdinalIgnoreCase))
            {
                Logger.InfoFormat("PENS request: supplied credential for id {0} is only allowed for tenant {1}, but request is for tenant {2}"
                    , supplied, authorization.TenantName, config.EngineTenantName);
                throw new PensException(PensError.Error.NOT_AUTHENTICATED, new Exception("credentials provided are invalid for this tenant"));
            }
            return new ShouldProceed(true, "");
        }

        public virtual void PensCommandAccepted(PensCommand command, HttpRequest pensRequest, ExternalConfiguration config)
        {
        }

        public virtual ShouldProceed PensShouldRetreivePackage(PensCommand command, ExternalConfiguration config)
        {
            return new ShouldProceed(true, "");
        }

        public virtual ShouldProceed PensShouldImport(PensCommand command, ExternalConfiguration config)
        {
            return new ShouldProceed(true, "");
        }

        /// <summary>
        /// Assigns an id that will be used to uniquely identify the package imported via PENS.  This should be either
        /// a UUID-namespace value based off of the package ID value in the command (and possibly other content in
        /// the package), or a GUID value.  To assure the same course is imported repeatedly without duplication,
        /// make sure that the same inputs always map to the same package ID.  Try to accommodate the same content
        /// being pushed on more than one channel as well.
        /// </summary>
        public ExternalPackageId PensAssignPackageId(PensCommand command, string packageZipFilePath,
            ExternalConfiguration config)
        {
            var retVal = GetExternalPackageIdObject();
            // Each call builds a new random id, so the same PENS package pushed twice is never
            // detected as a duplicate by this default.
            retVal.ParseFromString("PENS-" + Guid.NewGuid());
            return retVal;
        }
        public virtual ImportResult PensImport(PensCommand command, ExternalPackageId existingPkgId, ExternalConfiguration config)
        {
            IPensManager pens = command.PensManager;
            var packageZipFilePath = pens.LocalPackagePath;
            var courseId = pens.CourseName;
            PensDuplicateAction action = PensDuplicateAction.IMPORT_NEW;
            if (existingPkgId != null)
            {
                action = GetPensDuplicateAction(command, config);
                Logger.InfoFormat("PensImport: duplicate package ID, taking action: {0}", action);
                if (action == PensDuplicateAction.REJECT)
                {
                    throw new PensException(PensError.Error.PARAMETER_PACKAGE_ID_DUPLICATE
                        , new Exception("duplicate package ID, a package with the same ID has been " +
                        "successfully processed."));
                }
            }
            ExternalPackageId pkgId = null;
            ImportHelper.Mode mode = ImportHelper.Mode.NormalImport;
            // Overwriting assets reuses a clone of the existing id; importing new assigns a fresh
            // versionless id and insists it differs from the duplicate's; versioning strips the
            // existing version so a new one is numbered below.
            if (existingPkgId != null && action == PensDuplicateAction.OVERWRITE_ASSETS)
            {
                mode = ImportHelper.Mode.OverwriteAssets;
                pkgId = (ExternalPackageId)existingPkgId.Clone();
            }
            else if (existingPkgId == null || action == PensDuplicateAction.IMPORT_NEW)
            {
                pkgId = PensAssignPackageId(command, packageZipFilePath, config);
                // The assigned id has to be versionless, because the version number is allocated
                // below as one past the current highest.
                if (pkgId.IsVersionInitialized)
                {
                    throw new InvalidOperationException("PensAssignPackageId returned a versioned ID, it must " +
                        "return a versionless ID: " + pkgId);
                }
                if (existingPkgId != null
                    && (existingPkgId.CreateVersionlessCopy().PersistToString(false)) ==
                    pkgId.PersistToString(false))
                {
                    throw new InvalidOperationException("PENS is set to import a new package on duplicates," +
                        " but PensAssignPackageId did not assign a new ID: " + pkgId);
                }
            }
            else if (existingPkgId != null && action == PensDuplicateAction.VERSION)
            {
                pkgId = existingPkgId.CreateVersionlessCopy();
            }
            else
            {
                throw new NotImplementedException(string.Format("Unhandled combination of existing package ({0}) and PENS duplicate action ({1})",
                    existingPkgId, action));
            }

            if (!pkgId.IsVersionInitialized)
            {
                // The new version is the current highest version plus one; for example, a highest
                // version of 3 gives a new version of 4.
                pkgId.VersionId = ScormEngineManager.Implementation.GetMaxVersionId(pkgId, config) + 1;
            }
            return ImportHelper.ImportZipFile(packageZipFilePath, pkgId, config, true, mode, null, null, null);
        }

        public virtual ShouldProceed PensShouldSendAlert(PensCommand command, ExternalConfiguration config)
        {
            return new ShouldProceed(true, "");
        }

        /// <summary>
        /// Indicates whether or not a package should be deleted after the import has been performed.
        /// The default is to delete the package if the import was successful, but to keep it otherwise
        /// so it can be examined.
        /// </summary>
        public virtual bool PensShouldDeletePackageAfterImport(PensCommand command, bool importWasSuccessful)
        {
            return importWasSuccessful;
        }

        /// <summary>
        /// Gets a Message object that can be used as a template
        /// to build a message of a particular type.  The Body of this message is empty, because
        /// the message body is normally built up by a set of tokens included from the command
        /// object.
        /// </summary>
        public virtual PensMessage GetPensMessageTemplate(PensCommand command, PensMessageType messageType,
            ExternalConfiguration config)
        {
            var retVal = new PensMessage();
            switch (messageType)
            {
                case PensMessageType.ALERT:
                    retVal.Title = "Completed $Step$ for package '$titleOrId$'";
                    break;
                case PensMessageType.RECEIPT:
                    retVal.Title = "Command received for package '$titleOrId$'";
                    break;
                case PensMessageType.ALERT_ERROR:
                    retVal.Title = "Error during $Step$ for package '$titleOrId$'";
                    retVal.Body = "error: $errorNumber$\r\n";
                    retVal.Body += "error-text: $errorString$";
                    break;
                default:
                    retVal.Title = "Unknown message type.";
                    break;
            }

            var commonStuff = "Package ID: $package-id$\r\n";
            commonStuff += "Package URL: $package-url$\r\n";
            commonStuff += "Requested at $request-time$, by $system-user-id$ ($client$)\r\n";
            commonStuff += "\r\n";
            commonStuff += "Warnings:\r\n$warnings$\r\n";
            if (string.IsNullOrEmpty(retVal.Body))
            {
                retVal.Body = commonStuff;
            }
            else
            {
                retVal.Body = retVal.Body + "\r\n" + commonStuff;
            }
            return retVal;
        }

        /// <summary>
        /// Control which default tokens are passed in for configuration of the various PENS
        /// notifications.
        /// </summary>
        /// <returns></returns>
        public virtual IDictionary OverridePensMessageTokens(IDictionary coreTokens, PensCommand command, PensMessageType msgType,
            PensMessageProtocol msgProtocol, ExternalConfiguration config)
        {
            return coreTokens;
        }

        public virtual SMTPHelper GetSMTPHelper(ExternalConfiguration config)
        {
            var host = GetConfigurationSetting("SMTP_Host");
            var port = int.Parse(GetConfigurationSetting("SMTP_Port", "0"));
            var user = GetConfigurationSetting("SMTP_User", "");
            var password = GetConfigurationSetting("SMTP_Password", "");
            var secure = CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting("SMTP_UseSecureConnection", "true"));
            return new SMTPHelper(host, port, user, password, secure);
        }
        public virtual System.Net.Mail.MailMessage OverridePensMessage(PensCommand command, System.Net.Mail.MailMessage msg,
            PensMessageType msgType, ExternalConfiguration config)
        {
            return msg;
        }

        public virtual string PensGetStepName(PensCommand command, ExternalConfiguration config)
        {
            if (command.InternalStep == PensInternalStep.RECEIPT)
            {
                return "acknowledge command receipt";
            }
            if (command.InternalStep == PensInternalStep.DOWNLOAD)
            {
                return "download";
            }
            if (command.InternalStep == PensInternalStep.IMPORT)
            {
                return "import";
            }
            if (command.InternalStep == PensInternalStep.DONE)
            {
                return "done";
            }
            if (command.InternalStep == PensInternalStep.DELETED)
            {
                return "delete";
            }
            throw new NotImplementedException("Unhandled internal step: " + command.InternalStep);
        }

        /// <summary>
        /// Post the given data (if desired) to some system
        /// </summary>
        public virtual void PensPerformPostImportActions(PensPostImportInfo info, ExternalConfiguration config)
        {
        }

        public virtual void PensPerformPostRetreiveActions(PensStepInfo info,
            ExternalConfiguration config)
        {
        }

        /// <summary>
        /// One location to change what the engine does when there's a duplicate found.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public virtual PensDuplicateAction GetPensDuplicateAction(PensCommand command,
            ExternalConfiguration config)
        {
            return PensDuplicateAction.REJECT;
        }

        public virtual PensShouldRetry PensShouldRetryAfter(Exception ex, PensStepInfo info,
            PensInternalStep step, bool isPostProcessError, ExternalConfiguration config)
        {
            // if the failure happens in the import step, always fail
            if (info.CollectRequest.InternalStep == PensInternalStep.IMPORT)
            {
                return new PensShouldRetry(PensShouldRetryAction.fail);
            }
            // if we've retried too many times, or if retrying was due to a failure AFTER everything was done
            // (notification errors or db logging errors since they're too undependable)
            // then always fail so the rest of the request can proceed normally
            if (info.CollectRequest.FailedCount <= 3 && !isPostProcessError)
            {
                DateTime next;
                // The backoff grows with the failure count: 5 minutes after the first failure, 1
                // hour after the second, and 2 hours after the third. A count of zero also takes
                // the 2-hour default.
                switch (info.CollectRequest.FailedCount)
                {
                    case 1:
                        next = DateTime.Now.AddMinutes(5);
                        break;
                    case 2:
                        next = DateTime.Now.AddHours(1);
                        break;
                    default:
                        next = DateTime.Now.AddHours(2);
                        break;
                }
                return new PensShouldRetry(PensShouldRetryAction.retry, next);
            }
            return new PensShouldRetry(PensShouldRetryAction.fail);
        }

        /// <summary>
        /// Convert the given package ID as provided in the PENS command into a valid course name
        /// in the Engine.  This call may not be returning unique names, if multiple channels are in
        /// use and the package ID is just a path on each domain.  Also, remember that the course
        /// key need not be returned to the system providing the PENS command, so this method
        /// incorporate some part of the package ID that makes sense in your system.
        /// </summary>
        /// <param name="command"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public virtual string GetPensCourseName(PensCommand command, ExternalConfiguration config)
        {
            return "Pens_" + command.Id;
        }

        #endregion

        #region Encryption

        protected StringEncryption Encryptor
        {
            get
            {
                return StringEncryption.Instance;
            }
        }

        public virtual string Encrypt(string plain)
        {
            if (Encryptor != null)
                return Encryptor.Encrypt(plain, true);
            return plain;
        }

        public virtual string Decrypt(string encrypted)
        {
            if (Encryptor != null)
                return Encryptor.Decrypt(encrypted, true);
            return encrypted;
        }

        #endregion

        #region TinCan (those without version)

        /// <summary>
        ///     This is deprecated
        /// </summary>
        public virtual string TinCanGetEndpointURL(TCAPIContext ctx, string absoluteUrlPrefix)
        {
            var defaultPage = TCAPIProcessorBase.GetXAPIUrlPrefix();
            string retVal;
            if (ctx.ExternalConfiguration.Settings.IsSettingProvided("xAPIUrl"))
            {
                retVal = ctx.ExternalConfiguration.Settings.xAPIUrl;
            }
            else
            {
                retVal = GetScormEngineUrl("xAPIUrl", defaultPage);
            }

            if (!retVal.ToLowerInvariant().StartsWith("http"))
            {
                if (!retVal.StartsWith("/"))
                {
                    absoluteUrlPrefix += '/';
                }
                retVal = absoluteUrlPrefix + retVal;
            }

            if (!retVal.EndsWith("/"))
            {
                retVal += "/";
            }
            //Multi Tenant XAPI changes
            if (ctx.ExternalConfiguration.IsEngineTenantNameInitialized)
            {
                retVal = retVal + HttpUtility.UrlEncode(ctx.ExternalConfiguration.InvariantEngineTenantName) + "/";
            }

            return retVal;
        }

        /// <summary>Deprecated</summary>
        [Obsolete]
        public virtual string TinCanGetEngineActivityIdSuffix(ExternalPackageId packageId, ExternalConfiguration config)
        {
            return GetScormPackageIdFromExternalPackageId(packageId, config);
        }
        /// <summary>
        ///     Should always return true, except in old integrations.
        /// </summary>
        /// <returns></returns>
        public virtual bool TinCanUseMultipleEndpoints()
        {
            return true;
        }

        public virtual TCAPIContext TinCanPostProcessContext(TCAPIContext context, IDictionary requestParameters,
            string endPointExtraInformation)
        {
            // tenant is used to override the TCAPI Context Service Account authentication validation.
            if (!String.IsNullOrEmpty(endPointExtraInformation))
            {
                // The extra endpoint information may hold only one path segment, the tenant name;
                // leading and trailing slashes are trimmed and the name is lowercased before use.
                var tenantNamePart = endPointExtraInformation.Trim('/');
                if (tenantNamePart.Contains("/"))
                {
                    throw new InvalidArgumentException("Malformed URL: too many parts in extra endpoint information");
                }
                if (!String.IsNullOrEmpty(tenantNamePart))
                {
                    context.ExternalConfiguration.EngineTenantName = tenantNamePart.ToLowerInvariant();
                }
            }

            // The tenant name is validated even when none came from the URL, so a configuration
            // without a valid tenant name fails here.
            if (!context.ExternalConfiguration.IsValidTenantName)
            {
                throw new InvalidArgumentException("Invalid tenant name: '" +
                                                   context.ExternalConfiguration.EngineTenantName + "'");
            }
            return context;
        }

        /// <summary>
        /// Allows integrations to provide multiple, if needed
        /// </summary>
        /// <returns></returns>
        public virtual List<TCAPIContext> TinCanGetMultiTenantContexts()
        {
            var res = new List<TCAPIContext>();
            foreach (var config in ExternalConfiguration.CreateAll())
            {
                res.Add(TinCanBuildContext(config, true));
            }
            return res;
        }

        public virtual void TinCanStatementsStored(
            TCAPIContext context,
            TorsaNor.ScormContentPlayer.Logic.TinCan.Statement[] statements
        )
        {
            // Do nothing by default
        }

        public virtual void TinCanActivitiesStored(
            TCAPIContext context,
            List<TinCanActivity> activities
        )
        {
            // Do nothing by default
        }
        #endregion

        #region TinCan

        /// <summary>
        /// A context that acts with the system's (root) authority, for the engine's own statements,
        /// documents and activities.
        /// </summary>
        public TCAPIContext TinCanBuildContext(ExternalConfiguration configuration)
        {
            return TinCanBuildContext(configuration, true);
        }

        public TCAPIContext TinCanBuildContext(ExternalConfiguration configuration, bool includeSystemAsserter)
        {
            return TinCanBuildContext(TinCanVersionHelper.GetLatestVersion(), configuration, includeSystemAsserter);
        }

        public virtual TCAPIContext TinCanBuildContext(TinCanVersion tinCanVersion, ExternalConfiguration configuration, bool includeSystemAsserter)
        {
            var retVal = new TCAPIContext();
            retVal.ExternalConfiguration = configuration;
            retVal.RequestVersion = tinCanVersion;

            if (includeSystemAsserter)
            {
                retVal.Asserter = new Asserter(TinCanGetSystemAuthority(retVal),
                    TinCanPermissions.GetRootPermissions());
            }
            return retVal;
        }

        /// <summary>
        /// Called before storing a registration tincan statement
        /// Can be used to change the asserter for validating permissions and associating the authority and tincan statements authority.
        /// Useful for cases where an integration has a set of statements to store by admin for learner.
        /// </summary>
        /// <param name="ctx">The built context that was being used by the mutliteachstatements method.</param>
        /// <param name="scormToTinCan">True if the statements were originally from an AICC, SCORM, or CMI-5 source.</param>
        /// <returns></returns>
        public virtual TCAPIContext TinCanBuildContextForRegistrationStatementStorage(TCAPIContext ctx, bool scormToTinCan)
        {
            return new TCAPIContext(ctx);
        }

        public virtual Actor TinCanGetSystemAuthority(TCAPIContext context)
        {
            var authAcct = new Actor();
            authAcct.Name = "System Authority";
            var account = new AgentAccount();
            account.HomePage = GetSystemHomepageUrl(context.ExternalConfiguration);
            account.Name = "SystemAuthority";
            authAcct.Account = account;

            return authAcct;
        }

        public virtual Dictionary<string, object> TinCanGetAboutExtensions(TCAPIContext context)
        {
            var poweredBy = new Dictionary<string, string>();
            poweredBy["name"] = "xAPI Engine";
            poweredBy["version"] = VersionHelper.GetScormContentPlayerVersion();
            poweredBy["homePage"] = "http://experienceapi.com/lrs-lms/lrs-for-lmss-home/";

            var returnValue = new Dictionary<string, object>();
            returnValue["http://id.tincanapi.com/extension/powered-by"] = poweredBy;
            return returnValue;
        }

        /// <summary>
        /// Provide this method if you add logic in TinCan queries that cause them to not be strictly consistent.  Logic
        /// like that is there by default.  The result of this method is used as the latest date for which data will
        /// be searched for.  Give a value that represents "now", or "barring a failure, any statement you're likely
        /// to get in a query result is expected to be committed in the system no later than [result of this method]"
        /// </summary>
        public virtual DateTime TinCanGetConsistentThroughDate(TCAPIContext context)
        {
            int forwardsGap = 250;
            var thisTenantSettings = context.ExternalConfiguration.Settings;
            if (thisTenantSettings.IsSettingProvided("TenantDatabaseReadReplicaConnectionString"))
            {
                forwardsGap += thisTenantSettings.ReadReplicaMaximumExpectedLagMS;
            }
            // The consistency window reaches 250 ms before now, plus the configured maximum
            // read-replica lag when a read-replica connection string is set. For example, a 1000
            // ms lag setting gives a cutoff 1250 ms in the past.
            return DateTime.UtcNow.AddMilliseconds(-1 * forwardsGap);
        }

        public virtual string TinCanBuildLaunchLink(TCAPIContext context, string launchLink)
        {
            return launchLink;
        }

        public virtual string GetSystemHomepageUrl(ExternalConfiguration externalConfig)
        {
            return externalConfig.Settings.SystemHomepageUrl;
        }

        //Gets the path location for the TinCan files.
        public virtual string GetTinCanFilesPath(ExternalConfiguration externalConfig)
        {
            return externalConfig.Settings.XapiFilesPath;
        }

        public virtual Asserter TinCanGetAsserter(TCAPIContext context, Authentication tinCanAuthorization)
        {
            // The public tenant, when the public endpoint is enabled in system settings, bypasses
            // authentication entirely and gets a root asserter with no authority.
            if (TinCanRequestIsPublicAndAllowed(context))
            {
                return Asserter.GetRootAsserter(null);
            }

            var pbAuthority = TinCanGetAuthority(context, tinCanAuthorization);

            // A missing authority still yields an asserter, but with empty permissions, so every
            // later permission check on it fails.
            if (pbAuthority == null)
                return new Asserter(pbAuthority, new TinCanPermissions());

            if (pbAuthority.__AuthorizationContext != null && pbAuthority.__AuthorizationContext.RootAuthority)
            {
                Logger.Info("***USING ROOT TCAPI ACCOUNT FOR TCAPI ACCESS***");
                return Asserter.GetRootAsserter(pbAuthority);
            }

            var permissions = TinCanGetPermissions(context, pbAuthority);

            return new Asserter(pbAuthority, permissions);
        }

        protected virtual Actor TinCanGetAuthority(TCAPIContext context,
            Authentication tinCanAuthentication)
        {
            var configuration = context.ExternalConfiguration;
            //Special case for when the logging provider uses oAuth
            if (tinCanAuthentication.OAuthCredentials != null)
            {
              return TinCanGetAuthorityFromOAuthCredentials(context, tinCanAuthentication.OAuthCredentials);
            }

            var authHeader = tinCanAuthentication.AuthorizationHeader;

            // Only a header starting with "Basic " or "Basic+" is handled; any other scheme falls
            // through and yields a null authority, which callers treat as unauthenticated.
            if (!string.IsNullOrEmpty(authHeader))
            {
                // if this is Basic Authentication, then the headers will be the Base64
                // encoding of authUsername + ":" + authPassword
                if (authHeader.StartsWith("Basic+")
                    || authHeader.StartsWith("Basic "))
                {
                    // Both accepted prefixes are six characters long, so one substring strips
                    // either form before the Base64 payload is decoded.
                    authHeader = authHeader.Substring(6);

                    string[] userAndPass;
                    try
                    {
                        userAndPass = HttpUtil.Base64Decode(authHeader).Split(new[] { ':' }, 2);
                    }
                    catch (Exception e)
                    {
                        throw new InvalidArgumentException("Malformed authorization header", e);
                    }
                    // Only the first colon separates user from password; a header with no colon
                    // is rejected as malformed.
                    if (userAndPass.Length != 2)
                    {
                        throw new InvalidArgumentException("Malformed authorization header");
                    }
                    var authUsername = userAndPass[0].Trim();
                    var authPassword = userAndPass[1].Trim();
                    // An empty username marks a launch-token login: the password is looked up as a
                    // launch token and the resulting actor is limited to launch permissions for
                    // that one registration.
                    if (string.IsNullOrEmpty(authUsername))
                    {
                        // an empty username means launch credentials
                        var testPassword = authPassword;

                        var lt = Retrieve.Implementation.TinCanGetLaunchToken(testPassword, configuration);
                        if (lt == null)
                        {
                            throw new UnauthorizedException("Invalid credentials");
                        }

                        // The context registration is filled from the token only when the caller
                        // has not already set one, so an explicit registration on the context is
                        // never overwritten.
                        if (context.ExternalRegistrationId == null)
                        {
                            context.ExternalRegistrationId = lt.ExternalRegistrationId;
                        }
                        var a = TinCanGetActor(lt.ExternalRegistrationId, lt.ExternalConfiguration);

                        var scormRegId = Integration.Implementation.GetScormRegistrationIdFromExternalRegistrationId(lt.ExternalRegistrationId, lt.ExternalConfiguration);
                        a.__AuthorizationContext.TinCanRegistrationId = Retrieve.Implementation.GetTinCanRegistrationId(scormRegId, lt.ExternalConfiguration);
                        
                        a.__AuthorizationContext.Permissions = TinCanPermissions.GetLaunchPermissions();
                        a.__AuthorizationContext.LaunchLearningStandard = GetRegistrationLearningStandard(scormRegId, lt.ExternalConfiguration);
                        a.__AuthorizationContext.LaunchToken = lt;

                        return a;
                    }

                    // now check for special-case authentication scenarios.
                    // check for configured accounts first.
                    var act = TinCanGetConfiguredBasicAccount(context, authUsername, authPassword);
                    if (act != null)
                    {
                        return act;
                    }

                    var actProvider = TinCanGetBasicActivityProvider(context, authUsername, authPassword);
                    if (actProvider != null)
                    {
                        return actProvider;
                    }
                    //Check for Callback urls.
                    var callbackAuth = AuthCallbackHandler.GetInstance(configuration).TinCanGetAuthorityFromCallbackUrl(
                        authUsername, authPassword, configuration);

                    if (callbackAuth != null)
                    {
                        return callbackAuth;
                    }

                    // fell through to normal basic authentication...

                    return TinCanGetAuthorityFromBasicAuth(context, authUsername, authPassword);
                }
            }
            return null;
        }

        private LearningStandard GetRegistrationLearningStandard(string scormRegId, ExternalConfiguration externalConfig)
        {
            IDataHelper client = externalConfig.CreateDataHelper();
            var sql = string.Format(@"
                            SELECT learning_standard_id
                            FROM {0}ScormRegistration sr
                                INNER JOIN {0}ScormPackage sp on sr.engine_tenant_id = sp.engine_tenant_id and sr.scorm_package_id = sp.scorm_package_id
                            WHERE sr.engine_tenant_id = @engine_tenant_id AND sr.scorm_registration_id = @scorm_registration_id", ConfigurationManager.GetBaseSettings().SchemaPrefix);
            var spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            spParams.Add(new EngineSPParam("@scorm_registration_id", scormRegId));
            var lsId = client.ExecuteSQLReturnInt(sql, spParams);
            return new LearningStandard(lsId);
        }

        /// <summary>
        /// Used in the typical TinCan {Basic {Base64(publicKey:secretKey)}} Authorization header OR when the authHeader username is not empty;
        /// </summary>
        /// <param name="context"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        protected virtual Actor TinCanGetAuthorityFromBasicAuth(TCAPIContext context, string username, string password)
        {
            return null;
        }

        public virtual ActivityProvider TinCanGetOAuthConsumer(TCAPIContext context, string consumerKey)
        {
            return context.TinCanImplementation.GetStorageFacilities().GetActivityProvider(consumerKey);
        }

        /// <summary>
        /// Used in the case when the logger runs through an OAuth 1.0 Compatible Consumer
        /// </summary>
        protected virtual Actor TinCanGetAuthorityFromOAuthCredentials(TCAPIContext context, Accessor oAuthCredentials)
        {
            var systemHomepageUrl= GetSystemHomepageUrl(context.ExternalConfiguration);
            Actor authority = new TinCan.Group();
            Actor consumerActor = null;
            Actor userActor = null;

            if (!String.IsNullOrEmpty(oAuthCredentials.UserLogin))
            {
                userActor = TinCanGetActorFromOAuthCredentials(context, oAuthCredentials);
            }

            // do NOT create agents for unknown consumers;  the actual underlying validation check will fail
            if (oAuthCredentials.OAuthConsumer.Known) {
                consumerActor = new Actor();
                consumerActor.Account = OAuthUtils.CreateAccount(oAuthCredentials.OAuthConsumer.ConsumerKey,
                    context.ExternalConfiguration);
            }
            else {
                authority.__AuthorizationContext.UnverifiedConsumerKey =oAuthCredentials.OAuthConsumer.ConsumerKey;
            }

            // With both a consumer and a user, the authority is a group of the two that carries
            // the user's permissions; with only one, that actor alone is the authority, and with
            // neither the result is null.
            if ((userActor != null) && (consumerActor != null))
            {
                ((TinCan.Group)authority).Member = new[] { consumerActor, userActor };
                authority.__AuthorizationContext.Permissions = userActor.__AuthorizationContext.Permissions;
            }
            else if (consumerActor != null)
            {
                authority = consumerActor;
            }
            else
            {
                authority = userActor;
            }
            return authority;
        }

        protected virtual Actor TinCanGetActorFromOAuthCredentials(TCAPIContext context, Accessor oAuthCredentials)
        {
            if (oAuthCredentials.UserLogin != null)
            {
                var userActor = new Actor();
                var homePageBase = GetSystemHomepageUrl(context.ExternalConfiguration);
                userActor.Account = new AgentAccount(homePageBase, oAuthCredentials.UserLogin);
                return userActor;
            }
            return null;
        }

        /// <summary>
        /// Creates an <see cref="Actor"/> to be used as the Authority from
        /// an {@link ActivityProvider} using the basic authentication scheme
        /// </summary>
        /// <param name="context"></param>
        /// <returns>The <see cref="Actor"/> corresponding to the given {@link ActivityProvider} if the username and password match
        /// or <c>null</c> if >no <see cref="ActivityProvider"/> is found with a matching name
        /// </returns>
        protected Actor TinCanGetBasicActivityProvider(TCAPIContext context, string providerId, string secret)
        {
            var actProvider = context.TinCanImplementation.GetStorageFacilities().GetActivityProvider(providerId);

            if (actProvider == null)
            {
                return null;
            }
            // The provider must match the secret, use basic auth and not be disabled; a null
            // Enabled value counts as enabled.
            if (!actProvider.Secret.Equals(secret) || actProvider.AuthType != ActivityProviderAuthType.BASICAUTH
                || actProvider.Enabled != null && !(bool)actProvider.Enabled)
            {
                throw new UnauthorizedException("Invalid credentials");
            }

            var permissions = context.TinCanImplementation.GetStorageFacilities()
                .GetActivityProviderPermissions(new[] { providerId });
            // A provider with no permission entry yields null here, which lets the caller go on to
            // the callback and plain basic-auth checks.
            if (!permissions.ContainsKey(providerId))
            {
                Logger.Warning("TinCanActivityProvider with ID " + providerId +
                               " doesn't have any TinCanPermissions");
                return null;
            }

            return new Actor
            {
                Account = new AgentAccount(GetSystemHomepageUrl(context.ExternalConfiguration), actProvider.Id),
                __AuthorizationContext = {Permissions = permissions[providerId]}
            };
        }

        /// <summary>
        ///     Creates an Actor to be used as the Authority from
        /// an entry in the set of basic auth accounts configured for the tenant.
        /// Each account has an associated role, which is used to denote which xAPI permissions this Actor will get:
        /// "user" gets default permissions, "root" gets root permissions, "read-only" gets read-only permissions
        /// and "write-only" gets write-only permissions.
        /// </summary>
        /// <param name="context"></param>
        /// <returns>The <see cref="Actor"/> corresponding to the given configured pair if the username and password match
        /// or <c>null</c> if no pair is found with a matching name</returns>
        protected Actor TinCanGetConfiguredBasicAccount(TCAPIContext context, string username, string password)
        {
            var mappedRoles = new Dictionary<string, TinCanPermissions>();
            mappedRoles["user"] = TinCanPermissions.GetDefaultPermissions();
            mappedRoles["root"] = TinCanPermissions.GetRootPermissions();
            mappedRoles["read-only"] = TinCanPermissions.GetReadOnlyPermissions();
            mappedRoles["write-only"] = TinCanPermissions.GetWriteOnlyPermissions();

            var settings = context.ExternalConfiguration.Settings;
            foreach (var configuredAcct in settings.XapiBasicAccounts)
            {
                // Usernames are compared with ordinal, case-sensitive equality, and the first
                // configured account with that name decides the result.
                if (configuredAcct.User.Equals(username))
                {
                    if (!configuredAcct.VerifyPassword(password))
                    {
                        throw new UnauthorizedException("Invalid credentials");
                    }
                    var retVal = new Actor();
                    retVal.Account = new AgentAccount(GetSystemHomepageUrl(context.ExternalConfiguration), configuredAcct.User);
                    var role = configuredAcct.Role;
                    // A role outside user, root, read-only and write-only throws, so a mistyped
                    // role in configuration fails the request instead of granting default
                    // permissions.
                    if (!mappedRoles.ContainsKey(role))
                    {
                        throw new Exception("Unexpected permission role: " + role);
                    }
                    retVal.__AuthorizationContext.Permissions = mappedRoles[role];
                    return retVal;
                }
            }
            return null;
        }

        protected virtual TinCanPermissions TinCanGetPermissions(TCAPIContext context, Actor authority)
        {
            if (TinCanRequestIsPublicAndAllowed(context))
            {
                return TinCanPermissions.GetRootPermissions();
            }

            if (authority == null)
            {
                return new TinCanPermissions();
            }

            //If the authority has permissions on it, use those
            if (authority.__AuthorizationContext != null && authority.__AuthorizationContext.Permissions != null)
            {
                return authority.__AuthorizationContext.Permissions;
            }

            return TinCanPermissions.GetDefaultPermissions();
        }

        public virtual bool TinCanAllowUnauthenticatedContext(TCAPIContext context)
        {
            return TinCanRequestIsPublicAndAllowed(context);
        }

        protected bool TinCanRequestIsPublicAndAllowed(TCAPIContext context)
        {
            // The tenant name is compared against the invariant form, so "public" matches
            // regardless of the case used in the request.
            return "public".Equals(context.ExternalConfiguration.InvariantEngineTenantName) &&
                   ConfigurationManager.GetSystemSettings().XapiEnablePublicEndpoint;
        }

        /// <summary>
        ///     Indicate whether or not to accept the given TinCan statements, based on the
        /// statement write permissions of the asserter.
        /// WARNING: Different TinCan implementations will have different level of validations
        /// (content database include or not). Please consider that if you are filtering
        /// your own requests to setup a filtering only for one implementation version.
        /// </summary>
        public virtual AllowStatementResult TinCanAllowStatements(TCAPIContext context, Statement[] statements)
        {
            var rule = context.Asserter.Permissions.StatementWrite;
            if (rule == StatementWritePermissions.NONE)
            {
                return new AllowStatementResult(false,
                    "This account does not have any statement writing permissions.");
            }
            if (rule == StatementWritePermissions.ALL || rule == StatementWritePermissions.ASSERTER
                || TinCanRequestIsPublicAndAllowed(context))
            {
                return new AllowStatementResult(true);
            }

            if (rule == StatementWritePermissions.REGISTRATION)
            {
                var authority = context.Asserter.Authority;
                // For an authority group, the registration scope comes from the user member rather
                // than from the group itself.
                if (authority != null && authority is AuthorityGroup)
                {
                    authority = ((AuthorityGroup)authority).GetUser();
                }

                foreach (var s in statements)
                {
                    // Under registration-scoped write permission, a statement is rejected only
                    // when it names a registration that differs from the asserter's one;
                    // statements with no registration are allowed. The comparison ignores case.
                    if (s.Context != null && s.Context.Registration != null && !s.Context.Registration.ToLowerInvariant().Equals(authority.__AuthorizationContext.TinCanRegistrationId.ToLowerInvariant()))
                    {
                        return
                            new AllowStatementResult(false,
                                "Statement" + (s.Id == null ? "" : " with ID '" + s.Id + "'") + " was posted with an existing registration that does not match the registration of this asserter. This is not allowed for this asserter.");
                    }
                }
                return new AllowStatementResult(true);
            }

            // Any statement-write rule not handled above throws instead of quietly allowing or
            // denying.
            throw new Exception("Unexpected rule value: " + rule);
        }

        public virtual bool TinCanAllowActivityWrite(TCAPIContext context, TinCanActivity[] activities)
        {
            var rule = context.Asserter.Permissions.ActivityWrite;
            return rule == ActivityWritePermissions.ALL;
        }

        public virtual bool TinCanAllowActorWrite(TCAPIContext context, Actor actor)
        {
            var rule = context.Asserter.Permissions.ActorWrite;
            return rule == ActorWritePermissions.ALL;
        }

        /// <summary>
        ///     Controls whether GUID-based learner IDs are used instead
        /// of the actual integration-supplied ID, and therefore whether
        /// more than one simultaneous agent property sets are allowed for a 
        /// single registration.
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public virtual bool TinCanAllowMultipleSimultaneousActorIds(TCAPIContext ctx)
        {
            return CommonFunctions.ConvertStringToBoolean(GetConfigurationSetting(
                "TinCanAllowMultipleSimultaneousActorIds", "False"));
        }

        /// <summary>
        /// Return true to cause the given update to activity definitions to be ignored.  This is useful
        /// when the behavior of the definition update would not be what's wanted, i.e.while many activity IDs may exist in xAPI for a logically identical activity, 
        /// if a particular integration plans on supplying interactions of that activity only with one ID, 
        /// then preventing updates of activity definitions using other IDs that refer to that same activity may be desired.  
        /// Note that updates to activity definitions 
        /// typically only occur when launch links are being consumed, 
        /// but they could occur with any inbound statement, 
        /// as any interface leaves the door open for foreign implementations updating activities for their own needs.
        /// </summary>
        /// <param name="updateInfo"></param>
        /// <returns></returns>
        public virtual bool TinCanIgnoreActivityDefinitionUpdates(ActivityDefinitionUpdateInfo updateInfo)
        {
            return false;
        }


        /// <summary>
        /// Checks to see if the asserter has permissions to access this document.
        /// This will return true if the asserter has an authority and
        ///     a) document.authority equals asserter.authority, or
        ///     b) document.authority is null
        /// </summary>
        /// <returns>true if the asserter has rights to access the document. else, false</returns>
        private bool TinCanAsserterAllowedToAccessDocument(TCAPIContext context, Document document)
        {
            Actor authority = context.Asserter.Authority;
            // A document with no authority is open to any asserter that has an authority;
            // otherwise the two authorities must be equal.
            return authority != null && (document.Authority == null || authority.Equals(document.Authority));
        }

        private bool TinCanRegistrationAllowedToAccessDocument(TCAPIContext context, Document document, bool isRead)
        {
            // For a document that is not state, registration scope allows reads and denies writes.
            if (!(document.Context is StateContext))
            {
                return isRead;
            }
            var cntxt = (StateContext)document.Context;

            // A state document with no registration id is open to any registration-scoped
            // asserter.
            if (String.IsNullOrEmpty(cntxt.RegistrationId))
            {
                return true;
            }

            var tcRegId = context.Asserter.Authority.__AuthorizationContext.TinCanRegistrationId;
            if (tcRegId.ToLowerInvariant() == cntxt.RegistrationId.ToLowerInvariant())
            {
                return true;
            }

            // When the registration does not match, access falls back to the authority check, so
            // the document's own authority can still grant access.
            return TinCanAsserterAllowedToAccessDocument(context, document);
        }

        public virtual bool TinCanAllowDocumentRead(TCAPIContext context, Document document)
        {
            var rule = context.Asserter.Permissions.DocumentRead;
            switch (rule)
            {
                case DocumentReadPermissions.ALL:
                    return true;
                case DocumentReadPermissions.ASSERTER:
                    return TinCanAsserterAllowedToAccessDocument(context, document);
                case DocumentReadPermissions.REGISTRATION:
                    return TinCanRegistrationAllowedToAccessDocument(context, document, true);
            }

            return false;
        }

        public virtual bool TinCanAllowDocumentWrite(TCAPIContext context, Document document)
        {
            var rule = context.Asserter.Permissions.DocumentWrite;
            switch (rule)
            {
                case DocumentWritePermissions.ALL:
                    return true;
                case DocumentWritePermissions.ASSERTER:
                    return TinCanAsserterAllowedToAccessDocument(context, document);
                case DocumentWritePermissions.REGISTRATION:
                    return TinCanRegistrationAllowedToAccessDocument(context, document, false);
            }

            return false;
        }

        /// <summary>
        /// Called after a document is saved (created/updated).
        /// </summary>
        public virtual void TinCanDocumentStored(DocumentStoredEvent documentStoredEvent)
        {
        }

        /// <summary>
        ///     This method allows an integration to determine what the default read
        /// permissions for a given asserter is -- programmatically -- rather than as a result of
        /// using a ROOT vs. normal asserter begin established for this call.
        /// </summary>
        public virtual StatementReadPermissions TinCanGetStatementReadPermissions(TCAPIContext context)
        {
            return context.Asserter.Permissions.StatementRead;
        }

        /// <summary>
        /// Returns an Actor representing the learner that this registration launches.
        /// </summary>
        /// <param name="externalRegistration"></param>
        /// <param name="externalConfiguration"></param>
        /// <returns></returns>
        public virtual Actor TinCanGetActor(ExternalRegistrationId externalRegistration, ExternalConfiguration externalConfiguration)
        {
            var learner = externalRegistration.GetLearnerInformation(externalConfiguration);
            return TinCanGetActor(learner, externalConfiguration);
        }

        /// <summary>
        /// Extracts the user-related information from a SCORM learner, and builds it into a TinCan Actor.
        /// Returns an Actor representing the user that this learner object represents.
        /// </summary>
        /// <param name="lrn"></param>
        /// <param name="externalConfiguration"></param>
        /// <returns></returns>
        public virtual Actor TinCanGetActor(Learner lrn, ExternalConfiguration externalConfiguration)
        {
            var systemHomepageUrl = GetSystemHomepageUrl(externalConfiguration);
            var actor = new Actor
                            {
                                Account =
                                    new AgentAccount(systemHomepageUrl, lrn.Id),
                                Name = lrn.FirstName + " " + lrn.LastName
                            };
            return actor;
        }

        /// <summary>
        /// Returns a Person object representing the given Actor
        /// </summary>
        /// <param name="persona"></param>
        /// <returns></returns>
        public virtual Person TinCanGetPerson(TCAPIContext context, Actor persona)
        {
            var person = new Person();
            person.AddPersona(persona);
            return person;
        }

        public virtual void TinCanHandleErrorResponse(TinCanErrorResponseInfo errorInfo)
        {
            HttpUtilities.RespondWithStatus(errorInfo.Response, errorInfo.StatusCode, errorInfo.ErrorMessage);
        }

        /// <summary>
        /// Given a path, will create a zip of everything in that path
        /// Written for TinCan Converted content
        /// </summary>
        public virtual void TinCanContentAuthPrepZip(string path, string zipName)
        {
            //Check if the folder exists
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            //Check if the zip exists
            if (!File.Exists(path + zipName))
            {
                ZipFunctions.ZipUpDir(path + zipName, path);
            }
        }

        /// <summary>
        /// Generate a tokenized Url for content authorization
        /// </summary>
        /// <param name="urlString">This is the url of the actual content that is really being requested</param>
        /// <param name="contentToken">This is a static token that is generated in a static fashion for the URL</param>
        /// <returns>tokenized url for the UrlString</returns>
        public virtual string TinCanHandleContentRequestGetTokenizedUrl(string urlString, ContentToken contentToken)
        {
            return "";

        }

        /// <summary>
        /// This will return the AuthString for the Engine Content Token Creation, in the form Usr:Pwd.
        /// By default both parts are empty.
        /// </summary>
        /// <param name="urlString">Url string requested for the content auth</param>
        /// <param name="contentToken">Content auth token</param>
        /// <returns>Username and password as default auth string </returns>
        public virtual string TinCanHandleContentRequestGetEngineAuthCreds(string urlString, ContentToken contentToken)
        {
            var userName = "";

            var password = "";

            return userName + ":" + password;
        }

        /// <summary>
        /// Customize this block to allow for the application to determine whether or not CloudFront should be authenticated
        /// from the engine server method instead of with the browser.
        /// </summary>
        /// <param name="request">The request to authenticate</param>
        /// <param name="contentToken">Content auth token</param>
        /// <returns>The authenticated request to proxy from the engine server instead of client machine</returns>
        public virtual HttpWebRequest TinCanHandleContentRequestGetAuthedRequest(HttpWebRequest request, ContentToken contentToken)
        {
            return request;
        }

        #endregion

        public virtual Statement[] CustomizeConvertedScormStatements(Statement[] statements, ExternalConfiguration externalConfig)
        {
            return statements;
        }

        public virtual TinCanVersion GetTinCanScormConversionVersion(ExternalRegistrationId externalRegistration,
                                                                     ExternalConfiguration externalConfiguration)
        {
            var config = GetConfigurationSetting("ConvertTinCanVersion", "1.0.0");
            return TinCanVersionHelper.Parse(config);
        }

        /// <summary>
        /// Builds an xAPI statement of type completed or attempted based on the ExternalRegistration as the Activity ID
        /// </summary>
        /// <param name="registrationId">External Registration Id to grab the result information</param>
        /// <param name="config">External Configuration of the registration</param>
        /// <param name="actor">The actor to be used as the ActorId</param>
        /// <param name="tcapiContext">The xAPI context to be used to query data</param>
        /// <param name="tinCanVersion">The xAPI version used for statements and query</param>
        /// <returns>A list of statements</returns>
        public virtual List<Statement> MakeTinCanBaseStatement(
            ExternalRegistrationId registrationId,
            ExternalConfiguration config,
            Actor actor,
            TCAPIContext tcapiContext,
            TinCanVersion tinCanVersion)
        {
            //Don't generate statements for TinCan registrations
            var registration = ScormEngineManager.Implementation.GetRegistration(registrationId, config);
            // The registration is loaded before the null check on its id, so the null check here
            // runs only after that lookup.
            if (registration is TinCanRegistration || registrationId == null)
            {
                return new List<Statement>();
            }

            if (tinCanVersion == TinCanVersion.UNKNOWN)
            {
                return new List<Statement>();
            }

            var summary = ScormEngineManager.Implementation.GetRegistrationSummary(registrationId, config);
            var pkg = registration.Package;
            var packageId = GetExternalPackageIdFromExternalRegId(registrationId, config, true);
            var scormPackageId = ScormEngineManager.Implementation.GetTinCanActivityIdFromExternalPackageId(packageId,
                                                                                                          config);
            //Construct the activity
            var theActivity = new TinCanActivity(scormPackageId);

            theActivity.Definition = new ActivityDefinition();
            theActivity.Definition.Name = new LangDictionary();
            theActivity.Definition.Name.Add("en-US", pkg.LearningObjects[0].Title);

            var statements = new List<Statement>();
            var aStatement = Statement.Create(tinCanVersion, actor,
                summary.CompletionStatus == Completion.COMPLETE
                    ? ADLVerbs.Completed
                    : ADLVerbs.Attempted, theActivity);

            var res = new Result();
            // Duration is written as an ISO 8601 seconds value, for example "PT90S" for 90 tracked
            // seconds.
            res.Duration = "PT" + summary.TotalSecondsTracked + "S";
            if (summary.CompletionStatus != Completion.UNKNOWN) {
                res.Completion = new NullableBoolean(summary.CompletionStatus == Completion.COMPLETE);
            }
            if (summary.SuccessStatus != Success.UNKNOWN) {
                res.Success = new NullableBoolean(summary.SuccessStatus == Success.PASSED);
            }
            if (summary.ScoreIsKnown)
            {
                var theScore = new Score();
                // The score is on a 0 to 100 scale and is sent scaled to 0 to 1, so 85 becomes
                // 0.85.
                theScore.Scaled = new NullableDouble(summary.Score / 100.0);
                res.Score = theScore;
            }
            aStatement.Result = res;
            aStatement.Context = new Context();
            aStatement.Context.Registration = ScormEngineManager.Implementation.GetTinCanRegistrationIdFromExternalRegistrationId(registrationId, tcapiContext.ExternalConfiguration, true);

            var groupingContextActivityProcess =
                new ScormToTinCanContextActivityGenerator(pkg.LearningStandard, tinCanVersion);
            groupingContextActivityProcess.AddEngineContextActivitiesToStatement(aStatement);



            statements.Add(aStatement);
            return statements;
        }

        /// <summary>
        /// Builds an xAPI statement of type answered for each of the questions that exist in the SCORM Registration
        /// </summary>
        /// <param name="registrationId">External Registration Id to grab the result information</param>
        /// <param name="config">External Configuration of the registration</param>
        /// <param name="parentStatement">Statement containing information that should be included in the current statement being built. 
        /// In current use cases, this is typically the basic registration complete statement but is not always available. 
        /// Various properties may or may not be populated in parentStatement. 
        /// </param>
        /// <param name="tinCanVersion">The xAPI version used for statements and query</param>
        /// <returns></returns>
        public virtual List<Statement> MakeTinCanInteractionStatements(
            ExternalRegistrationId registrationId, ExternalConfiguration config, Statement parentStatement, TinCanVersion tinCanVersion)
        {
            //Don't generate statements for TinCan registrations
            var registration = ScormEngineManager.Implementation.GetRegistration(registrationId, config);
            if (registration is TinCanRegistration || registrationId == null)
            {
                return new List<Statement>();
            }

            if (tinCanVersion == TinCanVersion.UNKNOWN || tinCanVersion == TinCanVersion.V0_95)
            {
                throw new ArgumentOutOfRangeException("tinCanVersion", "Specified version is less than 1.x.  Engine should not be generating statements in a deprecated standard.");
            }

            //for the 1.x version of the context activity for interactions, we need a place where we can attach the individual question IDs to the package ID
            var packageId = GetExternalPackageIdFromExternalRegId(registrationId, config, true);
            var baseActivityId = ScormEngineManager.Implementation.GetTinCanActivityIdFromExternalPackageId(packageId, config);
            var split = "/";
            // For URN activity ids, ":uuid" is removed and a colon is used as the separator, so
            // question ids become "<base>:Question:<id>" instead of a slash path.
            if (baseActivityId.StartsWith("urn:"))
            {
                baseActivityId = baseActivityId.Replace(":uuid", "");
                split = ":";
            }

            if (!baseActivityId.EndsWith(split))
            {
                baseActivityId = baseActivityId + split;
            }

            var statements = new List<Statement>();
            foreach (var activity in registration.Activities)
            {
                if (activity.RunTime != null) //it's okay to access this while determining whether or not its allowed because RunTimeInfo was already requested.
                {
                    foreach (var interaction in activity.RunTime.Interactions)
                    {
                        var uri = new Uri(baseActivityId + "Question" + split + interaction.Id);
                        var theActivity = new TinCanActivity(uri.ToString());
                        var activityDefinition = new TinCan.Interactions.Cmi.InteractionDefinition();
                        activityDefinition.Name = new LangDictionary();
                        activityDefinition.Name.Add("en-US", "Question " + interaction.Id);
                        if (interaction.Description == null || interaction.Description.Equals(BinaryString.NULL))
                        {
                            activityDefinition.Description = null;
                        }
                        else
                        {
                            activityDefinition.Description = new LangDictionary();
                            activityDefinition.Description.Add("en-US", interaction.Description.ToString());
                        }
                        //Should be the "CMIInteraction" type
                        activityDefinition.Type = ADLActivityTypes.CMI_Interaction;
                        activityDefinition.InteractionType = interaction.Type.ToString();
                        if (interaction.CorrectResponses != null && interaction.CorrectResponses.Length > 0)
                        {
                            activityDefinition.CorrectResponsesPattern = new List<string>(interaction.CorrectResponses);
                        }
                        theActivity.Definition = activityDefinition;

                        //Create the statement, and add in the empties
                        var theStatement = Statement.Create(tinCanVersion, parentStatement.Actor, ADLVerbs.Answered, theActivity);

                        var theResult = new Result();
                        theResult.Success = new NullableBoolean(interaction.Result.Value == InteractionResultValue.Correct);
                        if (interaction.LearnerResponse != null)
                        {
                            theResult.Response = interaction.LearnerResponse.ToString();
                        }
                        else
                        {
                            theResult.Response = "";    //this is the xAPI default
                        }
                        theStatement.Result = theResult;

                        // Int64.MinValue marks an unset latency, so no duration is written in that
                        // case.
                        if (interaction.Latency.Value != Int64.MinValue)
                        {
                            theStatement.Result.Duration = interaction.Latency.ToIso8601String();
                        }

                        //copy the parent's activity and mirror the context activities from the parent also.
                        theStatement.Context = (parentStatement.Context ?? new Context()).Clone();
                        var contextActivities = new V10_ContextActivities();
                        contextActivities.Parent = new ContextActivityGroup((TinCanActivity)parentStatement.Object);
                        if (parentStatement.Context != null && parentStatement.Context.ContextActivities != null)
                        {
                            contextActivities.Category = ((V10_ContextActivities)parentStatement.Context.ContextActivities).Category;
                        }
                        theStatement.Context.ContextActivities = contextActivities;

                        statements.Add(theStatement);
                    }
                }
            }

            return statements;
        }

        #region Offline

        /// <summary>
        ///     Returns a list of packages that are available for offline use after a player has
        /// performed RSOP SYNCH.  "Available for offline use" means that the registrationId that
        /// is passed to an offline player for a particular catalog item will be stored and
        /// made available during that player's session for resumption, logging, etc.
        /// The external configuration and authString passed to this call are obtained from the
        /// request to an offline synch processor.  Beware of fields that are extremely large
        /// because they are serialized into the HTML response running the offline player,
        /// so you probably shouldn't return the learner primary key.
        /// </summary>
        public virtual List<CatalogItem> OfflineGetCatalog(string authString,
            int limit, int offset, string searchTerm, ExternalConfiguration externalConfig)
        {

            var sql = string.Format(@"
                SELECT
                    pkg.scorm_package_id
                FROM
                    {0}ScormPackage pkg
                INNER JOIN {0}ScormPackageProperties prop ON
                    pkg.engine_tenant_id = prop.engine_tenant_id AND
                    pkg.scorm_package_id = prop.scorm_package_id
                WHERE
                    prop.is_available_offline = 1 AND
                    pkg.engine_tenant_id = @engine_tenant_id
                ORDER BY
                    pkg.update_dt
            ", ConfigurationManager.GetBaseSettings().SchemaPrefix);
            var client = externalConfig.CreateDataHelper();
            var spParams = new ArrayList();
            spParams.Add(new EngineSPParam("@engine_tenant_id", externalConfig.EngineTenant.Id));
            var dbVals = client.ExecuteSQLReturnDbRows(sql, spParams);

            Logger.DebugFormat("Found {0} packages available offline for this user.", dbVals.Length);

            var catItems = new List<CatalogItem>();
            var packageCountOffset = 0;

            foreach (var row in dbVals)
            {
                if (catItems.Count >= limit)
                {
                    break;
                }

                // Rows before the offset are skipped and at most limit items are returned; a limit
                // of 0 returns an empty list.
                if (packageCountOffset++ >= offset) //only add packages once the requested offset is reached
                {
                    var scormPkgId = row.GetString(0);

                    var ePkgId = OfflineGetExternalPackageId(scormPkgId, externalConfig);

                    var eRegId = OfflineGetExternalRegistrationId(scormPkgId, authString, externalConfig);

                    var pkg = Retrieve.Implementation.GetPackageInfo(scormPkgId, externalConfig);

                    var zippedPackageUrl = OfflineGetZippedPackageUrl(ePkgId, externalConfig);

                    var customPropertyList = new ArrayList();
                    var cCols = new Dictionary<string, string>();
                    cCols.Add("dummyKey", "dummyVal");
                    customPropertyList.Add(cCols);
                    catItems.Add(new CatalogItem(pkg.LearningObjects[0].Title, pkg.MetaData.Description.Text,
                            zippedPackageUrl, ePkgId.PersistToString(), eRegId.PersistToString(),
                            externalConfig.PersistToString(),
                            customPropertyList));
                }
            }

            return catItems;
        }

        /// <summary>
        ///     Returns an external package ID from the given SCORM package ID. This method is called on the
        /// SCORM Engine server.
        /// </summary>
        public virtual ExternalPackageId OfflineGetExternalPackageId(string scormPackageId, ExternalConfiguration externalConfig)
        {
            return GetExternalPackageIdFromScormPackageId(scormPackageId, externalConfig);
        }

        /// <summary>
        ///     Returns an external registration ID from the given SCORM package ID and web auth string. This
        /// method is called on the SCORM Engine server.
        /// </summary>
        public virtual ExternalRegistrationId OfflineGetExternalRegistrationId(string scormPackageId, string authString,
                                                                               ExternalConfiguration externalConfig)
        {
            throw new NotImplementedException("OfflineGetExternalRegistrationId() needs to be implemented in the Integration class");
        }

        /// <summary>
        ///     Gets the URL to the zipped package corresponding to the passed course information.
        /// This is a URL that a virtual player would be able to get the package from for the
        /// requested package ID. By default, it calls GetScormPackageIdFromExternalPackageId() and then
        /// preprends the web course package "offline" directory and then concatenates "-offline.zip".
        /// </summary>
        public virtual string OfflineGetZippedPackageUrl(ExternalPackageId packageId, ExternalConfiguration externalConfig)
        {
            var scormPkgId = GetScormPackageIdFromExternalPackageId(packageId, externalConfig);

            var offlineFileName = scormPkgId + "-offline.zip";

            var url =externalConfig.Settings.WebPathToContentRoot + "/offline/" + offlineFileName;


            return url;
        }
        /// <summary>
        /// Returns the file path to the zip file that represents the package after offline processing 
        /// abilities consumed like generation of both the virtual player and cab wrapper functionality
        /// </summary>
        public virtual string OfflineGetZippedPackageFilePath(ExternalPackageId packageId,
            ExternalConfiguration externalConfig)
        {
            var settings = packageId.GetSettings(externalConfig);
            var scormPkgId = GetScormPackageIdFromExternalPackageId(packageId, externalConfig);

            var offlineFileName = scormPkgId + "-offline.zip";

            var path = settings.FilePathToContentRoot + "offline" + Path.DirectorySeparatorChar + offlineFileName;

            return path;
        }

        #endregion

        #region CYRIRIO STUFF

        /// <summary>
        /// Returns all tin can domains configured in the databse.
        /// </summary>
        /// <returns></returns>
        public virtual string[] GetTinCanDomains()
        {
            return new[] { TinCanConstants.TINCAN_BASE_DOMAIN };
        }

        public virtual bool x_ShouldDisableHttpKeepAlive(HttpRequest request)
        {
            return false;
        }
        
        /// <summary>
        /// Provide an option to get the external registration id for a dispatch package in some different way. 
        /// </summary>
        /// <param name="packageId"></param>
        /// <param name="dispatchId"></param>
        /// <param name="destinationId"></param>
        /// <param name="learner"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public virtual ExternalRegistrationId GetExternalRegistrationIdForDispatch(ExternalPackageId packageId,
            string dispatchId, string destinationId, Learner learner, ExternalConfiguration configuration)
        {
            throw new NotImplementedException("GetExternalRegistrationIdForDispatch() must be implemented in the Integration class.");
        }

        /// <summary>
        /// Gets all queues of the given type contained in the system.  If SystemDatabaseEnabled is false, each entry in the provided map
        /// will be unique to a different tenant, but if that field is true, the map will only contain a single member and its
        /// key will be the empty string.
        /// </summary>
        /// <param name="queueType"></param>
        /// <returns></returns>
        public virtual IDictionary<string, MessageQueue> GetMessageQueues(MessageQueueDefinition queueType)
        {
            var retVal = new Dictionary<string, MessageQueue>(StringComparer.OrdinalIgnoreCase);
            if (ConfigurationManager.GetSystemSettings().SystemDatabaseEnabled)
            {
                retVal.Add("", new SqlSimpleQueue(queueType, SystemDataAccess.CreateSystemDataHelperFactory()));
            }
            else
            {
                var tenantCfgs = ExternalConfiguration.CreateAll();
                foreach (var tenant in tenantCfgs)
                {
                    retVal.Add(tenant.EngineTenantName, new SqlSimpleQueue(queueType, tenant.DataHelperFactory));
                }
                // An empty tenant list throws, because without a system database the queues come
                // only from tenant definitions.
                if (retVal.Count == 0)
                {
                    throw new InvalidOperationException("When 'SystemDatabaseEnabled' is false, " +
                        "'AddMultiTenantExternalConfigurations' must be overridden to add tenant definitions.");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gets the total size of the queues of the given type.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public virtual int GetMessageQueuesSize(MessageQueueDefinition type)
        {
            var queues = Integration.Implementation.GetMessageQueues(type);
            var count = 0;
            foreach (var queue in queues.Values)
            {
                count += queue.CountForReporting();
            }

            return count;
        }

        /// <summary>
        /// Returns a set of name-value pairs that will be added as headers for the one-way rollup integration with your LMS.
        /// The rollup content will be provided in the content field. 
        /// The rollup will be abandoned if this method throws an exception.
        /// </summary>
        /// <returns>
        /// A dictionary of string to string that are the headers to be added.
        /// </returns>
        public virtual IDictionary<string, string> GetSendRollupRegistrationHeaders(ExternalRegistrationId externalRegistration,
            ExternalConfiguration externalConfiguration, string content)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns a set of name-value pairs to be added as headers for the one-way import postback to your LMS.
        /// The request will be abandoned if this method throws an exception.
        /// </summary>
        /// <returns>
        /// A dictionary of string to string that are the headers to be added.
        /// </returns>
        public virtual IDictionary<string, string> GetSendImportPostbackHeaders(ExternalPackageId pkgId,
            ExternalConfiguration externalConfiguration, string jobId)
        {
            return new Dictionary<string, string>();
        }

        /// <summary>
        ///     Returns the correct file path to the uncompressed zip file for offline purposes.
        /// </summary>
        public virtual string X_OfflineGetFilePathToPackageContent(ExternalPackageId pkgId, ExternalConfiguration externalConfig)
        {
            return ScormEngineManager.Implementation.GetFilePathToPackageContent(pkgId, externalConfig);
        }

        #endregion
    }
}
