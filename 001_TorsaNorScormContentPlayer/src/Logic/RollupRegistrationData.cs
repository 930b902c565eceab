/*
 * Holds the registration id, configuration and exit flag for one rollup run. It loads the
 * registration summary, full registration and package lazily, each at most once per instance,
 * through ScormEngineManager. Loading the full registration also fills the summary and package
 * from it and replaces any copy that was loaded separately. Loading them in the other order logs a
 * warning, once per process for each kind. ExternalPackage is looked up again on every read.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic
{

    /// <summary>
    /// POJO that encapsulates and caches reg/configuration data for rollup execution for registration 
    /// and package containers.
    /// </summary>
    public class RollupRegistrationData
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(RollupRegistrationData));

        private RegistrationSummary summary;
        private Registration registration;
        private Package package;
        /// <summary>
        /// Static, so each suboptimal-order warning is logged once for the whole process, not once
        /// per instance.
        /// </summary>
        private static bool warnedAboutSummary = false;
        private static bool warnedAboutPackage = false;

        public RollupRegistrationData(ExternalRegistrationId reg, ExternalConfiguration config, NullableBoolean isExit)
        {
            ExternalReg = reg;
            ExternalConfig = config;
            IsExit = isExit;
        }

        public ExternalConfiguration ExternalConfig { get; set; }
        public ExternalRegistrationId ExternalReg { get; set; }

        public ExternalPackageId ExternalPackage
        {
            get
            {
                return Integration.Implementation
                    .GetExternalPackageIdFromExternalRegId(ExternalReg, ExternalConfig, true);
            }
        }

        public NullableBoolean IsExit { get; set; }
        public LaunchInfo LaunchInfo { get; set; }

        public RegistrationSummary Summary
        {
            get
            {
                // Reads through here load only the summary; if Registration is read later, the
                // summary is replaced by the one taken from the full registration.
                if (summary == null)
                {
                    summary =
                        ScormEngineManager.Implementation.GetRegistrationSummary(ExternalReg, ExternalConfig);
                }
                return summary;
            }
        }

        public Registration Registration
        {
            get
            {
                if (registration == null)
                {
                    registration =
                        ScormEngineManager.Implementation.GetRegistration(ExternalReg, ExternalConfig);
                    if (summary != null && !warnedAboutSummary) {
                        Logger.Warning( "RollupRegistrationData: Suboptimal usage detected. When using both the registration summary and full registration, load the full registration first." );
                        warnedAboutSummary = true;
                    }
                    // Summary and package are taken from the loaded registration, so all three
                    // come from one load.
                    summary = registration.GetRegistrationSummary();

                    if (package != null && !warnedAboutPackage ) {
                        Logger.Warning( "RollupRegistrationData: Suboptimal usage detected. When using both the package and full registration objects, load the full registration first." );
                        warnedAboutPackage = true;
                    }
                    package = registration.Package;
                }
                return registration;
            }
        }

        public RegistrationInfo RegistrationInfo {
            get {
                // A new RegistrationInfo is made on each read, and reading it forces the full
                // registration to load.
                return new RegistrationInfo( this.Registration );
            }
        }

        public Package Package
        {
            get
            {
                // Uses the ExternalPackage lookup unless Registration was read first, which
                // already set the package.
                if (package == null)
                {
                    package = ScormEngineManager.Implementation.GetPackage(ExternalPackage, ExternalConfig);
                }
                return package;
            }
        }

        public LearningStandard LearningStandard {
            get
            {
                // Reading the learning standard loads the package if it is not loaded yet.
                return Package.LearningStandard;
            }
        } 
    }
}
