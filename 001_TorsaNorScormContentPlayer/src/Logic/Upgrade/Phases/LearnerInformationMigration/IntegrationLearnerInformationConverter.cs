/*
 * Turns each integration-era registration row into an UpgradeLearnerInformation by running two SQL
 * queries from the upgrade settings against the source database. One returns the API registration
 * id; the other must return exactly one learner row with name and id columns. The tenant id is
 * then resolved from the registration row. Both constructors read UpgradeFacilities.Instance,
 * which must already be set up. The single data helper is reused for every row this converter
 * handles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorsaNor.ScormContentPlayer.DataHelp;
using TorsaNor.ScormContentPlayer.Logic.Configuration;
using TorsaNor.ScormContentPlayer.Logic.DataAccess;
using TorsaNor.ScormContentPlayer.Logic.Upgrade.Batching;

namespace TorsaNor.ScormContentPlayer.Logic.Upgrade.Phases.LearnerInformationMigration
{
    public class IntegrationLearnerInformationConverter : AbstractBatchWorker<IList<UpgradeLearnerInformation>>
    {
        private DataHelperFactory factory;
        private IDataHelper helper;

        public IntegrationLearnerInformationConverter(IDataHelper dh)
        {
            factory = UpgradeFacilities.Instance.Source.Tenant.DataHelperFactory;
            helper = dh;
        }

        public IntegrationLearnerInformationConverter()
        {
            factory = UpgradeFacilities.Instance.Source.Tenant.DataHelperFactory;
            helper = factory.CreateDataHelper();
        }

        public override WorkerType Type
        {
            get { return WorkerType.ReadsFromSourceDatabase; }
        }

        public override void ProcessBatch(Batch<IList<UpgradeLearnerInformation>> batch)
        {
            foreach (DbRow dbRow in batch.SourceRows)
            {
                batch.Payload.Add(ExtractLearner(dbRow));
            }
        }

        private UpgradeLearnerInformation ExtractLearner(DbRow regRow)
        {
            // Settings are re-read for every row, so both query texts come from the current
            // configuration each time.
            IUpgradeSettings settings = ConfigurationManager.GetUpgradeSettings();
            UpgradeLearnerInformation learnerResult = new UpgradeLearnerInformation();
            Learner nuLearner = new Learner();

            // Query for the registration id and shove it into the returned object.
            // Make sure to switch out the schema prefix in the query, if necessary.
            string q1 = settings.IntegrationToApiRegistrationIdQuery.Replace("SCHEMA_PREFIX.", factory.SchemaPrefix);
            ArrayList queryParams = SqlUtilities.ExtractQueryParamsFromRow(q1, regRow);
            learnerResult.RegistrationId = helper.ExecuteSQLReturnString(q1, queryParams);

            // Query for the user details and parse them
            string q2 = settings.RegistrationToApiLearnerQuery.Replace("SCHEMA_PREFIX.", factory.SchemaPrefix);
            queryParams = SqlUtilities.ExtractQueryParamsFromRow(q2, regRow);
            DbRow[] userRows = helper.ExecuteSQLReturnDbRows(q2, queryParams);
            // The registration id is fetched first so that the error for zero or several learner
            // rows can name it.
            if (userRows.Length != 1)
            {
                throw new InvalidOperationException(String.Format("Query defined in {0} returned {1} rows of learners for API registration ID {2}. Ensure that this query only returns one row for any given registration.", "RegistrationToApiLearnerQuery", userRows.Length, learnerResult.RegistrationId));
            }

            nuLearner.FirstName = userRows[0].GetString("learner_first_name");
            // A name longer than 100 characters is cut to its first 99. A name of exactly 100
            // characters is kept whole.
            nuLearner.FirstName = nuLearner.FirstName.Length > 100
                ? nuLearner.FirstName.Substring(0, 99)
                : nuLearner.FirstName;

            nuLearner.LastName = userRows[0].GetString("learner_last_name");
            nuLearner.LastName = nuLearner.LastName.Length > 100
                ? nuLearner.LastName.Substring(0, 99)
                : nuLearner.LastName;

            nuLearner.Id = userRows[0].GetString("learner_id");

            learnerResult.Learner = nuLearner;

            // Determine the Engine Tenant ID for this registration
            learnerResult.TenantId = GetTenantId(regRow);

            return learnerResult;
        }

        private int GetTenantId(DbRow registration)
        {
            // Sources are tried in order: engine_tenant_id; then app_id read as a tenant name when
            // it is a string; then app_id read as a surrogate key when it holds any other value;
            // and finally the scorm_registration_id. For example, app_id holding 42 is read as
            // "42" and resolved with GetTenantIdFrom2014SurrogateKey.
            if (!registration.IsNull("engine_tenant_id"))
            {
                return registration.GetInt("engine_tenant_id");
            }

            if (!registration.IsNull("app_id") && registration.GetObject("app_id") is string)
            {
                // app_id was a string as a result of intgr
                string appId = registration.GetString("app_id");
                return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromTenantName(appId);
            }

            if (!registration.IsNull("app_id"))
            {
                // app_id was a real integer and not a string from actual intgr
                string appId = registration.GetString("app_id");
                return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFrom2014SurrogateKey(appId);
            }

            // In intg without _app_id or post migration we need to parse from scormRegistrationId
            string scormRegistrationId = registration.GetString("scorm_registration_id");
            return UpgradeFacilities.Instance.TenancyHelper.GetTenantIdFromScormRegistrationId(scormRegistrationId);
        }
    }
}
