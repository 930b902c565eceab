/*
 * Wraps a JWT payload dictionary whose keys have a lowercase first letter, on top of the HS256
 * build and parse helpers of its base class. A token is either created from a configuration,
 * filled with SetValue and turned into text by BuildToken, or read from text, where
 * LoadAndValidate rejects an expired token before checking the signature. The configuration is
 * stored in the payload as a string and rebuilt on each read, and the signing secret is taken from
 * it unless a subclass overrides GetSecretString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorsaNor.ScormContentPlayer.Logic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Exceptions;
using ForbiddenException = TorsaNor.ScormContentPlayer.Util.Exceptions.ForbiddenException;

namespace TorsaNor.ScormContentPlayer.Logic.Api
{
    public class ApiToken : JwtHS256Token
    {
        public const string TokenParameterName = "jwt";
        private const string ExternalConfigKey = "configuration";
        private const string ExpiryKey = "exp";
        
        private IDictionary<string, object> payload;
        
        public ApiToken(ExternalConfiguration config)
        {
            payload = new Dictionary<string, object>();
            // A null config leaves the payload without a 'configuration' entry, because the setter
            // ignores null.
            ExternalConfig = config;
        }

        public ApiToken(String serializedToken)
        {
            LoadAndValidate(serializedToken);
        }

        protected void LoadAndValidate(string serializedToken)
        {
            // The payload is read with no secret and no signature check so that exp can be tested
            // first; the signed parse below is used only for its exceptions, and its result is
            // dropped.
            payload = Parse(serializedToken, null, false, null); 
            // An absent exp reads as -1 and zero is also skipped, so such tokens never expire
            // here; seconds are scaled to milliseconds, e.g. 1600 becomes 1600000.
            if (Expiry > 0)
            {
                if (DateUtil.FromUnixEpochMS(Expiry * 1000).CompareTo(DateTime.UtcNow) < 0)
                {
                    // A system setting chooses whether an expired token raises ForbiddenException
                    // or ArgumentException.
                    if (ConfigurationManager.GetBaseSettings().X_Use403ResponseForExpiredTokens)
                    {
                        throw new ForbiddenException("Token has expired.");
                    }
                    else
                    {
                        throw new ArgumentException("Token has expired.", "serializedToken");    
                    }
                }
            }
            ParseAndValidate(serializedToken, getSecretBytes());
        }

        public string BuildToken()
        {
            return Build(payload, getSecretBytes());
        }

        public Object GetValue(string key)
        {
            // 'TenantName' and 'tenantName' name the same entry; a missing key yields null.
            key = FirstCharacterToLower(key);
            if (payload.ContainsKey(key))
            {
                return payload[key];
            }
            return null;
        }

        public void SetValue(string key, Object value)
        {
            payload[FirstCharacterToLower(key)] = value;
        }

        /// <returns>Returns the expiry of the token in unix epoch seconds.
        /// </returns>
        public long Expiry
        {
            get
            {
                if (payload.ContainsKey(ExpiryKey))
                {
                    // Going through ToString reads a long, an int or a numeric string alike; text
                    // that is not a whole number throws.
                    return Convert.ToInt64(payload[ExpiryKey].ToString());
                }
                return -1;
            }
            set { payload[ExpiryKey] = value; }
        }

        public ExternalConfiguration ExternalConfig
        {
            get
            {
            
                ExternalConfiguration config = Integration.Implementation.GetExternalConfigurationObject();
                // A new object is made on every read; with no 'configuration' entry the indexer
                // throws KeyNotFoundException.
                config.ParseFromString((string) payload[ExternalConfigKey]);
                return config;
            }
            set
            {   if (value != null)
                {
                    payload[ExternalConfigKey] = value.PersistToString();    
                }
                
            }
        }

        virtual protected string GetSecretString()
        {
            return ExternalConfig.Settings.ApiTokenSecret;
        }

        private Byte[] getSecretBytes()
        {
            string secretString = GetSecretString();
            // A '0x' prefix marks hex text, which is decoded after the two prefix characters are
            // dropped; any other secret is used as its UTF-8 bytes.
            if (secretString.StartsWith("0x"))
            {
                return EncryptUtils.ConvertHexStringToData(secretString.Substring(2));
            }
            else
            {
                return Encoding.UTF8.GetBytes(secretString);    
            }
        }

        private string FirstCharacterToLower(string arg)
        {
            // An empty key throws ArgumentOutOfRangeException and a null key throws
            // NullReferenceException.
            return arg.Substring(0,1).ToLowerInvariant() + arg.Substring(1, arg.Length - 1);
        }
    }
}
