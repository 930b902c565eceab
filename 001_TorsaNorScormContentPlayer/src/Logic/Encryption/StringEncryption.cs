using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Encryption {
    /// <summary>
    /// Holds an ordered list of encryptors: the first encrypts, and all are tried in order when
    /// decrypting, so data under an earlier password or encryptor still reads back.
    /// </summary>
    public class StringEncryption
    {
        // Use this prefix because it is definitely not a valid XML or Base64 character,
        // and so won't occur coincidentally  
        private const string encryptedStringPrefix = ".~.";
	    private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(StringEncryption));
        private static volatile StringEncryption instance;

        private IList<IEncryptor> encryptors;
        
        /// <summary>
        /// Can't do multiple rounds of encryption, because we cannot determine how to decrypt
        /// beyond simple prefixing of encryptor type. We would need the ability to not just prefix,
        /// but recursively put in placeholders so that we could get an arbitrarily complicated
        /// arrangement of encryption and non-encryption operations... that's significant effort
        /// that probably isn't going to be used. If we do do arbitrary encryption, a better design
        /// would probably be to put different StringEncryption instances down where they need to go.
        /// </summary>
        /// <param name="encryptors"></param>
        protected StringEncryption(IList<IEncryptor> encryptors)
        {
            this.encryptors = encryptors;
        }

        /// <summary>
        /// Accessor for the StringEncryption instance from BaseConfigurationSettings
        /// </summary>
        public static StringEncryption Instance
        {
            get
            {
                // Double-checked lazy creation; the field is volatile so other threads see a fully
                // built instance.
                if (instance == null)
                {
                    lock (typeof(BaseConfigurationSettings))
                    {
                        if (instance == null)
                        {
                            var specialSettings = ConfigurationManager.GetSpecialSettings();
                            var myEncryptors = new List<IEncryptor>();

                            AddEncryptors(myEncryptors, specialSettings.Encryptor, "Encryptor", false);
                            // Added after the current encryptor so new writes always use the
                            // current settings.
                            AddEncryptors(myEncryptors, specialSettings.PreviousEncryptor, "PreviousEncryptor", false);

                            instance = new StringEncryption(myEncryptors);
                        }
                    }
                }

                return instance;
            }
        }

        private static void AddEncryptors(ICollection<IEncryptor> encryptors, string encryptorDefinition,
            string settingId, bool usePreviousPassword)
        {
            // A failed load is logged and skipped, so the instance may end up with no encryptors,
            // in which case Encrypt returns plain text.
            IEncryptor encryptor = null;
            
            // Don't fail if there's a bad encryption setting, because that can happen as part of initialization,
            // but do log an explicit error, since this could represent a data loss/corruption situation.
            try
            {
                encryptor = ConfigurableImplementations.CreateInstanceForConfigSettingIfProvided<IEncryptor>(
                                    encryptorDefinition,
                                    settingId);
            }
            catch (Exception e)
            {
                Logger.Error("An encryptor was defined but failed to load!: " + encryptorDefinition, e);
            }

            if (encryptor == null)
            {
                return;
            }

            var pwEncryptor = encryptor as IPasswordBasedEncryptor;
            if (pwEncryptor != null)
            {
                var password = usePreviousPassword
                    ? ConfigurationManager.GetSpecialSettings().PreviousEncryptionPassword
                    : ConfigurationManager.GetSpecialSettings().EncryptionPassword;

                // A password-based encryptor with no password is left out rather than added
                // without a key.
                if (!string.IsNullOrWhiteSpace(password))
                {
                    pwEncryptor.SetPassword(password.Trim());
                    encryptors.Add(pwEncryptor);
                }
                else
                {
                    Logger.Info((usePreviousPassword ? "(previous) " : "") + "encryption password not set.");
                }

                // The previous password is added only from the current-password pass, so the
                // recursion goes one level deep.
                if (!usePreviousPassword && 
                    !string.IsNullOrWhiteSpace(ConfigurationManager.GetSpecialSettings().PreviousEncryptionPassword))
                {
                    // Creates a second instance from the same definition, keyed with the previous
                    // password, placed after the current one.
                    AddEncryptors(encryptors, encryptorDefinition, settingId, true);
                }
            }
            else
            {
                encryptors.Add(encryptor);
            }
        }

        public string Encrypt(string plain)
        {
            return Encrypt(plain, false);
        }

        public string Encrypt(string plain, bool omitPrefix)
        {
            if (encryptors.Count > 0)
            {
                byte[] clear = UTF8Encoding.UTF8.GetBytes(plain);
                IEncryptor first = encryptors[0];
                // The prefix marks the value as encrypted so Decrypt can tell it from plain stored
                // text.
                return (omitPrefix ? "" : encryptedStringPrefix)
                     + HttpUtilities.Base64UrlEncode(first.Encrypt(clear));
            }
            else 
            {
                return plain;
            }
        }

        public string Decrypt(string encrypted)
        {
            return Decrypt(encrypted, false);
        }

        /// <summary>
        /// Without the prefix the input is treated as plain text unless tryNonPrefixed is set.
        /// </summary>
        public string Decrypt(string encrypted, bool tryNonPrefixed)
        {
            string text = null;
            if (encrypted.StartsWith(encryptedStringPrefix))
            {
                text = encrypted.Substring(encryptedStringPrefix.Length);
            }
            else if (tryNonPrefixed) 
            {
                text = encrypted;
            }

            // Check for null AND for "".
            if (!String.IsNullOrEmpty(text)) 
            {
                foreach(IEncryptor encryptor in encryptors)
                {
                    try
                    {
                        // LegacyDecoder encryptors decode the text themselves; all others expect
                        // Base64 URL encoding.
                        byte[] decodedBytes = encryptor is LegacyDecoder
                                                  ? ((LegacyDecoder)encryptor).Decode(text)
                                                  : HttpUtilities.Base64UrlDecodeToBytes(text);
                        byte[] originalBytes = encryptor.Decrypt(decodedBytes);
                        string result = UTF8Encoding.UTF8.GetString(originalBytes);
                        return result;
                    }
                    catch (Exception e)
                    {
                        // A failure here only means this encryptor did not match; the next one is
                        // tried.
                        Logger.Debug(string.Format("Decryption of {0} with {1} failed.", text, encryptor.GetType()), e);
                    }
                }
            }

            // If nothing decrypts, the input comes back unchanged, prefix included, so callers
            // cannot tell a failure from plain text by an exception.
            return encrypted;
        }
    }
}
