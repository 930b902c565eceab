/*
 * Authenticates LRS users by posting their username and password as JSON to a configured HTTPS
 * callback URL, and turns the reply into a TinCan actor with a permission level. One process-wide
 * handler is built lazily from the first configuration passed in and keeps replies in a cache
 * keyed on tenant, redacted callback URL and username. A cached reply is reused until it expires.
 * A cached success counts only when the password matches the BCrypt hash stored in that reply.
 * Failed calls and unparseable replies are cached as invalid replies, so repeated attempts return
 * null without reaching the callback until the entry expires.
 */
using System;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage;
using TorsaNor.ScormContentPlayer.Logic.Exceptions;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.Logic.Json;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;
using TorsaNor.ScormContentPlayer.Util.Streaming;

namespace TorsaNor.ScormContentPlayer.Logic
{
    class AuthCallbackHandler
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(AuthCallbackHandler));

        /// <summary>
        /// Maps the hashed tenant/URL/username key to the last reply for that user; the password is
        /// not part of the key, so each user has one entry and a new reply replaces it.
        /// </summary>
        private ICache<String, AuthCallbackResponse> authCallbackCache;

        private AuthCallbackHandler(ExternalConfiguration externalConfig)
        {
            // Sized from the configuration of the first call only; later GetInstance calls return
            // the existing handler and ignore their configuration.
            authCallbackCache = new SizeTriggeredResetCache<String, AuthCallbackResponse>(externalConfig.Settings.LrsAuthCallbackMaxCacheSize);
        }


        private static readonly object CreateAuthCallbackHandlerLock = new object();
        private static AuthCallbackHandler instance;
        private static bool loadingAuthCallbackHandler = false;

        //Threadsafe lazy init of instance
        public static AuthCallbackHandler GetInstance(ExternalConfiguration externalConfig)
        {
                // The outer check avoids taking the lock once the handler exists; the second check
                // inside the lock stops two threads from both building it.
                if ( instance == null || loadingAuthCallbackHandler )
                {

                    lock ( CreateAuthCallbackHandlerLock )
                    {
                        if ( instance == null )
                        {
                            // C# locks are reentrant, so only the constructing thread can see a
                            // null instance with the flag set; such a re-entrant call throws
                            // instead of building a second handler.
                            if ( loadingAuthCallbackHandler )
                            {
                                throw new InvalidOperationException( "Accessed AuthCallbackHandler while it is being loaded" );
                            }
                            else
                            {
                                loadingAuthCallbackHandler = true;
                                try
                                {
                                    instance = new AuthCallbackHandler(externalConfig);
                                }
                                finally
                                {
                                    // Cleared in finally so a constructor that throws leaves no
                                    // stale flag and a later call can try again.
                                    loadingAuthCallbackHandler = false;
                                }
                            }
                        }
                    }
                }

                return instance;
        }

        
        /// <summary>
        /// Returns null when no callback URL is set, the URL is not HTTPS, the cached or new reply
        /// is invalid or unverified, or the call fails; otherwise returns an actor carrying the
        /// reply's permissions.
        /// </summary>
        public TinCan.Actor TinCanGetAuthorityFromCallbackUrl(String usernameToAuthenticate, String passwordToAuthenticate, ExternalConfiguration externalConfig)
        {
            String callbackUrl = externalConfig.Settings.LrsAuthCallbackUrl;
            if (String.IsNullOrEmpty(callbackUrl))
            {
                return null;
            }
            
            // The redacted form is what goes into logs, the cache key and the actor's account, so
            // the raw URL appears in none of them.
            String callbackUrlRedacted = HttpUtilities.GetRedactedPath(callbackUrl);
            Uri callbackUri = new Uri( callbackUrl );
            if ( !callbackUri.Scheme.ToLowerInvariant().Equals( "https" ) )
            {
                Logger.Info( "LrsAuthCallbackUrl requires HTTPS. LrsAuthCallbackUrl: " + callbackUrlRedacted );
                return null;
            }
            
            // SHA-1 of a string joining the tenant id, redacted URL and username; the hash bytes
            // are decoded as UTF-8 to form the cache key.
            String key = System.Text.Encoding.UTF8.GetString(EncryptUtils.GetSha1Hash("TENANTID_LRS_USER_AUTH_CALLBACK_RESULT:" + externalConfig.EngineTenant.Id + ":" + callbackUrlRedacted + ":" + usernameToAuthenticate));
            if ( (authCallbackCache[key]) != null && !(authCallbackCache[key]).HasExpired() )
            {
                // A live, valid, verified entry whose stored hash matches this password answers
                // without a network call. If only the password differs, control falls through to a
                // fresh callback whose reply replaces the entry.
                if ((authCallbackCache[key]).Valid && (authCallbackCache[key]).Verified && (authCallbackCache[key]).VerifyPassword(passwordToAuthenticate))
                {
                    return (authCallbackCache[key]).GetActor(callbackUrl, usernameToAuthenticate);
                }
                else if (!(authCallbackCache[key]).Valid || !(authCallbackCache[key]).Verified)
                {
                    return null;
                }
            }

            AuthCallbackResponse authCallbackResponse = null;
            
            String authenticationUsername = null;
            String authenticationPassword = null;
            if ( !String.IsNullOrEmpty( callbackUri.UserInfo ) )
            {
                String[] split = callbackUri.UserInfo.Split(new char[]{':'});
      
                authenticationUsername = split[0];
                authenticationPassword = split.Length > 1 ? split[1] : string.Empty;
            }

            AuthCallbackBody body = new AuthCallbackBody(usernameToAuthenticate, passwordToAuthenticate);

            InputStream resultStream = null;
            try
            {
                // The timeout setting is in seconds and is converted to milliseconds, so 10
                // becomes 10000.
                resultStream = HttpUtilities.MakeWebPostRequest(callbackUri.ToString(),
                        externalConfig.Settings.ApiPostbackTimeoutSeconds*1000,
                        new System.Collections.Generic.Dictionary<string,string>(),
                        authenticationUsername,
                        authenticationPassword,
                        System.Text.Encoding.UTF8.GetBytes(body.ToJsonString()),
                        "application/json");
            }
            catch ( Exception e)
            {
                // A response built from a null string is invalid and carries the failure expiry,
                // so this user is refused from the cache until it lapses; resultStream stays null
                // and the method returns null.
                Logger.Info("Caching auth callback failure for " + callbackUrlRedacted, e);
                authCallbackCache[key] = new AuthCallbackResponse(null, externalConfig, callbackUrl, usernameToAuthenticate, passwordToAuthenticate);
            }

            if ( resultStream != null )
            {
                String responseStr = StreamUtil.ReadAsString( resultStream );
                // Every reply that was read is cached below, even one the constructor marks
                // invalid.
                authCallbackResponse = new AuthCallbackResponse(responseStr, externalConfig, callbackUrl, usernameToAuthenticate, passwordToAuthenticate);
            }

            if (authCallbackResponse != null)
            {

                // Clearing happens before this reply is stored, so the new entry survives the
                // reset.
                if (authCallbackResponse.Valid && authCallbackResponse.InvalidateEntireCache)
                {
                    authCallbackCache.Clear();
                }

                authCallbackCache[key] = authCallbackResponse;
                // GetActor returns null when the reply is not verified.
                return authCallbackResponse.GetActor(callbackUrl, usernameToAuthenticate);
            }

            return null;
        }

    }

    /// <summary>
    /// Request body for the callback; serializes as a JSON object with "username" and "password"
    /// keys.
    /// </summary>
    public class AuthCallbackBody : System.Collections.Generic.Dictionary<String, String>
    {
        public AuthCallbackBody(String username, String password)
        {
            this.Add("username", username);
            this.Add("password", password);
        }

        public String ToJsonString()
        {
            return JsonConverterHelper.DefaultInstance.SerializeToJSON(this);
        }

    }

    /// <summary>
    /// A parsed callback reply as kept in the cache: its validity, verification, permission level,
    /// expiry and a BCrypt hash of the password it was issued for.
    /// </summary>
    public class AuthCallbackResponse
    {
        private static readonly ILogger Logger = LoggingFacade.GetLogger(typeof(AuthCallbackHandler));

        /// <summary>
        /// Starts at the failure expiry and switches to the success expiry only when the reply is
        /// fully valid and gives no expiry of its own.
        /// </summary>
        public int ExpireTimeInSeconds{ get; private set;}
        public bool Verified { get; private set; }
        public ActivityProviderPermissionsLevel Permissions { get; private set; }

        public bool Valid { get; private set; }

        public String HashedPassword { get; private set; }
        public DateTime EntryTime { get; private set; }

        public bool InvalidateEntireCache { get; private set; }


        /// <summary>
        /// Starts valid and marks itself invalid on any missing input, unparseable JSON, missing
        /// "permission" or "verified" key, or unparseable value. For
        /// {"permission":"USER","verified":...} with no "expireTimeInSeconds", a valid result gets
        /// the success expiry. Enum.Parse is case-sensitive here, so "user" instead of "USER"
        /// throws and makes the reply invalid.
        /// </summary>
        public AuthCallbackResponse(String responseStr, ExternalConfiguration config, String url, String username, String password)
        {
            Valid = true;
            Verified = false;

            bool useDefaultExpireTime = true;
            ExpireTimeInSeconds = config.Settings.LrsAuthCacheSecondsFailure;
            EntryTime = DateTime.UtcNow;
            InvalidateEntireCache = false;

            // A null responseStr is how the handler records a failed callback; the early return
            // leaves HashedPassword unset and Verified false.
            if (username == null || password == null || responseStr == null)
            {
                Logger.Info("Failed to parse auth callback response: " + responseStr);
                Valid = false;
                return;
            }
            // Only a hash is kept, so a cached entry can check later attempts without storing the
            // plain password.
            String salt = BCrypt.Net.BCrypt.GenerateSalt();
            HashedPassword = BCrypt.Net.BCrypt.HashPassword(password, salt);

            System.Collections.IDictionary dictionary = null;
            try
            {
                dictionary = JsonConverterHelper.DefaultInstance.DeserializeJSONToMap(responseStr);
            }
            catch (Exception e )
            {
                Logger.Info("Failed to parse auth callback response: " + responseStr, e);
                Valid = false;
                return;
            }
            
            if ( dictionary == null )
            {
                Valid = false;
                return;
            }

            if (!dictionary.Contains("permission") || !dictionary.Contains("verified"))
            {
                Logger.Info("Failed to parse auth callback response: " + responseStr);
                Valid = false;
                return;
            }

            try
            {
                Permissions = (ActivityProviderPermissionsLevel)Enum.Parse(typeof(ActivityProviderPermissionsLevel), dictionary["permission"].ToString());
                Verified = CommonFunctions.ConvertStringToBoolean(dictionary["verified"].ToString());
            }
            catch (Exception e)
            {
                Logger.Info("Failed to parse auth callback response: " + responseStr, e);
                Valid = false;
                return;
            }

            // A bad expiry value marks the reply invalid, but parsing continues, and the expiry
            // stays at the failure value.
            if ( dictionary.Contains("expireTimeInSeconds") )
            {
                try
                {
                    ExpireTimeInSeconds = Convert.ToInt32(dictionary["expireTimeInSeconds"].ToString());
                    useDefaultExpireTime = false;
                }
                catch (Exception e)
                {
                    Logger.Info("Error parsing expireTimeInSeconds from callback response str", e);
                    Valid = false;
                }
            }

            if (dictionary.Contains("invalidateEntireCache"))
            {
                try
                {
                    InvalidateEntireCache = CommonFunctions.ConvertStringToBoolean(dictionary["invalidateEntireCache"].ToString());
                }
                catch (Exception e)
                {
                    Logger.Info("Error parsing invalidateEntireCache from callback response str", e);
                    Valid = false;
                }
            }

            
            // An invalid reply keeps its current expiry: the failure default, unless the reply's
            // own expiry was parsed before a later key failed.
            if (Valid)
            {     //only set the expire time if everything is good
                if ( useDefaultExpireTime ) 
                {
                    ExpireTimeInSeconds = config.Settings.LrsAuthCacheSecondsSuccess;
                }
            }
        }

        
        /// <summary>
        /// Compares the seconds that DateUtil.GetDifferenceInSeconds gives between now and
        /// EntryTime with ExpireTimeInSeconds; below the limit counts as live, and equal or above
        /// counts as expired.
        /// </summary>
        public bool HasExpired()
        {
            long timeDiff = DateUtil.GetDifferenceInSeconds(DateTime.UtcNow, EntryTime);
            if ( timeDiff < ExpireTimeInSeconds) {
                return false;
            }
            return true;
        }

        public bool VerifyPassword(String password)
        {
            return BCrypt.Net.BCrypt.Verify(password, HashedPassword, false, BCrypt.Net.HashType.SHA384);
        }

        /// <summary>
        /// Unverified replies give no actor. The account is named by the username under the
        /// redacted callback URL, and its permissions come from the reply's level.
        /// </summary>
        public TinCan.Actor GetActor(String url, String username)
        {
            if (!Verified)
            {
                return null;
            }

            TinCan.Actor actor = new TinCan.Actor();
            actor.Account = new TinCan.AgentAccount(HttpUtilities.GetRedactedPath(url), username);
            TinCan.Permissions.TinCanPermissions permissions = TinCan.Permissions.TinCanPermissions.GetNonePermissions();
            // Any level not listed here keeps the "none" permissions set above.
            switch (Permissions)
            {
                case ActivityProviderPermissionsLevel.USER:
                    permissions = TinCan.Permissions.TinCanPermissions.GetDefaultPermissions();
                    break;
                case ActivityProviderPermissionsLevel.WRITEONLY:
                    permissions = TinCan.Permissions.TinCanPermissions.GetWriteOnlyPermissions();
                    break;
                case ActivityProviderPermissionsLevel.READONLY:
                    permissions = TinCan.Permissions.TinCanPermissions.GetReadOnlyPermissions();
                    break;
                case ActivityProviderPermissionsLevel.ROOT:
                    permissions = TinCan.Permissions.TinCanPermissions.GetRootPermissions();
                    break;
            }
            actor.__AuthorizationContext.Permissions = permissions;

            return actor;
        }

    }

}
