/*
 * Sealed registration identifier for the API layer that carries an ApiRegistrationId key. When a
 * loaded registration row supplies an api_learner_id value, it caches that value so
 * CachedLearnerId can return it without another lookup.
 */
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.Caching;
using TorsaNor.ScormContentPlayer.DataHelp;

namespace TorsaNor.ScormContentPlayer.Logic.Api
{
    public sealed class ApiExternalRegistrationId : ExternalRegistrationId
    {
        private const string apiLearnerIdColumn = "api_learner_id";

        [AsciiKey]
        public string ApiRegistrationId;

        public ApiExternalRegistrationId()
        {
        }

        public override void CachedBasedOnAdditionalDictionaryFields(ExternalConfiguration config, IDictionary<string, object> dict)
        {
            base.CachedBasedOnAdditionalDictionaryFields(config, dict);

            // A missing key and a null value both turn into null before the check, so only a
            // non-empty learner id is cached.
            string apiLearnerId = CommonFunctions.ConvertToString(dict.ContainsKey(apiLearnerIdColumn) ? dict[apiLearnerIdColumn] : null);
            if (apiLearnerId != null && apiLearnerId != string.Empty)
            {
                CacheItem(apiLearnerIdColumn, apiLearnerId);
            }

        }

        public string CachedLearnerId
        {
            get
            {
                return (string) GetCachedItem(apiLearnerIdColumn);
            }
        }
    }
}
