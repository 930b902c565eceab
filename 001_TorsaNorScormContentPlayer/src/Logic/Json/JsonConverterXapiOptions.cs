using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    /// <summary>
    /// Options of a JsonConverter: the xAPI version it reads and writes, strict mode (unknown
    /// properties and wrongly typed values are refused) and, in strict mode, whether property
    /// names must match in case. ToString is the cache key of configured converters.
    /// </summary>
    public class JsonConverterXapiOptions
    {
        public JsonConverterXapiOptions() : this(TinCanVersion.V1_0_3) // the latest, as TinCanVersionHelper.GetLatestVersion() gives
        {
        }

        public JsonConverterXapiOptions(TinCanVersion tinCanVersion)
        {
            TinCanVersion = tinCanVersion;
            Strict = false;
            CaseSensitiveOnJava = true;
        }

        /// <summary>
        /// Options for the tenant whose settings are given (they are kept for the converter's users;
        /// the JSON form itself does not depend on them).
        /// </summary>
        public JsonConverterXapiOptions(TinCanVersion tinCanVersion, ITenantSettings settings) : this(tinCanVersion)
        {
            Settings = settings;
        }

        public TinCanVersion TinCanVersion { get; set; }

        public bool Strict { get; set; }

        public bool CaseSensitiveOnJava { get; set; }

        public ITenantSettings Settings { get; set; }

        public override string ToString()
        {
            return "TinCanVersion=" + TinCanVersion + ";Strict=" + Strict + ";CaseSensitiveOnJava=" + CaseSensitiveOnJava;
        }
    }
}
