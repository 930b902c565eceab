/*
 * Looks up SCORM registration ids for one tenant through SimpleQueryHelper, using the tenant and
 * data helper factory taken from the configuration at construction.
 */
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Logging;
using TorsaNor.ScormContentPlayer.Util;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess {
    /// <summary>
    /// Interface to CRUD with scorm registration db.
    /// And use SimpleQueryHelper to do as much as possible.
    /// </summary>
    public class RegistrationRepository {
        private static ILogger logger =
            LoggingFacade.GetLogger(typeof (RegistrationRepository));

        private int tenantId;
        private DataHelperFactory dataHelperFactory;
        private ExternalConfiguration config;

        /// <summary>
        /// The configuration must carry an EngineTenant, since its id is read here.
        /// </summary>
        public RegistrationRepository(ExternalConfiguration cfg) {
            this.config = cfg;
            dataHelperFactory = cfg.DataHelperFactory;
            tenantId = cfg.EngineTenant.Id;
        }

        public IList<string> GetRegistrationsForLearnerId(string learnerId) {
            IList<string> results = new List<string>();

            SimpleQueryHelper sqh = SimpleQueryHelper.GetTenantQueryHelper(
                dataHelperFactory, "ScormRegistration", tenantId);

            // Rows are matched where the global objective scope equals the learner id. The result
            // is an empty list when nothing matches.
            DbRow[] rows = sqh.Query(new EngineSPParam("@global_objective_scope", learnerId), new string[] {"scorm_registration_id"});
            foreach (DbRow row in rows) {
                results.Add(row.GetString("scorm_registration_id"));
            }
            return results;
        }
    }
}
