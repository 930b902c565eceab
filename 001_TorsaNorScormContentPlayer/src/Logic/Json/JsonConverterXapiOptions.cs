using TorsaNor.ScormContentPlayer.Logic.TinCan;

namespace TorsaNor.ScormContentPlayer.Logic.Json
{
    /// <summary>
    /// Options of a JsonConverter: the xAPI version it reads and writes, strict mode (unknown
    /// properties and wrongly typed values are refused) and, in strict mode, whether property
    /// names must match in case. ToString is the cache key of configured converters.
    /// </summary>
    public partial class JsonConverterXapiOptions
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

        public TinCanVersion TinCanVersion { get; set; }

        public bool Strict { get; set; }

        public bool CaseSensitiveOnJava { get; set; }

        public override string ToString()
        {
            return "TinCanVersion=" + TinCanVersion + ";Strict=" + Strict + ";CaseSensitiveOnJava=" + CaseSensitiveOnJava + SettingsKey();
        }

        partial void AppendSettingsKey(ref string key);

        private string SettingsKey()
        {
            string key = "";
            AppendSettingsKey(ref key);
            return key;
        }
    }
}
