/*
 * Builds the TinCan 0.9 API and defines the 0.9 request context that is passed through it.
 * CreateImplementation layers the shared TinCan facilities in three parts: a component
 * implementation, wrapped in a timing decorator that acts as the storage, with a controller on
 * top. TCAPIContext holds the asserter, external registration id, configuration and the
 * launch-link and content-request flags. It converts to and from the current-version context by
 * copying these values, so 0.9 callers can use the shared components.
 */
using System.Web;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace TorsaNor.ScormContentPlayer.Logic.TinCan.V09
{
    public static class TCAPI
    {
        public const string LMS_ACTIVITY_PROFILE = "LMS";
        public const string LMS_ACTIVITY_PROFILE_LAUNCH = "launch";
        public const string LMS_ACTIVITY_PROFILE_RESOURCE = "resource";
        public const string CONTENT_TYPE_JSON = "application/json; charset=UTF-8";
        public const int OBJECT_CACHE_SECONDS = 3600; //One Hour

        /// <summary>
        /// Each call builds new objects: facilities fixed to V0_9 with the given configuration,
        /// then the component, the decorator and the controller, and returns the controller.
        /// </summary>
        public static ITCAPI CreateImplementation(ExternalConfiguration extConfig)
        {
            var tinCanFacilities = ScormContentPlayer.Logic.TinCan.TCAPI.CreateTinCanFacilities(
                TinCanVersion.V0_9, extConfig);

            var componentImpl = new Implementation.ComponentImplementation(tinCanFacilities);
            // The controller is given the decorator, not the component directly, so every storage
            // call it makes passes through the timing layer first.
            ITCAPIStorage storage = new Implementation.TimingDecorator(componentImpl);
            var controllerImpl = new Implementation.ControllerImplementation(storage);

            return controllerImpl;
        }
    } // class TCAPI

    public class TCAPIContext
    {
        private Asserter asserter;
        private bool launchLink;
        private ExternalRegistrationId externalRegistrationId;
        private bool contentRequest;

        /// <summary>
        /// Configuration is read from the integration layer here; the asserter and registration id
        /// start null and both flags start false.
        /// </summary>
        public TCAPIContext()
        {
            ExternalConfiguration = Integration.Implementation.GetExternalConfigurationObject();
        }

        public TCAPIContext(TCAPIContext context)
        {
            // The asserter is copied by reference, so this context and the source share one
            // asserter object.
            asserter = context.Asserter;
            externalRegistrationId = context.ExternalRegistrationId;
            ExternalConfiguration = context.ExternalConfiguration;
            launchLink = context.LaunchLink;
            contentRequest = context.ContentRequest;
        }


        public TCAPIContext(TinCan.TCAPIContext newer)
        {
            // A new 0.9 Asserter is built only when the newer context has one; otherwise this
            // context's asserter stays null.
            if (newer.Asserter != null)
            {
                Asserter = new Asserter(newer.Asserter);
            }
            LaunchLink = newer.LaunchLink;
            ExternalRegistrationId = newer.ExternalRegistrationId;
            ExternalConfiguration = newer.ExternalConfiguration;
            ContentRequest = newer.ContentRequest;
        }

        /// <summary>
        /// Lets a 0.9 context be passed where the shared (1.0) components expect a context.
        /// </summary>
        public static implicit operator TinCan.TCAPIContext(TCAPIContext context)
        {
            // A null 0.9 context converts to null instead of causing a call on null.
            return context == null ? null : context.UpConvert();
        }

        /// <summary>
        /// Obtains a current version object that corresponds to this object.
        /// </summary>
        public TinCan.TCAPIContext UpConvert()
        {
            var converted = new TinCan.TCAPIContext();

            if (Asserter != null)
            {
                converted.Asserter = Asserter.UpConvert();
            }

            converted.LaunchLink = LaunchLink;
            converted.ExternalRegistrationId = ExternalRegistrationId;
            converted.ExternalConfiguration = ExternalConfiguration;
            converted.ContentRequest = ContentRequest;

            // Stores this object in the converted context, so the 1.0 context keeps a link back to
            // the 0.9 context it was made from.
            converted.__PreviousVersionObject = this;

            return converted;
        }

        /// <summary>
        /// TinCan Configuration Options
        /// </summary>
        public ExternalConfiguration ExternalConfiguration { get; set; }

        /// <summary>
        /// The api that corresponds to the request version.
        /// </summary>
        public ITCAPI TinCanImplementation
        {
            get
            {
                // Every read builds a new implementation stack from the current configuration, so
                // repeated reads return different instances.
                return TCAPI.CreateImplementation(ExternalConfiguration);
            }
        }

        public Asserter Asserter
        {
            get { return asserter; }
            set { asserter = value; }
        }

        public ExternalRegistrationId ExternalRegistrationId { get { return externalRegistrationId; } set { externalRegistrationId = value; } }
        public bool ContentRequest { get { return contentRequest; } set { contentRequest = value; } }

        public bool LaunchLink
        {
            get { return launchLink; }
            set { launchLink = value; }
        }

        /// <summary>
        /// The version that corresponds to the api call. 
        /// </summary>
        public TinCanVersion RequestVersion
        {
            get
            {
                return TinCanVersion.V0_9;
            }
        }

        public TinCanVersionFamily DataModelVersion
        {
            get
            {
                // RequestVersion is always V0_9, so this value depends only on how the helper maps
                // V0_9.
                return TinCanVersionHelper.GetStatementModelVersion(RequestVersion);
            }
        }

        public TinCanVersion __Version { get { return TinCanVersion.V0_9; } }
    }
}
