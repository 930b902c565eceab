using System;
using System.Collections.Generic;

using TorsaNor.ScormContentPlayer.Logic.Utilities;

using TorsaNor.ScormContentPlayer.Logic.Logging;

namespace TorsaNor.ScormContentPlayer.Logic.Api {
    /// <summary>
    /// validScopes is a plain List read without a lock; only writers take the lock.
    /// </summary>
    public static class AuthScopeHelper {
        private static ILogger logger = LoggingFacade.GetLogger(typeof(AuthScopeHelper));
        private static IList<String> validScopes = new List<string>();

        /// <summary>
        /// This function will add this scope to the list of valid scopes
        /// </summary>
        public static void StoreValidScope(String scope) {
            //only do a lock if this scope isn't already present
            if (!validScopes.Contains(scope)) {
                // Locks on the type object, so any other code locking typeof(AuthScopeHelper)
                // shares this lock.
                lock (typeof(AuthScopeHelper)) {
                    //just in case before we got here something else added the scope
                    if (!validScopes.Contains(scope)) {
                        validScopes.Add(scope);
                    }

                    
                }
            }
        }

        /// <summary>
        /// Returns true if the given scope is valid
        /// </summary>
        public static bool IsScopeValid(String scope) {
            return validScopes.Contains(scope);
        }

        /// <summary>
        /// Returns a list of valid scopes.
        /// </summary>
        public static IList<String> GetValidScopes() {
            // Returns the live list, not a copy, so callers see and can change later additions.
            return validScopes;
        }

        /// <summary>
        /// Any one match grants access; an empty checkScopes with non-empty grants returns false.
        /// </summary>
        public static bool IsOneGranted(ICollection<String> grantedScopes, ICollection<String> checkScopes) {
            
            // A null or empty list of grantedScopes means everything is granted
            if (grantedScopes == null || grantedScopes.Count == 0) {
                logger.DebugFormat("Granted access based on empty or null list of granted scopes {0} (meaning all), requested scopes: {1}",
                    new NoRedactionToStringWrapper(grantedScopes), new NoRedactionToStringWrapper(checkScopes));
                return true;
            }

            foreach (String checkScope in checkScopes) {
                if (grantedScopes.Contains(checkScope)) {
                    logger.DebugFormat("Granted access based on {0} appearing in {1}", checkScope, new NoRedactionToStringWrapper(grantedScopes));
                    return true;
                }

                //is a root specified that can grant this particular row + column
                if (checkScope.Contains(":")) {
                    string rootScope = checkScope.Split(':')[0];
                    if (grantedScopes.Contains(rootScope)) {
                        logger.DebugFormat("Granted access based on {0} appearing in {1} based on root of {2}", checkScope, new NoRedactionToStringWrapper(grantedScopes), rootScope);
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Container class used to describe the list of scopes that describe an authentication method needed for an api
    /// </summary>
    public class OperationAuthMetadata {

        /// <summary>
        /// Copies the scopes so later changes to the passed array are not seen; a null array
        /// throws.
        /// </summary>
        public OperationAuthMetadata(String[] scopes) {
            this.Scopes = new List<string>();
            foreach (String scope in scopes) {
                Scopes.Add(scope);
            }
        }

        public IList<String> Scopes { get; private set; }

        public override string ToString() {
            return new ToStringWrapper(Scopes).ToString();
        }
    }
}
