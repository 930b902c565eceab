/*
 * Holds the values handed to an AU at launch and turns them into JSON through one converter shared
 * by every instance. The static constructor configures that converter once: it adds nullable-type
 * converters, writes LaunchMode, LaunchMethod and MoveOn through their string form, maps
 * ContextActivities to the TinCan 1.0.0 concrete type, and adds a context-activity group
 * converter. Callers fill an instance through its setters and then call ToJSONString.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.TinCan;
using TorsaNor.ScormContentPlayer.Logic.TinCan.V10.Json.TypeConverters;

namespace TorsaNor.ScormContentPlayer.Logic.Cmi5
{
    public class LaunchData
    {
        /// <summary>
        /// Static, so the configuration cost is paid once and all serialisation uses identical
        /// settings.
        /// </summary>
        private static readonly Json.JsonConverter JsonConverter;

        /// <summary>
        /// Runs before the first use of LaunchData, so the converter is ready before any
        /// ToJSONString call.
        /// </summary>
        static LaunchData()
        {
            var config = new JsonConverterConfiguration();
            config.MergeInConfiguration(NullableTypeConverters.CreateAllNullableTypeConverters(true));
            // These three types are written through their ToString form instead of as nested
            // objects.
            config.TypeConverters.Add(new ToStringJsonConverter(typeof(LaunchMode)));
            config.TypeConverters.Add(new ToStringJsonConverter(typeof(LaunchMethod)));
            config.TypeConverters.Add(new ToStringJsonConverter(typeof(MoveOn)));
            TinCanTypeHelper typeHelper = TinCanTypeHelper.GetTypeHelperForVersion(TinCanVersion.V1_0_0);
            // Tells the converter to use the version 1.0.0 concrete type whenever it meets the
            // declared ContextActivities type in the context template.
            config.TypeMappings[typeof(ContextActivities)] = typeHelper.ContextActivitiesType;
            config.TypeConverters.Add(new ContextActivityGroupConverter());
            JsonConverter = new TorsaNor.ScormContentPlayer.Logic.Json.JsonConverter(config);
        }

        /// <summary>
        /// Only the scorm object id and configuration are set here; all launch values start null
        /// until assigned.
        /// </summary>
        public LaunchData(String scormObjectId, ExternalConfiguration cfg)
        {
            this.scormObjectId = scormObjectId;
            this.extCfg = cfg;
        }

        /// <summary>
        /// Leaves every field null, including the scorm object id returned by __Id.
        /// </summary>
        public LaunchData()
        {
        }

        /// <summary>
        /// The output depends entirely on the shared converter's settings from the static
        /// constructor.
        /// </summary>
        public string ToJSONString()
        {
            return JsonConverter.SerializeToJSON(this);
        }

        /// <summary>
        /// Read-only view of the scorm object id passed to the two-argument constructor.
        /// </summary>
        public String __Id
        {
            get { return scormObjectId ; }
        }
        
        private String scormObjectId;
        private ExternalConfiguration extCfg;
        private LaunchMode launchMode;
        private String returnURL;
        private Context contextTemplate ;
        private LaunchMethod launchMethod;

        private string launchParameters;

        /// <summary>
        /// NullableDouble lets an absent mastery score be represented without a sentinel number,
        /// and the static constructor registers nullable-type converters for it.
        /// </summary>
        private NullableDouble masteryScore;
        private MoveOn moveOn;

        private EntitlementKey entitlementKey;

        public Context ContextTemplate
        {
            get
            {
                return contextTemplate;
            }
            set {
                this.contextTemplate = value;
            }
        }
        
        public LaunchMode LaunchMode
        {
            get {
                return this.launchMode;
            }
            set {
                this.launchMode = value;
            }
        }

        public String ReturnURL
        {
            get {
                return this.returnURL;
            }
            set {
                this.returnURL = value;
            }
        }

        public String LaunchParameters
        {
            get {
                return launchParameters;
            }
            set {
                this.launchParameters = value;
            }
        }

        public LaunchMethod LaunchMethod
        {
            get {
                return launchMethod;
            }
            set {
                this.launchMethod = value;
            }
        }
        
        public NullableDouble MasteryScore
        {
            get
            {
                return masteryScore;
            }
            set
            {
                this.masteryScore = value;
            }
        }

        public MoveOn MoveOn
        {
            get
            {
                return this.moveOn;
            }
            set
            {
                this.moveOn = value;
            }
        }

        public EntitlementKey EntitlementKey
        {
            get {
                return this.entitlementKey;
            }
            set
            {
                this.entitlementKey = value;
            }
        }
    }
}
