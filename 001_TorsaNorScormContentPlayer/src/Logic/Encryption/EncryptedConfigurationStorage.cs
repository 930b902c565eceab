/*
 * Wraps another configuration storage. Reads, deletes and Clear pass straight through, and
 * WriteSettings transforms each value before handing the whole batch to the wrapped store.
 * Account-type settings are password-hashed when the system settings ask for it, and then the
 * values chosen by ShouldEncrypt are encrypted. Per-setting overrides given to the constructor
 * take priority over whether the setting's generated definition is marked secret. Values are
 * returned exactly as the wrapped store holds them, without decrypting.
 */
using System;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;

namespace TorsaNor.ScormContentPlayer.Logic.Encryption
{
    public class EncryptedConfigurationStorage : IConfigurationStorage
    {
        private readonly static ILogger Logger = LoggingFacade.GetLogger(typeof(EncryptedConfigurationStorage));
        private IConfigurationStorage wrapped;
        private StringEncryption encryptor;
        /// <summary>
        /// Keys are matched case-insensitively; true forces encryption for that setting and false
        /// forbids it.
        /// </summary>
        private IDictionary<String, bool> encryptionExceptions =
            new Dictionary<String, bool>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Each entry is a sign followed by a setting name, trimmed first, so " -Foo " maps Foo to
        /// false. An empty entry makes Substring throw, a repeated name makes Add throw, and a null
        /// array fails in the foreach.
        /// </summary>
        public EncryptedConfigurationStorage(IConfigurationStorage storage, StringEncryption encryptor, string[] encryptionExceptions)
        {
            this.encryptor = encryptor;
            wrapped = storage;
            foreach(string e in encryptionExceptions)
            {
                string plusOrMinus = e.Trim().Substring(0,1);
                bool allowEncryption = true;
                if (plusOrMinus == "+")
                {
                    allowEncryption = true;
                }
                else if (plusOrMinus == "-")
                {
                    allowEncryption = false;
                }
                else
                {
                    throw new ArgumentException(
                        String.Format("Encryption exception {0} starts with neither '-' nor '+'", e), 
                        "encryptionExceptions");
                }
                // Only the outer whitespace is trimmed, so "+ Foo" is stored under the name "
                // Foo".
                this.encryptionExceptions.Add(e.Trim().Substring(1), allowEncryption);
            }
        }

        public IEnumerableKeyValueStore GetScopedSettings(ConfigurationScope scope)
        {
            return wrapped.GetScopedSettings(scope);
        }

        public bool DeleteSetting(ConfigurationScope scope, string settingId)
        {
            return wrapped.DeleteSetting(scope, settingId);
        }

        public void Clear()
        {
            wrapped.Clear();
        }

        public void WriteSettings(ConfigurationScope scope, ICollection<KeyValuePair<string, string>> settings)
        {
            ICollection<KeyValuePair<string, string>> cooked = new List<KeyValuePair<string, string>>();

            foreach(KeyValuePair<string, string> setting in settings)
            {
                var realValue = setting.Value;
                // Hashing runs before encryption, so an account setting that is also encrypted is
                // stored as the encrypted hash.
                if (IsAccountsSetting(setting.Key) && ConfigurationManager.GetSystemSettings().HashAccountPasswords)
                {
                    Logger.Debug("Hashing value for: " + setting.Key);
                    realValue = ConfiguredAccount.HashPasswords(realValue);
                }
                
                // With no encryptor, values are only hashed where that applies and are otherwise
                // written unchanged.
                if (encryptor != null && ShouldEncrypt(setting.Key))
                {
                    Logger.Debug("Encrypting value for: " + setting.Key);
                    realValue = encryptor.Encrypt(realValue);
                }
                cooked.Add(new KeyValuePair<string, string>(setting.Key, realValue));
            }

            // The wrapped store gets one call with the transformed copy; the caller's collection
            // is left unchanged.
            wrapped.WriteSettings(scope, cooked);
        }

        /// <summary>
        /// An explicit override wins. Otherwise only settings whose definition exists and is marked
        /// IsSecret are encrypted, so unknown ids stay in plain text.
        /// </summary>
        private bool ShouldEncrypt(string id)
        {
            if (encryptionExceptions.ContainsKey(id))
            {
                return encryptionExceptions[id];
            }

            return GeneratedConfigurationSettings.HasDefinition(id) &&
                GeneratedConfigurationSettings.GetDefinition(id).IsSecret;
        }
        
        /// <summary>
        /// True only for defined settings whose type is "accounts", compared case-insensitively.
        /// </summary>
        private bool IsAccountsSetting(string id)
        {
            return GeneratedConfigurationSettings.HasDefinition(id) &&
                String.Equals(GeneratedConfigurationSettings.GetDefinition(id).SettingType, "accounts",
                              StringComparison.OrdinalIgnoreCase);
        }
    }
}
