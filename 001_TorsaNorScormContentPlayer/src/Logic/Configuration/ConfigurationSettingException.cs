/*
 * Exception for a bad configuration setting, with the message "settingId: reason". When a value is
 * supplied, it is appended in brackets after the id, passed through LogRedactor. If Integration
 * reports that nothing is loaded, the value is left out entirely.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Utilities;

namespace TorsaNor.ScormContentPlayer.Logic.Configuration
{
    public class ConfigurationSettingException : Exception
    {
        private static string BuildMessage(string settingId, string reason)
        {
            return settingId + ": " + reason;
        }

        private static string BuildMessage(string settingId, string value, string reason)
        {
            // only attempt to redact if we have the integration loaded, because we call into it.
            if(Integration.HasIntegrationLoaded)
            {
                // Example: settingId "Key", value v and reason "bad" produce "Key [<redacted v>]:
                // bad".
                return BuildMessage(settingId + " [" + LogRedactor.Redact(value, settingId) + "]", reason);
            }
            return BuildMessage(settingId, reason);
        }

        public ConfigurationSettingException(string settingId, string reason)
            : base(BuildMessage(settingId, reason))
        { }
        public ConfigurationSettingException(string settingId, string reason, Exception innerException)
            : base(BuildMessage(settingId, reason), innerException)
        { }
        public ConfigurationSettingException(string settingId, string value, string reason, Exception innerException) 
            : base(BuildMessage(settingId, value, reason), innerException)
        { }
    }
}
