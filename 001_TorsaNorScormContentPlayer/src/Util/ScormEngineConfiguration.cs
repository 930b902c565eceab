using System.Collections.Generic;
using System.Configuration;

namespace TorsaNor.ScormContentPlayer.Util
{
    /// <summary>
    /// The engine's settings as the host application's configuration file gives them (the appSettings of
    /// web.config or of the program's .exe.config), read by setting name.
    /// </summary>
    public static class ScormEngineConfiguration
    {
        /// <summary>
        /// The value of the named appSetting, or null when the file does not set it.
        /// </summary>
        public static string GetSetting(string settingName)
        {
            return ConfigurationManager.AppSettings[settingName];
        }

        /// <summary>
        /// A copy of every appSetting, name to value.
        /// </summary>
        public static IDictionary<string, string> AsDictionary()
        {
            var settings = ConfigurationManager.AppSettings;
            var result = new Dictionary<string, string>();
            foreach (string key in settings.AllKeys)
            {
                result[key] = settings[key];
            }
            return result;
        }
    }
}
