using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;

namespace TorsaNor.ScormContentPlayer.Logic.Caching
{
    /// <summary>
    /// Gives one cache per HTTP request, kept in the request's item store.
    /// </summary>
    public class RequestCache
    {
        private const string cacheKey = "requestScopeCache";

        public static ICache<string, object> GetCache()
        {
            IDictionary items = HttpUtilities.GetRequestScopeItems();
            // Outside a request there is no item store, so a cache that stores nothing is returned
            // and lookups always miss.
            if (items == null)
            {
                return new NullCache<string, Object>();
            }
            ICache<string, object> reqCache = (ICache<string, object>) items[cacheKey];
            if (reqCache == null)
            {
               //create a size limited request scoped cache with an initial capacity of 1000 and a max capacity
               //of 30,000.
                reqCache = new SizeTriggeredResetCache<string, object>(1000,30000);
                items[cacheKey] = reqCache;
            }
            return reqCache;
        }

        /// <summary>
        /// Return a string that is appropriate to use as a cache key for a RegistrationExists query.
        /// This cache key will be unique to the given parameters as well as differentiated from any
        /// other query intents also being cached.
        /// </summary>
        public static string GetRegistrationExistsCacheKey(ExternalRegistrationId externalRegistrationId)
        {
            string key = "registrationExistsCache_";
            // Registrations without an initialized instance are keyed by their instanceless copy,
            // so those lookups share one entry.
            if (!externalRegistrationId.IsInstanceInitialized)
            {
                key += externalRegistrationId.CreateInstancelessCopy().PersistToString(false);
            }
            else
            {
                key += externalRegistrationId.PersistToString(false);
            }

            return key;
        }
    }
}
