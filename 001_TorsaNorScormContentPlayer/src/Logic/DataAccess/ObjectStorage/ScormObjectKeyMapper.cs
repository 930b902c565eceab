namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.ObjectStorage
{
    /// <summary>
    /// Builds object store keys. Most are prefixed "sokm/2016/" and joined with "/", e.g.
    /// MakeKey("dispatch","ltiOutcome","x") gives "sokm/2016/dispatch/ltiOutcome/x".
    /// </summary>
    public static class ScormObjectKeyMapper
    {
        // This constant is reused elsewhere 
        public const string DomainSeparator = "/";

        public const string VersionTag = "sokm/2016";

        private static string MakeKey(params string[] parts)
        {
            return VersionTag + DomainSeparator + string.Join(DomainSeparator, parts);
        }

        public static string DispatchPipeUrl(ExternalRegistrationId registration)
        {
            // Since pipe URLS are often set and retrieved by methods where we don't have the instance, we remove it since we can
            // get if from the request...it would be wasted to persist it.
            if(registration.IsInstanceInitialized)
            {
                registration = registration.CreateInstancelessCopy();
            }
            
            return MakeKey("dispatch", "pipeurl", registration.PersistToString(false));
        }

        public static string DispatchLtiOutcomeUrl(string launchId)
        {
            return MakeKey("dispatch", "ltiOutcome", launchId);
        }

        public static string DispatchLtiAssignmentAndGrades(string launchId)
        {
            return MakeKey("dispatch", "lti13AssignmentAndGrades", launchId);
        }

        /// <summary>
        /// These keys carry no version prefix, so they stay separate from keys built with MakeKey.
        /// </summary>
        public static string OAuthNonce(string nonce)
        {
            return "OAUTH_nonce_" + nonce;
        }

        public static string OpenIdConnectNonce(string nonce)
        {
            return "OpenIdConnect_nonce_" + nonce;
        }

        public static string Lti13DestinationJwks(string destination)
        {
            return "Lti13DestinationJwks_" + destination;
        }

        // Guaranteeing consistency between replicas of the engine is accomplished by guaranteeing that the job ids are identical from both
        // engines.  If we used a random guid, the ObjectStore values would be separated, and lead to errors where the replcia is not aware
        // of the job - leading it to time out.
        public static string PIIDeletionJobKey(string jobId)
        {
            // The job id is lowercased so ids differing only in case map to one entry.
            return MakeKey("pii", "deletionjobid", jobId.ToLowerInvariant());
        }
    }
}
